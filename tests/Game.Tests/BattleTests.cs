using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static StartHarness;

// The battle jobs: a stage started by the advance-map screen's taps (quest/start), fought on the engine stand-in
// with the leader walked on by a finger, then its finish and the result screens, or the continue dialog; the VS,
// event, capture and raid battles the same way.
[Collection("Engine")]
public class BattleTests
{
	[Fact]
	public void WonStageIsRecordedAndTheResultLeadsHome()
	{
		using var h = new StartHarness();
		long arus = 0;
		h.Home("Kai", p => arus = (long)p.AddUnit(h.Server.Data, 1, 1)["id"]);	// アルス in the troops beside the first unit
		long[] party = { arus, Player.units.Single(u => u.id != arus).id };
		QuestsJobTests.ToStage(10001);
		// The party select: both units tapped into the slots, kept as the party (team history) once decided.
		Open("tap _UnitIcons0", "AdvancePartySelect");
		Assert.True(StartHarness.Settled(() => UnityEngine.Object.FindObjectsOfType<UnitPartySelectContent>().Length == 2));
		foreach (long id in party)
			UnitsJobTests.Row<UnitPartySelectContent>(id).SendMessage("OnContentSelectClick");
		Open("tap AdvancePartySelectView OnPartyDecide", "AdvanceStageSelect");
		Assert.Contains(MenuGameData.GetInstance().TeamHistoris.Values, t => t.records.Any(r => party.All(r.units.Contains)));
		// quest/start: the party's cost in action points taken (5 a unit: 10 of 11), the stage's first map with the party.
		Fight(() => Start("Map00001"));
		Assert.Equal((1, 10001), (Player.user.active_point, Map.instance.gameInfo.stageId));
		Assert.Equal(party, Map.instance.gameInfo.units);
		Assert.True(StartHarness.Until(() => GameController.instance.state == GameController.State.Victory));
		var leader = GameController.instance.leader;
		Assert.True(Map.instance.enemyUnits.All(u => u.isDead) && leader.hp < leader.maxHP);
		// The leader is the centre the other unit follows: it has kept within the formation's reach (1.4 ranges).
		var other = GameController.instance.GetUnits(true).Single(u => u != leader);
		Assert.InRange((other.cachedTransform.position - leader.cachedTransform.position).magnitude, 0f, UnitParam.instance.unitFormationRange * 1.4f);
		// quest/finish: the clear in the player's quests and the next stage open; the first clear's reward on the result.
		Won();
		Quest quest = Player.quests.Single(q => q.mst_id == 10001);
		Assert.Equal((true, StageStatus.Cleard), (quest.cleared, quest.normal_status));
		Assert.Contains(Player.quests, q => q.mst_id == 10002);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<ResultItemIcon>());
		Home();
	}

	// A lost battle with too little vel: the continue offers the shop; given up, the event's map again, the stage
	// uncleared and the party's unit hurt, which healing (unit/recovery) with a herb makes whole.
	[Fact]
	public void LostBattleEndsUnclearedAndItsHurtUnitIsHealed()
	{
		using var h = new StartHarness();
		h.Home("Ren", p => p.Grant(h.Server.Data, 1, 5, 1));	// one herb
		long unit = Player.units[0].id;
		ContinueDialog dialog = Lose();
		Assert.Equal((50, 0), (dialog.GetPrice(), Player.user.vel));
		StartHarness.Tap("tap ContinueDialog(Clone) OnOK");
		Assert.True(StartHarness.Until(() => GameObject.Find("ShopDialog(Clone)") != null));
		StartHarness.Tap("tap ShopDialog(Clone) OnCancel");
		StartHarness.Tap("tap ContinueDialog(Clone) OnCancel");
		Assert.True(StartHarness.In("HomeMenu") && Page("AdvanceMap"));
		Assert.False(Player.quests.Single(q => q.mst_id == 70001).cleared);
		Assert.Single(UnitManager.GetRecoveryTargetUnits(new List<long> { unit }));
		Open("tap MyRoomTop OnTroopsClick", "Troops");
		Open("tap MyRoomTop OnTroopsUnitListClick", "TroopsUnitList");
		UnitsJobTests.Row<UnitListContent>(unit).SendMessage("OnContentSelectClick");
		Open("tap _UnitRecoveryButton", "TroopsUnitHealing");
		StartHarness.Tap("tap UnitRecoveryListView OnUnitRecoveryClick");
		Assert.True(StartHarness.Opened("MessageDialog(Clone)"));
		StartHarness.Tap("tap MessageDialog(Clone) OnClickOKButton");
		Assert.True(StartHarness.Settled(() => !Player.items.Any(i => i.mst_item_id == 5 && i.amount > 0) && UnitManager.GetRecoveryTargetUnits(new List<long> { unit }).Count == 0));
		Assert.True(StartHarness.Opened("MessageDialog(Clone)"));
		Open("tap MessageDialog(Clone) OnClickOKButton", "TroopsUnitList");
	}

	[Fact]
	public void LostBattleIsContinuedForVel()
	{
		using var h = new StartHarness();
		h.Home("Mio", p => p.User["vel"] = 100L);
		Lose();
		StartHarness.Tap("tap ContinueDialog(Clone) OnOK");
		StartHarness.Tap("tap ContinueDialog(Clone) OnConfirmOk");
		// continue/execute: the map again, the continue counted, the party whole.
		Assert.True(StartHarness.Until(() => Application.loadedLevelName == "Continue"));
		Assert.True(StartHarness.Until(() => Application.loadedLevelName.StartsWith("Map") && GameController.instance != null && GameController.instance.leader != null));
		Assert.Equal(1, Map.instance.gameInfo.continueCount);
		Assert.Equal(GameController.instance.leader.maxHP, GameController.instance.leader.hp);
	}

	[Fact]
	public void WonEventBattleAddsEventPointsAndLeadsBackToTheList()
	{
		using var h = new StartHarness();
		h.SignUp("Aki");
		h.Home("Kai", p => p.AddUnit(h.Server.Data, 1, 1));
		// eventbattle/start: the opponent's party as the enemies (Kai's アルス beats them).
		Fight(QuestsJobTests.EventSortie);
		Assert.Equal(30001, Map.instance.gameInfo.stageId);
		Assert.NotEmpty(Map.instance.gameInfo.vsenemies);
		Assert.True(StartHarness.Until(() => GameController.instance.state == GameController.State.Victory));
		// eventbattle/finish: 10 event points, the result's point dialog from the answer.
		Won();
		var dialog = Find<RaidRewardDialog>();
		Assert.Equal(("+10", "10"), (Field<UILabel>(dialog, "m_EventPointR").text, Field<UILabel>(dialog, "m_EventPointLabel").text));
		// Back at the event's list (eventbattle): one event action point used, one win in a row, and every opponent beaten
		// gives the complete bonus (20).
		Home();
		Assert.True(Page("AdvanceEventVS"));
		var info = MenuGameData.GetInstance().EventBattleInfo;
		Assert.Equal((30, 4, 1), (info.EventPoint, info.EventActivePoint, info.KeepWin));
	}

	[Fact]
	public void CapturedPointIsThePlayersAfterTheWin()
	{
		using var h = new StartHarness();
		h.Home("Kai");
		// The capture event's map (eventcapture), its stage, eventcapture/start.
		Fight(() => QuestsJobTests.Sortie(40001, "m_EventButtonPrefab(Clone)#1"));
		Assert.Equal(40001, Map.instance.gameInfo.stageId);
		Assert.Equal(0, MenuGameData.GetInstance().CaptureBattleStages.Single(s => s.mst_id == 40001).capture);
		Assert.True(StartHarness.Until(() => GameController.instance.state == GameController.State.Victory));
		// Its finish: the result's units' page, one tap back to the capture map, where the point is the player's.
		Won();
		Assert.True(TapUntil("tap ResultInterfaceController OnResultBaseTap", () => Application.loadedLevelName == "HomeMenu"));
		Assert.True(Page("AdvanceMap"));
		Assert.True(StartHarness.Settled(() => MenuGameData.GetInstance().CaptureBattleStages.Single(s => s.mst_id == 40001).capture == 1));
		Assert.Equal(100, MenuGameData.GetInstance().CaptureBattleStages.Single(s => s.mst_id == 40001).rate);
	}

	// The matching VS: Kai's アルス against Aki's first unit.
	[Fact]
	public void WonMatchingBattleIsCountedOnTheList()
	{
		using var h = new StartHarness();
		GameServer.Player aki = h.SignUp("Aki");
		h.Home("Kai", p => p.AddUnit(h.Server.Data, 1, 1));
		// matchingbattle/start: Aki's party as the enemies, beaten.
		Fight(QuestsJobTests.MatchingSortie);
		Assert.Equal(60001, Map.instance.gameInfo.stageId);
		Beaten(aki);
		// matchingbattle/finish: the win on the list (matchingbattle) and in the day's count.
		Won();
		Home();
		Assert.True(Page("AdvanceNormalVS"));
		Assert.Equal((1, 1), (MenuGameData.GetInstance().MatchingBattleOpponents.Single().result, MenuGameData.GetInstance().DailyBattleStatus.win));
	}

	[Fact]
	public void WonFriendBattleGivesExpAndLeadsBackToTheFriends()
	{
		using var h = new StartHarness();
		GameServer.Player aki = h.SignUp("Aki");
		h.Home("Kai", p =>
		{
			Befriend(p, aki);
			p.AddUnit(h.Server.Data, 1, 1);
		});
		// The friend's profile: its VS button reads the friend battle world's stages (quest), then stage select.
		Open("tap Button_Friends", "Friends");
		Open("tap FriendMenuView OnFriendListViewClick", "FriendsListView");
		Assert.True(StartHarness.Settled(() => GameObject.Find("FriendListContent(Clone)") != null));
		Open("tap FriendListContent(Clone) OnFriendDetailClick", "FriendsProfile");
		Open("tap _FriendVersusButton", "AdvanceNormalVSConf");
		QuestsJobTests.PickParty("AdvanceNormalVSConf");
		// friendbattle/start: the friend's party as the enemies; friendbattle/finish: the win's exp, the friends' page again.
		int exp = Player.user.exp;
		Fight(() => Start("Map00001"));
		Assert.Equal(50001, Map.instance.gameInfo.stageId);
		Beaten(aki);
		Won();
		Home();
		Assert.True(Page("Friends"));
		Assert.True(Player.user.exp > exp);
	}

	[Fact]
	public void RaidBossBeatenIsRecordedAndGivesItsReward()
	{
		using var h = new StartHarness();
		long hp = 0;
		h.Home("Kai", p =>
		{
			long id = h.Server.FoundRaid(p, 10001, 20001, 3);
			hp = (long)h.Server.Raids.Single(r => (long)r.Row["id"] == id).Row["hp"];
		});
		// raid/start: the boss's stage at its level.
		Fight(QuestsJobTests.RaidSortie);
		Assert.Equal((20001, 3), (Map.instance.gameInfo.stageId, Map.instance.gameInfo.raidStage.lv));
		Assert.True(StartHarness.Until(() => GameController.instance.state == GameController.State.Victory));
		Assert.True(GameController.instance.boss.isDead);
		// raid/finish: the boss's HP taken as the player's damage; beaten, raid/reward: the reward once, shown on the result.
		Won();
		var dialog = Find<RaidRewardDialog>();
		Assert.True(StartHarness.Settled(() => Field<UILabel>(dialog, "m_ItemList").text.EndsWith("共闘 : Kai\n         " + hp + "ダメージ")));
		Assert.StartsWith("500G", Field<UILabel>(dialog, "m_ItemList").text);
		// Back at the boss list (raid): the beaten, rewarded boss is gone.
		Home();
		Assert.True(Page("AdvanceEventBoss"));
		Assert.Empty(Player.raidstages);
	}

	[Fact]
	public void BossOfferedByAStageIsTakenOnAndAttackedFromTheResult()
	{
		using var h = new StartHarness();
		h.Home("Kai", p =>
		{
			p.Quests.Single(q => (long)q["mst_id"] == 10001)["cleared"] = true;
			h.Server.OpenStages(p, s => (long)s["id"] == 10002);
		});
		// quest/start on stage 10002 (raidRate 100) offers its raid stage: the won battle's boss dialog waits for the answer.
		Begin(() => QuestsJobTests.Sortie(10002));
		Assert.True(StartHarness.Until(() => StageInterfaceController.instance.InBossDialog()));
		StartHarness.Tap("tap StageInterfaceController BossJoin");
		// quest/finish records the boss as found; the result ends on the boss, whose tap starts the raid (raid/start).
		Won();
		Assert.Equal(20001, Player.raidstages.Single().mst_stage_id);
		Assert.True(TapUntil("tap ResultInterfaceController OnResultBaseTap", () => Field<GameObject>(Find<ResultInterfaceController>(), "m_BossRoot").activeSelf));
		StartHarness.Tap("tap ResultInterfaceController OBossBaseTap");
		Assert.True(StartHarness.Until(() => Application.loadedLevelName == "Map00001"));
		// A normal raid takes no action points: only the quest's 5 of 11 are gone.
		Assert.Equal((20001, 6), (StageLoader.gameInfo.stageId, Player.user.active_point));
	}

	// The line-defence stage 10004 (its quest row given, as 10003 cleared opens it): a unit card dragged onto the field
	// is deployed for its crystals, walks to the enemies' gate and breaks it; quest/finish clears the stage.
	[Fact]
	public void LineDefenceStageIsClearedByADeployedCard()
	{
		using var h = new StartHarness();
		h.Home("Kai", p => p.Quests.Add(new Dictionary<string, object>(p.Quests[0]) { ["id"] = p.NewId(), ["mst_id"] = 10004L }));
		Begin(() => QuestsJobTests.Sortie(10004));
		Assert.True(StartHarness.Until(() => GameController.instance.state == GameController.State.InGame && GameObject.Find("DragDropUnitIcon(Clone)") != null));
		int crystals = CoinController.instance.Coin;
		StartHarness.Tap("drag DragDropUnitIcon(Clone) 0 0");
		// The party's unit on the field, the card gone from the hand, its cost (5) paid in crystals.
		Assert.True(StartHarness.Until(() => GameController.instance.GetUnits(true).Any()));
		Assert.Equal((Player.units[0].id, crystals - 5), (GameController.instance.GetUnits(true).Single().entryUnit.id, CoinController.instance.Coin));
		Assert.Null(GameObject.Find("DragDropUnitIcon(Clone)"));
		Assert.True(StartHarness.Until(() => GameController.instance.state == GameController.State.Victory));
		Won();
		Assert.True(Player.quests.Single(q => q.mst_id == 10004).cleared);
	}

	// The stage's start button, then the stage's first map loading.
	static void Start(string map)
	{
		StartHarness.Tap("tap _GameStartButton");
		Assert.True(StartHarness.Until(() => Application.loadedLevelName == map));
	}

	// Stage 70001 of the event world 魔獣討伐 started, the title tapped away and the party left standing: its ogre wins.
	// The event world's map shows the player's event points (event). Then the continue dialog.
	static ContinueDialog Lose()
	{
		QuestsJobTests.ToWorld("m_EventButtonPrefab(Clone)#2");
		Assert.True(StartHarness.Settled(() => Field<GameObject>(Find<AdvanceMapView>(), "m_EventPointPanel").activeSelf));
		Begin(() => QuestsJobTests.Sortie(70001, null));
		return Offered();
	}

	// The stage started, then a finger pressed low on the field and pushed up: the leader walks on at the enemy.
	internal static void Fight(Action sortie)
	{
		Begin(sortie);
		Assert.True(StartHarness.Until(() => GameController.instance.state == GameController.State.InGame));
		StartHarness.Tap("drag StageInterfaceController 0 100");
	}

	// The stage started by the advance-map screen's taps, the title tapped away.
	internal static void Begin(Action sortie)
	{
		sortie();
		Assert.True(StartHarness.Until(() => StageInterfaceController.instance != null && StageInterfaceController.instance.gameTitleUI.activeSelf));
		StartHarness.Tap("tap StageInterfaceController OnStartTap");
	}

	// Defeat, then the continue dialog with the price that `continue` answered (before it, 0, then a placeholder).
	static ContinueDialog Offered()
	{
		Assert.True(StartHarness.Until(() => GameController.instance.state == GameController.State.Defeat));
		ContinueDialog dialog = null;
		Assert.True(StartHarness.Until(() => (dialog = (ContinueDialog)UnityEngine.Object.FindObjectOfType(typeof(ContinueDialog))) != null && dialog.GetPrice() is > 0 and < 999999999));
		return dialog;
	}

	// A VS battle won against the opponent's party: the enemy side's units are the party's.
	static void Beaten(GameServer.Player opponent)
	{
		Assert.True(StartHarness.Until(() => GameController.instance.state == GameController.State.Victory));
		Assert.Equal(opponent.Units.Where(u => (long)u["party_id"] != 0).Select(u => (long)u["id"]), Map.instance.enemyUnits.Select(u => (long)u.enemyId));
	}

	// The battle's result: its finish call answered, the tap to the result screen.
	static void Won()
	{
		Assert.True(StartHarness.Until(() => StageInterfaceController.instance.gameResultUI.gameObject.activeSelf));
		StartHarness.Tap("tap gameResultUI OnTap_ResultWaiting");
		Assert.True(StartHarness.In("StageResult"));
	}

	// The result screen tapped through to the home menu.
	static void Home()
	{
		Assert.True(TapUntil("tap ResultInterfaceController OnResultBaseTap", () => Application.loadedLevelName == "HomeMenu"));
		Assert.True(TapUntil("tap LoadingController Touch_EndLoading", () => LoadingController.prevInstance == null));
	}

	// The same tap once a second until done() holds.
	static bool TapUntil(string tap, Func<bool> done)
	{
		int frame = 0;
		return StartHarness.Until(() => done() || (frame++ % 30 == 0 && StartHarness.Tap(tap) && false));
	}
}
