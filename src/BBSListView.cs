/*
 * Runs a menu page that fills in player labels and the leader card, and shows a login bonus window
 * first whenever one is due. After that it reads the message board, builds a horizontal strip of
 * gacha, event and notice banners, shows up to five shuffled favourite units, and may open a news
 * web view, with each step spaced 0.5 s apart by a coroutine. Update adds up real time so the
 * banners refresh every second and the strip moves on every ROTATION_BANNER seconds; dragging
 * resets both timers. SetGachaBannerData and SetNoticeBannerData reuse existing data objects,
 * which lets BannerUpdate match live banners to their data by reference. Button handlers send
 * navigation to _MyRoomTop, open web views, or post board messages.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

using Ionic.Zlib;
using Ionic.Zip;



/// <summary>
/// Page content driven by the four page-transition overrides below; its UI links are all set
/// through serialized fields.
/// </summary>
public class BBSListView : SubPageContent
{
    /// <summary>
    /// Update compares this against m_RotationTimeSpan, which counts real time with no dragging,
    /// before it calls BannerScroll.
    /// </summary>
    private const float ROTATION_BANNER = 5.0f;   // バナースイッチの回転周期(秒)

	/// <summary>
	/// Receives most navigation calls from the button and banner handlers, and is passed to event
	/// banners as the object they notify on click.
	/// </summary>
	[SerializeField] MyRoomTop              _MyRoomTop;                 // 大本へ登録
    /// <summary>
    /// OnMissionClicked uses this view's active state to choose between closing it and opening the
    /// mission list.
    /// </summary>
    [SerializeField] MissionListView        _MissionView;               // ミッション大本へ登録
    /// <summary>
    /// BeginPageIn deactivates it while the login bonus window is up, and OnCloseLoginBonus
    /// reactivates it.
    /// </summary>
    [SerializeField] TBInputManager         _TBInputManager;            // 大本へ登録
    [SerializeField] GameObject             _UIRoot;                    // UIView
    /// <summary>
    /// Scroll list of board posts. It is sized from Player.bbsData.Count on init and after each
    /// read or write, and emptied in EndPageOut.
    /// </summary>
    [SerializeField] CameraListView         m_CameraListView;
	[SerializeField] UILabel                _PlayerName;                // 大本経由で登録
	[SerializeField] UILabel                _PlayerID;                  // 大本経由で登録
	[SerializeField] UILabel                _FriendCount;               // 大本経由で登録
	[SerializeField] UILabel                _MaxFriendCount;            // 大本経由で登録
	/// <summary>
	/// InitializePage resets it to the empty card, and OnLoadCard replaces that once the leader's
	/// card loads.
	/// </summary>
	[SerializeField] UIIcon                 m_PlayerCard;               // プレイヤーカード(大本ではPlayassetsにあったもの)
    /// <summary>
    /// Highlighted again on every InitializePage.
    /// </summary>
    [SerializeField] UIButtonHighlight      _SyncFooterButton;          // Prefabの Footer
	
	/// <summary>
	/// ResetBBSInput deactivates and then reactivates it.
	/// </summary>
	[SerializeField] GameObject             _ButtonWriting;             // 書き込みボタンのGameObject
	/// <summary>
	/// Its value is checked for emptiness before writing, but its label text is what gets posted.
	/// </summary>
	[SerializeField] UIInput                _InputBBS;                  // ユーザからの入力

    [SerializeField] GameObject             _BannerRoot;        // バナーの親となる親(位置を決めるため)
    /// <summary>
    /// The five pickup slots. Each one's parent object stays hidden until the matching OnLoadIconN
    /// callback receives a non-null icon.
    /// </summary>
    [SerializeField] UIIcon                 _PickupUnit1;       // ユニットのアイコン1
    [SerializeField] UIIcon                 _PickupUnit2;       // ユニットのアイコン2
    [SerializeField] UIIcon                 _PickupUnit3;       // ユニットのアイコン3
    [SerializeField] UIIcon                 _PickupUnit4;       // ユニットのアイコン4
    [SerializeField] UIIcon                 _PickupUnit5;       // ユニットのアイコン5
    /// <summary>
    /// Parent transform of every instantiated banner. Its UIScrollView feeds Update's drag check
    /// and its UICenterOnChild handles rotation.
    /// </summary>
    [SerializeField] GameObject             _BannerScrollRoot;  // バナーのスクロールエリア
    [SerializeField] GameObject             _GachaBannerPrefb;  // ガチャバナーのプレハブ
    [SerializeField] GameObject             _EventBannerPrefb;  // イベントバナーのプレハブ
    [SerializeField] GameObject             _NoticeBannerPrefb; // お知らせバナーのプレハブ
    [SerializeField] GameObject             _LoginBonusRoot;    // ログインボーナスの親
    [SerializeField] GameObject             _LoginBonusPrefb;   // ログインボーナスプレハブ    
    /// <summary>
    /// Handed to every banner's Init call.
    /// </summary>
    [SerializeField] TBSwipe                _TBSwipe;           // スワイプ（スクロール）

    /// <summary>
    /// Optional. When it is set, a gacha banner click tells it which group index to start at.
    /// </summary>
    [SerializeField] ScrollList _ParentScrollList_Gacha;        // スクロールバー


    /// <summary>
    /// Unit ids in the order the pickup icons were requested, so index i belongs to slot i+1. It is
    /// cleared in InitializePage and refilled in LoadDelayObjects.
    /// </summary>
    private List<long>                      _PickUpUnitIDs = new List<long>();
    /// <summary>
    /// Holds one visible entry per gacha group. The objects are reused across refreshes so that
    /// BannerUpdate can tell a live banner is still current by reference.
    /// </summary>
    private List<Gachalist>                 _GachaList = new List<Gachalist>();
    /// <summary>
    /// Distinct gacha group ids in first-seen order, hidden groups included.
    /// OnGachaLinkBannerClicked turns a group into a scroll index through this list.
    /// </summary>
    private List<int>                       _GachaListGroupID = new List<int>();
    /// <summary>
    /// Notice entries with a non-negative group. Objects are reused by id so live banners stay
    /// reference-equal to their data.
    /// </summary>
    private List<BannerList>                _NoticeList = new List<BannerList>();

    /// <summary>
    /// Banner components currently in the strip. BannerUpdate prunes and fills these lists, and
    /// their order sets each banner's x position.
    /// </summary>
    private List<GachaLinkBanner>           _OpenGachaBanner = new List<GachaLinkBanner>();
    private List<EventLinkBanner>           _OpenEventBanner = new List<EventLinkBanner>();
    /// <summary>
    /// Events whose endAt has passed but whose expiresAt has not; they are initialised with the
    /// closed flag.
    /// </summary>
    private List<EventLinkBanner>           _ClosedEventBanner = new List<EventLinkBanner>();
    private List<NoticeLinkBanner>          _OpenNoticeBanner = new List<NoticeLinkBanner>();
    private GameObject _BannerInstance = null;

	/// <summary>
	/// Non-null only while a login bonus window exists. BeginPageOut and OnCloseLoginBonus destroy
	/// it and null it out.
	/// </summary>
	private GameObject                      _LoginInstance = null;      // ログインボーナスの画面配置オブジェクトのポインタ

	private UIScrollView                    m_UIScrollView;             // バナーなどに利用

	/// <summary>
	/// Starts at -1, so the first Update adds now + 1 to both timers. For example, 3.0 s after
	/// startup that adds 4.0, which triggers an immediate BannerUpdate.
	/// </summary>
	private float                           m_Now = -1.0f;              // フレーム経過時間算出用。常に現在時刻を取得します
	/// <summary>
	/// Refresh timer. Update calls BannerUpdate once it reaches 1 s and then zeroes it.
	/// </summary>
	private float                           m_TimeSpan = 0f;            // バナーなどをアップデートします
	private float                           m_RotationTimeSpan = 0f;     // バナーなどをアップデートします
	/// <summary>
	/// Set once by InitScrollBanner, so the strip is rebuilt only on the first page init of this
	/// component. BannerUpdate does nothing while it is false.
	/// </summary>
	private bool                            _InitBannerScroll = false;  // バナースクロール初期化フラグ

	/// <summary>
	/// Placeholder text put back into the input label on init and after a successful write.
	/// </summary>
	private string 							_RegisteredBBS = "コメントを入力してください";				// 登録した掲示板文字列
	
	/// <summary>
	/// When true, the login bonus path runs even if LoginBonusController.UpdateCheck reports
	/// nothing due.
	/// </summary>
	private bool							_IsDebugMode = false;
	/// <summary>
	/// Day number used for the locally built bonus. It goes up by one each time the offline branch
	/// runs: 32, 33, and so on.
	/// </summary>
	private int 							_DebugDay = 32;
	/// <summary>
	/// Year 2000 marks "never read". PostReadAllBbsData throttles requests only once a read has
	/// stored a later time.
	/// </summary>
	private System.DateTime 								_BBSLastupdateTime = new System.DateTime(2000, 1, 1);		// 掲示板の最終アップデート	
    
    //-----------------------------------------------------------------------------------------------
    // Start関数、基本はInspector上で設定
    //-----------------------------------------------------------------------------------------------
    void Start ()
	{
        // Cached for the isDragging check in Update, which runs every frame and reads it with no
        // null check.
        m_UIScrollView = _BannerScrollRoot.GetComponent<UIScrollView>();
	}
	
	//-----------------------------------------------------------------------------------------------
	// ページ出現
	//-----------------------------------------------------------------------------------------------
	public override void BeginPageIn (WinMoniker thisMoniker)
	{
		// Entering the page on the way back from battle clears the flag and skips all setup, so
		// the page keeps its previous state.
		if (StageLoader.enterBattleScene) {
            StageLoader.enterBattleScene = false;
			return;//帰り専用
		}

		// The bonus path disables _TBInputManager so the page underneath takes no input while the
		// window is shown.
		if (_IsDebugMode || LoginBonusController.UpdateCheck()) {
			
			_TBInputManager.gameObject.SetActive(false);
			
			// Online, the window is created in a loading state and stays in it until the login
			// bonus response arrives.
			if (MenuNetworkManager.IsOnline) {
				// ログインボーナスのウィンドウのインスタンス処理
				_LoginInstance = Util.Instantiate( _LoginBonusPrefb, null );			
				_LoginInstance.GetComponent<LoginBonusController>().InitLoadingView();

				// The server's last_update_at is saved before anything else. A non-null
				// daily_bonus opens the window; otherwise the window is destroyed and the page
				// initialised directly.
				MenuNetworkManager.PostLoginBonus(this.gameObject, new JsonRpc.OnLogin( (JsonRpc.LoginRes res) =>
					{
						TempSavaDataManager.SaveLoginBonusLastupdate(res.last_update_at);
						
						// 表示するかの判定
						if ( 	null != res.login_bonus.daily_bonus
						)
						{
							_LoginInstance.GetComponent<LoginBonusController>().OpenView(this.gameObject, res.login_bonus);
						}
						else
						{
							if ( null != _LoginInstance ) {
								GameObject.Destroy( _LoginInstance );
								_LoginInstance = null;
							}

							InitializePage();

							print("***** Daily Bounus 受け取り済みです。" + res.last_update_at);
					 	}
					}));
			}
			else {		

				// ログインボーナスのウィンドウのインスタンス処理
				_LoginInstance = Util.Instantiate( _LoginBonusPrefb, null );
			
				// デバッグ動作
				var tResult = new LoginBonus();
				// Builds a bonus locally: daily day _DebugDay and a two-slot special_bonus array
				// with only slot 0 filled, as day 1, id 1.
				tResult.daily_bonus = new LoginBonusItem();
				tResult.daily_bonus.day = _DebugDay;
				tResult.special_bonus = new LoginBonusItem[2];
				tResult.special_bonus[0] = new LoginBonusItem();
				tResult.special_bonus[0].day = 1;
				tResult.special_bonus[0].id = 1;
				
				// Advances the day so the next offline pass shows the following day.
				_DebugDay++;
				
				_LoginInstance.GetComponent<LoginBonusController>().OpenView(this.gameObject, tResult);
				
				//　最終日付を設定します
				System.DateTime date = System.DateTime.UtcNow.Add(new System.TimeSpan(9, 0, 0));
				// Stores the current UTC time shifted forward nine hours, in "yyyy-MM-dd HH:mm:ss"
				// format, under login_bonus_lastupdate, and saves PlayerPrefs right away.
				PlayerPrefs.SetString("login_bonus_lastupdate", date.ToString("yyyy-MM-dd HH:mm:ss"));
				PlayerPrefs.Save();
			}
		}
		else {			
			// With no bonus due, the page is set up at once and the reward checker coroutine is
			// started on this object.
			InitializePage();
			
			AutoWorkingManager.StartCoroutine_RewardChecker(this.gameObject);
		}
	}

	//-----------------------------------------------------------------------------------------------
	// ページ移行開始(処理無し)
	//-----------------------------------------------------------------------------------------------
	public override void EndPageIn (WinMoniker thisMoniker)
	{
	}
		
	//-----------------------------------------------------------------------------------------------
	// ページ退場
	//-----------------------------------------------------------------------------------------------
	public override void BeginPageOut (WinMoniker thisMoniker)
	{
        // Records this page as the previous moniker before the transition away.
        MenuGameData.GetInstance().PrevMoniker = thisMoniker;

		// ログインボーナス終了処理
		if ( null != _LoginInstance ) {
			// Destroys a login bonus window still open at page exit so it does not outlive the
			// page.
			GameObject.Destroy( _LoginInstance );
			_LoginInstance = null;
		}
	}


    //-----------------------------------------------------------------------------------------------
    // ページアウト処理
    //  CamaListViewだけは一応消しておく
    //-----------------------------------------------------------------------------------------------
	public override void EndPageOut (WinMoniker thisMoniker)
	{
        // Empties the board list's scroll area and stock before hiding it; InitializePage
        // reactivates and resizes it.
        m_CameraListView.DeleteScrollArea();
        m_CameraListView.DeleteStock();

		_UIRoot.SetActive(false);
        m_CameraListView.gameObject.SetActive(false);
	}
    //-----------------------------------------------------------------------------------------------
	// ログインページ中断処理
	//-----------------------------------------------------------------------------------------------
	void OnCloseLoginBonus()
	{
		// ログインボーナス終了処理
		if ( null != _LoginInstance ) {
			// Removes the bonus window, restores the input disabled in BeginPageIn, then runs the
			// same setup as the no-bonus path.
			GameObject.Destroy( _LoginInstance );
			_LoginInstance = null;
		}

		_TBInputManager.gameObject.SetActive(true);
		
        InitializePage();
    }

	//-----------------------------------------------------------------------------------------------
	// 初期化処理
	//-----------------------------------------------------------------------------------------------
	void InitializePage()
	{

		// Resets every element to a known state synchronously, then hands the network and icon
		// work to LoadDelayObjects. Each label is null-checked on its own, so any label may be
		// left unset in the Inspector.
		Debug.Log("BBsListView.InitializePage()");
        if (_PlayerName != null)
        {
            _PlayerName.text = Player.name;
        }
        if (_PlayerID != null)
        {
            _PlayerID.text = Player.cuid.ToString();
        }
        if (_FriendCount != null)
        {
            _FriendCount.text = MenuGameData.GetInstance().FriendIDs.Count.ToString();
        }
        if (_MaxFriendCount != null)
        {
            // The friend cap comes from the master row for the user's current level.
            MstUserLevelExp.Param  mst = MstUserLevelExp.instance.Search(Player.user.level);
            _MaxFriendCount.text = mst.maxFriend.ToString();
        }

        _SyncFooterButton.EnableHighlight();
        
        // Shows the empty card first so a previous leader's card does not linger while LoadCard
        // runs; OnLoadCard replaces it only with a non-null result.
        m_PlayerCard.IconData = IconManager.GetInstance().m_EmptyCard;
        
        Unit unit = null;
        if (Player.user != null)
        {
        	// The leader is looked up only when user data exists, so with no user the empty card
        	// stays.
        	unit = Player.SearchUnit(Player.user.leader_unit_id);
        }
        if (unit != null)
        {
        	MstUnit.Param param = MstUnit.instance.Search(unit.mst_id);
            // The card resource uses the master row's model when it is non-zero, and otherwise the
            // unit's own master id.
            IconManager.GetInstance().LoadCard(ResourceNames.ModelCard((param.model != 0) ? (param.model) :
                                                    param.id), string.Empty, OnLoadCard);
        }

		// Hides all five slots and blanks their icons. Only slots whose icon later loads are
		// shown, so with fewer favourites the remaining slots stay hidden.
		_PickupUnit1.transform.parent.gameObject.SetActive(false);
		_PickupUnit2.transform.parent.gameObject.SetActive(false);
		_PickupUnit3.transform.parent.gameObject.SetActive(false);
		_PickupUnit4.transform.parent.gameObject.SetActive(false);
		_PickupUnit5.transform.parent.gameObject.SetActive(false);
			
        _PickupUnit1.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
        _PickupUnit2.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
        _PickupUnit3.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
        _PickupUnit4.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
        _PickupUnit5.IconData = IconManager.GetInstance().m_EmptyUnitIcon;

        m_CameraListView.gameObject.SetActive(true);
        // Sized from the locally held board data before the fresh read in LoadDelayObjects.
        m_CameraListView.ResetScrollArea(Player.bbsData.Count);

        _UIRoot.SetActive(true);
        
        
        // Restores the placeholder text and cycles the write button.
        ResetBBSInput(_RegisteredBBS);

        // Cleared before LoadDelayObjects appends, so id positions line up with slot numbers.
        _PickUpUnitIDs.Clear();

        _TBSwipe.enabled = true;
        
        // Started by name so that OnDestroy can stop it by the same name.
        StartCoroutine("LoadDelayObjects");
    }
    
    //-----------------------------------------------------------------------------------------------
    // プレイヤーカード読み込みコールバック
    //-----------------------------------------------------------------------------------------------
    void OnLoadCard(IconDataRef iconData)
    {
    	// A null result leaves the empty card in place.
    	if (iconData != null) {
            m_PlayerCard.IconDataRef = iconData;
        }
    }
    

    //-----------------------------------------------------------------------------------------------
	// 破棄処理
	//-----------------------------------------------------------------------------------------------
	void OnDestroy()
	{
        // Drops the icon references and passes each load callback to DelegateUnlink, so no pending
        // load is left pointing at this component.
        m_PlayerCard.IconDataRef = null;
        IconManager.GetInstance().DelegateUnlink(OnLoadCard);
		
		GameObject.DestroyObject( _BannerInstance );

        _PickupUnit1.IconDataRef = null;
        _PickupUnit2.IconDataRef = null;
        _PickupUnit3.IconDataRef = null;
        _PickupUnit4.IconDataRef = null;
        _PickupUnit5.IconDataRef = null;
        
        IconManager.GetInstance().DelegateUnlink(OnLoadIcon1);
        IconManager.GetInstance().DelegateUnlink(OnLoadIcon2);
        IconManager.GetInstance().DelegateUnlink(OnLoadIcon3);
        IconManager.GetInstance().DelegateUnlink(OnLoadIcon4);
        IconManager.GetInstance().DelegateUnlink(OnLoadIcon5);

        // Stops the staged loader if the object is destroyed partway through its waits.
        StopCoroutine("LoadDelayObjects");
	}
    
	//-----------------------------------------------------------------------------------------------
	// ローダー
	//-----------------------------------------------------------------------------------------------
	IEnumerator LoadDelayObjects()
    {
        // Stages run at about 0.5 s (board read), 1.0 s (banner strip) and 1.5 s (notice board,
        // unit picks, news check).
        yield return new WaitForSeconds(0.5f);
        PostReadAllBbsData();
        
        
        yield return new WaitForSeconds(0.5f);
        InitScrollBanner();

        yield return new WaitForSeconds(0.5f);
		MenuAsyncTransManager.UpdateElectricNoticeBoard(true);
       

        // Fisher–Yates shuffle: n walks from Count-1 down to 1, and item n is swapped with a
        // random index from 0 to n. For three units, n=2 swaps with k in 0..2, then n=1 swaps with
        // k in 0..1.
        List<Unit> partyUnits = UnitManager.GetFavoriteUnits();

		System.Random rng = new System.Random();  
		int n = partyUnits.Count;  

		while (n > 1) 
		{  
	        n--;  
	        int k = rng.Next(n + 1);  
	        Unit tmp = partyUnits[k];  
	        partyUnits[k] = partyUnits[n];  
	        partyUnits[n] = tmp;
		}
        
        
        // 現在装備しているなら表示する
        if (partyUnits.Count > 0)
        {
            // Slots are filled from the front of the shuffled list, and the unit id is recorded in
            // the same order as the icon request. With two favourites, only slots 1 and 2 are
            // requested and _PickUpUnitIDs holds two ids.
            IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(partyUnits[0].mst_id), string.Empty, OnLoadIcon1);
            _PickUpUnitIDs.Add(partyUnits[0].id);
        }
        
        if (partyUnits.Count > 1)
        {
            IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(partyUnits[1].mst_id), string.Empty, OnLoadIcon2);
            _PickUpUnitIDs.Add(partyUnits[1].id);
        }
        
        if (partyUnits.Count > 2)
        {
            IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(partyUnits[2].mst_id), string.Empty, OnLoadIcon3);
            _PickUpUnitIDs.Add(partyUnits[2].id);
        }
        
        if (partyUnits.Count > 3)
        {
            IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(partyUnits[3].mst_id), string.Empty, OnLoadIcon4);
            _PickUpUnitIDs.Add(partyUnits[3].id);
        }
        
        if (partyUnits.Count > 4)
        {
            IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(partyUnits[4].mst_id), string.Empty, OnLoadIcon5);
            _PickUpUnitIDs.Add(partyUnits[4].id);
        }
	
		// The news view is checked only after every other stage has been started.
		OpenWebViewUpdateNews();  
	}
	
	//-----------------------------------------------------------------------------------------------
	// 掲示板を読み取ります
	//-----------------------------------------------------------------------------------------------
    private void PostReadAllBbsData()
	{          
        // Requires online mode and a valid user id; otherwise the locally held board data stays as
        // shown.
        if (MenuNetworkManager.IsOnline == false || Player.user == null || Player.user.id <= 0) {
            return;
		}

        // Uses the same UTC-plus-nine-hours clock that is stored in _BBSLastupdateTime, so the two
        // can be subtracted.
        DateTime date = System.DateTime.UtcNow.Add(new System.TimeSpan(9, 0, 0));			
		
		// After the first successful read, any call within a minute is skipped. For example, a
		// read at 12:00:30 followed by a call at 12:01:10 gives 0.67 minutes and returns.
		if ( 2000 < _BBSLastupdateTime.Year ) {
	        TimeSpan timeSpan = date - _BBSLastupdateTime;
	        // Prints only the seconds component of the span, not its total.
	        print("timeSpan.Seconds " + timeSpan.Seconds);
			if ( 1 > timeSpan.TotalMinutes ) {
				print("bbs not update ");
				return;
			}
	    }
		
		// The response is applied only while the board list component is enabled. If it is
		// disabled, the time is not recorded, so the next call sends the request again.
		MenuNetworkManager.PostReadBBS(this.gameObject, Player.user.id, (res_) =>
        {
			if ( m_CameraListView.enabled ) {
				_BBSLastupdateTime = date;
			
	            m_CameraListView.ResetScrollArea(Player.bbsData.Count);
	            m_CameraListView.ContentUpdate();
	            m_CameraListView.draggableCamera.OnScrollBar();
			}
        });
	}
	
    /// <summary>
    /// Copies field by field into an existing object, so a banner holding dst sees the new values
    /// while reference identity is kept.
    /// </summary>
    private void GachalistCopy(Gachalist src, Gachalist dst)
    {
        dst.id = src.id;
        dst.group_id = src.group_id;
        dst.name = src.name;
        dst.gacha_type = src.gacha_type;
        dst.use_type = src.use_type;
        dst.use_item_id = src.use_item_id;
        dst.use_count = src.use_count;
        dst.number_of_times = src.number_of_times;
        dst.gauge_valid = src.gauge_valid;
        dst.start_at = src.start_at;
        dst.end_at = src.end_at;
        dst.img_url = src.img_url;
        dst.detail_url = src.detail_url;
        dst.banner_url = src.banner_url;
        dst.banner_visible = src.banner_visible;
        dst.discription = src.discription;
        dst.gauge_max = src.gauge_max;
        dst.gauge_now = src.gauge_now;
    }
    
    /// <summary>
    /// Copies notice fields into an existing object so its identity survives a refresh.
    /// </summary>
    private void BannerListCopy(BannerList src, BannerList dst)
    {
        dst.id = src.id;
        dst.name = src.name;
        dst.group = src.group;
        dst.img_url = src.img_url;
        dst.detail_url = src.detail_url;
        dst.start_at = src.start_at;
        dst.end_at = src.end_at;
        dst.type_url = src.type_url;
        dst.mst_world_id = src.mst_world_id;
    }

    private void SetGachaBannerData(Gachalist[] _data)
    {
        // First pass collects distinct group ids in order of first appearance, hidden entries
        // included. For example, groups 3, 5, 3, 7 give 3, 5, 7.
        _GachaListGroupID.Clear();
        foreach (Gachalist data in _data) {
            if (_GachaListGroupID.Exists(it => it == data.group_id) == false) {
                _GachaListGroupID.Add(data.group_id);
            }
        }

        var gachaLists = new List<Gachalist>();
        foreach (var data in _data) {
            // Second pass skips hidden entries and keeps one entry per group with the smallest id;
            // on equal ids the later entry wins. For example, ids 12 then 9 in group 5 keep 9.
            if (data.banner_visible == 0) {
                continue;
            }
            
            int index = gachaLists.FindIndex(it => it.group_id == data.group_id);
            if (index < 0) {
                gachaLists.Add(data);
            } else {
                if (data.id <= gachaLists[index].id) {
                    gachaLists[index] = data;
                }
            }
        }
        
        // Third pass rebuilds _GachaList in selection order, reusing the previous object for the
        // same group_id, so existing banners stay reference-equal; new groups get new objects.
        var gacha_list = _GachaList;
        _GachaList = new List<Gachalist>();
        foreach (var it in gachaLists) {
            int index = gacha_list.FindIndex(it2 => it2.group_id == it.group_id);
            Gachalist gachalist;
            if (index < 0) {           
                gachalist = new Gachalist();
            } else {
                gachalist = gacha_list[index];
            }
            GachalistCopy(it, gachalist);
            _GachaList.Add(gachalist);
        }
    }

    private void SetNoticeBannerData(BannerList[] _data)
    {
        // Rebuilds the notice list in response order, dropping entries with a negative group and
        // reusing the previous object that has the same id.
        var list = _NoticeList;
        _NoticeList = new List<BannerList>();
        foreach (var it in _data) {
            if (it.group < 0) {
                continue;
            }
            int index = list.FindIndex(it2 => it2.id == it.id);
            BannerList noticeBannerList;
            if (index < 0) {           
                noticeBannerList = new BannerList();
            } else {
                noticeBannerList = list[index];
            }
            BannerListCopy(it, noticeBannerList);
            _NoticeList.Add(noticeBannerList);
        }
    }
    
    //-----------------------------------------------------------------------------------------------
    // スクロールバー 
    //-----------------------------------------------------------------------------------------------
    private void InitScrollBanner() {
        // Runs once per component lifetime; later page inits keep the existing strip and rely on
        // BannerUpdate to refresh it.
        if (_InitBannerScroll) {
            return;
        }

        _InitBannerScroll = true;
        // Destroys any banner objects and empties all four lists before rebuilding.
        foreach (var it in _OpenGachaBanner) {
            Destroy(it.gameObject);
        }
        foreach (var it in _OpenEventBanner) {
            Destroy(it.gameObject);
        }
        foreach (var it in _ClosedEventBanner) {
            Destroy(it.gameObject);
        }
        foreach (var it in _OpenNoticeBanner) {
            Destroy(it.gameObject);
        }
        _OpenGachaBanner.Clear();
        _OpenEventBanner.Clear();
        _ClosedEventBanner.Clear();
        _OpenNoticeBanner.Clear();

		
        if (Player.offline) {
			Debug.Log("OFFLINE_MODE:ガチャバナー設定");
            // Offline, gacha data is built from the master list, mapping only name, banner, group,
            // visibility and time fields, and then passed through the same selection as online
            // data.
            var offlineGachaList = new Gachalist[MstGachaList.instance.list.Count];
            int i = 0;
            foreach (var mst in MstGachaList.instance.list) {
                Gachalist gachalist = new Gachalist();
                gachalist.name = mst.name;
                gachalist.banner_url = mst.bannerUrl;
                gachalist.group_id = mst.mstGachaSeriesId;
                gachalist.banner_visible = mst.bannerVisible;
                gachalist.start_at = mst.startAt;
                gachalist.end_at = mst.endAt;
                offlineGachaList[i] = gachalist;
                i++;
            }
            
            SetGachaBannerData(offlineGachaList);
        } else {
            // Online, the gacha request and then the banner request run in a chain, and
            // BannerUpdate runs after each result so banners appear as soon as their data arrives.
            if (JsonRpc.instance != null) {
                MenuNetworkManager.PostGachaInfo(this.gameObject, res1 => {
                    SetGachaBannerData(res1.gacha_list);
                    BannerUpdate();
                    
                    MenuNetworkManager.PostBannerTop(this.gameObject, res2 => {
                        SetNoticeBannerData(res2.banner_list);
                        BannerUpdate();
                    });
                });
            }
        }
        // Runs immediately with whatever the data lists already hold; online results update the
        // strip later through the callbacks.
        BannerUpdate();
        
		var uiCenterOnChild = _BannerScrollRoot.GetComponent<UICenterOnChild>();
        if (uiCenterOnChild != null) {
        	uiCenterOnChild.CenterOn(null);
        }
	}

	private void BannerUpdate()
	{	
		// Does nothing until InitScrollBanner has run, including when Update calls it earlier.
		if (!_InitBannerScroll) {
            return;
        }
		// 現時刻の取得
		var timeOffset = DateTimeOffset.UtcNow;
		
		// Each removal pass walks backwards so RemoveAt does not skip elements. A gacha banner is
		// dropped when its data object is no longer current for its group, or when it falls
		// outside the window that the add pass below requires.
		for (int n = _OpenGachaBanner.Count - 1; 0 <= n; n--) {
			Gachalist gacha = _OpenGachaBanner[n].GetGachalist();
			if (!object.ReferenceEquals(gacha, _GachaList.Find(it => it.group_id == gacha.group_id))
			||	0 >= PlayerUtils.ServerTimeSpan(gacha.start_at, timeOffset)
			||	0 <= PlayerUtils.ServerTimeSpan(gacha.end_at, timeOffset)) {
				Destroy(_OpenGachaBanner[n].gameObject);
				_OpenGachaBanner.RemoveAt(n);
			}
		}
		
		for (int n = _OpenEventBanner.Count - 1; 0 <= n; n--) {
			MstEvent.Param mst = _OpenEventBanner[n].GetMstEvent();
			// An event banner is dropped when its master row has been replaced, as checked by
			// reference after Search, or when it falls outside the start–end window.
			if (!object.ReferenceEquals(mst, MstEvent.instance.Search(mst.id))
			||	0 >= PlayerUtils.ServerTimeSpan(mst.startAt, timeOffset)
			||	0 <= PlayerUtils.ServerTimeSpan(mst.endAt, timeOffset)) {
				Destroy(_OpenEventBanner[n].gameObject);
				_OpenEventBanner.RemoveAt(n);
			}
		}
		
		for (int n = _ClosedEventBanner.Count - 1; 0 <= n; n--) {
			MstEvent.Param mst = _ClosedEventBanner[n].GetMstEvent();
			// Closed event banners use the endAt to expiresAt window instead.
			if (!object.ReferenceEquals(mst, MstEvent.instance.Search(mst.id))
			||	0 >= PlayerUtils.ServerTimeSpan(mst.endAt, timeOffset)
			||	0 <= PlayerUtils.ServerTimeSpan(mst.expiresAt, timeOffset)) {
				Destroy(_ClosedEventBanner[n].gameObject);
				_ClosedEventBanner.RemoveAt(n);
			}
		}
		
		for (int n = _OpenNoticeBanner.Count - 1; 0 <= n; n--) {
			BannerList list = _OpenNoticeBanner[n].GetBannerList();
			// A notice banner is dropped when its data object is no longer the one in _NoticeList
			// for its id, or when it falls outside its window.
			if (!object.ReferenceEquals(list, _NoticeList.Find(it => it.id == list.id))
			||	0 >= PlayerUtils.ServerTimeSpan(list.start_at, timeOffset)
			||	0 <= PlayerUtils.ServerTimeSpan(list.end_at, timeOffset)) {
				Destroy(_OpenNoticeBanner[n].gameObject);
				_OpenNoticeBanner.RemoveAt(n);
			}
		}
		

        // insertIndex is the next slot in source order. A banner that already exists is swapped
        // into that slot, and a new one is inserted there. For example, data [A,B] with open [B,A]
        // swaps A from index 1 to 0, giving [A,B], and then B swaps with itself.
        int insertIndex = 0;
        foreach (Gachalist data in _GachaList) {
			if ( 0 < PlayerUtils.ServerTimeSpan(data.start_at, timeOffset)
			&&	0 > PlayerUtils.ServerTimeSpan(data.end_at, timeOffset)) {
				int index = _OpenGachaBanner.FindIndex(it => object.ReferenceEquals(it.GetGachalist(), data));
				if (0 <= index) {
					GachaLinkBanner swap = _OpenGachaBanner[insertIndex];
					_OpenGachaBanner[insertIndex] = _OpenGachaBanner[index];
					_OpenGachaBanner[index] = swap;
				}
				else {
					Debug.Log(" バナー用情報　:" + data.name + " | URL:" + data.banner_url);			
					
					GameObject obj = Util.Instantiate(_GachaBannerPrefb, _BannerScrollRoot.transform);
					GachaLinkBanner banner = obj.GetComponent<GachaLinkBanner>();
					_OpenGachaBanner.Insert(insertIndex, banner);
					banner.Init(_TBSwipe, data, this.gameObject, "OnGachaLinkBannerClicked");
				}
                insertIndex++;
			}
		}
		

        // Both event sections are built only once stage 10020 is cleared or the game runs offline.
        if ((PlayerManager.IsStageCleared(10020) || Player.offline) )
        { 
            insertIndex = 0;
            
            foreach (MstEvent.Param mst in MstEvent.instance.list)
            {	
				if (		0 < PlayerUtils.ServerTimeSpan(mst.startAt, timeOffset)
					&&	0 > PlayerUtils.ServerTimeSpan(mst.endAt, timeOffset)) {
					int index = _OpenEventBanner.FindIndex(it => object.ReferenceEquals(it.GetMstEvent(), mst));
					if (0 <= index) {
						EventLinkBanner swap = _OpenEventBanner[insertIndex];
						_OpenEventBanner[insertIndex] = _OpenEventBanner[index];
						_OpenEventBanner[index] = swap;
					}
					else {
						GameObject obj = Util.Instantiate(_EventBannerPrefb, _BannerScrollRoot.transform);
						EventLinkBanner banner = obj.GetComponent<EventLinkBanner>();
						_OpenEventBanner.Insert(insertIndex, banner);
						// Open events are initialised with true and closed events with false. Both
						// notify _MyRoomTop through OnAdvanceMapClick.
						banner.Init(_TBSwipe, mst, true, _MyRoomTop, "OnAdvanceMapClick");
					}
					insertIndex++;
				}
			}
			
			insertIndex = 0;
			
			foreach (MstEvent.Param mst in MstEvent.instance.list)
			{
				if (		0 < PlayerUtils.ServerTimeSpan(mst.endAt, timeOffset)
					&&	0 > PlayerUtils.ServerTimeSpan(mst.expiresAt, timeOffset)) {
					int index = _ClosedEventBanner.FindIndex(it => object.ReferenceEquals(it.GetMstEvent(), mst));
					if (0 <= index) {
						EventLinkBanner swap = _ClosedEventBanner[insertIndex];
						_ClosedEventBanner[insertIndex] = _ClosedEventBanner[index];
						_ClosedEventBanner[index] = swap;
					}
					else {
						GameObject obj = Util.Instantiate(_EventBannerPrefb, _BannerScrollRoot.transform);
						EventLinkBanner banner = obj.GetComponent<EventLinkBanner>();
						_ClosedEventBanner.Insert(insertIndex, banner);
						banner.Init(_TBSwipe, mst, false, _MyRoomTop, "OnAdvanceMapClick");
					}
					insertIndex++;
				}
			}
			
        }
        
        insertIndex = 0;
		foreach (BannerList data in _NoticeList) {
			if (0 < PlayerUtils.ServerTimeSpan(data.start_at, timeOffset)
			&&	0 > PlayerUtils.ServerTimeSpan(data.end_at, timeOffset)) {
				int index = _OpenNoticeBanner.FindIndex(it => object.ReferenceEquals(it.GetBannerList(), data));
				if (0 <= index) {
					NoticeLinkBanner swap = _OpenNoticeBanner[insertIndex];
					_OpenNoticeBanner[insertIndex] = _OpenNoticeBanner[index];
					_OpenNoticeBanner[index] = swap;
				} else {
					GameObject obj = Util.Instantiate(_NoticeBannerPrefb, _BannerScrollRoot.transform);
		            NoticeLinkBanner banner = obj.GetComponent<NoticeLinkBanner>();
		            _OpenNoticeBanner.Insert(insertIndex, banner);
		            print("NoticeLinkBanner: " + data.id + "/" + data.group + "/" + data.name + "/" + data.detail_url + " /" + data.type_url);
		            // type_url chooses which handler on this object the banner calls: 1 shop, 2
		            // item exchange, 3 arena, 4 baggage room, and any other value the detail web
		            // view.
		            if( data.type_url == 1 ){
		                banner.Init(_TBSwipe, data, this.gameObject, "OnNoticeLinkBannerShopClicked");
		            }
		            else if( data.type_url == 2 ){
		                banner.Init(_TBSwipe, data, this.gameObject, "OnNoticeLinkBannerItemExchangeClicked");
		            }
		            else if( data.type_url == 3 ){
		                banner.Init(_TBSwipe, data, this.gameObject, "OnNoticeLinkBannerArenaClicked");
		            }
		            else if( data.type_url == 4 ){
		                banner.Init(_TBSwipe, data, this.gameObject, "OnNoticeLinkBannerBaggageRoomClicked");
		            }
		            else{
		                banner.Init(_TBSwipe, data, this.gameObject, "OnNoticeLinkBannerClicked");
		            }
		    	}
                insertIndex++;
			}
		}
		
		// Lays the banners out at x = 540 × position in this order: notices with group ≤ 0, gacha,
		// group 1 notices, open events, group 2 notices, closed events, group ≥ 3 notices. For
		// example, one group 0 notice and two gacha banners sit at 0, 540 and 1080.
		int pos = 0;
		foreach (var it in _OpenNoticeBanner) {
			if (it.GetBannerList().group <= 0) {
				it.transform.localPosition = new Vector3(540 * pos++, 0, 0);
			}
		}
		foreach (var it in _OpenGachaBanner) {
			it.transform.localPosition = new Vector3(540 * pos++, 0, 0);
		}
		foreach (var it in _OpenNoticeBanner) {
			if (it.GetBannerList().group == 1) {
				it.transform.localPosition = new Vector3(540 * pos++, 0, 0);
			}
		}
		foreach (var it in _OpenEventBanner) {
			it.transform.localPosition = new Vector3(540 * pos++, 0, 0);
		}
		foreach (var it in _OpenNoticeBanner) {
			if (it.GetBannerList().group == 2) {
				it.transform.localPosition = new Vector3(540 * pos++, 0, 0);
			}
		}
		foreach (var it in _ClosedEventBanner) {
			it.transform.localPosition = new Vector3(540 * pos++, 0, 0);
		}
		foreach (var it in _OpenNoticeBanner) {
			if (it.GetBannerList().group >= 3) {
				it.transform.localPosition = new Vector3(540 * pos++, 0, 0);
			}
		}
	}


	private void BannerScroll()
	{
		// Centers the banner one slot (540) to the right of the centered one, searching notices,
		// gacha, open events and closed events. If there is none, or nothing is centered, it wraps
		// back to the banner at x = 0.
		var uiCenterOnChild = _BannerScrollRoot.GetComponent<UICenterOnChild>(); 
        if (uiCenterOnChild != null) {
			GameObject nextBanner = null;
			GameObject wrapBanner = null;
			if( null != uiCenterOnChild.centeredObject ){
				foreach (var it in _OpenNoticeBanner) {
					Vector3 scroll_pos = uiCenterOnChild.centeredObject.transform.localPosition;
					// Exact float equality relies on BannerUpdate placing banners at integer
					// multiples of 540.
					if (scroll_pos.x + 540 == it.gameObject.transform.localPosition.x ) {
						nextBanner = it.gameObject;
					}
				}
				foreach (var it in _OpenGachaBanner) {
					Vector3 scroll_pos = uiCenterOnChild.centeredObject.transform.localPosition;
					if (scroll_pos.x + 540 == it.gameObject.transform.localPosition.x ) {
						nextBanner = it.gameObject;
					}
				}
				foreach (var it in _OpenEventBanner) {
					Vector3 scroll_pos = uiCenterOnChild.centeredObject.transform.localPosition;
					if (scroll_pos.x + 540 == it.gameObject.transform.localPosition.x ) {
						nextBanner = it.gameObject;
					}
				}
				foreach (var it in _ClosedEventBanner) {
					Vector3 scroll_pos = uiCenterOnChild.centeredObject.transform.localPosition;
					if (scroll_pos.x + 540 == it.gameObject.transform.localPosition.x ) {
						nextBanner = it.gameObject;
					}
				}
			}
			// 左側にクロールしたパターン
			foreach (var it in _OpenNoticeBanner) {
				Vector3 left_scroll_pos = it.gameObject.transform.localPosition;

				if (left_scroll_pos.x == 0 ) {
					wrapBanner = it.gameObject;
				}
			}
			foreach (var it in _OpenGachaBanner) {
				Vector3 left_scroll_pos = it.gameObject.transform.localPosition;

				if (left_scroll_pos.x == 0 ) {
					wrapBanner = it.gameObject;
				}
			}
			foreach (var it in _OpenEventBanner) {
				Vector3 left_scroll_pos = it.gameObject.transform.localPosition;

				if (left_scroll_pos.x == 0 ) {
					wrapBanner = it.gameObject;
				}
			}
			foreach (var it in _ClosedEventBanner) {
				Vector3 left_scroll_pos = it.gameObject.transform.localPosition;

				if (left_scroll_pos.x == 0 ) {
					wrapBanner = it.gameObject;
				}
			}
			if (null != nextBanner) {
				uiCenterOnChild.CenterOn(nextBanner.transform);
			} else if (null != wrapBanner) {
				uiCenterOnChild.CenterOn(wrapBanner.transform);
			}
        }
	}
	
	
	//-----------------------------------------------------------------------------------------------
	// 経過時間取得
	//-----------------------------------------------------------------------------------------------
    void Update()
    {
		// Real time is used, so time scaling does not affect the timers. Max keeps a backwards
		// step from subtracting.
		float now = Time.realtimeSinceStartup;
		m_TimeSpan += Mathf.Max(0.0f, now - m_Now);
		m_RotationTimeSpan += Mathf.Max(0.0f, now - m_Now);
		m_Now = now;
		
		// While the user drags, both timers are held at zero, so a refresh or a rotation can
		// happen only after dragging stops.
		if (m_UIScrollView.isDragging)		// NGUI標準のドラッグ中を調べる
		{
			m_TimeSpan = 0.0f;
			m_RotationTimeSpan = 0.0f;
		}
		// Refreshes banner visibility at most once per second of non-dragging time.
		if (1.0f <= m_TimeSpan) {
			m_TimeSpan = 0.0f;
			BannerUpdate();
		}
		// Moves the strip on after ROTATION_BANNER seconds with no dragging.
		if (ROTATION_BANNER <= m_RotationTimeSpan) {
			m_RotationTimeSpan = 0.0f;
			BannerScroll();
		}
    }
	
	//-----------------------------------------------------------------------------------------------
	// ボタンスロット
	//-----------------------------------------------------------------------------------------------
    public void OnBBSWriting()
    {
        // Uses the same online and user guard as the board read.
        if (MenuNetworkManager.IsOnline == false || Player.user == null || Player.user.id <= 0) {
            print("not writing.");
            return;
        }

        // An empty value shows an input error. Otherwise a confirmation dialog shows the label
        // text and is given this object as its receiver.
        if (string.IsNullOrEmpty(_InputBBS.value)) {
            MessageDialogSimple.instance.BeginOpenOK("入力エラー","コメントを入力してください",0.15f,null,string.Empty);
        } else {
            MessageDialog.CreateInstance("prefabs/BBSRequestDialog").
                BeginOpen("確認", _InputBBS.label.text, 0.2f, this.gameObject, string.Empty, string.Empty);
        }
    }
	
	//-----------------------------------------------------------------------------------------------
	// 途中でボタンを隠す
	//-----------------------------------------------------------------------------------------------
    public void OnChageBBSInput()
    {
        // Sends the current label text through ResetBBSInput, which cycles the write button.
        ResetBBSInput(_InputBBS.label.text);
    }
	
	//-----------------------------------------------------------------------------------------------
	// 書き込みボタン隠しなどた処理
	//-----------------------------------------------------------------------------------------------
    void ResetBBSInput(string newText)
    {
        // Setting the button inactive and then active in the same call runs its disable and enable
        // handlers.
        _InputBBS.label.text = newText;
        _ButtonWriting.SetActive(false);
        
        _ButtonWriting.SetActive(true);
    }

    //-----------------------------------------------------------------------------------------------
    // 掲示板のクリック
    //-----------------------------------------------------------------------------------------------
    public void OnBBSViewClick(BBSListContent sender)
    {

    }

    void OnEndFadeOut()
    {
        print("+++++ OnEndFadeOut");
    }

    public void OnOldMenu()
    {
        SceneFade.instance.ChangeScene("Menu");
    }

    public void OnMissionClicked()
    {
	   // Acts as a toggle: if the mission view is open, it is closed; otherwise the mission list
	   // opens.
	   if (_MissionView.gameObject.activeSelf) {
	   		_MissionView.OnBackHomeClicked();
	   } else {
	   	
		    // If either saved key differs from the player's mission-cleared value, both keys are
		    // overwritten with that value and saved before opening.
		    if ( PlayerPrefs.GetString("update_mission_cleared_at", "").CompareTo(Player.user_update_mission_cleared_at()) != 0
		    || PlayerPrefs.GetString("update_mission_cleared_at_eff", "").CompareTo(Player.user_update_mission_cleared_at()) != 0){
		        PlayerPrefs.SetString("update_mission_cleared_at", Player.user_update_mission_cleared_at());
		        PlayerPrefs.SetString("update_mission_cleared_at_eff", Player.user_update_mission_cleared_at());
		        PlayerPrefs.Save();
		    }
		    _MyRoomTop.OnMissionListClick();
	   }
    }

    public void OnMailClicked()
    {
        Debug.Log("OnMailClicked");
        // Marks the player's news timestamp as seen, under the same key OpenWebViewUpdateNews
        // checks, before opening the notice browser.
        if( PlayerPrefs.GetString("update_news_at", "").CompareTo(Player.update_news_at()) != 0 ){
            PlayerPrefs.SetString("update_news_at", Player.update_news_at());
            PlayerPrefs.Save();
        }
        WebViewManager.Instance.OpenBrowser(
                this.gameObject,
                "http://www.info.example/ingame/info/index.aspx?page=1&category=all",
                "お知らせ",
                WebViewPanel.FooterType.Default);
    }

    public void OnPresentBoxClicked()
    {
        _MyRoomTop.OnBarracksBaggageRoomClick();
        
    }

    public void OnMyprofileClicked()
    {
        _MyRoomTop.OnMyProfileClick();
    }

    public void OnTopBannerClicked(BannerNextTransition next)
    {
        _MyRoomTop.OnBarracksGachaClick();
    }
    
    /// <summary>
    /// Opens gacha, then passes the position of the banner's group in _GachaListGroupID as the
    /// start index; FindIndex gives -1 if the group is absent.
    /// </summary>
    private void OnGachaLinkBannerClicked(GachaLinkBanner sender) {
        _MyRoomTop.OnBarracksGachaClick();
        if (_ParentScrollList_Gacha != null) {
            _ParentScrollList_Gacha.Set_ScrollList_StartIndex(
                _GachaListGroupID.FindIndex(it => it == sender.GetGachalist().group_id));
        }
    }
    
    private void OnNoticeLinkBannerShopClicked(NoticeLinkBanner sender) {
        _MyRoomTop.OnBarracksShopMenuClick();
    }

    private void OnNoticeLinkBannerItemExchangeClicked(NoticeLinkBanner sender) {
        _MyRoomTop.OnBarracksItemExchangeClick();
    }
    
    private void OnNoticeLinkBannerArenaClicked(NoticeLinkBanner sender) {
        _MyRoomTop.OnAdvanceMatchingVSClick();
    }
    
    private void OnNoticeLinkBannerBaggageRoomClicked(NoticeLinkBanner sender) {
        _MyRoomTop.OnBarracksBaggageRoomClick();
    }
	
	private void OnNoticeLinkBannerClicked(NoticeLinkBanner sender) {
        // Opens the banner's detail_url, using the banner's name as the title.
        string url = sender.GetBannerList().detail_url;
		Debug.Log("URL:" + url);
		WebViewManager.Instance.OpenBrowser(this.gameObject,
											url,
											sender.GetBannerList().name,
											WebViewPanel.FooterType.Default);
    }

    public void OnProfileClick(BBSListContent content)
    {
        // Looks up the post by the clicked content's index, requests that poster's friend data,
        // converts friend_self into the focused profile and opens the profile view. On error
        // nothing happens.
        print("OnProfileClick : " + content.Index + " count : " + Player.bbsData.list.Count);
        Bbs bbs = Player.bbsData.list[content.Index];
        print("uid : " + bbs.uid);
        
        MenuNetworkManager.PostFriendList(bbs.uid, res => {
				MenuGameData.GetInstance().ForcusProfile = PlayerUtils.ConvertFriendToProfile(res.friend_self);
				_MyRoomTop.OnFriendsProfileClick();
			}, error => {
				return;
			});
    }

    void OnLoadIcon1(IconDataRef icon)
    {
        // Each OnLoadIconN shows its slot only when the loaded icon is non-null.
        if (icon != null) {
            _PickupUnit1.transform.parent.gameObject.SetActive(true);
            _PickupUnit1.IconDataRef = icon;
        }
    }
    
    void OnLoadIcon2(IconDataRef icon)
    {
        if (icon != null) {
            _PickupUnit2.transform.parent.gameObject.SetActive(true);
            _PickupUnit2.IconDataRef = icon;
        }
    }
    void OnLoadIcon3(IconDataRef icon)
    {
        if (icon != null) {
            _PickupUnit3.IconDataRef = icon;
            _PickupUnit3.transform.parent.gameObject.SetActive(true);
        }
    }
    void OnLoadIcon4(IconDataRef icon)
    {
        if (icon != null) {
            _PickupUnit4.IconDataRef = icon;
            _PickupUnit4.transform.parent.gameObject.SetActive(true);
        }
    }
    void OnLoadIcon5(IconDataRef icon)
    {
        if (icon != null) {
            _PickupUnit5.IconDataRef = icon;
            _PickupUnit5.transform.parent.gameObject.SetActive(true);
        }
    }

    public void OnPickupUnit1()
    {
        // Each pickup handler sets the focused unit id from its slot's position in _PickUpUnitIDs
        // and then opens unit detail.
        if (_PickUpUnitIDs.Count > 0)
        {
            MenuGameData.GetInstance().FocusUnitID = _PickUpUnitIDs[0];
            _MyRoomTop.OnTroopsUnitDetailViewClick();
        }
    }
    
    public void OnPickupUnit2()
    {
        if (_PickUpUnitIDs.Count > 0)
        {
            MenuGameData.GetInstance().FocusUnitID = _PickUpUnitIDs[1];
            _MyRoomTop.OnTroopsUnitDetailViewClick();
        }
    }
    
    public void OnPickupUnit3()
    {
        if (_PickUpUnitIDs.Count > 0)
        {
            MenuGameData.GetInstance().FocusUnitID = _PickUpUnitIDs[2];
            _MyRoomTop.OnTroopsUnitDetailViewClick();
        }
    }

    public void OnPickupUnit4()
    {
        if (_PickUpUnitIDs.Count > 0)
        {
            MenuGameData.GetInstance().FocusUnitID = _PickUpUnitIDs[3];
            _MyRoomTop.OnTroopsUnitDetailViewClick();
        }
    }

    public void OnPickupUnit5()
    {
        if (_PickUpUnitIDs.Count > 0)
        {
            MenuGameData.GetInstance().FocusUnitID = _PickUpUnitIDs[4];
            _MyRoomTop.OnTroopsUnitDetailViewClick();
        }
    }
    
    //-----------------------------------------------------------------------------------------------
    // 書き込みイベント
    //-----------------------------------------------------------------------------------------------
    void OnSelfBBSWritingClicked(GameObject go)
    {
        print("SelfBBSWritingClicked");

        // The value is checked, but the label text is what gets posted, together with the user's
        // own id.
        string text = _InputBBS.value;

        if (!string.IsNullOrEmpty(text))
        {
            MenuNetworkManager.PostWriteBBS(this.gameObject, Player.user.id, _InputBBS.label.text, (JsonRpc.BbsWriteRes res) =>
            {
                // On success, the placeholder is restored, the input is cleared and the board list
                // is resized from the updated data.
                ResetBBSInput(_RegisteredBBS);
                _InputBBS.value = string.Empty;

                m_CameraListView.ResetScrollArea(Player.bbsData.Count);
                m_CameraListView.ContentUpdate();
            });
        }
        else
        {
            print("***** can't write.");
        }
    }
    
    //-----------------------------------------------------------------------------------------------
    // フレンド用書き込み
    //-----------------------------------------------------------------------------------------------
    void OnFriendBBSWritingClicked(GameObject go)
    {
        print("FriendBBSWritingClicked");

        string text = _InputBBS.value;

        if (!string.IsNullOrEmpty(text))
        {
            // Same flow as the self write, except that 0 is passed in place of the user id.
            MenuNetworkManager.PostWriteBBS(this.gameObject, 0, _InputBBS.label.text, (JsonRpc.BbsWriteRes res) =>
            {
                ResetBBSInput(_RegisteredBBS);
                _InputBBS.value = string.Empty;

                m_CameraListView.ResetScrollArea(Player.bbsData.Count);
                m_CameraListView.ContentUpdate();
            });
        }
        else
        {
            print("***** can't write.");
        }
    }
    
    //-----------------------------------------------------------------------------------------------
    // お知らせを知らせます
    //-----------------------------------------------------------------------------------------------
    public void OpenWebViewUpdateNews()
    {
        // The news view opens only when all of these hold: stage 10020 is cleared,
        // CheckLoginBonusLastupdate returns false, the option's saved news day differs from the
        // player's, and the PlayerPrefs news key also differs.
        bool result = PlayerManager.IsStageCleared(10020);         
        if (!result)
            return;

        if(TempSavaDataManager.CheckLoginBonusLastupdate())
            return;

        string date = GameOptionManager.GetGameOption().GetNewsUpdateDay();
        // Saving the news day after opening makes this check return early on later visits until
        // the player's news timestamp changes.
        if (date.CompareTo(Player.update_news_at()) == 0) {
            Debug.Log("up=" + date + " | pl=" + Player.update_news_at());
            return;
        }

        if (PlayerPrefs.GetString("update_news_at", "").CompareTo(Player.update_news_at()) != 0) {
            Debug.Log("お知らせがあります。");
            // Flags on MenuGameData that the pickup web view was opened.
            MenuGameData.GetInstance()._PickUpWebViewOpend = true;

            string title = "ひめおうNews";
            WebViewManager.Instance.OpenBrowser(
                gameObject, 
                "http://www.info.example/ingame/info/view.aspx?uid=101",
                title,
                WebViewPanel.FooterType.Default);
            GameOptionManager.GetGameOption().SaveNewsUpdateDay(Player.update_news_at());
        }else{
            Debug.Log("お知らせは無いです。");
        }
    }
}
