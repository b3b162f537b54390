// Stand-in for the Unity engine: ScriptableObject (a data asset of the game's own class).
using System;
using System.Reflection;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		/// <summary>
		/// This overload is internal here, while Unity's CreateInstance(Type) is public.
		/// </summary>
		internal static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
			{
				Debug.LogError("Instance of " + type + " couldn't be created.");
				return null;
			}
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			foreach (var msg in new[] { "Awake", "OnEnable" })
			{
				var m = Engine.FindMessage(type, msg, null);
				if (m != null)
					Engine.Call(so, m, null);
			}
			return so;
		}
	}
}
