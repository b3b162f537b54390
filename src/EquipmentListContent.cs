/*
 * Draws one equipment entry in a list, with a selection check box, tag text, a stack-count badge
 * and a lock icon. Subclasses override GetContentItem and the selection properties to change the
 * data source or the selection list, while this drawing code stays the same. SetContent picks the
 * weapon or cloth path, syncs the check box with the selection list, and fills the tag text and
 * badge. It then refreshes the frame and the lock icon. Update repeats the lock-icon check every
 * frame.
 */
using UnityEngine;

public class EquipmentListContent : EquipmentBaseContent {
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
	[SerializeField] private	UILabel				_TagText;
	[SerializeField] private SwitchUI		_LockIcon;
	
    public EquipmentListContent()
        : base()
    {
    }

    public void Update()
    {
		LockIconUpdate();
	}

    public override void SetContent(CameraListView owner, int index)
	{
        _Owner = owner;
        _Index = index;
		EquipmentListItem nEquip = GetContentItem(_Index);
		// A positive weaponID takes the weapon path even when clothID is also set. Tag text is
		// built from the entry's mst_id using the matching weapon or cloth tag tables.
		if (nEquip.weaponID > 0)
		{
			SetWeaponStatus((int)nEquip.weaponID, nEquip.level);
			
			// Calling SetCheckBox here also reapplies Select or Unselect on the selection list.
			SetCheckBox(SelectionWeapons.IsSelected(nEquip.weaponID));
			
			if (_TagText != null)
			{
				UnitTag[] tagList = EquipmentManager.GetTagListWeapon(nEquip.mst_id);
				TagEffectData[] tagDataList = EquipmentManager.GetTagEffectListWeapon(nEquip.mst_id);
				_TagText.text = EquipmentManager.GetTagText(tagList, tagDataList, true);
			}
		}
		else if (nEquip.clothID > 0)
		{
			SetAvatarStatus((int)nEquip.clothID, nEquip.level);
			
			SetCheckBox(SelectionCloths.IsSelected(nEquip.clothID));
			
			if (_TagText != null)
			{
				UnitTag[] tagList = EquipmentManager.GetTagListCloth(nEquip.mst_id);
				TagEffectData[] tagDataList = EquipmentManager.GetTagEffectListCloth(nEquip.mst_id);
				_TagText.text = EquipmentManager.GetTagText(tagList, tagDataList, true);
			}
		}
		
        if (_ItemCountParent != null && _ItemCount != null)
        {
            // For example, List.Count 1 shows x2, 100 shows 99, and 0 hides the badge.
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
		
        // The badge state must be settled before LockIconUpdate, which hides the lock icon while
        // the badge is active.
        InitWidgets();
		SetContentFrame();
		LockIconUpdate();
    }
	
	protected void SetContentFrame()
	{
        if (_TopPlate != null)
        {
            _TopPlate.spriteName = "ui_plate_itemp01";
        }

        if (_SidePlate != null)
        {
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
		// Passes the inverse of the current selection. An entry without a positive weaponID goes
		// to the cloth list.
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
	
	public void SetCheckBox(bool isSelected)
	{
		// The selection list is updated before any widget, so the state changes even in a cell
		// without a check box. The caption changes only when both the check box and the label
		// exist.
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
		
		// An active stack badge replaces the lock icon. Otherwise the switch follows the entry's
		// IsLock.
		if (_ItemCountParent != null && this._ItemCountParent.activeInHierarchy)
		{
			_LockIcon.gameObject.SetActive(false);
			return;
		}
		
		EquipmentListItem item = GetContentItem(_Index);
		_LockIcon.SwitchChange(item.IsLock);
	}
}
