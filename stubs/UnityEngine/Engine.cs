// Stand-in for the Unity engine: the player's inner workings (object registry, callbacks by reflection, activation, destroy). Internal.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Keeps the scene's game objects and behaviours in static lists and drives their lifecycle by
	/// reflection. Attach creates a component, adds required ones first, and calls Awake and
	/// OnEnable at once, unless deferDepth holds them in s_Pending for FlushPending. RunStarts,
	/// RunCallback and Broadcast look up message methods by name through FindMessage, which caches
	/// by type, name and argument type and skips this assembly's own classes. Objects queued in
	/// destroyQueue are destroyed by ProcessDestroys. It disables each one, stops its coroutines,
	/// calls OnDestroy on children before their parent, and then sweeps flagged entries from the
	/// lists. Call starts any IEnumerator a message returns as a coroutine and logs exceptions
	/// instead of rethrowing them.
	/// </summary>
	internal static class Engine
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Component> s_Pending = new List<Component>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static int deferDepth, assetMode;
		internal const BindingFlags Declared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

		// The player's runtime carries the legacy code pages (Ionic.Zip reads entry names as IBM437).
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void InitRuntime() { System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance); }

		internal static void Register(GameObject go) { if (!go.m_Asset) s_Objects.Add(go); }
		internal static IEnumerable<GameObject> Live() { return s_Objects.Where(g => !g.m_Destroyed).ToArray(); }
		internal static int ObjectCount { get { return s_Objects.Count; } }
		internal static List<GameObject> ObjectsFrom(int index) { return s_Objects.Skip(index).Where(g => !g.m_Destroyed).ToList(); }

		// Scene objects (and their components) of a type; only active ones unless includeInactive.
		internal static IEnumerable<Object> AllObjects(Type type, bool includeInactive)
		{
			foreach (var g in Live())
			{
				if (!includeInactive && !g.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(g))
					yield return g;
				foreach (var c in g.m_Components)
					if (type.IsInstanceOfType(c))
						yield return c;
			}
		}

		internal static Component Attach(GameObject go, Type type, bool require = true)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			if (type == typeof(Transform) && go.transform != null)
				return go.transform;
			if (require)
				foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
					if (r.m_Type0 != null && go.GetComponent(r.m_Type0) == null)
						Attach(go, r.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			if (go.m_Asset || !(c is MonoBehaviour b))
				return c;
			s_Behaviours.Add(b);
			if (deferDepth > 0)
			{
				b.m_PendingAwake = true;
				s_Pending.Add(b);
			}
			else if (go.activeInHierarchy)
				Awaken(b);
			return c;
		}

		internal static void FlushPending()
		{
			if (deferDepth > 0)
				return;
			while (s_Pending.Count > 0)
			{
				var list = s_Pending.ToArray();
				s_Pending.Clear();
				foreach (var c in list)
					c.m_PendingAwake = false;
				foreach (var c in list)
					if (!c.m_Destroyed && c.gameObject.activeInHierarchy)
						Awaken(c);
			}
		}

		// Awake once, then OnEnable when enabled (the game object is active in the hierarchy).
		internal static void Awaken(Component c)
		{
			if (!(c is MonoBehaviour b) || b.m_PendingAwake)
				return;
			if (!b.m_Awoken)
			{
				b.m_Awoken = true;
				Call(b, "Awake");
			}
			if (b.m_Destroyed || !b.m_Enabled || b.m_OnEnabled || !b.gameObject.activeInHierarchy)
				return;
			b.m_OnEnabled = true;
			Call(b, "OnEnable");
		}

		internal static void Disable(MonoBehaviour b)
		{
			if (!b.m_OnEnabled)
				return;
			b.m_OnEnabled = false;
			Call(b, "OnDisable");
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			foreach (var c in go.m_Components.ToArray())
			{
				if (active)
					Awaken(c);
				else if (c is MonoBehaviour b)
				{
					Disable(b);
					Coroutines.Stop(b, _ => true);
				}
			}
			foreach (var t in go.transform.m_Children.ToArray())
				if (t.gameObject.m_ActiveSelf && !t.m_Destroyed)
					ActivationChanged(t.gameObject, active);
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null)
				return;
			switch (o)
			{
				case GameObject go:
					DestroyTree(go);
					go.transform.m_Parent?.m_Children.Remove(go.transform);
					break;
				case Transform t:
					Debug.LogError("Can't destroy Transform component of '" + t.name + "'.");
					break;
				case Component c:
					if (c is MonoBehaviour b)
					{
						Disable(b);
						Coroutines.Stop(b, _ => true);
						if (b.m_Awoken)
							Call(b, "OnDestroy");
					}
					c.gameObject.m_Components.Remove(c);
					c.m_Destroyed = true;
					break;
				default:
					o.m_Destroyed = true;
					break;
			}
		}

		static void DestroyTree(GameObject go)
		{
			if (go.m_Destroyed)
				return;
			var comps = go.m_Components.ToArray();
			foreach (var c in comps)
				if (c is MonoBehaviour b)
				{
					Disable(b);
					Coroutines.Stop(b, _ => true);
				}
			foreach (var t in go.transform.m_Children.ToArray())
				DestroyTree(t.gameObject);
			foreach (var c in comps)
				if (c is MonoBehaviour b && b.m_Awoken)
					Call(b, "OnDestroy");
			foreach (var c in comps)
				c.m_Destroyed = true;
			go.m_Destroyed = true;
		}

		internal static void ProcessDestroys()
		{
			var due = destroyQueue.ToArray();
			destroyQueue.Clear();
			foreach (var d in due)
				DestroyNow(d);
			Sweep();
		}

		static void Sweep()
		{
			s_Objects.RemoveAll(g => g.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
		}

		// Destroys the scene's roots (all of them, or those not kept with DontDestroyOnLoad).
		internal static void DestroyRoots(bool keepers)
		{
			foreach (var g in Live())
				if (g.transform.m_Parent == null && !(keepers && g.m_Keep))
					DestroyNow(g);
			Sweep();
		}

		internal static void ClearAll()
		{
			DestroyRoots(false);
			destroyQueue.Clear();
			s_Pending.Clear();
			deferDepth = assetMode = 0;
		}

		// Start before the first Update, then the per-frame callback for every live, active and enabled behaviour.
		internal static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				var todo = s_Behaviours.Where(b => b.m_Awoken && !b.m_Started && b.isActiveAndEnabled).ToArray();
				if (todo.Length == 0)
					return;
				foreach (var b in todo)
					if (!b.m_Started && b.isActiveAndEnabled)
					{
						b.m_Started = true;
						Call(b, "Start");
					}
			}
		}

		internal static void RunCallback(string name)
		{
			foreach (var b in s_Behaviours.ToArray())
				if (b.m_Started && b.isActiveAndEnabled)
				{
					var m = FindMessage(b.GetType(), name, null);
					if (m != null)
						Call(b, m, null);
				}
		}

		internal static void Broadcast(string name, Type argType, object arg)
		{
			foreach (var b in s_Behaviours.ToArray())
				if (!b.m_Destroyed && b.gameObject.activeInHierarchy)
				{
					var m = FindMessage(b.GetType(), name, argType);
					if (m != null)
						Call(b, m, new[] { arg });
				}
		}

		static readonly Dictionary<(Type, string, Type), MethodInfo> s_Methods = new Dictionary<(Type, string, Type), MethodInfo>();

		// A method of the script's own classes by name, any access; argType null = no parameters.
		internal static MethodInfo FindMessage(Type type, string name, Type argType)
		{
			var key = (type, name, argType);
			if (s_Methods.TryGetValue(key, out var found))
				return found;
			for (var t = type; t != null && t.Assembly != typeof(Engine).Assembly && found == null; t = t.BaseType)
				foreach (var m in t.GetMethods(Declared))
				{
					if (m.Name != name)
						continue;
					var ps = m.GetParameters();
					if (argType == null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argType))
					{
						found = m;
						break;
					}
				}
			return s_Methods[key] = found;
		}

		// A receiver for SendMessage / StartCoroutine(string): one parameter that takes the value, else none.
		internal static MethodInfo FindReceiver(Type type, string name, object value)
		{
			if (value != null)
				return FindMessage(type, name, value.GetType()) ?? FindMessage(type, name, null);
			return FindMessage(type, name, null) ?? FindMessage(type, name, typeof(object)) ?? FindMessage(type, name, typeof(string));
		}

		internal static void Call(MonoBehaviour b, string name)
		{
			var m = FindMessage(b.GetType(), name, null);
			if (m != null)
				Call(b, m, null);
		}

		internal static void Call(Object target, MethodInfo m, object[] args)
		{
			try
			{
				if (m.GetParameters().Length == 0)
					args = null;
				if (m.Invoke(target, args) is IEnumerator e && target is MonoBehaviour b)
					b.StartCoroutine(e);
			}
			catch (TargetInvocationException ex)
			{
				Debug.LogException(ex.InnerException ?? ex);
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
		}

		internal static void Send(IEnumerable<GameObject> targets, string name, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (var go in targets.ToArray())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (var c in go.m_Components.ToArray())
				{
					if (!(c is MonoBehaviour b) || b.m_Destroyed)
						continue;
					var m = FindReceiver(b.GetType(), name, value);
					if (m == null)
						continue;
					any = true;
					Call(b, m, new[] { value });
				}
			}
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static readonly Dictionary<string, (Type type, int assemblies)> s_Types = new Dictionary<string, (Type, int)>();

		// A type by simple name in the loaded assemblies (the game's first), that derives from baseType.
		internal static Type FindType(string name, Type baseType)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			var key = baseType.Name + ":" + name;
			var all = AppDomain.CurrentDomain.GetAssemblies();
			if (s_Types.TryGetValue(key, out var known) && (known.type != null || known.assemblies == all.Length))
				return known.type;
			Type t = null;
			foreach (var a in all.OrderBy(a => a == typeof(Engine).Assembly ? 1 : 0))
			{
				var an = a.GetName().Name;
				if (an.StartsWith("System") || an.StartsWith("Microsoft") || an == "netstandard" || an == "mscorlib")
					continue;
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException ex)
				{
					types = ex.Types.Where(x => x != null).ToArray();
				}
				t = types.FirstOrDefault(x => x.Name == name && baseType.IsAssignableFrom(x) && !x.IsAbstract && !x.IsGenericTypeDefinition);
				if (t != null)
					break;
			}
			s_Types[key] = (t, all.Length);
			return t;
		}
	}
}
