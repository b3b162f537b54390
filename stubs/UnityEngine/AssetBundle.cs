// Stand-in for the Unity engine: AssetBundle, in the stand-in's own format: UTF-8 JSON
// {"mainAsset":{"type":"<simple type name>","name":"...","fields":{...},"components":[...],"children":[...]}} (a field may hold such an object as its asset);
// other bytes give a bundle without a main asset.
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

		// The main asset, made from its description (Make).
		internal static AssetBundle FromBytes(byte[] bytes)
		{
			var bundle = new AssetBundle();
			try
			{
				using var doc = JsonDocument.Parse(bytes);
				if (doc.RootElement.TryGetProperty("mainAsset", out var main))
					bundle.mainAsset = Make(main);
			}
			catch (JsonException)
			{
			}
			return bundle;
		}

		// A prefab described as a bundle's main asset, named as loaded.
		internal static Object Describe(byte[] json, string name)
		{
			using var doc = JsonDocument.Parse(json);
			var asset = Make(doc.RootElement);
			if (asset != null)
				asset.name = name;
			return asset;
		}

		// An asset from {"type":"<simple type name>","name":"...","fields":{...}}: a ScriptableObject of the game,
		// a prefab asset carrying the named script, a plain GameObject, or a blank placeholder of another asset type.
		static Object Make(JsonElement d)
		{
			if (d.ValueKind != JsonValueKind.Object || !d.TryGetProperty("type", out var typeName))
				return null;
			var name = d.TryGetProperty("name", out var n) ? n.GetString() : typeName.GetString();
			var type = typeName.GetString() == "GameObject" ? typeof(GameObject) : Engine.FindType(typeName.GetString(), typeof(Object));
			Object asset = type == null ? null
				: type == typeof(GameObject) ? Resources.Prefab(name, null)
				: typeof(MonoBehaviour).IsAssignableFrom(type) ? Resources.Prefab(name, type, false)
				: Resources.Blank(type, name);
			if (d.TryGetProperty("fields", out var fields))
				SetFields(asset is GameObject go && type != typeof(GameObject) ? go.GetComponent(type) : asset, fields);
			// A prefab's other components ({"type","fields"}) and its child objects (descriptions, e.g. a model's mount points).
			if (asset is GameObject g && d.TryGetProperty("components", out var comps))
				foreach (var c in comps.EnumerateArray())
					if (Engine.Attach(g, Engine.FindType(c.GetProperty("type").GetString(), typeof(Component))) is Component k && c.TryGetProperty("fields", out var cf))
						SetFields(k, cf);
			if (asset is GameObject p && d.TryGetProperty("children", out var children))
				foreach (var c in children.EnumerateArray())
					(Make(c) as GameObject)?.transform.SetParent(p.transform, false);
			// The references the description leaves empty are filled as a scene's (none made for a described one).
			if (asset is GameObject r && typeof(MonoBehaviour).IsAssignableFrom(type))
			{
				Engine.assetMode++;
				try { Serialized.FillAll(new[] { r }); }
				finally { Engine.assetMode--; }
			}
			return asset;
		}

		static void SetFields(object target, JsonElement fields)
		{
			if (target == null || fields.ValueKind != JsonValueKind.Object)
				return;
			foreach (var p in fields.EnumerateObject())
			{
				var f = Serialized.Fields(target.GetType()).FirstOrDefault(x => x.Name == p.Name);
				// The engine's own objects take their public properties (a clip's length, a collider's isTrigger).
				var pr = f == null && target.GetType().Assembly == typeof(Object).Assembly ? target.GetType().GetProperty(p.Name) : null;
				if (f == null && (pr == null || !pr.CanWrite))
					continue;
				try
				{
					if (f != null)
						f.SetValue(target, Value(p.Value, f.FieldType));
					else
						pr.SetValue(target, Value(p.Value, pr.PropertyType));
				}
				catch (Exception ex) when (ex is JsonException || ex is NotSupportedException)
				{
					Debug.LogWarning("AssetBundle: field " + p.Name + " of " + target.GetType().Name + ": " + ex.Message);
				}
			}
		}

		static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { IncludeFields = true };

		// A field's value: an asset for an object reference (its component for a component type), arrays and
		// [Serializable] classes member by member, the rest as JSON.
		static object Value(JsonElement v, Type t)
		{
			if (typeof(Object).IsAssignableFrom(t))
			{
				var o = Make(v);
				return o is GameObject go && typeof(Component).IsAssignableFrom(t) ? go.GetComponent(t) : o;
			}
			if (t.IsArray && v.ValueKind == JsonValueKind.Array)
			{
				var items = v.EnumerateArray().ToArray();
				var a = Array.CreateInstance(t.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++)
					a.SetValue(Value(items[i], t.GetElementType()), i);
				return a;
			}
			if (v.ValueKind == JsonValueKind.Object && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false))
			{
				var o = Activator.CreateInstance(t, true);
				SetFields(o, v);
				// As the serializer leaves them: what the description does not give is empty (arrays) or made (classes).
				foreach (var f in Serialized.Fields(t).Where(f => f.GetValue(o) == null && !typeof(Object).IsAssignableFrom(f.FieldType)))
					f.SetValue(o, Serialized.NewValue(f.FieldType, new System.Collections.Generic.List<Type>()));
				return o;
			}
			return v.Deserialize(t, s_Json);
		}
	}
}
