// Example host: the sort and filter windows as the HomeMenu scene held them: a SortOrderController on each list page's view
// (the window's messages, OnEnterOrderPanel and OnCloseOrderPanel, go to the controller's object), with the window prefab it builds.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

static class HomeSort
{
	internal static void Register()
	{
		// The pages, each with the menu type its controller reads the options under and its window.
		HomeMenu.Part<TroopsListView>(v => Place(v, GameOption.SortMenuType.UnitList, typeof(UnitListOrderPanel)));
		HomeMenu.Part<BuildupUnitListView>(v => Place(v, GameOption.SortMenuType.BuildupUnit, typeof(UnitListOrderPanel)));
		HomeMenu.Part<AdvancePartySelectView>(v => Place(v, GameOption.SortMenuType.PartySelect, typeof(UnitListOrderPanel)));
		HomeMenu.Part<EquipmentListView>(v => Place(v, GameOption.SortMenuType.EquipList, typeof(EquipListOrderPanel)));
		HomeMenu.Part<EquipmentEnhanceSelect>(v => Place(v, GameOption.SortMenuType.EquipmentEnhance, typeof(EquipListOrderPanel)));
		HomeMenu.Part<BaggageRoomListView>(v => Place(v, GameOption.SortMenuType.PresentList, typeof(PresentOrderPanel)));
		HomeMenu.Part<UnitCollectionListView>(v => Place(v, GameOption.SortMenuType.UnitCollection, typeof(UnitCollectionOrderPanel)));
		HomeMenu.Part<UnitFittingRoomView>(v => Place(v, GameOption.SortMenuType.FittingRoom, typeof(EquipChangeOrderPanel)));
		// Enhance links its own controller and switches it (Update) between the units' window and the equipment's (window 2).
		HomeMenu.Part<UnitEnhanceListView>(v =>
		{
			UnityEngine.Object.DestroyImmediate(HomeMenu.Get<SortOrderController>(v, "_SortOrderController").gameObject);
			var sort = Place(v, GameOption.SortMenuType.UnitEnhanceUnit, typeof(UnitListOrderPanel));
			Scenes.Set(sort, "_PrefabSortWindow2", HomeMenu.Asset(nameof(EquipListOrderPanel), typeof(EquipListOrderPanel)));
			Scenes.Set(v, "_SortOrderController", sort);
		});
		// The windows: a toggle per kind of the filter's mask, per sort key and per order, each named by its value.
		HomeMenu.Part<UnitListOrderPanel>(p => Window(p, typeof(SortMaskUnit), true));
		HomeMenu.Part<UnitCollectionOrderPanel>(p => Window(p, typeof(SortMaskUnit), true));
		HomeMenu.Part<EquipListOrderPanel>(p => Window(p, typeof(SortMaskEquip), true));
		HomeMenu.Part<EquipChangeOrderPanel>(p => Window(p, null, true));	// the fitting room sorts its slot's list, it filters none
		HomeMenu.Part<PresentOrderPanel>(p => Window(p, typeof(SortMaskItemReward), false));	// the presents come by date
	}

	static SortOrderController Place(MonoBehaviour view, GameOption.SortMenuType menu, Type window)
	{
		HomeMenu.Carry(view, null, typeof(SortOrderController));
		var sort = view.GetComponent<SortOrderController>();
		sort._SortMenuType = menu;
		Scenes.Set(sort, "_PrefabSortWindow", HomeMenu.Asset(window.Name, window));
		return sort;
	}

	static void Window(SortOrderPanel panel, Type mask, bool sorts)
	{
		if (mask != null)
			Toggles(panel, "_MaskList", mask);
		if (sorts)
			Toggles(panel, "_SortList", typeof(SortType));
		Toggles(panel, "_OrderList", typeof(SortOrder));
	}

	// The list's elements, one per value of the enum (its single kinds, not None, the sums or the other names of a bit),
	// each with its toggle: a toggle button, or NGUI's toggle for an order.
	static void Toggles(SortOrderPanel panel, string field, Type kinds)
	{
		HomeMenu.Many(panel, field, 0, Enum.GetNames(kinds).Where(n => n != "None" && n != "DefaultALL" && !n.StartsWith("SHOW_")).ToArray());
		foreach (ToggleElement e in HomeMenu.Get<IEnumerable>(panel, field))
		{
			var type = e.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).First(f => f.FieldType == kinds);
			type.SetValue(e, Enum.Parse(kinds, e.name));
			HomeMenu.Carry(e, null, e is ToggleButtonElement ? typeof(UIToggleButton) : typeof(UIToggle));
		}
	}
}
