/*
 * Runs a fitting screen for one focused unit: a 3D preview model, four equipment slots (weapon,
 * upper, lower, head) and a side list of candidates, with the chosen set finally written back to
 * the unit. Page-in builds the four slot panels and calls Init, which rebuilds the model, icons
 * and stats from the weapon and cloth selections held in MenuGameData; almost every handler edits
 * those selections and then calls Init again. Update slides toward the requested slot and swaps
 * the list in while it is hidden. _IsModelLoadWaiting blocks picks, ejects and unit switching
 * until shortly after the model callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UnitFittingRoomView : SubPageContent
{
#region 変数

#region SerializeField
	/// <summary>
	/// Used only for navigation away from this screen: the back and back-home handlers call its
	/// click methods.
	/// </summary>
	[SerializeField] private MyRoomTop m_MyRoomTop;

	// top title
	[SerializeField] private TopTitleControl				_TopTitle;

	// background
	[SerializeField] private MenuBackgroundController		m_MenuBackground;

	// 3Dモデル
	[SerializeField] private GameObject						m_ModelUIRoot;
	[SerializeField] private Camera							m_PreviewCamera;
	/// <summary>
	/// OnDrag rotates this object about its local Y axis to spin the preview model.
	/// </summary>
	[SerializeField] private GameObject						m_Rotate;
	/// <summary>
	/// OnLoadModel parents each new preview model here and zeroes its local position and rotation
	/// with unit scale.
	/// </summary>
	[SerializeField] private GameObject						m_Pivot;

	// Unit
	[SerializeField] private UIIconData					m_EmptyAvatarIconData;

	// icon
	[SerializeField] private UIIconData						m_WeaponIconEmptyData;
	/// <summary>
	/// Empty-slot icon data; Init assigns these when a slot's icon load was not started, and the
	/// list eject entry borrows the one for the slot being listed.
	/// </summary>
	[SerializeField] private UIIconData						m_UpperIconEmptyData;
	[SerializeField] private UIIconData						m_DownerIconEmptyData;
	[SerializeField] private UIIconData						m_HeadIconEmptyData;
	/// <summary>
	/// The list's eject entry; each OnSelect...Icon method gives it the empty icon data of its own
	/// slot.
	/// </summary>
	[SerializeField] private UIIcon							m_ListEjectIcon;
	/// <summary>
	/// Shown when the listed slot holds nothing: Update sets it when a list is built, a list pick
	/// hides it and an eject shows it again.
	/// </summary>
	[SerializeField] private GameObject						m_ListEjectCursor;

	// 横スライダー用のアンカー
	[SerializeField] private GameObject						m_SideSlidePivot;
	/// <summary>
	/// Main and side panels fade together in Update at 4 alpha per second, out while dragging or in
	/// model-only view and back in otherwise.
	/// </summary>
	[SerializeField] private UIPanel						m_MainPanel;
	[SerializeField] private UIPanel						m_SidePanel;
	/// <summary>
	/// Slides on x between -200, where it is hidden, and 0, where the current slot's list is
	/// visible.
	/// </summary>
	[SerializeField] private UIPanel						m_IconPanel;

	// アイコンリスト
	[SerializeField] private GameObject						m_CameraListUIRoot;
	/// <summary>
	/// Draws MenuGameData.EquipmentListItems; ResetScrollArea sizes it to the item count and
	/// ContentUpdate redraws after a selection change.
	/// </summary>
	[SerializeField] private CameraListView					m_CameraListView;

	// 装備アイコン
	[SerializeField] private UIIcon							m_WeaponIcon;
	/// <summary>
	/// Side-panel slot icons; the OnLoadIcon... callbacks fill them, and OnDestroy clears their
	/// icon references.
	/// </summary>
	[SerializeField] private UIIcon							m_UpperIcon;
	[SerializeField] private UIIcon							m_DownerIcon;
	[SerializeField] private UIIcon							m_HeadIcon;

	// 装備情報パネル
	[SerializeField] private UnitFittingRoomUnderPanel		_UnderPanel;
	/// <summary>
	/// Parent of the four slot panels that BeginPageIn instantiates from _EquipmentSliderPrefab.
	/// </summary>
	[SerializeField] private GameObject						_ContentAnchor;
	[SerializeField] private GameObject						_EquipmentSliderPrefab;
	/// <summary>
	/// Attack, defense, HP and cost readouts, each given a bare-unit value and an equipped value by
	/// SetPreviewModelEquipmentParameters.
	/// </summary>
	[SerializeField] private UnitBaseFluctuationParams		_UnitBaseParams;
	/// <summary>
	/// Melee, area and range resists plus six terrain values; EffectUpdate also rewrites the six
	/// terrain values every frame.
	/// </summary>
	[SerializeField] private UnitResistParameters			_UnitResistParams;
	/// <summary>
	/// Filled from MstUnitManager.GetUnitTagText for the focused unit on every rebuild.
	/// </summary>
	[SerializeField] private UILabel						_UnitTags;
	
	// ソート情報
	[SerializeField] private GameObject						_SortButtonCover;
	
	// 隊ステータス強化更新用
	[SerializeField] private GameObject						_AutoEquipLabel;				// おまかせ設定表示
	/// <summary>
	/// The label and board below fade through their TweenAlpha components in TagView_SelectTarget;
	/// the board is resized to fit the label.
	/// </summary>
	[SerializeField] private UILabel						_TagLabel;						// 装備タグ
	[SerializeField] private UISprite						_TagBoard;						// 装備タグ
	
	
	// SNSボタン
	[SerializeField] private GameObject						_SNSButton;

#endregion

	// アイコン
	private EquipmentFitmentContent							_WeaponContent;
	/// <summary>
	/// These and _WeaponContent are the slot panels: created on page-in when null, destroyed on
	/// page-out. Their ID is matched against list items to locate the current pick and to reject
	/// picking it again.
	/// </summary>
	private EquipmentFitmentContent							_UpperContent;
	private EquipmentFitmentContent							_DownerContent;
	private EquipmentFitmentContent							_HeadContent;
	
	// 横スライダー選択
	private PositionSpring									m_PageFadeInSpring = new PositionSpring();
	
	/// <summary>
	/// Requested slot: 0 none, 1 weapon, 2 upper, 3 lower, 4 head. Update eases the slide pivot
	/// toward x = -index * 640.
	/// </summary>
	private int												m_SideSlideIndex = 0;
	/// <summary>
	/// Slot whose list the icon panel holds. Update copies m_SideSlideIndex into it only after the
	/// panel has slid fully out, so lists are rebuilt while hidden; setting it to 0 forces a
	/// rebuild.
	/// </summary>
	private int												m_IconIndex = 0;
	
	// 詳細見る用ボタン押下フラグ
	private bool											m_ModelOnly = false;
	/// <summary>
	/// True between OnDragStart and OnDragEnd; like m_ModelOnly it fades the panels and shows the
	/// share button.
	/// </summary>
	private bool											m_Dragging = false;

	/// <summary>
	/// Slot the stats, tag text, highlights and auto-equip act on; 0 means no slot, in which case
	/// stats and auto-equip cover every slot.
	/// </summary>
	private AVATARFLAG										_SelectIconType;
	/// <summary>
	/// Bit values so UpdateUnit can OR together the slots whose icon loads started; everywhere else
	/// a single value is compared with ==.
	/// </summary>
	[Flags] public enum AVATARFLAG
	{
		WEAPON = 0x01,
		UPPER  = 0x02,
		DOWNER = 0x04,
		HEAD   = 0x08,
	}
	
	/// <summary>
	/// Set before each model request and by auto-equip; cleared 0.2 s after OnLoadModel. While set,
	/// list picks, ejects, auto-equip and unit switching are ignored.
	/// </summary>
	private bool											_IsModelLoadWaiting = false;
	
	/// <summary>
	/// Current preview model; Init and EndPageOut destroy it before it is replaced or the page
	/// closes.
	/// </summary>
	private GameObject										m_Model = null;
	/// <summary>
	/// Defaults only; BeginPageIn replaces them from the saved fitting-room sort when a game option
	/// exists, and OnEnterOrderPanel replaces them on change.
	/// </summary>
	private SortOrder										_SortOrder = SortOrder.Desc;
	private SortType										_SortType = SortType.Rarity;
	/// <summary>
	/// Drives the icon panel's x; BeginPageIn sets its constants only when an edit session starts.
	/// </summary>
	private readonly PositionSpring							m_IconFadeSpring = new PositionSpring();
	
	/// <summary>
	/// Set by the TapIcon methods while the page is coming in; EndPageIn opens the first one set,
	/// in weapon, upper, lower, head order, then clears all four.
	/// </summary>
	private bool _IsOpenWeapon = false;
	private bool _IsOpenUpper = false;
	private bool _IsOpenDowner = false;
	private bool _IsOpenHead = false;
	
	/// <summary>
	/// One ObjectList per terrain; EffectUpdate toggles children looked up by name in each.
	/// </summary>
	[SerializeField] private ObjectList _PlainEffect;
	[SerializeField] private ObjectList _WasteLandEffect;
	[SerializeField] private ObjectList _DesertEffect;
	[SerializeField] private ObjectList _WaterEffect;
	[SerializeField] private ObjectList _BushEffect;
	[SerializeField] private ObjectList _AirEffect;
#endregion

#region 関数

	/// <summary>
	/// Prepares the view each time the page opens. The slide, spring and icon-panel reset runs only
	/// when MenuGameData.EquipEditStart is set, and clears that flag, so otherwise the previous
	/// slot index survives. Slot panels are created, emptied, then refilled by Init.
	/// </summary>
	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		if ( MenuGameData.GetInstance().EquipEditStart )
		{
			MenuGameData.GetInstance().EquipEditStart = false;

			// Spring constants: the page spring moves the slide pivot, the icon spring moves the
			// icon panel.
			m_PageFadeInSpring.SetKV(100.0f, 16.0f, 0.0f, 0.5f);
			m_PageFadeInSpring.Reset();
			m_IconFadeSpring.SetKV(200, 32, 0, 40);
			m_IconFadeSpring.Reset();

			Vector3 localPos = m_SideSlidePivot.transform.localPosition;
			localPos.x = 0;
			m_SideSlidePivot.transform.localPosition = localPos;
			m_IconPanel.gameObject.SetActive(false);
			m_CameraListUIRoot.SetActive(false);
			// -200 is the hidden x that Update drives the icon panel back to whenever no list
			// should show.
			m_IconPanel.transform.localPosition = new Vector3(-200, 0, 0);
			m_SideSlideIndex = 0;
		}
		// Zeroing this makes Update slide the panel out and rebuild the list for m_SideSlideIndex,
		// so a list left over from an earlier visit is never reused.
		m_IconIndex = 0;

		m_MainPanel.alpha = 1.0f;
		m_SidePanel.alpha = 1.0f;
		m_ModelOnly = false;
		m_Dragging = false;
		// No slot focused until a slot icon is clicked or EndPageIn reopens one.
		_SelectIconType = 0;
		

		// Set upper players's selections
		if(GameOptionManager.GetGameOption() != null)
		{
			// The sort choice is read from and, in OnEnterOrderPanel, saved to the same
			// FittingRoom key, so it persists between visits.
			GameOption.SortMenuType menuType = GameOption.SortMenuType.FittingRoom;
			GameOption option = GameOptionManager.GetGameOption();
			_SortOrder = (SortOrder)option.GetSortOrder(menuType);
			_SortType = (SortType)option.GetSortType(menuType);
			// The cover is hidden on entry; OnCloseOrderPanel shows it again when a sort mask
			// other than None is active.
			_SortButtonCover.SetActive(false);	// カバー隠す
            // Set whenever sort settings are loaded here or changed in OnEnterOrderPanel.
            EquipmentOrderManager._SortCostDownStart = true;
		}

		// Panels are built once and kept until EndPageOut destroys them. Their x offsets step by
		// 640, the same step Update uses for the slide pivot.
		if (_WeaponContent == null)
		{
			GameObject obj = Util.Instantiate(_EquipmentSliderPrefab, _ContentAnchor.transform);
			obj.transform.localPosition = new Vector3(640, 0, 0);
			_WeaponContent = obj.GetComponent<EquipmentFitmentContent>();
		}

		if (_UpperContent == null)
		{
			GameObject obj = Util.Instantiate(_EquipmentSliderPrefab, _ContentAnchor.transform);
			obj.transform.localPosition = new Vector3(1280, 0, 0);
			_UpperContent = obj.GetComponent<EquipmentFitmentContent>();
		}

		if (_DownerContent == null)
		{
			GameObject obj = Util.Instantiate(_EquipmentSliderPrefab, _ContentAnchor.transform);
			obj.transform.localPosition = new Vector3(1920, 0, 0);
			_DownerContent = obj.GetComponent<EquipmentFitmentContent>();
		}

		if (_HeadContent == null)
		{
			GameObject obj = Util.Instantiate(_EquipmentSliderPrefab, _ContentAnchor.transform);
			obj.transform.localPosition = new Vector3(2560, 0, 0);
			_HeadContent = obj.GetComponent<EquipmentFitmentContent>();
		}

		// Must come after the creation blocks above, since it calls into all four panels; Init
		// then refills the slots that still have selections.
		RefleshEmptyStatus();
		Init();
		
		m_MenuBackground.NextBarrackType(3);
	}

	/// <summary>
	/// Reopens a slot list requested by a TapIcon call before the page finished coming in. Clicking
	/// through OnWeaponIconClick and the others also focuses that slot and recomputes stats.
	/// </summary>
	public override void EndPageIn(WinMoniker thisMoniker)
	{
		// 開いておくように
		if( _IsOpenWeapon )
		{
			OnWeaponIconClick();
		}else if( _IsOpenUpper )
		{
			OnUpperIconClick();
		}else if( _IsOpenDowner )
		{
			OnDownerIconClick();
		}else if( _IsOpenHead )
		{
			OnHeadIconClick();
		}
		
		// Cleared unconditionally so a later page-in does not reopen the same slot.
		_IsOpenWeapon = false;
		_IsOpenUpper = false;
		_IsOpenDowner = false;
		_IsOpenHead = false;
	}

	public override void BeginPageOut(WinMoniker thisMoniker)
	{
		m_MenuBackground.NextNormalType();
	}

	/// <summary>
	/// Tears down what BeginPageIn and Init built: preview model, slot panels and list contents.
	/// Both selection sets in MenuGameData are then cleared, so nothing picked here carries into
	/// the next page.
	/// </summary>
	public override void EndPageOut(WinMoniker thisMoniker)
	{
		m_ModelUIRoot.SetActive(false);
		if (m_Model != null)
			Destroy(m_Model);
		m_Model = null;
		m_IconPanel.gameObject.SetActive(false);
		if (_WeaponContent != null)
			Destroy(_WeaponContent.gameObject);
		if (_UpperContent != null)
			Destroy(_UpperContent.gameObject);
		if (_DownerContent != null)
			Destroy(_DownerContent.gameObject);
		if (_HeadContent != null)
			Destroy(_HeadContent.gameObject);
		m_CameraListView.DeleteScrollArea();
		m_CameraListView.DeleteStock();
		m_CameraListUIRoot.gameObject.SetActive(false);
		// リストクリア
		MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
		// The weapon selection is cleared on the line above and cloths here; the next entry must
		// refill both before Init runs.
		MenuGameData.GetInstance().SelectionCloths.ClearSelects();
	}

	/// <summary>
	/// Per-frame driver: slide and fade animation, list swapping for the requested slot, then the
	/// refresh of highlights, tag text, terrain marks and event-ability effects.
	/// </summary>
	private void Update()
	{
		float dt = Time.deltaTime;
		
		// Example: slot 3 targets x = -1920; the spring eases the pivot there from wherever it is.
		float target = -m_SideSlideIndex * 640;
		Vector3 localPos = m_SideSlidePivot.transform.localPosition;
		localPos.x = m_PageFadeInSpring.Update(target, localPos.x, dt);
		m_SideSlidePivot.transform.localPosition = localPos;

		// Model-only view and dragging both hide the panels.
		bool fading = m_ModelOnly || m_Dragging;

		if (fading)
		{
			// At 4 per second a full fade from 1 to 0 takes 0.25 s; Max and Min keep alpha within
			// 0 to 1.
			m_MainPanel.alpha = Mathf.Max(0, m_MainPanel.alpha - dt * 4);
			m_SidePanel.alpha = Mathf.Max(0, m_SidePanel.alpha - dt * 4);
		}
		else
		{
			m_MainPanel.alpha = Mathf.Min(1, m_MainPanel.alpha + dt * 4);
			m_SidePanel.alpha = Mathf.Min(1, m_SidePanel.alpha + dt * 4);
		}

		// Slide the list in only when it already belongs to the requested slot, a slot is
		// requested and the panels are visible.
		if (m_SideSlideIndex == m_IconIndex && m_IconIndex != 0 && !fading)
		{
			localPos = m_IconPanel.transform.localPosition;
			localPos.x = m_IconFadeSpring.Update(0, localPos.x, dt);
			m_IconPanel.transform.localPosition = localPos;
		}
		else
		{
			// A snapped state left by the previous move is reset before driving toward -200 again.
			if (m_IconFadeSpring.Snapped)
				m_IconFadeSpring.Reset();
			
			localPos = m_IconPanel.transform.localPosition;
			localPos.x = m_IconFadeSpring.Update(-200, localPos.x, dt);
			m_IconPanel.transform.localPosition = localPos;

			// Once fully out, the panel adopts the requested slot and its list is rebuilt while
			// hidden; on the next frame the first branch slides it back in.
			if (m_IconFadeSpring.Snapped)
			{
				m_IconFadeSpring.Reset();
				m_IconIndex = m_SideSlideIndex;

				switch (m_IconIndex)
				{
				case 0:
					m_IconPanel.gameObject.SetActive(false);
					m_CameraListUIRoot.gameObject.SetActive(false);
					break;
				case 1:
					// The eject cursor shows when no weapon is selected.
					m_ListEjectCursor.SetActive(MenuGameData.GetInstance().SelectionWeapons.Selects().Length == 0);
					OnSelectWeaponIcon();
					break;
				case 2:
				case 3:
				case 4:
					// show stays true unless a selected cloth already fills this slot; a Whole
					// item counts as both upper and lower, while only Head items count for the
					// head slot.
					bool show = true;
					foreach (long clothID in MenuGameData.GetInstance().SelectionCloths.Selects())
					{
						Cloth cloth = Player.SearchCloth(clothID);
						if (cloth != null)
						{
							var avatar = MstAvatar.instance.Search(cloth.mst_id);

							switch (m_IconIndex)
							{
							case 2:
								if (avatar.avatarType == AvatarType.Upper ||
									avatar.avatarType == AvatarType.Whole)
									show = false;
								break;
							case 3:
								if (avatar.avatarType == AvatarType.Downer ||
									avatar.avatarType == AvatarType.Whole)
									show = false;
								break;
							case 4:
								if (avatar.avatarType == AvatarType.Head)
									show = false;
								break;
							}
						}
					}
					m_ListEjectCursor.SetActive(show);

					switch (m_IconIndex)
					{
					case 2:
						OnSelectUpperIcon();
						break;
					case 3:
						OnSelectDownerIcon();
						break;
					case 4:
						OnSelectHeadIcon();
						break;
					}
					break;
				}
			}
		}
		
		//************************************************隊ステータス強化更新
		// エフェクト更新
		Update_SetEffect();
		TagView_SelectTarget();
		// The share button appears only while the panels are faded out, in model-only view or
		// during a drag.
		_SNSButton.SetActive(fading);

		EffectUpdate();

		// ************************************イベント能力チェック
		UpdateEventAbilityEffect();
	}
	
	/// <summary>
	/// Builds the weapon list for the focused unit's weapon type in the current sort, compresses it
	/// through EquipmentOrderManager, stores it in MenuGameData and shows it, then focuses the
	/// weapon slot.
	/// </summary>
	private void OnSelectWeaponIcon()
	{
		Debug.Log("OnSelectWeaponIcon : " + m_SideSlideIndex);
		
		m_ListEjectIcon.IconData = m_WeaponIconEmptyData;
		
		Unit unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
		MstUnit.Param unitParam = MstUnit.instance.Search(unit.mst_id);
		
		// Lists come from EquipmentOrderManager and are stored in MenuGameData, which the list
		// view and OnFittingIconBaseClick read by index.
		List<EquipmentListItem> items = EquipmentOrderManager.InitWeaponEquipmentList(unitParam.weaponType , _SortOrder , _SortType);
		items = EquipmentOrderManager.GetCompressionListItem(items.ToArray());
		MenuGameData.GetInstance().InitEquipmentList(items.ToArray());
		
		// activeIndex stops at the first item whose clothID equals the panel ID, or reaches the
		// list length when none does; that case falls back to 0.
		int activeIndex = 0;
		foreach (EquipmentListItem item in MenuGameData.GetInstance().EquipmentListItems)
		{
			if (item.clothID == _WeaponContent.ID)
				break;
			++activeIndex;
		}
		
		Debug.Log("+++ SelectWeapon clothID:" + _WeaponContent.ID + " index:" + activeIndex);
		ListContentUpdate(activeIndex < MenuGameData.GetInstance().EquipmentListItems.Length ? activeIndex : 0);
		_SelectIconType = AVATARFLAG.WEAPON;
	}
	
	/// <summary>
	/// Same flow as the weapon list but built by avatar type for the focused unit ID. The lower and
	/// head versions below differ only in avatar type, empty icon, slot panel and the flag they
	/// set.
	/// </summary>
	private void OnSelectUpperIcon()
	{
		m_ListEjectIcon.IconData = m_UpperIconEmptyData;
		
		long unitId = MenuGameData.GetInstance().FocusUnitID;
		AvatarType avatarType = AvatarType.Upper;
		
		List<EquipmentListItem> items = EquipmentOrderManager.GetInitAvatarTypeList(unitId , _SortOrder , _SortType , avatarType);
		items = EquipmentOrderManager.GetCompressionListItem(items.ToArray());
		MenuGameData.GetInstance().InitEquipmentList(items.ToArray());
		
		int activeIndex = 0;
		foreach (EquipmentListItem item in MenuGameData.GetInstance().EquipmentListItems)
		{
			if (item.clothID == _UpperContent.ID)
				break;
			++activeIndex;
		}
		
		Debug.Log("+++ SelectUpper clothID:" + _UpperContent.ID + " index:" + activeIndex);
		ListContentUpdate(activeIndex < MenuGameData.GetInstance().EquipmentListItems.Length ? activeIndex : 0);

		_SelectIconType = AVATARFLAG.UPPER;
	}
	
	/// <summary>
	/// Lower-slot list: AvatarType.Downer, matched against _DownerContent.ID.
	/// </summary>
	private void OnSelectDownerIcon()
	{
		m_ListEjectIcon.IconData = m_DownerIconEmptyData;
		
		long unitId = MenuGameData.GetInstance().FocusUnitID;
		AvatarType avatarType = AvatarType.Downer;
		
		List<EquipmentListItem> items = EquipmentOrderManager.GetInitAvatarTypeList(unitId , _SortOrder , _SortType , avatarType);
		items = EquipmentOrderManager.GetCompressionListItem(items.ToArray());
		MenuGameData.GetInstance().InitEquipmentList(items.ToArray());
		
		int activeIndex = 0;
		foreach (EquipmentListItem item in MenuGameData.GetInstance().EquipmentListItems)
		{
			if (item.clothID == _DownerContent.ID)
				break;
			++activeIndex;
		}
		
		Debug.Log("+++ SelectDowner clothID:" + _DownerContent.ID + " index:" + activeIndex);
		ListContentUpdate(activeIndex < MenuGameData.GetInstance().EquipmentListItems.Length ? activeIndex : 0);

		_SelectIconType = AVATARFLAG.DOWNER;
	}
	
	/// <summary>
	/// Head-slot list: AvatarType.Head, matched against _HeadContent.ID.
	/// </summary>
	private void OnSelectHeadIcon()
	{
		m_ListEjectIcon.IconData = m_HeadIconEmptyData;
		
		long unitId = MenuGameData.GetInstance().FocusUnitID;
		AvatarType avatarType = AvatarType.Head;
		
		List<EquipmentListItem> items = EquipmentOrderManager.GetInitAvatarTypeList(unitId , _SortOrder , _SortType , avatarType);
		items = EquipmentOrderManager.GetCompressionListItem(items.ToArray());
		MenuGameData.GetInstance().InitEquipmentList(items.ToArray());
		
		int activeIndex = 0;
		foreach (EquipmentListItem item in MenuGameData.GetInstance().EquipmentListItems)
		{
			if (item.clothID == _HeadContent.ID)
				break;
			++activeIndex;
		}
		
		Debug.Log("+++ SelectHead clothID:" + _HeadContent.ID + " index:" + activeIndex);
		ListContentUpdate(activeIndex < MenuGameData.GetInstance().EquipmentListItems.Length ? activeIndex : 0);

		_SelectIconType = AVATARFLAG.HEAD;
	}
	
	/// <summary>
	/// Shows the icon panel and list, sizes the scroll area to the stored item count, redraws the
	/// rows and recomputes the stat readouts.
	/// </summary>
	private void ListContentUpdate(int activeIndex)
	{
		m_IconPanel.gameObject.SetActive(true);
		m_CameraListUIRoot.gameObject.SetActive(true);
		m_CameraListView.ResetScrollArea(MenuGameData.GetInstance().EquipmentListItems.Length);
		// カメラリストの更新
		m_CameraListView.ContentUpdate();
		SetPreviewModelEquipmentParameters();	// 能力更新
	}

	/// <summary>
	/// Clears the four side icon references and unlinks the load callbacks that UpdateUnit
	/// registers through IconManager.LoadIcon.
	/// </summary>
	private void OnDestroy()
	{
		m_WeaponIcon.IconDataRef = null;
		m_UpperIcon.IconDataRef = null;
		m_DownerIcon.IconDataRef = null;
		m_HeadIcon.IconDataRef = null;
		IconManager.GetInstance().DelegateUnlink(OnLoadIconWeapon);
		IconManager.GetInstance().DelegateUnlink(OnLoadIconUpper);
		IconManager.GetInstance().DelegateUnlink(OnLoadIconDowner);
		IconManager.GetInstance().DelegateUnlink(OnLoadIconHead);
	}

	/// <summary>
	/// Rebuilds the preview from the current selections: destroys the old model, lets UpdateUnit
	/// request a new one and start icon loads, then gives empty icon data to each slot whose flag
	/// came back unset. Example: weapon and upper loads started gives 0x03, so lower and head show
	/// empty icons. Called after every selection change.
	/// </summary>
	private void Init()
	{
		m_ModelUIRoot.SetActive(true);
		if (m_Model != null)
			GameObject.Destroy(m_Model);
		m_Model = null;
		AVATARFLAG flags = UpdateUnit();
		if ((flags & AVATARFLAG.WEAPON) == 0)
			m_WeaponIcon.IconData = m_WeaponIconEmptyData;
		if ((flags & AVATARFLAG.UPPER) == 0)
			m_UpperIcon.IconData = m_UpperIconEmptyData;
		if ((flags & AVATARFLAG.DOWNER) == 0)
			m_DownerIcon.IconData = m_DownerIconEmptyData;
		if ((flags & AVATARFLAG.HEAD) == 0)
			m_HeadIcon.IconData = m_HeadIconEmptyData;
	}

	/// <summary>
	/// Resets all four slot panels; they must exist, which BeginPageIn ensures before its first
	/// call.
	/// </summary>
	private void RefleshEmptyStatus()
	{
		_WeaponContent.SetEmptyStatus();
		_UpperContent.SetEmptyStatus();
		_DownerContent.SetEmptyStatus();
		_HeadContent.SetEmptyStatus();
	}

	/// <summary>
	/// Builds an Avatar from the unit's default inner wear plus every selected cloth, requests a
	/// preview model with the selected weapon, starts icon loads and fills the slot panels, then
	/// refreshes stats, unit tags and the slots the unit cannot equip. Returns the flags of slots
	/// whose icon load started.
	/// </summary>
	private AVATARFLAG UpdateUnit()
	{
		AVATARFLAG flags = 0;
		Unit unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
		Weapon select_weapon = null;
		MstWeapon.Param select_weapon_param = null;
		// With several weapon IDs the last one wins; an ID with no weapon searches master ID 0.
		foreach (long id in MenuGameData.GetInstance().SelectionWeapons.Selects() )
		{
			select_weapon = Player.SearchWeapon(id);
			select_weapon_param = MstWeapon.instance.Search(select_weapon == null ? 0 : select_weapon.mst_id);
		}

		{
			Avatar avatar = new Avatar();
			// デフォルト装備
			var param = MstDefaultAvatar.instance.Search(unit.mst_id);
			// Default inner upper and lower go in first at level 1, followed by the selected
			// cloths.
			if (param != null)
			{
				avatar.Add(param.innerUpper, 1, AvatarType.Upper);
				avatar.Add(param.innerDowner, 1, AvatarType.Downer);
			}

			foreach (long id in MenuGameData.GetInstance().SelectionCloths.Selects())
			{
				Cloth c = Player.SearchCloth(id);
				MstAvatar.Param avatarMaster = MstAvatar.instance.Search(c == null ? 0 : c.mst_id);
				// A missing cloth searches master ID 0 and is added at level 1.
				avatar.Add(avatarMaster, c == null ? 1 : c.level);
			}


			
			// Set before the request; OnModelLoadWaiting clears it 0.2 s after OnLoadModel runs.
			_IsModelLoadWaiting = true;
			UnitFactory.instance.CreateUnitForPreview(unit.mst_id, Vector3.zero, Quaternion.identity, false,
				select_weapon_param, avatar, OnLoadModel);
			// 詳細情報見る用パネル
			_UnderPanel.IconInit();
			// 武器はアイコンは決め打ち
			if (select_weapon != null)
			{
				// The icon name uses the weapon master's model ID when nonzero, otherwise its
				// master ID. A slot flag is set only when LoadIcon returns true.
				if (IconManager.GetInstance().LoadIcon(
					ResourceNames.WeaponIcon(select_weapon_param.model != 0 ? select_weapon_param.model : select_weapon_param.id),
					String.Empty, OnLoadIconWeapon))
				{
					flags |= AVATARFLAG.WEAPON;
				}
				//装備ステータス更新
				_WeaponContent.SetWeaponStatus(m_CameraListView, unit.mst_id, (int)select_weapon.id);
			}

			// 装備はアバターから決定
			foreach (long id in MenuGameData.GetInstance().SelectionCloths.Selects())
			{
				// Cloths are matched to slots by their master avatar type; ones without a cloth or
				// master entry fill no slot.
				Cloth cloth = Player.SearchCloth(id);
				if (cloth != null)
				{
					var avatar_ = MstAvatar.instance.Search(cloth.mst_id);
					if (avatar_ != null)
					{
						switch (avatar_.avatarType)
						{
						// A Whole item fills both upper and lower: its icon loads into both slots
						// and both panels show it.
						case AvatarType.Whole:
							if (IconManager.GetInstance().LoadIcon(
								ResourceNames.AvatarIcon(cloth.mst_id), String.Empty, OnLoadIconUpper))
							{
								flags |= AVATARFLAG.UPPER;
							}

							if (IconManager.GetInstance().LoadIcon(
								ResourceNames.AvatarIcon(cloth.mst_id), String.Empty, OnLoadIconDowner))
							{
								flags |= AVATARFLAG.DOWNER;
							}
							//装備ステータス更新
							_UpperContent.SetAvatarStatus(m_CameraListView, unit.mst_id, (int)cloth.id,EquipmentCategoryIcon.Upper);
							_DownerContent.SetAvatarStatus(m_CameraListView, unit.mst_id, (int)cloth.id,EquipmentCategoryIcon.Lower);
							break;

						case AvatarType.Upper:
							if (IconManager.GetInstance().LoadIcon(
								ResourceNames.AvatarIcon(cloth.mst_id), String.Empty, OnLoadIconUpper))
							{
								flags |= AVATARFLAG.UPPER;
							}
							//装備ステータス更新
							_UpperContent.SetAvatarStatus(m_CameraListView, unit.mst_id, (int)cloth.id,EquipmentCategoryIcon.Upper);
							break;

						case AvatarType.Downer:
							if (IconManager.GetInstance().LoadIcon(
								ResourceNames.AvatarIcon(cloth.mst_id), String.Empty, OnLoadIconDowner))
							{
								flags |= AVATARFLAG.DOWNER;
							}
							//装備ステータス更新
							_DownerContent.SetAvatarStatus(m_CameraListView, unit.mst_id, (int)cloth.id,EquipmentCategoryIcon.Lower);
							break;

						case AvatarType.Head:
							if (IconManager.GetInstance().LoadIcon(
								ResourceNames.AvatarIcon(cloth.mst_id), String.Empty, OnLoadIconHead))
							{
								flags |= AVATARFLAG.HEAD;
							}
							//装備ステータス更新
							_HeadContent.SetAvatarStatus(m_CameraListView, unit.mst_id, (int)cloth.id,EquipmentCategoryIcon.Head);
							break;
						}
					}
				}
			}

			SetPreviewModelEquipmentParameters();	// 能力更新
			
			// 装備できる？
			MstUnit.Param unitData = MstUnit.instance.Search(unit.mst_id);
			// Tag text comes from the unit master on every rebuild, so switching units updates it.
			_UnitTags.text = MstUnitManager.GetUnitTagText(unitData, true);
			// Each flag marks a slot whose type is None in the unit master.
			_UnderPanel.SetImpossible(unitData.weaponType == WeaponType.None,
									  unitData.upperArmor == ArmorType.None,
									  unitData.downerArmor == ArmorType.None,
									  unitData.headArmor == ArmorType.None);

			return flags;
		}
	}

	/// <summary>
	/// Fills stat readouts with a bare-unit value and an equipped value. With a slot focused the
	/// equipped value counts only that slot's item: the selected weapon, or the cloth whose ID the
	/// slot panel holds. With no slot focused it counts the full selection. Example: focusing upper
	/// compares the bare unit with the unit wearing only that upper cloth.
	/// </summary>
	private void SetPreviewModelEquipmentParameters()
	{
		Unit unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);

		List<Cloth> clothes = new List<Cloth>();
		List<long> clothIDs = new List<long>();
		List<int> clothLvs = new List<int>();
		int weaponMstID = 0;
		int weaponLv = 0;

		// The weapon branch keeps the last selected weapon found and adds no cloths.
		if(_SelectIconType == AVATARFLAG.WEAPON)
		{
			Debug.Log("WEAPON : "+_SelectIconType + " id :"+_WeaponContent.ID);
			foreach (long id in MenuGameData.GetInstance().SelectionWeapons.Selects() )
			{
				Weapon weapon = Player.SearchWeapon(id);
				if (weapon != null)
				{
					weaponMstID = weapon.mst_id;
					weaponLv = weapon.level;
				}
			}
		}else if(_SelectIconType == AVATARFLAG.UPPER)
		{
			Debug.Log("UPPER : "+_SelectIconType + " id :"+_UpperContent.ID);
			Cloth cloth = Player.SearchCloth(_UpperContent.ID);
			if (cloth != null)
			{
				clothes.Add(cloth);
				clothIDs.Add(cloth.mst_id);
			}
		}else if(_SelectIconType == AVATARFLAG.DOWNER)
		{
			Debug.Log("DOWNER : "+_SelectIconType + " id :"+_DownerContent.ID);
			Cloth cloth = Player.SearchCloth(_DownerContent.ID);
			if (cloth != null)
			{
				clothes.Add(cloth);
				clothIDs.Add(cloth.mst_id);
			}
		}else if(_SelectIconType == AVATARFLAG.HEAD)
		{
			Debug.Log("HEAD : "+_SelectIconType + " id :"+_HeadContent.ID);
			Cloth cloth = Player.SearchCloth(_HeadContent.ID);
			if (cloth != null)
			{
				clothes.Add(cloth);
				clothIDs.Add(cloth.mst_id);
			}
		}else{
			// No focused slot: every selected weapon and cloth feeds the equipped values, and only
			// here are cloth levels gathered.
			foreach (long id in MenuGameData.GetInstance().SelectionWeapons.Selects() )
			{
				Weapon weapon = Player.SearchWeapon(id);
				if (weapon != null)
				{
					weaponMstID = weapon.mst_id;
					weaponLv = weapon.level;
				}
			}
			
			foreach( long id in MenuGameData.GetInstance().SelectionCloths.Selects() )
			{
				Cloth cloth = Player.SearchCloth(id);
				if (cloth != null)
				{
					clothes.Add(cloth);
					clothIDs.Add(cloth.mst_id);
					clothLvs.Add(cloth.level);
				}
			}
		}
		
		// Each SetFluctuation takes the bare-unit value first and the equipped value second; the
		// last argument is true only for cost.
		_UnitBaseParams.Attack.SetFluctuation(
			UnitManager.GetAttack(unit.mst_id, unit.level, 0, 0, new List<Cloth>()),
			UnitManager.GetAttack(unit.mst_id, unit.level, weaponMstID, weaponLv, clothes), false);
		_UnitBaseParams.Defense.SetFluctuation(
			UnitManager.GetDefense(unit.mst_id, 0, new List<Cloth>()),
			UnitManager.GetDefense(unit.mst_id, weaponMstID, clothes), false);
		// HP passes the same value as both bare and equipped, so equipment never changes it here.
		_UnitBaseParams.HP.SetFluctuation(
			UnitManager.GetMaxHp(unit.mst_id, unit.level),
			UnitManager.GetMaxHp(unit.mst_id, unit.level), false);
		// Cost is the one stat that uses cloth levels, which only the no-slot branch fills.
		_UnitBaseParams.Cost.SetFluctuation(
			UnitManager.GetCost(unit.mst_id, 0, 0, new List<Cloth>(), new List<int>()),
			UnitManager.GetCost(unit.mst_id, weaponMstID, weaponLv, clothes, clothLvs), true);

		_UnitResistParams.MeleeResist.SetFluctuation(
			 UnitManager.GetMeleeResist(unit.mst_id, new List<long>()),
			 UnitManager.GetMeleeResist(unit.mst_id, clothIDs), false);
		_UnitResistParams.AreaResist.SetFluctuation(
			 UnitManager.GetAreaResist(unit.mst_id, new List<long>()),
			 UnitManager.GetAreaResist(unit.mst_id, clothIDs), false);
		_UnitResistParams.RangeResist.SetFluctuation(
			 UnitManager.GetRangeResist(unit.mst_id, new List<long>()),
			 UnitManager.GetRangeResist(unit.mst_id, clothIDs), false);
		_UnitResistParams.Plain.SetFluctuation(
			UnitManager.GetPlain(unit.mst_id, 0, new List<long>()),
			UnitManager.GetPlain(unit.mst_id, weaponMstID, clothIDs), false);
		_UnitResistParams.Wasteland.SetFluctuation(
			UnitManager.GetWasteland(unit.mst_id, 0, new List<long>()),
			UnitManager.GetWasteland(unit.mst_id, weaponMstID, clothIDs), false);
		_UnitResistParams.Desert.SetFluctuation(
			UnitManager.GetDesert(unit.mst_id, 0, new List<long>()),
			UnitManager.GetDesert(unit.mst_id, weaponMstID, clothIDs), false);
		_UnitResistParams.Water.SetFluctuation(
			UnitManager.GetWater(unit.mst_id, 0, new List<long>()),
			UnitManager.GetWater(unit.mst_id, weaponMstID, clothIDs), false);
		_UnitResistParams.Bush.SetFluctuation(
			UnitManager.GetBush(unit.mst_id, 0, new List<long>()),
			UnitManager.GetBush(unit.mst_id, weaponMstID, clothIDs), false);
		_UnitResistParams.Air.SetFluctuation(
			UnitManager.GetAir(unit.mst_id, 0, new List<long>()),
			UnitManager.GetAir(unit.mst_id, weaponMstID, clothIDs), false);
	}

	/// <summary>
	/// Puts a loaded icon on both the side-panel icon and the slot panel icon, or the empty avatar
	/// icon data on both when the load returned null.
	/// </summary>
	private void OnLoadIcon(IconDataRef downloadIcon, UIIcon baseIcon, UIIcon plateIcon)
	{
		if (downloadIcon != null)
		{
			baseIcon.IconDataRef = downloadIcon;
			plateIcon.IconDataRef = downloadIcon;
		}
		else
		{
			baseIcon.IconData = m_EmptyAvatarIconData;
			plateIcon.IconData = m_EmptyAvatarIconData;
		}

		// 遅いけど途中でアイコン切り替わらることがあるので
		m_SidePanel.SetDirty();
		m_SidePanel.Refresh();
	}
	/// <summary>
	/// Each callback is bound to one slot; UpdateUnit hands them to LoadIcon and OnDestroy unlinks
	/// them.
	/// </summary>
	private void OnLoadIconWeapon(IconDataRef icon)
	{
		OnLoadIcon(icon, m_WeaponIcon , _WeaponContent.Icon);
	}

	private void OnLoadIconUpper(IconDataRef icon)
	{
		OnLoadIcon(icon, m_UpperIcon , _UpperContent.Icon);
	}

	private void OnLoadIconDowner(IconDataRef icon)
	{
		OnLoadIcon(icon, m_DownerIcon , _DownerContent.Icon);
	}

	private void OnLoadIconHead(IconDataRef icon)
	{
		OnLoadIcon(icon, m_HeadIcon , _HeadContent.Icon);
	}

	/// <summary>
	/// Parents the new model under m_Pivot with zero local position and rotation and unit scale; a
	/// null controller leaves m_Model null.
	/// </summary>
	private void OnLoadModel(UnitController uc)
	{
		if (uc != null)
		{
			m_Model = uc.gameObject;
			m_Model.transform.parent = m_Pivot.transform;
			m_Model.transform.localPosition = Vector3.zero;
			m_Model.transform.localScale = Vector3.one;
			m_Model.transform.localRotation = Quaternion.identity;
		}

		// Started for null controllers too, so the loading lock is released either way. The
		// coroutine is named by string, so renaming OnModelLoadWaiting breaks this call without a
		// compile error.
		StartCoroutine("OnModelLoadWaiting");
	}
	/// <summary>
	/// Unloads unused assets, then holds the lock 0.2 s longer before clearing it.
	/// </summary>
	IEnumerator OnModelLoadWaiting()
	{
		Resources.UnloadUnusedAssets();
		yield return new WaitForSeconds(0.2f);
		_IsModelLoadWaiting = false;
	}

	/// <summary>
	/// The sending panel is not consulted; the eject acts on the slot whose list is showing.
	/// </summary>
	private void OnEquipmentEjectClick(EquipmentFitmentContent content)
	{
		OnFittingIconEjectClick();
	}

	/// <summary>
	/// Slot icon clicks map to indices 1 to 4; clicking the already requested slot toggles
	/// model-only view.
	/// </summary>
	public void OnWeaponIconClick()
	{
		OnIconClick(1);
	}
	/// <summary>
	/// Clears the weapon selection and rebuilds through Init.
	/// </summary>
	public void OnWeaponEjectClick()
	{
		Debug.Log("+++++ OnWeaponEjectClick");
		MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
		Init();
	}

	public void OnUpperIconClick()
	{
		OnIconClick(2);
	}
	/// <summary>
	/// Keeps every selected cloth that is neither upper nor whole, reselects the kept ones and
	/// rebuilds. Cloths that are missing or have no master entry are dropped as well.
	/// </summary>
	public void OnUpperEjectClick()
	{
		Debug.Log("+++++ OnUpperEjectClick");
		List<long> selects = new List<long>();
		foreach (long id in MenuGameData.GetInstance().SelectionCloths.Selects())
		{
			Cloth cloth = Player.SearchCloth(id);
			if (cloth != null)
			{
				var avatar_ = MstAvatar.instance.Search(cloth.mst_id);
				if (avatar_ != null)
				{
					if (avatar_.avatarType != AvatarType.Upper &&
						avatar_.avatarType != AvatarType.Whole)
					{
						selects.Add(id);
					}
				}
			}
		}
		MenuGameData.GetInstance().SelectionCloths.ClearSelects();
		for (int i = 0; i < selects.Count; ++i)
		{
			MenuGameData.GetInstance().SelectionCloths.Select(selects[i]);
		}
		Init();
	}

	public void OnDownerIconClick()
	{
		OnIconClick(3);
	}
	/// <summary>
	/// Same as the upper eject but removes lower and whole items.
	/// </summary>
	public void OnDownerEjectClick()
	{
		Debug.Log("+++++ OnDownerEjectClick");
		List<long> selects = new List<long>();
		foreach (long id in MenuGameData.GetInstance().SelectionCloths.Selects())
		{
			Cloth cloth = Player.SearchCloth(id);
			if (cloth != null)
			{
				var avatar_ = MstAvatar.instance.Search(cloth.mst_id);
				if (avatar_ != null)
				{
					if (avatar_.avatarType != AvatarType.Downer &&
						avatar_.avatarType != AvatarType.Whole)
					{
						selects.Add(id);
					}
				}
			}
		}
		MenuGameData.GetInstance().SelectionCloths.ClearSelects();
		for (int i = 0; i < selects.Count; ++i)
		{
			MenuGameData.GetInstance().SelectionCloths.Select(selects[i]);
		}
		Init();
	}

	public void OnHeadIconClick()
	{
		OnIconClick(4);
	}
	/// <summary>
	/// Removes head items only; whole items stay.
	/// </summary>
	public void OnHeadEjectClick()
	{
		Debug.Log("+++++ OnHeadEjectClick");
		List<long> selects = new List<long>();
		foreach (long id in MenuGameData.GetInstance().SelectionCloths.Selects())
		{
			Cloth cloth = Player.SearchCloth(id);
			if (cloth != null)
			{
				var avatar_ = MstAvatar.instance.Search(cloth.mst_id);
				if (avatar_ != null)
				{
					if (avatar_.avatarType != AvatarType.Head)
					{
						selects.Add(id);
					}
				}
			}
		}
		MenuGameData.GetInstance().SelectionCloths.ClearSelects();
		for (int i = 0; i < selects.Count; ++i)
		{
			MenuGameData.GetInstance().SelectionCloths.Select(selects[i]);
		}
		Init();
	}

	/// <summary>
	/// Index 0 closes the list. A new slot sets m_SideSlideIndex, which Update follows, sets the
	/// matching _SelectIconType and recomputes stats at once; the list itself loads later, once the
	/// icon panel has slid out.
	/// </summary>
	private void OnIconClick(int index)
	{
		Debug.Log("m_SideSlideIndex : " + m_SideSlideIndex + "  index:"+index);
		// Same slot again only toggles model-only view and leaves focus and stats as they are.
		if (m_SideSlideIndex == index)
		{
			m_ModelOnly = !m_ModelOnly;
		}
		else
		{
			m_ModelOnly = false;
			m_SideSlideIndex = index;
			
			//装備場所切り替えで装備テスト場所切り替え
			switch(index)
			{
			case 1:
				_SelectIconType = AVATARFLAG.WEAPON;break;
			case 2:
				_SelectIconType = AVATARFLAG.UPPER;break;
			case 3:
				_SelectIconType = AVATARFLAG.DOWNER;break;
			case 4:
				_SelectIconType = AVATARFLAG.HEAD;break;
			default:
				_SelectIconType = 0;break;
			}

			// Stats switch to the new slot's view here, before its list appears.
			SetPreviewModelEquipmentParameters();
		}
	}
	/// <summary>
	/// Ignored while a model load is pending. Ejects the slot whose list is showing, which is
	/// m_IconIndex rather than the requested slot, then redraws the list and shows the eject
	/// cursor.
	/// </summary>
	private void OnFittingIconEjectClick()
	{
		Debug.Log("+++++ OnFittingIconEjectClick");
		
		if( _IsModelLoadWaiting )
		{
			Debug.Log("***** model loading...");
			return;
		}
		
		// Panels are emptied first, then Init inside the eject refills the slots still selected.
		RefleshEmptyStatus();
		switch (m_IconIndex)
		{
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
		Debug.Log("OnFittingIconEjectClick");
		m_CameraListView.ContentUpdate();
		m_ListEjectCursor.SetActive(true);
	}
	/// <summary>
	/// Handles a pick from the list. It is ignored while loading, or when the item already sits in
	/// the focused slot. A weapon replaces the weapon selection; a cloth replaces every selected
	/// cloth it conflicts with and keeps the rest, then everything is rebuilt.
	/// </summary>
	private void OnFittingIconBaseClick(FittingIconListContent sender)
	{
		if( _IsModelLoadWaiting )
		{
			Debug.Log("***** model loading...");
			return;
		}
		
		// sender.Index indexes the same EquipmentListItems array the list was built from.
		EquipmentListItem selected = MenuGameData.GetInstance().EquipmentListItems[sender.Index];
		
		//すでに装備している場合は処理しない
		if(_SelectIconType == AVATARFLAG.WEAPON && 
			(selected.weaponID == _WeaponContent.ID))
		{
			// Weapons are compared by weaponID against the panel ID, cloth slots by clothID.
			Debug.Log("same weapon : "+selected.weaponID);
			return;
		}
		else if(_SelectIconType == AVATARFLAG.HEAD && 
			(selected.clothID == _HeadContent.ID))
		{
			Debug.Log("same head : "+selected.clothID);
			return;
		}
		else if(_SelectIconType == AVATARFLAG.UPPER && 
			(selected.clothID == _UpperContent.ID))
		{
			Debug.Log("same upper : "+selected.clothID);
			return;
		}
		else if(_SelectIconType == AVATARFLAG.DOWNER && 
			(selected.clothID == _DownerContent.ID))
		{
			Debug.Log("same downer : "+selected.clothID);
			return;
		}
		
		
		// weaponID is tested first, so an item with both IDs set is treated as a weapon.
		if(selected.weaponID > 0)
		{
			MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
			MenuGameData.GetInstance().SelectionWeapons.Select(selected.weaponID);
			m_CameraListView.ContentUpdate();
		}
		else if(selected.clothID > 0)
		{
			Cloth targetCloth = Player.SearchCloth(selected.clothID);
			MstAvatar.Param targetAvatar = MstAvatar.instance.Search(targetCloth.mst_id);
			if (targetAvatar != null)
			{
				AvatarType type = targetAvatar.avatarType;
				// Conflicts: an upper drops upper and whole, a lower drops lower and whole, a
				// whole drops upper, lower and whole, a head drops head. Example: head plus whole
				// selected, then an upper is picked: head is kept, whole is dropped.
				List<long> selects = new List<long>();
				foreach (long id in MenuGameData.GetInstance().SelectionCloths.Selects())
				{
					Cloth cloth = Player.SearchCloth(id);
					if (cloth != null)
					{
						//選択したcloth
						var avatar_ = MstAvatar.instance.Search(cloth.mst_id);
						if (avatar_ != null)
						{
							//選ぶ方
							switch (type)
							{
								//上衣を選んだ場合
							case AvatarType.Upper:
								if (avatar_.avatarType != AvatarType.Upper &&
									avatar_.avatarType != AvatarType.Whole)
								{
									selects.Add(id);
								}
								break;
								//下衣を選んだ場合
							case AvatarType.Downer:
								if (avatar_.avatarType != AvatarType.Downer &&
									avatar_.avatarType != AvatarType.Whole)
								{
									selects.Add(id);
								}
								break;
							case AvatarType.Whole:
								if (avatar_.avatarType != AvatarType.Upper &&
									avatar_.avatarType != AvatarType.Downer &&
									avatar_.avatarType != AvatarType.Whole)
								{
									selects.Add(id);
								}
								break;
							case AvatarType.Head:
								if (avatar_.avatarType != AvatarType.Head)
								{
									selects.Add(id);
								}
								break;
							}
						}
					}
				}
				//追加したClothを登録してリセット
				selects.Add(selected.clothID);
				// The pick was appended last, so the set is rebuilt with the kept cloths first and
				// the new one at the end.
				MenuGameData.GetInstance().SelectionCloths.ClearSelects();
				for (int i = 0; i < selects.Count; ++i)
				{
					MenuGameData.GetInstance().SelectionCloths.Select(selects[i]);
				}
			}
			
			
			m_CameraListView.ContentUpdate();
		}
		
		// The slot now holds an item, so the eject cursor hides before the rebuild.
		m_ListEjectCursor.SetActive(false);
		Init();
	}


	/// <summary>
	/// A background tap leaves model-only view when it is on, otherwise closes the slot list.
	/// </summary>
	private void OnClick()
	{
		if (m_ModelOnly)
			m_ModelOnly = false;
		else
			OnIconClick(0);
	}

	/// <summary>
	/// Returns the first other unit in Player.units that holds the selected weapon or any selected
	/// cloth, or 0 when none does. Only the last selected weapon ID is checked, and zero cloth
	/// entries are skipped.
	/// </summary>
	private long SearchEquipmentedUnit()
	{
		long equipUnitId = MenuGameData.GetInstance().FocusUnitID;
		long weaponId = 0;
		foreach (long id in MenuGameData.GetInstance().SelectionWeapons.Selects() )
		{
			weaponId = id;
		}
		long[] avatarIds = MenuGameData.GetInstance().SelectionCloths.Selects();

		// The focused unit is skipped, so its own equipment never counts as in use.
		foreach (Unit unit in Player.units)
		{
			if (unit.id == equipUnitId)
				continue;

			if (weaponId != 0 && unit.weapon == weaponId)
				return unit.id;

			foreach (long clothId in unit.cloths)
			{
				if (clothId != 0)
				{
					if (Array.Exists(avatarIds, l => l == clothId))
						return unit.id;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Sends one entry for the focused unit with weapon IDs first, then cloth IDs. Online it posts
	/// and, on success only, recomputes stats and goes back; on error the screen stays. Offline it
	/// applies through Player and goes back at once.
	/// </summary>
	private void ReflectionEquipments()
	{
		List<long> equips = new List<long>();
		foreach (long id in MenuGameData.GetInstance().SelectionWeapons.Selects() )
		{
			equips.Add(id);
		}
		foreach (long id in MenuGameData.GetInstance().SelectionCloths.Selects() )
		{
			equips.Add(id);
		}

		EquipmentList equip = new EquipmentList();
		equip.unit_id = MenuGameData.GetInstance().FocusUnitID;
		equip.equipment_ids = equips.ToArray();
		List<EquipmentList> list = new List<EquipmentList>();
		list.Add(equip);
		if (MenuNetworkManager.CheckOnline)
		{
			MenuNetworkManager.PostEquipmentEquip(gameObject, list.ToArray(), (JsonRpc.EquipmentEquipRes res) => {
				SetPreviewModelEquipmentParameters();	// 能力更新
				OnBackButtonClicked();
			}, (int error_code) => {
			});
		}
		else
		{
			Player.DoneEquipmentEquip(list.ToArray());
			OnBackButtonClicked();
		}
	}

	/// <summary>
	/// Confirm callback of the in-use dialog; runs the event-ability warning next and applies when
	/// that check passes.
	/// </summary>
	private void OnEquipmentReplacement()
	{
		Debug.Log("OnEquipmentReplacement");

		// The warning dialog's confirm leads to OnEqipmentLeaderCheckCallBack, which applies
		// without checking again.
		if( IsNonLeaderUnit_EventAbilityEquip() )
		{
			int codeNum = 10110;	// 警告メッセージ
			string title = MessageManager.GetTitle(codeNum);
			string body = MessageManager.GetMessage(codeNum, new Dictionary<string, string>());
			// The handler is named by string, so renaming OnEqipmentLeaderCheckCallBack means
			// changing this argument too.
			MessageDialog.Open(
				title ,
				body,
				0.15f, gameObject, "OnEqipmentLeaderCheckCallBack");
		}else{
			ReflectionEquipments();
		}
	}

	/// <summary>
	/// Confirm chain: warn when another unit holds any selected item, else warn when a non-leader
	/// would get event-ability gear, else apply. Each dialog's confirm continues down the chain.
	/// </summary>
	public void OnEquipmentDecide()
	{
		if (SearchEquipmentedUnit() != 0)
		{
			// The confirm handler is named by string; OnEquipmentReplacement must keep that name.
			MessageDialog.Open(
				"装備変更",
				"他のユニットが装備を使用中です。\nはずして装備しますか？",
				0.15f, gameObject, "OnEquipmentReplacement");
		}
		else if( IsNonLeaderUnit_EventAbilityEquip() )
		{
			int codeNum = 10110;	// 警告メッセージ
			string title = MessageManager.GetTitle(codeNum);
			string body = MessageManager.GetMessage(codeNum, new Dictionary<string, string>());
			MessageDialog.Open(
				title ,
				body,
				0.15f, gameObject, "OnEqipmentLeaderCheckCallBack");
		}else{
			Debug.Log("OnEquipmentDecide");
			ReflectionEquipments();
		}
	}
	/// <summary>
	/// Final step of both warning paths; applies the current selections.
	/// </summary>
	public void OnEqipmentLeaderCheckCallBack()
	{
		Debug.Log("OnEqipmentLeaderCheckCallBack");
		ReflectionEquipments();
	}

	/// <summary>
	/// Runs auto-equip unless a model load is pending, setting the lock first. Auto-equip reads
	/// _SelectIconType, so it acts on the focused slot before the slot list is closed below.
	/// </summary>
	public void OnAutoEquipmentClicked()
	{
		// おまかせ設定
		if( _IsModelLoadWaiting == false )
		{
			_IsModelLoadWaiting = true;
			OnAutoEquipment_Callback();
		}else{
			Debug.Log("********** model is loading...");
		}
		
		// Closing the list also resets _SelectIconType to 0 and recomputes stats.
		if( m_SideSlideIndex != 0 )
		{
			OnIconClick(0);
		}
	}
	
	/// <summary>
	/// Opens the auto-equip settings dialog with the values stored in MenuGameData, passing this
	/// GameObject; AutoEquipOK reads the dialog's choices back.
	/// </summary>
	private void OnHoldAutoEquipment()
	{
		UnitEquipmentManager.AutoEquipParam targetParam = MenuGameData.GetInstance().GetAutoEquipParam();
		bool genderLimitFlag = MenuGameData.GetInstance().GetGenderSelect();
		bool equipTargetFlag = MenuGameData.GetInstance().GetEquipTargetSelect();
		AutoEquipSettingDialog.instance.Open( targetParam , genderLimitFlag, equipTargetFlag , gameObject , "選択した箇所が変更されます。");
	}

	/// <summary>
	/// Stores the dialog's terrain, gender and target settings in MenuGameData, where
	/// OnAutoEquipment_Callback reads them, then auto-equips the focused slot and closes the list.
	/// No loading check is made here.
	/// </summary>
	public void AutoEquipOK()
	{
		Debug.Log("AutoEquipOK|GenderLimit=" + AutoEquipSettingDialog.GetGenderLimit());
		Debug.Log("AutoEquipOK|Reasonable=" + AutoEquipSettingDialog.GetReasonable());
		
		UnitEquipmentManager.AutoEquipParam targetParam = AutoEquipSettingDialog.GetReasonable();
		bool genderLimitFlag = AutoEquipSettingDialog.GetGenderLimit();
		bool equipTargetFlag = AutoEquipSettingDialog.GetEquipTargetNoEquipOnly();
		
		Debug.Log("AEP=" + targetParam + " |GenderLimit=" + genderLimitFlag);
		MenuGameData.GetInstance().SetAutoEquimentData(targetParam, genderLimitFlag , equipTargetFlag);
		
		OnAutoEquipment_Callback();

		if( m_SideSlideIndex != 0 )
		{
			OnIconClick(0);
		}
	}
	/// <summary>
	/// Collects the current IDs by slot, clears both selections, replaces the focused slot's entry
	/// with an auto pick (all four with no focus), then reselects the nonzero entries and rebuilds.
	/// Returns early when MenuGameData or either master is missing.
	/// </summary>
	private void OnAutoEquipment_Callback()
	{
		Debug.Log("OnAutoEquipment_Callback");
		
		if(MenuGameData.GetInstance() == null 
			|| MstWeapon.instance == null
			|| MstAvatar.instance == null )
		{
			return;
		}

		//フォーカスユニット取得
		Unit unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);

		long[] unitEquipmentIDs = new long[4];	// Weapon, Upper, Lower, Head

		//ユニットの現状の装備を取得
		// 武器
		foreach (long id in MenuGameData.GetInstance().SelectionWeapons.Selects() )
		{
			// With several weapon IDs the last one is kept.
			unitEquipmentIDs[0] = id;
		}
		// 装備部位
		foreach (long id in MenuGameData.GetInstance().SelectionCloths.Selects() )
		{
			// This loop skips ids with no cloth and dereferences avatarParam with no null check.
			// Every cloth that is found must have an avatar master entry.
			Cloth c = Player.SearchCloth(id);
			if (c == null) continue;
			MstAvatar.Param avatarParam = MstAvatar.instance.Search(c.mst_id);

			switch( avatarParam.avatarType )
			{
			case AvatarType.Upper:	unitEquipmentIDs[1] = c.id;				break;
			case AvatarType.Downer:	unitEquipmentIDs[2] = c.id;				break;
			case AvatarType.Head:	unitEquipmentIDs[3] = c.id;				break;
			// A whole item fills both upper and lower entries with its own ID.
			case AvatarType.Whole:	unitEquipmentIDs[1] = unitEquipmentIDs[2] = c.id;	break;
			}
		}

		//全て初期化
		MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
		// Selections are rebuilt from the array below, so anything not in it is dropped.
		MenuGameData.GetInstance().SelectionCloths.ClearSelects();
		
		UnitEquipmentManager.AutoEquipParam targetParam = MenuGameData.GetInstance().GetAutoEquipParam();
		bool genderLimitFlag = MenuGameData.GetInstance().GetGenderSelect();
		// Only the focused slot's entry is replaced; the others keep the IDs collected above.
		switch(_SelectIconType)
		{
			case AVATARFLAG.WEAPON:
			Debug.Log("武器を設定");
			// 武器のみ
			unitEquipmentIDs[0] = UnitEquipmentManager.AutoSelectWeapon( unit , targetParam );
			break;
			
			case AVATARFLAG.UPPER:
			Debug.Log("上衣を設定");
			// 上衣のみ
			if(unitEquipmentIDs[1] == unitEquipmentIDs[2]){
				// Equal entries mean a whole item or two zeros; clearing lower stops a whole item
				// from coming back once upper is replaced. Example: whole 50 in both, upper focus
				// sets lower to 0 and upper to the auto pick.
				unitEquipmentIDs[2] = 0;
			}
			
			unitEquipmentIDs[1] = UnitEquipmentManager.AutoSelectAvatar( unit , targetParam , AvatarType.Upper , genderLimitFlag );
			break;
			
			case AVATARFLAG.DOWNER:
			Debug.Log("下衣を設定");
			// 下衣のみ
			if(unitEquipmentIDs[1] == unitEquipmentIDs[2]){
				// Mirror of the upper case: a whole item is cleared from upper before lower is
				// replaced.
				unitEquipmentIDs[1] = 0;
			}
			
			unitEquipmentIDs[2] = UnitEquipmentManager.AutoSelectAvatar( unit , targetParam , AvatarType.Downer , genderLimitFlag );
			break;
			
			case AVATARFLAG.HEAD:
			Debug.Log("頭を設定");
			// 頭のみ
			unitEquipmentIDs[3] = UnitEquipmentManager.AutoSelectAvatar( unit , targetParam , AvatarType.Head , genderLimitFlag );
			break;
			// No focused slot: all four entries come from auto picks, discarding the collected
			// IDs.
			default:
				//現在装備している部位を設定 ( Nothingモードの時 )
				unitEquipmentIDs[0] = UnitEquipmentManager.AutoSelectWeapon( unit , targetParam );
				unitEquipmentIDs[1] = UnitEquipmentManager.AutoSelectAvatar( unit , targetParam , AvatarType.Upper , genderLimitFlag );
				unitEquipmentIDs[2] = UnitEquipmentManager.AutoSelectAvatar( unit , targetParam , AvatarType.Downer , genderLimitFlag );
				unitEquipmentIDs[3] = UnitEquipmentManager.AutoSelectAvatar( unit , targetParam , AvatarType.Head , genderLimitFlag );
				break;
		}


		long weaponID = unitEquipmentIDs[0];
		long upperID = unitEquipmentIDs[1];
		long downerID = unitEquipmentIDs[2];
		long headID = unitEquipmentIDs[3];

		// 一応設定しておく
		if(weaponID > 0)
		{
			// Zero or negative entries are skipped, leaving that slot empty.
			MenuGameData.GetInstance().SelectionWeapons.Select( weaponID );
			Debug.Log("selectWeapon : " + weaponID +
				"/" + MstWeapon.instance.Search(Player.SearchWeapon(weaponID).mst_id).name);
		}
		if(headID > 0)
		{
			MenuGameData.GetInstance().SelectionCloths.Select( headID );
			Debug.Log("selectHeadID : " + headID +
				"/" + MstAvatar.instance.Search(Player.SearchCloth(headID).mst_id).name);
		}

		// Upper is handled before lower so that a whole pick in the upper entry can cancel the
		// lower one.
		if (upperID > 0)
		{
			MenuGameData.GetInstance().SelectionCloths.Select( upperID );
			Debug.Log("selectUpperID : " + upperID +
				"/" + MstAvatar.instance.Search(Player.SearchCloth(upperID).mst_id).name);
			Cloth upperCloth = Player.SearchCloth(upperID);
			var avatar = MstAvatar.instance.Search(upperCloth.mst_id);
			// A whole upper already covers the lower slot, so the lower pick is dropped.
			if (avatar.avatarType == AvatarType.Whole)
				downerID = 0;
		}
		if (downerID > 0)
		{
			MenuGameData.GetInstance().SelectionCloths.Select( downerID );
			Debug.Log("selectDownerID : " + downerID +
				"/" + MstAvatar.instance.Search(Player.SearchCloth(downerID).mst_id).name);
		}
		// Rebuilds model, icons and stats from the new selections.
		Init();
	}
	
	/// <summary>
	/// The cover shows while the order panel has a sort mask other than None.
	/// </summary>
	private void OnCloseOrderPanel(EquipChangeOrderPanel order)
	{
		_SortButtonCover.SetActive(order.GetMask() != SortMaskEquip.None);
	}
	
	/// <summary>
	/// Applies the new sort, saves it with the mask under the fitting-room key, and zeroes
	/// m_IconIndex so Update slides the open list out and rebuilds it in the new order.
	/// </summary>
	private void OnEnterOrderPanel(EquipChangeOrderPanel order)
	{
		Debug.Log("UnitFittingRoomView:OnEnterOrderPanel");
		_SortButtonCover.SetActive(false);	// ソートを隠すボタンを隠す
		_SortType = order.GetSortType();
		_SortOrder = order.GetSortOrder();
		m_IconIndex = 0;
		Debug.Log("***** SetOrder  Order:"+_SortOrder+ " Type:"+_SortType);
        EquipmentOrderManager._SortCostDownStart = true;
		// Mask, order and type are stored as ints; BeginPageIn casts them back when the page next
		// opens.
		GameOptionManager.GetGameOption().SetSortMenuData(GameOption.SortMenuType.FittingRoom , (int)(order.GetMask()) , (int)_SortOrder , (int)_SortType);
		order.ClosePanel();
	}

	private void OnDragStart()
	{
		m_Dragging = true;
	}

	/// <summary>
	/// Spins the preview model from horizontal drag movement.
	/// </summary>
	private void OnDrag(Vector2 delta)
	{
		Vector3 euler = m_Rotate.transform.localRotation.eulerAngles;
		// Subtracts delta.x degrees from the yaw; vertical movement is ignored.
		euler.y = euler.y + (-delta.x);
		m_Rotate.transform.localRotation = Quaternion.Euler(euler);
	}

	private void OnDragEnd()
	{
		m_Dragging = false;
	}

	/// <summary>
	/// Moves focus to the next unit, wrapping at the end, and loads that unit's stored weapon and
	/// cloths into the selections. Acts only once the title has finished page-in and no load is
	/// pending. UnitIDs is searched first, BilletIDs second.
	/// </summary>
	public void OnChangeNextButtonDown()
	{
		if (_TopTitle.WindowState != WindowState.EndPageIn
		|| _IsModelLoadWaiting)
		{
			return;
		}

		// Taken here so repeated presses are ignored; Init takes it again for the new model.
		_IsModelLoadWaiting = true;

		Unit nowUnit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
		int nowUnitIndex = MenuGameData.GetInstance().UnitIDs.IndexOf(nowUnit.id);
		// Closing the list resets the focused slot before the new unit's stats are shown.
		if (m_SideSlideIndex != 0)
		{
			OnIconClick(0);
		}
        
		Unit newUnit = null;
		if (nowUnitIndex >= 0)
		{
			// Example: 3 IDs with the current one at index 2: 3 <= 3, so index 0.
			int id = MenuGameData.GetInstance().UnitIDs.Count <= nowUnitIndex + 1 ? 0 : nowUnitIndex + 1;
			newUnit = Player.SearchUnit(MenuGameData.GetInstance().UnitIDs[id]);
		}
		else
		{
			// If the unit is in neither list, IndexOf gives -1 and index 0 is chosen.
			int nowBilletIndex = MenuGameData.GetInstance().BilletIDs.IndexOf(nowUnit.id);
			int id = MenuGameData.GetInstance().BilletIDs.Count <= nowBilletIndex + 1 ? 0 : nowBilletIndex + 1;
			newUnit = Player.SearchUnit(MenuGameData.GetInstance().BilletIDs[id]);
		}
		
		MenuGameData.GetInstance().FocusUnitID = newUnit.id;
		
		Unit targetUnit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
		MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
		// The unit's stored equipment replaces whatever was being tried on the previous unit.
		MenuGameData.GetInstance().SelectionWeapons.Select(targetUnit.weapon);

		MenuGameData.GetInstance().SelectionCloths.ClearSelects();
		// A null cloths array is treated as empty.
		for (int i = 0, imax = targetUnit.cloths == null ? 0 : targetUnit.cloths.Length; i < imax; ++i)
		{
			MenuGameData.GetInstance().SelectionCloths.Select(targetUnit.cloths[i]);
			Debug.Log("id=" + targetUnit.cloths[i]);
		}

		// Panels are emptied before Init refills the slots the new unit fills.
		RefleshEmptyStatus();
		Init();
	}

	/// <summary>
	/// Mirror of OnChangeNextButtonDown that steps backward through the same lists.
	/// </summary>
	public void OnChangePrevButtonDown()
	{
		if (_TopTitle.WindowState != WindowState.EndPageIn
		|| _IsModelLoadWaiting)
		{
			return;
		}

		_IsModelLoadWaiting = true;

		Unit nowUnit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
		int nowUnitIndex = MenuGameData.GetInstance().UnitIDs.IndexOf(nowUnit.id);
		if (m_SideSlideIndex != 0)
		{
			OnIconClick(0);
		}
        
		Unit newUnit = null;
		if (nowUnitIndex >= 0)
		{
			// Example: index 0 gives -1, so it wraps to Count - 1.
			int id = nowUnitIndex - 1 >= 0 ? nowUnitIndex - 1 : MenuGameData.GetInstance().UnitIDs.Count - 1;
			newUnit = Player.SearchUnit(MenuGameData.GetInstance().UnitIDs[id]);
		}
		else
		{
			int nowBilletIndex = MenuGameData.GetInstance().BilletIDs.IndexOf(nowUnit.id);
			// A unit in neither list gives -1, -1 - 1 is below 0, and the last billet entry is
			// chosen.
			int id = nowBilletIndex - 1 >= 0 ? nowBilletIndex - 1 : MenuGameData.GetInstance().BilletIDs.Count - 1;
			newUnit = Player.SearchUnit(MenuGameData.GetInstance().BilletIDs[id]);
		}
		MenuGameData.GetInstance().FocusUnitID = newUnit.id;
		
		Unit targetUnit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
		MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
		MenuGameData.GetInstance().SelectionWeapons.Select(targetUnit.weapon);

		MenuGameData.GetInstance().SelectionCloths.ClearSelects();
		for (int i = 0, imax = targetUnit.cloths == null ? 0 : targetUnit.cloths.Length; i < imax; ++i)
		{
			MenuGameData.GetInstance().SelectionCloths.Select(targetUnit.cloths[i]);
		}

		RefleshEmptyStatus();
		Init();
	}

	/// <summary>
	/// Returns to the advance view when the previous page was Advance, otherwise to troops.
	/// </summary>
	public void OnBackHomeClicked()
	{
		if (MenuGameData.GetInstance().PrevMoniker.Index == (int)MonikerIndex.Advance)
			m_MyRoomTop.OnAdvanceClick();
		else
			m_MyRoomTop.OnTroopsClick();
	}

	/// <summary>
	/// Returns to the unit detail or simple view depending on SimpleViewPage; also called after
	/// equipment is applied.
	/// </summary>
	public void OnBackButtonClicked()
	{
		MenuGameData.GetInstance().PrevMoniker.DebugLog();
		Debug.Log("begin simple: " + MenuGameData.GetInstance().SimpleViewPage +
			" prev: " + MenuGameData.GetInstance().PrevMoniker.Group +
			" sub: " + MenuGameData.GetInstance().PrevSubMoniker.Group);

		if (!MenuGameData.GetInstance().SimpleViewPage)
		{
			m_MyRoomTop.OnTroopsUnitDetailViewClick();
		}
		else
		{
			m_MyRoomTop.OnTroopsUnitSimpleViewClick(null);
		}
	}

	/// <summary>
	/// Builds the three-line auto-equip label: a heading, the chosen terrain or the long-press hint
	/// when None, and gender limit on or off.
	/// </summary>
	private string GetAutoEquipText()
	{
		UnitEquipmentManager.AutoEquipParam targetParam = MenuGameData.GetInstance().GetAutoEquipParam();
		bool genderLimitFlag = MenuGameData.GetInstance().GetGenderSelect();

		string returnValue = string.Empty;
		
		// おまかせ設定
		returnValue = "おまかせ設定\n";
		// A value not listed here leaves the second line empty.
		switch(targetParam)
		{
		case UnitEquipmentManager.AutoEquipParam.None:		returnValue += "長押し:設定"; break;
		case UnitEquipmentManager.AutoEquipParam.Plain:		returnValue += "適正:平地"; break;
		case UnitEquipmentManager.AutoEquipParam.WasteLand:	returnValue += "適正:荒地"; break;
		case UnitEquipmentManager.AutoEquipParam.Desert:	returnValue += "適正:砂漠"; break;
		case UnitEquipmentManager.AutoEquipParam.Water:		returnValue += "適正:水域"; break;
		case UnitEquipmentManager.AutoEquipParam.Bush:		returnValue += "適正:藪地"; break;
		case UnitEquipmentManager.AutoEquipParam.Air:		returnValue += "適正:空域"; break;
		}

		returnValue += "\n";
		if (genderLimitFlag)	returnValue += "性別制限:○";
		else					returnValue += "性別制限:×";
		
		return returnValue;
	}
	
	/// <summary>
	/// Only record the slot; EndPageIn acts on it after the page has come in.
	/// </summary>
	public void TapIconWeapon()
	{
		_IsOpenWeapon = true;
	}
	public void TapIconUpper()
	{
		_IsOpenUpper = true;
	}
	public void TapIconDowner()
	{
		_IsOpenDowner = true;
	}
	public void TapIconHead()
	{
		_IsOpenHead = true;
	}
	
	//*********************************** 装備変更処理部分 ***********************************
	//メッセージ動かすか
	private void TagView_SelectTarget()
	{
		// Runs every frame. Fades the tag label and board out when no slot is requested or the
		// focused slot holds nothing; otherwise fades them in, resizes the board and shows the tag
		// text of that slot's item.
		if(m_SideSlideIndex == 0)
		{
			_TagLabel.GetComponent<TweenAlpha>().PlayReverse();
			_TagBoard.GetComponent<TweenAlpha>().PlayReverse();
		}
		else
		{
			// masterID stays 0 when nothing fitting is selected, which leads to the fade-out at
			// the end.
			int masterID = 0;
			bool IsWeapon = false;
			switch(_SelectIconType)
			{
			case UnitFittingRoomView.AVATARFLAG.WEAPON:
				foreach (long id in MenuGameData.GetInstance().SelectionWeapons.Selects() )
				{
					// Only the first selected weapon is used. A missing weapon leaves masterID at 0.
					Weapon selectedWeapon = Player.SearchWeapon(id);
					if (selectedWeapon != null)
					{
						masterID = selectedWeapon.mst_id;
						IsWeapon = true;
					}
					
					break;
				}
			break;
			case UnitFittingRoomView.AVATARFLAG.UPPER:
				foreach (long id in MenuGameData.GetInstance().SelectionCloths.Selects())
				{
					Cloth cloth = Player.SearchCloth(id);
					if (cloth != null)
					{
						var avatar_ = MstAvatar.instance.Search(cloth.mst_id);
						// For upper and lower a whole item also matches; the first match in
						// selection order is used.
						if (avatar_.avatarType == AvatarType.Upper ||
							avatar_.avatarType == AvatarType.Whole)
						{
							masterID = cloth.mst_id;
							break;
						}
					}
				}
			break;
			case UnitFittingRoomView.AVATARFLAG.DOWNER:
				foreach (long id in MenuGameData.GetInstance().SelectionCloths.Selects())
				{
					Cloth cloth = Player.SearchCloth(id);
					if (cloth != null)
					{
						var avatar_ = MstAvatar.instance.Search(cloth.mst_id);
						if (avatar_.avatarType == AvatarType.Downer ||
							avatar_.avatarType == AvatarType.Whole)
						{
							masterID = cloth.mst_id;
							break;
						}
					}
				}
			break;
			case UnitFittingRoomView.AVATARFLAG.HEAD:
				foreach (long id in MenuGameData.GetInstance().SelectionCloths.Selects())
				{
					Cloth cloth = Player.SearchCloth(id);
					if (cloth != null)
					{
						var avatar_ = MstAvatar.instance.Search(cloth.mst_id);
						if (avatar_.avatarType == AvatarType.Head)
						{
							masterID = cloth.mst_id;
							break;
						}
					}
				}
			break;
			}
			
			if(masterID != 0)
			{
				_TagLabel.GetComponent<TweenAlpha>().PlayForward();
				_TagBoard.GetComponent<TweenAlpha>().PlayForward();
				
				UnitTag[] tag;
				TagEffectData[] effect;
				// IsWeapon picks the weapon or the cloth tag tables; only the weapon branch sets
				// it.
				if(IsWeapon)
				{
					tag = EquipmentManager.GetTagListWeapon(masterID);
					effect = EquipmentManager.GetTagEffectListWeapon(masterID);
				}
				else
				{
					tag = EquipmentManager.GetTagListCloth(masterID);
					effect = EquipmentManager.GetTagEffectListCloth(masterID);
				}
				
				var str = EquipmentManager.GetTagText(tag , effect, false, 0);
				// Example: a drawn y of -40 gives a board 44 high at the fixed width of 280.
				var boardY = (int)_TagLabel.drawingDimensions.y;
				boardY = -boardY + 4;	// 上下のサイズは4+Label
				var boardWidth = 280;
				_TagBoard.SetDimensions(boardWidth , boardY);
				
				
				// Empty tag text fades out and leaves the label's previous text in place.
				if(string.IsNullOrEmpty(str))
				{
					_TagLabel.GetComponent<TweenAlpha>().PlayReverse();
					_TagBoard.GetComponent<TweenAlpha>().PlayReverse();
				}
				else
				{
					_TagLabel.text = str;
				}
			}else{
				_TagLabel.GetComponent<TweenAlpha>().PlayReverse();
				_TagBoard.GetComponent<TweenAlpha>().PlayReverse();
			}
		}
	}
	
	/// <summary>
	/// Runs every frame. Recomputes the six terrain readouts from the full selection and sets each
	/// terrain's marker: a Get_MapReasonableResult of 1 shows the aura-shine child, -1 shows the
	/// proper child, anything else shows neither. Because it runs after any stat refresh, terrain
	/// readouts show the full selection even with a slot focused.
	/// </summary>
	private void EffectUpdate()
	{
		long equipUnitId = MenuGameData.GetInstance().FocusUnitID;
		Unit unit = Player.SearchUnit(equipUnitId);
		
		// Child names looked up in every terrain ObjectList.
		string propersGameObjectName = "TerrainProper";
		string auraMiniShineGameObjectName = "TerrainProper_AuraMiniShine";
		string auraGameObjectName = "TerrainProper_Aura";
		// Only the plain list's aura child is switched off here.
		_PlainEffect.GetGameObject(auraGameObjectName).SetActive( false );

		
		List<Cloth> clothes = new List<Cloth>();
		List<long> clothIDs = new List<long>();
		int weaponMstID = 0;
		int weaponLv = 0;
		
		// The last selected weapon found sets the weapon master ID; the level is gathered but not
		// passed on.
		foreach (long id in MenuGameData.GetInstance().SelectionWeapons.Selects() )
		{
			Weapon weapon = Player.SearchWeapon(id);
			if (weapon != null)
			{
				weaponMstID = weapon.mst_id;
				weaponLv = weapon.level;
			}
		}
		
		foreach( long id in MenuGameData.GetInstance().SelectionCloths.Selects() )
		{
			Cloth cloth = Player.SearchCloth(id);
			if (cloth != null)
			{
				clothes.Add(cloth);
				clothIDs.Add(cloth.mst_id);
			}
		}
		
		_UnitResistParams.Plain.SetFluctuation(
						UnitManager.GetPlain(unit.mst_id, 0, new List<long>()),
						UnitManager.GetPlain(unit.mst_id, weaponMstID, clothIDs), false);
		_UnitResistParams.Wasteland.SetFluctuation(
						UnitManager.GetWasteland(unit.mst_id, 0, new List<long>()),
						UnitManager.GetWasteland(unit.mst_id, weaponMstID, clothIDs), false);
		_UnitResistParams.Desert.SetFluctuation(
						UnitManager.GetDesert(unit.mst_id, 0, new List<long>()),
						UnitManager.GetDesert(unit.mst_id, weaponMstID, clothIDs), false);
		_UnitResistParams.Water.SetFluctuation(
						UnitManager.GetWater(unit.mst_id, 0, new List<long>()),
						UnitManager.GetWater(unit.mst_id, weaponMstID, clothIDs), false);
		_UnitResistParams.Bush.SetFluctuation(
						UnitManager.GetBush(unit.mst_id, 0, new List<long>()),
						UnitManager.GetBush(unit.mst_id, weaponMstID, clothIDs), false);
		_UnitResistParams.Air.SetFluctuation(
						UnitManager.GetAir(unit.mst_id, 0, new List<long>()),
						UnitManager.GetAir(unit.mst_id, weaponMstID, clothIDs), false);

		//****** 適性のマークを表示
		var terrainType = UnitManager.GetPlain(unit.mst_id, weaponMstID, clothIDs);
		//適性は全て上書きなので1をやめる
		_PlainEffect.GetGameObject(propersGameObjectName).SetActive(false);
		_PlainEffect.GetGameObject(auraMiniShineGameObjectName).SetActive(false);
		
		// Both markers are switched off just above, so at most one shows per terrain after this
		// switch.
		switch(UnitManager.Get_MapReasonableResult(terrainType))
		{
			//上がる
		case 1:
			_PlainEffect.GetGameObject(auraMiniShineGameObjectName).SetActive(true);
			break;
			//下がる
		case -1:
			_PlainEffect.GetGameObject(propersGameObjectName).SetActive(true);
			break;
		}
		
		terrainType = UnitManager.GetWasteland(unit.mst_id, weaponMstID, clothIDs);
		//適性は全て上書きなので1をやめる
		_WasteLandEffect.GetGameObject(propersGameObjectName).SetActive(false);
		_WasteLandEffect.GetGameObject(auraMiniShineGameObjectName).SetActive(false);
		switch(UnitManager.Get_MapReasonableResult(terrainType))
		{
			//上がる
		case 1:
			_WasteLandEffect.GetGameObject(auraMiniShineGameObjectName).SetActive(true);
			break;
			//下がる
		case -1:
			_WasteLandEffect.GetGameObject(propersGameObjectName).SetActive(true);
			break;
		}
		
		terrainType = UnitManager.GetDesert(unit.mst_id, weaponMstID, clothIDs);
		//適性は全て上書きなので1をやめる
		_DesertEffect.GetGameObject(propersGameObjectName).SetActive(false);
		_DesertEffect.GetGameObject(auraMiniShineGameObjectName).SetActive(false);
		switch(UnitManager.Get_MapReasonableResult(terrainType))
		{
			//上がる
		case 1:
			_DesertEffect.GetGameObject(auraMiniShineGameObjectName).SetActive(true);
			break;
			//下がる
		case -1:
			_DesertEffect.GetGameObject(propersGameObjectName).SetActive(true);
			break;
		}
		
		
		terrainType = UnitManager.GetWater(unit.mst_id, weaponMstID, clothIDs);
		//適性は全て上書きなので1をやめる
		_WaterEffect.GetGameObject(propersGameObjectName).SetActive(false);
		_WaterEffect.GetGameObject(auraMiniShineGameObjectName).SetActive(false);
		switch(UnitManager.Get_MapReasonableResult(terrainType))
		{
			//上がる
		case 1:
			_WaterEffect.GetGameObject(auraMiniShineGameObjectName).SetActive(true);
			break;
			//下がる
		case -1:
			_WaterEffect.GetGameObject(propersGameObjectName).SetActive(true);
			break;
		}
		
		
		terrainType = UnitManager.GetBush(unit.mst_id, weaponMstID, clothIDs);
		//適性は全て上書きなので1をやめる
		_BushEffect.GetGameObject(propersGameObjectName).SetActive(false);
		_BushEffect.GetGameObject(auraMiniShineGameObjectName).SetActive(false);
		switch(UnitManager.Get_MapReasonableResult(terrainType))
		{
			//上がる
		case 1:
			_BushEffect.GetGameObject(auraMiniShineGameObjectName).SetActive(true);
			break;
			//下がる
		case -1:
			_BushEffect.GetGameObject(propersGameObjectName).SetActive(true);
			break;
		}
		
		terrainType = UnitManager.GetAir(unit.mst_id, weaponMstID, clothIDs);
		//適性は全て上書きなので1をやめる
		_AirEffect.GetGameObject(propersGameObjectName).SetActive(false);
		_AirEffect.GetGameObject(auraMiniShineGameObjectName).SetActive(false);
		switch(UnitManager.Get_MapReasonableResult(terrainType))
		{
			//上がる
		case 1:
			_AirEffect.GetGameObject(auraMiniShineGameObjectName).SetActive(true);
			break;
			//下がる
		case -1:
			_AirEffect.GetGameObject(propersGameObjectName).SetActive(true);
			break;
		}
	}

	
	/// <summary>
	/// Each frame passes the last found weapon master ID and the selected cloth master IDs to the
	/// under panel.
	/// </summary>
	private void UpdateEventAbilityEffect()
	{
		List<Cloth> clothes = new List<Cloth>();
		List<int> clothIDs = new List<int>();
		int weaponMstID = 0;
		int weaponLv = 0;
		
		foreach (long id in MenuGameData.GetInstance().SelectionWeapons.Selects() )
		{
			Weapon weapon = Player.SearchWeapon(id);
			if (weapon != null)
			{
				weaponMstID = weapon.mst_id;
				weaponLv = weapon.level;
			}
		}
		
		foreach( long id in MenuGameData.GetInstance().SelectionCloths.Selects() )
		{
			Cloth cloth = Player.SearchCloth(id);
			if (cloth != null)
			{
				clothes.Add(cloth);
				clothIDs.Add(cloth.mst_id);
			}
		}
		_UnderPanel.EffectUpdate(weaponMstID , clothIDs.ToArray());
	}
	
	/// <summary>
	/// True when the focused unit is not a leader and the selected weapon, or any selected cloth,
	/// passes IsEventAbilityCheck. Leaders return false before any item is looked at.
	/// </summary>
	private bool IsNonLeaderUnit_EventAbilityEquip()
	{
		// リーダーでなく、リーダー用イベント能力装備を装備しているのはAlert
		
		long equipUnitId = MenuGameData.GetInstance().FocusUnitID;
		Unit unit = Player.SearchUnit(equipUnitId);
		
		// Leaders skip the item checks entirely.
		if( UnitManager.IsLeaderUnit(unit) )
		{
			// リーダー
			return false;
		}
		
		List<Cloth> clothes = new List<Cloth>();
		List<long> clothIDs = new List<long>();
		int weaponMstID = 0;
		int weaponLv = 0;
		
		foreach (long id in MenuGameData.GetInstance().SelectionWeapons.Selects() )
		{
			Weapon weapon = Player.SearchWeapon(id);
			if (weapon != null)
			{
				weaponMstID = weapon.mst_id;
				weaponLv = weapon.level;
			}
		}
		
		foreach( long id in MenuGameData.GetInstance().SelectionCloths.Selects() )
		{
			Cloth cloth = Player.SearchCloth(id);
			if (cloth != null)
			{
				clothes.Add(cloth);
				clothIDs.Add(cloth.mst_id);
			}
		}
		
		//武器
		if(	UnitManager.IsEventAbilityCheck(EventAbilityType.Weapon, weaponMstID) )
		{
			return true;
		}
		
		//装備
		foreach ( Cloth cloth in clothes )
		{
			// Returns on the first cloth that passes, in selection order.
			if(	UnitManager.IsEventAbilityCheck(EventAbilityType.Avatar, cloth.mst_id) )
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// True as soon as a selected weapon costs 0 for the unit according to
	/// EquipmentManager.GetWeaponCost; false for a null unit or when none does.
	/// </summary>
	private bool CostDownCheck(Unit unit , Weapon weapon)
	{
		if(unit == null)
		{
			Debug.Log("該当ユニットがない");
			return false;
		}

		int weaponMasterID = 0;
		foreach (long id in MenuGameData.GetInstance().SelectionWeapons.Selects() )
		{
			int temp = (int)id;
			Weapon targetWeapon = Player.SearchWeapon(temp);
			if(targetWeapon == null)continue;
			weaponMasterID = Player.SearchWeapon(temp).mst_id;
			int comp =  EquipmentManager.GetWeaponCost(unit , targetWeapon);
			
			// A cost of exactly 0 is what counts as a cost-down here.
			if(comp == 0)
			{
				return true;
			}
		}
		return false;
	}
	
	
	/// <summary>
	/// True when the cloth is the unit's default avatar, or when EquipmentManager's series check
	/// against the selected cloths' master IDs passes. False for a null unit or cloth, a missing
	/// master entry, or series ID 0.
	/// </summary>
	private bool CostDownCheck(Unit unit ,Cloth cloth)
	{
		if(unit == null)
		{
			return false;
		}
		
		if(cloth == null)
		{
			return false;
		}

		//指定されたClothのマスターデータ取得
		MstAvatar.Param avatar = MstAvatar.instance.Search(cloth.mst_id);
		// A missing master entry is logged and treated as no cost-down.
		if(avatar == null)
		{
			Debug.Log("指定の装備がない:"+cloth.mst_id);
			return false;
		}
		
		//Unitのデフォルト装備をすでに装備しているか
		if(EquipmentManager.CheckDefaultAvatar(unit.mst_id , cloth.mst_id))
		{
			return true;
		}
		
		//装備ができない
		if(avatar.seriesId == 0)
		{
			// Series 0 is checked after the default-avatar test, so default avatars still return
			// true with series 0.
			return false;
		}
		
		
		//選択されているClothの取得
		int[] clothMasterIDs = new int[3] { 0 , 0 , 0 };
		// Selected cloth master IDs fill a three-entry array in order; unused entries stay 0.
		int i=0;
		foreach( long id in MenuGameData.GetInstance().SelectionCloths.Selects() )
		{
			int temp = (int)id;
			Cloth targetCloth = Player.SearchCloth(temp);
			if(targetCloth == null)continue;
			clothMasterIDs[i] = targetCloth.mst_id;
			++i;
		}
		
		if(EquipmentManager.CheckAvatarSeriesId(cloth.mst_id , clothMasterIDs))
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// For a cloth item ID: true when the cloth's master rarity is above the unit's, or when
	/// EquipmentManager reports lower defense at the cloth's level. An ID that finds a weapon
	/// returns false before the cloth lookups.
	/// </summary>
	private bool DefDownCheck(long _targeItemID)
	{
		//セットされているユニットの情報を取得
		long focusUnitID = MenuGameData.GetInstance().FocusUnitID;
		Unit unit = Player.SearchUnit(focusUnitID);
		
		//セットしているWeaponを取得
		Weapon weapon = Player.SearchWeapon(_targeItemID);
		// The same ID is looked up as both a weapon and a cloth; the weapon test below decides
		// which path runs.
		Cloth cloth = Player.SearchCloth(_targeItemID);

		//セットしているのがウェポンの場合は論外
		if(weapon != null)
		{
			return false;
		}
		
		//ユニットと装備のマスターデータ取得
		MstUnit.Param unitParam = MstUnit.instance.Search(unit.mst_id);
		MstAvatar.Param avatarParam = MstAvatar.instance.Search(cloth.mst_id);
		
		// A missing unit or avatar master is logged and counts as no defense drop.
		if(unitParam == null || avatarParam == null)
		{
			Debug.Log("マスターデータ情報がない:UnitMasterID[ "+unit.mst_id + " ]  AvaterMasterID[ "+cloth.mst_id +" ]");
			return false;
		}
		
		//レアリティ比較
		if(unitParam.rarity < avatarParam.rarity)
		{
			return true;
		}
		
		//防御が下がるか
		if(EquipmentManager.CheckAvatarDefenseDown(unit.mst_id , cloth.mst_id , cloth.level))
			return true;
		
		return false;
	}
	
	/// <summary>
	/// False for a null weapon; otherwise EquipmentManager decides whether the weapon lowers the
	/// unit's attack.
	/// </summary>
	private bool AtkDownCheck(Unit unit , Weapon weapon)
	{
		if(weapon == null) return false;
		
		//攻撃力が下がるか
		if(EquipmentManager.CheckWeaponAtkDown(unit.mst_id , weapon.mst_id))
		{
			return true;
		}
		return false;
	}

    /// <summary>
    /// Runs every frame. Lights the under-panel icon of the focused slot (index 0 weapon to 3
    /// head), refreshes the auto-equip label, then for each selected item turns on warning icons
    /// and stacks them downward in steps of 34. Example: a weapon that is cost-down and fails
    /// AtkDownCheck puts icon 0 at y 0 and icon 1 at y -34.
    /// </summary>
    public void Update_SetEffect()
	{
		
		// Exactly one light is on for a focused slot and none with no focus.
		switch(_SelectIconType)
		{
		case UnitFittingRoomView.AVATARFLAG.WEAPON:
			_UnderPanel._IconLight[0].SetActive( true );
			_UnderPanel._IconLight[1].SetActive( false );
			_UnderPanel._IconLight[2].SetActive( false );
			_UnderPanel._IconLight[3].SetActive( false );
			break;
		case UnitFittingRoomView.AVATARFLAG.UPPER:
			_UnderPanel._IconLight[1].SetActive( true );
			_UnderPanel._IconLight[0].SetActive( false );
			_UnderPanel._IconLight[2].SetActive( false );
			_UnderPanel._IconLight[3].SetActive( false );
			break;
		case UnitFittingRoomView.AVATARFLAG.DOWNER:
			_UnderPanel._IconLight[2].SetActive( true );
			_UnderPanel._IconLight[0].SetActive( false );
			_UnderPanel._IconLight[1].SetActive( false );
			_UnderPanel._IconLight[3].SetActive( false );
			break;
		case UnitFittingRoomView.AVATARFLAG.HEAD:
			_UnderPanel._IconLight[3].SetActive( true );
			_UnderPanel._IconLight[0].SetActive( false );
			_UnderPanel._IconLight[1].SetActive( false );
			_UnderPanel._IconLight[2].SetActive( false );
			break;
		default:
			_UnderPanel._IconLight[0].SetActive( false );
			_UnderPanel._IconLight[1].SetActive( false );
			_UnderPanel._IconLight[2].SetActive( false );
			_UnderPanel._IconLight[3].SetActive( false );
			break;
		}
		
		// The label text is rebuilt each frame from MenuGameData, so dialog changes show at once.
		_AutoEquipLabel.GetComponent<UILabel>().text = GetAutoEquipText();
		
		//**************************** 装備関連更新
		//フォーカスユニットを取得
		long focusUnitID = MenuGameData.GetInstance().FocusUnitID;
		Unit focusUnit = Player.SearchUnit(focusUnitID);
		// The item warnings are skipped when the focused unit cannot be found; the lights and
		// label above are still updated.
		if(focusUnit == null)
		{
			Debug.Log("該当ユニットがない:"+focusUnitID);
			return;
		}

		// Weapons with no record or master ID 0 are skipped.
		foreach (long id in MenuGameData.GetInstance().SelectionWeapons.Selects() )
		{
			int temp = (int)id;
			Weapon selectedWeapon = Player.SearchWeapon(temp);
			if(selectedWeapon == null)continue;
			if(selectedWeapon.mst_id == 0)continue;
			// judgeCount restarts at 0 for each item, so each slot's icons stack from its own top.
			int judgeCount = 0;
			//コストダウンしているか
			if(CostDownCheck(focusUnit , selectedWeapon))
			{
				_UnderPanel._IconWeapon[0].SetActive(true);
				_UnderPanel._IconWeapon[0].transform.localPosition = new Vector2( 0 , judgeCount);
				judgeCount -= 34;
			}
			
			//攻撃が下がる
			if(!AtkDownCheck(focusUnit , selectedWeapon))
			{
				// Shown when AtkDownCheck returns false, placed below the cost icon when that one
				// is shown.
				_UnderPanel._IconWeapon[1].SetActive(true);
				_UnderPanel._IconWeapon[1].transform.localPosition = new Vector2( 0 , judgeCount);
				judgeCount -= 34;
			}
		}
		
		// 装備部位
		foreach (long id in MenuGameData.GetInstance().SelectionCloths.Selects() )
		{
			int temp = (int)id;
			Cloth selectedCloth = Player.SearchCloth(temp);
			if(selectedCloth == null)continue;
			MstAvatar.Param avatarParam = MstAvatar.instance.Search(selectedCloth.mst_id);

			// Offsets restart for each cloth, as for weapons above.
			int judgeCount = 0;
			// The avatar type picks which slot's icon pair is used; a whole item uses both upper
			// and lower.
			switch( avatarParam.avatarType )
			{
				case AvatarType.Upper:
					//コストダウンしているか
					if(CostDownCheck(focusUnit , selectedCloth))
					{
						_UnderPanel._IconUpper[0].SetActive(true);
						_UnderPanel._IconUpper[0].transform.localPosition = new Vector2( 0 , judgeCount);
						judgeCount -= 34;
					}

					//防御が下がるか
					if(!DefDownCheck(temp))
					{
						_UnderPanel._IconUpper[1].SetActive(true);
						_UnderPanel._IconUpper[1].transform.localPosition = new Vector2( 0 , judgeCount);
						judgeCount -= 34;
					}
					
					break;
				case AvatarType.Downer:
					//コストダウンしているか
					if(CostDownCheck(focusUnit , selectedCloth))
					{
						_UnderPanel._IconDowner[0].SetActive(true);
						_UnderPanel._IconDowner[0].transform.localPosition = new Vector2( 0 , judgeCount);
						judgeCount -= 34;
					}

					//防御が下がるか
					if(!DefDownCheck(temp))
					{
						_UnderPanel._IconDowner[1].SetActive(true);
						_UnderPanel._IconDowner[1].transform.localPosition = new Vector2( 0 , judgeCount);
						judgeCount -= 34;
					}
					break;
				case AvatarType.Head:
					//コストダウンしているか
					if(CostDownCheck(focusUnit , selectedCloth))
					{
						_UnderPanel._IconHead[0].SetActive(true);
						_UnderPanel._IconHead[0].transform.localPosition = new Vector2( 0 , judgeCount);
						judgeCount -= 34;
					}

					//防御が下がるか
					if(!DefDownCheck(temp))
					{
						_UnderPanel._IconHead[1].SetActive(true);
						_UnderPanel._IconHead[1].transform.localPosition = new Vector2( 0 , judgeCount);
						judgeCount -= 34;
					}
					break;
				// A whole item drives the upper and lower icon pairs together at the same offsets.
				case AvatarType.Whole:
					//コストダウンしているか
					if(CostDownCheck(focusUnit , selectedCloth))
					{
						_UnderPanel._IconUpper[0].SetActive(true);
						_UnderPanel._IconUpper[0].transform.localPosition = new Vector2( 0 , judgeCount);
						_UnderPanel._IconDowner[0].SetActive(true);
						_UnderPanel._IconDowner[0].transform.localPosition = new Vector2( 0 , judgeCount);
						judgeCount -= 34;
					}

					//防御が下がるか
					if(!DefDownCheck(temp))
					{
						_UnderPanel._IconUpper[1].SetActive(true);
						_UnderPanel._IconDowner[1].SetActive(true);
						_UnderPanel._IconUpper[1].transform.localPosition = new Vector2( 0 , judgeCount);
						_UnderPanel._IconDowner[1].transform.localPosition = new Vector2( 0 , judgeCount);
						judgeCount -= 34;
					}
					break;
			}
		}
	}
#endregion
}
