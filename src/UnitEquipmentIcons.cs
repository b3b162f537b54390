/*
 * Shows the same four equipment slot icons for a unit, with per-slot aura effects that follow
 * event abilities. Initialize clears the icons and ids and sets each slot's lock state from the
 * unit's master data. It then looks up the weapon and cloths, requests their icons through
 * IconManager callbacks, records the ids, and shows empty icon data for slots still at 0. After
 * the first Initialize, Update reapplies the empty icons every frame. Update also turns each
 * slot's aura on or off by asking UnitManager whether the equipped item's master id has an event
 * ability.
 */
using UnityEngine;
using System.Collections.Generic;

//装備一覧のパネルアイコン
public class UnitEquipmentIcons : MonoBehaviour
{
	[SerializeField]private UIIconData _EmptyWeaponIconData;	//武器空アイコンの参照用
	[SerializeField]private UIIconData _EmptyUpperIconData;		//上半身空アイコンの参照用
	[SerializeField]private UIIconData _EmptyDownerIconData;	//下半身空アイコンの参照用
	[SerializeField]private UIIconData _EmptyHeadIconData;		//頭部空アイコンの参照用

	[SerializeField]private UIIcon _WeaponIcon;	//武器アイコン
	[SerializeField]private UIIcon _UpperIcon;	//上半身アイコン
	[SerializeField]private UIIcon _DownerIcon;	//下半身アイコン
	[SerializeField]private UIIcon _HeadIcon;	//頭部アイコン

	/// <summary>
	/// Optional per-slot effect lists. A null list skips that slot in EffectUpdate_EventAbility;
	/// otherwise the list is asked for its object named TerrainProper_Aura.
	/// </summary>
	[SerializeField]private ObjectList _WeaponEffect;
	[SerializeField]private ObjectList _UpperEffect;
	[SerializeField]private ObjectList _DownerEffect;
	[SerializeField]private ObjectList _HeadEffect;
		
	/// <summary>
	/// 0 means the slot is empty. Update and EffectUpdate_EventAbility read these every frame.
	/// </summary>
	private long _WeaponID;	//武器ID
	private long _UpperID;	//上半身IＤ
	private long _DownerID;	//下半身ID
	private long _HeadID;	//頭部ID
	
	public long WeaponID { get { return _WeaponID; } }
	public long UpperID { get { return _UpperID; } }
	public long DownerID { get { return _DownerID; } }
	public long HeadID { get { return _HeadID; } }


	//１度目の更新に反応する
	private bool _OneUpdate;

	// 更新
	public void Update() 
	{
		// The guard keeps Update from showing empty icons or querying effects before any unit has
		// been set.
		if( !_OneUpdate ){ return; }
	
		// Only empty slots are touched here. Filled slots keep the ref that their load callback
		// set.
		if( _WeaponID == 0 ){ _WeaponIcon.IconData = _EmptyWeaponIconData; }
		if( _UpperID == 0 ){ _UpperIcon.IconData = _EmptyUpperIconData; }
		if( _DownerID == 0 ){ _DownerIcon.IconData = _EmptyDownerIconData; }
		if( _HeadID == 0 ){ _HeadIcon.IconData = _EmptyHeadIconData; }

		// Runs every frame, so aura visibility follows the current inventory lookups instead of a
		// value captured in Initialize.
		EffectUpdate_EventAbility();
	}//public void Update() 


	/// <summary>
	/// Can be called again for another unit. Icon data and ids are cleared first, so slots the new
	/// unit leaves empty fall back to the empty icon.
	/// </summary>
	public void Initialize( Unit unit )
	{
		//アイコンの取得
		{
			//アイコンのnull化
			_WeaponIcon.IconData = null;
			_UpperIcon.IconData = null;
			_DownerIcon.IconData = null;
			_HeadIcon.IconData = null;
		}

		
		//unitを元に、装備品のIDを持ってくる
		{
			//装備ID
			_WeaponID = 0;	//武器ID
			_UpperID  = 0;	//上半身IＤ
			_DownerID = 0;	//下半身ID
			_HeadID   = 0;	//頭部ID

			//更新での反映を有効にする
			_OneUpdate = true;
		}
		
		//装備品を持ってくる
		var unit_mst = MstUnit.instance.Search( unit.mst_id );

		//部位ごとにロック仮装備を適応させる
		_WeaponIcon.GetComponent<UIEquipmentIcon>().Initialize( unit_mst.weaponType == WeaponType.None);
		_UpperIcon.GetComponent<UIEquipmentIcon>().Initialize( unit_mst.upperArmor == ArmorType.None);
		_DownerIcon.GetComponent<UIEquipmentIcon>().Initialize( unit_mst.downerArmor == ArmorType.None);
		_HeadIcon.GetComponent<UIEquipmentIcon>().Initialize( unit_mst.headArmor == ArmorType.None);


		//武器の取得
		if( unit.weapon > 0 )
		{
			
			//武器のステータスの取得
			var now_weapon = Player.SearchWeapon(unit.weapon);
			
			
			// A weapon id with no matching inventory entry leaves the weapon id at 0, and the slot
			// then gets the empty icon.
			if(now_weapon != null)
			{
				//アイコンの取得
				IconManager.GetInstance().LoadIcon(ResourceNames.WeaponIcon(now_weapon.mst_id), string.Empty, OnLoadIconWeapon);
				
				//IDの登録
				_WeaponID   = now_weapon.id;
				
				//エフェクトを反映させる
				_WeaponIcon.GetComponent<UIEquipmentIcon>().SetWeaponEffect( unit , now_weapon );
			}
		}
		
		//防具の取得
		if( unit.cloths != null )
		{
			//防具の持っているEventAbilityを保存
			List<int> cloth_event_ability_set = new List<int>();
			// Gathers the master ids of every cloth that can be found before any slot is filled,
			// so each SetAvatarEffect call receives the full outfit.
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

					// Cloths without avatar master data are skipped and leave their slot
					// unchanged.
					if( avater_mst != null)
					{
						// A later cloth of the same type overwrites the id and effect from an
						// earlier one.
						switch (avater_mst.avatarType)
						{
							//両方
						case AvatarType.Whole:
							
							
							//アイコンの取得

							IconManager.GetInstance().LoadIcon(ResourceNames.AvatarIcon(now_cloth.mst_id), string.Empty, OnLoadIconUpper);
							// A Whole avatar requests the same icon for both the upper and lower
							// slots and gives both the same id.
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
		

		//空のアイコンの設定
		if( _WeaponID == 0 ){ _WeaponIcon.IconData = _EmptyWeaponIconData; }
		if( _UpperID == 0 ){ _UpperIcon.IconData = _EmptyUpperIconData; }
		if( _DownerID == 0 ){ _DownerIcon.IconData = _EmptyDownerIconData; }
		if( _HeadID == 0 ){ _HeadIcon.IconData = _EmptyHeadIconData; }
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
		//リンク解除
		if( _WeaponIcon != null ){ _WeaponIcon.IconDataRef = null; }
		// Each icon is checked for null before its ref is detached.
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
		// A null result leaves the slot's current icon ref in place.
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

	//随時更新エフェクトデータ : EventAbility
	private void EffectUpdate_EventAbility()
	{
		//司令塔UI用
		string effect_name = "TerrainProper_Aura";

		//武器
		if( _WeaponEffect != null )
		{
			// Looked up by the stored id on each call. When the lookup returns null, including for
			// an empty slot, the aura is switched off.
			Weapon now_weapon = Player.SearchWeapon( _WeaponID );
			if( now_weapon != null )
			{
				// The weapon is checked with EventAbilityType.Weapon, while the three cloth slots
				// use EventAbilityType.Avatar.
				bool is_event_ability = UnitManager.IsEventAbilityCheck( EventAbilityType.Weapon , now_weapon.mst_id );
				_WeaponEffect.GetGameObject( effect_name ).SetActive( is_event_ability );
			}
			else
			{
				_WeaponEffect.GetGameObject( effect_name ).SetActive( false );
			}
		}

		//アバター
		if( _UpperEffect != null )
		{
			// After a Whole avatar, the upper and lower ids are equal, so both auras show the same
			// state.
			Cloth uppper_cloth = Player.SearchCloth( _UpperID );
			if( uppper_cloth != null )
			{
				bool is_event_ability = UnitManager.IsEventAbilityCheck( EventAbilityType.Avatar , uppper_cloth.mst_id );
				_UpperEffect.GetGameObject( effect_name ).SetActive( is_event_ability );
			}
			else
			{
				_UpperEffect.GetGameObject( effect_name ).SetActive( false );
			}
		}
		//アバター
		if( _DownerEffect != null )
		{
			Cloth downer_cloth = Player.SearchCloth( _DownerID );
			if( downer_cloth != null )
			{
				bool is_event_ability = UnitManager.IsEventAbilityCheck( EventAbilityType.Avatar , downer_cloth.mst_id );
				_DownerEffect.GetGameObject( effect_name ).SetActive( is_event_ability );
			}
			else
			{
				_DownerEffect.GetGameObject( effect_name ).SetActive( false );
			}
		}
		//アバター
		if( _HeadEffect != null )
		{
			// The head slot follows the same rule, so an empty or missing head cloth hides its
			// aura.
			Cloth head_cloth = Player.SearchCloth( _HeadID );
			if( head_cloth != null )
			{
				bool is_event_ability = UnitManager.IsEventAbilityCheck( EventAbilityType.Avatar , head_cloth.mst_id );
				_HeadEffect.GetGameObject( effect_name ).SetActive( is_event_ability );
			}
			else
			{
				_HeadEffect.GetGameObject( effect_name ).SetActive( false );
			}
		}
	}
}//public class UnitEquipmentIcons : MonoBehaviour
