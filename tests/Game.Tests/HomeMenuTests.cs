using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The home menu after the start, driven by its taps: the home top page with the player's data, the troops' unit list.
[Collection("Engine")]
public class HomeMenuTests
{
	[Fact]
	public void HomeTopPageShowsThePlayer()
	{
		using var h = new StartHarness();
		Home("Mio");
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
		Home("Ren");
		StartHarness.Tap("tap Button_Troops");
		Assert.True(Opened("Troops"));
		StartHarness.Tap("tap MyRoomTop OnTroopsUnitListClick");
		Assert.True(Opened("TroopsUnitList"));
		var page = Find<TroopsListView>();
		int rows = Field<CameraListView>(page, "m_UnitsCameraListView").lists.Count + Field<CameraListView>(page, "m_BilletsCameraListView").lists.Count;
		Assert.Equal(h.Server.Players.All.Single(p => p.Name == "Ren").Units.Count, rows);
		// The rows on screen show the player's units.
		var shown = page.GetComponentsInChildren<UnitListContent>().Select(c => c.UnitID).ToArray();
		Assert.NotEmpty(shown);
		Assert.All(shown, id => Assert.NotNull(Player.SearchUnit(id)));
	}

	// A saved account (made as the avatar screen makes it) logged in from the title: the home menu.
	static void Home(string name)
	{
		Assert.True(StartHarness.In("Title"));
		bool done = false;
		LoginController.Signup(name, UnitGenderType.Male, () => done = true, e => Assert.Fail(e), null);
		Assert.True(StartHarness.Until(() => done && LoginController.isSignuped));
		StartHarness.Tap("tap TitleController OnDevelopmentServer1ButtonClicked");
		Assert.True(StartHarness.In("HomeMenu"));
	}

	// The page whose title bar shows the caption has come in.
	static bool Opened(string caption)
	{
		var title = Find<TopTitleControl>();
		return StartHarness.Settled(() => Field<UILabel>(title, "m_TitleLabel").text == caption && title.WindowState == WindowState.EndPageIn);
	}

	static T Find<T>() where T : Object { return (T)Object.FindObjectOfType(typeof(T)); }

	static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
	}
}
