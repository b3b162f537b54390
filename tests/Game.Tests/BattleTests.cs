using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The quest battle job: a stage started as the advance-map screen starts it (quest/start), fought on the engine stand-in
// with the leader walked on by a finger, then quest/finish and the result screens, or the continue dialog.
[Collection("Engine")]
public class BattleTests
{
	[Fact]
	public void WonStageIsRecordedAndTheResultLeadsHome()
	{
		using var h = new StartHarness();
		Home(h, "Kai");
		Fight(10001);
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
		GameServer.Player p = Home(h, "Ren");
		Wound(p);
		Fight(10001);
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
		GameServer.Player p = Home(h, "Mio");
		Wound(p);
		p.User["vel"] = 100L;
		Fight(10001);
		Offered();
		StartHarness.Tap("tap ContinueDialog(Clone) OnOK");
		StartHarness.Tap("tap ContinueDialog(Clone) OnConfirmOk");
		Assert.True(StartHarness.Until(() => Application.loadedLevelName == "Continue"));
		Assert.Equal(50L, (long)p.User["vel"]);
		Assert.True(StartHarness.Until(() => Application.loadedLevelName == "Map00001" && GameController.instance != null && GameController.instance.leader != null));
		Assert.Equal(1, Map.instance.gameInfo.continueCount);
		Assert.Equal(GameController.instance.leader.maxHP, GameController.instance.leader.hp);
	}

	// A new player signed up on this install, logged in at the home menu; the server's record of them.
	static GameServer.Player Home(StartHarness h, string name)
	{
		Assert.True(StartHarness.In("Title"));
		bool done = false;
		LoginController.Signup(name, UnitGenderType.Male, () => done = true, e => Assert.Fail(e), null);
		Assert.True(StartHarness.Until(() => done && LoginController.isSignuped));
		StartHarness.Tap("tap TitleController OnDevelopmentServer1ButtonClicked");
		Assert.True(StartHarness.In("HomeMenu"));
		return h.Server.Players.All.Single(x => x.Name == name);
	}

	// The leader left at 1 HP by an earlier battle (HP carries over between battles).
	static void Wound(GameServer.Player p)
	{
		p.Units[0]["hp"] = 1L;
		p.Units[0]["last_hp_at"] = GameServer.Server.Now();
	}

	// The stage started as the advance-map screen starts it, the title tapped away, then a finger pressed low on the
	// field and pushed up: the leader walks on at the enemy.
	static void Fight(int stageId)
	{
		StartQuest(stageId);
		Assert.True(StartHarness.Until(() => StageInterfaceController.instance != null && StageInterfaceController.instance.gameTitleUI.activeSelf));
		StartHarness.Tap("tap StageInterfaceController OnStartTap");
		Assert.True(StartHarness.Until(() => GameController.instance.state == GameController.State.InGame));
		GameObject field = StageInterfaceController.instance.gameObject;
		UICamera.currentTouch = new UICamera.MouseOrTouch { pos = new Vector2(Screen.width / 2, Screen.height / 5) };
		field.SendMessage("OnPress", true);
		UICamera.currentTouch.pos += new Vector2(0f, 100f);
		field.SendMessage("OnDrag", new Vector2(0f, 100f));
	}

	// As AdvanceMapSelectSideMenuContent.DoGameStartExtension starts a normal quest from what the advance-map and party
	// screens leave selected: quest/start, the game info built from its answer, the save state activated, the first map.
	static void StartQuest(int stageId)
	{
		MenuGameData menu = MenuGameData.GetInstance();
		menu.SelectStage = stageId;
		menu.SelectDifficulty = 0;
		menu.StartersUnitIDs = Player.units.Where(u => u.party_id != 0).Select(u => u.id).ToArray();
		GameInfo gameInfo = new GameInfo { targetId = menu.SelectTarget, raidId = menu.SelectRaid, stageId = menu.SelectStage, difficulty = StageDifficulty.Normal };
		gameInfo.updateMissionClearedAt = Player.user_update_mission_cleared_at();
		MstStage.Param mstStage = MstStage.instance.Search(gameInfo.stageId);
		gameInfo.units = menu.StartersUnitIDs;
		foreach (Quest quest in Player.quests.Where(q => q.mst_id == gameInfo.stageId))
		{
			gameInfo.questId = quest.id;
			gameInfo.questCleared = quest.cleared;
			(gameInfo.questNormalStatus, gameInfo.questHardStatus, gameInfo.questVeryHardStatus) = (quest.normal_status, quest.hard_status, quest.veryhard_status);
		}
		bool loading = false;
		Player.QuestStart(gameInfo.questId, gameInfo.units, gameInfo.friends, gameInfo.difficulty, (res, cascadeOnError) =>
		{
			gameInfo.friends = res.friends;
			gameInfo.treasures = res.treasures;
			gameInfo.raid_mst_stage_id = res.raid_mst_stage_id;
			gameInfo.raid_boss_lv = res.raid_boss_lv;
			gameInfo.partySkill = res.party_skill;
			gameInfo.questCode = res.quest_code;
			gameInfo.BuildGameInfo();
			gameInfo.BuildUnitState();
			StageLoader.mstStage = mstStage;
			StageLoader.mapOrder = gameInfo.mapOrder = 0;
			StageLoader.gameInfo = gameInfo;
			string backupRawData;
			GameStateSave.SaveState(LoginController.authid, LoginController.melratorUserID, ServerAddress.MaintenanceID.ToString(), ServerAddress.ContinueID.ToString(), res.last_quest_start_at, gameInfo, out backupRawData);
			Player.SavestateActivate(mstStage.id, gameInfo.questCode, backupRawData, _ =>
			{
				LoadingController.currentInstance.LoadMap(gameInfo.maps[StageLoader.mapOrder].mapId, false);
				loading = true;
			}, cascadeOnError);
		}, e => Assert.Fail(e));
		Assert.True(StartHarness.Until(() => loading));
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
