// Example host: the holds of the HomeMenu scene (UIButtonPressAndHold): the unit page's four equipment icons and the party's unit icons.
using UnityEngine;

static class HomeHolds
{
	internal static void Register()
	{
		// The unit page's equipment icons: a hold sends the page its slot's message (the equipment's quick view).
		HomeMenu.Part<UnitDetailView>(v =>
		{
			var icons = HomeMenu.Get<UnitEquipmentIcons>(v, "_EquipmentIcons");
			foreach (var slot in new[] { "Weapon", "Upper", "Downer", "Head" })
				Hold(HomeMenu.Get<Component>(icons, "_" + slot + "Icon").gameObject, v.gameObject, "On" + slot + "IconHold");
		});
		// A party's unit icon (in the party panel's prefab, so the hold targets the icon itself): the icon gives the party
		// select its index and tells its owner (the unit's quick view).
		HomeMenu.Part<PartyScrollListElement>(e => e.UnitIcons.ForEach(i => Hold(i.gameObject, i.gameObject, "OnUnitIconLongPress")));
	}

	static void Hold(GameObject icon, GameObject target, string message)
	{
		var hold = icon.AddComponent<UIButtonPressAndHold>();
		(hold.target, hold.functionName) = (target, message);
	}
}
