using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// The start flow's harness: the server stand-in in-process on a free port, the engine reset to the host's scene table
// with a fresh data folder, the host's taps, and frames run until a condition holds.
sealed class StartHarness : IDisposable
{
	public readonly GameServer.Server Server = new GameServer.Server(Path.Combine(AppContext.BaseDirectory, "data"));

	public StartHarness()
	{
		Server.Start(0);
		EngineHost.Reset();
		EngineHost.DataFolder = Path.Combine(Path.GetTempPath(), "starttests-" + Guid.NewGuid().ToString("N"));
		// The saved account and tutorial flags are read once per process; a fresh data folder starts without one.
		typeof(SPlayerPrefs).GetField("m_Vals", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(TutorialController).GetField("m_TutorialFlag", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		// As at launch, no opening movie waits to name its next scene (a start left mid-movie sets one).
		StageLoader.movieCallback = null;
		Scenes.MapServer("127.0.0.1:" + Server.Port);
		Scenes.Register();
		Application.LoadLevel(0);
	}

	public static bool Tap(string line) { return Taps.Run(line); }

	// Frames (1/30 s of game time each) until done() holds or 40 s have passed.
	public static bool Until(Func<bool> done)
	{
		for (var end = DateTime.UtcNow.AddSeconds(40); !done() && DateTime.UtcNow < end; Thread.Sleep(1))
			EngineHost.Step(1f / 30f);
		return done();
	}

	// Frames until done() and a still screen (no fade) have held for five frames: when a player would tap.
	public static bool Settled(Func<bool> done)
	{
		int frames = 0;
		return Until(() => done() && SceneFade.instance != null && !SceneFade.instance.isFading ? ++frames >= 5 : (frames = 0) > 0);
	}

	public static bool In(string scene) { return Settled(() => Application.loadedLevelName == scene); }

	// The named dialog is open (its opening motion over).
	public static bool Opened(string dialog)
	{
		return Settled(() => GameObject.Find(dialog) is GameObject go && go.GetComponent<PopupDialogBase>().IsOpened);
	}

	// A new player signed up on this install as the avatar screen signs up; the server's record of them.
	public GameServer.Player SignUp(string name)
	{
		Assert.True(In("Title"));
		bool done = false;
		LoginController.Signup(name, UnitGenderType.Male, () => done = true, e => Assert.Fail(e), null);
		Assert.True(Until(() => done && LoginController.isSignuped));
		return Server.Players.All.Single(p => p.Name == name);
	}

	// Signed up, setup run on the server's record, then logged in from the title: the home menu.
	public GameServer.Player Home(string name, Action<GameServer.Player> setup = null)
	{
		GameServer.Player p = SignUp(name);
		setup?.Invoke(p);
		Tap("tap TitleController OnDevelopmentServer1ButtonClicked");
		Assert.True(In("HomeMenu"));
		return p;
	}

	// The page whose title bar shows the caption has come in.
	public static bool Page(string caption)
	{
		var title = Find<TopTitleControl>();
		return Settled(() => Field<UILabel>(title, "m_TitleLabel").text == caption && title.WindowState == WindowState.EndPageIn);
	}

	// A tap that opens the page whose title bar shows the caption.
	public static void Open(string tap, string caption)
	{
		Tap(tap);
		Assert.True(Page(caption), caption);
	}

	public static T Find<T>() where T : UnityEngine.Object { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }

	// The text of the named dialog once it is open.
	public static string Dialog(string name)
	{
		Assert.True(Opened(name), name);
		return Field<UILabel>(GameObject.Find(name).GetComponent<PopupDialogBase>(), "_MessageLabel").text;
	}

	// Two players made friends on the server.
	public static void Befriend(GameServer.Player a, GameServer.Player b)
	{
		a.Friends.Add(b.Id);
		b.Friends.Add(a.Id);
	}

	// A field, private or inherited, of a game object.
	public static T Field<T>(object owner, string name)
	{
		for (var t = owner.GetType(); t != null; t = t.BaseType)
			if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
				return (T)f.GetValue(owner);
		throw new MissingFieldException(owner.GetType().Name, name);
	}

	public void Dispose()
	{
		EngineHost.Reset();
		Server.Stop();
	}
}
