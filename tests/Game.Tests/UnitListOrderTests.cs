/*
 * Tests how the unit list is filtered by a sort mask and ordered by a sort order and type. They
 * call UnitListOrderManager.CreateUnits directly on units seeded through RuleHarness, and they
 * also drive the sort window by taps in a running game. The first-run options read from
 * GameOptionManager feed the same CreateUnits call as the theory masks. The "Engine" collection
 * keeps these tests from running in parallel with others that share the player and engine state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class UnitListOrderTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test, so what KeepPlayer takes is released by Dispose
	/// after every test.
	/// </summary>
	readonly IDisposable m_Player = RuleHarness.KeepPlayer();
	public void Dispose() { m_Player.Dispose(); }

	// Owned: 1,6 swords (mst 101), 2 a favourite bow, 3 a summon holding a sword, 4 material, 5 a fairy.
	static void Barracks()
	{
		// Masters 101 to 105 come first, then six owned units; ids 1 and 6 share master 101, so a
		// Sword mask yields two units.
		RuleHarness.Units(RuleHarness.U(101, WeaponType.Sword), RuleHarness.U(102, WeaponType.Bow),
			RuleHarness.U(103, WeaponType.Sword, UnitType.Summon), RuleHarness.U(104, WeaponType.Club, UnitType.Material),
			RuleHarness.U(105, WeaponType.Wand, UnitType.Fairy));
		RuleHarness.Owned(new Unit { id = 1, mst_id = 101 }, new Unit { id = 2, mst_id = 102, protect = 1 },
			new Unit { id = 3, mst_id = 103 }, new Unit { id = 4, mst_id = 104 }, new Unit { id = 5, mst_id = 105 },
			new Unit { id = 6, mst_id = 101 });
	}

	static long[] Ids(IEnumerable<Unit> units)
	{
		// Sorting the ids makes the theory check which units pass the mask, not the order
		// CreateUnits returns them in.
		return units.Select(u => u.id).OrderBy(i => i).ToArray();
	}

	/// <summary>
	/// Favorite combined with Sword keeps only unit 2, the protected bow, so the favourite bit
	/// decides here over the weapon kind; the fairy appears only under None.
	/// </summary>
	[Theory]
	[InlineData(SortMaskUnit.None, new long[] { 1, 2, 3, 4, 5, 6 })]
	[InlineData(SortMaskUnit.Sword, new long[] { 1, 6 })]
	[InlineData(SortMaskUnit.Summon, new long[] { 3 })]
	[InlineData(SortMaskUnit.Unique, new long[] { 4 })]
	[InlineData(SortMaskUnit.Favorite | SortMaskUnit.Sword, new long[] { 2 })]
	public void MaskKeepsItsKindOfUnit(SortMaskUnit mask, long[] expected)
	{
		Barracks();
		Assert.Equal(expected, Ids(UnitListOrderManager.CreateUnits(mask, SortOrder.Asc, SortType.None)));
	}

	[Fact]
	public void LevelDescendingBreaksTiesByMasterIdAscending()
	{
		RuleHarness.Units(RuleHarness.U(101, WeaponType.Sword), RuleHarness.U(102, WeaponType.Sword));
		// Traced: ids 1 and 3 have level 10 and come before id 2 at level 5; the tie goes to
		// mst_id ascending, so 3 (101) precedes 1 (102), giving 3, 1, 2.
		RuleHarness.Owned(new Unit { id = 1, mst_id = 102, level = 10 }, new Unit { id = 2, mst_id = 101, level = 5 },
			new Unit { id = 3, mst_id = 101, level = 10 });
		List<Unit> list = UnitListOrderManager.CreateUnits(SortMaskUnit.Sword, SortOrder.Desc, SortType.Level);
		Assert.Equal(new long[] { 3, 1, 2 }, list.Select(u => u.id));
	}

	[Fact]
	public void PossessionCountsCopiesWithinOneParty()
	{
		RuleHarness.Units(RuleHarness.U(101, WeaponType.Sword), RuleHarness.U(102, WeaponType.Sword));
		// Counted per party, unit 4 is the only copy of 101 in party 1 and unit 3 the only 102,
		// each a count of 1, so they lead ascending ahead of units 1 and 2 (two copies each); only
		// the first two are checked.
		RuleHarness.Owned(new Unit { id = 1, mst_id = 101 }, new Unit { id = 2, mst_id = 101 },
			new Unit { id = 3, mst_id = 102 }, new Unit { id = 4, mst_id = 101, party_id = 1 });
		List<Unit> list = UnitListOrderManager.CreateUnits(SortMaskUnit.Sword, SortOrder.Asc, SortType.PossessionCount);
		Assert.Equal(new long[] { 4, 3 }, list.Take(2).Select(u => u.id));
	}

	// A first run's saved unit-list filter (GameOptionManager's 2047) must not read back as "favourites only".
	[Fact]
	public void FirstRunFilterShowsEveryNonFairyUnit()
	{
		RuleHarness.Fresh();
		Barracks();
		GameOption option = GameOptionManager.GetGameOption();
		SortMaskUnit mask = (SortMaskUnit)option.GetSortMask(GameOption.SortMenuType.UnitList);
		SortOrder order = (SortOrder)option.GetSortOrder(GameOption.SortMenuType.UnitList);
		SortType type = (SortType)option.GetSortType(GameOption.SortMenuType.UnitList);
		// The expected ids leave out fairy 5 but keep the favourite 2, so the default mask covers
		// every other kind without narrowing to favourites.
		Assert.Equal(new long[] { 1, 2, 3, 4, 6 }, Ids(UnitListOrderManager.CreateUnits(mask, order, type)));
	}

	// CheckSortMask lights the sort button's "filtered" cover.
	[Theory]
	[InlineData((int)SortMaskUnit.DefaultALL, false)]
	[InlineData((int)SortMaskUnit.DefaultALL | (int)SortMaskUnit.Favorite, true)]
	[InlineData((int)SortMaskUnit.DefaultALL & ~(int)SortMaskUnit.Bow, true)]
	public void FilteredCoverShowsOnlyForANonDefaultMask(int mask, bool filtered)
	{
		// True means the cover shows: the default mask alone gives false, while adding Favorite or
		// clearing Bow gives true.
		Assert.Equal(filtered, new GameOption().CheckSortMask((SortMaskUnit)mask));
	}

	// The sort window of the troops' unit list, opened by its tap, its presets applied (the controller's frames).
	static UnitListOrderPanel Window()
	{
		StartHarness.Tap("tap TroopsListView OpenPanel");
		var sort = StartHarness.Find<TroopsListView>().GetComponent<SortOrderController>();
		// Waiting for the controller's _UpdateCounter to return to 0 ensures the presets are in
		// the window before the caller taps or reads its mask.
		Assert.True(StartHarness.Settled(() => GameObject.Find("UnitListOrderPanel(Clone)") != null && StartHarness.Field<int>(sort, "_UpdateCounter") == 0));
		return GameObject.Find("UnitListOrderPanel(Clone)").GetComponent<UnitListOrderPanel>();
	}

	// The window from the unit list: an order re-sorts the list and is kept in the options; favourites only, when no
	// unit is one, shows message 10026 before it empties the list.
	[Fact]
	public void SortWindowReordersTheUnitListAndWarnsOfAnEmptyFilter()
	{
		using var h = new StartHarness();
		long rare = 0, plain = 0;
		h.Home("Yui", s => { plain = (long)s.Units[0]["id"]; rare = (long)s.AddUnit(h.Server.Data, 1, 1)["id"]; });
		UnitsJobTests.UnitList();
		Assert.Equal(new[] { rare, plain }, MenuGameData.GetInstance().UnitIDs);	// the first run's rarity, descending
		Window();
		StartHarness.Tap("tap Asc");
		StartHarness.Tap("tap UnitListOrderPanel(Clone) OnEnterClicked");
		Assert.True(StartHarness.Settled(() => GameObject.Find("UnitListOrderPanel(Clone)") == null));
		Assert.Equal(new[] { plain, rare }, MenuGameData.GetInstance().UnitIDs);
		Assert.Equal((int)SortOrder.Asc, GameOptionManager.GetGameOption().GetSortOrder(GameOption.SortMenuType.UnitList));

		Window();
		StartHarness.Tap("tap Favorite");
		StartHarness.Tap("tap UnitListOrderPanel(Clone) OnEnterClicked");
		Assert.EndsWith("条件に合うユニットがいません。", StartHarness.Dialog("MessageDialogSimple(Clone)"));
		// While the dialog is open the list still holds both units; it empties only after OK.
		Assert.Equal(2, MenuGameData.GetInstance().UnitIDs.Count);
		StartHarness.Tap("tap MessageDialogSimple(Clone) OnClickOKButton");
		Assert.True(StartHarness.Settled(() => MenuGameData.GetInstance().UnitIDs.Count == 0));
		// The cover shows because the saved mask now includes Favorite and so differs from the
		// default.
		Assert.True(GameObject.Find("_SortButtonCover") != null);
	}

	// The window's own rule: with every kind off but Gun (and Favorite), the last kind on is switched back on.
	[Fact]
	public void WindowKeepsAKindOn()
	{
		using var h = new StartHarness();
		h.Home("Eri");
		UnitsJobTests.UnitList();
		UnitListOrderPanel panel = Window();
		// Every kind toggle except Gun and Favorite is tapped; the wait for Gun | Sword shows
		// Sword ending back on beside Gun.
		foreach (SortMaskUnitElement kind in panel.MaskList.Where(e => e.Type != SortMaskUnit.Gun && e.Type != SortMaskUnit.Favorite))
			StartHarness.Tap("tap " + kind.name);
		Assert.True(StartHarness.Settled(() => panel.GetMask() == (SortMaskUnit.Gun | SortMaskUnit.Sword)));
	}
}
