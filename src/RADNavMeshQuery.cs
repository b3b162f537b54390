/*
 * Loads a RADNavMesh's bytes into a dtStatNavMesh once in Awake, then answers path requests by
 * returning the straight-path waypoints between two points.
 */
using UnityEngine;

using EGEngine;

public class RADNavMeshQuery : MonoBehaviour
{
	public RADNavMesh m_RADNavMesh;

	private dtStatNavMesh m_NavMesh = null;
    /// <summary>
    /// Scratch buffers sized MAX_POLYS, reused by every GetPath call.
    /// </summary>
    private ushort[] m_polys        = new ushort[dtStatNavMesh.MAX_POLYS];
    private Vector3[] m_spolys      = new Vector3[dtStatNavMesh.MAX_POLYS];//straight path

	public dtStatNavMesh GetNavMesh()
	{
		return m_NavMesh;
	}

    private void Awake()
    {
        if (m_RADNavMesh == null || m_RADNavMesh.m_NavMeshData == null || m_RADNavMesh.m_NavMeshData.Length == 0)
        {
            return;
        }
        m_NavMesh = new dtStatNavMesh();
        // try loading navmesh
        m_NavMesh.LoadNavigationMesh(m_RADNavMesh.m_NavMeshData);
    }

    public Vector3[] GetPath(Vector3 startpos, Vector3 endpos)
    {
		// Null means no mesh was loaded; zero waypoints gives an empty array instead.
		if(m_NavMesh == null)
		{
			return null;
		}
        dtStatNavMesh.MaxRoutesThisUpdate = 1;
        int straightPathCount = m_NavMesh.GetPath(ref startpos, ref endpos, m_polys, m_spolys, false);
		
        // Copies only the first straightPathCount points, so the result does not share m_spolys,
        // which the next call overwrites.
        Vector3[] finalWayPoints = new Vector3[straightPathCount];

        for (int i = 0; i < straightPathCount; i++)
        {
            ref Vector3 waypoint = ref finalWayPoints[i];
            waypoint = m_spolys[i];
        }
        
        return finalWayPoints;
    }
}
