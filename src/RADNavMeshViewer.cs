/*
 * Turns a static navigation mesh into a renderable Unity mesh once in Start, built from its detail
 * triangles rather than its raw polygons, and draws a red gizmo line along the path the query
 * returns between the start and goal objects.
 */
using UnityEngine;

public class RADNavMeshViewer : MonoBehaviour {

	public RADNavMeshQuery m_RADNavMeshQuery;
	public GameObject m_Start;
	public GameObject m_Goal;

	MeshFilter m_MeshFilter;
	MeshRenderer m_MeshRenderer;

	Mesh m_ViewMesh;

	void Start () {

		// A filter or renderer is added only when missing, so existing ones are kept.
		m_MeshFilter	= gameObject.GetComponent<MeshFilter>();
		if( m_MeshFilter == null ) {
			gameObject.AddComponent<MeshFilter>();
			m_MeshFilter = gameObject.GetComponent<MeshFilter>();
		}

		m_MeshRenderer	= gameObject.GetComponent<MeshRenderer>();
		if( m_MeshRenderer == null ) {
			gameObject.AddComponent<MeshRenderer>();
			m_MeshRenderer = gameObject.GetComponent<MeshRenderer>();
		}

		m_MeshRenderer.castShadows = false;
		m_MeshRenderer.receiveShadows = false;

		// Without a query or navmesh the components stay but no mesh is assigned.
		if( m_RADNavMeshQuery == null || m_RADNavMeshQuery.GetNavMesh() == null ) {
			return;
		}

		EGEngine.dtStatNavMesh.dtStatNavMeshHeader	header	= m_RADNavMeshQuery.GetNavMesh().GetHeader();

		int vertCount	= 0;
		for( int i = 0; i < header.npolys; ++i ) {
			if( header.polys[i].nv == 3 ) {
				vertCount	+= 3;
			}
			else {
				vertCount	+= 6;
			}
		}

		System.Collections.Generic.List< Vector3 >	v	= new System.Collections.Generic.List< Vector3 >();

		// Detail mesh j is paired with polygon j, so both arrays must share order.
		for( int j = 0; j < header.ndmeshes; ++j ) {
			EGEngine.dtStatNavMesh.dtStatPoly	poly	= header.polys[j];
			EGEngine.dtStatNavMesh.dtStatPolyDetail	dmesh	= header.dmeshes[j];

			for( int t = 0; t < dmesh.ntris; ++t ) {
				byte[]	tri	= header.dtris[ dmesh.tbase + t ];
				for( int k = 0; k < 3; ++k ) {
					// Indices below the polygon's vertex count name its corners; higher ones index
					// detail vertices from vbase, e.g. with nv 4, index 5 reads dverts[vbase + 1].
					if( tri[k] < poly.nv ) {
						v.Add( header.verts[ poly.v[ tri[k] ] ] );
					}
					else {
						v.Add( header.dverts[ dmesh.vbase + ( tri[k] - poly.nv )] );
					}
				}
			}
		}

		Vector3[]	verts	= v.ToArray();
		int[]		index	= new int[ v.Count ];
		// Identity indices give each triangle its own three vertices, none shared.
		for( int i = 0; i < index.Length; ++i ) {
			index[i]	= i;
		};

		m_ViewMesh	= new Mesh();
		m_ViewMesh.vertices		= verts;
		m_ViewMesh.triangles	= index;
		m_ViewMesh.subMeshCount	= 1;
		

		m_MeshFilter.mesh	= m_ViewMesh;
	}

	void OnDrawGizmos() {
		if( m_RADNavMeshQuery == null || m_RADNavMeshQuery.GetNavMesh() == null || m_Start == null || m_Goal == null ) {
			return;
		}

		Vector3[]	pos	= m_RADNavMeshQuery.GetPath( m_Start.transform.position, m_Goal.transform.position );
		
		Gizmos.color = Color.red;

		// A path with fewer than two points draws nothing.
		for( int i = 0; i < pos.Length - 1; ++i ) {
			Gizmos.DrawLine( pos[i], pos[i+1] );
		}
	}

}
