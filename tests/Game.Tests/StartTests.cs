/*
 * Runs the game's start through StartHarness and its GameServer: the splash boot and version
 * check, the title, sign-up, login and the home menu. The tests assert on scenes, dialogs, server
 * records and the game's static state. Each StartHarness is held in a using declaration, so it is
 * disposed when its test ends. The helpers imported with using static return whether a scene,
 * dialog or condition was reached. Tap takes a command string made of an action (tap or type), an
 * object name, and a method or text.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static StartHarness;

// The start of the game, driven as the host drives it: boot and version check, sign-up, login, master data, home menu.
[Collection("Engine")]
public class StartTests
{
	[Fact]
	public void BootCheckReachesTitle()
	{
		using var h = new StartHarness();
		Assert.True(StartHarness.In("Title"));
		// The API address is the fake server's address plus index.php/, so the boot check must
		// have set it from the server's answer.
		Assert.Equal(h.Server.Address + "index.php/", ServerAddress.APIServerAddress);
	}

	[Fact]
	public void ClientOutsideTheVersionRangeShowsTheVersionError()
	{
		using var h = new StartHarness();
		// The range is set after the harness starts, so it only works if the version check at the
		// splash has not run yet.
		h.Server.ClientVersions = "99.0.0..99.0.0";
		var splash = Object.FindObjectOfType(typeof(SplashController)) as SplashController;
		// The error view starts hidden, so the later Until shows that the check turned it on while
		// the scene stayed on Splash.
		Assert.False(splash.m_VersionError.activeSelf);
		Assert.True(StartHarness.Until(() => splash.m_VersionError.activeSelf));
		Assert.Equal("Splash", Application.loadedLevelName);
	}

	[Fact]
	public void NewPlayerSignsUpUnderTheTypedName()
	{
		using var h = new StartHarness();
		Assert.True(StartHarness.In("Title"));
		StartHarness.Tap("tap TitleController OnDevelopmentServer1ButtonClicked");
		Assert.True(StartHarness.In("Namingway"));
		Assert.True(StartHarness.Opened("RenameDialog(Clone)"));
		// Pressing enter with no name typed must bring up the simple message dialog and not the
		// confirmation dialog.
		StartHarness.Tap("tap RenameDialog(Clone) OnClickEnter");
		Assert.True(StartHarness.Opened("MessageDialogSimple(Clone)"));
		Assert.Null(GameObject.Find("MessageDialog(Clone)"));
		StartHarness.Tap("type RenameDialog(Clone) Aoi");
		StartHarness.Tap("tap RenameDialog(Clone) OnClickEnter");
		Assert.True(StartHarness.Opened("MessageDialog(Clone)"));
		StartHarness.Tap("tap MessageDialog(Clone) OnClickOKButton");
		Assert.True(StartHarness.In("InitialAvatarSelect"));
		var select = (InitialAvatarSelectController)Object.FindObjectOfType(typeof(InitialAvatarSelectController));
		Assert.True(StartHarness.Settled(() => select.m_Male != null && select.m_Female != null));
		StartHarness.Tap("tap InitialAvatarSelectController OnMaleClick");
		StartHarness.Tap("tap InitialAvatarSelectController Decision");
		Assert.True(StartHarness.In("HomeMenu"));
		// Exactly one server player has a name, the one just signed up; Gender 1 is expected after
		// OnMaleClick.
		var player = h.Server.Players.All.Single(p => p.Name != null);
		Assert.Equal(("Aoi", 1L), (player.Name, player.Gender));
		Assert.Equal("Aoi", Player.name);
	}

	// A saved player's start from the title: auth/login, the master data decoded into the tables, the saved tutorial
	// flags read back, the home page with the player's data and friend count.
	[Fact]
	public void SavedPlayerLogsInToTheHomePage()
	{
		using var h = new StartHarness();
		var before = MstUnit.instance;
		// Aki exists only to be Mio's friend, which is why the friend count label is expected to
		// read 1.
		GameServer.Player aki = h.SignUp("Aki");
		var log = new System.Collections.Generic.List<string>();
		// Every log line is captured so that the test can fail on any ExceptionTrap message raised
		// during login.
		EngineHost.LogHandler = (t, s) => log.Add(s);
		GameServer.Player me = h.Home("Mio", p =>
		{
			Befriend(p, aki);
			// The flags the sign-up saved on the install, read afresh as at a new launch.
			TutorialController.SetTutorialFlag("SaveFlag0", 1);
			typeof(TutorialController).GetField("m_TutorialFlag", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		});
		EngineHost.LogHandler = null;
		Assert.DoesNotContain(log, l => l.StartsWith("ExceptionTrap"));
		Assert.Equal(1, TutorialController.GetTutorialFlag("SaveFlag0"));
		Assert.Equal(me.LoggedInAt, JsonRpc.instance.LoggedInAt);
		// A new MstUnit object after login shows the master tables were rebuilt from the server
		// data.
		Assert.NotSame(before, MstUnit.instance);
		Assert.Equal(h.Server.Data.Table("mst_units").Count, MstUnit.instance.list.Count);
		Assert.Equal(h.Server.Data.Row("mst_units", 9)["name"], MstUnit.instance.Search(9).name);
		Assert.Equal(10101, MstStage.instance.Search(10101).mapId);
		Assert.Equal(h.Server.Data.Row("mst_messages", 10070)["message"], MstMessage.instance.Search(10070).message);
		Assert.Equal(("Mio", me.Units.Count), (Player.name, Player.units.Length));
		var home = Find<BBSListView>();
		Assert.True(StartHarness.Settled(() => Field<UILabel>(home, "_PlayerName").text == "Mio"));
		Assert.Equal((Player.cuid.ToString(), "1"), (Field<UILabel>(home, "_PlayerID").text, Field<UILabel>(home, "_FriendCount").text));
		// The main header's values: the player's rank.
		var header = Find<MyRoomTop>().GetComponentsInChildren<HeaderBaseControl>().Single();
		Assert.True(StartHarness.Until(() => Field<UILabel>(header, "_Rank").text == Player.user.level.ToString()));
	}
}
