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
		Assert.Equal(h.Server.Address + "index.php/", ServerAddress.APIServerAddress);
	}

	[Fact]
	public void ClientOutsideTheVersionRangeShowsTheVersionError()
	{
		using var h = new StartHarness();
		h.Server.ClientVersions = "99.0.0..99.0.0";
		var splash = Object.FindObjectOfType(typeof(SplashController)) as SplashController;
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
		var player = h.Server.Players.All.Single(p => p.Name != null);
		Assert.Equal(("Aoi", 1L), (player.Name, player.Gender));
		Assert.Equal("Aoi", Player.name);
	}

	[Fact]
	public void SavedPlayerLogsIn()
	{
		using var h = new StartHarness();
		h.SignUp("Ren");
		StartHarness.Tap("tap TitleController OnDevelopmentServer1ButtonClicked");
		Assert.True(StartHarness.Until(() => JsonRpc.instance.LoggedInAt != null));
		Assert.Equal(h.Server.Players.All.Single(p => p.Name == "Ren").LoggedInAt, JsonRpc.instance.LoggedInAt);
	}

	[Fact]
	public void MasterDataIsDecodedIntoTheTables()
	{
		using var h = new StartHarness();
		var before = MstUnit.instance;
		Assert.True(StartHarness.In("Title"));
		StartHarness.Tap("tap TitleController OnDevelopmentServer1ButtonClicked");
		Assert.True(StartHarness.Until(() => MstUnit.instance != before && MstStage.instance != null));
		Assert.Equal(h.Server.Data.Table("mst_units").Count, MstUnit.instance.list.Count);
		Assert.Equal(h.Server.Data.Row("mst_units", 9)["name"], MstUnit.instance.Search(9).name);
		Assert.Equal(10101, MstStage.instance.Search(10101).mapId);
	}

	[Fact]
	public void HomeMenuStartsWithThePlayersData()
	{
		using var h = new StartHarness();
		h.SignUp("Mio");
		StartHarness.Tap("tap TitleController OnDevelopmentServer1ButtonClicked");
		Assert.True(StartHarness.In("HomeMenu"));
		Assert.True(StartHarness.Until(() => MenuGameData.GetInstance() != null && TutorialController.instance != null));
		Assert.Equal("Mio", Player.name);
		Assert.Equal(h.Server.Players.All.Single(p => p.Name == "Mio").Units.Count, Player.units.Length);
	}
}
