/*
 * Runs the party-building page shown before an advance stage. It lists the player's units and the
 * fetched friends in two scroll lists that slide past each other, and lets the player fill a
 * stage-sized set of unit slots and friend slots for each party. Slot contents live in m_UnitIDs
 * and m_FriendlyForceIDs, where 0 marks an empty slot, and are mirrored into the MenuGameData
 * selection sets that the list views read for their check boxes. BeginPageIn builds the sorted
 * lists first, then Init restores the last saved team for this slot layout. List taps, icon taps
 * and party scroll changes edit the slots and recompute the cost label, and OnPartyDecide checks
 * stage rules, saves the team and its friend picks, and moves on to map selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdvancePartySelectView : SubPageContent
{
	[SerializeField]
	MyRoomTop					m_MyRoomTop ;				// MyRoomPageCntのpublicにできないから。
	[SerializeField]
	MenuBackgroundController	m_Background ;
	[SerializeField]
	PartySelectScrollPanel _PartyScrollPanel;
	[SerializeField]
	GameObject					m_UnitsUIRoot ;
	[SerializeField]
	CameraListView				m_UnitsCameraListView ;		// ユニットの一覧
	[SerializeField]
	GameObject					m_FriendsUIRoot ;
	[SerializeField]
	CameraListView				m_FriendsCameraListView;	// フレンドのリスト
	[SerializeField]
	GameObject					m_UnitSelectBtn ;			// ユニットボタン
	[SerializeField]
	GameObject					m_FriendSelectBtn;			// フレンドボタン
	[SerializeField]
	UIIconData					m_EmptyOwnIcon ;			// 未所有アイコン
	[SerializeField]
	UIIconData					m_EmptyFriendIcon;			// フレンド未所有アイコン
	[SerializeField]
	UILabel						_PartyCostNum;              //パーティコストの数字
	[SerializeField]
	UILabel						_MaxPartyCost;              //パーティコストの最大値
	[SerializeField]
	GameObject					_SortButtonCover;			// ソートボタン用のカバー
	[SerializeField]
	SEAudioClip				    _Exchange;		            //　交換SE
	[SerializeField]
	UILabel						_PartyNumber;				// パーティ番号
	[SerializeField]
	GameObject					_Button_DisplaySwitch = null;
	[SerializeField]
	int							_TouchIconIndex = 0;
	/// <summary>
	/// Panel passed to the last OnEnterOrderPanel call, kept so OnEnterOrderPanel_CallBack can read
	/// it again after the empty-result dialog closes.
	/// </summary>
	private UnitListOrderPanel		_UnitListOrderPanel = null;
	/// <summary>
	/// Unit slots of the shown party, sized to the stage's player unit count; 0 means an empty
	/// slot. Panel icon i for i below this length is unit slot i.
	/// </summary>
	private long[]  				m_UnitIDs = null;			// ユニットのID
	/// <summary>
	/// Friend slots of the shown party, sized to the stage's friend count; 0 means empty. Panel
	/// icon index m_UnitIDs.Length + i is friend slot i.
	/// </summary>
	private long[]					m_FriendlyForceIDs = null;	// フレンドのID

	/// <summary>ソートリストのマスク</summary>
	private SortMaskUnit			_SortMaskUnit = SortMaskUnit.DefaultALL;
	/// <summary>ソート順</summary>
	private SortOrder				_SortOrder = SortOrder.Desc;
	/// <summary>ソートの種類</summary>
	private SortType				_SortType = SortType.Rarity;

	/// <summary>
	/// 画面遷移用の位置指定スプリング
	/// </summary>
	PositionSpring					m_PageSpring = new PositionSpring();

	/// <summary>
	/// Moniker of this page from BeginPageIn, handed to MyRoomTop when jumping to the unit simple
	/// view.
	/// </summary>
	WinMoniker						_ThisMoniker = null ;

	/// <summary>
	/// Working copy of the friend picks, edited while on this page and copied back to
	/// MenuGameData._NowSelectFriendQuest only in OnPartyDecide. IconIndex here is the friend-slot
	/// index counted from 0, not the panel icon index.
	/// </summary>
	[SerializeField] private List<MenuGameData.QuestFriendSelect> _WorkFriendSelectData = new List<MenuGameData.QuestFriendSelect>();
	/// <summary>
	/// Snapshot of m_UnitIDs taken before leaving for the unit simple view, so
	/// CreateListToTeamHistoris can put the same party back on return; it is cleared after use.
	/// </summary>
	List<long>  m_Partytmp = new List<long>();			// ユニットのID

	/// <summary>
	/// Prepares the page each time it opens, in this order: list options and empty selection sets,
	/// list positions for the current mode, sort settings, the unit and friend lists, mode buttons,
	/// the party scroll panel, then Init. The lists must exist before Init, because the saved-team
	/// restore checks units against PickupUnitIDs.
	/// </summary>
	public override void BeginPageIn(WinMoniker thisMoniker) {
		_ThisMoniker = thisMoniker;

		
		MenuGameData.GetInstance().ListOptionEnable(MenuGameData.LISTOPTION.SELECT_UNIT_ALL);		
		MenuGameData.GetInstance().ListOptionDisable(MenuGameData.LISTOPTION.SELECT_SUMMON);	// IDのみ
		MenuGameData.GetInstance().ListOptionDisable(MenuGameData.LISTOPTION.SELECT_MATERIAL);	// IDのみ

		// Selections are cleared so that check boxes only reflect the slots restored later by
		// Init.
		MenuGameData.GetInstance().SelectionUnits.ClearSelects();
		MenuGameData.GetInstance().SelectionBillets.ClearSelects();
		MenuGameData.GetInstance().SelectionFriendlyForces.ClearSelects();

		// ユニットとフレンドどちらを見せているか TroopsUnitSelect
		if( MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units ) {
			m_UnitsCameraListView.transform.localPosition	= new Vector3( 0.0f, 0.0f, 0.0f ) ;
			m_FriendsCameraListView.transform.localPosition	= new Vector3( 640.0f, 0.0f, 0.0f ) ;
			m_UnitsUIRoot.SetActive( true ) ;
			m_UnitsCameraListView.gameObject.SetActive( true ) ;
			m_FriendsUIRoot.SetActive( false ) ;
			m_FriendsCameraListView.gameObject.SetActive( false ) ;
			m_Background.NextNormalType() ;
		}
		else {
			m_UnitsCameraListView.transform.localPosition	= new Vector3( -640.0f, 0.0f, 0.0f ) ;
			m_FriendsCameraListView.transform.localPosition	= new Vector3( 0.0f, 0.0f, 0.0f ) ;
			m_UnitsUIRoot.SetActive( false ) ;
			m_UnitsCameraListView.gameObject.SetActive( false ) ;
			m_FriendsUIRoot.SetActive( true ) ;
			m_FriendsCameraListView.gameObject.SetActive( true ) ;
			m_Background.NextBarrackType(0) ;
		}

		// Defaults used when no game option exists; otherwise the saved PartySelect sort settings
		// replace them.
		_SortMaskUnit			= SortMaskUnit.DefaultALL;
		_SortOrder		= SortOrder.Desc;
		_SortType		= SortType.Rarity;
		_SortButtonCover.SetActive(false);

		if(GameOptionManager.GetGameOption() != null)
		{
			_SortMaskUnit		= (SortMaskUnit)GameOptionManager.GetGameOption().GetSortMask(GameOption.SortMenuType.PartySelect);
			_SortOrder			= (SortOrder)GameOptionManager.GetGameOption().GetSortOrder(GameOption.SortMenuType.PartySelect);
			_SortType			= (SortType)GameOptionManager.GetGameOption().GetSortType(GameOption.SortMenuType.PartySelect);

			GameOption gameOption = GameOptionManager.GetGameOption();
			// The sort button cover is shown whenever the game option reports the current mask
			// through CheckSortMask, and hidden otherwise.
			if( gameOption.CheckSortMask(_SortMaskUnit) == true )
			{
				_SortButtonCover.SetActive(true);
			}
			else
			{
				_SortButtonCover.SetActive(false);
			}
		}

		UpdatePartyPickupList(null);
		UpdateFriendList();
		// The friend list is sized from whatever PickupFriendlyForces already holds;
		// UpdateFriendList only resizes it when that list is non-empty.
		m_FriendsCameraListView.ResetScrollArea( MenuGameData.GetInstance().PickupFriendlyForces.Count ) ;

		// ユニットとフレンドどちらを見せているか TroopsUnitSelect

		// ユニットボタン制御
		if( MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units ) {
			m_UnitSelectBtn.SetActive( false ) ;
			m_FriendSelectBtn.SetActive( true ) ;
		}
		else{
			m_UnitSelectBtn.SetActive( true ) ;
			m_FriendSelectBtn.SetActive( false ) ;
		}

		if (_PartyNumber != null) {
			// SelectParty is 1-based, so adding 1 here shows one more than it, for example
			// SelectParty 2 displays 3.
			_PartyNumber.text = "パーティ" + (MenuGameData.GetInstance().SelectParty+1);
		}

		_WorkFriendSelectData.Clear();

		// A new list is built from the saved picks, so edits on this page do not touch
		// MenuGameData until OnPartyDecide.
		_WorkFriendSelectData = new List<MenuGameData.QuestFriendSelect>(MenuGameData.GetInstance()._NowSelectFriendQuest);

		print("MenuGameData.GetInstance().SelectParty : " + MenuGameData.GetInstance().SelectParty);

		// The panel receives SelectParty - 1 as its starting element, and OnChangeCurrent is
		// hooked so scrolling to another party reloads the slots.
		_PartyScrollPanel.CreateElements(this.gameObject, MenuGameData.GetInstance().SelectParty-1, true);
		_PartyScrollPanel.ScrollList.SetDelegateChangeCurrentElement(OnChangeCurrent);	// スクロールPUSH用のデリゲート登録

		Init();

	}

	public override void EndPageIn(WinMoniker thisMoniker) {

	}

	/// <summary>
	/// Records this page as the previous one, restores the normal background and view mode 0, and
	/// frees the party panel elements built in BeginPageIn.
	/// </summary>
	public override void BeginPageOut(WinMoniker thisMoniker) {
		MenuGameData.GetInstance().PrevMoniker				= thisMoniker ;
		thisMoniker.DebugLog() ;
		m_Background.NextNormalType() ;
		MenuGameData.GetInstance().ContentViewMode			= 0 ;

		_PartyScrollPanel.ReleaseElements();

	}

	/// <summary>
	/// Tears down both scroll lists and hides them once the page has left, so the next BeginPageIn
	/// starts from fresh lists.
	/// </summary>
	public override void EndPageOut(WinMoniker thisMoniker) {
		// リストを削除
		m_UnitsCameraListView.DeleteScrollArea() ;
		m_UnitsCameraListView.DeleteStock() ;
		m_UnitsUIRoot.SetActive( false ) ;
		m_UnitsCameraListView.gameObject.SetActive( false ) ;

		m_FriendsCameraListView.DeleteScrollArea();
		m_FriendsCameraListView.DeleteStock();
		m_FriendsUIRoot.SetActive(false);
		m_FriendsCameraListView.gameObject.SetActive(false);
	}

	void Start() {
		// Places the page at x 1280 at start and sets the spring constants used for the list
		// slide.
		gameObject.transform.localPosition	= new Vector3( 1280.0f, 0.0f, 0.0f ) ;
		m_PageSpring.SetKV(32.0f, 16.0f, 0.0f, 5.0f) ;
	}

	/// <summary>
	/// Each frame, slides the two lists toward the position for the current mode. The friend list
	/// always sits 640 to the right of the unit list. In unit mode the unit list springs to x 0; in
	/// friend mode it springs to x -640, which puts the friend list at 0. While moving, both lists
	/// are active; once the target is reached, the list that went off screen is deactivated.
	/// </summary>
	void Update() {
		Vector3 localPosition = m_UnitsCameraListView.transform.localPosition;
		if (MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units) {
			if (localPosition.x != 0.0f) {
				m_UnitsUIRoot.SetActive (true);
				m_UnitsCameraListView.gameObject.SetActive (true);
				// A snapped spring is reset before reuse, so a mode change after a finished slide
				// starts a new motion instead of staying at the old end point.
				if (m_PageSpring.Snapped)
					m_PageSpring.Reset ();
				localPosition.x = m_PageSpring.Update (0.0f, localPosition.x, Time.deltaTime);
				m_UnitsCameraListView.transform.localPosition = localPosition;
				localPosition.x += 640.0f;
				m_FriendsCameraListView.transform.localPosition = localPosition;
			} else {
				m_FriendsUIRoot.SetActive (false);
				m_FriendsCameraListView.gameObject.SetActive (false);
			}
		} else {
			if (localPosition.x != -640.0f) {
				m_FriendsUIRoot.SetActive (true);
				m_FriendsCameraListView.gameObject.SetActive (true);
				if (m_PageSpring.Snapped)
					m_PageSpring.Reset ();
				localPosition.x = m_PageSpring.Update (-640.0f, localPosition.x, Time.deltaTime);
				m_UnitsCameraListView.transform.localPosition = localPosition;
				localPosition.x += 640.0f;
				m_FriendsCameraListView.transform.localPosition = localPosition;
			} else {
				m_UnitsUIRoot.SetActive (false);
				m_UnitsCameraListView.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// スクロールリスト 変更時
	/// </summary>
	private void OnChangeCurrent(GameObject obj)
	{
		int currentIndex = _PartyScrollPanel.ScrollList.GetCurrentIndex();

		print("OnChangeCurrent / currentIndex : " + currentIndex);
		MenuGameData.GetInstance().SelectParty = currentIndex + 1;
		InitListToPartyFolder();
		// Working friend picks follow the newly shown party's friend slots.
		_WorkFriendSelectData.Clear();
		// Only slots whose friend id is non-zero and still present in PickupFriendlyForces get a
		// pick, and the first matching friend wins for each slot.
		for(int i = 0; i < m_FriendlyForceIDs.Length; ++i)
		{
			foreach(FriendQuest friend in MenuGameData.GetInstance().PickupFriendlyForces)
			{
				if(m_FriendlyForceIDs[i] != 0 && friend.id == m_FriendlyForceIDs[i])
				{
					MenuGameData.QuestFriendSelect newData = new MenuGameData.QuestFriendSelect();
					newData.FriendQuestData = friend;
					newData.IconIndex = i;
					_WorkFriendSelectData.Add(newData);
					break;
				}
			}
		}
		UpdatePartyFolderParameter();

		// Unlike BeginPageIn, this label shows only the number, for example index 2 shows 3.
		_PartyNumber.text = "" + (currentIndex + 1);

		_PartyScrollPanel.OnChangeCurrent(obj);
	}

	/// <summary>
	/// ユニット・花ぞの の一覧を更新する.
	/// </summary>
	private void UpdatePartyPickupList( UnitListOrderPanel order )
	{
		// ソートリストを生成
		List<Unit>	sortedUnits = UnitListOrderManager.CreateUnits(_SortMaskUnit, _SortOrder, _SortType);

		// Sort order is set on MenuGameData first; the loop below then walks MenuGameData.UnitIDs
		// to group the units.
		MenuGameData.GetInstance().InitUnitSortList(sortedUnits.ToArray(), null);

		// 選択可能ユニット
		List<long> pickupUnitIds = new List<long>();
		List<long> summonUnitIds = new List<long>();
		List<long> materialUnitIds = new List<long>();
		List<long> entryUnitIds = new List<long>();					// ユニットエントリー済み
		List<long> disableUnitIds = new List<long>();


		// Units are sorted into groups by master type: fairies are left out entirely, summons and
		// materials get their own groups, and every other unit is checked against the selected
		// stage's entry rule.
		foreach(long id in MenuGameData.GetInstance().UnitIDs) {
			Unit unitData = Player.SearchUnit(id);
			MstUnit.Param unitMaster = MstUnit.instance.Search(unitData.mst_id);
			// 妖精
			if (unitMaster.type == UnitType.Fairy)
			{
			}	// 召喚
			else if( unitMaster.type == UnitType.Summon ) {
				summonUnitIds.Add( unitData.id ) ;
			}	// 素材
			else if( unitMaster.type == UnitType.Material ) {
				materialUnitIds.Add( unitData.id ) ;
			}
			// ユニット
			else {
				// ステージ編成制限
				int selectStageId  = MenuGameData.GetInstance().SelectStage;
				int entryType = UnitManager.IsStageEntryCheck(selectStageId,unitData.mst_id);

				// An entry check result of 0 puts the unit in the disabled group, which the list
				// shows greyed out; any other result counts as allowed.
				if(entryType == 0)
				{
					disableUnitIds.Add(unitData.id);		// グレーアウトユニット
				}
				else
				{
					entryUnitIds.Add(unitData.id);
				}
			}
		}

		// The final list order is disabled units, allowed units, summons, then materials, each
		// group keeping the sort order within it.
		pickupUnitIds.AddRange(disableUnitIds);
		pickupUnitIds.AddRange(entryUnitIds);		// ステージエントリー済み
		pickupUnitIds.AddRange(summonUnitIds);
		pickupUnitIds.AddRange(materialUnitIds);

		MenuGameData.GetInstance().InitPickupUnitList( pickupUnitIds ) ;

		// CameraListView ( UI ) 更新
		m_UnitsCameraListView.ResetScrollArea( MenuGameData.GetInstance().PickupUnitIDs.Count ) ;
		m_UnitsCameraListView.ContentUpdate();
	}

	/// <summary>
	/// パーティフォルダを更新する.
	/// </summary>
	private void UpdatePartyFolderParameter()
	{
		int selectStageId  = MenuGameData.GetInstance().SelectStage;

		MstStage.Param currentStageParam = MstStage.instance.Search(selectStageId);
		int friendMaxCount = MstStageManager.GetMaxFriendUnit(currentStageParam);
		int unitMaxCount = MstStageManager.GetMaxPlayerUnit(currentStageParam);

		int playerPartyCost = 0;
		int friendlyPartyCost = 0;
		{
			int totalPartyCost = 0;

			// Ids for which Player.SearchUnit returns null, such as empty slots, add nothing to
			// the total.
			foreach(long unitId in m_UnitIDs)
			{
				// コスト計算
				Unit targetUnit = Player.SearchUnit(unitId);
				if(targetUnit != null)
				{
					playerPartyCost = UnitManager.GetCost(targetUnit);		// ユニットの数だけ計算
					totalPartyCost += playerPartyCost;
				}
			}
			foreach(long friendUnitID in m_FriendlyForceIDs)
			{
				// The friend id is narrowed to int before the comparison with friend.id below.
				int fId = (int)friendUnitID;

				// コスト計算
				if(MenuGameData.GetInstance().PickupFriendlyForces.Count > 0)
				{
					FriendQuest targetFriend = null;
					// A friend slot only counts if its id is found in PickupFriendlyForces;
					// friends not in that list add nothing.
					foreach(FriendQuest friend in MenuGameData.GetInstance().PickupFriendlyForces)
					{
						if(friend.id == fId)
						{
							targetFriend = friend;
							break;
						}
					}
					if(targetFriend != null)
					{
						FriendUnit friendUnit = targetFriend.leader_unit;

						//　コストに着せ替えの数値を増やす
						List<int> friendAvatarId = new List<int>();
						List<int> friendAvatarLv = new List<int>();
						if(friendUnit.cloths != null)
						{
							foreach(FriendCloth cloth in friendUnit.cloths)
							{
								friendAvatarId.Add(cloth.mst_id);		
								friendAvatarLv.Add(cloth.level);
							}
						}

						//　コストに武器の数値を増やす
						int weaponId = (friendUnit.weapon == null)? 0: friendUnit.weapon.mst_id;
						int weaponLv = (friendUnit.weapon == null)? 0: friendUnit.weapon.level;

						// Friends whose friend_flag is 1 cost 0. Others cost the leader unit's
						// master id priced with its weapon (0 id and level when none) and its
						// clothes. For example three units of 10 plus a friend of 12 give a total
						// of 42.
						playerPartyCost = (targetFriend.friend_flag != 1)?
							UnitManager.GetCost(friendUnit.mst_id, weaponId, weaponLv, friendAvatarId, friendAvatarLv):
							0;		// フレンドユニットの数だけ計算
						totalPartyCost += playerPartyCost;
						friendlyPartyCost += playerPartyCost;
					}
				}
			}

			// パーティコストに挿入
			if(totalPartyCost <= currentStageParam.cost)
			{
				_PartyCostNum.text = totalPartyCost.ToString();
				_MaxPartyCost.text = currentStageParam.cost.ToString();
			}else
			{
				_PartyCostNum.text = "[ff0000]"+totalPartyCost.ToString ();
				_MaxPartyCost.text = "[ffffff]/"+currentStageParam.cost.ToString();
			}
		}

	}
	/// <summary>
	/// フレンドリスト更新.
	/// </summary>
	public void	UpdateFriendList()
	{
		Debug.LogWarning ("UpdateFriendList");
		if( MenuGameData.GetInstance().PickupFriendlyForces.Count != 0 ) {
			List<FriendQuest> friendFriends = new List<FriendQuest>();
			List<Unit> fakeUnits = new List<Unit>();
			// The sort fields are overwritten from the game option here, so the friend list
			// follows the saved settings, not values only held on this page.
			_SortMaskUnit			= (SortMaskUnit)GameOptionManager.GetGameOption().GetSortMask(GameOption.SortMenuType.PartySelect);
			_SortOrder			= (SortOrder)GameOptionManager.GetGameOption().GetSortOrder(GameOption.SortMenuType.PartySelect);
			_SortType			= (SortType)GameOptionManager.GetGameOption().GetSortType(GameOption.SortMenuType.PartySelect);
			friendFriends = UnitListOrderManager.CreateFriendQuestList( MenuGameData.GetInstance().PickupFriendlyForces, _SortMaskUnit, _SortOrder, _SortType);
			Debug.Log ("unitlist count:"+fakeUnits.Count);
			Debug.Log ("FriendList count:"+friendFriends.Count);
			MenuGameData.GetInstance().InitPickupFriendlyForces(friendFriends );
			m_FriendsCameraListView.ResetScrollArea( MenuGameData.GetInstance().PickupFriendlyForces.Count ) ;
			m_FriendsCameraListView.ContentUpdate();
		}
	}

	//　コールバック　左上の切り替えで起動
	public void	OnChangeUnitSelectMode() {
		//---------------------------------------------------------
		// 初期化処理
		_SortOrder		= SortOrder.Desc;
		_SortType		= SortType.Rarity;
		//---------------------------------------------------------
		m_UnitSelectBtn.SetActive( false ) ;
		m_FriendSelectBtn.SetActive( true ) ;

		MenuGameData.GetInstance().TroopsUnitSelect			= TroopsMainListMode.Units ;
		m_Background.NextNormalType() ;
		// The display switch is only clickable in unit mode; OnChangeFriendSelectMode disables it
		// and turns it off.
		_Button_DisplaySwitch.GetComponent<BoxCollider>().enabled = true;
		_Button_DisplaySwitch.GetComponent<SwitchUI>().SwitchChange(SwitchUI.UITypeSwitch.On);
	}

	/// <summary>
	/// Switches to the friend list and fetches friends from the server. A second tap while already
	/// in friend mode is ignored, so no second request is sent.
	/// </summary>
	public void	OnChangeFriendSelectMode() {

		print("OnChangeFriendSelectMode");

		// 同じボタンであれば、スルー
		if(MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Billets)
			return;

		m_UnitSelectBtn.SetActive( true ) ;
		m_FriendSelectBtn.SetActive( false ) ;

		MenuGameData.GetInstance().TroopsUnitSelect			= TroopsMainListMode.Billets ;
		m_Background.NextBarrackType(0) ;

		m_FriendsCameraListView.ResetScrollArea(0);		// フレンドリストはネットワークに取ってくるため、ここでゼロにして空っぽにしておく

		_Button_DisplaySwitch.GetComponent<BoxCollider>().enabled = false;
		_Button_DisplaySwitch.GetComponent<SwitchUI>().SwitchChange(SwitchUI.UITypeSwitch.Off);

		// The friend list is redrawn only inside the response callback, once the fetch has
		// finished.
		MenuNetworkManager.PostFriendlyForces(this.gameObject, (JsonRpc.FriendQuestRes res)=>
		{
			m_FriendsCameraListView.ResetScrollArea( MenuGameData.GetInstance().PickupFriendlyForces.Count ) ;
			m_FriendsCameraListView.ContentUpdate();
			UpdateFriendList();

			// ドラッグカメラを制御させとく
			if(m_FriendsCameraListView != null)
			{
				if(m_FriendsCameraListView.draggableCamera != null)
				{
					if(m_FriendsCameraListView.draggableCamera.targetCamera != null)
					{
						// Resets the camera to full-view rect and scrolls back to the top before
						// applying the scroll bar.
						m_FriendsCameraListView.draggableCamera.targetCamera.rect	= new Rect(0.0f, 0.0f, 1.0f, 1.0f);

						m_FriendsCameraListView.draggableCamera.verticalScrollBar.value = 0.0f;		// スクロールバー初期化
						m_FriendsCameraListView.draggableCamera.OnScrollBar();
					}
				}
			}
		});
	}

	/// <summary>
	///　画面初期化
	/// </summary>
	private void Init()
	{
		int selectStageId  = MenuGameData.GetInstance().SelectStage;
		MstStage.Param currentStageParam = MstStage.instance.Search(selectStageId);
		if(currentStageParam != null)
		{
			int unitMaxCount = MstStageManager.GetMaxPlayerUnit(currentStageParam);
			int friendMaxCount = MstStageManager.GetMaxFriendUnit(currentStageParam);

			// 来た当初のチームの構成を取得する
			CreateListToTeamHistoris();

			// Slot arrays are filled before the panel is built, and the cost needs both, so the
			// order here is fixed.
			_PartyScrollPanel.InitalizeAllParty(unitMaxCount, friendMaxCount, true);
			UpdatePartyFolderParameter();
		}
	}
	/// <summary>
	/// 選択したフォルダデータを下記に初期化します
	/// </summary>
	private void	InitListToPartyFolder () {
		int selectStageId  = MenuGameData.GetInstance().SelectStage;
		MstStage.Param currentStageParam = MstStage.instance.Search(selectStageId);
		int unitMaxCount = MstStageManager.GetMaxPlayerUnit(currentStageParam);
		int friendMaxCount = MstStageManager.GetMaxFriendUnit(currentStageParam);
		// Selection sets are emptied first so they hold only this party's ids after the loops.
		MenuGameData.GetInstance().SelectionUnits.ClearSelects();
		MenuGameData.GetInstance().SelectionFriendlyForces.ClearSelects();

		// パーティ情報を画面から取得して保持
		PartyScrollListElement partyElement = _PartyScrollPanel.GetPartyElement(MenuGameData.GetInstance().SelectParty);
		print("  MenuGameData.GetInstance().SelectParty  " + MenuGameData.GetInstance().SelectParty);

		{
			foreach(long unitId in m_UnitIDs)
			{
				print("********** InitListToPartyFolder : " + unitId);
			}

			m_UnitIDs			= new long[unitMaxCount];
			m_FriendlyForceIDs		= new long[friendMaxCount];
			int iconIndex = 0;
			for (int i = 0; i < unitMaxCount; ++i) {
				// An icon with no unit gives 0, the empty-slot marker used everywhere else in this
				// class.
				m_UnitIDs[i]		= ( partyElement.UnitIcons[iconIndex].UnitData == null ) ? 0 : partyElement.UnitIcons[iconIndex].UnitData.id;

				MenuGameData.GetInstance().SelectionUnits.Select(m_UnitIDs[i]);
				++iconIndex;
			}
			for (int i = 0; i < friendMaxCount; ++i) {
				m_FriendlyForceIDs[i]	= ( partyElement.UnitIcons[iconIndex].FriendData == null ) ? 0 : partyElement.UnitIcons[iconIndex].FriendData.id;
				MenuGameData.GetInstance().SelectionFriendlyForces.Select( m_FriendlyForceIDs[i] ) ;
				++iconIndex;
			}

			// Only the list currently on screen is redrawn so its check boxes match the new party.
			if( MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units ) {
				m_UnitsCameraListView.ContentUpdate();
			}
			else{
				m_FriendsCameraListView.ContentUpdate();
			}
		}
	}
	
	

	/// <summary>
	/// クエストデータから拾ってチーム構成をディクショナリにデータを入れる
	/// 適正クエストに構成を持つようにしているため、リミテッドクエストの構成は保持しない（ネットに投げない）
	/// </summary>
	private void CreateListToTeamHistoris()
	{
		print("CreateListToTeamHistoris");

		int selectStageId  = MenuGameData.GetInstance().SelectStage;
		MstStage.Param currentStageParam = MstStage.instance.Search(selectStageId);
		int unitMaxCount = MstStageManager.GetMaxPlayerUnit(currentStageParam);
		int friendMaxCount = MstStageManager.GetMaxFriendUnit(currentStageParam);

		m_UnitIDs			= new long[unitMaxCount];
		m_FriendlyForceIDs		= new long[friendMaxCount];

		// The friend button's collider is turned off when the stage allows exactly 5 player units
		// and turned on for any other count.
		if(unitMaxCount == 5)
		{
			m_FriendSelectBtn.GetComponent<BoxCollider>().enabled = false;
		}else
		{
			m_FriendSelectBtn.GetComponent<BoxCollider>().enabled = true;
		}


		// チーム保存構成
		int dictionaryKey = m_UnitIDs.Length + (m_FriendlyForceIDs.Length << 8);
		if(MenuGameData.GetInstance().TeamHistoris.ContainsKey(dictionaryKey))
		{
			int recordId = MenuGameData.GetInstance().TeamHistoris[dictionaryKey].index;
			print("recordId : " + recordId);

			// The saved record index is used only when it points inside the record list; otherwise
			// the unit slots stay empty.
			if(0 <= recordId && recordId < MenuGameData.GetInstance().TeamHistoris[dictionaryKey].records.Count)
			{
				// 選択しているユニットの記録を取得
				for(int i = 0; i < m_UnitIDs.Length; ++i)
				{
					long unitId = MenuGameData.GetInstance().TeamHistoris[dictionaryKey].records[recordId].units[i];
					m_UnitIDs[i] = 0;

					// A saved unit is kept only if it is still in PickupUnitIDs, which BeginPageIn
					// builds before Init; otherwise its slot becomes 0.
					if(System.Array.Exists(MenuGameData.GetInstance().PickupUnitIDs.ToArray(), id => id==unitId))
					{
						m_UnitIDs[i] = unitId;
					}

					MenuGameData.GetInstance().SelectionUnits.Select(m_UnitIDs[i]);
				}
			}

		}

			// A snapshot taken by OnContentIconClick or OnUnitIconHold replaces the history
			// result, so returning from the simple view shows the party as it was left. Only its
			// first m_UnitIDs.Length entries are read.
			if(m_Partytmp.Count > 0)
			{
				MenuGameData.GetInstance().SelectionUnits.ClearSelects();

				for(int i = 0; i < m_UnitIDs.Length; ++i)
				{
					m_UnitIDs[i] = m_Partytmp[i];

					MenuGameData.GetInstance().SelectionUnits.Select(m_UnitIDs[i]);
				}

			}
			m_Partytmp.Clear();

			// Iterating over an array copy lets picks be removed from _WorkFriendSelectData inside
			// the loop.
			MenuGameData.QuestFriendSelect[] qfsDataList = _WorkFriendSelectData.ToArray();
			for(int index=0; index<qfsDataList.Length; index++)
			{
				// Picks whose slot index does not fit the stage's friend slot count are dropped
				// from the working list. For example IconIndex 1 is dropped on a one-friend stage.
				if(qfsDataList[index].IconIndex >= m_FriendlyForceIDs.Length)
				{
					Debug.Log("BeginPageIn:Select:ID="+qfsDataList[index].FriendQuestData.id+" |index="+qfsDataList[index].IconIndex);
					_WorkFriendSelectData.Remove(qfsDataList[index]);
					continue;
				}

				int iconIndex = qfsDataList[index].IconIndex;
				m_FriendlyForceIDs[iconIndex] = qfsDataList[index].FriendQuestData.id;
			}

			// Only friend ids found in PickupFriendlyForces are marked selected; other slot ids
			// stay in the array but are not selected.
			for(int index=0; index<m_FriendlyForceIDs.Length; index++)
			{
				foreach(FriendQuest friendQuest in MenuGameData.GetInstance().PickupFriendlyForces)
				{
					if(m_FriendlyForceIDs[index] == friendQuest.id)
					{
						Debug.Log("FroceID:FriendID="+m_FriendlyForceIDs[index]+" |index="+index);
						MenuGameData.GetInstance().SelectionFriendlyForces.Select(m_FriendlyForceIDs[index]);
						break;
					}
				}
			}

		
	}

	/// <summary>
	/// 昔使っていたFriendQuestコードをFriendクラスに移植する
	/// </summary>
	/// <returns>The to friend.</returns>
	/// <param name="friendQuest">Friend quest.</param>
	public static Friend FriendQuestToFriend(FriendQuest friendQuest)
	{
		Friend friend = new Friend();
		friend.id = friendQuest.id;
		friend.name = friendQuest.name;
		friend.comment = friendQuest.comment;
		friend.level = friendQuest.level;
		friend.exp = friendQuest.exp;
		friend.active_point = friendQuest.active_point;
		friend.leader_unit = friendQuest.leader_unit;
		friend.entry_words = friendQuest.entry_words;
		friend.skill_words = friendQuest.skill_words;
		friend.help_words = friendQuest.help_words;
		friend.death_words = friendQuest.death_words;
		friend.friend_count = friendQuest.friend_count;
		friend.friend_max = friendQuest.friend_max;
		friend.logged_in_at = friendQuest.logged_in_at;
		friend.code = friendQuest.code;
		return friend;
	}
	/// <summary>
	/// Empties one panel icon slot. index is the panel icon index: below m_UnitIDs.Length it is a
	/// unit slot, otherwise friend slot index - m_UnitIDs.Length. With 4 unit slots, index 5 clears
	/// friend slot 1.
	/// </summary>
	private void UnloadIcon( int index ) {
		Debug.Log("UnloadIcon:index="+index);
		_PartyScrollPanel.SetEject(MenuGameData.GetInstance().SelectParty, index, false);

		if (index < m_UnitIDs.Length)
		{
			int i = index;
			// The id is unselected before the slot is zeroed, since the old id is needed for
			// Unselect.
			MenuGameData.GetInstance().SelectionUnits.Unselect( m_UnitIDs[i] ) ;
			m_UnitIDs[i]		= 0 ;
			_PartyScrollPanel.SetUnitIcon(MenuGameData.GetInstance().SelectParty,index, null);
			m_UnitsCameraListView.ContentUpdate();
		}
		else
		{
			int i = index - m_UnitIDs.Length;
			Debug.Log("UnloadIcon:Friendid="+m_FriendlyForceIDs[i]);
			MenuGameData.GetInstance().SelectionFriendlyForces.Unselect( m_FriendlyForceIDs[i] ) ;
			m_FriendlyForceIDs[i]		= 0 ;
			m_FriendsCameraListView.ContentUpdate();
			_PartyScrollPanel.SetFriendIcon(MenuGameData.GetInstance().SelectParty,index, null);

			// Removes the first working pick for this friend slot; the break right after Remove
			// ends the foreach, so the list is not enumerated again after it changed.
			foreach(MenuGameData.QuestFriendSelect data in _WorkFriendSelectData)
			{
				if(data.IconIndex == i)
				{
					Debug.Log("Select:Remove:ID="+data.FriendQuestData.id+" |index="+data.IconIndex);
					_WorkFriendSelectData.Remove(data);
					break;
				}
			}
		}
	}

	/// <summary>
	/// フレームエリアのアイコンが押された.
	/// </summary>
	private void	OnUnitIconClick( UnitIcon icon ) {
		print("OnUnitIconClick");
		UnloadIcon(icon.Index);
		UpdatePartyFolderParameter();
	}
	/// <summary>
	/// A long press on a filled unit icon opens that unit in the simple view; an empty icon does
	/// nothing.
	/// </summary>
	private void OnUnitIconLongPress(UnitIcon icon) {
		if( icon.UnitData != null ) {
			MenuGameData.GetInstance().FocusUnitID		= icon.UnitData.id ;
			m_MyRoomTop.OnTroopsUnitSimpleViewClick(_ThisMoniker) ;	// 強制的に、簡易表示へ移行させる
		}
	}

	/// <summary>
	/// 一覧のキャラクターが押された。ユニットキャラクターモード.
	/// </summary>
	private void	OnContentSelectClick( UnitListContent sender ) {
		print("OnContentSelectClick : " + sender.Index);
		Unit unit = Player.SearchUnit( MenuGameData.GetInstance().PickupUnitIDs[sender.Index] ) ;
		MstUnit.Param unitMaster = MstUnit.instance.Search( unit.mst_id ) ;

		if( MenuGameData.GetInstance().SelectionUnits.IsSelected( unit.id ) ) {
			for( int i = 0 ; i < m_UnitIDs.Length ; ++i ) {
				if( m_UnitIDs[i] != 0 && m_UnitIDs[i] == unit.id ) {
					UnloadIcon( i ) ;
					break;
				}
			}		
		}else if( unitMaster.type == UnitType.ALL ) {
			for( int i = 0 ; i < m_UnitIDs.Length ; ++i ) {
				if( m_UnitIDs[i] == 0 ) {// 空いていれば.
					m_UnitIDs[i]		= unit.id ;
					MenuGameData.GetInstance().SelectionUnits.Select( unit.id ) ;
					_PartyScrollPanel.SetUnitIcon(MenuGameData.GetInstance().SelectParty,i, unit);
					_PartyScrollPanel.SetEject(MenuGameData.GetInstance().SelectParty,i, true);
					m_UnitsCameraListView.ContentUpdate();
					break ;
				}
			}
		}

		
		// The check box follows the selection set afterwards, so a unit that found no free slot
		// stays unchecked.
		sender.SetCheckBox( MenuGameData.GetInstance().SelectionUnits.IsSelected( unit.id ) ) ;
		UpdatePartyFolderParameter();
	}
	
	/// <summary>
	/// ユニット一覧キャラクターダブルクリック
	/// </summary>
	/// <param name="sender">Sender.</param>
	private void OnContentIconClick(UnitListContent sender) {

		MenuGameData.GetInstance().FocusUnitID = sender.UnitID;

		m_MyRoomTop.OnTroopsUnitSimpleViewClick(_ThisMoniker) ;	// 強制的に、簡易表示へ移行させる

		// 戻れるように詰めておく
		for(int i = 0; i < m_UnitIDs.Length; ++i)
		{
			m_Partytmp.Add(m_UnitIDs[i]);
		}
	}
	/// <summary>
	/// フレンド一覧キャラクターダブルクリック
	/// </summary>
	/// <param name="sender">Sender.</param>
	private void OnContentIconClick(FriendUnitListContent sender) {

		print("////////// friend ContentIcon");

		print("OnFriendDetailClick : " + sender.Index);
		MenuGameData.GetInstance().ForcusProfile = PlayerUtils.ConvertFriendToProfile(MenuGameData.GetInstance().PickupFriendlyForces[sender.Index]);
		m_MyRoomTop.OnFriendsProfileClick () ;	
	}
	/// <summary>
	/// フレンド一覧キャラクタープレス
	/// </summary>
	/// <param name="sender">Sender.</param>
	private void	OnContentSelectClick( FriendUnitListContent sender ) {

		print("friend ContentSelect : " + sender.Index);

		FriendQuest friend = MenuGameData.GetInstance().PickupFriendlyForces[sender.Index];
		if( MenuGameData.GetInstance().SelectionFriendlyForces.IsSelected( friend.id ) ) {
			for( int i = 0 ; i < m_FriendlyForceIDs.Length ; ++i ) {
				if( m_FriendlyForceIDs[i] != 0 && m_FriendlyForceIDs[i] == friend.id ) {
					// UnloadIcon takes the panel icon index, so the friend slot index is offset by
					// the number of unit slots.
					UnloadIcon( m_UnitIDs.Length + i ) ;

					// UnloadIcon has already removed the pick for this slot. Any other pick for
					// the same friend is then removed here, over a copy of the list.
					foreach(MenuGameData.QuestFriendSelect data in _WorkFriendSelectData.ToArray())
					{
						if(data.FriendQuestData.id == friend.id)
						{
							Debug.Log("Select:Remove:ID="+data.FriendQuestData.id+" |index="+data.IconIndex);
							_WorkFriendSelectData.Remove(data);
						}
					}
					break;
				}
			}		
		} else {
			for( int i = 0 ; i < m_FriendlyForceIDs.Length ; ++i ) {
				if( m_FriendlyForceIDs[i] == 0 ) {// 空いていれば.
					// The first empty friend slot takes the friend; IconIndex stores the slot
					// index i, while the panel calls below use m_UnitIDs.Length + i. With 4 unit
					// slots, slot 0 is panel icon 4.
					m_FriendlyForceIDs[i]		= friend.id ;
					print("friend.id : " + friend.id);
					int iconIndex = m_UnitIDs.Length + i;


					{
						MenuGameData.QuestFriendSelect newData = new MenuGameData.QuestFriendSelect();
						newData.FriendQuestData = friend;
						newData.IconIndex = i;
						Debug.Log("Select:Add:ID="+newData.FriendQuestData.id+" |index="+newData.IconIndex);
						_WorkFriendSelectData.Add(newData);
					}


					Friend f = FriendQuestToFriend(friend);
					_PartyScrollPanel.SetFriendIcon(MenuGameData.GetInstance().SelectParty, m_UnitIDs.Length + i, f);
					_PartyScrollPanel.SetEject(MenuGameData.GetInstance().SelectParty, m_UnitIDs.Length + i, true);
					MenuGameData.GetInstance().SelectionFriendlyForces.Select( friend.id ) ;
					m_FriendsCameraListView.ContentUpdate();
					break ;
				}
			}
		}

		// The check box follows the selection set, so a friend that found no free slot stays
		// unchecked.
		sender.SetCheckBox( MenuGameData.GetInstance().SelectionFriendlyForces.IsSelected( friend.id ) ) ;
		UpdatePartyFolderParameter();
	}

	/// <summary>
	/// 決定ボタン.
	/// </summary>
	public void	OnPartyDecide() {
		print("OnPartyDecide");

		// パーティ編成チェック
		int stageId = MenuGameData.GetInstance().SelectStage;
		MstStage.Param param = MstStage.instance.Search(stageId);
		// Both checks return message lines, which are joined one per line; any non-empty result
		// blocks the party.
		System.Collections.Generic.List<string> errorMessageList = AdvanceMapSelectSideMenuContent.StageRegulationPartyMemberCheck( param, m_UnitIDs );
		errorMessageList.AddRange( AdvanceMapSelectSideMenuContent.StageRegulationPartyFriendCheck(param, m_FriendlyForceIDs) );

		string dispMessage = string.Empty;
		foreach(string str in errorMessageList) {
			dispMessage += str + "\n" ;
		}
		if( !string.IsNullOrEmpty(dispMessage) ) {
			// ステージで編成制限がかかっているメッセージ 10301 番～ 

			// ステージ制限 武器編成のユニットが何かしらの理由で入った場合のエラー
			int messageMaster_id = 0;

			// For stages limited by chief weapon type, the error text comes from the message
			// master entry for that limit; any other limit shows the generic dialog listing the
			// failing units.
			switch (param.limit)
			{
			case StageLimitType.ChiefWeaponBow://10304:
				messageMaster_id = 10304;
				break;
			case StageLimitType.ChiefWeaponClub://10303:
				messageMaster_id = 10303;
				break;
			case StageLimitType.ChiefWeaponGun://10306:
				messageMaster_id = 10306;
				break;
			case StageLimitType.ChiefWeaponHand://10310:
				messageMaster_id = 10310;
				break;
			case StageLimitType.ChiefWeaponKnife://10302:
				messageMaster_id = 10302;
				break;
			case StageLimitType.ChiefWeaponLargeSword://10308:
				messageMaster_id = 10308;
				break;
			case StageLimitType.ChiefWeaponLongBow://10309:
				messageMaster_id = 10309;
				break;
			case StageLimitType.ChiefWeaponSpear://10307:
				messageMaster_id = 10307;
				break;
			case StageLimitType.ChiefWeaponSword://10301:
				messageMaster_id = 10301;
				break;
			case StageLimitType.ChiefWeaponWand://10305:
				messageMaster_id = 10305;
				break;
			default:
				MessageDialog.OpenOK( "ユニット選択エラー", "次のユニットがステージ制限にかかっています。\n\n" + dispMessage, 0.15f, null, string.Empty ) ;
				break;
			}

			if (messageMaster_id > 0) {
				// メッセージマスタに登録されていたら
				var resText = MstMessage.instance.Search(messageMaster_id);
				// If the message master has no entry for the id, the generic dialog with the
				// failing units is shown instead.
				if(resText != null) {
					string title = MstMessage.instance.Search(messageMaster_id).title;
					string message = MstMessage.instance.Search(messageMaster_id).message;
					MessageDialog.OpenOK( title, message, 0.25f, this.gameObject , string.Empty) ;
				}
				else{
					MessageDialog.OpenOK( "ユニット選択エラー", "次のユニットがステージ制限にかかっています。\n\n" + dispMessage, 0.15f, null, string.Empty ) ;
				}
			}
			return;
		}
		else {
			// パーティのなかで、同じ名前のキャラがいれば止める 
			System.Collections.Generic.List<string> party_same_member = AdvanceMapSelectSideMenuContent.PartyMemberCheck( m_UnitIDs );
			string dispMessage_same_member = string.Empty;
			foreach(string str in party_same_member) {
				dispMessage_same_member += str + "\n" ;
			}
			if( !string.IsNullOrEmpty(dispMessage_same_member) ) {
				MessageDialog.OpenOK( "ユニット選択エラー", "同じ名前のユニットでパーティを組むことはできません。\n\n" + dispMessage_same_member, 0.15f, null, string.Empty ) ;
				return;
			}
		}

		foreach(MenuGameData.QuestFriendSelect data in _WorkFriendSelectData)
		{
			Debug.Log("OnPartyDecide:ID="+data.FriendQuestData.id+" |index="+data.IconIndex);
		}

		// The working friend picks become the saved picks, and the team history is stored under
		// the 0-based party index SelectParty - 1.
		MenuGameData.GetInstance()._NowSelectFriendQuest.Clear();
		MenuGameData.GetInstance()._NowSelectFriendQuest = new List<MenuGameData.QuestFriendSelect>(_WorkFriendSelectData);
		MenuGameData.GetInstance().SetTeamHistory(m_UnitIDs, m_FriendlyForceIDs, MenuGameData.GetInstance().SelectParty-1);

		// ステージ選択へ進む
		m_MyRoomTop.OnAdvanceMapSelectClick();
	}

	/// <summary>
	/// ユニットの並び変え処理表示が押された.
	/// </summary>
	public void OnCloseOrderPanel(UnitListOrderPanel order)
	{
	}
	/// <summary>
	/// マスク・ソート順変更
	/// </summary>
	private void OnEnterOrderPanel( UnitListOrderPanel order )
	{
		Debug.Log("PartySelectListView:OnEnterOrderPanel");

		_UnitListOrderPanel = order;

		// グローバルに設定
		SortMaskUnit mask = order.GetMask();
		SortOrder sortOrder = order.GetSortOrder();
		SortType sortType = order.GetSortType();

		_SortMaskUnit = mask;
		_SortOrder = sortOrder;
		_SortType = sortType;


		List<Unit>	sortedUnits = UnitListOrderManager.CreateUnits(mask, sortOrder, sortType);
		if(sortedUnits.Count == 0)
		{
			int messageMaster_id = 10026;

			string title = MstMessage.instance.Search(messageMaster_id).title;
			string message = MstMessage.instance.Search(messageMaster_id).message;
			MessageDialogSimple.instance.BeginOpen(title, message, 0.25f, this.gameObject, "OnEnterOrderPanel_CallBack", string.Empty);
		}
		else
		{
			OnEnterOrderPanel_CallBack();
		}
	}

	/// <summary>
	/// マスク・ソート順変更のコールバック
	/// </summary>
	private void OnEnterOrderPanel_CallBack()
	{
		UnitListOrderPanel order = _UnitListOrderPanel;


		// グローバルに設定
		SortMaskUnit mask = order.GetMask();
		SortOrder sortOrder = order.GetSortOrder();
		SortType sortType = order.GetSortType();

		_SortMaskUnit = mask;
		_SortOrder = sortOrder;
		_SortType = sortType;

		GameOption gameOption = GameOptionManager.GetGameOption();

		if( gameOption.CheckSortMask(_SortMaskUnit) == true )
		{
			_SortButtonCover.SetActive(true);
		}
		else
		{
			_SortButtonCover.SetActive(false);
		}

		switch( MenuGameData.GetInstance().TroopsUnitSelect ) {
		case TroopsMainListMode.Units:
			// In unit mode the unit list is rebuilt locally, and its camera is reset only when the
			// list has rows.
			UpdatePartyPickupList(order);
			if(m_UnitsCameraListView.lists.Count > 0)
			{
				m_UnitsCameraListView.draggableCamera.targetCamera.rect = new  Rect(0.0f, 0.0f, 1.0f, 1.0f);
				m_UnitsCameraListView.draggableCamera.OnScrollBar();
			}
			break;
		case TroopsMainListMode.Billets:
			// In friend mode friends are fetched again; UpdateFriendList reads the sort settings
			// back from the game option, which this method writes further down.
			MenuNetworkManager.PostFriendlyForces(this.gameObject, (JsonRpc.FriendQuestRes res)=>
			{
				m_FriendsCameraListView.ResetScrollArea( MenuGameData.GetInstance().PickupFriendlyForces.Count ) ;
				m_FriendsCameraListView.ContentUpdate();
				UpdateFriendList();
				// ドラッグカメラを制御させとく
				m_FriendsCameraListView.draggableCamera.targetCamera.rect	= new Rect(0.0f, 0.0f, 1.0f, 1.0f);
				m_FriendsCameraListView.draggableCamera.verticalScrollBar.value = 0.0f;		// スクロールバー初期化
				m_FriendsCameraListView.draggableCamera.OnScrollBar();
			});
			break;
		}
		
		GameOption.SortMenuType sortMenuType = GameOption.SortMenuType.PartySelect;
		GameOption gameOption2 = GameOptionManager.GetGameOption();
		// Saves the settings under PartySelect, the same entry BeginPageIn and UpdateFriendList
		// read from.
		gameOption2.SetSortMenuData(sortMenuType, (int)_SortMaskUnit, (int)_SortOrder, (int)_SortType );


		// 並び順選択解除.
		order.ClosePanel();
	}
	/// <summary>
	/// 表示モードを変更する。
	/// cc	ユニットの詳細表示　0:縦　1:横　2:簡易
	/// </summary>
	public void	OnChangeListViewMode() {
		MenuGameData.GetInstance().ContentViewMode	= ( MenuGameData.GetInstance().ContentViewMode > 0 ) ? 0 : 1 ;
		m_UnitsCameraListView.ContentUpdate() ;
		print( "+++++ OnChangeViewMode : " + MenuGameData.GetInstance().ContentViewMode ) ;
	}

	/// <summary>
	/// おまかせ装備.
	/// </summary>
	public void OnButtonAutoEquip() {
		UnitEquipmentManager.AutoEquipParam	autoEquipParam	  = MenuGameData.GetInstance().GetAutoEquipParam();
		bool				genderLimit		  = MenuGameData.GetInstance().GetGenderSelect();
		bool				equipEnableLimit = MenuGameData.GetInstance().GetEquipTargetSelect();
		AutoEquipSettingDialog.instance.Open(autoEquipParam, genderLimit, equipEnableLimit, this.gameObject, "選択したユニットの装備を変更します。");
	}

	/// <summary>
	/// Stores the dialog's choices when it is still open, then runs auto-equip either way with
	/// whatever parameters MenuGameData holds.
	/// </summary>
	public void AutoEquipOK() {
		if( AutoEquipSettingDialog.IsOpend() ) {
			Debug.Log("AutoEquipOK|GenderLimit=" + AutoEquipSettingDialog.GetGenderLimit());
			Debug.Log("AutoEquipOK|Reasonable=" + AutoEquipSettingDialog.GetReasonable());


			UnitEquipmentManager.AutoEquipParam	autoEquipParam	  = AutoEquipSettingDialog.GetReasonable();
			bool				genderLimit		  = AutoEquipSettingDialog.GetGenderLimit();
			bool				equipEnableLimit = AutoEquipSettingDialog.GetEquipTargetNoEquipOnly();
			Debug.Log("AEP=" + autoEquipParam + " |GenderLimit=" + genderLimit);

			MenuGameData.GetInstance().SetAutoEquimentData(autoEquipParam, genderLimit, equipEnableLimit);
		}

		OnAutoEquipment_Callback();
	}

	/// <summary>
	/// Auto-equips every selected unit and billet. For each, it picks a weapon, head, upper and
	/// lower avatar with the stored settings, attaches them locally, removes the used ids from the
	/// free weapon and cloth lists, and then sends all choices to the server when online.
	/// </summary>
	private void OnAutoEquipment_Callback()
	{
		print("+++++ change equip not implemented. ");
		UnitEquipmentManager.AutoEquipParam			autoEquipParam	= MenuGameData.GetInstance().GetAutoEquipParam();
		bool											isMan			= MenuGameData.GetInstance().GetGenderSelect();

		// おまかせ装備（性別制限あり）

		var paramList = new List<UnitEquipmentParams>();

		List<long> equipUnitIds = new List<long>();
		foreach( long unitId in MenuGameData.GetInstance().SelectionUnits.Selects() ) {
			equipUnitIds.Add(unitId);
		}
		foreach( long unitId in MenuGameData.GetInstance().SelectionBillets.Selects() ) {
			equipUnitIds.Add(unitId);
		}
		// おまかせ装備になったユニットの数（しかし実際にどれかの装備が変わったユニットの数ではない）
		int noEquipUnitCount = 0;
		foreach(long equipUnitId in equipUnitIds)
		{
			Unit				sampleUnit		= Player.SearchUnit( equipUnitId ) ;
			MstUnit.Param								sampleUnitMaster	= MstUnit.instance.Search( sampleUnit.mst_id ) ;
			print("selectionUnit : " + equipUnitId + " / " + sampleUnitMaster.name);

			long weaponId		= UnitEquipmentManager.AutoSelectWeapon( sampleUnit, autoEquipParam );
			long avatarHeadId	= UnitEquipmentManager.AutoSelectAvatar( sampleUnit, autoEquipParam, AvatarType.Head, isMan );
			long upperClothId	= UnitEquipmentManager.AutoSelectAvatar( sampleUnit, autoEquipParam, AvatarType.Upper, isMan );
			long downClothId	= UnitEquipmentManager.AutoSelectAvatar( sampleUnit, autoEquipParam, AvatarType.Downer, isMan );

			// もしクロスタイプであれば、下の服はなしでつける
			if(upperClothId > 0)
			{
				Cloth upperCloth = Player.SearchCloth(upperClothId);
				MstAvatar.Param avatarMaster = MstAvatar.instance.Search(upperCloth.mst_id) ;
				if(avatarMaster.avatarType == AvatarType.Whole)
				{
					downClothId = 0;
				}
			}

			UnitEquipmentManager.EquipmentAttachUnit( equipUnitId, weaponId, avatarHeadId, upperClothId, downClothId ) ;

			bool isNoEquipApplied = true;
			// An id above 0 means something was chosen; it leaves the free list and marks the unit
			// as having received equipment.
			if( weaponId > 0 ) { MenuGameData.GetInstance().WeaponIDs.Remove(weaponId) ; isNoEquipApplied = false; }
			if( avatarHeadId > 0 ) { MenuGameData.GetInstance().ClothIDs.Remove(avatarHeadId) ; isNoEquipApplied = false; }
			if( upperClothId > 0 ) { MenuGameData.GetInstance().ClothIDs.Remove(upperClothId) ; isNoEquipApplied = false; }
			if( downClothId > 0 ) { MenuGameData.GetInstance().ClothIDs.Remove(downClothId) ; isNoEquipApplied = false; }

			paramList.Add(new UnitEquipmentParams(equipUnitId, weaponId, avatarHeadId, upperClothId, downClothId));
			if(isNoEquipApplied && autoEquipParam != UnitEquipmentManager.AutoEquipParam.NoEquip)
			{
				noEquipUnitCount++;
			}
		}


		List<EquipmentList> equipmentLists = new List<EquipmentList>();
		foreach(UnitEquipmentParams param in paramList)
		{
			equipmentLists.Add(param.ToEquipmentList());
		}
		if( MenuNetworkManager.CheckOnline ) {
			MenuNetworkManager.PostEquipmentEquip( this.gameObject, equipmentLists.ToArray(), (JsonRpc.EquipmentEquipRes res)=>{
				// 変化したユニット数
				int noEquipUnitCountWrap = equipmentLists.Count - noEquipUnitCount;
				if(noEquipUnitCountWrap == 0)
				{
					MessageDialogSimple.OpenOK("確認", "使用可能な装備がありません", 0.2f);
				}
				else
				{
					MessageDialogSimple.OpenOK("確認", noEquipUnitCountWrap + "名のユニットをおまかせ装備に変更しました。", 0.2f);
				}

				// おまかせ装備のキャッシュ更新
				foreach(long selectionUnit in MenuGameData.GetInstance().SelectionUnits.Selects()) {
					
					for(int index = 0 ; index < m_UnitIDs.Length ; ++index ) {
						if( m_UnitIDs[index] == selectionUnit ) {
							Unit selectedUnit = Player.SearchUnit( selectionUnit ) ;
							int reasonable  = UnitManager.GetUnit_MapReasonable(selectedUnit, MenuGameData.GetInstance().SelectStage);
							_PartyScrollPanel.TerrainProperEffect(index,reasonable);						
						}
					}
				}
				m_UnitsCameraListView.ContentUpdate();

			}, (int error_code)=>{
				// 装備をサーバーの状態に同期し直す
				Player.GetUserInfo( user_res => {
					MenuGameData.GetInstance().SyncPlayerData();
					m_UnitsCameraListView.ContentUpdate();
				}, (string error) => { } ) ;
			} ) ;
		}
		
	}
	

	/// <summary>
	/// ユニットアイコンが押されているとき
	/// </summary>
	public void OnUnitIconHold()
	{
		Debug.Log("OnUnitIconPress:index="+_SelectIndex_PartyUnit);
		int index = _SelectIndex_PartyUnit;
		if(index > m_UnitIDs.Length-1)
			return;

		MenuGameData.GetInstance().FocusUnitID = m_UnitIDs[index];
		if(MenuGameData.GetInstance().FocusUnitID == 0)
		{
			return;
		}

		m_MyRoomTop.OnTroopsUnitSimpleViewClick(_ThisMoniker) ;	// 強制的に、簡易表示へ移行させる

		// 戻れるように詰めておく
		for(int i = 0; i < m_UnitIDs.Length; ++i)
		{
			m_Partytmp.Add(m_UnitIDs[i]);
		}
	}

	/// <summary>
	/// ユニットアイコン番号
	/// </summary>
	private int _SelectIndex_PartyUnit = 0;
	public void	OnUnitIconPress_SetIndex( int _index ){
		_SelectIndex_PartyUnit = _index;
	}
}
