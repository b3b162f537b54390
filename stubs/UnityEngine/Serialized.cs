// Stand-in for the Unity engine: the serializer's rules, used to clone objects and to fill the references a scene file would hold. Internal.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serialized
	{
		static readonly Assembly s_Engine = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		// The serialized fields of the game's classes: public or [SerializeField], not [NonSerialized], inherited too.
		internal static FieldInfo[] Fields(Type type)
		{
			if (s_Fields.TryGetValue(type, out var found))
				return found;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object) && t.Assembly != s_Engine; t = t.BaseType)
				foreach (var f in t.GetFields(Engine.Declared))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serializable(f.FieldType))
						list.Add(f);
			return s_Fields[type] = list.ToArray();
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			var e = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;
			if (e != null)
				return !e.IsArray && !IsList(e) && Serializable(e);
			if (t.IsArray || t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t))
				return false;
			return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		// A copy of a serialized value; references into the cloned hierarchy point at the clones.
		static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out var m) ? m : o;
				case string _:
					return v;
				case Array a:
					var et = a.GetType().GetElementType();
					if (et.IsValueType)
						return a.Clone();
					var r = Array.CreateInstance(et, a.Length);
					for (int i = 0; i < a.Length; i++)
						r.SetValue(CloneValue(a.GetValue(i), map, depth), i);
					return r;
				case IList l when IsList(v.GetType()):
					var nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (var x in l)
						nl.Add(CloneValue(x, map, depth));
					return nl;
			}
			var t = v.GetType();
			if (t.IsValueType || t.Assembly == s_Engine || depth > 7)
				return v;
			var copy = t.GetConstructor(Engine.Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			foreach (var f in Fields(t))
				f.SetValue(copy, CloneValue(f.GetValue(v), map, depth + 1));
			return copy;
		}

		internal static GameObject CloneTree(GameObject s, Dictionary<Object, Object> map, Transform parent)
		{
			var g = new GameObject(s.name) { tag = s.tag, layer = s.layer, hideFlags = s.hideFlags };
			g.m_ActiveSelf = s.m_ActiveSelf;
			map[s] = g;
			map[s.transform] = g.transform;
			g.transform.localPosition = s.transform.localPosition;
			g.transform.localRotation = s.transform.localRotation;
			g.transform.localScale = s.transform.localScale;
			if (parent != null)
			{
				g.transform.m_Parent = parent;
				parent.m_Children.Add(g.transform);
			}
			foreach (var c in s.m_Components.ToArray())
				if (!(c is Transform))
					map[c] = Engine.Attach(g, c.GetType(), false);
			foreach (var ch in s.transform.m_Children.ToArray())
				if (!ch.m_Destroyed)
					CloneTree(ch.gameObject, map, g.transform);
			return g;
		}

		internal static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour b)
				((Behaviour)dst).m_Enabled = b.m_Enabled;
			// The engine's own components stand for native data: copy all their fields.
			for (var t = src.GetType(); t.Assembly == s_Engine && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(Engine.Declared))
					if (!f.IsInitOnly)
						f.SetValue(dst, CloneValue(f.GetValue(src), map, 8));
			foreach (var f in Fields(src.GetType()))
				f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
		}

		// What a scene file would have held in the game's scripts (Assembly-CSharp): a child object for each empty
		// component/GameObject reference, empty arrays and lists, and instances of [Serializable] classes.
		// The plug-ins' own fields stay as they are (an empty one means "none" or "this object" there).
		internal static void Fill(Component c, int depth, List<Type> chain)
		{
			foreach (var f in Fields(c.GetType()))
			{
				if (f.GetValue(c) != null || f.DeclaringType.Assembly.GetName().Name != "Assembly-CSharp")
					continue;
				var ft = f.FieldType;
				if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft))
				{
					if (!typeof(Object).IsAssignableFrom(ft))
						f.SetValue(c, NewValue(ft, new List<Type>()));
					continue;
				}
				if (depth >= 3 || ft.IsAbstract || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour) || chain.Contains(ft))
					continue;
				var child = new GameObject(f.Name);
				child.transform.SetParent(c.transform, false);
				if (ft == typeof(GameObject))
				{
					f.SetValue(c, child);
					continue;
				}
				f.SetValue(c, ft == typeof(Transform) ? child.transform : Engine.Attach(child, ft));
				if (f.GetValue(c) is Renderer r)
					r.sharedMaterial = new Material((Shader)null);	// a scene's renderer has its material (a blank one)
				chain.Add(ft);
				foreach (var k in child.m_Components.ToArray())
					if (!(k is Transform))
						Fill(k, depth + 1, chain);
				chain.RemoveAt(chain.Count - 1);
			}
		}

		internal static object NewValue(Type t, List<Type> chain)
		{
			if (t.IsArray)
				return Array.CreateInstance(t.GetElementType(), 0);
			if (IsList(t))
				return Activator.CreateInstance(t);
			if (!t.IsClass || t == typeof(string) || chain.Contains(t) || chain.Count > 6 || t.GetConstructor(Type.EmptyTypes) == null)
				return null;
			var v = Activator.CreateInstance(t);
			if (t.Assembly == s_Engine)
				return v;
			chain.Add(t);
			foreach (var f in Fields(t))
				if (f.GetValue(v) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
					f.SetValue(v, NewValue(f.FieldType, chain));
			chain.RemoveAt(chain.Count - 1);
			return v;
		}

		// Fills every component of the given objects (those a scene or prefab was built with).
		internal static void FillAll(IEnumerable<GameObject> objects)
		{
			foreach (var g in objects)
				foreach (var c in g.m_Components.ToArray())
					if (!(c is Transform))
						Fill(c, 0, new List<Type> { c.GetType() });
		}
	}
}
