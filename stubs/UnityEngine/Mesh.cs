// Stand-in for the Unity engine: Mesh and BoneWeight; a mesh holds its arrays (handed out as copies, as Unity does).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct BoneWeight
	{
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
		public float weight0, weight1, weight2, weight3;
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
		Vector4[] m_Tangents = new Vector4[0];
		Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0];
		Color[] m_Colors = new Color[0];
		BoneWeight[] m_BoneWeights = new BoneWeight[0];
		Matrix4x4[] m_Bindposes = new Matrix4x4[0];
		List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

		public Mesh() { name = ""; }

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
		public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
		public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
		public Vector2[] uv2 { get { return Copy(m_Uv2); } set { m_Uv2 = Copy(value); } }
		public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
		public BoneWeight[] boneWeights { get { return Copy(m_BoneWeights); } set { m_BoneWeights = Copy(value); } }
		public Matrix4x4[] bindposes { get { return Copy(m_Bindposes); } set { m_Bindposes = Copy(value); } }
		public int vertexCount { get { return m_Vertices.Length; } }
		public Bounds bounds { get; set; }

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				while (m_SubMeshes.Count > Math.Max(value, 0))
					m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
				while (m_SubMeshes.Count < value)
					m_SubMeshes.Add(new int[0]);
			}
		}

		// All submeshes' triangles together; setting makes a single submesh.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] s in m_SubMeshes)
					all.AddRange(s);
				return all.ToArray();
			}
			set
			{
				m_SubMeshes = new List<int[]> { Checked(value) };
				RecalculateBounds();
			}
		}

		int[] Checked(int[] t)
		{
			t = Copy(t);
			foreach (int i in t)
				if (i < 0 || i >= m_Vertices.Length)
					throw new ArgumentException("Mesh.triangles: some indices are referencing out of bounds vertices.");
			return t;
		}

		public int[] GetTriangles(int submesh) { return Copy(m_SubMeshes[submesh]); }

		public void SetTriangles(int[] t, int submesh)
		{
			if (submesh < 0 || submesh >= m_SubMeshes.Count)
				throw new IndexOutOfRangeException("Failed setting triangles. Submesh index is out of bounds.");
			m_SubMeshes[submesh] = Checked(t);
			RecalculateBounds();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Vector3 mn = m_Vertices[0], mx = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				mn = Vector3.Min(mn, v);
				mx = Vector3.Max(mx, v);
			}
			Bounds b = new Bounds();
			b.SetMinMax(mn, mx);
			bounds = b;
		}

		/// <summary>
		/// The body is empty in this stub, so vertex and triangle order stay as they are; Unity's
		/// Optimize reorders the mesh data for rendering.
		/// </summary>
		public void Optimize() { }

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Tangents = new Vector4[0];
			m_Uv = new Vector2[0];
			m_Uv2 = new Vector2[0];
			m_Colors = new Color[0];
			m_BoneWeights = new BoneWeight[0];
			m_SubMeshes = new List<int[]> { new int[0] };
			bounds = new Bounds();
		}
	}
}
