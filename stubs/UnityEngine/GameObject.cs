// Stand-in for the Unity engine: GameObject (components, activation, lookups, tags and messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Owns the component list, the active flag and the tag. activeInHierarchy walks up the
	/// parents, and SetActive tells Engine only when that result flips, so Awake, OnEnable and
	/// OnDisable run only on a real change. Find, tag and message lookups scan Engine's live
	/// objects.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true, m_Asset, m_Keep;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_Asset = Engine.assetMode > 0;
			transform = (Transform)Engine.Attach(this, typeof(Transform));
			Engine.Register(this);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (var t in components)
				Engine.Attach(this, t);
		}

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is kept, while Unity logs an error for layers outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted and null becomes Untagged, while Unity rejects tags not defined
		/// in the project.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
		public bool CompareTag(string tag) { return m_Tag == tag; }

		public bool activeSelf { get { return m_ActiveSelf; } }
		internal bool ActiveChain { get { return m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.ActiveChain); } }
		public bool activeInHierarchy { get { return !m_Destroyed && !m_Asset && ActiveChain; } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
				return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy)
				Engine.ActivationChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)Engine.Attach(this, typeof(T)); }

		internal Component GetComponent(Type type)
		{
			foreach (var c in m_Components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { var t = Engine.FindType(type, typeof(Component)); return t == null ? null : GetComponent(t); }
		public T[] GetComponents<T>() { return m_Components.OfType<T>().ToArray(); }

		internal IEnumerable<Component> InChildren(bool includeInactive)
		{
			if (!includeInactive && !ActiveChain)
				yield break;
			foreach (var c in m_Components.ToArray())
				yield return c;
			foreach (var ch in transform.m_Children.ToArray())
				foreach (var c in ch.gameObject.InChildren(includeInactive))
					yield return c;
		}
		IEnumerable<Component> InParent()
		{
			for (var t = transform; t != null; t = t.parent)
				if (t.gameObject.ActiveChain)
					foreach (var c in t.gameObject.m_Components.ToArray())
						yield return c;
		}
		public T GetComponentInChildren<T>() { return InChildren(false).OfType<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return InChildren(includeInactive).OfType<T>().ToArray(); }
		public T GetComponentInParent<T>() { return InParent().OfType<T>().FirstOrDefault(); }

		public static GameObject Find(string name)
		{
			if (name == null)
				return null;
			int slash = name.TrimStart('/').IndexOf('/');
			if (slash < 0 && !name.StartsWith("/"))
				return Engine.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
			var path = name.TrimStart('/');
			string first = slash < 0 ? path : path.Substring(0, slash), rest = slash < 0 ? "" : path.Substring(slash + 1);
			foreach (var g in Engine.Live())
			{
				if (g.name != first || !g.activeInHierarchy || (name.StartsWith("/") && g.transform.parent != null))
					continue;
				var t = rest.Length == 0 ? g.transform : g.transform.Find(rest);
				if (t != null && t.gameObject.activeInHierarchy)
					return t.gameObject;
			}
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag) { return Engine.Live().FirstOrDefault(g => g.m_Tag == tag && g.activeInHierarchy); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.Send(new[] { this }, methodName, value, options); }
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			Engine.Send(InChildren(false).Select(c => c.gameObject).Distinct(), methodName, value, options);
		}
	}
}
