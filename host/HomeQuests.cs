// Example host: the quest area's parts of the HomeMenu scene (the advance menu's buttons, the map, stage select, party select).
using System;
using UnityEngine;

static class HomeQuests
{
	internal static void Register()
	{
		// The advance menu's world buttons: a tap runs the button's OnButtonClick.
		HomeMenu.Part<AdvanceScenarioButton>(b => HomeMenu.Button(b, null, "OnButtonClick"));
		HomeMenu.Part<AdvanceSpecialButton>(b => HomeMenu.Button(b, null, "OnButtonClick"));
		HomeMenu.Part<AdvanceEventButton>(b => HomeMenu.Button(b, null, "OnButtonClick"));
		HomeMenu.Part<AdvanceMatchingVSButton>(b => HomeMenu.Button(b, null, "OnButtonClick"));
		// The quest map's raid boss button (shown while a boss is found).
		HomeMenu.Part<AdvanceMapView>(v => HomeMenu.Button(v, "m_BossButton", "OnNormalRaidBossClicked"));
		// The list pages' switches: the VS event list's redraw button, the party select's list display switch.
		HomeMenu.Part<EventVSListView>(v => HomeMenu.Carry(v, "_RefleshButton", typeof(BoxCollider)));
		HomeMenu.Part<AdvancePartySelectView>(v => HomeMenu.Carry(v, "_Button_DisplaySwitch", typeof(BoxCollider), typeof(SwitchUI)));
		// Stage select's cards: after the difficulty cards, a VS card (3) and a capture card (4); a card's start button.
		HomeMenu.Part<MapSelectScrollPanel>(p =>
		{
			var cards = HomeMenu.Get<System.Collections.Generic.List<GameObject>>(p, "_ListElementPrefabs");
			cards[3] = HomeMenu.Asset("_ListElementPrefabs3", typeof(MapSelectVSListElement));
			cards[4] = HomeMenu.Asset("_ListElementPrefabs4", typeof(MapSelectOccupationListElement));
		});
		HomeMenu.Part<MapSelectDifficultyListElement>(e => HomeMenu.Button(e, "_GameStartButton", "OnGameStartClicked"));
		HomeMenu.Part<MapSelectVSListElement>(e => HomeMenu.Button(e, "_GameStartButton", "OnGameStartClicked"));
		HomeMenu.Part<MapSelectOccupationListElement>(e => HomeMenu.Button(e, "_GameStartButton", "OnGameStartClicked"));
		// A party's unit icons (a tap opens the party select; the eject mark shows only there), with their terrain effects.
		HomeMenu.Part<PartyScrollListElement>(e => e.UnitIcons.ForEach(i =>
		{
			HomeMenu.Button(i, null, "OnUnitIconClick");
			Scenes.Part(i, "_EjectLabel").SetActive(false);
			HomeMenu.Terrain(Scenes.Part(i, "_Effect", typeof(ObjectList)).GetComponent<ObjectList>());
		}));
	}
}
