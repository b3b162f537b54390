/*
 * Shows the weapon or cloth equipped in a unit's slot, with a grade icon chosen by how well the
 * item suits that unit. The two setters store the owner, the item ID and the category, pick the
 * grade sprite, and then call the base status setters. SetEmptyStatus clears the stored ID before
 * the base reset. The eject button sends this cell to the owner view through SendMessage.
 */
using UnityEngine;

public class EquipmentFitmentContent : EquipmentBaseContent {
	[SerializeField]
	private EquipmentCategoryIcon _Category;

	[SerializeField]
	private GameObject _Aptitude;
	[SerializeField]
	private UILabel _AptitudeLabel;
	[SerializeField]
	private UISprite		_EquipGurade_Icon;
	
	private int _ID;

    public EquipmentFitmentContent()
        : base()
    {
    }

	public EquipmentCategoryIcon Category
	{
		get { return _Category; }
	}
	
	public UIIcon Icon
	{
		get { return this._IconObject; }
	}
	
    public int ID
    {
        get { return this._ID; }
    }
	
	public override void SetEmptyStatus()
    {
		// 装備ID更新
		_ID = 0;
		if ( _AptitudeLabel != null ) {
            _AptitudeLabel.text = "[261407]-  ";
        }

		base.SetEmptyStatus();
	}
	
	public void SetWeaponStatus(CameraListView owner, int mstUnitID, int weapon_id)
	{
		_Category = EquipmentCategoryIcon.Weapon;

        _Owner = owner;
		
		_ID = weapon_id;
		
		// weapon_id must name a weapon the player owns, because this one lookup feeds both the
		// grade and the final status call.
		Weapon weapon = Player.SearchWeapon(weapon_id);

        // The aptitude block is handled only when the label is assigned. The grade icon maps 100
        // to rank 03, 95 to rank 02 and any other value to rank 01.
        if (_AptitudeLabel != null) {
			_Aptitude.gameObject.SetActive(true);
			//  MstWeapon.attack_per_percentとMstUnit.weapon_attack_per_percentが一致してるかチェック
			int weaponPercent = EquipmentManager.GetWeaponPercent(mstUnitID, weapon.mst_id);

			string spritename = string.Empty;
			switch (weaponPercent)
			{
                case 100: spritename = "ui_fitmentrank_03"; break;
                case 95: spritename = "ui_fitmentrank_02"; break;
                default: spritename = "ui_fitmentrank_01"; break;
			}
			_EquipGurade_Icon.spriteName = spritename;
        }
		
        SetWeaponStatus(weapon.id, weapon.level);
	}

	public void SetAvatarStatus(CameraListView owner, int mstUnitID, int cloth_id, EquipmentCategoryIcon category)
	{
		_Category = category;

        _Owner = owner;
		
		_ID = cloth_id;

		int level = 0;
		
        // An ID of 0 skips the grade lookup. level then stays 0, and the base setter receives ID 0
        // with level 0.
        if ( _AptitudeLabel != null && _ID > 0 ) {
			_Aptitude.gameObject.SetActive(true);
			//  MstAvatar.defense_per_percentとMstUnit.avatar_defense_per_percentが一致してるかチェック
            Cloth cloth = Player.SearchCloth(cloth_id);
			int avatarPercent = EquipmentManager.GetAvatarDefensePercent(mstUnitID, cloth.mst_id);
			level = cloth.level;

			string spritename = string.Empty;
			switch (avatarPercent)
			{
                case 100: spritename = "ui_fitmentrank_03"; break;
                case 95: spritename = "ui_fitmentrank_02"; break;
                default: spritename = "ui_fitmentrank_01"; break;
			}
			_EquipGurade_Icon.spriteName = spritename;
        }
		
        SetAvatarStatus(cloth_id, level);
    }
	
	public void OnFitmentClick()
	{ 
	}

    public void OnEquipmentEjectClick()
    {
        if (_Owner != null)
        {
            // This call omits DontRequireReceiver, so Unity logs an error if nothing on the owner
            // handles OnEquipmentEjectClick.
            _Owner.SendMessage("OnEquipmentEjectClick", this);
        }
    }
}
