// Stand-in for the Unity engine: Resources (text assets from EngineHost.ResourcesFolder, prefab assets made from the game's classes,
// or from "<path>.prefab", a description in the asset bundles' format, where the prefab's script has another name).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		static Object Load(string path, Type systemTypeInstance)
		{
			var key = systemTypeInstance.FullName + "|" + path;
			if (s_Cache.TryGetValue(key, out var o) && o)
				return o;
			o = Find(path, systemTypeInstance);
			if (o != null)
				s_Cache[key] = o;
			return o;
		}

		static Object Find(string path, Type type)
		{
			var leaf = path.Substring(path.LastIndexOf('/') + 1);
			var desc = Path.Combine(EngineHost.ResourcesFolder, path + ".prefab");
			if (File.Exists(desc) && (type == typeof(Object) || type == typeof(GameObject)))
				return AssetBundle.Describe(File.ReadAllBytes(desc), leaf);
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				foreach (var ext in new[] { "", ".txt", ".bytes", ".json" })
				{
					var file = Path.Combine(EngineHost.ResourcesFolder, path + ext);
					if (File.Exists(file))
						return new TextAsset(leaf, File.ReadAllBytes(file));
				}
				if (type == typeof(TextAsset))
					return null;
			}
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var script = Engine.FindType(leaf, typeof(MonoBehaviour));
				var go = script == null ? null : Prefab(leaf, script);
				return go == null || type == typeof(Object) || type == typeof(GameObject) ? (Object)go : go.GetComponent(type);
			}
			return Blank(type, leaf);
		}

		// A prefab asset: a GameObject outside every scene, carrying the script, its references filled as a scene's
		// (unless the caller fills it after giving what its description holds).
		internal static GameObject Prefab(string name, Type script, bool fill = true)
		{
			Engine.assetMode++;
			try
			{
				var go = new GameObject(name);
				if (script != null)
				{
					Engine.Attach(go, script);
					if (fill)
						Serialized.FillAll(new[] { go });
				}
				return go;
			}
			finally
			{
				Engine.assetMode--;
			}
		}

		// A blank placeholder asset of the type asked for.
		internal static Object Blank(Type type, string name)
		{
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
				return null;
			if (typeof(ScriptableObject).IsAssignableFrom(type))
				return ScriptableObject.CreateInstance(type);
			if (type == typeof(Texture2D))
				return new Texture2D(2, 2) { name = name };
			var o = (Object)(type.GetConstructor(Engine.Declared & ~System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));
			o.Renew();
			o.name = name;
			return o;
		}

		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path), m_Done = true }; }
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return Engine.AllObjects(typeof(T), true).Concat(s_Cache.Values.Where(o => o).SelectMany(o => o is GameObject g ? g.InChildren(true).Cast<Object>().Prepend(g) : new[] { o }))
				.OfType<T>().Distinct().ToArray();
		}

		internal static void ClearCache() { s_Cache.Clear(); }
	}
}
