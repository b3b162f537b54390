using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static StartHarness;

// The troops' jobs from the home menu, each driven by its taps.
[Collection("Engine")]
public class UnitsJobTests
{
	[Fact]
	public void UnitListMovesUnitsOutOfAndIntoTheTroops()
	{
		using var h = new StartHarness();
		long troop = 0, billet = 0;
		h.Home("Kai", s => { troop = Id(s.AddUnit(h.Server.Data, 9, 1)); billet = Id(s.AddUnit(h.Server.Data, 9, 0)); });
		UnitList();
		// The troops' and billets' rows hold the player's units.
		var page = Find<TroopsListView>();
		Assert.Equal(Player.units.Length, Field<CameraListView>(page, "m_UnitsCameraListView").lists.Count + Field<CameraListView>(page, "m_BilletsCameraListView").lists.Count);
		Assert.All(Rows<UnitListContent>(), r => Assert.NotNull(Player.SearchUnit(r.UnitID)));
		// party/release: a troop's row checked, then the move to the billets.
		Row<UnitListContent>(troop).SendMessage("OnContentSelectClick");
		StartHarness.Tap("tap _MoveToBillet");
		Assert.True(StartHarness.Settled(() => Player.SearchUnit(troop).party_id == 0 && MenuGameData.GetInstance().BilletIDs.Contains(troop)));
		// party/entry: the billets' list, a billet's row checked, then the move to the troops.
		StartHarness.Tap("tap TroopsHeaderMainControl OnChangeBilletSelectMode");
		Assert.True(StartHarness.Settled(() => Rows<BilletListContent>().Any(r => r.UnitID == billet)));
		Row<BilletListContent>(billet).SendMessage("OnContentSelectClick");
		StartHarness.Tap("tap _MoveToUnit");
		Assert.True(StartHarness.Settled(() => Player.SearchUnit(billet).party_id == 1 && MenuGameData.GetInstance().UnitIDs.Contains(billet)));
	}

	[Fact]
	public void NothingCheckedIsNeitherSoldNorMoved()
	{
		using var h = new StartHarness();
		h.Home("Mei");
		int units = Player.units.Length;
		UnitList();
		// No unit checked: the sell and move buttons are off and the list stays as it is.
		StartHarness.Tap("tap _UnitSellButton");
		Open("tap _MoveToBillet", "TroopsUnitList");
		Assert.Equal((units, 1), (Player.units.Length, Player.units[0].party_id));
		Assert.Equal(units, MenuGameData.GetInstance().UnitIDs.Count);
	}

	[Fact]
	public void UnitPageProtectsTheUnitAndMakesItLeader()
	{
		using var h = new StartHarness();
		long unit = 0;
		h.Home("Sora", s => unit = Id(s.AddUnit(h.Server.Data, 9, 1)));
		UnitPage(unit);
		// unit/protect: the favourite mark (not yet a favourite) protects the unit.
		StartHarness.Tap("tap m_FavoriteUnregistered");
		Assert.True(StartHarness.Settled(() => Player.SearchUnit(unit).protect == 1 && GameObject.Find("m_FavoriteRegistered") != null));
		// unit/leader: the leader button; the page then shows the leader mark instead.
		StartHarness.Tap("tap _SetLeaderButton");
		Assert.True(StartHarness.Settled(() => Player.user.leader_unit_id == unit && GameObject.Find("_SetLeaderButton") == null));
	}

	[Fact]
	public void SaleSellsTheCheckedUnitsForTheShownPrice()
	{
		using var h = new StartHarness();
		long unit = 0;
		var p = h.Home("Yui", s => unit = Id(s.AddUnit(h.Server.Data, 9, 1)));
		long zec = Player.user.zec;
		UnitList();
		Row<UnitListContent>(unit).SendMessage("OnContentSelectClick");
		Open("tap _UnitSellButton", "TroopsUnitSelling");
		// The price shown: the master selling price times the coefficient in tenths.
		var page = Find<UnitSellingListView>();
		Assert.Equal("100", Field<UILabel>(page, "_SellValue").text);
		// unit/sale: the page's sell button, then the confirmation's OK.
		void Sell()
		{
			StartHarness.Tap("tap UnitSellingListView OnSellClick");
			Assert.True(StartHarness.Opened("MessageDialog(Clone)"));
			StartHarness.Tap("tap MessageDialog(Clone) OnClickOKButton");
		}
		// Refused while the unit is protected elsewhere since the login (411): the error word, the unit and money kept.
		p.Unit(unit)["protect"] = 1L;
		Sell();
		Assert.Equal("お気に入りに設定したものは売却できません。", Dialog("MessageDialogSimple(Clone)"));
		Assert.True(Player.SearchUnit(unit) != null && Player.user.zec == zec);
		StartHarness.Tap("tap MessageDialogSimple(Clone) OnClickOKButton");
		p.Unit(unit)["protect"] = 0L;
		Sell();
		Assert.True(StartHarness.Settled(() => Player.SearchUnit(unit) == null && Player.user.zec == zec + 100));
		// The result's OK leads back to the unit list.
		Assert.True(StartHarness.Opened("MessageDialog(Clone)"));
		Open("tap MessageDialog(Clone) OnClickOKButton", "TroopsUnitList");
	}

	[Fact]
	public void HealingAUnitAtFullHpIsRefused()
	{
		using var h = new StartHarness();
		h.Home("Nana", s => s.Grant(h.Server.Data, 1, 5, 1));
		long unit = Player.units[0].id;
		UnitList();
		Row<UnitListContent>(unit).SendMessage("OnContentSelectClick");
		Open("tap _UnitRecoveryButton", "TroopsUnitHealing");
		// No unit needs healing: the heal button only tells so; the herb stays.
		StartHarness.Tap("tap UnitRecoveryListView OnUnitRecoveryClick");
		Assert.True(StartHarness.Opened("MessageDialog(Clone)"));
		Assert.EndsWith(MessageManager.GetTitle(10002), Field<UILabel>(Find<MessageDialog>(), "_CaptionLabel").text);
		Assert.Equal(1, Player.items.Single(i => i.mst_item_id == 5).amount);
	}

	[Fact]
	public void EnhanceFusesTheCheckedUnitIntoTheBase()
	{
		using var h = new StartHarness();
		long unit = 0, material = 0;
		h.Home("Aki", s => { unit = Id(s.AddUnit(h.Server.Data, 9, 1)); material = Id(s.AddUnit(h.Server.Data, 9, 1)); });
		long zec = Player.user.zec;
		UnitPage(unit);
		Open("tap _UnitEnhanceButton", "TroopsUnitEnhanceView");
		Row<UnitEnhanceUnitListContent>(material).SendMessage("OnContentSelectClick");
		var price = Find<UnitEnhanceListView>().GetComponentInChildren<EnhanceViewPanel>().PriceLabel.text;
		// fusion_unit/check: the confirmation page shows the exp and price the server answers.
		Open("tap UnitEnhanceListView OnUnitEnhanceConf", "TroopsUnitEnhanceConf");
		var panel = Find<UnitEnhanceConfView>().GetComponentInChildren<EnhanceViewPanel>();
		Assert.True(StartHarness.Settled(() => panel.ExpLabel.text != "-"));
		Assert.Equal("110", panel.ExpLabel.text);
		Assert.Equal(price, panel.PriceLabel.text);
		// fusion_unit/start: the base gains the exp, the material is gone, the result page opens.
		Open("tap UnitEnhanceConfView OnEnhanceStart", "TroopsUnitEnhanceResult");
		Assert.Equal(110, Player.SearchUnit(unit).exp);
		Assert.Null(Player.SearchUnit(material));
		Assert.Equal(zec - int.Parse(price), Player.user.zec);
	}

	[Fact]
	public void LimitBreakRaisesTheBasesLevelCap()
	{
		using var h = new StartHarness();
		long unit = 0, material = 0;
		h.Home("Ema", s => { unit = Id(s.AddUnit(h.Server.Data, 9, 1)); material = Id(s.AddUnit(h.Server.Data, 9, 1)); });
		long zec = Player.user.zec;
		int cap = UnitManager.GetMaxLevel(Player.SearchUnit(unit));
		UnitPage(unit);
		Open("tap _UnitEnhanceButton", "TroopsUnitEnhanceView");
		// The base's limit break button (a copy of the unit is there), a copy checked, the confirmation.
		Open("tap _LimitBreakButtonEnable", "TroopsUnitLimitBreakView");
		Row<UnitListContent>(material).SendMessage("OnContentSelectClick");
		Open("tap UnitLimitBreakListView OnUnitLimitBreakConf", "TroopsUnitLimitBreakConf");
		// fusion_unit/check (type limit break): the price the server answers.
		var panel = Find<UnitLimitBreakConfView>().GetComponentInChildren<EnhanceViewPanel>();
		Assert.True(StartHarness.Settled(() => panel.PriceLabel.text == "1000"));
		// fusion_unit/start: the cap rises, the copy is gone, the result page opens.
		Open("tap UnitLimitBreakConfView OnUnitLimitBreakStart", "TroopsUnitLimitBreakResult");
		Assert.Equal(cap + 5, UnitManager.GetMaxLevel(Player.SearchUnit(unit)));
		Assert.Null(Player.SearchUnit(material));
		Assert.Equal(zec - 1000, Player.user.zec);
	}

	[Fact]
	public void EnhanceAndLimitBreakWithoutMaterialAreRefused()
	{
		using var h = new StartHarness();
		long unit = 0;
		h.Home("Hina", s => { unit = Id(s.AddUnit(h.Server.Data, 9, 1)); s.AddUnit(h.Server.Data, 9, 1); });
		UnitPage(unit);
		Open("tap _UnitEnhanceButton", "TroopsUnitEnhanceView");
		// Nothing checked: enhance says so and stays.
		StartHarness.Tap("tap UnitEnhanceListView OnUnitEnhanceConf");
		Assert.EndsWith("合成対象が選択されていません。", Dialog("MessageDialogSimple(Clone)"));
		Open("tap MessageDialogSimple(Clone) OnClickOKButton", "TroopsUnitEnhanceView");
		// The same for limit break.
		Open("tap _LimitBreakButtonEnable", "TroopsUnitLimitBreakView");
		StartHarness.Tap("tap UnitLimitBreakListView OnUnitLimitBreakConf");
		Assert.True(StartHarness.Opened("MessageDialogSimple(Clone)"));
		Open("tap MessageDialogSimple(Clone) OnClickOKButton", "TroopsUnitLimitBreakView");
		Assert.Equal((3, 0, 0), (Player.units.Length, Player.SearchUnit(unit).exp, Player.SearchUnit(unit).additional_level));
	}

	[Fact]
	public void EvolutionTurnsTheUnitIntoItsNextForm()
	{
		using var h = new StartHarness();
		long unit = 0;
		// The starting units are already in their last form, so the added one is the only unit to evolve.
		h.Home("Kou", s => { s.Units.ForEach(u => u["mst_id"] = 1L); unit = Id(s.AddUnit(h.Server.Data, 9, 1)); s.Grant(h.Server.Data, 1, 11, 2); });
		EvolutionMaterials(unit);
		// Two crystals (50 points each of the 100 needed) on the material's slider, then the confirmation.
		var slider = Find<UnitEvolutionSliderContent>().gameObject;
		slider.SendMessage("OnSliderUp");
		slider.SendMessage("OnSliderUp");
		Assert.Equal(100, EvolutionMaterial.GetEvolutionSuccessRate());
		Open("tap UnitEvolutionMaterialView OnEnterEvolutionClick", "TroopsUnitEvolutionConf");
		// fusion_unit/start (type evolution): the unit becomes its next form, the crystals are used.
		Open("tap UnitEvolutionConfView OnEvolutionStart", "TroopsUnitEvolutionResult");
		Assert.Equal(1, Player.SearchUnit(unit).mst_id);
		Assert.DoesNotContain(Player.items, i => i.mst_item_id == 11 && i.amount > 0);
		// Nothing is left to evolve: the list is empty and says so.
		Open("tap MyRoomTop OnTroopsClick", "Troops");
		Open("tap MyRoomTop OnTroopsStrengthenClick", "TroopsStrengthenList");
		Open("tap _ButtonEvolution", "TroopsUnitEvolutionBase");
		Assert.True(StartHarness.Settled(() => Find<MessageWindow>() != null));
		Assert.Equal("進化可能なユニットがありません。", Field<UILabel>(Find<MessageWindow>(), "_MessageLabel").text);
		Assert.Empty(Rows<EvolutionUnitListContent>());
	}

	[Fact]
	public void EvolutionWithoutMaterialIsRefused()
	{
		using var h = new StartHarness();
		long unit = 0;
		h.Home("Sara", s => { unit = Id(s.AddUnit(h.Server.Data, 9, 1)); s.Grant(h.Server.Data, 1, 11, 2); });
		EvolutionMaterials(unit);
		// No crystal on the slider: evolving is refused with a note and the page stays.
		StartHarness.Tap("tap UnitEvolutionMaterialView OnEnterEvolutionClick");
		Assert.True(StartHarness.Opened("MessageDialog(Clone)"));
		Assert.EndsWith("進化素材が設定されていません。", Field<UILabel>(Find<MessageDialog>(), "_MessageLabel").text);
		Open("tap MessageDialog(Clone) OnClickOKButton", "TroopsUnitEvolutionMaterial");
		Assert.Equal(9, Player.SearchUnit(unit).mst_id);
		Assert.Equal(2, Player.items.Single(i => i.mst_item_id == 11).amount);
	}

	[Fact]
	public void WorkSendsTheChosenUnitsAndCallsThemBack()
	{
		using var h = new StartHarness();
		h.Home("Tae");
		long unit = Player.units[0].id;
		Open("tap Button_Troops", "Troops");
		// The work button shows for a new player (autoWork_valid); autowork/get_worker: nobody works yet.
		Open("tap _AutoWorkButton", "TroopsWorkingMenu");
		// The party's icon, a unit's row, OK, then the start button.
		Open("tap TroopsWorkingMenuView OnClickUnitIcon", "TroopsWorkPartySelect");
		Row<UnitWorkPartySelectContent>(unit).SendMessage("OnContentSelectClick");
		Assert.Contains(unit, TroopsWorkPartySelect.PartyUnitID);
		Open("tap TroopsWorkPartySelect OnOKButton", "TroopsWorkingMenu");
		// autowork/set_worker: the unit goes to work; the manager learns when the first run ends (autowork/check_reward).
		StartHarness.Tap("tap TroopsWorkingMenuView OnButtonWorkStart");
		Assert.True(StartHarness.Opened("MessageDialog(Clone)"));
		Assert.Contains(unit, TroopsWorkPartySelect.ActivePartyUnitID);
		StartHarness.Tap("tap MessageDialog(Clone) OnClickOKButton");
		Assert.True(StartHarness.Settled(() => AutoWorkingManager.GetTimeLeft != string.Empty));
		// autowork/cancel_expedition: the cancel button, then the confirmation's OK; the work is off.
		StartHarness.Tap("tap TroopsWorkingMenuView OnButton_Cancel");
		Assert.True(StartHarness.Opened("MessageDialog(Clone)"));
		StartHarness.Tap("tap MessageDialog(Clone) OnClickOKButton");
		Assert.True(StartHarness.Settled(() => AutoWorkingManager.GetTimeLeft == string.Empty));
		Assert.True(StartHarness.Opened("MessageDialog(Clone)"));
		StartHarness.Tap("tap MessageDialog(Clone) OnClickOKButton");
	}

	[Fact]
	public void WorkRewardIsTaken()
	{
		using var h = new StartHarness();
		long unit = 0;
		// The unit was sent out two minutes ago: two runs (a minute each) are done.
		h.Home("Uta", s =>
		{
			unit = (long)s.Units[0]["id"];
			h.Server.Jobs(s).Workers.Add(unit);
			h.Server.Jobs(s).WorkSince = GameServer.Server.After(-2 * 60);
		});
		long zec = Player.user.zec;
		int exp = Player.SearchUnit(unit).exp;
		// autowork/check_reward and get_reward_num on the way in: the reward is ready.
		Assert.True(StartHarness.Settled(() => AutoWorkingManager.IsGetRewardCheck && AutoWorkingManager.GetRewardNum == 2));
		Open("tap Button_Troops", "Troops");
		Open("tap _AutoWorkButton", "TroopsWorkingMenu");
		// autowork/get_reward: exp to the worker and gold to the player, shown in the exp and reward dialogs.
		StartHarness.Tap("tap TroopsWorkingMenuView OnButtonGetReward");
		Assert.True(StartHarness.Settled(() => SimpleExpViewDialog.IsInstance() != null));
		Assert.Equal(zec + 200, Player.user.zec);
		Assert.Equal(exp + 40, Player.SearchUnit(unit).exp);
		Assert.True(StartHarness.Settled(() => All<SimpleExpContent>().Length == 1));
		StartHarness.Tap("tap SimpleExpViewDialog(Clone) OnButton_OK");
		Assert.True(StartHarness.Settled(() => RewardDialog.IsInstance() != null));
		Assert.True(StartHarness.Settled(() => All<RewardContent>().Length == 1));
		Assert.Equal("200G", Field<UILabel>(Find<RewardContent>(), "_AmountLabel").text);
		StartHarness.Tap("tap RewardDialog(Clone) OnButton_GetReward");
		Assert.True(StartHarness.Settled(() => RewardDialog.IsInstance() == null && !AutoWorkingManager.IsGetRewardCheck));
	}

	[Fact]
	public void SkillsShowTheTroopsSkillLevels()
	{
		using var h = new StartHarness();
		h.Home("Ayu");
		Open("tap Button_Troops", "Troops");
		// party/skill: each skill's level (one per five ranks past the first: none yet) of its maximum, in the page's list.
		Open("tap MyRoomTop OnTroopsSkillViewClick", "TroopsSkillState");
		TroopsSkillContent growth = null;
		Assert.True(StartHarness.Settled(() => (growth = All<TroopsSkillContent>().FirstOrDefault(c => Field<UILabel>(c, "_Title").text == "成長")) != null));
		Assert.Equal("0", Field<UILabel>(growth, "_LevelNumerator").text);
		Assert.Equal("5", Field<UILabel>(growth, "_LevelDenominator").text);
	}

	[Fact]
	public void PictureBookCountsTheUnitsOwned()
	{
		using var h = new StartHarness();
		h.Home("Ren", s => s.AddUnit(h.Server.Data, 201, 0));
		Open("tap Button_Barracks", "Barracks");
		// collection/unit: the units ever owned (two of the collectible masters) among all of them.
		Open("tap MyRoomTop OnUnitCollectionListClick", "UnitCollectionList");
		var page = Find<UnitCollectionListView>();
		Assert.True(StartHarness.Settled(() => Field<UILabel>(page, "_ActiveCount").text == "2"));
		Assert.Equal(MstUnit.instance.list.Count(u => u.collection == 1).ToString(), Field<UILabel>(page, "_MaxCount").text);
		Assert.Equal(2, Player.unitCollections.Count(c => c.category == CollectionType.Acquire));
	}

	// The troops' unit list (from the troops tab).
	internal static void UnitList()
	{
		Open("tap Button_Troops", "Troops");
		Open("tap MyRoomTop OnTroopsUnitListClick", "TroopsUnitList");
	}

	// The unit's page by its row's icon in the unit list.
	internal static void UnitPage(long unit)
	{
		UnitList();
		Row<UnitListContent>(unit).SendMessage("OnContentIconClick");
		Assert.True(Page("TroopsUnitDetailView"));
		Assert.Equal(unit, MenuGameData.GetInstance().FocusUnitID);
	}

	// The strengthen menu's evolution (fusion_unit/evolution: the units that can evolve), then the unit's materials.
	static void EvolutionMaterials(long unit)
	{
		Open("tap Button_Troops", "Troops");
		Open("tap MyRoomTop OnTroopsStrengthenClick", "TroopsStrengthenList");
		Open("tap _ButtonEvolution", "TroopsUnitEvolutionBase");
		Assert.True(StartHarness.Settled(() => Rows<EvolutionUnitListContent>().Any(r => r.UnitID == unit)));
		Row<EvolutionUnitListContent>(unit).SendMessage("OnContentSelectClick");
		Assert.True(Page("TroopsUnitEvolutionMaterial"));
	}

	static long Id(Dictionary<string, object> unit) { return (long)unit["id"]; }

	// The rows of a list on screen, and the row showing a unit.
	static T[] Rows<T>() where T : UnitListContent { return All<T>().Where(r => r.GetType() == typeof(T)).ToArray(); }

	internal static GameObject Row<T>(long unit) where T : UnitListContent { return Rows<T>().Single(r => r.UnitID == unit).gameObject; }

	static T[] All<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>(); }
}
