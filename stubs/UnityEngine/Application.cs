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
			var path = System.IO.Path.Combine(persistentDataPath, filename);
			Debug.Log("Application.CaptureScreenshot: " + path);
			var rows = new System.IO.MemoryStream();
			using (var z = new System.IO.Compression.ZLibStream(rows, System.IO.Compression.CompressionLevel.Fastest, true))
				for (int y = 0; y < Screen.height; y++)
					z.Write(new byte[1 + Screen.width * 3]);	// filter 0, then RGB 0 0 0
			var header = new byte[13];
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, Screen.width);
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), Screen.height);
			(header[8], header[9]) = (8, 2);	// 8 bits a channel, RGB
			using (var png = System.IO.File.Create(path))
			{
				png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
				Chunk(png, "IHDR", header);
				Chunk(png, "IDAT", rows.ToArray());
				Chunk(png, "IEND", new byte[0]);
			}
		}

		// A PNG chunk: its length, its type and data, their CRC-32.
		static void Chunk(System.IO.Stream png, string type, byte[] data)
		{
			var body = new byte[4 + data.Length];
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
			data.CopyTo(body, 4);
			uint crc = 0xFFFFFFFF;
			foreach (var b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
			var word = new byte[4];
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(word, data.Length);
			png.Write(word);
			png.Write(body);
			System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(word, ~crc);
			png.Write(word);
		}
	}
}
