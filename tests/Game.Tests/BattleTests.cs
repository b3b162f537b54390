using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static StartHarness;

// The quest battle job: a stage started by the advance-map screen's taps (quest/start), fought on the engine stand-in
// with the leader walked on by a finger, then quest/finish and the result screens, or the continue dialog.
[Collection("Engine")]
public class BattleTests
{
	[Fact]
	public void WonStageIsRecordedAndTheResultLeadsHome()
	{
		using var h = new StartHarness();
		h.Home("Kai");
		Fight(() => QuestsJobTests.Sortie(10001));
		Assert.True(StartHarness.Until(() => GameController.instance.state == GameController.State.Victory));
		Assert.True(Map.instance.enemyUnits.All(u => u.isDead) && GameController.instance.leader.hp < GameController.instance.leader.maxHP);
		// quest/finish: the clear in the player's quests and the next stage open; the first clear's reward on the result.
		Won();
		Quest quest = Player.quests.Single(q => q.mst_id == 10001);
		Assert.Equal((true, StageStatus.Cleard), (quest.cleared, quest.normal_status));
		Assert.Contains(Player.quests, q => q.mst_id == 10002);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<ResultItemIcon>());
		Home();
	}

	[Fact]
	public void LostStageWithTooLittleVelOffersTheShopAndEndsUncleared()
	{
		using var h = new StartHarness();
		GameServer.Player p = h.Home("Ren");
		Wound(p);
		Fight(() => QuestsJobTests.Sortie(10001));
		ContinueDialog dialog = Offered();
		Assert.Equal((50, 0), (dialog.GetPrice(), Player.user.vel));
		StartHarness.Tap("tap ContinueDialog(Clone) OnOK");
		Assert.True(StartHarness.Until(() => GameObject.Find("ShopDialog(Clone)") != null));
		StartHarness.Tap("tap ShopDialog(Clone) OnCancel");
		StartHarness.Tap("tap ContinueDialog(Clone) OnCancel");
		Assert.True(StartHarness.In("HomeMenu"));
		Assert.False(Player.quests.Single(q => q.mst_id == 10001).cleared);
		Assert.DoesNotContain(Player.quests, q => q.mst_id == 10002);
		Assert.Equal((0L, 0L), ((long)p.User["vel"], (long)p.Units[0]["hp"]));
	}

	[Fact]
	public void PaidContinueRestartsTheMap()
	{
		using var h = new StartHarness();
		GameServer.Player p = h.Home("Mio");
		Wound(p);
		p.User["vel"] = 100L;
		Fight(() => QuestsJobTests.Sortie(10001));
		Offered();
		StartHarness.Tap("tap ContinueDialog(Clone) OnOK");
		StartHarness.Tap("tap ContinueDialog(Clone) OnConfirmOk");
		Assert.True(StartHarness.Until(() => Application.loadedLevelName == "Continue"));
		Assert.Equal(50L, (long)p.User["vel"]);
		Assert.True(StartHarness.Until(() => Application.loadedLevelName == "Map00001" && GameController.instance != null && GameController.instance.leader != null));
		Assert.Equal(1, Map.instance.gameInfo.continueCount);
		Assert.Equal(GameController.instance.leader.maxHP, GameController.instance.leader.hp);
	}

	[Fact]
	public void WonEventBattleAddsEventPointsAndLeadsBackToTheList()
	{
		using var h = new StartHarness();
		h.SignUp("Aki");
		GameServer.Player me = h.Home("Kai");
		Fight(QuestsJobTests.EventSortie);
		Assert.True(StartHarness.Until(() => GameController.instance.state == GameController.State.Victory));
		// eventbattle/finish: the win against Aki in the list and 10 event points; the result's point dialog from the answer.
		Won();
		Assert.Equal((1L, 10L, 1L), ((long)me.Jobs.Opponents[1].Single()["result"], me.Jobs.EventPoints[1], me.Jobs.KeepWin));
		var dialog = Find<RaidRewardDialog>();
		Assert.Equal(("+10", "10"), (Field<UILabel>(dialog, "m_EventPointR").text, Field<UILabel>(dialog, "m_EventPointLabel").text));
		Assert.Equal((long)me.User["exp"], Player.user.exp);
		// Back at the event's list (eventbattle): every opponent beaten gives the complete bonus (20) and new opponents.
		Home();
		Assert.True(Page("AdvanceEventVS"));
		Assert.Equal((30L, 30), (me.Jobs.EventPoints[1], MenuGameData.GetInstance().EventBattleInfo.EventPoint));
	}

	[Fact]
	public void RaidBossBeatenIsRecordedAndGivesItsReward()
	{
		using var h = new StartHarness();
		GameServer.Raid raid = null;
		long hp = 0;
		GameServer.Player me = h.Home("Kai", p =>
		{
			long id = h.Server.FoundRaid(p, 10001, 20001, 3);
			raid = h.Server.Raids.Single(r => (long)r.Row["id"] == id);
			hp = (long)raid.Row["hp"];
		});
		Fight(QuestsJobTests.RaidSortie);
		Assert.True(StartHarness.Until(() => GameController.instance.state == GameController.State.Victory));
		Assert.True(GameController.instance.boss.isDead);
		// raid/finish: the boss's HP taken as the player's damage; beaten, raid/reward: the reward once, shown on the result.
		Won();
		Assert.Equal((0L, hp), ((long)raid.Row["hp"], raid.Damage[me.Id]));
		Assert.Contains(me.Id, raid.Rewarded);
		Assert.NotNull(Find<RaidRewardDialog>());
		Assert.Equal((long)me.User["exp"], Player.user.exp);
		// Back at the boss list (raid): the beaten, rewarded boss is gone.
		Home();
		Assert.True(Page("AdvanceEventBoss"));
		Assert.Empty(Player.raidstages);
	}

	[Fact]
	public void BossOfferedByAStageIsTakenOnAndAttackedFromTheResult()
	{
		using var h = new StartHarness();
		GameServer.Player me = h.Home("Kai", p =>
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
		Assert.Equal(("raid", 20001L, 6L), (me.Jobs.Battle.Kind, me.Jobs.Battle.StageId, (long)me.User["active_point"]));
	}

	// The leader left at 1 HP by an earlier battle (HP carries over between battles).
	static void Wound(GameServer.Player p)
	{
		p.Units[0]["hp"] = 1L;
		p.Units[0]["last_hp_at"] = GameServer.Server.Now();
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
