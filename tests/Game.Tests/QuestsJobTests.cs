using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static StartHarness;

// The quest area's jobs from the home menu's Advance tab, driven by their taps: the quest map, stage select,
// party select, the start (quest/start), and the events, raid and VS screens.
[Collection("Engine")]
public class QuestsJobTests
{
	[Fact]
	public void QuestMapShowsTheOpenStagesAndReloads()
	{
		using var h = new StartHarness();
		GameServer.Player me = h.Home("Kai");
		ToWorld("m_ScenarioButtonPrefab(Clone)");
		// The world's map: a stage button for each open stage (quest rows) only.
		Assert.True(StartHarness.Settled(() => GameObject.Find("Stage10001") != null));
		Assert.Null(GameObject.Find("Stage10002"));
		// quest/reload: the server's quest rows again (10001 cleared there, 10002 open), the map again.
		me.Quests.Single(q => (long)q["mst_id"] == 10001)["cleared"] = true;
		h.Server.OpenStages(me, s => (long)s["id"] == 10002);
		StartHarness.Tap("tap AdvanceMapView OnButton_QuestReload");
		Assert.True(StartHarness.Settled(() => GameObject.Find("Stage10002") != null));
		Assert.True(Player.quests.Single(q => q.mst_id == 10001).cleared);
	}

	[Fact]
	public void StartWithoutAPartyIsRefused()
	{
		using var h = new StartHarness();
		h.Home("Kai");
		ToStage(10001);
		// No unit in the party: the start says so and takes no action points.
		StartHarness.Tap("tap _GameStartButton");
		Assert.EndsWith("ユニットが選択されていません", Dialog("MessageDialog(Clone)"));
		Assert.Equal(("HomeMenu", 11), (Application.loadedLevelName, Player.user.active_point));
	}

	[Fact]
	public void StageSelectListsTheFriendsAsHelpers()
	{
		using var h = new StartHarness();
		GameServer.Player aki = h.SignUp("Aki");
		h.Home("Kai", p => Befriend(p, aki));
		// The stage's side menu asks friend/quest for the helpers; the party select's friend list shows them.
		ToStage(10001);
		Assert.True(StartHarness.Until(() => MenuGameData.GetInstance().PickupFriendlyForces.Count == 1));
		Assert.Equal(("Aki", 1), (MenuGameData.GetInstance().PickupFriendlyForces[0].name, MenuGameData.GetInstance().PickupFriendlyForces[0].friend_flag));
	}

	[Fact]
	public void AutoEquipOnThePartySelectEquipsThePartysUnit()
	{
		using var h = new StartHarness();
		h.Home("Kai");
		ToStage(10001);
		Open("tap _UnitIcons0", "AdvancePartySelect");
		Assert.True(StartHarness.Settled(() => GameObject.Find("UnitPartySelectContent(Clone)") != null));
		StartHarness.Tap("tap UnitPartySelectContent(Clone) OnContentSelectClick");
		long unit = MenuGameData.GetInstance().SelectionUnits.Selects().Single();
		// The auto-equip dialog's OK: equipment/equip with the equipment the game picks for the picked unit (its own weapon).
		StartHarness.Tap("tap AdvancePartySelectView OnButtonAutoEquip");
		Assert.True(StartHarness.Opened("AutoEquipSettingDialog(Clone)"));
		StartHarness.Tap("tap AutoEquipSettingDialog(Clone) ButtonOK");
		Assert.EndsWith("1名のユニットをおまかせ装備に変更しました。", Dialog("MessageDialogSimple(Clone)"));
		Assert.Equal(unit, Player.SearchWeapon(Player.SearchUnit(unit).weapon).unit_id);
	}

	[Fact]
	public void TooFewActionPointsWithoutVelOffersTheShop()
	{
		using var h = new StartHarness();
		h.Home("Kai", p => p.User["active_point"] = 2L);
		ToStage(10001);
		PickParty();
		// The party costs more than the points left, no recovery item, 0 vel: the shop is offered, no battle starts.
		StartHarness.Tap("tap _GameStartButton");
		Assert.Contains("ベルが80足りません。", Dialog("MessageDialogSimple(Clone)"));
		StartHarness.Tap("tap MessageDialogSimple(Clone) OnClickOKButton");
		Assert.True(StartHarness.Until(() => GameObject.Find("ShopDialog(Clone)") != null));
		Assert.Equal(("HomeMenu", 2), (Application.loadedLevelName, Player.user.active_point));
	}

	[Fact]
	public void ActionPointsRecoveredWithVelThenTheQuestStarts()
	{
		using var h = new StartHarness();
		h.Home("Kai", p => (p.User["active_point"], p.User["vel"]) = (2L, 100L));
		ToStage(10001);
		PickParty();
		// user/recovery for 80 vel: the points to the maximum, then the start again (quest/start).
		StartHarness.Tap("tap _GameStartButton");
		Assert.Contains("80ベルで行動値を回復しますか？", Dialog("MessageDialogSimple(Clone)"));
		StartHarness.Tap("tap MessageDialogSimple(Clone) OnClickOKButton");
		Assert.True(StartHarness.Until(() => Player.ActivePoint(Player.user) == 11));
		Assert.Equal(20, Player.user.vel);
		// The answer's dialog: its OK starts the quest again.
		Assert.True(StartHarness.Opened("MessageDialog(Clone)"));
		StartHarness.Tap("tap MessageDialog(Clone) OnClickOKButton");
		Assert.True(StartHarness.Until(() => Application.loadedLevelName == "Map00001"));
		Assert.Equal((10001, 6), (StageLoader.gameInfo.stageId, Player.user.active_point));	// the party's cost, 5
	}

	[Fact]
	public void ActionPointsRecoveredWithARecoveryItemBeforeVel()
	{
		using var h = new StartHarness();
		h.Home("Kai", p =>
		{
			(p.User["active_point"], p.User["vel"]) = (2L, 100L);
			p.Grant(h.Server.Data, 1, 4, 1);
		});
		ToStage(10001);
		PickParty();
		// A recovery item held is offered before vel: user/recovery uses it up, the points to the maximum, the vel kept.
		StartHarness.Tap("tap _GameStartButton");
		Assert.Contains("行動薬 1 → 0", Dialog("MessageDialogSimple(Clone)"));
		StartHarness.Tap("tap MessageDialogSimple(Clone) OnClickOKButton");
		Assert.True(StartHarness.Until(() => Player.ActivePoint(Player.user) == 11));
		Assert.Equal(100, Player.user.vel);
		Assert.DoesNotContain(Player.items, i => i.mst_item_id == 4 && i.amount > 0);
	}

	[Fact]
	public void StageWaitCutShortWithVel()
	{
		using var h = new StartHarness();
		h.Home("Kai", p =>
		{
			p.Quests.Add(new System.Collections.Generic.Dictionary<string, object>(p.Quests[0]) { ["id"] = p.NewId(), ["mst_id"] = 10004L,
				["last_start_at"] = GameServer.Server.Now(), ["restart_at"] = DateTime.Parse(GameServer.Server.Now()).AddMinutes(10).ToString("yyyy-MM-dd HH:mm:ss") });
			p.User["vel"] = 100L;
		});
		ToStage(10004);
		PickParty();
		// The defense stage still waits: quest/timecrunch for 80 vel ends the wait.
		StartHarness.Tap("tap _GameStartButton");
		Assert.Contains("ベルで今すぐ出撃しますか？", Dialog("MessageDialog(Clone)"));
		StartHarness.Tap("tap MessageDialog(Clone) OnClickOKButton");
		Assert.EndsWith("待ち時間がなくなりました。", Dialog("MessageDialog(Clone)"));
		Assert.Equal(20, Player.user.vel);
	}

	[Fact]
	public void BeatenRaidBossGivesItsReward()
	{
		using var h = new StartHarness();
		h.Home("Kai", p =>
		{
			long id = h.Server.FoundRaid(p, 10001, 20001, 3);
			GameServer.Raid raid = h.Server.Raids.Single(r => (long)r.Row["id"] == id);
			raid.Row["hp"] = 0L;
			raid.Damage[p.Id] = 1000;
		});
		ToWorld("m_ScenarioButtonPrefab(Clone)");
		// raid: the beaten boss the player hit (its button shows only for a boss alive).
		Open("tap AdvanceMapView OnNormalRaidBossClicked", "AdvanceNormalBoss");
		Assert.True(StartHarness.Settled(() => GameObject.Find("AdvanceBossListContent(Clone)") != null));
		// raid/reward: the boss's reward once, the user and the raid list again, the reward dialog.
		StartHarness.Tap("tap AdvanceBossListContent(Clone) OnReward");
		Assert.True(StartHarness.Settled(() => Find<RaidRewardDialog>() is RaidRewardDialog d && Field<UILabel>(d, "m_ItemList").text.StartsWith("500G")));
		Assert.Empty(Player.raidstages);
	}

	[Fact]
	public void EventBattleWithoutEventPointsIsRefused()
	{
		using var h = new StartHarness();
		h.SignUp("Aki");
		h.Home("Kai", p => h.Server.Jobs(p).EventAp[1] = new long[] { 0, DateTimeOffset.UtcNow.AddHours(10).ToUnixTimeSeconds() });
		ToEventBattles();
		Assert.True(StartHarness.Settled(() => GameObject.Find("EventVSListContent(Clone)") != null));
		Open("tap EventVSListContent(Clone) OnContentSelectClick", "AdvanceEventVSConf");
		PickParty("AdvanceEventVSConf");
		// No event action point and no item to recover it: eventbattle/start is refused, its error leads back to the list.
		StartHarness.Tap("tap _GameStartButton");
		Assert.EndsWith("行動値が足りません。", Dialog("MessageDialog(Clone)"));
		Open("tap MessageDialog(Clone) OnClickOKButton", "AdvanceEventVS");
	}

	[Fact]
	public void EventRankingListsThePlayersByPoints()
	{
		using var h = new StartHarness();
		h.SignUp("Aki");
		h.Home("Kai", p =>
		{
			h.Server.Jobs(p).EventPoints[1] = 120;
			h.Server.Jobs(h.Server.Players.All.Single(o => o.Name == "Aki")).EventPoints[1] = 300;
		});
		ToEventBattles();
		// The VS event footer's ranking: event/ranking, the ranking page with the player's rank and points.
		Open("tap AdvanceFooter OnEventVSRanking", "AdvanceEventRanking");
		Assert.Equal(new[] { "Aki", "Kai" }, Player.eventUpperUserRankings.Select(r => r.name));
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<AdvanceRankingListContent>().Length);
		var page = (AdvanceRankingListView)UnityEngine.Object.FindObjectOfType(typeof(AdvanceRankingListView));
		Assert.Equal(("2位", "120"), (Field<UILabel>(page, "_Ranking").text, Field<UILabel>(page, "_EventPoint").text));
	}

	[Fact]
	public void EventRewardPanelShowsTheRewardsAndPoints()
	{
		using var h = new StartHarness();
		h.Home("Kai", p => h.Server.Jobs(p).EventPoints[1] = 120);
		ToEventBattles();
		// The event's reward panel: event/rewardlist, the player's and everyone's rewards with their points.
		Open("tap AdvanceFooter OnEventPanelMain", "AdvancePanelEvent");
		var page = (AdvancePanelEventView)UnityEngine.Object.FindObjectOfType(typeof(AdvancePanelEventView));
		Assert.True(StartHarness.Settled(() => Field<UILabel>(page, "_IndividualPoint").text == "120"));
		Assert.Equal((1, 1), (MenuGameData.GetInstance().EventReward.IndividualList.Count, MenuGameData.GetInstance().EventReward.OverallList.Count));
		Assert.True(Field<CameraListView>(page, "_IndividualListView").gameObject.activeInHierarchy && Field<CameraListView>(page, "_OverallListView").gameObject.activeInHierarchy);
	}

	// The found boss attacked: its button on the quest map (raid/status), the boss list (raid), the boss's attack, the
	// party, the start (raid/start).
	internal static void RaidSortie()
	{
		ToWorld("m_ScenarioButtonPrefab(Clone)");
		Assert.True(StartHarness.Settled(() => GameObject.Find("m_BossButton") != null));
		Open("tap m_BossButton", "AdvanceNormalBoss");
		Assert.Equal(20001, Player.raidstages.Single().mst_stage_id);
		Assert.True(StartHarness.Settled(() => GameObject.Find("AdvanceBossListContent(Clone)") != null));
		Open("tap AdvanceBossListContent(Clone) OnAttack", "AdvanceStageSelect");
		PickParty();
		StartHarness.Tap("tap _GameStartButton");
		Assert.True(StartHarness.Until(() => Application.loadedLevelName == "Map00001"));
	}

	// A matching VS battle against the only other player: the VS button's list (matchingbattle), a row's tap (the VS
	// world's stages, quest), the party, the start (matchingbattle/start), the opponent's party as the enemies on the map.
	internal static void MatchingSortie()
	{
		Open("tap Button_Advance", "Advance");
		Open("tap m_VsButtonPrefab(Clone)", "AdvanceNormalVS");
		Assert.True(StartHarness.Settled(() => GameObject.Find("MatchingVSListContent(Clone)") != null));
		Assert.Equal("Aki", MenuGameData.GetInstance().MatchingBattleOpponents.Single().name);
		Open("tap MatchingVSListContent(Clone) OnContentSelectClick", "AdvanceNormalVSConf");
		PickParty("AdvanceNormalVSConf");
		StartHarness.Tap("tap _GameStartButton");
		Assert.True(StartHarness.Until(() => Application.loadedLevelName == "Map00001"));
	}

	// An event VS battle: the VS event's button (its world's stages, then eventbattle: the opponents and the event's
	// action points), a row, the party, the start (eventbattle/start).
	internal static void EventSortie()
	{
		ToEventBattles();
		Assert.True(StartHarness.Settled(() => GameObject.Find("EventVSListContent(Clone)") != null));
		Assert.Equal(1, MenuGameData.GetInstance().SelectEvent);
		Assert.Equal("Aki", MenuGameData.GetInstance().EventBattleOpponents.Single().name);
		Open("tap EventVSListContent(Clone) OnContentSelectClick", "AdvanceEventVSConf");
		PickParty("AdvanceEventVSConf");
		StartHarness.Tap("tap _GameStartButton");
		Assert.True(StartHarness.Until(() => Application.loadedLevelName == "Map00001"));
	}

	// The VS event's opponents: the Advance tab, the event's button.
	static void ToEventBattles()
	{
		Open("tap Button_Advance", "Advance");
		Open("tap m_EventButtonPrefab(Clone)", "AdvanceEventVS");
	}

	// A world's map: the Advance tab, the world's button (the main story's, or an event's).
	internal static void ToWorld(string world)
	{
		Open("tap Button_Advance", "Advance");
		Open("tap " + world, "AdvanceMap");
	}

	// The stage's card on stage select: the world's map (none: the one open), the stage on the map.
	internal static void ToStage(int stageId, string world = "m_ScenarioButtonPrefab(Clone)")
	{
		if (world != null)
			ToWorld(world);
		Assert.True(StartHarness.Settled(() => GameObject.Find("Stage" + stageId) != null));
		Open("tap Stage" + stageId, "AdvanceStageSelect");
	}

	// The first party's first slot: the party select, the first unit of the list, decided (back to the stage's card).
	internal static void PickParty(string back = "AdvanceStageSelect")
	{
		Open("tap _UnitIcons0", "AdvancePartySelect");
		Assert.True(StartHarness.Settled(() => GameObject.Find("UnitPartySelectContent(Clone)") != null));
		StartHarness.Tap("tap UnitPartySelectContent(Clone) OnContentSelectClick");
		Open("tap AdvancePartySelectView OnPartyDecide", back);
	}

	// A stage's battle started by the taps: stage select, the party, the start (quest/start), the stage's first map loading.
	internal static void Sortie(int stageId, string world = "m_ScenarioButtonPrefab(Clone)")
	{
		ToStage(stageId, world);
		PickParty();
		StartHarness.Tap("tap _GameStartButton");
		Assert.True(StartHarness.Until(() => Application.loadedLevelName.StartsWith("Map")));
	}
}
