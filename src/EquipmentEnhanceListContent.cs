/*
 * Draws one owned weapon or cloth in a selectable material list: its status, a check box tied to
 * shared selection lists, a stack-count badge, a lock icon and an experience gauge. SetContent
 * reads the entry at the cell's index, mirrors its selection onto the check box, sizes the badge,
 * then refreshes the frame, the lock icon and the gauge. Update also refreshes the lock icon every
 * frame, and the icon stays hidden while the badge is showing. Selection state lives in
 * SelectionWeapons and SelectionCloths, so toggling a cell writes straight into those lists.
 */
using UnityEngine;

public class EquipmentEnhanceListContent : EquipmentBaseContent {
    [SerializeField]
    protected UILabel _LblSelectButton;
    [SerializeField]
    protected ContentCheckBox _CheckBox;
    [SerializeField]
    protected UISprite _SidePlate;
    [SerializeField]
    protected UISprite _TopPlate;
    [SerializeField]
    protected UILabel _ItemCount;
    [SerializeField]
    protected GameObject _ItemCountParent;
	[SerializeField] private SwitchUI		_LockIcon;
	[SerializeField] private MasteryGauge _ExpBar;
	[SerializeField] private UILabel		_LevelMaxLabel;
    public EquipmentEnhanceListContent()
        : base()
    {
    }

    public void Update()
    {
		LockIconUpdate();
		}

    public override void SetContent(CameraListView owner, int index)
	{
		Debug.Log("--- " + owner.name);
		_Owner = owner;
        _Index = index;
		EquipmentListItem nEquip = GetContentItem(_Index);
		if (nEquip.weaponID > 0)
		{
			SetWeaponStatus((int)nEquip.weaponID, nEquip.level);
			
			// SetCheckBox also calls Select or Unselect, so redrawing a cell writes its current
			// state back into the selection list.
			SetCheckBox(SelectionWeapons.IsSelected(nEquip.weaponID));
		}
		else if (nEquip.clothID > 0)
		{
			SetAvatarStatus((int)nEquip.clothID, nEquip.level);
			
			SetCheckBox(SelectionCloths.IsSelected(nEquip.clothID));
		}
		
        if (_ItemCountParent != null && _ItemCount != null)
        {
            // The badge text is the list count plus one, unless the count exceeds 99. For example,
            // Count 3 shows x4, Count 120 shows 99, and Count 0 hides the badge.
            if (nEquip.List.Count > 0)
            {
                _ItemCountParent.SetActive(true);
                if (nEquip.List.Count > 99)
                {
                    _ItemCount.text = "99";
                }
                else
                {
                    _ItemCount.text = "x" + (nEquip.List.Count + 1).ToString();
                }
            }
            else
            {
                _ItemCountParent.SetActive(false);
            }
        }

        // The badge must be settled before LockIconUpdate runs, because that method checks whether
        // the badge is active.
        InitWidgets();
		SetContentFrame();
		LockIconUpdate();
		SetExpBar(nEquip);
    }
	
	protected void SetContentFrame()
	{
        if (_TopPlate != null)
        {
            _TopPlate.spriteName = "ui_plate_itemp01";
        }

        if (_SidePlate != null)
        {
			// A cell with a check box gets the itemp02 side plate, and one without gets itemp00.
			// MakePixelPerfect then resizes the sprite to fit the new image.
			if (_CheckBox == null)
			{
                _SidePlate.spriteName = "ui_plate_itemp00";
			}
			else
			{
                _SidePlate.spriteName = "ui_plate_itemp02";
            }

            _SidePlate.MakePixelPerfect();
        }
	}
	
	public void ChangeCheckBox()
	{
		// Any entry without a positive weaponID is treated as cloth here, whereas SetContent
		// requires clothID above zero.
		EquipmentListItem item = GetContentItem(_Index);
		if (item.weaponID > 0)
		{
			SetCheckBox(!SelectionWeapons.IsSelected(item.weaponID));
		}
		else
		{
			SetCheckBox(!SelectionCloths.IsSelected(item.clothID));
		}
	}
	
	/// <summary>
	/// Writes the new state into the weapon or cloth selection list first. It then activates the
	/// check box and switches the button caption between its deselect and select text. Without a
	/// check box, the list still changes but nothing on screen does.
	/// </summary>
	public void SetCheckBox(bool isSelected)
	{
		EquipmentListItem item = GetContentItem(_Index);
		if (item.weaponID > 0)
		{
			if (isSelected == true)
			{
				SelectionWeapons.Select(item.weaponID);	
				if (this._CheckBox != null)
				{
					this._CheckBox.Activate(true);
                    if (this._LblSelectButton != null)
                    {
                        this._LblSelectButton.text = "はずす";
                    }
				}
			}
			else
			{
				SelectionWeapons.Unselect(item.weaponID);
				if (this._CheckBox != null)
                {
                    this._CheckBox.Activate(false);
                    if (this._LblSelectButton != null)
                    {
                        this._LblSelectButton.text = "選択";
                    }
                }
			}
		}
		else
		{
			if (isSelected == true)
			{
				SelectionCloths.Select(item.clothID);	
				if (this._CheckBox != null)
				{
					this._CheckBox.Activate(true);	
					if (this._LblSelectButton != null)
					{
                        this._LblSelectButton.text = "はずす";
					}
				}
			}
			else
			{
				SelectionCloths.Unselect(item.clothID);
				if (this._CheckBox != null)
                {
                    this._CheckBox.Activate(false);
                    if (this._LblSelectButton != null)
                    {
                        this._LblSelectButton.text = "選択";
                    }
                }
			}
		}
	}

    public override void OnContentIconClick()
    {
		base.OnContentIconClick();
    }
	
	public override void OnContentSelectClick()
	{
		base.OnContentSelectClick();
    }
	
	private void LockIconUpdate()
	{
		if (_LockIcon == null)
		{
			return;
		}
		
		// A visible stack badge hides the lock icon. If the badge is inactive, or sits under an
		// inactive parent, the entry's IsLock drives the switch.
		if (_ItemCountParent != null && this._ItemCountParent.activeInHierarchy)
		{
			_LockIcon.gameObject.SetActive(false);
			return;
		}
		
		EquipmentListItem item = GetContentItem(_Index);
		_LockIcon.SwitchChange(item.IsLock);
	}
	
	private	void SetExpBar(EquipmentListItem nEquip)
	{
        // Looks up the row for the entry's level plus one. If no such row exists, the gauge is
        // pinned full and the level-max label is shown.
        MstEquipmentLevelExp.Param nextLevel = MstEquipmentLevelExp.instance.Search(nEquip.level + 1);
		Weapon weapon = Player.SearchWeapon(nEquip.weaponID);
		Cloth cloth = Player.SearchCloth(nEquip.clothID);

		if (nextLevel == null)
		{
			// 次のレベルが無ければとりあえず最大
			_ExpBar.SetGaugeParam(99f, 0f, true);
			_LevelMaxLabel.gameObject.SetActive(true);
			return;
		}
		
		int rarity = 0;
		int level = 0;
		// Rarity comes from the weapon master when the player owns the weapon, otherwise from the
		// avatar master for the cloth. The max level for that rarity is then compared with the
		// owned item's level.
		if (weapon != null)
		{
			MstWeapon.Param weaponParam = MstWeapon.instance.Search(weapon.mst_id);
			rarity = weaponParam.rarity;
			level = weapon.level;
		}
		else
		{
			MstAvatar.Param avatarParam = MstAvatar.instance.Search(cloth.mst_id);
			rarity = avatarParam.rarity;
			level = cloth.level; 
		}
		
		MstEquipmentLevel.Param rarityLevel = MstEquipmentLevel.instance.Search(rarity);
		if (rarityLevel.maxLevel <= level)
		{
			// 次のレベルのデータはないので最大
			_ExpBar.SetGaugeParam(99f, 0f, true);
			_LevelMaxLabel.gameObject.SetActive(true);
			return;
		}
		
		_LevelMaxLabel.gameObject.SetActive(false);

		if (weapon != null)
		{
			float weaponExp = weapon.exp;
			float nextLevelExp = nextLevel.exp;

			// Current exp over the next level's exp, times 100, truncated. For example, 250 of
			// 1000 gives 25.
			int percent = (int)(weaponExp / (nextLevelExp) * 100);
			_ExpBar.SetGaugeParam(percent, 0f, true);
		}
		else
		{
			float clothExp = cloth.exp;
			float nextLevelExp = nextLevel.exp;

			int percent = (int)(clothExp / (nextLevelExp) * 100);
			_ExpBar.SetGaugeParam(percent, 0f, true);
		}
	}
}
