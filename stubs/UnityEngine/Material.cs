// Stand-in for the Unity engine: Material and Shader; they keep their properties and render nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Stores material properties in a dictionary and copies it for new materials; shaders are
	/// placeholders shared by name.
	/// </summary>
	public class Material : Object
	{
		Dictionary<string, object> m_Props = new Dictionary<string, object>();
		int m_RenderQueue = -1;

		// The renderer this copy was made for by Renderer.material.
		internal Renderer owner;

		public Material(Shader shader) { this.shader = shader; name = ""; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_RenderQueue = source.m_RenderQueue;
			m_Props = new Dictionary<string, object>(source.m_Props);
		}

		public Shader shader { get; set; }
		public int renderQueue
		{
			// An unset queue gives a fixed 2000, where Unity falls back to the shader's queue.
			get { return m_RenderQueue >= 0 ? m_RenderQueue : 2000; }
			set { m_RenderQueue = value; }
		}
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

		T Get<T>(string key, T fallback) { return m_Props.TryGetValue(key, out object v) && v is T t ? t : fallback; }

		public void SetFloat(string name, float v) { m_Props[name] = v; }
		public void SetColor(string name, Color v) { m_Props[name] = v; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetTexture(string name, Texture v) { m_Props[name] = v; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 v) { m_Props[name + "_ST.offset"] = v; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_ST.offset", Vector2.zero); }
		public void SetTextureScale(string name, Vector2 v) { m_Props[name + "_ST.scale"] = v; }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

		Shader(string name) { this.name = name; }

		// Every shader name is found; the same name gives the same placeholder.
		public static Shader Find(string name)
		{
			if (name == null)
				return null;
			lock (found)
			{
				if (!found.TryGetValue(name, out Shader s))
					found[name] = s = new Shader(name);
				return s;
			}
		}

		public static void SetGlobalFloat(string name, float v) { lock (globals) globals[name] = v; }
		public static void SetGlobalVector(string name, Vector4 v) { lock (globals) globals[name] = v; }
	}
}
