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
		Assert.True(StartHarness.Until(() => StageInterfaceController.instance.gameResultUI.gameObject.activeSelf));
		// quest/finish: the clear in the player's quests and the next stage open; the first clear's reward on the result.
		Quest quest = Player.quests.Single(q => q.mst_id == 10001);
		Assert.Equal((true, StageStatus.Cleard), (quest.cleared, quest.normal_status));
		Assert.Contains(Player.quests, q => q.mst_id == 10002);
		StartHarness.Tap("tap gameResultUI OnTap_ResultWaiting");
		Assert.True(StartHarness.In("StageResult"));
		Assert.Single(UnityEngine.Object.FindObjectsOfType<ResultItemIcon>());
		Assert.True(TapUntil("tap ResultInterfaceController OnResultBaseTap", () => Application.loadedLevelName == "HomeMenu"));
		Assert.True(TapUntil("tap LoadingController Touch_EndLoading", () => LoadingController.prevInstance == null));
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
	public void DraftMatching()
	{
		using var h = new StartHarness();
		h.SignUp("Aki");
		GameServer.Player me = h.Home("Kai");
		Fight(QuestsJobTests.MatchingSortie);
		Assert.True(StartHarness.Until(() => GameController.instance.state == GameController.State.Victory));
		Assert.True(StartHarness.Until(() => StageInterfaceController.instance.gameResultUI.gameObject.activeSelf));
		Console.WriteLine("DRAFT " + me.Jobs.Daily[0] + " " + me.Jobs.Battle);
		StartHarness.Tap("tap gameResultUI OnTap_ResultWaiting");
		Assert.True(StartHarness.In("StageResult"));
		Assert.True(TapUntil("tap ResultInterfaceController OnResultBaseTap", () => Application.loadedLevelName == "HomeMenu"));
		Assert.True(TapUntil("tap LoadingController Touch_EndLoading", () => LoadingController.prevInstance == null));
	}

	static void Draft(string label, Func<string> state)
	{
		bool v = StartHarness.Until(() => GameController.instance.state == GameController.State.Victory);
		Console.WriteLine("DRAFT victory " + v + " " + GameController.instance.state);
		Assert.True(StartHarness.Until(() => StageInterfaceController.instance.gameResultUI.gameObject.activeSelf));
		Console.WriteLine("DRAFT " + label + " " + state());
		StartHarness.Tap("tap gameResultUI OnTap_ResultWaiting");
		Assert.True(StartHarness.In("StageResult"));
		Assert.True(TapUntil("tap ResultInterfaceController OnResultBaseTap", () => Application.loadedLevelName == "HomeMenu"));
		Assert.True(TapUntil("tap LoadingController Touch_EndLoading", () => LoadingController.prevInstance == null));
		int n = 0; StartHarness.Until(() => ++n > 200);
		Console.WriteLine("DRAFT after " + label + " " + state() + " page " + Field<UILabel>(Find<TopTitleControl>(), "m_TitleLabel").text);
	}

	[Fact]
	public void DraftEvent()
	{
		using var h = new StartHarness();
		h.SignUp("Aki");
		GameServer.Player me = h.Home("Kai");
		Fight(QuestsJobTests.EventSortie);
		Draft("event", () => (me.Jobs.EventPoints.TryGetValue(1, out long ep) ? ep : 0) + " client " + MenuGameData.GetInstance().EventBattleInfo.EventPoint + " user " + Player.user.exp);
	}

	[Fact]
	public void DraftRaid()
	{
		using var h = new StartHarness();
		GameServer.Raid raid = null;
		GameServer.Player me = h.Home("Kai", p => { long id = h.Server.FoundRaid(p, 10001, 20001, 3); raid = h.Server.Raids.Single(r => (long)r.Row["id"] == id); });
		Fight(QuestsJobTests.RaidSortie);
		Draft("raid", () => raid.Row["hp"] + " dmg " + string.Join(",", raid.Damage.Values) + " client " + string.Join(",", Player.raidstages.Select(r => r.hp)) + " user " + Player.user.exp);
	}

	[Fact]
	public void DraftFriend()
	{
		using var h = new StartHarness();
		h.SignUp("Aki");
		GameServer.Player me = h.Home("Kai", p =>
		{
			GameServer.Player aki = h.Server.Players.All.Single(o => o.Name == "Aki");
			(p.Friends, aki.Friends) = (new System.Collections.Generic.List<long> { aki.Id }, new System.Collections.Generic.List<long> { p.Id });
		});
		Fight(() =>
		{
			StartHarness.Tap("tap Button_Friends"); Assert.True(Page("Friends"));
			StartHarness.Tap("tap FriendMenuView OnFriendListViewClick"); Assert.True(Page("FriendsListView"));
			Assert.True(StartHarness.Settled(() => GameObject.Find("FriendListContent(Clone)") != null));
			StartHarness.Tap("tap FriendListContent(Clone) OnFriendDetailClick"); Assert.True(Page("FriendsProfile"));
			StartHarness.Tap("tap _FriendVersusButton"); Assert.True(Page("AdvanceNormalVSConf"));
			QuestsJobTests.PickParty("AdvanceNormalVSConf");
			StartHarness.Tap("tap _GameStartButton");
			Assert.True(StartHarness.Until(() => Application.loadedLevelName == "Map00001"));
		});
		Draft("friend", () => me.Jobs.KeepWin + " " + (me.Jobs.Battle == null) + " user " + Player.user.exp + " " + me.User["exp"]);
	}

	// The leader left at 1 HP by an earlier battle (HP carries over between battles).
	static void Wound(GameServer.Player p)
	{
		p.Units[0]["hp"] = 1L;
		p.Units[0]["last_hp_at"] = GameServer.Server.Now();
	}

	// The stage started by the advance-map screen's taps, the title tapped away, then a finger pressed low on the
	// field and pushed up: the leader walks on at the enemy.
	static void Fight(Action sortie)
	{
		sortie();
		Assert.True(StartHarness.Until(() => StageInterfaceController.instance != null && StageInterfaceController.instance.gameTitleUI.activeSelf));
		StartHarness.Tap("tap StageInterfaceController OnStartTap");
		Assert.True(StartHarness.Until(() => GameController.instance.state == GameController.State.InGame));
		StartHarness.Tap("drag StageInterfaceController 0 100");
	}

	// Defeat, then the continue dialog with the price that `continue` answered (before it, 0, then a placeholder).
	static ContinueDialog Offered()
	{
		Assert.True(StartHarness.Until(() => GameController.instance.state == GameController.State.Defeat));
		ContinueDialog dialog = null;
		Assert.True(StartHarness.Until(() => (dialog = (ContinueDialog)UnityEngine.Object.FindObjectOfType(typeof(ContinueDialog))) != null && dialog.GetPrice() is > 0 and < 999999999));
		return dialog;
	}

	// The same tap once a second until done() holds.
	static bool TapUntil(string tap, Func<bool> done)
	{
		int frame = 0;
		return StartHarness.Until(() => done() || (frame++ % 30 == 0 && StartHarness.Tap(tap) && false));
	}
}
