// Stand-in for the Unity engine: renderers and mesh holders; they keep what is set on them and draw nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length > 0) m_Materials[0] = value; else m_Materials = new Material[] { value }; }
		}

		// As in Unity, reading material gives this renderer its own copy of the shared one.
		public Material material
		{
			get
			{
				Material m = sharedMaterial;
				if (m != null && m.owner != this)
				{
					m = new Material(m) { owner = this };
					sharedMaterial = m;
				}
				return m;
			}
			set { sharedMaterial = value; }
		}
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++)
					if (m_Materials[i] != null && m_Materials[i].owner != this)
						m_Materials[i] = new Material(m_Materials[i]) { owner = this };
				return (Material[])m_Materials.Clone();
			}
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// Meshes hold no geometry here: an empty box at the transform's position.
		public Bounds bounds
		{
			get
			{
				Vector3 p = transform != null ? transform.position : Vector3.zero;
				return new Bounds(p, Vector3.zero);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh
		{
			get { return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class ParticleSystemRenderer : Renderer
	{
	}
}
