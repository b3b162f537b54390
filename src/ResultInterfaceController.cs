/*
 * Drives the post-battle result screen. Start takes the first non-null finish response in
 * StageLoader.gameInfo, checked in the order raid, friend battle, quest, event battle, and hands
 * it to the matching OpenResult overload. That overload fills the friend rows, stacks one unit
 * panel per returned unit and lays out reward icons on the normal and first-reward pages. Taps,
 * from the player or from the auto-tap switch, go through OnResultBaseTap. It moves through the
 * UNITS, NORMAL_ITEM and BREAKTHROUGH_ITEM pages and opens any unopened icons. When the pages are
 * done, OnGoTo either shows the raid boss and rebinds auto-tap to OBossBaseTap, or refreshes user
 * data and loads HomeMenu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Most serialized references below are used directly, so they must be assigned in the inspector.
/// Only AutoTapInit returns early when _AutoTapObject is unassigned.
/// </summary>
public class ResultInterfaceController : MonoBehaviour
{

	//===============     <Unity BindProerties 参考など>  ===============

	[SerializeField]
	private UIIcon m_StageIcon;    // ステージのアイコンを表示するための UIIcon

	/// <summary>
	/// Slot i shows gameinfo.friends[i]. Icon load callbacks exist only for slot indices 0 to 4
	/// (OnLoadIcon0 to OnLoadIcon4).
	/// </summary>
	[SerializeField]
	private ResultInterfaceFriend[] m_StageFriends;    // サポートユーザーを表示するためのデータ群

	/// <summary>
	/// Unit panels are parented here and stacked downward 112 units apart. Update shifts the view
	/// once after each OpenResult.
	/// </summary>
	[SerializeField]
	private UIScrollView m_ResultUnitScrollView;    // 使用したキャラクター一覧をアニメーションで表示するためのスクロールビュー

	[SerializeField]
	private GameObject m_ResultUnitPanelPrefb;    // 使用したキャラクターを表示するためのプレハブ

	[SerializeField]
	private GameObject m_IconPrefb;    // ドロップしたアイテムを表示するためのプレハブ

	/// <summary>
	/// Pages 1 to 3 and their bottom parts sit 640 units apart horizontally. The page-click methods
	/// spring them so that the chosen page lands at x = 0.
	/// </summary>
	[SerializeField]
	private GameObject m_Page1;    // ユニット一覧とスリット表示部分

	[SerializeField]
	private GameObject m_Page2;   // 通常アイテム表示部分

	[SerializeField]
	private GameObject m_Page3;    // 限界突破アイテム表示部分

	[SerializeField]
	private GameObject m_Page1Bottom;    // ページ内容。下部のアニメーションに使用

	[SerializeField]
	private GameObject m_Page2Bottom;    // リザルトページ内容。下部のアニメーションに使用

	[SerializeField]
	private GameObject m_Page3Bottom;    // リザルトページ内容。下部のアニメーションに使用

	[SerializeField]
	private GameObject m_ItemIconRoot;    // 報酬アイテムを表示するアイテム一覧パネル

	[SerializeField]
	private GameObject m_BreakThroughItemIconRoot;    // 限界突破したユニットの報酬アイテムを表示する限界突破アイテム一覧パネル

	[SerializeField]
	private GameObject m_PartyMaxMessagePrefab;    // パーティ上限の報酬を受け取った際に表示のプレハブ

	[SerializeField]
	private GameObject m_UnitMaxMessagePrefab;    // プレゼントボックスに飛ぶ/飛ばない問わず 所持ユニット数が満タンの報酬を受け取った際に表示のプレハブ

	[SerializeField]
	private GameObject m_LvUpEffectPrefab;    // 経験値ゲージがレベルアップした際に表示するエフェクトのプレハブ

	[SerializeField]
	private GameObject m_BossRoot;

	[SerializeField]
	private UIIcon m_BossIcon;    // ボスを表示するための UIIcon

	[SerializeField]
	private GameObject m_RaidRewardDlg;    // イベント報酬獲得ダイアログ

	[SerializeField]
	private GameObject m_RaidRewardDlgSimple;    // イベント報酬獲得ダイアログ:軽量バージョン

	[SerializeField]
	private UILabel m_EventPoint;    // イベントポイント演出のラベル

	[SerializeField]
	private TweenAlpha m_EventPointAlpha;    // イベントポイント演出のラベルに対するアルファ値

	[SerializeField]
	private GameObject m_MissionUpdatePrefb;    // ミッション更新を知らせるポップアップのプレハブ

	[SerializeField]
	private AutoTapSwitch _AutoTapObject; // オートボタン

	[SerializeField]
	private UIScrollView _ItemScrollView;    // アイテムを表示するためのスクロールビュー

	[SerializeField]
	private UIScrollBar _ItemScrollBar;    // スクロールバーを表示するためのUIScrollBar

	[SerializeField]
	private UISprite _ScroolElea;    // アイテムを表示するエリアを表示するためのUISprite

	//===============     </Unity BindProerties 参考など>  ===============

	private List<ResultItemIcon> m_Icons = new List<ResultItemIcon>();
	/// <summary>
	/// Icons are added in reward order. The all-get methods open them in this order, staggered in
	/// time.
	/// </summary>
	private List<ResultItemIcon> m_BreakThroughIcons = new List<ResultItemIcon>();

	/// <summary>
	/// Rebuilt by each OpenResult before the friend icon loads start. It is kept so that OnDestroy
	/// can unlink the same delegates from IconManager.
	/// </summary>
	IconData.OnLoadIcon[] m_OnLoadCallbacks;
	[SerializeField]
	private UILabel m_MyRespectPointLabel;

	[SerializeField]
	private GameObject m_TapGuideObject;

	[SerializeField]
	private GameObject m_WaitingObject;
	/// <summary>
	/// Set by RareRewardCheck during OpenResult and read by AutoTapInit. Start resets it after
	/// AutoTapInit has read it.
	/// </summary>
	bool m_IsRareReward = false;

	private RaidRewardDialog m_GetPointDialog = null;
	/// <summary>
	/// Counts OnResultBaseTap calls made once every icon on the current item page is open, while
	/// auto-tap is on and visible. The page is held until the count reaches m_AllOpenWaitFrame.
	/// </summary>
	private int m_AllOpenWaitCount = 0;
	private int m_AllOpenWaitFrame = 20;
	/// <summary>
	/// Makes CheckEvaluation open the review dialog at most once per screen.
	/// </summary>
	private bool m_OpendReviewDialog = false;


	/// <summary>
	/// Set once OnGoTo starts leaving for HomeMenu. From then on OnResultBaseTap ignores every tap.
	/// </summary>
	private bool m_ResultTap;

	/// <summary>
	/// Guards OBossBaseTap so a repeated tap or auto-tap cannot send a second RaidStart.
	/// </summary>
	private bool m_RaidStart;

	/// <summary>
	/// Holds the single unit-max or party-max message. OnIconOpen creates a new one only while this
	/// is null.
	/// </summary>
	public GameObject _MaxMessage;

	/// <summary>
	/// Removes this component's callbacks from IconManager: the five friend slot loaders plus the
	/// boss image loader used in OnGoTo.
	/// </summary>
	void OnDestroy() {
		// The bound is zero when no OpenResult ran, because m_OnLoadCallbacks is then null.
		for(int i = 0; i < (m_OnLoadCallbacks == null ? 0 : m_OnLoadCallbacks.Length); ++i) {
			IconManager.GetInstance().DelegateUnlink(m_OnLoadCallbacks[i]);
		}
		IconManager.GetInstance().DelegateUnlink(OnLoadChar);
	}

	// Use this for initialization
	void Start() {
		// In Unity, targetFrameRate is ignored while vSyncCount is non-zero, so vsync is switched
		// off first.
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = Player.DEFAULTFRAMERATE;

		m_WaitingObject.SetActive(false);
		m_GetPointDialog = null;
		// Only the first non-null result is shown. The raid reward dialog and the event battle
		// dialog below are checked independently of this choice.
		if(StageLoader.gameInfo != null) {
			if(StageLoader.gameInfo.resultRaidFinishRes != null) {
				OpenResult(StageLoader.gameInfo.resultPlayerUnits, StageLoader.gameInfo.resultRaidFinishRes);
			} else if(StageLoader.gameInfo.resultFriendbattleFinishRes != null) {
				OpenResult(StageLoader.gameInfo.resultPlayerUnits, StageLoader.gameInfo.resultFriendbattleFinishRes);
			} else if(StageLoader.gameInfo.resultQuestFinishRes != null) {
				OpenResult(StageLoader.gameInfo.resultPlayerUnits, StageLoader.gameInfo.resultQuestFinishRes);
			} else if(StageLoader.gameInfo.resultEventBattleFinishRes != null) {
				OpenResult(StageLoader.gameInfo.resultPlayerUnits, StageLoader.gameInfo.resultEventBattleFinishRes);
			} else {
				Debug.LogWarning("該当リザルトデータが無い");
			}

			// イベント報酬
			//リザルト時の演出と同じタイミングで表示させることを考えると、リザルト画面で演出を
			//始める方が表示させることが容易なので、リザルト側で演出を始めることにする
			if(StageLoader.gameInfo.resultRaidRewardRes != null) {
				// The full raid reward dialog is spawned here rather than elsewhere so its
				// animation starts together with the result screen.
				GameObject rewardDlg = GameObject.Instantiate(m_RaidRewardDlg);
				RaidRewardDialog dlg = rewardDlg.GetComponent<RaidRewardDialog>();
				print("+++++ OpenResult ここでイベント情報を表示するか決める : " + MenuGameData.GetInstance().SelectEvent);
				// An event is treated as active only when MenuGameData.SelectEvent is greater than
				// 0.
				bool isEvent = (MenuGameData.GetInstance().SelectEvent > 0) ? true : false;// 0 すなわち仕様イベント無しならば false
				dlg.OpenResult(StageLoader.gameInfo.resultRaidRewardRes, StageLoader.gameInfo.currentPartyCount, StageLoader.gameInfo.currentUnitCount, StageLoader.gameInfo, isEvent);
				m_GetPointDialog = dlg;
			}
			// If both a raid reward and an event battle result exist, this assignment replaces the
			// raid dialog in m_GetPointDialog. Auto-tap then drives only the simple dialog.
			if(StageLoader.gameInfo.resultEventBattleFinishRes != null) {
				GameObject rewardDlg2 = GameObject.Instantiate(m_RaidRewardDlgSimple);
				RaidRewardDialog dlg2 = rewardDlg2.GetComponent<RaidRewardDialog>();
				Debug.Log("イベントバトルのダイアログ表示");
				dlg2.OpenResultEventBattle(StageLoader.gameInfo.resultEventBattleFinishRes, StageLoader.gameInfo);
				m_GetPointDialog = dlg2;
			}




			// ミッション達成報酬更新のお知らせ
			if(string.Compare(StageLoader.gameInfo.updateMissionClearedAt, Player.user_update_mission_cleared_at()) != 0) {
				PlayerPrefs.SetString("update_mission_cleared_at_eff", Player.user_update_mission_cleared_at());
				PlayerPrefs.Save();
				GameObject.Instantiate(m_MissionUpdatePrefb);
			}
		}

		// Must run after OpenResult, because OpenResult's RareRewardCheck decides whether auto-tap
		// is forced off here.
		AutoTapInit();
		m_IsRareReward = false;
		m_AllOpenWaitCount = 0;
	}

	/// <summary>
	/// 初期の余裕分だけ、使用ユニットのスクロールに初期の余裕を考慮する
	/// </summary>
	private bool m_Init = false;
	/// <summary>
	/// On the first frame after m_Init is cleared, moves the scroll view's content by the negative
	/// of its current local position, so the unit list starts at the view's origin. Each OpenResult
	/// clears m_Init, so this happens again after a new result.
	/// </summary>
	void Update() {
		if(!m_Init) {
			m_Init = true;
			m_ResultUnitScrollView.MoveRelative(-m_ResultUnitScrollView.transform.localPosition);
		}
	}


	/// <summary>
	/// ユーザー経験値ゲインアニメ終了時の演出を行うメソッド
	/// 設定している演出対象に対して、レベルアップ時の演出を行う
	/// </summary>
	/// <param name="sender"></param>
	void UserLevelUpExp(SpriteGrowWidthAnimation sender, int lvl) {
		UIWidget w = sender.GetComponent<UIWidget>();
		GameObject go = Util.Instantiate(m_LvUpEffectPrefab, w.transform);
		go.transform.localPosition += new Vector3(sender.m_BaseWidth, 0f, 0f);
	}

	/// <summary>
	/// ユニット経験値ゲインアニメ終了時の演出を行うメソッド
	/// 設定している演出対象に対して、レベルアップ時の演出を行う
	/// </summary>
	/// <param name="sender"></param>
	void UnitLevelUpExp(SpriteGrowWidthAnimation sender, int lvl) {
		UIWidget w = sender.GetComponent<UIWidget>();
		GameObject go = Util.Instantiate(m_LvUpEffectPrefab, w.transform);
		go.transform.localPosition += new Vector3(sender.m_BaseWidth, 0f, 0f);
	}

	/// <summary>
	/// Each flag is written only while it is still 0. Once a call stores 1, later calls leave it
	/// alone. For example, if SendToBarrack is 0 and sendToBarrack is true, the flag becomes 1; a
	/// later call with false does not change it.
	/// </summary>
	void SetTutorialFlag(bool sendToBarrack, bool sendToMailBox) {
		if(TutorialController.GetTutorialFlag("SendToBarrack") == 0) {
			TutorialController.SetTutorialFlag("SendToBarrack", sendToBarrack ? 1 : 0);
		}
		if(TutorialController.GetTutorialFlag("SendToMailBox") == 0) {
			TutorialController.SetTutorialFlag("SendToMailBox", sendToMailBox ? 1 : 0);
		}
	}
	/// <summary>
	/// Raid result. Fills the friend rows, appends respect points, computes the remaining capacity,
	/// stacks one panel per unit and lays out the rewards. The capacity values are the party space
	/// (Player.MAXUNITS minus currentPartyCount) and the owned-unit space (the level's maxUnit plus
	/// additional_unit minus currentUnitCount).
	/// </summary>
	public void OpenResult(List<ResultUnitData> ruds, JsonRpc.RaidFinishRes res) {
		Debug.Log("+++++ OpenRaidResult");
		m_Init = false;
		GameInfo gameinfo = StageLoader.gameInfo;

		int party_space = 0;
		int unit_space = 0;

		int friendNum = 0;
		if(gameinfo != null) {
			friendNum = gameinfo.friends.Length;
			party_space = gameinfo.currentPartyCount;
			unit_space = gameinfo.currentUnitCount;
		}

		friendNum = Mathf.Min(friendNum, m_StageFriends.Length);
		// Must be built before the loop below, which passes m_OnLoadCallbacks[i] to each slot's
		// icon load.
		m_OnLoadCallbacks = new IconData.OnLoadIcon[] { OnLoadIcon0, OnLoadIcon1, OnLoadIcon2, OnLoadIcon3, OnLoadIcon4 };

		for(int i = 0; i < friendNum; ++i) {
			IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(gameinfo.friends[i].leader_unit.mst_id), string.Empty, m_OnLoadCallbacks[i]);
			m_StageFriends[i].message.text = gameinfo.friends[i].name;
		}

		// Slots beyond the available friends are blanked, so no text is left over from the prefab.
		for(int i = friendNum; i < m_StageFriends.Length; ++i) {
			m_StageFriends[i].message.text = string.Empty;
		}

		// Appends " +N" to the names, so it has to run after the name loop above.
		RespectPointView(gameinfo.friends, res.my_respect_point, res.friend_respect_point);
		gameObject.SetActive(true);

		int res_party_space = Player.MAXUNITS - party_space;

		// Worked example: with maxUnit 50, additional_unit 10 and currentUnitCount 55, five more
		// units fit before rewards overflow.
		int res_unit_space = MstUserLevelExp.instance.Search(Player.user.level).maxUnit + Player.user.additional_unit - unit_space;


		if(res != null) {
			Debug.Log("RaidFinishRes:" + res.my_respect_point + "|" + res.friend_respect_point);
			int y = 0;
			float duration = 0.0f;
			foreach(var unit in res.units) {
				GameObject go = Util.Instantiate(m_ResultUnitPanelPrefb, m_ResultUnitScrollView.transform);
				// Panels go at y = 0, -112, -224 and so on, in the order of res.units.
				go.transform.localPosition = new Vector3(0f, -y);

				ResultUnitPanel new_panel = go.GetComponent<ResultUnitPanel>();
				new_panel.Init_GaugeSetting(unit);
				duration += 0.5f;
				y += 112;
			}

			if(res.rewards.Length > 0) {
				// The spaces are passed by ref, so units given here reduce the capacity that any
				// later reward call sees.
				SetRewardIcons(res.rewards, ref res_party_space, ref res_unit_space);
			}
		}
	}

	/// <summary>
	/// Quest result. Same flow as the raid overload, plus an optional event point dialog and
	/// first-clear rewards on the third page.
	/// </summary>
	public void OpenResult(List<ResultUnitData> ruds, JsonRpc.QuestFinishRes res) {
		Debug.Log("+++++ OpenQuestResult");
		m_Init = false;
		float duration = 0.0f;
		int party_space = 0;
		int unit_space = 0;

		GameInfo gameinfo = StageLoader.gameInfo;
		m_OnLoadCallbacks = new IconData.OnLoadIcon[] { OnLoadIcon0, OnLoadIcon1, OnLoadIcon2, OnLoadIcon3, OnLoadIcon4 };

		int friendNum = 0;
		if(gameinfo != null) {
			friendNum = gameinfo.friends.Length;
			party_space = gameinfo.currentPartyCount;
			unit_space = gameinfo.currentUnitCount;
		}

		friendNum = Mathf.Min(friendNum, m_StageFriends.Length);

		for(int i = 0; i < friendNum; ++i) {
			IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(gameinfo.friends[i].leader_unit.mst_id), string.Empty, m_OnLoadCallbacks[i]);
			m_StageFriends[i].message.text = gameinfo.friends[i].name;
		}

		for(int i = friendNum; i < m_StageFriends.Length; ++i) {
			m_StageFriends[i].message.text = string.Empty;
		}

		gameObject.SetActive(true);

		int res_party_space = Player.MAXUNITS - party_space;
		int res_unit_space = MstUserLevelExp.instance.Search(Player.user.level).maxUnit + Player.user.additional_unit - unit_space;

		// Cleared so that only a dialog opened in this call counts. Start may still replace it
		// with the raid reward dialog afterwards.
		m_GetPointDialog = null;
		if(res != null) {

			if(IsEventDialogOpenCheck(res)) {
				m_GetPointDialog = OpenEventPointDialog(res);
			}

			int y = 0;
			foreach(var unit in res.units) {
				GameObject go = Util.Instantiate(m_ResultUnitPanelPrefb, m_ResultUnitScrollView.transform);
				go.transform.localPosition = new Vector3(0f, -y);

				ResultUnitPanel new_panel = go.GetComponent<ResultUnitPanel>();
				new_panel.Init_GaugeSetting(unit);
				// Gives each panel a reference to the parent scroll view it was placed in.
				new_panel.m_ParentScroolView = m_ResultUnitScrollView;
				duration += 0.5f;
				y += 112;
			}

			if(res.rewards.Length > 0) {
				SetRewardIcons(res.rewards, ref res_party_space, ref res_unit_space);
			}
			// First-clear rewards continue from the capacity left over after the regular rewards.
			if(res.first_rewards.Length > 0) {
				SetFirstRewardIcons(res.first_rewards, ref res_party_space, ref res_unit_space);
			}

			RespectPointView(gameinfo.friends, res.my_respect_point, res.friend_respect_point);

		}
	}

	/// <summary>
	/// フレンドバトル用
	/// イベント報酬の表示の都合上、終了ポップが表示されていないか確認してから、
	/// フレンド関連のポップを表示する必要があるので、区別することにする
	/// </summary>
	/// <param name="ruds"></param>
	/// <param name="res"></param>
	public void OpenResult(List<ResultUnitData> ruds, JsonRpc.FriendbattleFinishRes res) {
		Debug.Log("OpenFriendResult");
		float duration = 0.0f;
		m_Init = false;
		GameInfo gameinfo = StageLoader.gameInfo;
		int friendNum = 0;

		if(gameinfo != null) {
			friendNum = gameinfo.friends.Length;
		}

		friendNum = Mathf.Min(friendNum, m_StageFriends.Length);
		m_OnLoadCallbacks = new IconData.OnLoadIcon[] { OnLoadIcon0, OnLoadIcon1, OnLoadIcon2, OnLoadIcon3, OnLoadIcon4 };

		for(int i = 0; i < friendNum; ++i) {
			IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(gameinfo.friends[i].leader_unit.mst_id), string.Empty, m_OnLoadCallbacks[i]);
			m_StageFriends[i].message.text = gameinfo.friends[i].name;
		}

		for(int i = friendNum; i < m_StageFriends.Length; ++i) {
			m_StageFriends[i].message.text = string.Empty;
		}

		gameObject.SetActive(true);

		int res_party_space = Player.MAXUNITS - gameinfo.currentPartyCount;
		int res_unit_space = MstUserLevelExp.instance.Search(Player.user.level).maxUnit + Player.user.additional_unit - gameinfo.currentUnitCount;

		if(res != null) {
			int y = 0;
			foreach(var unit in res.units) {
				GameObject go = Util.Instantiate(m_ResultUnitPanelPrefb, m_ResultUnitScrollView.transform);
				go.transform.localPosition = new Vector3(0f, -y);

				ResultUnitPanel new_panel = go.GetComponent<ResultUnitPanel>();
				new_panel.Init_GaugeSetting(unit);
				duration += 0.5f;
				y += 112;
			}
			// The own respect label is emptied, and RespectPointView is not called, so friend rows
			// keep their plain names.
			m_MyRespectPointLabel.text = string.Empty;
			if(res.rewards.Length > 0) {
				print("res.rewards : " + res.rewards.Length);
				SetRewardIcons(res.rewards, ref res_party_space, ref res_unit_space);
			}
		}
	}


	/// <summary>
	/// イベントバトルクリア
	/// </summary>
	/// <param name="ruds"></param>
	/// <param name="res"></param>
	public void OpenResult(List<ResultUnitData> ruds, JsonRpc.EventbattleFinishRes res) {
		Debug.Log("+++++ OpenRaidResult - EventbattleFinishRes()");
		m_Init = false;
		GameInfo gameinfo = StageLoader.gameInfo;
		int party_space = 0;
		int unit_space = 0;

		int friendNum = 0;
		if(gameinfo != null) {
			friendNum = gameinfo.friends.Length;
			party_space = gameinfo.currentPartyCount;
			unit_space = gameinfo.currentUnitCount;
		}

		friendNum = Mathf.Min(friendNum, m_StageFriends.Length);
		m_OnLoadCallbacks = new IconData.OnLoadIcon[] { OnLoadIcon0, OnLoadIcon1, OnLoadIcon2, OnLoadIcon3, OnLoadIcon4 };

		for(int i = 0; i < friendNum; ++i) {
			IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(gameinfo.friends[i].leader_unit.mst_id), string.Empty, m_OnLoadCallbacks[i]);
			m_StageFriends[i].message.text = gameinfo.friends[i].name;
		}

		for(int i = friendNum; i < m_StageFriends.Length; ++i) {
			m_StageFriends[i].message.text = string.Empty;
		}

		gameObject.SetActive(true);

		int res_party_space = Player.MAXUNITS - party_space;
		int res_unit_space = MstUserLevelExp.instance.Search(Player.user.level).maxUnit + Player.user.additional_unit - unit_space;

		if(res != null) {
			int y = 0;
			float duration = 0.0f;
			foreach(var unit in res.units) {
				GameObject go = Util.Instantiate(m_ResultUnitPanelPrefb, m_ResultUnitScrollView.transform);
				go.transform.localPosition = new Vector3(0f, -y);

				ResultUnitPanel new_panel = go.GetComponent<ResultUnitPanel>();
				new_panel.Init_GaugeSetting(unit);
				duration += 0.5f;
				y += 112;
			}

			if(res.rewards.Length > 0) {
				SetRewardIcons(res.rewards, ref res_party_space, ref res_unit_space);
			}

			foreach(var r in res.rewards) {
				Debug.LogWarning("reward:type=" + r.type + ",mstID" + r.mst_id + ",amount=" + r.amount);
			}
			Debug.LogWarning("ep=" + res.event_point + ",get_ep=" + res.get_event_point);
		}
	}


	#region ステージアイコンの取得

	/// <summary>
	/// A null icon leaves the slot unchanged. The numbered wrappers below exist because the load
	/// callback receives only the icon, so each wrapper fixes its slot index.
	/// </summary>
	void OnLoadIcon(IconDataRef icon, int index) {
		if(icon != null) {
			m_StageFriends[index].icon.IconDataRef = icon;
		}
	}

	void OnLoadIcon0(IconDataRef icon) {
		OnLoadIcon(icon, 0);
	}
	void OnLoadIcon1(IconDataRef icon) {
		OnLoadIcon(icon, 1);
	}
	void OnLoadIcon2(IconDataRef icon) {
		OnLoadIcon(icon, 2);
	}
	void OnLoadIcon3(IconDataRef icon) {
		OnLoadIcon(icon, 3);
	}
	void OnLoadIcon4(IconDataRef icon) {
		OnLoadIcon(icon, 4);
	}

	#endregion
	/// <summary>
	/// A mailbox-bound reward takes precedence over a party-full reward. Only one of the two
	/// message prefabs is ever instantiated while _MaxMessage stays set.
	/// </summary>
	void OnIconOpen(ResultItemIcon sender) {
		if(sender != null) {
			if(sender.sendToMailBox) {    // 所持しているユニットが限界以上の場合 メッセージ
				if(_MaxMessage == null) {
					_MaxMessage = GameObject.Instantiate(m_UnitMaxMessagePrefab);
				}
			} else if(sender.sendToBarrack) {    // パーティ上限の場合 メッセージ
				if(_MaxMessage == null) {
					_MaxMessage = GameObject.Instantiate(m_PartyMaxMessagePrefab);
				}
			}
		}
	}


	#region ページ切り替え

	/// <summary>
	/// The page currently shown. It starts at UNITS (0) and is advanced only by the two page-click
	/// methods.
	/// </summary>
	private enum PAGESTEP {
		UNITS = 0,
		NORMAL_ITEM = 1,
		BREAKTHROUGH_ITEM = 2,
	}
	PAGESTEP m_PageStep;


	// 右下にあるアイテム一覧ボタンを押した際に呼ばれるメソッド
	public void OnItemPageClick() {
		// Spring strength 15 for every part, so the pages and their bottom strips move in step.
		SpringPosition.Begin(m_Page1, new Vector3(-640f, 0f, 0f), 15f);
		SpringPosition.Begin(m_Page2, new Vector3(0f, 0f, 0f), 15f);
		SpringPosition.Begin(m_Page3, new Vector3(640f, 0f, 0f), 15f);

		SpringPosition.Begin(m_Page1Bottom, new Vector3(-640f, 0f, 0f), 15f);
		SpringPosition.Begin(m_Page2Bottom, new Vector3(0f, 0f, 0f), 15f);
		SpringPosition.Begin(m_Page3Bottom, new Vector3(640f, 0f, 0f), 15f);
		m_PageStep = PAGESTEP.NORMAL_ITEM;
	}

	// 右下にある限界突破アイテム一覧ボタンを押した際に呼ばれるメソッド
	public void OnBreakThroughItemPageClick() {
		SpringPosition.Begin(m_Page1, new Vector3(-1280f, 0f, 0f), 15f);
		SpringPosition.Begin(m_Page2, new Vector3(-640f, 0f, 0f), 15f);
		SpringPosition.Begin(m_Page3, new Vector3(0f, 0f, 0f), 15f);

		SpringPosition.Begin(m_Page1Bottom, new Vector3(-1280f, 0f, 0f), 15f);
		SpringPosition.Begin(m_Page2Bottom, new Vector3(-640f, 0f, 0f), 15f);
		SpringPosition.Begin(m_Page3Bottom, new Vector3(0f, 0f, 0f), 15f);
		m_PageStep = PAGESTEP.BREAKTHROUGH_ITEM;
	}
	#endregion

	#region アイテム受け取り

	// すべて受け取るボタンを押した際に呼ばれるメソッド
	public void OnAllGetItemClick() {
		// Staggers opening by 0.25 s. For example, three unopened icons open at 0.25, 0.5 and 0.75
		// s. Icons that are already open are skipped without using a time slot.
		float duration = 0.25f;
		foreach(var icon in m_Icons) {
			if(!icon.Opend) {
				icon.SetOpenTimer(duration);
				duration += 0.25f;
			}
		}
	}

	// すべて受け取るボタンを押した際に呼ばれるメソッド
	public void OnAllGetBreakThroughItemClick() {
		float duration = 0.25f;
		foreach(var icon in m_BreakThroughIcons) {
			if(!icon.Opend) {
				icon.SetOpenTimer(duration);
				duration += 0.25f;
			}
		}
	}
	#endregion

	#region ボス画像の取得

	void OnLoadChar(IconDataRef icon) {
		if(icon != null) {
			m_BossIcon.IconDataRef = icon;
			// Keeps the boss image's aspect ratio at a fixed width. For example, width 400 with
			// ImageAspect 0.8 gives height 500.
			m_BossIcon.height = Mathf.RoundToInt(m_BossIcon.width / icon.Data.ImageAspect);
		}
	}
	#endregion


	// Resultから抜けて、次への処理に移る際に使用するメソッド
	void OnGoTo() {
		//イベントポイント演出オフ
		if(m_GetPointDialog != null) {
			m_GetPointDialog.gameObject.SetActive(false);
		}

		//レイドボスならば、レイドボスへ行く
		if(StageLoader.gameInfo != null && (0 < StageLoader.gameInfo.res_raid_stage_id)) {
			var raidStage
				= Array.Find(Player.raidstages, it => it.id == StageLoader.gameInfo.res_raid_stage_id);
			var mstChar = MstUnit.instance.Search(raidStage.mst_unit_id);
			// A model value of 0 means the unit's own id is used for the full image.
			IconManager.GetInstance().LoadFull(ResourceNames.ModelFull(mstChar.model != 0 ? mstChar.model : mstChar.id), string.Empty,
				OnLoadChar);
			m_BossRoot.SetActive(true);
			bool isAuto = GameOptionManager.GetGameOption()._AutoTapUse;
			// Auto-tap is rebound so that its next fire calls OBossBaseTap and starts the raid.
			_AutoTapObject.SetAutoTapInit(isAuto, 2);
			_AutoTapObject.SetAutoTapPlayMethod(gameObject, "OBossBaseTap", "OnClickAutoTap");
		} else {
			// 評価ダイアログを開く場合は、終了
			if(CheckEvaluation()) {
				return;
			}

			//レイドボスでも無い場合は、プレイヤー情報を更新して、ホームへ戻る

			if(StageLoader.gameInfo == null)//イベントでは、このケースがある
			{
				return;
			}
			// Set before the asynchronous request so that taps arriving while it is pending are
			// ignored.
			m_ResultTap = true;
			m_WaitingObject.SetActive(true);
			m_TapGuideObject.SetActive(false);

			//プレイヤー情報を更新する
			//読み込みをシーンをまたぐことができないデータ
			if(StageLoader.gameInfo.resultQuestFinishRes != null ||
				StageLoader.gameInfo.resultRaidFinishRes != null ||
				StageLoader.gameInfo.resultFriendbattleFinishRes != null ||
				StageLoader.gameInfo.resultEventBattleFinishRes != null) {
				// HomeMenu is loaded whether the user refresh succeeds or fails. Only on success
				// is the player data synced first.
				Player.GetUserInfo(
					delegate(JsonRpc.UserRes res) {
						MenuGameData.GetInstance().SyncPlayerData();
						LoadingController.currentInstance.LoadingScene(Application.loadedLevelName, "HomeMenu", true);
						//クリアステージのデザインコードをロードシーンへ渡す
						LoadingController.currentInstance.SetTipsDesignationInfo(1, StageLoader.gameInfo.stageId);
						return;
					},
					delegate(string error) {
						LoadingController.currentInstance.LoadingScene(Application.loadedLevelName, "HomeMenu", true);
						LoadingController.currentInstance.SetTipsDesignationInfo(1, StageLoader.gameInfo.stageId);
						return;
					}
				);
			} else {
				LoadingController.currentInstance.LoadingScene(Application.loadedLevelName, "HomeMenu", true);
				//クリアステージのデザインコードをロードシーンへ渡す
				LoadingController.currentInstance.SetTipsDesignationInfo(1, StageLoader.gameInfo.stageId);
			}
		}
	}//OnGoTo

	// マイルーム画面へ行くボタンを押した際に呼ばれるメソッド
	public void OnGoToMyRoomClick() {
		OnGoTo();
	}

	// ステージ遷移画面へ行くボタンを押した際に呼ばれるメソッド
	public void OnGoToStageSelectClick() {
		OnGoTo();
	}

	//全てのアイテムを開けているか
	bool IsFullOpen_ItemBox(List<ResultItemIcon> targetList) {
		bool isOpend = true;
		foreach(var icon in targetList) {
			isOpend &= icon.Opend;
		}
		return isOpend;
	}




	//================================
	//画面を押して、次へ遷移させるメソッド
	public void OnResultBaseTap() {
		print("+++++ OnResultBaseTap : " + m_ResultTap + " m_PageStep : " + m_PageStep);

		if(m_ResultTap)
			return;
		
		switch(m_PageStep) {
		case PAGESTEP.UNITS:
			if(0 < m_Icons.Count) {
				OnItemPageClick();
			} else if(0 < m_BreakThroughIcons.Count) {
				OnBreakThroughItemPageClick();
			} else {
				OnGoTo();
			}
			break;
		case PAGESTEP.NORMAL_ITEM: {
				if(IsFullOpen_ItemBox(m_Icons)) {
					if(m_AllOpenWaitCount < m_AllOpenWaitFrame && GameOptionManager.GetGameOption()._AutoTapUse && _AutoTapObject.IsView) {
						++m_AllOpenWaitCount;
						break;
					}
					
					if(0 < m_BreakThroughIcons.Count) {
						OnBreakThroughItemPageClick();
						// The counter is reset so the breakthrough page gets its own full wait.
						m_AllOpenWaitCount = 0;
					} else {
						OnGoTo();
					}
				} else {
					OnAllGetItemClick();
				}
				break;
			}
		case PAGESTEP.BREAKTHROUGH_ITEM:
			if(IsFullOpen_ItemBox(m_BreakThroughIcons)) {
				if(m_AllOpenWaitCount < m_AllOpenWaitFrame && GameOptionManager.GetGameOption()._AutoTapUse && _AutoTapObject.IsView) {
					++m_AllOpenWaitCount;
					break;
				}
				OnGoTo();
			} else {
				OnAllGetBreakThroughItemClick();
			}
			break;
		}
	}



	/// <summary>
	/// Starts the follow-up raid. It builds a fresh GameInfo for the stage from res_raid_stage_id,
	/// stores the menu selection and calls RaidStart. On success it replaces StageLoader.gameInfo,
	/// optionally saves state, activates the save state and loads the first map. On failure it
	/// returns to HomeMenu.
	/// </summary>
	void OBossBaseTap() {
		if(m_RaidStart) {
			return;
		}
		m_RaidStart = true;
		var gameInfo = new GameInfo();
		var raidStage
			= Array.Find(Player.raidstages, it => it.id == StageLoader.gameInfo.res_raid_stage_id);
		gameInfo.raidId = raidStage.id;
		gameInfo.stageId = raidStage.mst_stage_id;
		gameInfo.updateMissionClearedAt = Player.user_update_mission_cleared_at();
		var mstStage = MstStage.instance.Search(gameInfo.stageId);
		// 限界を超えて持っているユニットをしゅっけつさせない
		var lst = new List<long>();
		// Caps the party at the stage's maxPlayerUnit. For example, 6 units with a limit of 5 keep
		// only the first 5.
		for(int i = 0; i < Math.Min(StageLoader.gameInfo.units.Length, mstStage.maxPlayerUnit); ++i) {
			lst.Add(StageLoader.gameInfo.units[i]);
		}
		gameInfo.units = lst.ToArray();

		MenuGameData.GetInstance().SelectTarget = 0;
		MenuGameData.GetInstance().SelectRaid = (int)raidStage.id;
		MenuGameData.GetInstance().SelectWorld = mstStage.worldId;
		MenuGameData.GetInstance().SelectStage = mstStage.id;
		int difficuty = 0;
		// Difficulty is 2 if very hard is unlocked for this stage, 1 if only hard is, and 0
		// otherwise or when no matching quest is found.
		foreach(var quest in Player.quests) {
			if(quest.mst_id == mstStage.id) {
				if(quest.veryhard_status != StageStatus.Locked) {
					difficuty = 2;
				} else if(quest.hard_status != StageStatus.Locked) {
					difficuty = 1;
				}
				break;
			}
		}
		MenuGameData.GetInstance().SelectDifficulty = difficuty;

		Player.RaidStart(gameInfo.raidId, raidStage.mst_stage_id, gameInfo.units, gameInfo.friends, 0,
			delegate(JsonRpc.RaidStartRes res, JsonRpc.OnErrorCallback cascadeOnError) {
				gameInfo.raidStage = res.raid_stage;
				gameInfo.friends = res.friends;
				gameInfo.treasures = res.treasures;
				gameInfo.questCode = res.quest_code;
				gameInfo.BuildGameInfo();
				gameInfo.BuildUnitState();
				gameInfo.raid_event_id = StageLoader.gameInfo.raid_event_id;
				StageLoader.mstStage = mstStage;
				// The chained assignment sets both the loader's and the new gameInfo's map order
				// to 0, so the first map is loaded below.
				StageLoader.mapOrder = gameInfo.mapOrder = 0;
				StageLoader.gameInfo = gameInfo;
				// Stays null unless the stage allows continue (OFF or RETRY), and is then passed
				// to SavestateActivate as it is.
				string saveStateMessageBody = null;
				if((mstStage.noContinue == MstStage.NoContinueMode.OFF) || (mstStage.noContinue == MstStage.NoContinueMode.RETRY)) {
					GameStateSave.SaveState(LoginController.authid, LoginController.melratorUserID, ServerAddress.MaintenanceID.ToString(),
						ServerAddress.ContinueID.ToString(),
						string.Empty, gameInfo,
						out saveStateMessageBody
					);
				}

				Player.SavestateActivate(mstStage.id, gameInfo.questCode, saveStateMessageBody,
					delegate(JsonRpc.SavestateActivateRes res_sa) {
						LoadingController.currentInstance.LoadMap(gameInfo.maps[StageLoader.mapOrder].mapId, false);
						SoundManager.PlayBGM(mstStage.bgmId);
					},
					cascadeOnError
				);
			},
			delegate(string error) {
				SceneFade.instance.ChangeScene("HomeMenu");
			}
		);
	}


	/// <summary>
	/// Returns true only on stage finalQuestStageId when gameInfo recorded the normal status as not
	/// cleared at start but Player.quests now shows it cleared. Review-disable settings return
	/// false first, and reward-disable returns true without opening the dialog.
	/// </summary>
	bool CheckEvaluation() {
		if(ServerAddress.disableCustomerReview()) {
			return false;
		}

		if(m_OpendReviewDialog) {
			return false;
		}

		int finalQuestStageId = 30000;
		// Reads Map.instance.gameInfo, not StageLoader.gameInfo.
		GameInfo gameinfo = Map.instance.gameInfo;
		Debug.Log("gStageID=" + gameinfo.stageId);

		if(gameinfo.stageId == finalQuestStageId) {
			Quest playerQuest = null;
			foreach(var pq in Player.quests) {
				if(pq.id == gameinfo.questId) {
					playerQuest = pq;
					break;
				}
			}
			Debug.Log("playerQuest:Normal:" + playerQuest.normal_status);
			Debug.Log("Quest:Normal:" + gameinfo.questNormalStatus);

			if(gameinfo.questNormalStatus != StageStatus.Cleard && playerQuest.normal_status == StageStatus.Cleard) {

				if(ServerAddress.disableCustomerReward()) {
					//報酬は出さない
					return true;

				} else {
					EvaluationDialog.instance.Open();
					m_OpendReviewDialog = true;
					return true;
				}
			}
		}

		return false;
	}






	/// <summary>
	/// Sets the own point label, then appends " +friendPoint" to each shown slot whose friend id is
	/// in Player.friends. For example, the name A with 10 points becomes "A +10". Slots not found
	/// in the list keep their plain names.
	/// </summary>
	void RespectPointView(Friend[] _friendlist, int _myRespectPoint, int _friendRespectPoint) {
		m_MyRespectPointLabel.text = "リスペクトＰ+" + _myRespectPoint;

		for(int friendCount = Mathf.Min(_friendlist.Length, m_StageFriends.Length), i = 0; i < friendCount; i++) {
			foreach(Friend user in Player.friends) {
				if(user.id == _friendlist[i].id) {
					Debug.Log("unid=" + user.id + " | frind=" + _friendlist[i].id + " | index=" + i);
					UITypewriter textfield = m_StageFriends[i].message;
					textfield.text += " +" + _friendRespectPoint;
					break;
				}
			}
		}
	}

	/// <summary>
	/// リザルトでアイテム表示を行うメソッド
	/// </summary>
	public void SetRewardIcons(Reward[] rewards, ref int res_party_space, ref int res_unit_space) {
		// nullを含む配列に対して飛び飛びに初期化するのは難しいので、config,torpheaが0の報酬は除外しておく
		int rewardCount = 0;
		foreach(var reward in rewards) {
			// Gold rewards whose treasure is -1 are skipped in both loops, so they take no grid
			// cell.
			if(reward.type == RewardType.Gold && reward.treasure == -1) {
				continue;
			}
			rewardCount++;
		}

		int y = 0;
		int rewardIndex = 0;
		foreach(var reward in rewards) {
			// nullを含む配列に対して飛び飛びに初期化するのは難しいので、config,torpheaが0の報酬は除外しておく
			if(reward.type == RewardType.Gold && reward.treasure == -1) {
				continue;
			}
			bool isMailBox = false;
			bool isLimit = false;

			// Each unit copy uses party space first, which also uses owned-unit space. Otherwise
			// it uses owned-unit space alone and is marked for the mailbox; otherwise it is marked
			// as over the limit. Example: party 1, unit 2 and amount 3 give one party unit, one
			// mailbox unit and one over the limit, so both flags are true.
			if(reward.type == RewardType.Unit) {
				for(int j = 0; j < reward.amount; j++) {
					if(res_party_space > 0) {
						--res_party_space;
						--res_unit_space;
					} else if(res_unit_space > 0) {
						--res_unit_space;
						isMailBox = true;
					} else {
						isLimit = true;
					}
				}
			}

			GameObject go = Util.Instantiate(m_IconPrefb, m_ItemIconRoot.transform);

			// Grid of 4 columns with x = -225 + 150·col and y = -96 - 168·row. Index 5 gives
			// column 1, row 1, at (-75, -264).
			int x = rewardIndex % 4;
			int lineNum = rewardIndex / 4;

			go.transform.localPosition = new Vector3(-225 + 150 * x, -96 - 168 * lineNum, 0);
			// Keeps the y of the last row placed, which ItemScrollUpdate uses as the list's bottom
			// edge.
			y = -96 - 168 * lineNum;
			ResultItemIcon icon = go.GetComponent<ResultItemIcon>();
			icon.Init(gameObject, reward, isMailBox, isLimit);

			SetTutorialFlag(isMailBox, isLimit);
			m_Icons.Add(icon);
			rewardIndex++;
		}
		RareRewardCheck(rewards);
		ItemScrollUpdate(rewardIndex, y);
	}

	/// <summary>
	/// リザルトで限界突破で使用したアイテム表示を行うメソッド
	/// </summary>
	public void SetFirstRewardIcons(Reward[] rewards, ref int res_party_space, ref int res_unit_space) {
		// nullを含む配列に対して飛び飛びに初期化するのは難しいので、config,torpheaが0の報酬は除外しておく
		int rewardCount = 0;
		foreach(var reward in rewards) {
			if(reward.type == RewardType.Gold && reward.treasure == -1) {
				continue;
			}
			rewardCount++;
		}

		int index = 0;
		foreach(var reward in rewards) {
			// nullを含む配列に対して飛び飛びに初期化するのは難しいので、config,torpheaが0の報酬は除外しておく
			if(reward.type == RewardType.Gold && reward.treasure == -1) {
				continue;
			}
			bool isMailBox = false;
			bool isLimit = false;

			if(reward.type == RewardType.Unit) {
				for(int j = 0; j < reward.amount; j++) {
					if(res_party_space > 0) {
						--res_party_space;
						--res_unit_space;
					} else if(res_unit_space > 0) {
						--res_unit_space;
						isMailBox = true;
					} else {
						isLimit = true;
					}
				}
			}

			GameObject go = Util.Instantiate(m_IconPrefb, m_BreakThroughItemIconRoot.transform);

			int x = index % 4;
			int y = index / 4;

			go.transform.localPosition = new Vector3(-225 + 150 * x, -96 - 168 * y, 0);
			ResultItemIcon icon = go.GetComponent<ResultItemIcon>();
			icon.Init(gameObject, reward, isMailBox, isLimit);

			SetTutorialFlag(isMailBox, isLimit);
			m_BreakThroughIcons.Add(icon);
			index++;
		}

		RareRewardCheck(rewards);
	}

	/// <summary>
	/// Looks up dropEffect for each reward by type. The first positive value sets m_IsRareReward
	/// and stops the scan. Types not in the switch keep the previous effect value, which is never
	/// positive because the loop would already have stopped. The flag is never cleared here.
	/// </summary>
	void RareRewardCheck(Reward[] reward) {
		int effect = 0;

		foreach(var r in reward) {
			switch(r.type) {

			case RewardType.Item:// will_delete
				MstItem.Param item = MstItem.instance.Search(r.mst_id);
				effect = item.dropEffect;
				break;

			case RewardType.Unit:
				MstUnit.Param unit = MstUnit.instance.Search(r.mst_id);
				effect = unit.dropEffect;
				break;

			case RewardType.Weapon:
				MstWeapon.Param weapon = MstWeapon.instance.Search(r.mst_id);
				effect = weapon.dropEffect;
				break;

			case RewardType.Avatar:// will_delete
				MstAvatar.Param avatar = MstAvatar.instance.Search(r.mst_id);
				effect = avatar.dropEffect;
				break;

			// こちらは演出なし
			case RewardType.Gold:
				effect = 0;
				break;
			}

			if(effect > 0) {
				this.m_IsRareReward = true;
				break;
			}
		}
	}





	//以下オートボタンの制御

	/// <summary>
	///  オート機能の初期化
	/// </summary>
	void AutoTapInit() {
		if(_AutoTapObject == null) {
			return;
		}
		//レア報酬があったら、オートはオフにしておく
		if(m_IsRareReward) {
			GameOptionManager.GetGameOption()._AutoTapUse = false;
			GameOptionManager.instance.SaveData();
		}

		//表示するかどうか
		//オートボタンが表示しない時は無効
		bool isView = _AutoTapObject.ConditionFor_IsAuto(false);

		//オートオン・オフ
		bool isAuto = GameOptionManager.GetGameOption()._AutoTapUse;

		//オートスイッチの初期化
		_AutoTapObject.SetAutoTapInit(isAuto, 2);

		//表示・非表示
		bool isActive = _AutoTapObject.ConditionFor_IsView();
		_AutoTapObject.SetUI_IsView(isActive);

		//ボタンを押した時に、オートボタンを押したかどうかを判定して
		//セッティング変更を記憶する
		_AutoTapObject.SetAutoTapPlayMethod(gameObject, "OnAutoTap_PointDialog", "OnClickAutoTap");
	}

	/// <summary>
	/// Persists the switch state chosen by the player into the saved game options.
	/// </summary>
	void OnClickAutoTap() {
		//オートモードが更新されているので、ユーザー情報に保存する
		bool isAuto = _AutoTapObject.GetAutoTapUse();
		GameOptionManager.GetGameOption()._AutoTapUse = isAuto;
		GameOptionManager.instance.SaveData();
	}



	/// <summary>
	/// First auto step. Without a point dialog it hands auto-tap straight to OnResultBaseTap.
	/// Otherwise it presses OK on the dialog and routes the next fire to OnAutoTap_RewardDialog.
	/// </summary>
	void OnAutoTap_PointDialog(){
		if(m_GetPointDialog == null) {
			_AutoTapObject.SetAutoTapPlayMethod_Advance(gameObject, "OnResultBaseTap", "OnClickAutoTap", 0);
		} else {
			m_GetPointDialog.OnButtonOk();	
			_AutoTapObject.SetAutoTapPlayMethod(gameObject, "OnAutoTap_RewardDialog", "OnClickAutoTap");
		}
	}



	void OnAutoTap_RewardDialog(){
		// Once no reward dialog instance exists, later auto fires go to OnResultBaseTap.
		if(RewardDialog.IsInstance() == null) {
			_AutoTapObject.SetAutoTapPlayMethod_Advance(gameObject, "OnResultBaseTap", "OnClickAutoTap", 0);
		} 

		RewardDialog.instance.OnButton_GetReward();
	}



	/// <summary>
	/// True only for a raid event quest (raid_event_id not 0) that earned a positive event point
	/// amount.
	/// </summary>
	bool IsEventDialogOpenCheck(JsonRpc.QuestFinishRes res) {
		if(StageLoader.gameInfo.raid_event_id == 0) {
			Debug.LogWarning("IsEventDialogOpenCheck:レイドイベントのクエストでは無い:EventID=" + StageLoader.gameInfo.raid_event_id);
			return false;
		}
		if(res.get_event_point <= 0) {
			Debug.LogWarning("IsEventDialogOpenCheck:獲得ポイントが無い");
			return false;
		}
		return true;
	}


	RaidRewardDialog OpenEventPointDialog(JsonRpc.QuestFinishRes res) {
		MstStage.Param mstStage = MstStage.instance.Search(StageLoader.gameInfo.stageId);

		int StageEventId = 0;
		int myEventID = 0;
		// Finds the MstEvent whose mstRaidEventId matches the stage's. myEventID stays 0 when the
		// stage has no raid event or no entry matches.
		if(0 < mstStage.mstRaidEventId) {
			StageEventId = mstStage.mstRaidEventId;

			MstEvent.Param mstEvnet = MstEvent.instance.list.Find(it => it.mstRaidEventId == StageEventId);
			if(mstEvnet != null) {
				myEventID = mstEvnet.id;
			}
		}

		GameObject rewardDlg = GameObject.Instantiate(m_RaidRewardDlgSimple);
		RaidRewardDialog dlg = rewardDlg.GetComponent<RaidRewardDialog>();
		dlg.OpenResultEventPoint(res, StageLoader.gameInfo);

		// Links the dialog back to this GameObject under the name of this component.
		dlg.Set_RelationGameObject(gameObject, "ResultInterfaceController");
		return dlg;
	}








	/// <summary>
	/// アイテムが4つ出たら、上下に移動を可能にする
	/// </summary>
	private void ItemScrollUpdate(int itemCount, int bottom){
		int top = -768;

		if(bottom > top){
			//アイテム表示でドラッグしない
			_ItemScrollView.enabled = false;

			//スクロールバーのアイテムを表示する枠にマッチさせる
			//エリアの高さを決めておく
			_ScroolElea.height = 840;

		}else{
			//スクロールバーのアイテムを表示する枠にマッチさせる
			_ScroolElea.height = -bottom;
			//余裕分の高さも足しておく
			_ScroolElea.height += 100;
		}
	}






}
