/*
 * Drives the event versus page: it fetches the opponent list from the server, sizes a
 * camera-driven scroll list to it, and turns an opponent pick into a quest lookup that fills the
 * shared MenuGameData selection before handing control to MyRoomTop. The page lifecycle overrides
 * show or tear down the list, the side buttons and the notice banner. A separate map path runs
 * through NextMap, Load, Update and MapInit: a map id is queued, its asset bundle loaded, the mask
 * faded fully in, the model swapped, and MapInit positions the scroll view and plays unlock
 * effects. Resetting the list may cost items, tickets or Vel, chosen in OnResetBattleList and
 * confirmed through dialogs that call back by method name.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class EventVSListView : SubPageContent
{
	[SerializeField]
	private MyRoomTop m_MyRoomTop;
	[SerializeField]
	private MenuBackgroundController m_Background;
	[SerializeField]
	private GameObject m_UIRoot;
	[SerializeField]
	private CameraListView m_CameraListView;
	[SerializeField]
	private GameObject m_FadePivot;
	[SerializeField]
	private UIPanel m_ScrollRoot;
	[SerializeField]
	private UILabel m_WorldIndicator;
	[SerializeField]
	private GameObject m_IndicatorPanel;
	[SerializeField]
	private UIButtonHighlight m_EventVSSelectButton;
	[SerializeField]
	private AdvanceEventBattleInfo _VSHeader;
	[SerializeField]
	private AdvanceFooter _VSFooter;
	[SerializeField]
	private UIPanel m_WaitCursor;
	[SerializeField]
	private GameObject m_WorldClearEffectPrefab;
	[SerializeField]
	private GameObject m_NewStageEffectPrefab;
	[SerializeField]
	private GameObject fairyBalloon;
	[SerializeField]
	private UITypewriter fairyBalloonText;
	[SerializeField]
	private UIIcon fairyBalloonIcon;
	[SerializeField]
	private SEAudioClip _SEAudioClip;
	[SerializeField]
	private UISprite _MapFilter;
	[SerializeField]
	private SideButtonSwitcher _SideButton;

	[SerializeField]
	private GameObject	_BannerRoot					= null;		// バナー関連のゲームオブジェクトルート
	[SerializeField]
	private GameObject	_NoticeBannerPrefb			= null;		// バナー本体
	[SerializeField]
	private GameObject	_RefleshButton				= null;		// リスト更新ボタン

	/// <summary>
	/// Loaded stage prefab waiting to be instantiated; Update swaps it in only once the mask is
	/// fully up, and it stays null while nothing is ready.
	/// </summary>
	private GameObject m_NextPrefab;
	private GameObject m_CurrentModel;
	private StageGraphRoot m_CurrentStageGraphRoot;
	private NoticeLinkBanner	_NoticeLinkBanner = null;		// バナー
	private WorldItem m_NextWorld;
	private int m_NextEvent;
	private WorldItem m_CurrentWorld;
    private int m_CurrentEvent;
	/// <summary>
	/// Map id whose asset is being loaded, or -1 when no load is pending; NextMap and the Load
	/// callback both rely on -1 meaning idle.
	/// </summary>
	private int m_NextID = -1;
    /// <summary>
    /// Map id of the model now shown, -1 before any has loaded; NextMap compares against it to skip
    /// reloading the same map.
    /// </summary>
    private int m_CurrentID = -1;
    private UIScrollView m_UIScrollView;
    private float m_ScrollSpeed = 4f;
	/// <summary>
	/// Mask amount from 0 to 1, starting at 1 so the page opens covered and Update fades it out;
	/// Update raises it while a map change is pending.
	/// </summary>
	private float m_MaskLevel = 1f;
	/// <summary>
	/// Builds up only while the mask is showing, so the wait cursor appears after a delay rather
	/// than on every short fade.
	/// </summary>
	private float m_WaitLevel;
	[SerializeField]
	private GameObject _RewardDlgSimplePrefab = null;	// リワードダイアログ
	[SerializeField]
	private GameObject _BonusEffectPrefab = null;		// ボーナス表示用プレハブ
	/// <summary>
	/// Instance of the bonus effect, kept so CloseDialogCheck can destroy it once the reward
	/// dialogs close.
	/// </summary>
	private GameObject _TmpBonusPrefab = null;			// ボーナス表示用プレハブ
	
	/// <summary>
	/// Currency chosen by OnResetBattleList, kept until the confirm dialog calls
	/// OnResetEventVSList, which sends it with the reset request.
	/// </summary>
	private CurrencyType _TimeCurrencyType = CurrencyType.Item;

    /// <summary>
    /// Side and refresh buttons are hidden here and shown again only by EndPageIn and the list
    /// response; offline mode shows the list at once with a fixed five rows because no server
    /// response will arrive to size it.
    /// </summary>
    public override void BeginPageIn(WinMoniker thisMoniker) {
        _SideButton.SetActive(false);
        _RefleshButton.SetActive(false);
        if (Player.offline) {
            this.m_UIRoot.SetActive(true);
            this.m_CameraListView.gameObject.SetActive(true);
            this.m_CameraListView.ResetScrollArea(5);
        }
        UpdateEventBattleList ();
        this.SetWorld();
	}

	/// <summary>
	/// Each side button is enabled on its own flag, so either can appear without the other.
	/// </summary>
	public override void EndPageIn(WinMoniker thisMoniker) {
		if (Player.is_open_event_reward) {
			_SideButton.SetActiveLeft (true);
		}
		if (Player.is_open_event_shop) {
			_SideButton.SetActiveRight (true);
		}
	}

	/// <summary>
	/// Clears the scroll rows and their stock before hiding the roots so the next page-in starts
	/// with an empty list.
	/// </summary>
	public override void BeginPageOut(WinMoniker thisMoniker)
	{
		this.m_CameraListView.DeleteScrollArea();
		this.m_CameraListView.DeleteStock();
		this.m_UIRoot.SetActive(false);
		this.m_CameraListView.gameObject.SetActive(false);
	}

	/// <summary>
	/// Records this page as the previous moniker in MenuGameData for later navigation, then drops
	/// the notice banner instance.
	/// </summary>
	public override void EndPageOut(WinMoniker thisMoniker)
	{
		MenuGameData.GetInstance().PrevMoniker = thisMoniker;

        // バナー廃棄
        if (_NoticeLinkBanner != null)
        {
            Destroy(_NoticeLinkBanner.gameObject);
        }
    }

    /// <summary>
    /// Fits the scroll clip region to the screen aspect, keeping the width at 640 and stretching
    /// the height on screens narrower than 2:3.
    /// </summary>
    void Awake()
	{
        m_UIScrollView = m_ScrollRoot.gameObject.GetComponent<UIScrollView>();

        int screenWidth = Screen.width;
        int screenHeight = Screen.height;
        int regionHeight = 0;
        int regionWidth = 0;
        // Compares width/height against 2/3 using integers to avoid division; for example
        // 1080x2340 gives 3240 < 4680, so the tall branch runs.
        if (screenWidth * 3 < screenHeight * 2)
        {

            // Scales 960 by the ratio between the screen aspect and 2:3; for 1080x2340 this is
            // 960*4680/3240 = 1386 after integer division, giving a 640x1386 region with the
            // screen's shape.
            regionHeight = (960 * screenHeight * 2) / (screenWidth * 3);
            regionWidth = 640;

        }
        else
        {
            regionHeight = 960;
            regionWidth = 640;
        }

        m_ScrollRoot.baseClipRegion = new Vector4(0, 0, regionWidth, regionHeight);
	}

	/// <summary>
	/// Clears the icon reference and passes the same OnLoadIcon callback that Start registered to
	/// DelegateUnlink, so the icon manager is given back the delegate before this component goes
	/// away.
	/// </summary>
	private void OnDestroy()
	{
		if (fairyBalloonIcon!=null)
		{
			fairyBalloonIcon.IconDataRef = null;
			IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
		}
	}

	/// <summary>
	/// A null icon is ignored, leaving the balloon icon unchanged; otherwise only the face part is
	/// shown.
	/// </summary>
	private void OnLoadIcon(IconDataRef icon)
	{
		if (icon != null)
		{
			icon.Data.SetFaceOnly(true);
			fairyBalloonIcon.IconDataRef = icon;
		}
	}

	/// <summary>
	/// Starts the asynchronous balloon icon load; the result arrives later through OnLoadIcon.
	/// </summary>
	void Start()
	{
		if (fairyBalloonIcon != null) IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(45000), "face", OnLoadIcon);
    }

    /// <summary>
    /// Asks the server for the opponents of the selected event and rebuilds the scroll list from
    /// the response stored in MenuGameData.
    /// </summary>
    private void UpdateEventBattleList() {
        if (!Player.offline) {
            this.m_CameraListView.ResetScrollArea(0);
        }
        // Everything below runs only when the response arrives; the row count comes from
        // MenuGameData.EventBattleOpponents rather than from res.
        MenuNetworkManager.PostEventVSList(MenuGameData.GetInstance().SelectEvent, gameObject, (res) => {
            this.m_UIRoot.SetActive(true);
            this.m_CameraListView.gameObject.SetActive(true);
            this.m_CameraListView.ResetScrollArea(MenuGameData.GetInstance().EventBattleOpponents.Count);
            this.m_CameraListView.draggableCamera.OnScrollBar();
            _VSHeader.SetEventInfo(MenuGameData.GetInstance().ForcusWorld.name, true);

            // The refresh button is shown either way, but with no opponents its collider is
            // disabled so it is visible yet cannot be pressed.
            if (MenuGameData.GetInstance().EventBattleOpponents.Count > 0)
            {
                _RefleshButton.GetComponent<BoxCollider>().enabled = true;
                _RefleshButton.SetActive(true);
            }
            else
            {
                _RefleshButton.GetComponent<BoxCollider>().enabled = false;
                _RefleshButton.SetActive(true);

            }

            Debug.Log("CompleteBonus=" + res.complete_bonus);
            // Only a positive complete bonus opens the reward dialog and bonus effect.
            if(res.complete_bonus > 0)
            {
                OpenBonusEffect(res);
            }
            
        });
    }
	
	public StageGraphRoot CurrentStageGraphRoot()
	{
		return this.m_CurrentStageGraphRoot;
	}
	
	/// <summary>
	/// Jumps five worlds back through NormalWorlds, wrapping from the first to the last; each
	/// branch clears the selected event and stores the new world as the last local one before
	/// SetWorld refreshes the view.
	/// </summary>
	public void OnWorldPrevPrevClick()
	{
		int index = MenuGameData.GetInstance().SearchNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		// At index 0 the jump wraps to the last world; with 7 worlds, index 0 goes to 6. A
		// negative index, meaning not found, leaves the focus unchanged.
		if (index == 0) 
		{
			MenuGameData.GetInstance().SelectEvent = 0;
			MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[MenuGameData.GetInstance().NormalWorlds.Length - 1];
			MenuGameData.GetInstance().PushLocalLastNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		}
		else if (0 < index)
		{
			// Clamps at the first world instead of wrapping: with index 3, Max(0, -2) gives 0, so
			// a wrap needs a second press.
			index = Mathf.Max(0, index - 5);
			MenuGameData.GetInstance().SelectEvent = 0;
			MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[index];
			MenuGameData.GetInstance().PushLocalLastNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		}
		
		this.SetWorld();
	}
	
	/// <summary>
	/// Jumps five worlds forward, wrapping from the last world to the first, otherwise clamping at
	/// the last.
	/// </summary>
	public void OnWorldNextNextClick()
	{
		int index = MenuGameData.GetInstance().SearchNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		if (MenuGameData.GetInstance().NormalWorlds.Length - 1 <= index) 
		{
			MenuGameData.GetInstance().SelectEvent = 0;
			MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[0];
			MenuGameData.GetInstance().PushLocalLastNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		}
		else if (0 <= index)
		{
			// With 7 worlds and index 3, Min(6, 8) gives 6; only a press from index 6 wraps back
			// to 0.
			index = Mathf.Min(MenuGameData.GetInstance().NormalWorlds.Length - 1, index + 5);
			MenuGameData.GetInstance().SelectEvent = 0;
			MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[index];
			MenuGameData.GetInstance().PushLocalLastNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		}
		
		this.SetWorld();
	}
	
	/// <summary>
	/// Steps one world back, wrapping from the first to the last; a not-found index leaves the
	/// focus as it was.
	/// </summary>
	public void OnWorldPrevClick()
	{
		int index = MenuGameData.GetInstance().SearchNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		if (index == 0) 
		{
			MenuGameData.GetInstance().SelectEvent = 0;
			MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[MenuGameData.GetInstance().NormalWorlds.Length - 1];
			MenuGameData.GetInstance().PushLocalLastNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		}
		else if (0 < index)
		{
			MenuGameData.GetInstance().SelectEvent = 0;
			MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[index - 1];
			MenuGameData.GetInstance().PushLocalLastNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		}
		
		this.SetWorld();
	}
	
	/// <summary>
	/// Steps one world forward, wrapping from the last to the first; the first test also covers an
	/// index beyond the array.
	/// </summary>
	public void OnWorldNextClick()
	{
		int index = MenuGameData.GetInstance().SearchNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		if (MenuGameData.GetInstance().NormalWorlds.Length - 1 <= index) 
		{
			MenuGameData.GetInstance().SelectEvent = 0;
			MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[0];
			MenuGameData.GetInstance().PushLocalLastNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		}
		else if (0 <= index)
		{
			MenuGameData.GetInstance().SelectEvent = 0;
			MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[index + 1];
			MenuGameData.GetInstance().PushLocalLastNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		}
		
		this.SetWorld();
	}

    /// <summary>
    /// Replaces any existing banner with one for the given world, creating at most one even if
    /// several banners match.
    /// </summary>
    private void SetEventBannerData(WorldItem item)
    {
        // バナー廃棄
        if (_NoticeLinkBanner != null)
        {
            Destroy(_NoticeLinkBanner.gameObject);
        }

        // Takes the first BannerList entry whose world id matches; the break stops further matches
        // from adding banners.
        foreach (var v in MenuGameData.GetInstance().BannerList)
        {
            if(item.mst_id == v.mst_world_id)
            {
                GameObject go = Util.Instantiate(_NoticeBannerPrefb, _BannerRoot.transform);
                _NoticeLinkBanner = go.GetComponent<NoticeLinkBanner>();
                // The click is reported back by method name, so OnNoticeLinkBannerClicked must
                // keep that name.
                _NoticeLinkBanner.Init(null, v, gameObject, "OnNoticeLinkBannerClicked");
                break;
            }

        }
    }
    /// <summary>
    /// 該当のバナーをクリックしたときに呼ばれる
    /// </summary>
    /// <param name="sender"></param>
    void OnNoticeLinkBannerClicked(NoticeLinkBanner sender)
    {
        print("OnNoticeLinkBannerClicked");

        string openUrl = sender.GetBannerList().detail_url;
        Debug.Log("URL:" + openUrl);
        WebViewManager.Instance.OpenBrowser(gameObject, openUrl, sender.GetBannerList().name, WebViewPanel.FooterType.Default);
    }

    /// <summary>
    /// Refreshes the view for MenuGameData.ForcusWorld: indicator visibility, select button
    /// highlight, background and music.
    /// </summary>
    private void SetWorld()
	{
        print("+++++ SetWorld() / EventVersusPanel");

        int normalWorldCount = MenuGameData.GetInstance().NormalWorlds.Length;
        // World arrows are only useful with at least two normal worlds, so the indicator is hidden
        // for zero or one.
        if (1 < normalWorldCount)
            this.m_IndicatorPanel.SetActive(true);
        else this.m_IndicatorPanel.SetActive(false);

        WorldItem worldItem = MenuGameData.GetInstance().ForcusWorld;
        // Writes the background model onto the shared WorldItem itself, so later readers of
        // ForcusWorld see this value too.
        worldItem.backgroundModel = 13;

        //Default SelectButton
        m_EventVSSelectButton.EnableHighlight();

        this.m_Background.NextBackground(worldItem.backgroundModel);
        SoundManager.PlayBGM(worldItem.bgmId);
    }

	/// <summary>
	/// Sets up the newly shown map: it initialises the stage graph, scrolls to the cursor node,
	/// shows a fairy line for new stages, plays world-clear and new-stage effects, and may move
	/// focus to a newly unlocked main world.
	/// </summary>
	private void MapInit()
	{
		int nextWorldId = -1;
		StageGraphRoot stageGraphRoot = null;
		if (this.m_CurrentModel != null)
		{
			stageGraphRoot = this.m_CurrentModel.GetComponent<StageGraphRoot>();

			this.m_CurrentStageGraphRoot = stageGraphRoot;
			stageGraphRoot.Init(gameObject, this.m_ScrollRoot, m_CurrentWorld, m_CurrentEvent);
		}

		this.fairyBalloon.SetActive(false);
		// The spring scroll targets the negated cursor position so the cursor node ends up at the
		// scroll origin.
		if (stageGraphRoot != null && stageGraphRoot.CursorNode() != null)
		{
			SpringPanel.Begin(this.m_ScrollRoot.gameObject, -stageGraphRoot.CursorNode().transform.localPosition, this.m_ScrollSpeed);
			// Reads the first StageGraphButton under the cursor node, including inactive ones; the
			// balloon is shown only when that stage is new and has non-empty fairy text.
			StageGraphButton stageGraphButton = stageGraphRoot.CursorNode().gameObject.GetComponentsInChildren<StageGraphButton>(true)[0];
			if (stageGraphButton.NewFlag())
			{
				MstStage.Param param = MstStage.instance.Search(stageGraphRoot.CursorNode().Id);
				if (param != null && !string.IsNullOrEmpty(param.fairyTalk))
				{
					this.fairyBalloon.SetActive(true);
					this.fairyBalloonText.text = param.fairyTalk;
					this.fairyBalloonText.Reset();
				}
			}
		}

        // Runs only while the current world is not yet marked cleared in WorldHistoris, so each
        // world triggers its clear effect at most once.
        if (!MenuGameData.GetInstance().WorldHistoris.ContainsKey(this.m_CurrentID) || !MenuGameData.GetInstance().WorldHistoris[this.m_CurrentID])
        {
			int unlockedCount = 0;
			foreach (Quest quest in Player.quests)
			{
				MstStage.Param stage = MstStage.instance.Search(quest.mst_id);
				if (stage != null)
				{
					MstStage.Param requireStage = MstStage.instance.Search(stage.requireStage);
					// Counts a quest when its required stage lies in the current world but the
					// quest's own stage is in another world not yet in history, meaning clearing
					// here opened a new world.
					if (requireStage != null && this.m_CurrentID == requireStage.worldId && stage.worldId != requireStage.worldId && (!MenuGameData.GetInstance().WorldHistoris.ContainsKey(stage.worldId) || !MenuGameData.GetInstance().WorldHistoris[stage.worldId]))
					{
						unlockedCount++;
						MstWorld.Param mstWorld = MstWorld.instance.Search(stage.worldId);
						if (mstWorld != null && mstWorld.worldType == WorldType.Main && MenuGameData.GetInstance().ForcusWorld.worldType == WorldType.Main)
						{
							nextWorldId = stage.worldId;
						}
					}
				}
			}
			// Any such unlock marks the world as cleared and spawns one clear effect, however many
			// stages were unlocked.
			if (0 < unlockedCount)
			{
				MenuGameData.GetInstance().PushWorldHistory(this.m_CurrentID, true);
				UnityEngine.Object.Instantiate<GameObject>(this.m_WorldClearEffectPrefab);
			}
        }
		
		// A negative stage history value is treated as not yet shown; it is stored back as its
		// absolute value so the new-stage effect plays once.
		if (MenuGameData.GetInstance().StageHistoris.ContainsKey(this.m_CurrentID))
		{
			int stageHistory = MenuGameData.GetInstance().StageHistoris[this.m_CurrentID];
			if (stageHistory < 0)
			{
				MenuGameData.GetInstance().PushStageHistory(this.m_CurrentID, Mathf.Abs(stageHistory));
				UnityEngine.Object.Instantiate<GameObject>(this.m_NewStageEffectPrefab);
			}
		}
		
		// Fires the tutorial hook after the effects are spawned and before any world switch below.
		TutorialController.instance.EventFire("AdvanceMapView/MapInit");

		// When the scan picked a main world and the focus is a main world, focus moves to the last
		// such world found; a world missing from NormalWorlds is skipped.
		if (0 <= nextWorldId)
		{
			int worldIndex = MenuGameData.GetInstance().SearchNormalWorld(nextWorldId);
			if (0 <= worldIndex)
			{
				MenuGameData.GetInstance().SelectEvent = 0;
				MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[worldIndex];
				MenuGameData.GetInstance().PushLocalLastNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
				this.SetWorld();
			}
		}
	}
	
	/// <summary>
	/// Each frame advances the mask and wait cursor; when idle it parallaxes the background from
	/// the scroll position, and when a map change is pending it swaps the model once the mask is
	/// full.
	/// </summary>
	private void Update()
	{
		bool fading;
		// Idle means no load pending and no prefab waiting; the mask then drops at 2 per second,
		// clearing in 0.5 s.
		if (this.m_NextID == -1 && this.m_NextPrefab == null)
		{
			this.m_MaskLevel = Mathf.Max(0f, this.m_MaskLevel - Time.deltaTime * 2f);
			if (this.m_CurrentStageGraphRoot != null && this.m_CurrentStageGraphRoot.ScrollArea() != null)
			{
				Vector3 localPosition = this.m_ScrollRoot.transform.localPosition;
				// Offset is the negated scroll position over the scroll area size, with a floor of
				// 1000 to keep small maps from moving much; x = -500 with width 800 gives 500/1000
				// = 0.5, and results are clamped to -1..1.
				float offsetX = -localPosition.x / Mathf.Max(1000f, this.m_CurrentStageGraphRoot.ScrollArea().width);
				float offsetY = -this.m_ScrollRoot.transform.localPosition.y / Mathf.Max(1000f, this.m_CurrentStageGraphRoot.ScrollArea().height);
				offsetX = Mathf.Max(-1f, Mathf.Min(offsetX, 1f));
				offsetY = Mathf.Max(-1f, Mathf.Min(offsetY, 1f));
				this.m_Background.SetOffset(new Vector2(offsetX, offsetY));
			}
			else
			{
				this.m_Background.SetOffset(new Vector2(0f, 0f));
			}
			fading = false;
		}
		else
		{
			// Rising at 2 per second, the mask reaches 1 in 0.5 s, and the model swap below waits
			// for exactly 1 so it happens fully hidden.
			this.m_MaskLevel = Mathf.Min(this.m_MaskLevel + Time.deltaTime * 2f, 1f);
			fading = true;
			// Swap order matters: the old model goes first, the new one is parented under the
			// scroll root, the pending world and event are promoted, and MapInit runs with the new
			// values.
			if (this.m_MaskLevel == 1f && this.m_NextPrefab != null)
			{
				if (this.m_CurrentModel != null)
				{
					UnityEngine.Object.Destroy(this.m_CurrentModel);
				}
				GameObject model = Util.Instantiate(this.m_NextPrefab, this.m_ScrollRoot.gameObject.transform);
				this.m_CurrentModel = model;
				this.m_CurrentWorld = this.m_NextWorld;
				this.m_CurrentEvent = this.m_NextEvent;
				this.m_NextWorld = null;
				this.m_NextEvent = 0;
				this.m_NextPrefab = null;
				this.MapInit();
			}
		}
		
		// Fading in doubles the mask so the pivot moves quickly; fading out uses the fourth power
		// so it eases out, e.g. level 0.5 gives 640 while fading in but 40 while fading out.
		float fade = this.m_MaskLevel;
		if (fading)
		{
			fade *= 2f;
		}
		else
		{
			fade *= fade;
			fade *= fade;
		}
		
		this.m_FadePivot.transform.localPosition = new Vector3(fade * 640f, 0f, 0f);
		// The wait level rises at 0.5 per second whenever the mask is not fully gone and falls at
		// 2 per second once it is.
		if (this.m_MaskLevel == 0f)
		{
			this.m_WaitLevel = Mathf.Max(0f, this.m_WaitLevel - Time.deltaTime * 2f);
		}
		else
		{
			this.m_WaitLevel = Mathf.Min(this.m_WaitLevel + Time.deltaTime * 0.5f, 1f);
		}
		
		// The cursor stays invisible until the wait level passes 0.5, which from zero takes at
		// least one second of masking.
		this.m_WaitCursor.alpha = Mathf.Max(this.m_WaitLevel * 2f - 1f, 0f);
	}
	
	/// <summary>
	/// Loads the stage-select asset for the id; when the result no longer matches the pending id it
	/// is dropped and the newer pending id is loaded instead, so only the latest request is
	/// applied.
	/// </summary>
	private void Load(int id)
	{
		AssetBundleController.instance.LoadAsset(ResourceNames.StageSelect(id), false, delegate(UnityEngine.Object o)
		{
			GameObject prefab = o as GameObject;
			// The matching result ends the pending state and hands the prefab to Update, which
			// performs the visible swap.
			if (this.m_NextID == id)
			{
				this.m_NextID = -1;
				this.m_CurrentID = id;
				this.m_NextPrefab = prefab;
			}
			else if (this.m_NextID != -1)
			{
				this.Load(this.m_NextID);
			}
			
			// The loader delegate returns an object; nothing is passed back here.
			return null;
		}, null);
	}
	
	/// <summary>
	/// Requests a map change; while another load is running only the target is overwritten, so
	/// rapid calls end in one swap to the last id.
	/// </summary>
	public void NextMap(int id, WorldItem world, int eventId)
	{
		if (this.m_NextID == -1)
		{
			// Reselecting the map already shown skips loading and reruns MapInit with the new
			// world and event.
			if (this.m_CurrentID == id)
			{
				this.m_CurrentWorld = world;
				this.m_CurrentEvent = eventId;
				this.MapInit();
			}
			else
			{
				this.m_NextID = id;
				this.m_NextWorld = world;
				this.m_NextEvent = eventId;
				this.m_NextPrefab = null;
				this.Load(id);
			}
		}
		else
		{
			// The running load sees the changed id in its callback and loads this one next.
			this.m_NextID = id;
			this.m_NextWorld = world;
			this.m_NextEvent = eventId;
		}
	}
	
	/// <summary>
	/// Starts a fight with the given opponent: it finds the versus event world, fetches its quest
	/// info, fills the MenuGameData selection and opens the confirmation screen.
	/// </summary>
	public void EventVSBattleStart(MatchingBattleList opponent)
	{
        print("+++++ EventVSBattleStart");

        // Uses the first master world of type VersusEvent.
        MstWorld.Param eventWorldMst = MstWorld.instance.list.Find((MstWorld.Param it) => {
            return it.worldType == WorldType.VersusEvent;
        });

        WaitingAnimation.instance.SetConnecting(true);
		Player.GetQuestInfo(WorldType.VersusEvent, eventWorldMst.id, delegate(JsonRpc.QuestRes qr)
		{
			WaitingAnimation.instance.SetConnecting(false);
			// Uses only the first returned stage; with no stages the spinner is hidden and nothing
			// else happens.
			if (0 < qr.stages.Length)
			{
				MstStage.Param stageParam = MstStage.instance.Search(qr.stages[0].mst_id);
				MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().EventWorlds[MenuGameData.GetInstance().SearchEventWorld(stageParam.worldId)];
				MenuGameData.GetInstance().SelectTarget = opponent.id;
				MenuGameData.GetInstance().SelectRaid = 0L;
				MenuGameData.GetInstance().SelectWorld = stageParam.worldId;
				MenuGameData.GetInstance().SelectStage = stageParam.id;
				
				// Picks the highest difficulty not closed for this stage: very hard first, then
				// hard, else 0; a stage absent from Player.quests stays at 0.
				int selectDifficulty = 0;
				foreach (Quest quest in Player.quests)
				{
					if (quest.mst_id == stageParam.id)
					{
						if (quest.veryhard_status != StageStatus.Close)
							{
								selectDifficulty = (int) StageDifficulty.VeryHard;
							}
						else if (quest.hard_status != StageStatus.Close)
							{
								selectDifficulty = (int) StageDifficulty.Hard;
							}
						break;
					}
				}
				
				MenuGameData.GetInstance().SelectDifficulty = selectDifficulty;
				
				this.m_MyRoomTop.OnAdvanceEventVSConfClick();
			}
			
		}, delegate(string error)
		{
			print("開いてないようです");
			WaitingAnimation.instance.SetConnecting(false);
		});
	}

    /// <summary>
    /// Offline there is no server data, so a fixed stage id is set and the confirmation opens
    /// directly.
    /// </summary>
    private void OnContentSelectClick(EventVSListContent content)
    {
        if (Player.offline)
        {
            MenuGameData.GetInstance().SelectStage = 1;
            this.m_MyRoomTop.OnAdvanceEventVSConfClick();
        }
        else
        {
            print("OnContentSelectClick");
            this.EventVSBattleStart(content.GetContentItem());
        }
    }

    private void OnContentIconClick(EventVSListContent content)
    {
        print("OnContentIconClick");
        MatchingBattleList opponent = content.GetContentItem();
        if (opponent != null)
        {
            MenuGameData.GetInstance().ForcusProfile = PlayerUtils.ConvertMatchingVSListToProfile(opponent);
            this.m_MyRoomTop.OnFriendsProfileClick();
        }
    }

    /// <summary>
    /// Goes back to the friend profile when the focused world is a friend battle, otherwise to the
    /// map.
    /// </summary>
    public void OnCancelSideViewClick()
    {
        WorldItem worldItem = MenuGameData.GetInstance().ForcusWorld;
        if (worldItem.worldType == WorldType.FriendBattle)
        {
            this.m_MyRoomTop.OnFriendsProfileClick();
        }
        else
        {
            this.m_MyRoomTop.OnAdvanceMapClick();
        }
    }

    /// <summary>
    /// Selects a raid boss: the target is cleared, the raid id set, and difficulty picked the same
    /// way as in EventVSBattleStart before the map select opens.
    /// </summary>
    public void OnBossButtonClick(BossSelectEvent sender)
    {
        MstStage.Param stageParam = MstStage.instance.Search(sender.raidstage.mst_stage_id);
        MenuGameData.GetInstance().SelectTarget = 0L;
        MenuGameData.GetInstance().SelectRaid = sender.raidstage.id;
        MenuGameData.GetInstance().SelectWorld = stageParam.worldId;
        MenuGameData.GetInstance().SelectStage = stageParam.id;

        int selectDifficulty = 0;
        foreach (Quest quest in Player.quests)
        {
            if (quest.mst_id == stageParam.id)
            {
                if (quest.veryhard_status != StageStatus.Close)
                {
                    selectDifficulty = (int) StageDifficulty.VeryHard;
                }
                else if (quest.hard_status != StageStatus.Close)
                {
                    selectDifficulty = (int) StageDifficulty.Hard;
                }
                break;
            }
        }

        MenuGameData.GetInstance().SelectDifficulty = selectDifficulty;
        this.m_MyRoomTop.OnAdvanceMapSelectClick();
    }

    /// <summary>
    /// Refreshes the list for free once the relottery time is negative; otherwise it offers to skip
    /// the wait, preferring items or tickets, then Vel, then a purchase prompt.
    /// </summary>
    public void OnResetBattleList()
    {
        double relotteryTime = _VSFooter.GetRelotteryTime();

        print("relotteryTime : " + relotteryTime);

        if (relotteryTime < 0)
        {
            UpdateEventBattleList();
        }
        else
        {
            // 回復時間にスキップしようとしているのでスキップ消費アイテムがあればダイアログ表示
            UseItemData resetTimeCrunchData = ItemUseManager.GetQuestTimeCrunchUseItemData();

            // Only Item and Ticket currencies open a dialog; any other currency type does nothing.
            if (resetTimeCrunchData.UseItemCount > 0)
            {
                _TimeCurrencyType = resetTimeCrunchData.nCurrecyType;

                switch (_TimeCurrencyType)
                {
                    case CurrencyType.Item:
                        {
                            string title = MessageManager.GetTitle(10037, null);
                            int dialogType = 10037;
                            var param = new Dictionary<string, string> { 
										  { "BeforeItem", resetTimeCrunchData.BeforeItem.ToString() }, 
										  { "AfterItem" , resetTimeCrunchData.AfterItem.ToString() }
                            };

                            MessageDialog.Open(title,
                                                MessageManager.GetMessage(dialogType, param),
                                                0.15f,
                                                gameObject,
                                                "OnResetEventVSList",
                                                string.Empty);
                        }
                        break;
                    case CurrencyType.Ticket:
                        {
                            string title = MessageManager.GetTitle(10038, null);
                            int dialogType = 10038;
                            var param = new Dictionary<string, string> { 
										  { "BeforeItem", resetTimeCrunchData.BeforeItem.ToString() }, 
										  { "AfterItem" , resetTimeCrunchData.AfterItem.ToString() }
                            };

                            MessageDialog.Open(title,
                                                MessageManager.GetMessage(dialogType, param),
                                                0.15f,
                                                gameObject,
                                                "OnResetEventVSList",
                                                string.Empty);
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // A non-negative Vel balance after paying means the player can afford the skip.
                if (resetTimeCrunchData.AfterStone >= 0)
                {
                    // ベル消費
                    _TimeCurrencyType = CurrencyType.Vel;
                    string title = MessageManager.GetTitle(10039, null);
                    int dialogType = 10039;
                    var param = new Dictionary<string, string> { 
								 { "BeforeItem", resetTimeCrunchData.BeforeStone.ToString() }, 
								 { "AfterItem" , resetTimeCrunchData.AfterStone.ToString() },
								 { "VelUse"    , resetTimeCrunchData.UseStoneCount.ToString() }
                    };

                    MessageDialog.Open(title,
                                        MessageManager.GetMessage(dialogType, param),
                                        0.15f,
                                        gameObject,
                                        "OnResetEventVSList",
                                        string.Empty);
                }
                else
                {
                    // アイテムが足りてないので
                    MessageDialog.Open(MessageManager.GetTitle(10040, null),
                                        MessageManager.GetMessage(10040, null),
                                        0.15f,
                                        gameObject,
                                        "OnPurchaseCoin",
                                        "OnPurchaseCancel");
                }
            }
        }
    }
	
	/// <summary>
	/// Called by name from the confirm dialogs; the server resets the list with the stored currency
	/// and the list is fetched again.
	/// </summary>
	private void OnResetEventVSList() {
		print("OnResetEventVSList : " + _TimeCurrencyType);
		
        MenuNetworkManager.PostEventVSReset(MenuGameData.GetInstance().SelectEvent, _TimeCurrencyType, gameObject, (res) => {
            UpdateEventBattleList();
        });
    }
    private void OnPurchaseCoin()
    {
        print("OnPurchaseCoin");
        ShopDialog.CreateDialog(null);
    }
    private void OnPurchaseCancel()
    {
        print("OnPurchaseCancel");
    }

	//
	// ボーナスエフェクト表示
	//
	private void OpenBonusEffect(JsonRpc.EventbattleRes res)
	{
		OpenEventPointDialog(res);
	}
	
	private void CloseBonusEffect()
	{
	}

	/// <summary>
	/// Shows the reward dialog after a one second delay and the bonus effect, then starts a
	/// coroutine that removes the effect once the dialogs close.
	/// </summary>
	void OpenEventPointDialog(JsonRpc.EventbattleRes res)
	{
		if ( _RewardDlgSimplePrefab != null ) 
		{
			// The reward dialog is opened without its own back screen.
			GameObject go  = Instantiate(_RewardDlgSimplePrefab);
			RaidRewardDialog rewardDlg = go.GetComponent<RaidRewardDialog>();

			rewardDlg.OpenResultEventBattle(res);
			rewardDlg.SetActiveBackScreen(false);

			// ダイアログ表示のタイミングを遅らせる
			rewardDlg.WaitActiveDialog(1.0f);
		}

		if ( _BonusEffectPrefab != null ) 
		{
			_TmpBonusPrefab = Instantiate(_BonusEffectPrefab);
		}

		// Started even when neither prefab is set; destroying a null effect then does nothing.
		StartCoroutine(CloseDialogCheck());

	}

	/// <summary>
	/// Polls every frame until both reward dialog kinds report closed, then destroys the bonus
	/// effect instance.
	/// </summary>
	IEnumerator CloseDialogCheck()
	{
		while ( RaidRewardDialog.IsOpen  || RewardDialog.IsInstance() != null )
		{
			yield return new WaitForEndOfFrame();
		}

		Debug.LogWarning("CloseDialog Finish");

		Destroy(_TmpBonusPrefab);
		
		yield return null;
	}

}
