using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static StartHarness;

// The home menu after the start, driven by its taps: the home top page with the player's data, the troops' unit list.
[Collection("Engine")]
public class HomeMenuTests
{
	[Fact]
	public void HomeTopPageShowsThePlayer()
	{
		using var h = new StartHarness();
		h.Home("Mio");
		var home = Find<BBSListView>();
		Assert.True(StartHarness.Settled(() => Field<UILabel>(home, "_PlayerName").text == "Mio"));
		Assert.Equal(Player.cuid.ToString(), Field<UILabel>(home, "_PlayerID").text);
		// The main header's values: the player's rank.
		var header = Find<MyRoomTop>().GetComponentsInChildren<HeaderBaseControl>().Single();
		Assert.True(StartHarness.Until(() => Field<UILabel>(header, "_Rank").text == Player.user.level.ToString()));
	}

	[Fact]
	public void TroopsUnitListHoldsThePlayersUnits()
	{
		using var h = new StartHarness();
		h.Home("Ren");
		Open("tap Button_Troops", "Troops");
		Open("tap MyRoomTop OnTroopsUnitListClick", "TroopsUnitList");
		var page = Find<TroopsListView>();
		int rows = Field<CameraListView>(page, "m_UnitsCameraListView").lists.Count + Field<CameraListView>(page, "m_BilletsCameraListView").lists.Count;
		Assert.Equal(h.Server.Players.All.Single(p => p.Name == "Ren").Units.Count, rows);
		// The rows on screen show the player's units.
		var shown = page.GetComponentsInChildren<UnitListContent>().Select(c => c.UnitID).ToArray();
		Assert.NotEmpty(shown);
		Assert.All(shown, id => Assert.NotNull(Player.SearchUnit(id)));
	}
}
