// Stand-in for the Unity engine: AssetBundle, in the stand-in's own format: UTF-8 JSON
// {"mainAsset":{"type":"<simple type name>","name":"...","fields":{...}}}; other bytes give a bundle without a main asset.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		public Object mainAsset { get; private set; }

		public static AssetBundle CreateFromFile(string path) { return File.Exists(path) ? FromBytes(File.ReadAllBytes(path)) : null; }

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects && mainAsset)
				Engine.DestroyNow(mainAsset);
			m_Destroyed = true;
		}

		// The main asset: a ScriptableObject of the game (fields set from "fields"), a prefab asset carrying the
		// named script, a plain GameObject, or a blank placeholder of another asset type.
		internal static AssetBundle FromBytes(byte[] bytes)
		{
			var bundle = new AssetBundle();
			try
			{
				using var doc = JsonDocument.Parse(bytes);
				if (!doc.RootElement.TryGetProperty("mainAsset", out var main) || !main.TryGetProperty("type", out var typeName))
					return bundle;
				var name = main.TryGetProperty("name", out var n) ? n.GetString() : typeName.GetString();
				var type = typeName.GetString() == "GameObject" ? typeof(GameObject) : Engine.FindType(typeName.GetString(), typeof(Object));
				Object asset = type == null ? null
					: type == typeof(GameObject) ? Resources.Prefab(name, null)
					: typeof(MonoBehaviour).IsAssignableFrom(type) ? Resources.Prefab(name, type)
					: Resources.Blank(type, name);
				if (asset is GameObject go && type != typeof(GameObject))
					SetFields(go.GetComponent(type), main);
				else
					SetFields(asset, main);
				bundle.mainAsset = asset;
			}
			catch (JsonException)
			{
			}
			return bundle;
		}

		static void SetFields(object target, JsonElement main)
		{
			if (target == null || !main.TryGetProperty("fields", out var fields) || fields.ValueKind != JsonValueKind.Object)
				return;
			foreach (var p in fields.EnumerateObject())
			{
				var f = Serialized.Fields(target.GetType()).FirstOrDefault(x => x.Name == p.Name);
				if (f == null)
					continue;
				try
				{
					f.SetValue(target, p.Value.Deserialize(f.FieldType));
				}
				catch (Exception ex) when (ex is JsonException || ex is NotSupportedException)
				{
					Debug.LogWarning("AssetBundle: field " + p.Name + " of " + target.GetType().Name + ": " + ex.Message);
				}
			}
		}
	}
}
