/*
 * Fills four equipment slot icons (weapon, upper body, lower body, head) for one unit. Initialize
 * resets the stored ids and icon refs, then looks up the equipped weapon and each cloth in the
 * player's inventory. It requests each icon through IconManager with a per-slot callback and
 * records the equipment id for each slot. The unit's master data then sets each slot's lock state,
 * and any slot whose id is still 0 shows its empty icon data with a range mark index. OnDestroy
 * detaches the icon refs and unregisters the callbacks from IconManager.
 */
using UnityEngine;

using System.Collections.Generic;

//装備一覧のパネルアイコン
public class UnitEquipmentIconPanel : MonoBehaviour
{
	[SerializeField]
	private UIIconData _EmptyWeaponIconData;  //武器空アイコンの参照用
	[SerializeField]
	private UIIconData _EmptyUpperIconData;   //上半身空アイコンの参照用
	[SerializeField]
	private UIIconData _EmptyDownerIconData;  //下半身空アイコンの参照用
	[SerializeField]
	private UIIconData _EmptyHeadIconData;    //頭部空アイコンの参照用

	[SerializeField]
	private UIIcon _WeaponIcon; //武器アイコン
	[SerializeField]
	private UIIcon _UpperIcon; //上半身アイコン
	[SerializeField]
	private UIIcon _DownerIcon; //下半身アイコン
	[SerializeField]
	private UIIcon _HeadIcon; //頭部アイコン


	/// <summary>
	/// 0 means the slot is empty. Initialize reads these after the equipment pass to decide which
	/// slots get the empty icon.
	/// </summary>
	private long _WeaponID; //武器ID
	private long _UpperID;  //上半身IＤ
	private long _DownerID; //下半身ID
	private long _HeadID;   //頭部ID

	
	/// <summary>
	/// Read-only access to the ids recorded by the last Initialize, with 0 for an empty slot.
	/// </summary>
	public long WeaponID { get { return _WeaponID; } }
	public long UpperID { get { return _UpperID; } }
	public long DownerID { get { return _DownerID; } }
	public long HeadID { get { return _HeadID; } }
	

	/// <summary>
	/// Can be called again for another unit. Ids and icon refs are reset first, so a slot that was
	/// filled for the previous unit falls back to empty when this unit has nothing there.
	/// </summary>
	public void Initialize( Unit unit )
	{
		//unitを元に、装備品のIDを持ってくる
		{
			//装備ID
			_WeaponID = 0;  //武器ID
			_UpperID  = 0;  //上半身IＤ
			_DownerID = 0;  //下半身ID
			_HeadID   = 0;  //頭部ID
		}
		
		//アイコンの取得
		{
			//アイコンのnull化
			_WeaponIcon.IconDataRef = null;
			_UpperIcon.IconDataRef = null;
			_DownerIcon.IconDataRef = null;
			_HeadIcon.IconDataRef = null;
		}
		

		
		//装備品を持ってくる
		var unit_mst = MstUnit.instance.Search( unit.mst_id );

		//武器の取得
		if( unit.weapon > 0 )
		{
			//武器のステータスの取得
			var now_weapon = Player.SearchWeapon(unit.weapon);

			// A weapon id with no matching inventory entry leaves the weapon id at 0, so the slot
			// is shown as empty.
			if(now_weapon != null)
			{
				//アイコンの取得
				IconManager.GetInstance().LoadIcon(ResourceNames.WeaponIcon(now_weapon.mst_id), string.Empty, OnLoadIconWeapon);

				//IDの登録
				_WeaponID   = now_weapon.id;

				_WeaponIcon.GetComponent<UIEquipmentIcon>().SetWeaponEffect( unit , now_weapon );
			}
		}

		//防具の取得
		if( unit.cloths != null )
		{
			//防具の持っているEventAbilityを保存
			List<int> cloth_event_ability_set = new List<int>();
			// Collects the master ids of every cloth that can be found before any slot is set.
			// Each slot's SetAvatarEffect therefore sees the whole outfit, not only the pieces
			// handled so far.
			for( int i = 0; i < unit.cloths.Length; i++ )
			{
				var cloth = Player.SearchCloth( unit.cloths[i] );
				if( cloth != null )
				{
					cloth_event_ability_set.Add( cloth.mst_id );
				}
			}
		
			for( int i = 0; i < unit.cloths.Length; i++ )
			{
				//防具のステータスの取得
				var now_cloth = Player.SearchCloth( unit.cloths[i] );

				if(now_cloth != null)
				{
					var avater_mst = MstAvatar.instance.Search( now_cloth.mst_id );


				  // Cloths without avatar master data are skipped and leave their slot as it was.
				  if (avater_mst != null)
				  {
				    // A later cloth of the same type overwrites the id and effect set by an
				    // earlier one, because each case assigns without checking.
				    switch (avater_mst.avatarType)
				    {
						//両方
				    case AvatarType.Whole:


				      //アイコンの取得
					  
				      IconManager.GetInstance().LoadIcon(ResourceNames.AvatarIcon(now_cloth.mst_id), string.Empty, OnLoadIconUpper);
				      // A Whole avatar fills both the upper and lower slots with the same id and
				      // icon, and the head slot is left untouched.
				      IconManager.GetInstance().LoadIcon(ResourceNames.AvatarIcon(now_cloth.mst_id), string.Empty, OnLoadIconDowner);
					  
				      //IDの登録
				      _UpperID = now_cloth.id;
				      _DownerID = now_cloth.id;

						//エフェクトの適応
						_UpperIcon.GetComponent<UIEquipmentIcon>().SetAvatarEffect( unit.mst_id , avater_mst , now_cloth.level , cloth_event_ability_set.ToArray() );
						_DownerIcon.GetComponent<UIEquipmentIcon>().SetAvatarEffect( unit.mst_id , avater_mst , now_cloth.level , cloth_event_ability_set.ToArray() );

				      break;
						//上半身
				    case AvatarType.Upper:
				      //アイコンの取得
				      IconManager.GetInstance().LoadIcon(ResourceNames.AvatarIcon(now_cloth.mst_id), string.Empty, OnLoadIconUpper);
					  
				      //IDの登録
				      _UpperID = now_cloth.id;

						//エフェクトの適応
						_UpperIcon.GetComponent<UIEquipmentIcon>().SetAvatarEffect( unit.mst_id , avater_mst , now_cloth.level , cloth_event_ability_set.ToArray() );

				      break;
						//下半身
				    case AvatarType.Downer:
				      //アイコンの取得
				      IconManager.GetInstance().LoadIcon(ResourceNames.AvatarIcon(now_cloth.mst_id), string.Empty, OnLoadIconDowner);
					  
				      //IDの登録
				      _DownerID = now_cloth.id;

						//エフェクトの適応
						_DownerIcon.GetComponent<UIEquipmentIcon>().SetAvatarEffect( unit.mst_id , avater_mst , now_cloth.level , cloth_event_ability_set.ToArray() );

				      break;
						//頭部
				    case AvatarType.Head:
				      //アイコンの取得
				      IconManager.GetInstance().LoadIcon(ResourceNames.AvatarIcon(now_cloth.mst_id), string.Empty, OnLoadIconHead);

				      //IDの登録
				      _HeadID = now_cloth.id;

						//エフェクトの適応
						_HeadIcon.GetComponent<UIEquipmentIcon>().SetAvatarEffect( unit.mst_id , avater_mst , now_cloth.level , cloth_event_ability_set.ToArray() );
					  
				      break;
				    }
				  }
				}
			}
		}
		
		//部位ごとにロック仮装備を適応させる
		_WeaponIcon.GetComponent<UIEquipmentIcon>().Initialize( unit_mst.weaponType == WeaponType.None );
		_UpperIcon.GetComponent<UIEquipmentIcon>().Initialize( unit_mst.upperArmor == ArmorType.None );
		_DownerIcon.GetComponent<UIEquipmentIcon>().Initialize( unit_mst.downerArmor == ArmorType.None );
		_HeadIcon.GetComponent<UIEquipmentIcon>().Initialize( unit_mst.headArmor == ArmorType.None );

		//空のアイコンのロック仮装備の範囲を以上にする
		if( _WeaponID == 0 )
		{
			_WeaponIcon.IconData = _EmptyWeaponIconData;
			// The weapon range index is the weapon type's integer value, while the armour slots
			// use the offsets below.
			_WeaponIcon.IconData.RangeIndex = (int)unit_mst.weaponType;
		}
		if( _UpperID == 0 )
		{
			_UpperIcon.IconData = _EmptyUpperIconData;
			// Upper marks sit at 10 to 12, lower at 13 to 15 and head at 16 to 18, offset by 0 to
			// 2 from ToRangeMarksType. Each slot reads its own armour field.
			_UpperIcon.IconData.RangeIndex = 10 + ToRangeMarksType( unit_mst.upperArmor );
		}
		if( _DownerID == 0 )
		{
			_DownerIcon.IconData = _EmptyDownerIconData;
			_DownerIcon.IconData.RangeIndex = 13 + ToRangeMarksType( unit_mst.downerArmor );
		}
		if( _HeadID == 0 )
		{
			_HeadIcon.IconData = _EmptyHeadIconData;
			_HeadIcon.IconData.RangeIndex = 16 + ToRangeMarksType( unit_mst.headArmor );
		}
	}//public void Initialize( Unit unit )

	//アイコンマークのタイプに変換
	int ToRangeMarksType( ArmorType armorType )
	{
		// Light maps to 0, Middle to 1, and any other value, None included, to 2.
		if (armorType == ArmorType.Light) { return 0; }
		else if (armorType == ArmorType.Middle) { return 1; }
		return 2;
	}

	void OnDestroy()
	{
		_WeaponIcon.IconData = null;
		_UpperIcon.IconData = null;
		_DownerIcon.IconData = null;
		_HeadIcon.IconData = null;
		//リンク解除
		if( _WeaponIcon != null ){ _WeaponIcon.IconDataRef = null; }
		if( _UpperIcon != null ){ _UpperIcon.IconDataRef = null; }
		if( _DownerIcon != null ){ _DownerIcon.IconDataRef = null; }
		if( _HeadIcon != null ){ _HeadIcon.IconDataRef = null; }

		//リンク解除
		IconManager.GetInstance().DelegateUnlink(OnLoadIconWeapon);
		IconManager.GetInstance().DelegateUnlink(OnLoadIconUpper);
		IconManager.GetInstance().DelegateUnlink(OnLoadIconDowner);
		IconManager.GetInstance().DelegateUnlink(OnLoadIconHead);
	}

	//アイコンの取得
	void OnLoadIconWeapon(IconDataRef icon) 	
	{
		// A null result leaves whatever icon ref the slot already has.
		if (icon != null)
		{
			_WeaponIcon.IconDataRef = icon;
		}
	}
	//アイコンの取得
	void OnLoadIconUpper(IconDataRef icon) 	
	{
		if (icon != null)
		{
			_UpperIcon.IconDataRef = icon;
		}
	}
	//アイコンの取得
	void OnLoadIconDowner(IconDataRef icon) 	
	{
		if (icon != null)
		{
			_DownerIcon.IconDataRef = icon;
		}
	}
	//アイコンの取得
	void OnLoadIconHead(IconDataRef icon) 	
	{
		if (icon != null)
		{
			_HeadIcon.IconDataRef = icon;
		}
	}

}//public class UnitEquipmentIconPanel : MonoBehaviour
