// Stand-in for the Unity engine: Application (an Android player; scenes through EngineHost; paths under EngineHost.DataFolder).
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace UnityEngine
{
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public static class Application
	{
		// The player's check that the game's assembly is the one built: its SHA-256 against the checksum the build wrote beside it.
		static readonly Lazy<bool> s_Genuine = new Lazy<bool>(() =>
		{
			var game = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Assembly-CSharp");
			if (game == null || !File.Exists(game.Location + ".sha256"))
				return false;
			string sum = Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(game.Location)));
			return string.Equals(sum, File.ReadAllText(game.Location + ".sha256").Trim(), StringComparison.OrdinalIgnoreCase);
		});

		public static bool genuine { get { return s_Genuine.Value; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

		public static string persistentDataPath { get { return EngineHost.Folder("persistent"); } }
		public static string temporaryCachePath { get { return EngineHost.Folder("cache"); } }
		public static string dataPath { get { return EngineHost.Folder("data"); } }
		public static string streamingAssetsPath { get { return EngineHost.Folder("streaming"); } }

		public static string loadedLevelName { get { return EngineHost.LoadedName; } }
		public static int loadedLevel { get { return EngineHost.LoadedIndex; } }
		public static void LoadLevel(string name) { EngineHost.RequestLoad(name, -1, false); }
		public static void LoadLevel(int index) { EngineHost.RequestLoad(null, index, false); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return EngineHost.RequestLoad(levelName, -1, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return EngineHost.RequestLoad(levelName, -1, true); }

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		// The screen draws nothing: a blank (black) PNG of the screen's size, written at once where a mobile player writes it
		// (a relative name under persistentDataPath).
		public static void CaptureScreenshot(string filename)
		{
			var path = Path.Combine(persistentDataPath, filename);
			Debug.Log("Application.CaptureScreenshot: " + path);
			using (var png = File.Create(path))
				BigGustave.PngBuilder.Create(Screen.width, Screen.height, false).Save(png);
		}
	}
}
