using UnityEngine;
using Xunit;
using static StartHarness;

// The battle's HUD on the MainStage scene (the life bar, the clear condition's progress, the movie button, the raid boss's
// item damage) and the holds on the home menu's icons that open the quick views.
[Collection("Engine")]
public class BattleHudTests
{
	[Fact]
	public void HudShowsTheBattleAndPlaysTheMovie()
	{
		using var h = new StartHarness();
		h.Home("Kai");
		BattleTests.Begin(() => QuestsJobTests.Sortie(10001));
		string seen = "movie:" + Find<PlayMovieButton>().m_Movie;
		// In game, the movie plays and is marked seen on this install.
		Assert.True(StartHarness.Until(() => GameController.instance.state == GameController.State.InGame && PlayerPrefs.GetInt(seen, 0) == 1));
		StartHarness.Tap("drag StageInterfaceController 0 100");
		UISlider life = Slider("PlayerLifeBar"), progress = Slider("ClearConditionProgressBar");
		Assert.Equal(1f, life.value);
		// Stage 10001 is won by a wipeout: the progress bar is the enemies' HP left, full once the enemy is out, empty once
		// won; the enemy's blows show on the life bar: the leader's HP over its maximum.
		Assert.True(StartHarness.Until(() => Map.instance.enemyUnits.Count > 0 && progress.value == 1f));
		Assert.True(StartHarness.Until(() => GameController.instance.state == GameController.State.Victory));
		EngineHost.Step(1f / 30f);
		UnitController leader = GameController.instance.leader;
		Assert.Equal((0f, (float)leader.hp / leader.maxHP), (progress.value, life.value));
		Assert.True(life.value < 1f);
	}

	[Fact]
	public void RaidBossShowsTheItemsDamage()
	{
		using var h = new StartHarness();
		long hp = 0;
		h.Home("Kai", p =>
		{
			long id = h.Server.FoundRaid(p, 70002, 20001, 1);
			hp = (long)h.Server.Raids.Find(r => (long)r.Row["id"] == id).Row["hp"];
			p.Grant(h.Server.Data, 1, 12, 1);
		});
		// The event's boss list (raid of event 3), the boss's stage, its card's item (a 魔獣の罠), the start with it (raid/start).
		QuestsJobTests.ToWorld("m_EventButtonPrefab(Clone)#2");
		Open("tap AdvanceFooter OnBossTest", "AdvanceEventBoss");
		Assert.True(StartHarness.Settled(() => GameObject.Find("AdvanceBossListContent(Clone)") != null));
		Open("tap AdvanceBossListContent(Clone) OnAttack", "AdvanceStageSelect");
		QuestsJobTests.PickParty();
		StartHarness.Tap("tap _ListElementPrefabs0(Clone) OnItemUseButton");
		Assert.True(StartHarness.Opened("MessageDialog(Clone)"));
		StartHarness.Tap("tap MessageDialog(Clone) OnClickOKButton");
		Assert.True(StartHarness.Until(() => Application.loadedLevelName == "Map00001"));
		BattleTests.Begin(() => { });
		// The boss enters the battle with the raid's hp left after the item, not its full hp.
		Assert.Equal(hp - 100, Map.instance.boss.hp);
		// A second into the battle the boss shows the item's damage, which raid/start took off the boss's hp.
		PopupDamageLabel popup = null;
		Assert.True(StartHarness.Until(() => (popup = Find<PopupDamageLabel>()) != null));
		Assert.Equal(("100", hp - 100), (popup.m_Label.text, Map.instance.gameInfo.raidStage.hp));
	}

	[Fact]
	public void HoldOnAnEquipmentIconOpensItsQuickView()
	{
		using var h = new StartHarness();
		h.Home("Kai");
		Unit unit = Player.units[0];
		UnitsJobTests.UnitPage(unit.id);
		StartHarness.Tap("hold _WeaponIcon");
		Assert.True(Page("TroopsEquipmentSimpleView"));
		Assert.Equal((unit.weapon, true), (MenuGameData.GetInstance().ForcusWeaponID, MenuGameData.GetInstance().SimpleViewPage));
	}

	[Fact]
	public void HoldOnAPartysUnitIconOpensItsQuickView()
	{
		using var h = new StartHarness();
		h.Home("Kai");
		QuestsJobTests.ToStage(10001);
		Open("tap _UnitIcons0", "AdvancePartySelect");
		// The first unit of the list into the first slot, then a hold on the slot's icon.
		Assert.True(StartHarness.Settled(() => GameObject.Find("UnitPartySelectContent(Clone)") != null));
		StartHarness.Tap("tap UnitPartySelectContent(Clone) OnContentSelectClick");
		StartHarness.Tap("hold _UnitIcons0");
		Assert.True(Page("TroopsUnitSimpleView"));
		Assert.Equal(Player.units[0].id, MenuGameData.GetInstance().FocusUnitID);
	}

	static UISlider Slider(string name) { return GameObject.Find(name).GetComponent<UISlider>(); }
}
