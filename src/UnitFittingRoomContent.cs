/*
 * Drives an equipment fitting screen for the unit whose id is held in MenuGameData.FocusUnitID,
 * showing a rotatable preview model, four slot icons (weapon, upper, downer, head), a sorted
 * equipment list and stat comparisons. BeginPageIn resets slide and fade state, restores the saved
 * sort, then Init rebuilds the preview model, slot icons and stats from the weapon and cloth
 * selections shared in MenuGameData. Each frame, Update springs the side pages toward the chosen
 * slot and fades the panels. Once the icon panel has slid out of view, Update rebuilds that slot's
 * list. List, eject and auto-equip clicks rewrite the shared selections and call Init again;
 * _IsModelLoadWaiting blocks list clicks until the new model has loaded. Deciding sends the
 * selection over the network when online, or applies it locally, then leaves the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

//-------------------------------------------------------------------------------

public class UnitFittingRoomContent : SubPageContent {

	/// <summary>
	/// Bit values let UpdateUnit OR together the slots whose icon load was started, so Init can
	/// test each slot separately. The same type also holds a single slot in _SelectIconType, where
	/// 0 means no slot is selected.
	/// </summary>
	[Flags]
	public enum AVATARFLAG {
		WEAPON = 0x01,
		UPPER = 0x02,
		DOWNER = 0x04,
		HEAD = 0x08,
	}

	[SerializeField]
	private MyRoomTop m_MyRoomTop  = null;
	[SerializeField]
	TopTitleControl _TopTitle = null;
	[SerializeField]
	private MenuBackgroundController m_MenuBackground = null;

	[SerializeField]
	private GameObject m_ModelUIRoot = null;
	[SerializeField]
	private Camera m_PreviewCamera = null;
	[SerializeField]
	private GameObject m_Rotate = null;
	[SerializeField]
	private GameObject m_Pivot = null;

	/// <summary>
	/// Placeholder that OnLoadIcon shows on both the side icon and the fitment icon when an icon
	/// load hands back null.
	/// </summary>
	[SerializeField]
	private UIIconData m_EmptyAvatarIconData = null;

	/// <summary>
	/// Per-slot placeholders. Init shows them on slots whose icon load was not started, and the
	/// OnSelect methods show them on the list's eject entry.
	/// </summary>
	[SerializeField]
	private UIIconData m_WeaponIconEmptyData  = null;
	[SerializeField]
 	private UIIconData m_UpperIconEmptyData  = null;
	[SerializeField]
 	private UIIconData m_DownerIconEmptyData  = null;
	[SerializeField]
 	private UIIconData m_HeadIconEmptyData  = null;

	[SerializeField]
	private UIIcon m_ListEjectIcon = null;
	[SerializeField]
	private GameObject m_ListEjectCursor = null;

	/// <summary>
	/// Holds all side pages in a row; Update springs its x toward -640 times m_SideSlideIndex.
	/// </summary>
	[SerializeField]
	private GameObject m_SideSlidePivot = null;

 	[SerializeField]
	private UIPanel m_MainPanel = null;
 	[SerializeField]
	private UIPanel m_SidePanel = null;

 	[SerializeField]
	private UIPanel m_IconPanel = null;
	[SerializeField]
	private GameObject m_CameraListUIRoot = null;
	[SerializeField]
	private CameraListView m_CameraListView = null;
	[SerializeField]
	private UIIcon m_WeaponIcon = null;
	[SerializeField]
	private UIIcon m_UpperIcon = null;
	[SerializeField]
	private UIIcon m_DownerIcon = null;
	[SerializeField]
	private UIIcon m_HeadIcon = null;
	
	/// <summary>
	/// Each content keeps the ID of the item currently set in its slot. The OnSelect methods search
	/// the list for that ID, and SetPreviewModelEquipmentParameters looks cloths up by it.
	/// </summary>
	[SerializeField]
	EquipmentFitmentContent	_WeaponContent;
	[SerializeField]
	EquipmentFitmentContent	_UpperContent;
	[SerializeField]
	EquipmentFitmentContent	_DownerContent;
	[SerializeField]
	EquipmentFitmentContent	_HeadContent;

	[SerializeField]
	UnitFittingRoomUnderPanel _UnderPanel	= null;

	[SerializeField]
	UnitBaseFluctuationParams _UnitBaseParams	= null;
	[SerializeField]
	UnitResistParameters	_UnitResistParams	= null;
	[SerializeField]
	UILabel _UnitTags	= null;
	[SerializeField]
	GameObject	_SortButtonCover		= null;
	
	/// <summary>
	/// The first spring moves the side pages; the second slides the icon panel between -200
	/// (hidden) and 0 (shown).
	/// </summary>
	private PositionSpring m_PageFadeInSpring = new PositionSpring();
	private PositionSpring m_IconFadeSpring = new PositionSpring();

	/// <summary>
	/// The page being moved to: 0 is the main view and 1 to 4 are weapon, upper, downer and head,
	/// as OnIconClick sets them.
	/// </summary>
	private int m_SideSlideIndex = 0;
	/// <summary>
	/// The page whose list was last built. It stays behind m_SideSlideIndex until the icon panel
	/// has fully slid out; setting it to 0 forces Update to rebuild the list.
	/// </summary>
	private int m_IconIndex = 0;

	/// <summary>
	/// While true, the panels fade out so only the model is shown; OnIconClick on the current page
	/// and OnClick toggle it.
	/// </summary>
	private bool m_ModelOnly;
	private bool m_Dragging = false;

	/// <summary>
	/// Chooses which equipment SetPreviewModelEquipmentParameters counts. A single slot compares
	/// only that slot's item; 0 compares everything selected.
	/// </summary>
	private AVATARFLAG _SelectIconType = (AVATARFLAG)0;

	/// <summary>
	/// True from the moment a preview model is requested until 0.2 s after it loads; the list and
	/// eject click handlers return early while it is set.
	/// </summary>
	private bool _IsModelLoadWaiting = false;

	/// <summary>
	/// Defaults only; BeginPageIn replaces them with the saved option when one exists, and the
	/// order panel replaces them when confirmed.
	/// </summary>
	private SortOrder		_SortOrder = SortOrder.Desc;	
	private SortType		_SortType = SortType.Rarity;
	
	/// <summary>
	/// The live preview instance. Init and EndPageOut destroy it before anything replaces it.
	/// </summary>
	private GameObject m_Model = null;

	//-------------------------------------------------------------------------------
	
	public override void	BeginPageIn(WinMoniker thisMoniker)
	{
		// 編集画面へ戻ってきたときだけ下記実行
		if(MenuGameData.GetInstance().EquipEditStart) {
			// The flag is cleared so a later BeginPageIn without it keeps the current page
			// position and spring state, and only resets the per-visit values below.
			MenuGameData.GetInstance().EquipEditStart = false;
			m_PageFadeInSpring.SetKV(100.0f, 16.0f, 0.0f, 0.5f);
			m_PageFadeInSpring.Reset();
			m_IconFadeSpring.SetKV(200.0f, 32.0f, 0.0f, 40.0f);
			m_IconFadeSpring.Reset();
			Vector3 localPosition = m_SideSlidePivot.transform.localPosition;
			localPosition.x = 0;
			m_SideSlidePivot.transform.localPosition = localPosition;
			m_IconPanel.gameObject.SetActive(false);
			m_CameraListUIRoot.SetActive(false);
			// -200 is the hidden x that Update aims for, so the panel starts already out of view.
			m_IconPanel.transform.localPosition = new Vector3(-200, 0, 0);
			m_SideSlideIndex = 0;
		}
		// m_IconIndex returns to 0 while m_SideSlideIndex may stay nonzero. Update then sees them
		// differ, slides the icon panel out and, once snapped, rebuilds the list for
		// m_SideSlideIndex.
		m_IconIndex = 0;
		m_MainPanel.alpha = 1;
		m_SidePanel.alpha = 1;
		m_ModelOnly = false;
		m_Dragging = false;
		this._SelectIconType = (AVATARFLAG)0;

		// Sort order and type come from the option saved for the fitting-room menu. With no option
		// object, the values from the previous visit or the field defaults stay.
		if(GameOptionManager.GetGameOption() != null)
		{
			GameOption.SortMenuType sortMenuType = GameOption.SortMenuType.FittingRoom;
			GameOption	gameOption = GameOptionManager.GetGameOption();
			
			_SortOrder = (SortOrder)gameOption.GetSortOrder(sortMenuType);
			_SortType = (SortType)gameOption.GetSortType(sortMenuType);

			_SortButtonCover.SetActive(false);

			//装備整理ソート設定
			EquipmentOrderManager._SortCostDownStart = true;
		}

		// Every slot is reset to empty first because UpdateUnit only sets status on slots that
		// have an item selected, so a slot emptied since the last visit would otherwise keep stale
		// data.
		RefleshEmptyStatus();
		Init();

		// バラック背景初期化
		m_MenuBackground.NextBarrackType(MenuBackgroundController.BarrackType.BARRACK_MAIN);
	}
	
	/// <summary>
	/// Nothing needs to happen once the page has finished arriving.
	/// </summary>
	public override void	EndPageIn(WinMoniker thisMoniker)
	{
	}
	
	/// <summary>
	/// Starts switching the background back as the page begins to leave.
	/// </summary>
	public override void	BeginPageOut(WinMoniker thisMoniker)
	{
		// 通常背景へ
		m_MenuBackground.NextNormalType();
	}
	
	/// <summary>
	/// Runs after the page has left: the preview model is destroyed and the list view drops its
	/// scroll area and stock, so the next ListContentUpdate has to rebuild them.
	/// </summary>
	public override void	EndPageOut(WinMoniker thisMoniker)
	{
		m_ModelUIRoot.SetActive(false);
		if (m_Model != null) {
			GameObject.Destroy(m_Model);
		}
		m_Model = null;
		m_IconPanel.gameObject.SetActive(false);
		m_CameraListView.DeleteScrollArea();
		m_CameraListView.DeleteStock();
		m_CameraListUIRoot.SetActive(false);
	}

	//-------------------------------------------------------------------------------

	void Update()
	{
		// Runs every frame: slides the side pages, fades the panels, moves the icon panel,
		// rebuilds the list when the panel is hidden, then refreshes the effect icons.
		float deltaTime = Time.deltaTime;
		
		// Each page is 640 units wide, so page 2 (upper) targets x = -1280.
		float targetSideSlidePosition = -m_SideSlideIndex * 640;
		Vector3 localPosition = m_SideSlidePivot.transform.localPosition;
		localPosition.x = m_PageFadeInSpring.Update(targetSideSlidePosition, localPosition.x, deltaTime);
		m_SideSlidePivot.transform.localPosition = localPosition;

		// Panels hide while model-only view is on or while the model is being dragged.
		bool hideSide = m_ModelOnly || m_Dragging;
		if (hideSide) {
			// The rate 1/0.25 fades fully in or out in 0.25 s; at 60 fps each frame changes alpha
			// by about 0.067, clamped to the range 0 to 1.
			m_MainPanel.alpha = Mathf.Max(0.0f, m_MainPanel.alpha - (deltaTime * (1.0f / 0.25f)));
			m_SidePanel.alpha = Mathf.Max(0.0f, m_SidePanel.alpha - (deltaTime * (1.0f / 0.25f)));
		} else {
			m_MainPanel.alpha = Mathf.Min(1.0f, m_MainPanel.alpha + (deltaTime * (1.0f / 0.25f)));
			m_SidePanel.alpha = Mathf.Min(1.0f, m_SidePanel.alpha + (deltaTime * (1.0f / 0.25f)));
		}
		
		// The icon panel slides in only when the list already built matches the target page, that
		// page is a slot page rather than 0, and the panels are visible.
		if (m_SideSlideIndex == m_IconIndex && (m_IconIndex != 0) && !hideSide) {
			localPosition = m_IconPanel.transform.localPosition;
			localPosition.x = m_IconFadeSpring.Update(0.0f, localPosition.x, deltaTime);
			m_IconPanel.transform.localPosition = localPosition;
		} else {
			// Snapped is checked before and after the step. A snapped state left from the slide-in
			// is reset first, so only arrival at -200 triggers the rebuild below.
			if (m_IconFadeSpring.Snapped) {
				m_IconFadeSpring.Reset();
			}
			localPosition = m_IconPanel.transform.localPosition;
			localPosition.x = m_IconFadeSpring.Update(-200.0f, localPosition.x, deltaTime);
			m_IconPanel.transform.localPosition = localPosition;
			if (m_IconFadeSpring.Snapped) {
				m_IconFadeSpring.Reset ();
				
				// The list is rebuilt only while the panel is out of view. After m_IconIndex
				// catches up, the first branch above slides the panel back in on the following
				// frames.
				m_IconIndex = m_SideSlideIndex;
				switch (m_IconIndex) {
					case 0:
						m_IconPanel.gameObject.SetActive(false);
						m_CameraListUIRoot.SetActive(false);
						break;
					case 1:
						// リストの更新
						m_ListEjectCursor.SetActive(MenuGameData.GetInstance().SelectionWeapons.Selects().Length == 0 );
						OnSelectWeaponIcon();
						break;
					case 2:
						// The cursor starts on and goes off if any selected cloth covers this
						// slot; a Whole cloth counts for both upper and downer but not head.
						m_ListEjectCursor.SetActive(true);
						foreach (long instanceID in MenuGameData.GetInstance().SelectionCloths.Selects()) {
							Cloth cloth = Player.SearchCloth(instanceID);
							if (cloth != null) {
								MstAvatar.Param avatarParameter = MstAvatar.instance.Search(cloth.mst_id);
								if (avatarParameter.avatarType == AvatarType.Upper || avatarParameter.avatarType == AvatarType.Whole) {
									m_ListEjectCursor.SetActive(false);
								}
							}
						}

						OnSelectUpperIcon();
						break;
					case 3:
						m_ListEjectCursor.SetActive(true);
						foreach (long instanceID in MenuGameData.GetInstance().SelectionCloths.Selects()) {
							Cloth cloth = Player.SearchCloth(instanceID);
							if (cloth != null) {
								MstAvatar.Param avatarParameter = MstAvatar.instance.Search(cloth.mst_id);
								if (avatarParameter.avatarType == AvatarType.Downer || avatarParameter.avatarType == AvatarType.Whole) {
									m_ListEjectCursor.SetActive(false);
								}
							}
						}

						OnSelectDownerIcon();
						break;
					case 4:
						m_ListEjectCursor.SetActive(true);
						foreach (long instanceID in MenuGameData.GetInstance().SelectionCloths.Selects()) {
							Cloth cloth = Player.SearchCloth(instanceID);
							if (cloth != null) {
								MstAvatar.Param avatarParameter = MstAvatar.instance.Search(cloth.mst_id);
								if (avatarParameter.avatarType == AvatarType.Head) {
									m_ListEjectCursor.SetActive(false);
								}
							}
						}

						OnSelectHeadIcon();
						break;
				}
			}
		}

		Update_SetEffect();
	}

	/// <summary>
	/// Returns true when the unit's rarity is below the cloth's rarity or EquipmentManager reports
	/// a defense drop for this unit, cloth and level; it returns false when either master record is
	/// missing. Update_SetEffect shows a slot's second icon only when this is false.
	/// </summary>
	private bool DefDownCheck(Unit unit ,Cloth cloth)
	{
		MstUnit.Param	mstUnit = MstUnit.instance.Search(unit.mst_id);
		MstAvatar.Param	mstAvatar = MstAvatar.instance.Search(cloth.mst_id);

		if(mstUnit == null || mstAvatar == null)
		{
			Debug.Log("マスターデータ情報がない:UnitMasterID[ " + unit.mst_id + " ]  AvaterMasterID[ " + cloth.mst_id + " ]");
			return false;
		}

		if (mstUnit.rarity < mstAvatar.rarity)
		{
			return true;
		}
		if(EquipmentManager.CheckAvatarDefenseDown(unit.mst_id,cloth.mst_id,cloth.level))
		{
			return true;
		}

		return false;
	}
	/// <summary>
	/// A null weapon counts as no attack drop; otherwise EquipmentManager decides from the unit and
	/// weapon master ids.
	/// </summary>
	private bool AtkDownCheck(Unit unit ,Weapon weapon)
	{
		if (weapon == null)
		{
			return false;
		}
		if(EquipmentManager.CheckWeaponAtkDown(unit.mst_id,weapon.mst_id))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Builds the weapon list for the focused unit's weapon type with the current sort, compresses
	/// it, and stores it in MenuGameData, where the list view and OnFittingIconBaseClick read it.
	/// It then counts entries until one's clothID matches the weapon content's ID and marks the
	/// weapon slot as selected.
	/// </summary>
	void OnSelectWeaponIcon()
	{
		print ("OnSelectWeaponIcon : " + m_SideSlideIndex);
		m_ListEjectIcon.IconData = m_WeaponIconEmptyData;

		// 現在編集しているユニットのデータを取得
		Unit LocalUnitData = Player.SearchUnit( MenuGameData.GetInstance().FocusUnitID );
		MstUnit.Param mstUnit = MstUnit.instance.Search(LocalUnitData.mst_id);
		
		// リストの更新
		EquipmentListItem[] EquipmentListItems = EquipmentOrderManager.InitWeaponEquipmentList(mstUnit.weaponType,_SortOrder,_SortType).ToArray();

		EquipmentListItems = EquipmentOrderManager.GetCompressionListItem(EquipmentListItems).ToArray();

		MenuGameData.GetInstance().InitEquipmentList(EquipmentListItems);
		int index = 0;

		foreach (EquipmentListItem equipItems in MenuGameData.GetInstance().EquipmentListItems) {
			if (equipItems.clothID == _WeaponContent.ID) {
				break;
			}
			index++;
		}

		print ("+++ SelectWeapon clothID:" + _WeaponContent.ID + " index:" + index);
		// If nothing matches, index ends at Length, so 0 is passed instead; with 5 items and no
		// match, index is 5 and ListContentUpdate(0) runs.
		ListContentUpdate(index < MenuGameData.GetInstance ().EquipmentListItems.Length ? index : 0 );
		this._SelectIconType = AVATARFLAG.WEAPON;
	}
	
	/// <summary>
	/// Same pipeline as the weapon list, but the items come from GetInitAvatarTypeList for the
	/// focused unit and the Upper avatar type.
	/// </summary>
	void OnSelectUpperIcon()
	{
		m_ListEjectIcon.IconData = m_UpperIconEmptyData;

		long unitID = MenuGameData.GetInstance().FocusUnitID;
		AvatarType avatarType = AvatarType.Upper;

		EquipmentListItem[] EquipmentListItems = EquipmentOrderManager.GetInitAvatarTypeList(unitID,_SortOrder,_SortType,avatarType).ToArray();
		EquipmentListItems = EquipmentOrderManager.GetCompressionListItem(EquipmentListItems).ToArray();
		MenuGameData.GetInstance().InitEquipmentList(EquipmentListItems);
		int index = 0;

		foreach (EquipmentListItem equipItems in MenuGameData.GetInstance().EquipmentListItems) {
			if (equipItems.clothID == _UpperContent.ID) {
				break;
			}
			index++;
		}

		print ("+++ SelectUpper clothID:" + _UpperContent.ID + " index:" + index);
		ListContentUpdate(index < MenuGameData.GetInstance ().EquipmentListItems.Length ? index : 0 );

		this._SelectIconType = AVATARFLAG.UPPER;

	}

	/// <summary>
	/// Same pipeline for the Downer avatar type, matched against the downer content's ID.
	/// </summary>
	void OnSelectDownerIcon()
	{
		m_ListEjectIcon.IconData = m_DownerIconEmptyData;

		long unitID = MenuGameData.GetInstance().FocusUnitID;
		AvatarType avatarType = AvatarType.Downer;

		EquipmentListItem[] EquipmentListItems = EquipmentOrderManager.GetInitAvatarTypeList(unitID,_SortOrder,_SortType,avatarType).ToArray();
		EquipmentListItems = EquipmentOrderManager.GetCompressionListItem(EquipmentListItems).ToArray();
		MenuGameData.GetInstance().InitEquipmentList(EquipmentListItems);
		int index = 0;

		foreach (EquipmentListItem equipItems in MenuGameData.GetInstance().EquipmentListItems) {
			if (equipItems.clothID == _DownerContent.ID) {
				break;
			}
			index++;
		}
		
		print ("+++ SelectDowner clothID:" + _DownerContent.ID + " index:" + index);
		ListContentUpdate(index < MenuGameData.GetInstance ().EquipmentListItems.Length ? index : 0 );

		this._SelectIconType = AVATARFLAG.DOWNER;

	}
	
	/// <summary>
	/// Same pipeline for the Head avatar type, matched against the head content's ID.
	/// </summary>
	void OnSelectHeadIcon()
	{
		m_ListEjectIcon.IconData = m_HeadIconEmptyData;

		long unitID = MenuGameData.GetInstance().FocusUnitID;
		AvatarType avatarType = AvatarType.Head;

		EquipmentListItem[] EquipmentListItems = EquipmentOrderManager.GetInitAvatarTypeList(unitID,_SortOrder,_SortType,avatarType).ToArray();
		EquipmentListItems = EquipmentOrderManager.GetCompressionListItem(EquipmentListItems).ToArray();
		MenuGameData.GetInstance().InitEquipmentList(EquipmentListItems);
		int index = 0;

		foreach (EquipmentListItem equipItems in MenuGameData.GetInstance().EquipmentListItems) {
			if (equipItems.clothID == _HeadContent.ID) {
				break;
			}
			index++;
		}
		
		print ("+++ SelectHead clothID:" + _HeadContent.ID + " index:" + index);
		ListContentUpdate(index < MenuGameData.GetInstance ().EquipmentListItems.Length ? index : 0 );

		this._SelectIconType = AVATARFLAG.HEAD;
	}

	/// <summary>
	/// Shows the icon panel and list root, resizes the scroll area to the stored list's length,
	/// redraws the entries, then recomputes the stat comparison for the current slot.
	/// </summary>
	private void ListContentUpdate(int activeIndex)
	{
		m_IconPanel.gameObject.SetActive(true);
		m_CameraListUIRoot.SetActive(true);
		m_CameraListView.ResetScrollArea(MenuGameData.GetInstance ().EquipmentListItems.Length);
		m_CameraListView.ContentUpdate();

		SetPreviewModelEquipmentParameters();
	}

	//-------------------------------------------------------------------------------

	void OnDestroy()
	{
		// Icon references are cleared and the four load callbacks are unlinked so pending icon
		// loads no longer call this component. New delegates made from the same method and target
		// compare equal, which lets the unlink match the ones passed to LoadIcon.
		m_WeaponIcon.IconDataRef = null;
		m_UpperIcon.IconDataRef = null;
		m_DownerIcon.IconDataRef = null;
		m_HeadIcon.IconDataRef = null;
		
		IconManager.GetInstance().DelegateUnlink(new IconData.OnLoadIcon(OnLoadIconWeapon));
		IconManager.GetInstance().DelegateUnlink(new IconData.OnLoadIcon(OnLoadIconUpper));
		IconManager.GetInstance().DelegateUnlink(new IconData.OnLoadIcon(OnLoadIconDowner));
		IconManager.GetInstance().DelegateUnlink(new IconData.OnLoadIcon(OnLoadIconHead));
	}

	/// <summary>
	/// Rebuilds the whole preview: it destroys the old model, has UpdateUnit request a new one and
	/// start icon loads, then puts placeholders on slots whose load was not started.
	/// </summary>
	private void Init() {
		m_ModelUIRoot.SetActive(true);
		if (m_Model != null) {
			GameObject.Destroy(m_Model);
		}
		m_Model = null;
		
		AVATARFLAG icons = UpdateUnit();

		// A clear bit means no load was started for that slot; if only a weapon icon loaded, icons
		// is 0x01 and the other three slots get their empty data.
		if ((icons & AVATARFLAG.WEAPON) == 0) {
			m_WeaponIcon.IconData = m_WeaponIconEmptyData;
		}
		if ((icons & AVATARFLAG.UPPER) == 0) {
			m_UpperIcon.IconData = m_UpperIconEmptyData;
		}
		if ((icons & AVATARFLAG.DOWNER) == 0) {
			m_DownerIcon.IconData = m_DownerIconEmptyData;
		}
		if ((icons & AVATARFLAG.HEAD) == 0) {
			m_HeadIcon.IconData = m_HeadIconEmptyData;
		}
	}

	/// <summary>
	/// Puts all four fitment contents back to empty before they are filled again.
	/// </summary>
	private void RefleshEmptyStatus()
	{
		_WeaponContent.SetEmptyStatus();
		_UpperContent.SetEmptyStatus();
		_DownerContent.SetEmptyStatus();
		_HeadContent.SetEmptyStatus();
	}

	/// <summary>
	/// Builds the preview from the current selections. It assembles an Avatar from the unit's
	/// default inner wear plus the selected cloths, requests the model, starts icon loads, fills
	/// the fitment contents, refreshes stats, tags and unusable-slot flags, and returns the flags
	/// of the icon loads started.
	/// </summary>
	private AVATARFLAG UpdateUnit() {
		AVATARFLAG icons = (AVATARFLAG)0;

		Unit unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);

		Weapon modelWeapon = null;
		MstWeapon.Param modelWeaponParameter = null;
		// If several weapons are selected, the last one wins; a missing weapon is looked up as
		// master id 0.
		foreach (long instanceID in MenuGameData.GetInstance().SelectionWeapons.Selects()) {
			modelWeapon = Player.SearchWeapon(instanceID);
			modelWeaponParameter = MstWeapon.instance.Search(modelWeapon == null ? 0 : modelWeapon.mst_id);
		}
		{
			Avatar avatar = new Avatar();
			{
				// The unit's default inner upper and downer go into the Avatar before any selected
				// cloth is added.
				MstDefaultAvatar.Param defaultAvatarParameter = MstDefaultAvatar.instance.Search(unit.mst_id);
				if (defaultAvatarParameter != null) {
					avatar.Add(defaultAvatarParameter.innerUpper, 1, AvatarType.Upper);
					avatar.Add(defaultAvatarParameter.innerDowner, 1, AvatarType.Downer);
				}
				
				foreach (long instanceID in MenuGameData.GetInstance().SelectionCloths.Selects()) {
					Cloth cloth = Player.SearchCloth(instanceID);
					MstAvatar.Param avatarParameter = MstAvatar.instance.Search(cloth == null ? 0 : cloth.mst_id);
					// A cloth that can't be found is added with master id 0 and level 1.
					avatar.Add(avatarParameter, cloth == null ? 1 : cloth.level);
				}
				
				// Set before the request so list and eject clicks are blocked until
				// OnModelLoadWaiting clears it.
				_IsModelLoadWaiting = true;

				UnitFactory.instance.CreateUnitForPreview(unit.mst_id, Vector3.zero, Quaternion.identity, false, modelWeaponParameter, avatar,OnLoadModel);

				_UnderPanel.IconInit();

				if(modelWeapon != null)
				{
					// The icon resource uses the weapon's model id when it is nonzero, or
					// otherwise its own id: a model of 0 and an id of 1203 give WeaponIcon(1203).
					// The slot bit is set only when LoadIcon returns true.
					if (IconManager.GetInstance().LoadIcon(
					ResourceNames.WeaponIcon(modelWeaponParameter.model != 0 ? modelWeaponParameter.model: modelWeaponParameter.id),
					string.Empty,
					new IconData.OnLoadIcon(OnLoadIconWeapon))) {
						icons |= AVATARFLAG.WEAPON;
					}
					_WeaponContent.SetWeaponStatus(m_CameraListView,unit.mst_id,(int)modelWeapon.id);
				}
				
				foreach (long instanceID in MenuGameData.GetInstance().SelectionCloths.Selects()) {
					Cloth cloth = Player.SearchCloth(instanceID);
					if (cloth != null) {
						MstAvatar.Param avatarParameter = MstAvatar.instance.Search(cloth.mst_id);
						if (avatarParameter != null) {
							switch (avatarParameter.avatarType) {
								// A Whole cloth loads the same icon into both the upper and the
								// downer slot and fills both contents.
								case AvatarType.Whole:
									if (IconManager.GetInstance().LoadIcon(ResourceNames.AvatarIcon(cloth.mst_id), string.Empty, new IconData.OnLoadIcon(OnLoadIconUpper))) {
										icons |= AVATARFLAG.UPPER;
									}
									if (IconManager.GetInstance().LoadIcon(ResourceNames.AvatarIcon(cloth.mst_id), string.Empty, new IconData.OnLoadIcon(OnLoadIconDowner))) {
										icons |= AVATARFLAG.DOWNER;
									}
									
									_UpperContent.SetAvatarStatus(m_CameraListView,unit.mst_id,(int)cloth.id,EquipmentCategoryIcon.Upper);
									_DownerContent.SetAvatarStatus(m_CameraListView,unit.mst_id,(int)cloth.id,EquipmentCategoryIcon.Lower);
									
									break;
								case AvatarType.Upper:
									if (IconManager.GetInstance().LoadIcon(ResourceNames.AvatarIcon(cloth.mst_id), string.Empty, new IconData.OnLoadIcon(OnLoadIconUpper))) {
										icons |= AVATARFLAG.UPPER;
									}
									
									_UpperContent.SetAvatarStatus(m_CameraListView,unit.mst_id,(int)cloth.id,EquipmentCategoryIcon.Upper);
									
									break;
								case AvatarType.Downer:
									if (IconManager.GetInstance().LoadIcon(ResourceNames.AvatarIcon(cloth.mst_id), string.Empty, new IconData.OnLoadIcon(OnLoadIconDowner))) {
										icons |= AVATARFLAG.DOWNER;
									}
									
									_DownerContent.SetAvatarStatus(m_CameraListView,unit.mst_id,(int)cloth.id,EquipmentCategoryIcon.Lower);
									break;
								
								case AvatarType.Head:
									if (IconManager.GetInstance().LoadIcon(ResourceNames.AvatarIcon(cloth.mst_id), string.Empty, new IconData.OnLoadIcon(OnLoadIconHead))) {
										icons |= AVATARFLAG.HEAD;
									}
									
									_HeadContent.SetAvatarStatus(m_CameraListView,unit.mst_id,(int)cloth.id,EquipmentCategoryIcon.Head);
									
									break;
							}
						}
					}
				}
				// Stats are recalculated after the contents have their new IDs, because the
				// single-slot branches read those IDs.
				SetPreviewModelEquipmentParameters();
				
				MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);
				_UnitTags.text = MstUnitManager.GetUnitTagText(mstUnit,true);

				// Each flag is true when the unit's master data gives that slot no weapon or armor
				// type.
				_UnderPanel.SetImpossible(mstUnit.weaponType == WeaponType.None,mstUnit.upperArmor == ArmorType.None, 
										  mstUnit.downerArmor == ArmorType.None, mstUnit.headArmor == ArmorType.None);
				
				return icons;
			}
		}
	}
	
	/// <summary>
	/// Sets each stat display to a pair: a baseline with no equipment and a value with the
	/// equipment. With a slot selected, only that slot's item counts; with none, every selected
	/// weapon and cloth counts. Cloth levels are only collected in the no-slot branch.
	/// </summary>
	private void SetPreviewModelEquipmentParameters() {
		Unit unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
		List<Cloth> Clothes  = new List<Cloth>();
		List<long>	ClothIDs = new List<long>();
		List<int> ClothLevels = new List<int>();
		int weaponMstID = 0;
		int weaponLevel = 0;
		
		// For the weapon slot, the last selected weapon found supplies the master id and level;
		// cloths stay empty.
		if (this._SelectIconType == AVATARFLAG.WEAPON) {
			print ("WEAPON : " + this._SelectIconType + " id :" + this._WeaponContent.ID);

			foreach (long instanceID in MenuGameData.GetInstance().SelectionWeapons.Selects()) {
				Weapon weapon = Player.SearchWeapon(instanceID);
				if (weapon != null) {
					weaponMstID = weapon.mst_id;
					weaponLevel		= weapon.level;
				}
			}

		} else if (this._SelectIconType == AVATARFLAG.UPPER) {
			print ("UPPER : " + this._SelectIconType + " id :" + this._UpperContent.ID);
			// Cloth slots look up the item through the content's ID, so the comparison follows
			// what the fitment content holds.
			Cloth upperCloth = Player.SearchCloth(this._UpperContent.ID);
			if(upperCloth != null)
			{
				Clothes.Add(upperCloth);
				ClothIDs.Add(upperCloth.mst_id);
			}
		} else if (this._SelectIconType == AVATARFLAG.DOWNER) {
			print ("DOWNER : " + this._SelectIconType + " id :" + this._DownerContent.ID);
			Cloth downerCloth = Player.SearchCloth(this._DownerContent.ID);
			if(downerCloth != null)
			{
				Clothes.Add(downerCloth);
				ClothIDs.Add(downerCloth.mst_id);
			}
		} else if (this._SelectIconType == AVATARFLAG.HEAD) {
			print ("HEAD : " + this._SelectIconType + " id :" + this._HeadContent.ID);
			Cloth headCloth = Player.SearchCloth(this._HeadContent.ID);
			if(headCloth != null)
			{
				Clothes.Add(headCloth);
				ClothIDs.Add(headCloth.mst_id);
			}
		} else { // 全クリア
			foreach (long instanceID in MenuGameData.GetInstance().SelectionWeapons.Selects()) {
				Weapon weapon = Player.SearchWeapon(instanceID);
				if(weapon != null)
				{
					weaponMstID = weapon.mst_id;
					weaponLevel		= weapon.level;
				}
			}
			foreach (long instanceID in MenuGameData.GetInstance().SelectionCloths.Selects()) {
				Cloth cloth = Player.SearchCloth(instanceID);
				if(cloth != null)
				{
					Clothes.Add(cloth);
					ClothIDs.Add(cloth.mst_id);
					ClothLevels.Add(cloth.level);
				}
			}
		}
		// The first argument is always the unequipped baseline and the second the equipped value;
		// the third argument is true only for Cost.
		_UnitBaseParams.Attack.SetFluctuation(
			UnitManager.GetAttack	 (unit.mst_id, unit.level, 0, 0, new List<Cloth>()),
			UnitManager.GetAttack	 (unit.mst_id, unit.level, weaponMstID,weaponLevel,Clothes),
			false);

		_UnitBaseParams.Defense.SetFluctuation(
			UnitManager.GetDefense			(unit.mst_id,0,new List<Cloth>()),
			UnitManager.GetDefense			(unit.mst_id, weaponMstID,Clothes),
			false);
		// Max HP takes no equipment arguments, so both sides of the pair are equal.
		_UnitBaseParams.HP.SetFluctuation(
			UnitManager.GetMaxHp			(unit.mst_id, unit.level),
			UnitManager.GetMaxHp			(unit.mst_id, unit.level),
			false);
		_UnitBaseParams.Cost.SetFluctuation(
			UnitManager.GetCost				(unit.mst_id,0,0,new List<Cloth>(),new List<int>()),
			UnitManager.GetCost				(unit.mst_id, weaponMstID, weaponLevel ,Clothes,ClothLevels),
			true);
		
		// Resistances and terrain values take master ids (ClothIDs), not instance ids.
		_UnitResistParams.MeleeResist.SetFluctuation(
			UnitManager.GetMeleeResist (unit.mst_id, new List<long>()),
			UnitManager.GetMeleeResist (unit.mst_id, ClothIDs),
			false);
		_UnitResistParams.AreaResist.SetFluctuation(
			UnitManager.GetAreaResist (unit.mst_id, new List<long>()),
			UnitManager.GetAreaResist (unit.mst_id, ClothIDs),
			false);
		_UnitResistParams.RangeResist.SetFluctuation(
			UnitManager.GetRangeResist (unit.mst_id, new List<long>()),
			UnitManager.GetRangeResist (unit.mst_id, ClothIDs),
			false);
		_UnitResistParams.Plain.SetFluctuation(
			UnitManager.GetPlain (unit.mst_id,0, new List<long>()),
			UnitManager.GetPlain (unit.mst_id,weaponMstID, ClothIDs),
			false);
		_UnitResistParams.Wasteland.SetFluctuation(
			UnitManager.GetWasteland (unit.mst_id,0, new List<long>()),
			UnitManager.GetWasteland (unit.mst_id,weaponMstID, ClothIDs),
			false);
		_UnitResistParams.Desert.SetFluctuation(
			UnitManager.GetDesert (unit.mst_id,0, new List<long>()),
			UnitManager.GetDesert (unit.mst_id,weaponMstID, ClothIDs),
			false);
		_UnitResistParams.Water.SetFluctuation(
			UnitManager.GetWater ( unit.mst_id,0,new List<long>()),
			UnitManager.GetWater ( unit.mst_id,weaponMstID, ClothIDs),
			false);
		_UnitResistParams.Bush.SetFluctuation(
			UnitManager.GetBush (unit.mst_id,0, new List<long>()),
			UnitManager.GetBush (unit.mst_id,weaponMstID, ClothIDs),
			false);
		_UnitResistParams.Air.SetFluctuation(
			UnitManager.GetAir (unit.mst_id,0, new List<long>()),
			UnitManager.GetAir (unit.mst_id,weaponMstID, ClothIDs),
			false);
	}

	/// <summary>
	/// Shows a loaded icon on both the side slot and the matching fitment content, or the empty
	/// avatar placeholder when the load hands back null, then forces the side panel to redraw.
	/// </summary>
	private void OnLoadIcon(IconDataRef downloadIcon, UIIcon baseIcon, UIIcon plateIcon) {
		if (downloadIcon != null) {
			baseIcon.IconDataRef = downloadIcon;
			plateIcon.IconDataRef = downloadIcon;
		} else {
			baseIcon.IconData = m_EmptyAvatarIconData;
			plateIcon.IconData = m_EmptyAvatarIconData;
		}

		m_SidePanel.SetDirty ();
		m_SidePanel.Refresh ();
	}

	/// <summary>
	/// Each wrapper binds one slot's two targets so it can be passed to IconManager as a
	/// one-argument callback.
	/// </summary>
	private void OnLoadIconWeapon(IconDataRef icon) {
		OnLoadIcon (icon, m_WeaponIcon, _WeaponContent.Icon);
	}
	private void OnLoadIconUpper(IconDataRef icon) {
		OnLoadIcon (icon, m_UpperIcon, _UpperContent.Icon);
	}
	private void OnLoadIconDowner(IconDataRef icon) {
		OnLoadIcon (icon, m_DownerIcon, _DownerContent.Icon);
	}
	private void OnLoadIconHead(IconDataRef icon) {
		OnLoadIcon (icon, m_HeadIcon, _HeadContent.Icon);
	}

	/// <summary>
	/// Parents the new model under the pivot with its transform reset. The wait coroutine starts
	/// even when no model came back, so the click block still clears.
	/// </summary>
	private void OnLoadModel(UnitController uc) {
		if (uc != null) {
		    m_Model = uc.gameObject;
		    m_Model.transform.parent = m_Pivot.transform;
		    m_Model.transform.localPosition = Vector3.zero;
		    m_Model.transform.localScale = Vector3.one;
		    m_Model.transform.localRotation = Quaternion.identity;
		}

		StartCoroutine("OnModelLoadWaiting");
	}

	/// <summary>
	/// Unloads unused assets first, then waits 0.2 s before clearing the load flag and letting list
	/// clicks through again.
	/// </summary>
	IEnumerator OnModelLoadWaiting()
	{
		Resources.UnloadUnusedAssets();

		yield return new WaitForSeconds(0.2f);

		_IsModelLoadWaiting = false;
	}
	
	//-------------------------------------------------------------------------------

	private void OnEquipmentEjectClick(EquipmentFitmentContent content)
	{
		// An eject from a fitment content goes through the same path as the list's eject entry.
		OnFittingIconEjectClick();
	}

	/// <summary>
	/// Slot clicks pass the page number: 1 for weapon, 2 for upper, 3 for downer and 4 for head.
	/// </summary>
	public void OnWeaponIconClick() {
		OnIconClick(1);
	}

	/// <summary>
	/// Removes every weapon selection and rebuilds the preview.
	/// </summary>
	public void OnWeaponEjectClick() {
		print("+++++ OnWeaponEjectClick");
		MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
		
		Init();
	}

	public void OnUpperIconClick() {
		OnIconClick(2);
	}

	/// <summary>
	/// Rebuilds the cloth selection, keeping only cloths that are neither Upper nor Whole, so
	/// ejecting a Whole outfit also empties the downer slot. Cloths that are missing, or that have
	/// no master record, are dropped too.
	/// </summary>
	public void OnUpperEjectClick() {
		print("+++++ OnUpperEjectClick");
		List<long> cloth = new List<long>();
		foreach (long instanceID in MenuGameData.GetInstance().SelectionCloths.Selects()) {
			Cloth _cloth = Player.SearchCloth(instanceID);
			if (_cloth != null) {
				MstAvatar.Param avatarParameter = MstAvatar.instance.Search(_cloth.mst_id);
				if (avatarParameter != null && avatarParameter.avatarType != AvatarType.Upper && avatarParameter.avatarType != AvatarType.Whole) {
					cloth.Add(instanceID);
				}
			}
		}
		MenuGameData.GetInstance().SelectionCloths.ClearSelects();
		for (int i = 0; i < cloth.Count; ++i) {
			MenuGameData.GetInstance().SelectionCloths.Select(cloth[i]);
		}

		Init();
	}

	public void OnDownerIconClick() {
		OnIconClick(3);
	}

	/// <summary>
	/// Keeps cloths that are neither Downer nor Whole; a Whole outfit is removed from the upper
	/// slot as well.
	/// </summary>
	public void OnDownerEjectClick() {
		print("+++++ OnDownerEjectClick");
		List<long> cloth = new List<long>();
		foreach (long instanceID in MenuGameData.GetInstance().SelectionCloths.Selects()) {
			Cloth _cloth = Player.SearchCloth(instanceID);
			if (_cloth != null) {
				MstAvatar.Param avatarParameter = MstAvatar.instance.Search(_cloth.mst_id);
				if (avatarParameter != null && avatarParameter.avatarType != AvatarType.Downer && avatarParameter.avatarType != AvatarType.Whole) {
					cloth.Add(instanceID);
				}
			}
		}
		MenuGameData.GetInstance().SelectionCloths.ClearSelects();
		for (int i = 0; i < cloth.Count; ++i) {
			MenuGameData.GetInstance().SelectionCloths.Select(cloth[i]);
		}
		
		Init();
	}

	public void OnHeadIconClick() {
		OnIconClick(4);
	}

	/// <summary>
	/// Keeps every cloth except Head ones.
	/// </summary>
	public void OnHeadEjectClick() {
		print("+++++ OnHeadEjectClick");
		List<long> cloth = new List<long>();
		foreach (long instanceID in MenuGameData.GetInstance().SelectionCloths.Selects()) {
			Cloth _cloth = Player.SearchCloth(instanceID);
			if (_cloth != null) {
				MstAvatar.Param avatarParameter = MstAvatar.instance.Search(_cloth.mst_id);
				if (avatarParameter != null && avatarParameter.avatarType != AvatarType.Head) {
					cloth.Add(instanceID);
				}
			}
		}
		MenuGameData.GetInstance().SelectionCloths.ClearSelects();
		for (int i = 0; i < cloth.Count; ++i) {
			MenuGameData.GetInstance().SelectionCloths.Select(cloth[i]);
		}
		
		Init();
	}

	/// <summary>
	/// Clicking the page already shown toggles model-only view; another page turns it off, moves
	/// there and selects that slot for the stat comparison. Page 0 clears the slot, so every
	/// selected item counts.
	/// </summary>
	private void OnIconClick(int index) {
		print("m_SideSlideIndex : " + m_SideSlideIndex + "  index:" + index);
		if (m_SideSlideIndex == index) {
			m_ModelOnly = !m_ModelOnly;
		} else {
			m_ModelOnly = false;
			m_SideSlideIndex = index;
			if (index == 1) {
				this._SelectIconType = AVATARFLAG.WEAPON;
			} else if (index == 2) {
				this._SelectIconType = AVATARFLAG.UPPER;
			} else if (index == 3) {
				this._SelectIconType = AVATARFLAG.DOWNER;
			} else if (index == 4) {
				this._SelectIconType = AVATARFLAG.HEAD;
			} else {
				this._SelectIconType = (AVATARFLAG)0;
			}
			SetPreviewModelEquipmentParameters();
		}
	}

	/// <summary>
	/// Ignored while a model loads. Which slot is emptied depends on m_IconIndex, the list actually
	/// built, not on the page being moved to.
	/// </summary>
	private void OnFittingIconEjectClick()
	{
		print("+++++ OnFittingIconEjectClick");
		// model loading
		if(_IsModelLoadWaiting)
		{
			print("***** model loading...");
			return;
		}

		RefleshEmptyStatus();
		
		switch (m_IconIndex) {
		case 1:
			OnWeaponEjectClick();
			break;
		case 2:
			OnUpperEjectClick();
			break;
		case 3:
			OnDownerEjectClick();
			break;
		case 4:
			OnHeadEjectClick();
			break;
		}

		print("OnFittingIconEjectClick");
		// 装備解除したときはリストを再表示する
		m_CameraListView.ContentUpdate();
		m_ListEjectCursor.SetActive(true);
	}

	/// <summary>
	/// Applies a clicked list entry (ignored while a model loads). The same-item checks only log. A
	/// weapon replaces the whole weapon selection. A cloth keeps the selected cloths that don't
	/// overlap its type and is then added: with Whole and Head selected, picking an Upper drops
	/// Whole, keeps Head and appends the Upper.
	/// </summary>
	private void OnFittingIconBaseClick(FittingIconListContent sender)
	{
		// model loading
		if(_IsModelLoadWaiting)
		{
			print("***** model loading...");
			return;
		}

		// sender.Index is a position in the list stored by the last OnSelect call.
		EquipmentListItem equipItem = MenuGameData.GetInstance().EquipmentListItems[sender.Index];

		if(this._SelectIconType == AVATARFLAG.WEAPON && equipItem.weaponID == this._WeaponContent.ID)
		{
			print("same weapon : " + equipItem.weaponID);
		}
		if(this._SelectIconType == AVATARFLAG.HEAD && equipItem.clothID == this._HeadContent.ID)
		{
			print("same head : " + equipItem.clothID);
		}
		if(this._SelectIconType == AVATARFLAG.UPPER && equipItem.clothID == this._UpperContent.ID)
		{
			print("same upper : " + equipItem.clothID);
		}
		if(this._SelectIconType == AVATARFLAG.DOWNER && equipItem.clothID == this._DownerContent.ID)
		{
			print("same downer : " + equipItem.clothID);
		}

		if (equipItem.weaponID > 0) {
			MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
			MenuGameData.GetInstance().SelectionWeapons.Select(equipItem.weaponID);
			m_CameraListView.ContentUpdate();
		} else if (equipItem.clothID > 0) {
			MstAvatar.Param avatarParameter = MstAvatar.instance.Search(Player.SearchCloth(equipItem.clothID).mst_id);
			if (avatarParameter != null) {
				List<long> cloth = new List<long>();

				foreach (long instanceID in MenuGameData.GetInstance().SelectionCloths.Selects()) {
					Cloth _cloth = Player.SearchCloth(instanceID);
					if (_cloth != null) {
						MstAvatar.Param _avatarParameter = MstAvatar.instance.Search(_cloth.mst_id);
						if (_avatarParameter != null) {
							switch (avatarParameter.avatarType) {
								case AvatarType.Upper:
									if (_avatarParameter.avatarType != AvatarType.Upper && _avatarParameter.avatarType != AvatarType.Whole) {
										cloth.Add(instanceID);
									}
									break;
								case AvatarType.Downer:
									if (_avatarParameter.avatarType != AvatarType.Downer && _avatarParameter.avatarType != AvatarType.Whole) {
										cloth.Add(instanceID);
									}
									break;
								case AvatarType.Whole:
									// A new Whole outfit removes every Upper, Downer and Whole
									// cloth; only non-overlapping types such as Head stay.
									if (_avatarParameter.avatarType != AvatarType.Upper && _avatarParameter.avatarType != AvatarType.Downer && _avatarParameter.avatarType != AvatarType.Whole) {
										cloth.Add(instanceID);
									}
									break;

								case AvatarType.Head:
									if (_avatarParameter.avatarType != AvatarType.Head) {
										cloth.Add(instanceID);
									}
									break;
							}
						}
					}
				}
				// The chosen cloth is appended after the kept ones, then the selection is rebuilt
				// in that order.
				cloth.Add(equipItem.clothID);
				MenuGameData.GetInstance().SelectionCloths.ClearSelects();
				for (int i = 0; i < cloth.Count; ++i) {
					MenuGameData.GetInstance().SelectionCloths.Select(cloth[i]);
				}
			}
			m_CameraListView.ContentUpdate();
		}
		// The cursor goes off because the slot is now filled; Init reloads the model and sets the
		// load flag again.
		m_ListEjectCursor.SetActive(false);
		Init();
	}

	/// <summary>
	/// A click on the background first leaves model-only view; otherwise it returns to page 0.
	/// </summary>
	private void OnClick() {
		if (m_ModelOnly) {
			m_ModelOnly = false;
		} else {
			OnIconClick(0);
		}
	}

	/// <summary>
	/// Returns the id of the first other unit whose weapon equals the selected weapon or whose
	/// cloths include any selected cloth, or 0 when none does. Cloth ids of 0 are skipped, and when
	/// several weapons are selected the last one is used.
	/// </summary>
	private long SearchEquipmentedUnit() {
		long unitID = MenuGameData.GetInstance().FocusUnitID;
		long weapon = 0;

		foreach (long instanceID in MenuGameData.GetInstance().SelectionWeapons.Selects()) {
			weapon = instanceID;
		}
		
		long[] cloths = MenuGameData.GetInstance().SelectionCloths.Selects();

		foreach (Unit unit in Player.units) {
			if (unit.id == unitID) {
				continue;
			}
			if (weapon != 0 && unit.weapon == weapon) {
				return unit.id;
			}
			
			foreach (long clothId in unit.cloths) {
				if (clothId != 0 && Array.Exists<long>(cloths, l => l == clothId)) {
					return unit.id;
				}
			}
		}
		return 0;
	}
	
	private void ReflectionEquipments() {
		// Weapon instance ids go first and cloth ids follow, all in one EquipmentList for the
		// focused unit.
		List<long> equipment_ids = new List<long>();
		foreach (long instanceID in MenuGameData.GetInstance().SelectionWeapons.Selects()) {
			equipment_ids.Add(instanceID);
		}
		foreach (long instanceID in MenuGameData.GetInstance().SelectionCloths.Selects()) {
			equipment_ids.Add(instanceID);
		}

		EquipmentList equipmentList = new EquipmentList();
		{
			equipmentList.unit_id = MenuGameData.GetInstance().FocusUnitID;
			equipmentList.equipment_ids = equipment_ids.ToArray();
		}
		List<EquipmentList> list = new List<EquipmentList>();
		list.Add(equipmentList);
		// Online, the server call's success handler refreshes the stats and leaves the page, while
		// its error handler does nothing. Offline, Player applies the list directly and the page
		// is left at once.
		if (MenuNetworkManager.CheckOnline) {
			MenuNetworkManager.PostEquipmentEquip(gameObject, list.ToArray(),
				(JsonRpc.EquipmentEquipRes res) => {
					SetPreviewModelEquipmentParameters();
					// IM-348：「強化or装備して完了ボタン押下」した後、不要な情報が表示される
					OnBackButtonClicked();
				},
				(int error_code) => {}
			);
		} else {
			Player.DoneEquipmentEquip(list.ToArray());
			// IM-348：「強化or装備して完了ボタン押下」した後、不要な情報が表示される
			OnBackButtonClicked();
		}
	}
	
	/// <summary>
	/// The dialog calls this method by name after confirmation; it equips the same way as a direct
	/// decide.
	/// </summary>
	private void OnEquipmentReplacement() {
		print("OnEquipmentReplacement");
		ReflectionEquipments();
	}
	
	/// <summary>
	/// When another unit already uses one of the selected items, a confirmation dialog opens and
	/// equipping waits for OnEquipmentReplacement; otherwise the selection is applied at once.
	/// </summary>
	public void OnEquipmentDecide() {
		//アップロード開始
		long equipedUnitID = SearchEquipmentedUnit();
		if (equipedUnitID != 0) {
			MessageDialog.Open("装備変更", 
			                   "他のユニットが装備を使用中です。\nはずして装備しますか？",
			                   0.15f, gameObject, "OnEquipmentReplacement", string.Empty
			);
			return;
		}
		print("OnEquipmentDecide");
		ReflectionEquipments();
	}

	/// <summary>
	/// The load flag is set before auto-equip so list clicks stay blocked during it; a second press
	/// while loading only logs. Either way the view returns to page 0 if a slot page is showing.
	/// </summary>
	public void OnAutoEquipmentClicked()
	{
		// model loading
		if(!_IsModelLoadWaiting)
		{
			_IsModelLoadWaiting = true;
			OnAutoEquipment();
		}else{
			print("********** model is loading...");
		}

		if(m_SideSlideIndex != 0)
		{
			OnIconClick(0);
		}
		return;
	}

	/// <summary>
	/// 自動装備
	/// </summary>
	private void OnAutoEquipment() {
		// Clears both selections, then asks UnitEquipmentManager for a weapon, head, upper and
		// downer and selects each id greater than 0. When the chosen upper is a Whole outfit, its
		// id replaces the downer pick, so the same cloth is selected a second time. Init then
		// rebuilds everything.
		print("OnAutoEquipment");
		if (MenuGameData.GetInstance() == null || MstWeapon.instance == null || MstAvatar.instance == null) {
			return;
		}
		Unit unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
		MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
		MenuGameData.GetInstance().SelectionCloths.ClearSelects();
		
		// 武器
		long selectWeaponID = UnitEquipmentManager.AutoSelectWeapon(unit);
		if(selectWeaponID>0)
		{
			MenuGameData.GetInstance().SelectionWeapons.Select(selectWeaponID);
			print("selectWeapon : " + selectWeaponID + "/" + MstWeapon.instance.Search(Player.SearchWeapon(selectWeaponID).mst_id).name );
		}


		// 頭
		long selectHeadID = UnitEquipmentManager.AutoSelectHead(unit);
		if(selectHeadID>0)
		{
			MenuGameData.GetInstance().SelectionCloths.Select(selectHeadID);
			print("selectHeadID : " + selectHeadID + "/" + MstAvatar.instance.Search(Player.SearchCloth(selectHeadID).mst_id).name );
		}

		// 上半身
		long selectUpperID = UnitEquipmentManager.AutoSelectUpper(unit);
		if(selectUpperID >0 )
		{
			MenuGameData.GetInstance().SelectionCloths.Select(selectUpperID);
			print("selectUpperID : " + selectUpperID + "/" + MstAvatar.instance.Search(Player.SearchCloth(selectUpperID).mst_id).name );
		}

		// 下半身
		long selectDownerID = UnitEquipmentManager.AutoSelectDowner(unit);

		if(selectUpperID > 0)
		{
			Cloth UCloth = Player.SearchCloth(selectUpperID);
			MstAvatar.Param UParam = MstAvatar.instance.Search(UCloth.mst_id);
			if(UParam.avatarType == AvatarType.Whole)
			{
				selectDownerID = selectUpperID;
			}
		}

		if(selectDownerID > 0)
		{
			MenuGameData.GetInstance().SelectionCloths.Select(selectDownerID);
			print("selectDownerID : " + selectDownerID + "/" + MstAvatar.instance.Search(Player.SearchCloth(selectDownerID).mst_id).name );
		}

		Init();
	}

	//-------------------------------------------------------------------------------

	void OnCloseOrderPanel(EquipChangeOrderPanel order)
	{
		// The sort button cover shows whenever the closed panel still has a filter mask.
		_SortButtonCover.SetActive(order.GetMask() != SortMaskEquip.None);
	}

	/// <summary>
	/// Applies the chosen sort. Resetting m_IconIndex to 0 makes Update rebuild the current list
	/// with the new order, in the same way as on page entry. The mask, order and type are saved for
	/// the next visit.
	/// </summary>
	void OnEnterOrderPanel(EquipChangeOrderPanel order)
	{
		Debug.Log("UnitFittingRoomContent:OnEnterOrderPanel");
		_SortButtonCover.SetActive(false);

		_SortType = order.GetSortType();
		_SortOrder = order.GetSortOrder();
		m_IconIndex = 0;
		Debug.Log("***** SetOrder  Order:" + _SortOrder + " Type:" + _SortType);
		//装備整理ソート設定
		EquipmentOrderManager._SortCostDownStart = true;

		// 次回も今回の選択を保持する GameOption

		GameOptionManager.GetGameOption().SetSortMenuData(GameOption.SortMenuType.FittingRoom
										, ((int)order.GetMask())
										, (int)_SortOrder 
										, (int)_SortType);

		order.ClosePanel();
	}
	
	/// <summary>
	/// Dragging hides the panels until OnDragEnd.
	/// </summary>
	void OnDragStart() {
		m_Dragging = true;
	}

	/// <summary>
	/// Horizontal drag turns the model about y one degree per unit: a drag of +10 lowers the angle
	/// by 10.
	/// </summary>
	void OnDrag(Vector2 delta) {
		Vector3 localRotation = m_Rotate.transform.localRotation.eulerAngles;
		localRotation.y += -delta.x;
		m_Rotate.transform.localRotation = Quaternion.Euler(localRotation);
	}

	void OnDragEnd() {
		m_Dragging = false;
		
	}

	/// <summary>
	/// Works only once the title reports EndPageIn. It moves focus to the next unit, wrapping in
	/// the troop list if the unit is in it and otherwise in the billet list, loads that unit's
	/// saved equipment into the selections, and reopens the fitting room. With 3 troop units and
	/// the focus at index 2, the next index is 0.
	/// </summary>
	public void OnChangeNextButtonDown()
	{
		if(_TopTitle.WindowState != WindowState.EndPageIn)
		{
			return;
		}

		print("OnChangeNextButtonDown");
		Unit	localUnit	= Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);

		// 部隊ユニットか
		int UnitIDsIndex = MenuGameData.GetInstance().UnitIDs.IndexOf(localUnit.id);

		if(UnitIDsIndex >= 0)
		{
			int	nextIndex = (MenuGameData.GetInstance().UnitIDs.Count <= (UnitIDsIndex + 1))? 0 : (UnitIDsIndex + 1);
			
			Unit changeUnit = Player.SearchUnit(MenuGameData.GetInstance().UnitIDs[nextIndex]);
			
			MenuGameData.GetInstance().FocusUnitID = changeUnit.id;
			m_MyRoomTop.OnTroopsClick();

			Unit nextUnit	= Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
			
			MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
			MenuGameData.GetInstance().SelectionWeapons.Select(nextUnit.weapon);
			MenuGameData.GetInstance().SelectionCloths.ClearSelects();
			for(int i = 0, length = (nextUnit.cloths == null) ? 0 : nextUnit.cloths.Length; i < length; ++i) {
				MenuGameData.GetInstance().SelectionCloths.Select(nextUnit.cloths[i]);
			}
			
			m_MyRoomTop.OnTroopsUnitFittingRoomClick();
		}else{
		
			// 寮
			int BilletIndex = MenuGameData.GetInstance().BilletIDs.IndexOf(localUnit.id);
		
			// A unit in neither list gives BilletIndex -1, so nextIndex becomes 0.
			int	nextIndex = (MenuGameData.GetInstance().BilletIDs.Count <= (BilletIndex + 1))? 0 : (BilletIndex + 1);
			
			Unit changeUnit = Player.SearchUnit(MenuGameData.GetInstance().BilletIDs[nextIndex]);
			
			MenuGameData.GetInstance().FocusUnitID = changeUnit.id;
			m_MyRoomTop.OnTroopsClick();

			Unit nextUnit	= Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
			
			MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
			MenuGameData.GetInstance().SelectionWeapons.Select(nextUnit.weapon);
			MenuGameData.GetInstance().SelectionCloths.ClearSelects();
			for(int i = 0, length = (nextUnit.cloths == null) ? 0 : nextUnit.cloths.Length; i < length; ++i) {
				MenuGameData.GetInstance().SelectionCloths.Select(nextUnit.cloths[i]);
			}

			m_MyRoomTop.OnTroopsUnitFittingRoomClick();
		}
	}
	
	/// <summary>
	/// Mirror of the next button: it steps back and wraps to the last entry, so index 0 of 4 goes
	/// to index 3.
	/// </summary>
	public void OnChangePrevButtonDown()
	{
		if(_TopTitle.WindowState != WindowState.EndPageIn)
		{
			return;
		}

		Unit	localUnit	= Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);

		// 部隊ユニットか
		int UnitIDsIndex = MenuGameData.GetInstance().UnitIDs.IndexOf(localUnit.id);
		
		if(UnitIDsIndex >= 0)
		{
			int	nextIndex = ((UnitIDsIndex - 1) >= 0)? (UnitIDsIndex - 1) : (MenuGameData.GetInstance().UnitIDs.Count -1);
			Unit changeUnit = Player.SearchUnit(MenuGameData.GetInstance().UnitIDs[nextIndex]);
			
			MenuGameData.GetInstance().FocusUnitID = changeUnit.id;
			m_MyRoomTop.OnTroopsClick();

			Unit nextUnit	= Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
			
			MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
			MenuGameData.GetInstance().SelectionWeapons.Select(nextUnit.weapon);
			MenuGameData.GetInstance().SelectionCloths.ClearSelects();
			for(int i = 0, length = (nextUnit.cloths == null) ? 0 : nextUnit.cloths.Length; i < length; ++i) {
				MenuGameData.GetInstance().SelectionCloths.Select(nextUnit.cloths[i]);
			}
			
			m_MyRoomTop.OnTroopsUnitFittingRoomClick();
		}else{
			
			// 寮
			int BilletIndex = MenuGameData.GetInstance().BilletIDs.IndexOf(localUnit.id);
			
			int	nextIndex = ((BilletIndex - 1) >= 0)? (BilletIndex - 1) : (MenuGameData.GetInstance().BilletIDs.Count -1);
			
			Unit changeUnit = Player.SearchUnit(MenuGameData.GetInstance().BilletIDs[nextIndex]);
			
			MenuGameData.GetInstance().FocusUnitID = changeUnit.id;
			m_MyRoomTop.OnTroopsClick();

			Unit nextUnit	= Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
			
			MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
			MenuGameData.GetInstance().SelectionWeapons.Select(nextUnit.weapon);
			MenuGameData.GetInstance().SelectionCloths.ClearSelects();
			for(int i = 0, length = (nextUnit.cloths == null) ? 0 : nextUnit.cloths.Length; i < length; ++i) {
				MenuGameData.GetInstance().SelectionCloths.Select(nextUnit.cloths[i]);
			}
			
			m_MyRoomTop.OnTroopsUnitFittingRoomClick();
		}
	}


	// 母艦へ戻る
	public void OnBackHomeClicked()
	{
		// Returns to the advance page when that was the previous page, otherwise to the troop
		// page.
		if (MenuGameData.GetInstance().PrevMoniker.Index == (int)MonikerIndex.Advance) {
			
			m_MyRoomTop.OnAdvanceClick();
			
		}else{
			m_MyRoomTop.OnTroopsClick();
		}
	}

	// 前の画面へ
	public void OnBackButtonClicked()
	{
		// 前ページへ
		MenuGameData.GetInstance().PrevMoniker.DebugLog();
		// Goes back to the detail view or the simple view, depending on which one opened this
		// page.
		print("begin simple: "+MenuGameData.GetInstance().SimpleViewPage+" prev: " + MenuGameData.GetInstance().PrevMoniker.Group+" sub: "+MenuGameData.GetInstance().PrevSubMoniker.Group);
		if(!MenuGameData.GetInstance().SimpleViewPage)
		{
			m_MyRoomTop.OnTroopsUnitDetailViewClick();
		}
		else
		{
			m_MyRoomTop.OnTroopsUnitSimpleViewClick(null);
		}
	}

	/// <summary>
	/// True when the weapon costs this unit nothing; a null unit gives false.
	/// </summary>
	private bool CostDownCheck(Unit unit,Weapon weapon)
	{
		if (unit == null)
		{
			return false;
		}
		
		if(EquipmentManager.GetWeaponCost(unit,weapon) == 0)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// True for the unit's default cloth. Otherwise, a cloth with series 0 gives false, and the
	/// rest depends on EquipmentManager checking its series against the master ids of up to three
	/// selected cloths; unfilled entries stay 0.
	/// </summary>
	private bool CostDownCheck(Unit unit,Cloth cloth)
	{
		MstAvatar.Param AvatarParam = MstAvatar.instance.Search(cloth.mst_id);
		if(AvatarParam == null)
		{
			Debug.Log("指定の装備がない:" + cloth.mst_id);
			return false;
		}
		
		if(EquipmentManager.CheckDefaultAvatar(unit.mst_id,cloth.mst_id))
		{
			return true;
		}
		
		if(AvatarParam.seriesId == 0)
		{
			return false;
		}
		
		int[] AvatarIds = new int[3];
		int index = 0;
		
		foreach (long instanceID in MenuGameData.GetInstance().SelectionCloths.Selects()) {
			// Selection ids are narrowed to int before the lookup.
			int cloth_id = (int)instanceID;
			Cloth UnitCloth = Player.SearchCloth(cloth_id);
			if(UnitCloth == null)
			{
				continue;
			}
			AvatarIds[index] = UnitCloth.mst_id;
			index ++;
		}
		
		if(EquipmentManager.CheckAvatarSeriesId(cloth.mst_id,AvatarIds))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Called every frame from Update. For each selected item it shows a cost icon [0] when
	/// CostDownCheck is true and a second icon [1] when there is no attack or defense drop,
	/// stacking them down 34 units from the top. With both shown they sit at 0 and -34; with only
	/// the second, it sits at 0. This method only switches icons on.
	/// </summary>
	public void	Update_SetEffect()
	{
		long unitId = MenuGameData.GetInstance().FocusUnitID;
		Unit	localUnit	= Player.SearchUnit(unitId);
		if(localUnit == null)
		{
			Debug.Log("該当ユニットがない:" + unitId);
			return ;
		}

		foreach (long instanceID in MenuGameData.GetInstance().SelectionWeapons.Selects()) {
			Weapon weapon = Player.SearchWeapon(instanceID);
			if(weapon == null)
			{
				continue;
			}
			int top = 0;
			if (CostDownCheck(localUnit,weapon))
			{
				_UnderPanel._IconWeapon[0].SetActive(true);
				_UnderPanel._IconWeapon[0].transform.localPosition = new Vector2(0,top);
				top -= 34;
			}
			if (!AtkDownCheck(localUnit,weapon))
			{
				_UnderPanel._IconWeapon[1].SetActive(true);
				_UnderPanel._IconWeapon[1].transform.localPosition = new Vector2(0, top);
				top -= 34;
			}
		}
		foreach (long instanceID in MenuGameData.GetInstance().SelectionCloths.Selects()) {
			int cloth_id = (int)instanceID;
			Cloth cloth = Player.SearchCloth(cloth_id);
			if(cloth == null)
			{
				continue;
			}
			MstAvatar.Param avatarParameter = MstAvatar.instance.Search(cloth.mst_id);
			int top = 0;
			switch (avatarParameter.avatarType) {
			case AvatarType.Upper:
				if(CostDownCheck(localUnit,cloth))
				{
					_UnderPanel._IconUpper[0].SetActive(true);
					_UnderPanel._IconUpper[0].transform.localPosition = new Vector2(0,top);
					top -= 34;
				}
				
				if(!DefDownCheck(localUnit,cloth))
				{
					_UnderPanel._IconUpper[1].SetActive(true);
					_UnderPanel._IconUpper[1].transform.localPosition = new Vector2(0,top);
					top -= 34;
				}
				
				break;
			case AvatarType.Downer:
				if(CostDownCheck(localUnit,cloth))
				{
					_UnderPanel._IconDowner[0].SetActive(true);
					_UnderPanel._IconDowner[0].transform.localPosition = new Vector2(0,top);
					top -= 34;
				}
				
				if(!DefDownCheck(localUnit,cloth))
				{
					_UnderPanel._IconDowner[1].SetActive(true);
					_UnderPanel._IconDowner[1].transform.localPosition = new Vector2(0, top);
					top -= 34;
				}
				
				break;
			case AvatarType.Head:
				if(CostDownCheck(localUnit,cloth))
				{
					_UnderPanel._IconHead[0].SetActive(true);
					_UnderPanel._IconHead[0].transform.localPosition = new Vector2(0,top);
					top -= 34;
				}
				
				if(!DefDownCheck(localUnit,cloth))
				{
					_UnderPanel._IconHead[1].SetActive(true);
					_UnderPanel._IconHead[1].transform.localPosition = new Vector2(0, top);
					top -= 34;
				}
				
				break;
				
			// A Whole outfit shows the upper and downer icons together at the same offset.
			case AvatarType.Whole:
				if(CostDownCheck(localUnit,cloth))
				{
					_UnderPanel._IconUpper[0].SetActive(true);
					_UnderPanel._IconUpper[0].transform.localPosition = new Vector2(0,top);
					_UnderPanel._IconDowner[0].SetActive(true);
					_UnderPanel._IconDowner[0].transform.localPosition = new Vector2(0,top);
					top -= 34;
				}
				
				if(!DefDownCheck(localUnit,cloth))
				{
					_UnderPanel._IconUpper[1].SetActive(true);
					_UnderPanel._IconDowner[1].SetActive(true);
					_UnderPanel._IconUpper[1].transform.localPosition = new Vector2(0,top);
					_UnderPanel._IconDowner[1].transform.localPosition = new Vector2(0, top);
					top -= 34;
				}
				
				break;
			}
		}

	}


}
