using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class UnitListOrderTests : IDisposable
{
	readonly IDisposable m_Player = RuleHarness.KeepPlayer();
	public void Dispose() { m_Player.Dispose(); }

	// Owned: 1,6 swords (mst 101), 2 a favourite bow, 3 a summon holding a sword, 4 material, 5 a fairy.
	static void Barracks()
	{
		RuleHarness.Units(RuleHarness.U(101, WeaponType.Sword), RuleHarness.U(102, WeaponType.Bow),
			RuleHarness.U(103, WeaponType.Sword, UnitType.Summon), RuleHarness.U(104, WeaponType.Club, UnitType.Material),
			RuleHarness.U(105, WeaponType.Wand, UnitType.Fairy));
		RuleHarness.Owned(new Unit { id = 1, mst_id = 101 }, new Unit { id = 2, mst_id = 102, protect = 1 },
			new Unit { id = 3, mst_id = 103 }, new Unit { id = 4, mst_id = 104 }, new Unit { id = 5, mst_id = 105 },
			new Unit { id = 6, mst_id = 101 });
	}

	static long[] Ids(IEnumerable<Unit> units)
	{
		return units.Select(u => u.id).OrderBy(i => i).ToArray();
	}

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
		RuleHarness.Owned(new Unit { id = 1, mst_id = 102, level = 10 }, new Unit { id = 2, mst_id = 101, level = 5 },
			new Unit { id = 3, mst_id = 101, level = 10 });
		List<Unit> list = UnitListOrderManager.CreateUnits(SortMaskUnit.Sword, SortOrder.Desc, SortType.Level);
		Assert.Equal(new long[] { 3, 1, 2 }, list.Select(u => u.id));
	}

	[Fact]
	public void PossessionCountsCopiesWithinOneParty()
	{
		RuleHarness.Units(RuleHarness.U(101, WeaponType.Sword), RuleHarness.U(102, WeaponType.Sword));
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
		Assert.Equal(new long[] { 1, 2, 3, 4, 6 }, Ids(UnitListOrderManager.CreateUnits(mask, order, type)));
	}

	// CheckSortMask lights the sort button's "filtered" cover.
	[Theory]
	[InlineData(2047, false)]
	[InlineData(2047 | (int)SortMaskUnit.Favorite, true)]
	[InlineData(2047 & ~(int)SortMaskUnit.Bow, true)]
	public void FilteredCoverShowsOnlyForANonDefaultMask(int mask, bool filtered)
	{
		Assert.Equal(filtered, new GameOption().CheckSortMask((SortMaskUnit)mask));
	}

	static UnitListOrderPanel Panel(params SortMaskUnit[] types)
	{
		GameObject go = new GameObject("panel");
		go.SetActive(false);
		UnitListOrderPanel panel = go.AddComponent<UnitListOrderPanel>();
		List<SortMaskUnitElement> list = new List<SortMaskUnitElement>();
		foreach (SortMaskUnit t in types)
		{
			GameObject e = new GameObject(t.ToString());
			e.transform.parent = go.transform;
			SortMaskUnitElement element = e.AddComponent<SortMaskUnitElement>();
			RuleHarness.Set(element, "_Type", t);
			UIToggleButton toggle = e.AddComponent<UIToggleButton>();
			RuleHarness.Set(toggle, "_On", new GameObject("on"));
			RuleHarness.Set(toggle, "_Off", new GameObject("off"));
			toggle.value = t != SortMaskUnit.Favorite;
			list.Add(element);
		}
		RuleHarness.Set(panel, "_MaskList", list);
		RuleHarness.Set(panel, "_SortList", new List<SortTypeElement>());
		RuleHarness.Set(panel, "_OrderList", new List<SortOrderElement>());
		return panel;
	}

	static readonly SortMaskUnit[] All = { SortMaskUnit.Sword, SortMaskUnit.LargeSword, SortMaskUnit.Knife, SortMaskUnit.Club,
		SortMaskUnit.Spear, SortMaskUnit.Bow, SortMaskUnit.Wand, SortMaskUnit.LongBow, SortMaskUnit.Summon, SortMaskUnit.Favorite };

	// The panel's own bits (AllUnitMaskBits, ExtraUnitMaskBit) must name the same kinds as the enum.
	[Theory]
	[InlineData(null, false)]
	[InlineData(SortMaskUnit.Favorite, true)]
	[InlineData(SortMaskUnit.Summon, true)]
	public void PanelReportsAFilterWhenAKindIsToggled(SortMaskUnit? toggled, bool filtered)
	{
		RuleHarness.Fresh();
		UnitListOrderPanel panel = Panel(All);
		if (toggled != null)
		{
			SortMaskUnitElement e = panel.MaskList.First(x => x.Type == toggled);
			e.SetEnabled(!e.IsEnabled());
		}
		Assert.Equal(filtered, panel.SortMaskNow());
	}

	[Fact]
	public void PanelSwitchesTheLastKindBackOnWhenOnlyGunIsLeft()
	{
		RuleHarness.Fresh();
		UnitListOrderPanel panel = Panel(SortMaskUnit.Gun, SortMaskUnit.Bow);
		panel.MaskList_Update();
		panel.MaskList[1].SetEnabled(false);
		Assert.False(panel.MaskList_Update());
		Assert.Equal(SortMaskUnit.Gun | SortMaskUnit.Bow, panel.GetMask());
	}
}
