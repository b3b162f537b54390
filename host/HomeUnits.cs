// Example host: the troops' pages (units, enhance, limit break, evolution, sale, healing, work, skills, picture book) as the scene wired them.
using System;
using UnityEngine;

static class HomeUnits
{
	internal static void Register()
	{
		// The unit list's buttons: move between troops and billets, sell, heal.
		HomeMenu.Part<TroopsListView>(v =>
		{
			HomeMenu.Button(v, "_MoveToBillet", "Regroup");
			HomeMenu.Button(v, "_MoveToUnit", "Regroup");
			HomeMenu.Button(v, "_UnitSellButton", "OnSellClick");
			HomeMenu.Button(v, "_UnitRecoveryButton", "OnUnitRecoveryClick");
		});
		// A unit's page (full or simple): favourite on and off, leader, troops and billets.
		HomeMenu.Part<UnitDetailView>(UnitButtons);
		HomeMenu.Part<UnitSimpleView>(UnitButtons);
		// A material's row on the enhance confirmation shows a unit or an equipment.
		HomeMenu.Part<UnitEnhanceMateralListContent>(c =>
		{
			Scenes.Part(c, "_UnitContent", typeof(UnitEnhanceMaterialUnitContent));
			Scenes.Part(c, "_EquipmentContent", typeof(UnitEnhanceMaterialEquipmentContent));
		});
		// The enhance base's card: its limit break button (shown when a material is there).
		HomeMenu.Part<UnitEmphaticContent>(c => HomeMenu.Button(c, "_LimitBreakButtonEnable", "OnUnitLimitBreakClick"));
		// Evolution: the strengthen menu's button opens its base list (MyRoomTop's method with its default); a material's slider reports its amount.
		HomeMenu.Part<StrengthenMenuView>(v => HomeMenu.Button(v, "_ButtonEvolution", new EventDelegate(() => Top().OnTroopsUnitEvolutionBaseViewClick())));
		HomeMenu.Part<UnitEvolutionSliderContent>(c => HomeMenu.Get<UISlider>(c, "_Slider").onChange.Add(HomeMenu.Call(c, "OnSliderValueChange")));
		// The troops' work: its button on the troops' page; the manager that follows the work's reward sits in the scene.
		HomeMenu.Part<TroopsMainView>(v => HomeMenu.Button(v, "_AutoWorkButton", new EventDelegate(() => Top().OnTroopsWorkingMenuClick())));
		HomeMenu.Part<TroopsWorkingMenuView>(v => v._Car = Scenes.None<GameObject>());	// the car (found by name, CarriageA) belongs to a background model; the art-free one has none
		HomeMenu.Part<MyRoomTop>(top => Scenes.Child(top.gameObject, "AutoWorkingManager", typeof(AutoWorkingManager)));
	}

	static MyRoomTop Top() { return (MyRoomTop)UnityEngine.Object.FindObjectOfType(typeof(MyRoomTop)); }

	static void UnitButtons(MonoBehaviour v)
	{
		HomeMenu.Button(v, "m_FavoriteRegistered", "OnFavoriteRegistClicked");
		HomeMenu.Button(v, "m_FavoriteUnregistered", "OnFavoriteUnregistClicked");
		HomeMenu.Button(v, "_SetLeaderButton", "OnSetLeader");
		if (v is UnitDetailView)
		{
			HomeMenu.Button(v, "_UnitEnhanceButton", "OnUnitEnhanceListViewClick");
			HomeMenu.Button(v, "_MoveToBillet", "OnMoveToBillet");
			HomeMenu.Button(v, "_MoveToUnit", "OnMoveToUnit");
		}
	}
}
