// Stand-in for the Unity engine: UnityEngine.Object (name, id, Instantiate, Destroy and the "destroyed == null" rule).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		int m_Id = ++s_NextId;
		string m_Name = "";
		internal bool m_Destroyed;

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value ?? ""; }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return m_Id; }
		internal void Renew() { m_Id = ++s_NextId; m_Destroyed = false; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return m_Id; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_Destroyed; }

		static bool Dead(Object o) { return (object)o == null || o.m_Destroyed; }
		public static bool operator ==(Object x, Object y)
		{
			bool xd = Dead(x), yd = Dead(y);
			return xd || yd ? xd && yd : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !Dead(exists); }

		public static Object Instantiate(Object original) { return Clone(original, false, default, default); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, false, default, default); }

		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (Dead(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			var go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				// MemberwiseClone is a shallow copy, so arrays, lists and other reference-type
				// fields stay shared between the original and the clone; Unity's Instantiate
				// copies serialized fields, so a serialized array or list becomes a separate copy
				// there.
				var copy = (Object)original.MemberwiseClone();
				copy.Renew();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			int asset = Engine.assetMode;
			Engine.assetMode = 0;
			Engine.deferDepth++;
			GameObject root;
			try
			{
				root = Serialized.CloneTree(go, map, null);
				root.name = go.name + "(Clone)";
				foreach (var kv in map.ToArray())
					if (kv.Key is Component src && !(src is Transform))
						Serialized.CopyFields(src, (Component)kv.Value, map);
				if (place)
				{
					root.transform.position = position;
					root.transform.rotation = rotation;
				}
			}
			finally
			{
				Engine.deferDepth--;
				Engine.assetMode = asset;
			}
			Engine.FlushPending();
			return original is Component c ? map[c] : root;
		}

		public static void Destroy(Object obj) { if (!Dead(obj)) Engine.destroyQueue.Add(obj); }
		public static void DestroyObject(Object obj) { Destroy(obj); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.m_Keep = true;
		}

		public static Object FindObjectOfType(Type type) { return Engine.AllObjects(type, false).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.AllObjects(typeof(T), false).Cast<T>().ToArray(); }
	}
}
