// Stand-in for the EGEngine navigation-mesh library: keeps the mesh bytes; a path is the straight segment start to end.
using UnityEngine;

namespace EGEngine
{
	public class dtStatNavMesh
	{
		public const int MAX_POLYS = 256;

		public static int MaxRoutesThisUpdate;

		public class dtStatPoly
		{
			public int nv;
			public ushort[] v = new ushort[0];
		}

		public class dtStatPolyDetail
		{
			public int ntris;
			public int tbase;
			public int vbase;
		}

		public class dtStatNavMeshHeader
		{
			public int npolys;
			public dtStatPoly[] polys = new dtStatPoly[0];
			public int ndmeshes;
			public dtStatPolyDetail[] dmeshes = new dtStatPolyDetail[0];
			public byte[][] dtris = new byte[0][];
			public Vector3[] verts = new Vector3[0];
			public Vector3[] dverts = new Vector3[0];
		}

		public byte[] MeshData { get; private set; }
		readonly dtStatNavMeshHeader _header = new dtStatNavMeshHeader();

		public bool LoadNavigationMesh(byte[] data)
		{
			MeshData = data;
			return data != null;
		}

		public dtStatNavMeshHeader GetHeader()
		{
			return _header;
		}

		// Writes start and end into straightPath and returns the point count (2).
		public int GetPath(ref Vector3 startPos, ref Vector3 endPos, ushort[] polys, Vector3[] straightPath, bool adjust)
		{
			straightPath[0] = startPos;
			straightPath[1] = endPos;
			return 2;
		}
	}
}
