// Stand-in for the Unity engine: PlayerPrefs, kept as JSON in EngineHost.DataFolder/playerprefs.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// Values are stored as "i:5", "f:1.5" or "s:text".
		static Dictionary<string, string> s_Values;
		static string s_File;

		static Dictionary<string, string> Values
		{
			get
			{
				var file = Path.Combine(EngineHost.DataFolder, "playerprefs.json");
				if (s_Values == null || s_File != file)
				{
					s_File = file;
					s_Values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
				}
				return s_Values;
			}
		}

		static void Set(string key, string value)
		{
			Values[key] = value;
			// The file is rewritten on every set; Unity's PlayerPrefs keeps changes in memory and
			// writes them on Save or when the application quits.
			Save();
		}
		static string Get(string key, char kind)
		{
			return Values.TryGetValue(key, out var v) && v.Length > 1 && v[0] == kind ? v.Substring(2) : null;
		}

		public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "s:" + value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { var v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }

		public static void Save()
		{
			var values = Values;
			Directory.CreateDirectory(EngineHost.DataFolder);
			File.WriteAllText(s_File, JsonSerializer.Serialize(values));
		}
	}
}
