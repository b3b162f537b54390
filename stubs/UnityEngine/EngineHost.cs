// Stand-in for the Unity engine: EngineHost, the stand-in's own entry point (scenes, the frame loop, folders, host mapping).
// The real engine has no such class: it replaces the player that loads scene files and drives frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class EngineHost
	{
		static readonly List<(string name, Action build)> s_Scenes = new List<(string, Action)>();
		static readonly List<(int index, bool additive, AsyncOperation op)> s_Loads = new List<(int, bool, AsyncOperation)>();
		static readonly Dictionary<string, string> s_Hosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		static bool s_InFrame, s_Loading;
		static float s_FixedAccum;

		public static string DataFolder { get; set; } = Path.Combine(Path.GetTempPath(), "unity-standin");
		public static string ResourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static Action<LogType, string> LogHandler { get; set; }

		// Build index = order of registration; registering a name again replaces its build action.
		public static void RegisterScene(string name, Action build)
		{
			int i = s_Scenes.FindIndex(s => s.name == name);
			if (i >= 0)
				s_Scenes[i] = (name, build);
			else
				s_Scenes.Add((name, build));
		}

		// A prefab asset that a scene's field points at: built outside every scene (never woken; Instantiate makes
		// the live copies), its references filled as a scene's.
		public static GameObject Prefab(Func<GameObject> build)
		{
			Engine.assetMode++;
			try
			{
				var go = build();
				Serialized.FillAll(go.InChildren(true).Select(c => c.gameObject).Distinct().ToList());
				return go;
			}
			finally
			{
				Engine.assetMode--;
			}
		}

		// The project's layer collision matrix: colliders of these two layers never meet.
		public static void IgnoreLayerCollision(int layer1, int layer2) { Physics.ignoredLayers.Add((Math.Min(layer1, layer2), Math.Max(layer1, layer2))); }

		// WWW fetches a URL whose authority (host[:port]) is mapped from http://target/... instead.
		public static void MapHost(string authority, string target) { s_Hosts[authority] = target; }

		internal static string MapUrl(string url)
		{
			if (!Uri.TryCreate(url, UriKind.Absolute, out var u) || (u.Scheme != "http" && u.Scheme != "https"))
				return url;
			if (s_Hosts.TryGetValue(u.Authority, out var t) || s_Hosts.TryGetValue(u.Host, out t))
				return "http://" + t + u.PathAndQuery;
			return url;
		}

		internal static string Folder(string sub)
		{
			var path = Path.Combine(DataFolder, sub);
			Directory.CreateDirectory(path);
			return path;
		}

		internal static string LoadedName { get; private set; } = "";
		internal static int LoadedIndex { get; private set; }

		internal static AsyncOperation RequestLoad(string name, int index, bool additive)
		{
			var op = new AsyncOperation();
			if (name != null)
				index = s_Scenes.FindIndex(s => s.name == name);
			if (index < 0 || index >= s_Scenes.Count)
			{
				Debug.LogError("Level '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings.");
				op.m_Done = true;
				return op;
			}
			s_Loads.Add((index, additive, op));
			if (!s_InFrame && !s_Loading)
				ProcessLoads();
			return op;
		}

		static void ProcessLoads()
		{
			while (s_Loads.Count > 0)
			{
				var l = s_Loads[0];
				s_Loads.RemoveAt(0);
				Load(l.index, l.additive);
				l.op.m_Done = true;
			}
		}

		// Unload the old scene's objects, build the new one, fill its references, wake it, tell everyone.
		static void Load(int index, bool additive)
		{
			s_Loading = true;
			try
			{
				if (!additive)
				{
					Engine.DestroyRoots(true);
					LoadedIndex = index;
					LoadedName = s_Scenes[index].name;
				}
				int first = Engine.ObjectCount;
				Engine.deferDepth++;
				try
				{
					s_Scenes[index].build();
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
				}
				try
				{
					Serialized.FillAll(Engine.ObjectsFrom(first));
				}
				finally
				{
					Engine.deferDepth--;
				}
				Engine.FlushPending();
				if (!additive)
					Engine.Broadcast("OnLevelWasLoaded", typeof(int), index);
			}
			finally
			{
				s_Loading = false;
			}
		}

		// One frame: Start, FixedUpdate and triggers, Update, Invoke, coroutines, navigation, LateUpdate, end of frame, Destroy, LoadLevel.
		public static void Step(float deltaTime)
		{
			s_InFrame = true;
			try
			{
				Time.Advance(deltaTime);
				Coroutines.phase = Coroutines.PStart;
				Engine.RunStarts();
				float dt = Time.deltaTime;
				s_FixedAccum += dt;
				for (int n = 0; s_FixedAccum >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f; n++)
				{
					if (n == 10)
					{
						s_FixedAccum = 0f;
						break;
					}
					s_FixedAccum -= Time.fixedDeltaTime;
					Time.deltaTime = Time.fixedDeltaTime;
					Coroutines.phase = Coroutines.PFixed;
					Engine.RunCallback("FixedUpdate");
					Physics.Simulate();
				}
				Time.deltaTime = dt;
				Coroutines.phase = Coroutines.PUpdate;
				Engine.RunCallback("Update");
				Invokes.Run();
				Coroutines.Run(Coroutines.PResume);
				NavMeshAgent.StepAll();
				Coroutines.phase = Coroutines.PLate;
				Engine.RunCallback("LateUpdate");
				Coroutines.Run(Coroutines.PEnd);
				Coroutines.phase = Coroutines.POut;
				Engine.ProcessDestroys();
			}
			finally
			{
				s_InFrame = false;
				Coroutines.phase = Coroutines.POut;
			}
			ProcessLoads();
		}

		// Sends OnApplicationQuit to every live behaviour (the host's part of the app's life).
		public static void SendQuit() { Engine.Broadcast("OnApplicationQuit", null, null); }

		// For tests: destroys every object at once, forgets scenes, loads, timers and assets; keeps the folders and mappings.
		public static void Reset()
		{
			Engine.ClearAll();
			Coroutines.Reset();
			Invokes.Reset();
			Resources.ClearCache();
			s_Scenes.Clear();
			s_Loads.Clear();
			s_FixedAccum = 0f;
			LoadedName = "";
			LoadedIndex = 0;
			Time.Reset();
		}
	}
}
