/*
 * A stage-select map page. It picks the focused world from MenuGameData and draws its header, star
 * progress and event panels in SetWorld. It then loads that world's stage-graph prefab through
 * NextMap and Load, and Update swaps the prefab in behind a sliding fade. MapInit then centres the
 * scroll on the cursor node, shows the fairy balloon, plays world-clear or new-stage effects, and
 * can jump to a newly opened normal world. m_NextID, m_NextPrefab and m_CurrentID carry a map load
 * from request through loading to display. The page callbacks BeginPageIn, EndPageIn, BeginPageOut
 * and EndPageOut set up and tear down this state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdvanceMapView : SubPageContent
{
	/// <summary>
	/// Set only by the PostRaidStatus callback in EndPageIn; BossEncountSound waits until it turns
	/// true.
	/// </summary>
	private bool _RaidStageExist;

	[SerializeField]
	private MyRoomTop m_MyRoomTop;

	[SerializeField]
	private MenuBackgroundController m_Background;

	[SerializeField]
	private GameObject m_FadePivot;

	[SerializeField]
	private UIPanel m_ScrollRoot;

	[SerializeField]
	private UILabel m_MapSelectName;

	[SerializeField]
	private UILabel m_WorldIndicator;

	[SerializeField]
	private GameObject m_PrevPrevButton;

	[SerializeField]
	private GameObject m_PrevButton;

	[SerializeField]
	private GameObject m_IndicatorPanel;

	[SerializeField]
	private GameObject m_NextButton;

	[SerializeField]
	private GameObject m_NextNextButton;

	[SerializeField]
	private GameObject m_BossButton;

	[SerializeField]
	private GameObject m_SpecialMission;

	[SerializeField]
	private GameObject m_EventBossButton;

	[SerializeField]
	private UIButtonHighlight m_EventStageButtonHighlight;

	[SerializeField]
	private GameObject m_EventBossAlive;

	[SerializeField]
	private GameObject m_EventPointPanel;

	[SerializeField]
	private UILabel m_EventPoint;

	[SerializeField]
	private AdvanceEventBattleInfo _VSHeader;

	[SerializeField]
	private AdvanceEventBattleInfo _OccupationHeader;

	[SerializeField]
	private GameObject m_WorldStarPanel;

	[SerializeField]
	private ProgressStarFlag _ProgressBar;

	/// <summary>
	/// Serialized but not read by this class.
	/// </summary>
	[SerializeField]
	private int m_WorldStarBarStep;

	[SerializeField]
	private UISprite m_WorldStarBarMax;

	[SerializeField]
	private UILabel m_AchievementLevel;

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
	private UILabel _TitleLabel;

	[SerializeField]
	private GameObject _HeaderBanner;

	[SerializeField]
	private GameObject _HeaderBannerRoot;

	[SerializeField]
	private GameObject _HeaderTitle;

	[SerializeField]
	private GameObject _NoticeBannerPrefb;

	[SerializeField]
	private SideButtonSwitcher _SideButton;

	[SerializeField]
	private SEAudioClip _BossEncounted_SE;

	/// <summary>
	/// Map id requested but not yet loaded; -1 means no load is pending. Load compares its finished
	/// id against this to detect a newer request.
	/// </summary>
	private int m_NextID = -1;

	/// <summary>
	/// Loaded prefab waiting for the fade to fully cover the view before Update instantiates it;
	/// null when nothing is waiting.
	/// </summary>
	private GameObject m_NextPrefab;

	private GameObject m_CurrentModel;

	private StageGraphRoot m_CurrentStageGraphRoot;

	private NoticeLinkBanner _NoticeLinkBanner;

	private WorldItem m_NextWorld;

	private int m_NextEvent;

	private WorldItem m_CurrentWorld;

	private int m_CurrentEvent;

	/// <summary>
	/// Id of the map whose prefab is instantiated as m_CurrentModel; -1 until the first load
	/// completes. NextMap uses it to skip reloading the same map.
	/// </summary>
	private int m_CurrentID = -1;

	private UIScrollView m_UIScrollView;

	/// <summary>
	/// Wait-cursor ramp from 0 to 1; it rises only while the mask is not fully open.
	/// </summary>
	private float m_WaitLevel;

	/// <summary>
	/// Strength passed to SpringPanel.Begin when scrolling to the cursor node.
	/// </summary>
	private float m_ScrollSpeed = 4f;

	/// <summary>
	/// Fade amount from 0 (map visible) to 1 (fully covered). It starts at 1 so the first map
	/// appears by fading out from covered.
	/// </summary>
	private float m_MaskLevel = 1f;

	private int _MapHeight = 720;

	private int _MapCenter = -110;

	private void Awake()
	{
		m_UIScrollView = m_ScrollRoot.gameObject.GetComponent<UIScrollView>();
		// Keeps a fixed clip width of 640 and grows the clip height on screens narrower than 2:3.
		// For 1080x2340, 3240 < 4680, so y = 720*2340*2/3240 = 1040. Integer division truncates
		// the result.
		int x;
		int y;
		if (Screen.width * 3 < Screen.height * 2)
		{
			y = _MapHeight * Screen.height * 2 / (Screen.width * 3);
			x = 640;
		}
		else
		{
			y = _MapHeight;
			x = 640;
		}
		m_ScrollRoot.baseClipRegion = new Vector4(0f, _MapCenter, x, y);
	}

	private void OnDestroy()
	{
		// Clears the shown icon and passes the same OnLoadIcon callback that Start gave to
		// LoadIcon to DelegateUnlink.
		if (fairyBalloonIcon != null)
		{
			fairyBalloonIcon.IconDataRef = null;
			IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
		}
	}

	private void OnLoadIcon(IconDataRef icon)
	{
		// A null result leaves the balloon icon unchanged.
		if (icon != null)
		{
			icon.Data.SetFaceOnly(f: true);
			fairyBalloonIcon.IconDataRef = icon;
		}
	}

	private void Start()
	{
		if (fairyBalloonIcon != null)
		{
			IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(45000L), "face", OnLoadIcon);
		}
	}

	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		// Hides the per-world controls up front. SetWorld, EndPageIn and BossEncountSound turn
		// back on the ones that apply.
		fairyBalloon.SetActive(value: false);
		_HeaderTitle.SetActive(true);
		_HeaderBanner.SetActive(false);
		_SideButton.SetActive(false);
		m_SpecialMission.SetActive(false);
		m_BossButton.SetActive(false);
		m_WaitLevel = 0f;
		MenuGameData.GetInstance().InitNormalWorldList();
		// Falls back to the first normal world with no event selected, which needs
		// InitNormalWorldList to have produced at least one world.
		if (MenuGameData.GetInstance().ForcusWorld == null)
		{
			MenuGameData.GetInstance().SelectEvent = 0;
			MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[0];
		}
		print("ForcusWorld " + MenuGameData.GetInstance().ForcusWorld.mst_id + " - " + MenuGameData.GetInstance().ForcusWorld.name);
		SetWorld();
		// Runs only when no map load is pending and a model is already present, so a page re-entry
		// with the same map still springs the scroll back to the cursor node.
		if (m_NextID == -1 && m_NextPrefab == null && m_CurrentModel != null && m_CurrentStageGraphRoot != null && m_CurrentStageGraphRoot.CursorNode() != null)
		{
			SpringPanel.Begin(m_ScrollRoot.gameObject, -m_CurrentStageGraphRoot.CursorNode().transform.localPosition, m_ScrollSpeed);
		}
		SetEventBannerData(MenuGameData.GetInstance().ForcusWorld);
		TutorialController.instance.EventFire("AdvanceMapView/Init");
	}

	public override void EndPageIn(WinMoniker thisMoniker)
	{
		WorldItem forcusWorld = MenuGameData.GetInstance().ForcusWorld;
		// When offline, both event flags are forced to 1 before they are read below.
		if (Player.offline)
		{
			Player.event_reward = 1;
			Player.event_shop = 1;
		}
		if (forcusWorld.worldType == WorldType.SpecialMission || forcusWorld.worldType == WorldType.VersusEvent || forcusWorld.worldType == WorldType.EventWorld || forcusWorld.worldType == WorldType.CaptureBattle)
		{
			_TitleLabel.text = "イベント";
			// The reward side button is shown for every event type except SpecialMission, and the
			// shop button for every event type except VersusEvent.
			if (Player.is_open_event_reward && forcusWorld.worldType != WorldType.SpecialMission)
			{
				_SideButton.SetActiveLeft(flag: true);
			}
			if (Player.is_open_event_shop && forcusWorld.worldType != WorldType.VersusEvent)
			{
				_SideButton.SetActiveRight(flag: true);
			}
		}
		else if (forcusWorld.worldType == WorldType.Normal)
		{
			_TitleLabel.text = "シナリオ";
			_SideButton.SetActive(flag: false);
		}
		else
		{
			_TitleLabel.text = "ステージ選択";
			_SideButton.SetActive(flag: false);
		}
		if (forcusWorld.worldType == WorldType.SpecialMission)
		{
			m_SpecialMission.SetActive(true);
		}
		// Reset each time the page opens. For normal worlds the coroutine then waits until the
		// raid status callback sets this to true; if the server reports no raid, the coroutine
		// keeps waiting until BeginPageOut stops it.
		_RaidStageExist = false;
		if (MenuGameData.GetInstance().ForcusWorld.worldType == WorldType.Normal)
		{
			StartCoroutine("BossEncountSound");
			MenuNetworkManager.PostRaidStatus(0, gameObject, delegate(JsonRpc.RaidStatusRes res)
			{
				_RaidStageExist = res.raid_stage_exist == 1;
			});
		}
	}

	public override void BeginPageOut(WinMoniker thisMoniker)
	{
		MenuGameData.GetInstance().PrevMoniker = thisMoniker;
		// Stopping by name works because the coroutine is always started with the string overload
		// of StartCoroutine.
		StopCoroutine("BossEncountSound");
	}

	public override void EndPageOut(WinMoniker thisMoniker)
	{
		if (_NoticeLinkBanner != null)
		{
			// Removes the banner created by SetEventBannerData so it does not remain once the page
			// has left.
			Object.Destroy(_NoticeLinkBanner.gameObject);
		}
	}

	public StageGraphRoot CurrentStageGraphRoot()
	{
		return m_CurrentStageGraphRoot;
	}

	public void OnWorldPrevPrevClick()
	{
		// A negative index means the focused world is not in NormalWorlds; neither branch matches,
		// and SetWorld just redraws the current world.
		int worldIndex = MenuGameData.GetInstance().SearchNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		if (worldIndex == 0)
		{
			MenuGameData.GetInstance().SelectEvent = 0;
			MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[MenuGameData.GetInstance().NormalWorlds.Length - 1];
			MenuGameData.GetInstance().PushLocalLastNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		}
		else if (0 < worldIndex)
		{
			// Jumps back five worlds and clamps at the first, so index 3 goes to 0. Only index 0
			// itself wraps to the last world.
			worldIndex = Mathf.Max(0, worldIndex - 5);
			MenuGameData.GetInstance().SelectEvent = 0;
			MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[worldIndex];
			MenuGameData.GetInstance().PushLocalLastNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		}
		SetWorld();
	}

	public void OnWorldNextNextClick()
	{
		int worldIndex = MenuGameData.GetInstance().SearchNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		// From the last world this wraps to index 0; otherwise it jumps five ahead and clamps at
		// the last. With 10 worlds, index 7 goes to 9.
		if (MenuGameData.GetInstance().NormalWorlds.Length - 1 <= worldIndex)
		{
			MenuGameData.GetInstance().SelectEvent = 0;
			MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[0];
			MenuGameData.GetInstance().PushLocalLastNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		}
		else if (0 <= worldIndex)
		{
			worldIndex = Mathf.Min(MenuGameData.GetInstance().NormalWorlds.Length - 1, worldIndex + 5);
			MenuGameData.GetInstance().SelectEvent = 0;
			MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[worldIndex];
			MenuGameData.GetInstance().PushLocalLastNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		}
		SetWorld();
	}

	public void OnWorldPrevClick()
	{
		int worldIndex = MenuGameData.GetInstance().SearchNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		// Steps back one world and wraps from the first to the last. Like the other arrows, it
		// clears SelectEvent and records the new world as the last normal world.
		if (worldIndex == 0)
		{
			MenuGameData.GetInstance().SelectEvent = 0;
			MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[MenuGameData.GetInstance().NormalWorlds.Length - 1];
			MenuGameData.GetInstance().PushLocalLastNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		}
		else if (0 < worldIndex)
		{
			MenuGameData.GetInstance().SelectEvent = 0;
			MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[worldIndex - 1];
			MenuGameData.GetInstance().PushLocalLastNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		}
		SetWorld();
	}

	public void OnWorldNextClick()
	{
		int worldIndex = MenuGameData.GetInstance().SearchNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		// Steps forward one world and wraps from the last to the first.
		if (MenuGameData.GetInstance().NormalWorlds.Length - 1 <= worldIndex)
		{
			MenuGameData.GetInstance().SelectEvent = 0;
			MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[0];
			MenuGameData.GetInstance().PushLocalLastNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		}
		else if (0 <= worldIndex)
		{
			MenuGameData.GetInstance().SelectEvent = 0;
			MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[worldIndex + 1];
			MenuGameData.GetInstance().PushLocalLastNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		}
		SetWorld();
	}

	private void SetEventBannerData(WorldItem world)
	{
		// Any earlier banner is destroyed before a new one may be made, so at most one banner
		// exists at a time.
		if (_NoticeLinkBanner != null)
		{
			Object.Destroy(_NoticeLinkBanner.gameObject);
		}
		foreach (BannerList item in MenuGameData.GetInstance().BannerList)
		{
			// Only the first banner entry whose world id matches is used. If none matches, the
			// header title set in BeginPageIn stays visible.
			if (world.mst_id == item.mst_world_id)
			{
				_HeaderBanner.SetActive(true);
				_HeaderTitle.SetActive(false);
				GameObject obj = Util.Instantiate(_NoticeBannerPrefb, _HeaderBannerRoot.transform);
				_NoticeLinkBanner = obj.GetComponent<NoticeLinkBanner>();
				// Init receives this gameObject and the method name as a string, which is how
				// OnNoticeLinkBannerClicked gets reached.
				_NoticeLinkBanner.Init(null, item, gameObject, "OnNoticeLinkBannerClicked");
				break;
			}
		}
	}

	private void OnNoticeLinkBannerClicked(NoticeLinkBanner sender)
	{
		print("OnNoticeLinkBannerClicked");
		string detail_url = sender.GetBannerList().detail_url;
		Debug.Log("URL:" + detail_url);
		// Opens the banner's detail_url in the in-app browser, with the banner name as its title.
		WebViewManager.Instance.OpenBrowser(gameObject, detail_url, sender.GetBannerList().name, WebViewPanel.FooterType.Default);
	}

	private void SetWorld()
	{
		int worldCount = MenuGameData.GetInstance().NormalWorlds.Length;
		// All world navigation controls appear only when there is more than one normal world.
		m_PrevButton.SetActive(1 < worldCount);
		m_PrevPrevButton.SetActive(1 < worldCount);
		m_IndicatorPanel.SetActive(1 < worldCount);
		m_NextButton.SetActive(1 < worldCount);
		m_NextNextButton.SetActive(1 < worldCount);
		WorldItem forcusWorld = MenuGameData.GetInstance().ForcusWorld;
		// Both event headers are turned off first, so only the branch below that matches the world
		// type turns one back on.
		_VSHeader.Disabled();
		_OccupationHeader.Disabled();
		List<MstStage.Param> stages = MstStage.instance.list.FindAll((MstStage.Param it) => it.worldId == forcusWorld.mst_id);
		int stageEventId = 0;
		int raidEventId = 0;
		foreach (MstStage.Param stage in stages)
		{
			// If several stages carry a raid event id, the last one in list order decides raidEventId,
			// which is the event id used for the boss button and the alive query.
			if (0 < stage.mstRaidEventId)
			{
				stageEventId = stage.mstRaidEventId;
				MstEvent.Param raidEvent = MstEvent.instance.list.Find((MstEvent.Param it) => it.mstRaidEventId == stageEventId);
				if (raidEvent != null)
				{
					raidEventId = raidEvent.id;
				}
			}
		}
		m_EventBossAlive.SetActive(false);
		m_EventPointPanel.SetActive(false);
		m_WorldStarPanel.SetActive(false);
		if (forcusWorld.worldType == WorldType.Normal)
		{
			// The maximum counts three stars per non-movie stage in master data, while cleared
			// stars count each cleared difficulty of the player's quests in this world.
			int clearedStars = 0;
			int maxStars = 0;
			foreach (MstStage.Param stage in stages)
			{
				MstMap.Param map = GameInfo.StageMainMap(stage);
				if (map != null && map.mapType != MapType.Movie)
				{
					maxStars += 3;
				}
			}
			foreach (Quest quest in Player.quests)
			{
				MstStage.Param questStage = MstStage.instance.Search(quest.mst_id);
				if (questStage != null && questStage.worldId == forcusWorld.mst_id)
				{
					MstMap.Param questMap = GameInfo.StageMainMap(questStage);
					if (questMap != null && questMap.mapType != MapType.Movie)
					{
						if (quest.normal_status == StageStatus.Cleard)
						{
							clearedStars++;
						}
						if (quest.hard_status == StageStatus.Cleard)
						{
							clearedStars++;
						}
						if (quest.veryhard_status == StageStatus.Cleard)
						{
							clearedStars++;
						}
					}
				}
			}
			m_MapSelectName.text = forcusWorld.name;
			m_WorldStarPanel.SetActive(true);
			if (0 < maxStars)
			{
				// Each non-movie stage gives three stars, one per difficulty, so maxStars is the
				// maximum number of stars. Progress is scaled to 0..300, so 6 of 9 stars gives
				// 200.
				int progress = clearedStars * 300 / maxStars;
				_ProgressBar.SetProgressFlag(progress);
				m_AchievementLevel.text = progress.ToString();
			}
			// Also shown when both counts are zero, because 0 >= 0.
			m_WorldStarBarMax.gameObject.SetActive(clearedStars >= maxStars);
			int worldIndex = MenuGameData.GetInstance().SearchNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
			string worldCountText = worldCount.ToString();
			// Pads the index to the digit count of the total; with 12 worlds and index 4 this
			// gives "05/12".
			string indexText = string.Format("{0:D" + worldCountText.Length + "}", worldIndex + 1);
			m_WorldIndicator.text = indexText + "/" + worldCountText;
		}
		else if (forcusWorld.worldType == WorldType.SpecialMission)
		{
			m_MapSelectName.text = forcusWorld.name;
		}
		else if (forcusWorld.worldType == WorldType.FriendBattle || forcusWorld.worldType == WorldType.MatchingBattle)
		{
			_VSHeader.SetEventInfo(forcusWorld.name, false);
			_VSHeader.Disabled();
			_OccupationHeader.Disabled();
		}
		else if (forcusWorld.worldType == WorldType.VersusEvent)
		{
			_VSHeader.SetEventInfo(forcusWorld.name, false);
		}
		else if (forcusWorld.worldType == WorldType.CaptureBattle)
		{
			_OccupationHeader.SetEventInfo(forcusWorld.name, false);
		}
		else
		{
			m_EventStageButtonHighlight.EnableHighlight();
			// Event worlds need SelectEvent to match an MstEvent entry. selectedEvent is used without a
			// null check.
			MstEvent.Param selectedEvent = MstEvent.instance.Search(MenuGameData.GetInstance().SelectEvent);
			m_MapSelectName.text = selectedEvent.name;
			m_EventBossButton.SetActive(0 < raidEventId);
			// On success it shows the event points and whether a raid stage exists. The empty
			// failure callback leaves those panels hidden.
			Player.GetEventAlive(raidEventId, delegate(JsonRpc.EventRes res)
			{
				if (res != null)
				{
					m_EventBossAlive.SetActive(0 < res.raid_stage_exist);
					m_EventPointPanel.SetActive(true);
					m_EventPoint.text = res.event_point.ToString();
				}
			}, delegate
			{
			});
		}
		// Background, BGM and map load all follow the focused world. NextMap either reuses the
		// current model or starts a fade and a load.
		m_Background.NextBackground(forcusWorld.backgroundModel);
		SoundManager.PlayBGM(forcusWorld.bgmId);
		NextMap(forcusWorld.mst_id, forcusWorld, MenuGameData.GetInstance().SelectEvent);
	}

	private void MapInit()
	{
		int nextWorldId = -1;
		StageGraphRoot stageGraphRoot = null;
		WorldItem forcusWorld = MenuGameData.GetInstance().ForcusWorld;
		// For capture battles with a selected event, a capture request is posted; its callback
		// only logs the stage count.
		if (MenuGameData.GetInstance().SelectEvent > 0 && forcusWorld.worldType == WorldType.CaptureBattle)
		{
			MenuNetworkManager.PostEventcapture(gameObject, MenuGameData.GetInstance().SelectEvent, delegate
			{
				print("!!! success : " + MenuGameData.GetInstance().CaptureBattleStages.Count);
			});
		}
		if (m_CurrentModel != null)
		{
			stageGraphRoot = m_CurrentModel.GetComponent<StageGraphRoot>();
			m_CurrentStageGraphRoot = stageGraphRoot;
			// Runs on every MapInit, including when NextMap reuses the same model with a new world
			// or event.
			stageGraphRoot.Init(gameObject, m_ScrollRoot, m_CurrentWorld, m_CurrentEvent);
		}
		fairyBalloon.SetActive(value: false);
		if (stageGraphRoot != null && stageGraphRoot.CursorNode() != null)
		{
			print("***** init scroll value : " + -stageGraphRoot.CursorNode().transform.localPosition);
			SpringPanel.Begin(m_ScrollRoot.gameObject, -stageGraphRoot.CursorNode().transform.localPosition, m_ScrollSpeed);
			// Takes the first StageGraphButton under the cursor node, inactive ones included. The
			// balloon shows only for a new stage whose master data has fairy text.
			StageGraphButton stageGraphButton = stageGraphRoot.CursorNode().gameObject.GetComponentsInChildren<StageGraphButton>(includeInactive: true)[0];
			if (stageGraphButton.NewFlag())
			{
				MstStage.Param param = MstStage.instance.Search(stageGraphRoot.CursorNode().Id);
				if (param != null && !string.IsNullOrEmpty(param.fairyTalk))
				{
					fairyBalloon.SetActive(value: true);
					fairyBalloonText.text = param.fairyTalk;
					fairyBalloonText.Reset();
				}
			}
		}
		// Runs only while the current world is not yet marked cleared in WorldHistoris.
		if (!MenuGameData.GetInstance().WorldHistoris.ContainsKey(m_CurrentID) || !MenuGameData.GetInstance().WorldHistoris[m_CurrentID])
		{
			int openedWorldCount = 0;
			foreach (Quest quest in Player.quests)
			{
				MstStage.Param questStage = MstStage.instance.Search(quest.mst_id);
				if (questStage == null)
				{
					continue;
				}
				MstStage.Param requiredStage = MstStage.instance.Search(questStage.requireStage);
				// A quest counts as a newly opened world when its required stage is in the current
				// world, the quest itself is in another world, and that world has no cleared
				// history yet.
				if (requiredStage != null && m_CurrentID == requiredStage.worldId && questStage.worldId != requiredStage.worldId && (!MenuGameData.GetInstance().WorldHistoris.ContainsKey(questStage.worldId) || !MenuGameData.GetInstance().WorldHistoris[questStage.worldId]))
				{
					openedWorldCount++;
					MstWorld.Param openedWorld = MstWorld.instance.Search(questStage.worldId);
					// Auto-advance targets only normal worlds, and only while a normal world is
					// focused. With several matches, the last one in quest order wins.
					if (openedWorld != null && openedWorld.worldType == WorldType.Normal && MenuGameData.GetInstance().ForcusWorld.worldType == WorldType.Normal)
					{
						nextWorldId = questStage.worldId;
					}
				}
			}
			if (0 < openedWorldCount)
			{
				// Marking the current world as cleared makes the clear effect play once, because
				// the check above fails on later visits.
				MenuGameData.GetInstance().PushWorldHistory(m_CurrentID, cleard: true);
				Object.Instantiate(m_WorldClearEffectPrefab);
			}
		}
		if (MenuGameData.GetInstance().StageHistoris.ContainsKey(m_CurrentID))
		{
			int stageHistory = MenuGameData.GetInstance().StageHistoris[m_CurrentID];
			// A negative stage history value is rewritten as its absolute value, so the new-stage
			// effect plays once per recorded value.
			if (stageHistory < 0)
			{
				MenuGameData.GetInstance().PushStageHistory(m_CurrentID, Mathf.Abs(stageHistory));
				Object.Instantiate(m_NewStageEffectPrefab);
			}
		}
		TutorialController.instance.EventFire("AdvanceMapView/MapInit");
		if (0 > nextWorldId)
		{
			return;
		}
		int nextWorldIndex = MenuGameData.GetInstance().SearchNormalWorld(nextWorldId);
		if (0 <= nextWorldIndex)
		{
			MenuGameData.GetInstance().SelectEvent = 0;
			// Switching the focus here calls SetWorld again, which starts loading the newly opened
			// world's map.
			MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[nextWorldIndex];
			MenuGameData.GetInstance().PushLocalLastNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
			SetWorld();
		}
	}

	private void Update()
	{
		bool loading;
		// Idle state, with no load pending and no prefab waiting: the mask opens at 2 per second,
		// taking 0.5 s from 1 to 0.
		if (m_NextID == -1 && m_NextPrefab == null)
		{
			m_MaskLevel = Mathf.Max(0f, m_MaskLevel - Time.deltaTime * 2f);
			if (m_CurrentStageGraphRoot != null && m_CurrentStageGraphRoot.ScrollArea() != null)
			{
				Vector3 localPosition = m_ScrollRoot.transform.localPosition;
				// Parallax offset is the scroll position divided by the scroll area size (at least
				// 1000), clamped to -1..1. A root x of -500 with width 2000 gives 0.25.
				float offsetX = (0f - localPosition.x) / Mathf.Max(1000f, m_CurrentStageGraphRoot.ScrollArea().width);
				float offsetY = (0f - m_ScrollRoot.transform.localPosition.y) / Mathf.Max(1000f, m_CurrentStageGraphRoot.ScrollArea().height);
				offsetX = Mathf.Max(-1f, Mathf.Min(offsetX, 1f));
				offsetY = Mathf.Max(-1f, Mathf.Min(offsetY, 1f));
				m_Background.SetOffset(new Vector2(offsetX, offsetY));
			}
			else
			{
				m_Background.SetOffset(new Vector2(0f, 0f));
			}
			loading = false;
		}
		else
		{
			m_MaskLevel = Mathf.Min(m_MaskLevel + Time.deltaTime * 2f, 1f);
			loading = true;
			// The old model is swapped out only once the mask is fully closed and the prefab has
			// arrived, so the exchange happens out of view.
			if (m_MaskLevel == 1f && m_NextPrefab != null)
			{
				if (m_CurrentModel != null)
				{
					Object.Destroy(m_CurrentModel);
				}
				GameObject model = Util.Instantiate(m_NextPrefab, m_ScrollRoot.gameObject.transform);
				StageGraphRoot stageGraphRoot = model.GetComponent<StageGraphRoot>();
				stageGraphRoot.ResetButton();
				m_CurrentModel = model;
				m_CurrentWorld = m_NextWorld;
				m_CurrentEvent = m_NextEvent;
				m_NextWorld = null;
				m_NextEvent = 0;
				m_NextPrefab = null;
				MapInit();
			}
		}
		float fadeLevel = m_MaskLevel;
		if (loading)
		{
			// While loading, the pivot moves linearly at twice the rate and reaches 640 at mask
			// 0.5. While idle it follows the fourth power, so mask 0.5 gives 0.0625*640 = 40.
			fadeLevel *= 2f;
		}
		else
		{
			fadeLevel *= fadeLevel;
			fadeLevel *= fadeLevel;
		}
		m_FadePivot.transform.localPosition = new Vector3(fadeLevel * 640f, 0f, 0f);
		if (m_MaskLevel == 0f)
		{
			m_WaitLevel = Mathf.Max(0f, m_WaitLevel - Time.deltaTime * 2f);
		}
		else
		{
			// The wait level rises at 0.5 per second while the mask is not fully open. The alpha
			// formula keeps the cursor hidden until the level passes 0.5, which takes at least one
			// second from zero.
			m_WaitLevel = Mathf.Min(m_WaitLevel + Time.deltaTime * 0.5f, 1f);
		}
		m_WaitCursor.alpha = Mathf.Max(m_WaitLevel * 2f - 1f, 0f);
	}

	private void Load(int id)
	{
		string prefabName = ResourceNames.StageSelect(id);
		// The prefab name gets a difficulty suffix for worlds split by difficulty; otherwise the
		// suffix is empty.
		prefabName += GetWorldSplitName(id);
		Debug.Log("PrefabName=" + prefabName);
		AssetBundleController.instance.LoadAsset(prefabName, false, delegate(Object o)
		{
			GameObject prefab = o as GameObject;
			// If the request changed while loading, this prefab is dropped and the newer m_NextID
			// is loaded instead. That chain continues until the loaded id matches the request.
			if (m_NextID == id)
			{
				m_NextID = -1;
				m_CurrentID = id;
				m_NextPrefab = prefab;
			}
			else if (m_NextID != -1)
			{
				Load(m_NextID);
			}
			return null;
		}, null);
	}

	public void NextMap(int id, WorldItem world, int eventId)
	{
		if (m_NextID == -1)
		{
			// When idle, the same map id reuses the model and reinitialises it at once; a
			// different id starts a load and lets Update fade.
			if (m_CurrentID == id)
			{
				m_CurrentWorld = world;
				m_CurrentEvent = eventId;
				MapInit();
			}
			else
			{
				m_NextID = id;
				m_NextWorld = world;
				m_NextEvent = eventId;
				m_NextPrefab = null;
				Load(id);
			}
		}
		else
		{
			// A load is already running, so only the target is overwritten. Load's callback sees
			// the new id and chains to it.
			m_NextID = id;
			m_NextWorld = world;
			m_NextEvent = eventId;
		}
	}

	public void OnStageButtonClick(StageSelectEvent sender)
	{
		MstStage.Param param = MstStage.instance.Search(sender.node.Id);
		MenuGameData.GetInstance().SelectTarget = 0L;
		MenuGameData.GetInstance().SelectRaid = 0L;
		// Records the selection in MenuGameData before MyRoomTop opens the selection view; param
		// must be found for the clicked node.
		MenuGameData.GetInstance().SelectWorld = param.worldId;
		MenuGameData.GetInstance().SelectStage = param.id;
		int difficulty = 0;
		foreach (Quest quest in Player.quests)
		{
			if (quest.mst_id == param.id)
			{
				// The difficulty comes from the first quest for this stage: a nonzero very-hard
				// status picks VeryHard, otherwise a nonzero hard status picks Hard, otherwise 0.
				if (quest.veryhard_status != 0)
				{
					difficulty = (int) StageDifficulty.VeryHard;
				}
				else if (quest.hard_status != 0)
				{
					difficulty = (int) StageDifficulty.Hard;
				}
				break;
			}
		}
		MenuGameData.GetInstance().SelectDifficulty = difficulty;
		_SEAudioClip.Play();
		m_MyRoomTop.OnAdvanceMapSelectClick();
		m_BossButton.SetActive(false);
	}

	public void OnCancelSideViewClick()
	{
		WorldItem forcusWorld = MenuGameData.GetInstance().ForcusWorld;
		if (forcusWorld.worldType == WorldType.FriendBattle)
		{
			// Friend battles go back to the friend profile. Other worlds return to the map and
			// restart the boss-sound wait.
			m_MyRoomTop.OnFriendsProfileClick();
		}
		else
		{
			m_MyRoomTop.OnAdvanceMapClick();
			StartCoroutine("BossEncountSound");
		}
	}

	public void OnBossButtonClick(BossSelectEvent sender)
	{
		MstStage.Param param = MstStage.instance.Search(sender.raidstage.mst_stage_id);
		MenuGameData.GetInstance().SelectTarget = 0L;
		// Same flow as a stage click, but the raid id comes from the clicked raid stage, and no
		// sound or boss-button change happens here.
		MenuGameData.GetInstance().SelectRaid = sender.raidstage.id;
		MenuGameData.GetInstance().SelectWorld = param.worldId;
		MenuGameData.GetInstance().SelectStage = param.id;
		int difficulty = 0;
		foreach (Quest quest in Player.quests)
		{
			if (quest.mst_id == param.id)
			{
				if (quest.veryhard_status != 0)
				{
					difficulty = (int) StageDifficulty.VeryHard;
				}
				else if (quest.hard_status != 0)
				{
					difficulty = (int) StageDifficulty.Hard;
				}
				break;
			}
		}
		MenuGameData.GetInstance().SelectDifficulty = difficulty;
		m_MyRoomTop.OnAdvanceMapSelectClick();
	}

	public void OnButton_QuestReload()
	{
		int worldIndex = MenuGameData.GetInstance().SearchNormalWorld(MenuGameData.GetInstance().ForcusWorld.mst_id);
		// The success and failure callbacks both redraw the world with SetWorld.
		Player.QuestReload(WorldType.Normal, worldIndex, delegate
		{
			SetWorld();
		}, delegate
		{
			SetWorld();
		});
	}

	private string GetWorldSplitName(int world_mstID)
	{
		List<MstStage.Param> stages = MstStage.instance.list.FindAll((MstStage.Param it) => it.worldId == world_mstID);
		bool split = false;
		foreach (MstStage.Param stage in stages)
		{
			// A world counts as split when any of its stages has a positive worldDifficulty.
			if (stage.worldDifficulty > 0)
			{
				split = true;
				Debug.Log("難度分割をされているワールドです:WorldID=" + world_mstID);
				break;
			}
		}
		if (!split)
		{
			Debug.Log("難度分割をしていないワールドです:WorldID=" + world_mstID);
			return string.Empty;
		}
		int difficulty = 0;
		if (MenuGameData.GetInstance().StageHistoris.ContainsKey(world_mstID))
		{
			// The stage history value may be negative for a new stage, so its absolute value is
			// used as the map id. For example, -205 finds the stage with mapId 205.
			int mapId = Mathf.Abs(MenuGameData.GetInstance().StageHistoris[world_mstID]);
			foreach (MstStage.Param stage in stages)
			{
				if (stage.mapId == mapId)
				{
					difficulty = stage.worldDifficulty;
					break;
				}
			}
		}
		// With no history or no matching map, difficulty 1 is used. Difficulties 1, 2 and 3 map to
		// suffixes "_0", "_1" and "_2"; any other value gives no suffix.
		if (difficulty == 0)
		{
			difficulty = 1;
		}
		Debug.Log("SplitDifficulty:" + difficulty);
		return difficulty switch
		{
			1 => "_0", 
			2 => "_1", 
			3 => "_2", 
			_ => string.Empty, 
		};
	}

	private IEnumerator BossEncountSound()
	{
		// Waits frame by frame, first for a raid stage to be reported and then for SoundManager to
		// exist, followed by a further half second.
		while (!_RaidStageExist)
		{
			yield return new WaitForEndOfFrame();
		}
		while (SoundManager.GetInstance() == null)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(0.5f);
		m_BossButton.SetActive(_RaidStageExist);
		// The sound plays only if the button is active in the hierarchy and a normal world is
		// still focused after the wait.
		if (m_BossButton.gameObject.activeInHierarchy && MenuGameData.GetInstance().ForcusWorld.worldType == WorldType.Normal)
		{
			_BossEncounted_SE.Play();
			Debug.LogWarning("seName=" + _BossEncounted_SE.m_ClipName);
		}
	}

	public void OnJumpExchangeItem()
	{
		print("+++++ OnJumpExchangeItemPage");
		m_MyRoomTop.OnBarracksItemExchangeClick();
	}

	public void OnJumpRewardItem()
	{
		print("+++++ OnJumpExchangeItemPage");
		m_MyRoomTop.OnAdvancePanelEventClick();
	}

	public void OnNormalRaidBossClicked()
	{
		// The boss page opens only from the PostRaidInfo callback, after the raid info request has
		// answered.
		MenuNetworkManager.PostRaidInfo(0, gameObject, delegate
		{
			m_MyRoomTop.OnAdvanceNormalBoss();
		});
	}
}
