/*
 * Renders one recycled list cell for an equipment item, either a weapon or a cloth, chosen by
 * which ID on the list entry is non-zero. SetContent resets the cell, binds its drag cameras to
 * the owner list, and fills in several parts: a selection check mark, an "equipped by another
 * unit" icon, an asynchronously loaded item icon, stacked effect badges, an event-ability effect
 * and multiple-copy markers. The badge decisions come from the Check_ helpers, which evaluate the
 * item against the unit in focus. _OldItem remembers the previous item so a redraw of the same
 * item can skip reinitialising the equipped-unit icon.
 */
using UnityEngine;

public class FittingIconListContent : CameraListViewContent
{
	[SerializeField]
	UIIcon			m_IcnObject;
	[SerializeField]
	UISprite		m_IconCheck;
	[SerializeField]
	protected EquipedUnitIcon	_EquipedIcon;

	[SerializeField]
	GameObject		m_EffectIconBase;
	/// <summary>
	/// Vertical spacing between stacked effect badges.
	/// </summary>
	[SerializeField]
	int				m_Icon_Y_Volue;
	[SerializeField]
	GameObject[]	m_EffectIcon;

	[SerializeField]
	GameObject		m_MultipleIconParent;
	[SerializeField]
	GameObject[]	m_MultipleIcon;

	[SerializeField]
	GameObject		m_EventAbilityEffect;

	/// <summary>
	/// IDs of the item last drawn in this cell, compared on the next SetContent call.
	/// </summary>
	EquipmentListItem _OldItem = new EquipmentListItem();	// 処理負荷軽減用;

	enum BuffIcon
	{
		CostDown,			//!< 0:装備コストを軽減
		DefenseDown,		//!< 1:装備による防御効果を軽減
	}

	/// <summary>
	/// Set by SetContent and exposed so click handlers can find the list and entry behind this
	/// cell.
	/// </summary>
	CameraListView m_Owner = null;
	int m_Index = 0;
	UIDragCamera2[]	m_DragCamera2s = null;

	public CameraListView Owner	{ get { return m_Owner; } }
	public int Index					{ get { return m_Index; } }

	// Use this for initialization
	void Awake ()
	{
		// Drag components are collected once here. SetContent points each one at the owner's
		// draggable camera.
		m_DragCamera2s = gameObject.GetComponentsInChildren<UIDragCamera2>();
		IconInit();
	}

	void OnDestroy()
	{
		m_IcnObject.IconDataRef = null;
		// Unregisters OnLoadIcon from IconManager before the cell goes away.
		IconManager.GetInstance().DelegateUnlink(this.OnLoadIcon);
	}

	public override void SetContent(CameraListView owner, int index)
	{
		m_Owner = owner;
		// IconInit hides every badge and the multiple-copy parent first, so a recycled cell never
		// shows the previous item's state.
		IconInit();

		for (int i = 0; i < (m_DragCamera2s == null ? 0 : m_DragCamera2s.Length); ++i) {
			m_DragCamera2s[i].draggableCamera = owner.draggableCamera;
		}

		EquipmentListItem eli = MenuGameData.GetInstance().EquipmentListItems[index];
		// Hidden on every call; the branches below turn it back on only when another unit has the
		// item equipped.
		_EquipedIcon.gameObject.SetActive(false);
		if (eli.weaponID != 0) {
			// otherEquipped below 0 means "not yet computed". It is cached as 1 if any unit other
			// than the focused one holds this weapon, and 0 otherwise.
			if (eli.otherEquipped < 0) {  // 一体しかあるいは街関わらずまだフラグ出してないならフラグ出す
				long unitId = MenuGameData.GetInstance().FocusUnitID;
				eli.otherEquipped = System.Array.Exists(Player.units, t =>
					t.id != unitId && t.weapon == eli.weaponID) ? 1 : 0;
			}

			Weapon weapon = Player.SearchWeapon(eli.weaponID);
			MstWeapon.Param weaponMaster = MstWeapon.instance.Search(weapon.mst_id);

			// 所持しているかのチェック
			m_IconCheck.gameObject.SetActive(false);
			// The check mark shows if this weapon or any weapon grouped in eli.List is selected.
			if (MenuGameData.GetInstance().SelectionWeapons.IsSelected(weapon.id)) {
				m_IconCheck.gameObject.SetActive(true);
			} else {
				foreach (var item in eli.List) {
					var unselectedweapon = Player.SearchWeapon(item.weaponID);
					if (MenuGameData.GetInstance().SelectionWeapons.IsSelected(unselectedweapon.id)) {
						m_IconCheck.gameObject.SetActive(true);
					break;
					}
				}
			}

			if (weapon != null && eli.otherEquipped == 1 && weapon.unit_id > 0) {
			    // The same weapon as last time reuses the already initialised equipped-unit icon
			    // and only re-enables it. A different weapon calls Init with the holder's unit
			    // master ID.
			    if (_OldItem.weaponID != eli.weaponID) {
			        Unit unit = Player.SearchUnit(weapon.unit_id);
			        if (unit != null) {
			            _EquipedIcon.Init(unit.mst_id);
			        }
			    }
			    else {
			        _EquipedIcon.gameObject.SetActive(true);
			    }
			}

			// The icon key is the model ID when it is non-zero, otherwise the master ID. If
			// LoadIcon returns false, the empty placeholder is shown instead of waiting for
			// OnLoadIcon.
			if (IconManager.GetInstance().LoadIcon(ResourceNames.WeaponIcon(
					weaponMaster.model != 0 ? weaponMaster.model : weaponMaster.id)
					, string.Empty
					, OnLoadIcon) == false) {
				m_IcnObject.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
			}

			// Badges stack upward from 0 in the order they are enabled. With a spacing of 30, a
			// lone second badge sits at 0 and two badges sit at 0 and 30.
			float iconPosY = 0f;
			if (Check_CostDown(eli.weaponID) == true) {
				GameObject iconObj = m_EffectIcon[(int)BuffIcon.CostDown];
				iconObj.SetActive(true);
				iconObj.transform.localPosition = new Vector2(0f, iconPosY);
				iconPosY += m_Icon_Y_Volue;
			}
			if (Check_AtkDown(eli.weaponID) == false) {
				GameObject iconObj = m_EffectIcon[(int)BuffIcon.DefenseDown];
				iconObj.SetActive(true);
				iconObj.transform.localPosition = new Vector2(0f, iconPosY);
				iconPosY += m_Icon_Y_Volue;
			}

			bool isEvnt = UnitManager.IsEventAbilityCheck(EventAbilityType.Weapon, weapon.mst_id);
			if (isEvnt) {
				m_EventAbilityEffect.SetActive(true);
			} else {
				m_EventAbilityEffect.SetActive(false);
			}
		}
		else if (eli.clothID != 0) {
			if (eli.otherEquipped < 0) {  // 一体しかあるいは街関わらずまだフラグ出してないならフラグ出す
				long unitId = MenuGameData.GetInstance().FocusUnitID;
				// For cloths, "another unit has it" means any other unit's cloths array contains
				// this ID.
				eli.otherEquipped = System.Array.Exists(Player.units, t =>
				   t.id != unitId && System.Array.Exists(t.cloths, k => k == eli.clothID)) ? 1 : 0;
			}

			Cloth cloth = Player.SearchCloth(eli.clothID);

			// 所持しているかのチェック
			m_IconCheck.gameObject.SetActive(false);
			if (MenuGameData.GetInstance().SelectionCloths.IsSelected(cloth.id)) {
				m_IconCheck.gameObject.SetActive(true);
			} else {
				foreach (var item in eli.List) {
					var unselectedcloth = Player.SearchCloth(item.clothID);
					if (MenuGameData.GetInstance().SelectionCloths.IsSelected(unselectedcloth.id)) {
						m_IconCheck.gameObject.SetActive(true);
						break;
					}
				}
			}

			if (cloth != null && eli.otherEquipped == 1 && cloth.unit_id > 0) {
				if (_OldItem.clothID != eli.clothID) {
					Unit unit = Player.SearchUnit(cloth.unit_id);
					if (unit != null) {
						_EquipedIcon.Init(unit.mst_id);
					}
				} else {
					_EquipedIcon.gameObject.SetActive(true);
				}
			}

			if(IconManager.GetInstance().LoadIcon(ResourceNames.AvatarIcon(cloth.mst_id)
					, string.Empty
					, OnLoadIcon) == false)
			{
				m_IcnObject.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
			}

			float iconPosY = 0f;
			if (Check_CostDown(eli.clothID) == true) {
				GameObject iconObj = m_EffectIcon[(int)BuffIcon.CostDown];
				iconObj.SetActive(true);
				iconObj.transform.localPosition = new Vector2(0f, iconPosY);
				iconPosY += m_Icon_Y_Volue;
			}
			if (Check_DefenseDown(eli.clothID) == false) {
				GameObject iconObj = m_EffectIcon[(int)BuffIcon.DefenseDown];
				iconObj.SetActive(true);
				iconObj.transform.localPosition = new Vector2(0f, iconPosY);
				iconPosY += m_Icon_Y_Volue;
			}

			bool isEvnt = UnitManager.IsEventAbilityCheck(EventAbilityType.Avatar, cloth.mst_id);
			if (isEvnt) {
				m_EventAbilityEffect.SetActive(true);
			} else {
				m_EventAbilityEffect.SetActive(false);
			}
		}

		// Recorded after drawing, so the next call compares against this item.
		_OldItem.weaponID = eli.weaponID;
		_OldItem.clothID = eli.clothID;


		m_Index = index;

		// One grouped item shows the first marker only; two or more show both; none hides the
		// markers and their parent.
		if (eli.List.Count > 0) {
			m_MultipleIconParent.SetActive(true);

			m_MultipleIcon[0].SetActive(true);
			int listcount = eli.List.Count;
			if (listcount == 1) {
				m_MultipleIcon[1].SetActive(false);
			} else {
				m_MultipleIcon[1].SetActive(true);
			}
		} else {
			m_MultipleIconParent.SetActive(false);
			m_MultipleIcon[0].SetActive(false);
			m_MultipleIcon[1].SetActive(false);
		}
	}

	void OnLoadIcon(IconDataRef icon)
	{
		// A null result leaves the current icon in place.
		if (icon != null) {
			m_IcnObject.IconDataRef = icon;
		}
	}

	public void OnBaseClick()
	{
		if(m_Owner != null)
		{
			// Forwards the click with this cell as the argument. DontRequireReceiver keeps it
			// silent when no handler exists.
			m_Owner.MessageTarget.SendMessage("OnFittingIconBaseClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}

    void IconInit() {
		// Null slots in the badge array are skipped.
		foreach (GameObject icon in m_EffectIcon) {
			if (icon == null) {
				continue;
			}
			icon.SetActive(false);
		}

		m_MultipleIconParent.SetActive(false);
    }

	/// <summary>
	/// Decides the cost-down badge. The ID is looked up as both a weapon and a cloth, and a weapon
	/// match takes priority: it returns true when the weapon's cost for the focused unit is 0.
	/// </summary>
	bool	Check_CostDown(long _targetID)
	{
		long forcusUnitID = MenuGameData.GetInstance().FocusUnitID;
		Unit forcusUnit = Player.SearchUnit(forcusUnitID);
		
		Weapon equipmentWeapon = Player.SearchWeapon(_targetID);
		Cloth equipmentCloth = Player.SearchCloth(_targetID);
		

		if (equipmentWeapon != null) {
			//cost算出
			if (EquipmentManager.GetWeaponCost(forcusUnit, equipmentWeapon) == 0) {
				return true;
			}
			return false;
		}

		MstAvatar.Param ma = MstAvatar.instance.Search(equipmentCloth.mst_id);
		if (ma == null) {
			Debug.Log("指定の装備のアバター情報がない:MasterAvaterID[ " + equipmentCloth.mst_id + " ]");
			return false;
		}

		// A cloth qualifies only when it has a non-zero series and it is either the focused unit's
		// default avatar or in the same series as the selected cloths.
		if (ma.seriesId == 0) {
			return false;
		}
		
		if (EquipmentManager.CheckDefaultAvatar(forcusUnit.mst_id, equipmentCloth.mst_id)) {
			return true;
		}

		// Holds the master IDs of the selected cloths. Selected IDs with no owned cloth are
		// skipped, and unused slots stay 0.
		int[] selectionClothMaster = new int[3];
		int counter = 0;
		foreach (long selected in MenuGameData.GetInstance().SelectionCloths.Selects()) {
			int selectedCloth = (int)selected;
			Cloth selectedClothMaster = Player.SearchCloth(selectedCloth);
			if (selectedClothMaster == null) {
				continue;
			}
			selectionClothMaster[counter] = selectedClothMaster.mst_id;
			++counter;
		}


		if (EquipmentManager.CheckAvatarSeriesId(equipmentCloth.mst_id, selectionClothMaster) == true) {
			return true;
		}

		return false;

	}
	/// <summary>
	/// Weapons never get this result. For cloths it is false when either master row is missing;
	/// otherwise it comes from CheckAvatarDefenseDown, which also takes the cloth level.
	/// </summary>
	bool	Check_DefenseDown(long _targetID)
	{
		long forcusUnitID = MenuGameData.GetInstance().FocusUnitID;
		Unit forcusUnit = Player.SearchUnit(forcusUnitID);
		
		Weapon equipmentWeapon = Player.SearchWeapon(_targetID);
		Cloth equipmentCloth = Player.SearchCloth(_targetID);
		
		if (equipmentWeapon != null) {
			return false;
		}

		MstUnit.Param mu = MstUnit.instance.Search(forcusUnit.mst_id);
		MstAvatar.Param ma = MstAvatar.instance.Search(equipmentCloth.mst_id);
		
		if (mu == null || ma == null) {
			Debug.Log("マスターデータ情報がない:UnitMasterID[ "+ forcusUnit.mst_id+" ]  AvaterMasterID[ " + equipmentCloth.mst_id + " ]");
			return false;
		}

		// 装備者がアバターの初期装備可能ではない場合 
		if (EquipmentManager.CheckAvatarDefenseDown(forcusUnit.mst_id, equipmentCloth.mst_id, equipmentCloth.level)) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Non-weapons return false. For weapons the result comes from CheckWeaponAtkDown with the
	/// focused unit's master ID.
	/// </summary>
	bool	Check_AtkDown(long _targetID)
	{
		long forcusUnitID = MenuGameData.GetInstance().FocusUnitID;
		Unit forcusUnit = Player.SearchUnit(forcusUnitID);
		Weapon equipmentWeapon = Player.SearchWeapon(_targetID);

		if (equipmentWeapon == null) {
			return false;
		}

		if (EquipmentManager.CheckWeaponAtkDown(forcusUnit.mst_id, equipmentWeapon.mst_id)) {
			return true;
		}

		return false;

	}
}
