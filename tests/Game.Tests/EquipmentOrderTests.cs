/*
 * Checks the equipment list rules against an armoury that each test installs on Player: the
 * sort-mask check behind the filtered cover, folding spare weapon copies into a compressed list,
 * expanding that list again, and keeping only free items. Each test builds weapons with W and
 * passes them to Armoury, which writes them into Player's private m_equipments field and returns
 * one list item per weapon for EquipmentOrderManager to work on. The handle from
 * RuleHarness.KeepPlayer is taken when each test instance is built and disposed after the test.
 */
using System;
using System.Linq;
using Xunit;

[Collection("Engine")]
public class EquipmentOrderTests : IDisposable
{
	readonly IDisposable m_Player = RuleHarness.KeepPlayer();
	public void Dispose() { m_Player.Dispose(); }

	static EquipmentListItem[] Armoury(params Weapon[] weapons)
	{
		// Array.Sort uses Weapon's own ordering, so both the stored array and the returned items
		// follow that order, not the order the arguments were given in.
		System.Array.Sort(weapons);
		RuleHarness.Set(typeof(Player), "m_equipments", new Equipment { weapons = weapons, cloths = new Cloth[0] });
		return weapons.Select(w => new EquipmentListItem(w.id, 0)).ToArray();
	}

	/// <summary>
	/// Every weapon gets master 201, so only level, unit_id (-1 unless given) and protect can tell
	/// two copies apart.
	/// </summary>
	static Weapon W(long id, int level = 1, long unit = -1, int protect = 0)
	{
		return new Weapon { id = id, mst_id = 201, level = level, unit_id = unit, protect = protect };
	}

	// The equipment lists' "filtered" cover: off for GameOptionManager's first-run 8191, on otherwise.
	[Theory]
	[InlineData((int)SortMaskEquip.DefaultALL, false)]
	[InlineData((int)SortMaskEquip.DefaultALL | (int)SortMaskEquip.SHOW_MAIN_WEAPON, true)]
	[InlineData((int)SortMaskEquip.DefaultALL & ~(int)SortMaskEquip.Head, true)]
	public void FilteredCoverShowsOnlyForANonDefaultMask(int mask, bool filtered)
	{
		Assert.Equal(filtered, new GameOption().CheckSortMask((SortMaskEquip)mask));
	}

	// Compressed view: spare copies (same master, same level) fold into the first; locked, equipped or other-level ones stay apart.
	[Fact]
	public void CompressionFoldsOnlySpareCopies()
	{
		// W(2) and W(6) match W(1) in master and level and are free, so they fold under 1; 3 is
		// protected, 4 has unit 7 and 5 is level 2, so each of them heads its own entry.
		EquipmentListItem[] items = Armoury(W(1), W(2), W(3, protect: 1), W(4, unit: 7), W(5, level: 2), W(6));
		var list = EquipmentOrderManager.GetCompressionListItem(items);
		Assert.Equal(new long[] { 1, 3, 4, 5 }, list.Select(i => i.weaponID));
		Assert.Equal(new long[] { 2, 6 }, list[0].List.Select(i => i.weaponID));
	}

	// Expanded view: each group's copies follow it and carry its count.
	[Fact]
	public void ThawingListsCopiesAfterTheirGroup()
	{
		EquipmentListItem[] items = Armoury(W(1), W(2), W(3, level: 2));
		// Compressing first gives entries 1 and 3, with 2 held under 1; thawing must then put 2
		// straight after 1.
		var thawed = EquipmentOrderManager.GetThawingListItem(EquipmentOrderManager.GetCompressionListItem(items).ToArray());
		Assert.Equal(new long[] { 1, 2, 3 }, thawed.Select(i => i.weaponID));
		Assert.Equal(thawed[0].PossessionCount, thawed[1].PossessionCount);
	}

	[Fact]
	public void NonEquipKeepsOnlyFreeItemsThatExist()
	{
		EquipmentListItem[] items = Armoury(W(1), W(2, unit: 7));
		// Item 99 has no weapon in the armoury, and weapon 2 carries unit 7, so only 1 is expected
		// to remain.
		var free = EquipmentOrderManager.GetNonEquipItemList(items.Append(new EquipmentListItem(99, 0)).ToArray());
		Assert.Equal(new long[] { 1 }, free.Select(i => i.weaponID));
	}
}
