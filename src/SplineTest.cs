using UnityEngine;

[ExecuteInEditMode]
public class SplineTest : MonoBehaviour
{
	private MeshRenderer m_MeshRenderer;
	private MeshFilter m_MeshFilter;
	
	public GameObject[] m_Points;
	private SplineCurve m_Curve=new SplineCurve();

	/// <summary>
	/// Create the Mesh acorrding the spline curve
	/// </summary>
	/// <param name="curve">SplineCurve</param>
	private void UpdateMesh(SplineCurve curve)
	{
		int pointCount = m_Points.Length;        //Control points Count
		int tes = 10;          //Subdivision points Count
		
		float percent = 1f / tes;     //Subdivision parameters

		//Vertices
		Vector3[] v = new Vector3[pointCount * (tes + 1) * 2];

		//UV
		Vector2[] UV = new Vector2[pointCount * (tes + 1) * 2];

		//Triangles
		int[] tris = new int[pointCount * 6 * tes];

		// V grows 0.01 per unit travelled, one texture repeat per 100 units. Each segment's first
		// sample repeats the previous one's last and adds zero distance, so V stays continuous.
		float current = 0;         //Current step length
		int tcount = 0;            //Number of triangles

		Vector3 last = curve.Value(0);   //Last position
		int i;                    //Current control curve
		int vCount;                     //Vertice Count

		Vector3 point,nextPoint,direction,cross;
		int t;
		//Loop each control point
		for (i = 0; i < pointCount - 1; i++)               
		{
			// Each segment owns 2*(tes+1) vertices, so triangles never span two segments.
			vCount = i * (tes + 1) * 2;

			//Loop each control point's subdivision
			for (int j = 0; j <= tes; j++)        
			{

				//Calculate the position of each control point
				point = curve.Value(i + j * percent);   
				// A sample a tenth of a step ahead gives the tangent; on the final sample it lies
				// just past the end.
				nextPoint = curve.Value(i + (j + 0.1f) * percent);

				direction = nextPoint - point;
				// Dropping z keeps the offset in the XY plane; crossing with +Z gives the side
				// normal, making the strip 40 units wide. Coincident samples normalize to zero and
				// collapse both edges onto the point.
				direction.z = 0;
				direction.Normalize();
				cross = Vector3.Cross(direction, new Vector3(0,0,1));
				//Calculate Vertice position
				v[vCount + j * 2] = point + cross* 20;    
				v[vCount + j * 2 + 1] = point - cross * 20;

				//Calculate step length
                current += (point - last).magnitude; 
				
				//Set UV
				UV[vCount + j * 2] = new Vector2(1, current * 0.01f);
				UV[vCount + j * 2 + 1] = new Vector2(0, current * 0.01f);

				last = point;
			}

			//Calculate Triangle
			for (t = 0; t < tes ; t++)
            {
                    // Two triangles per quad between sample pairs t and t+1.
                    tris[tcount++] = vCount + t * 2 + 0;
                    tris[tcount++] = vCount + t * 2 + 1;
                    tris[tcount++] = vCount + t * 2 + 2;
                    tris[tcount++] = vCount + t * 2 + 2;
                    tris[tcount++] = vCount + t * 2 + 1;
                    tris[tcount++] = vCount + t * 2 + 3;
            }
        }

		//Create Mesh
		Mesh mesh = new Mesh();
		mesh.vertices = v;
		mesh.uv = UV;
		mesh.subMeshCount = 1;
		mesh.SetTriangles(tris, 0);
		// The mesh is neither saved with the scene nor shown in the hierarchy.
		mesh.hideFlags = HideFlags.HideAndDontSave;

		Mesh oldMesh = m_MeshFilter.sharedMesh;
		m_MeshFilter.sharedMesh = mesh;
		if (oldMesh != null && oldMesh != mesh && oldMesh.hideFlags == HideFlags.HideAndDontSave)
		{
			if (Application.isPlaying) Destroy(oldMesh); else DestroyImmediate(oldMesh);
		}
	}
	
	// Use this for initialization
	private void Start()
	{
		m_MeshRenderer=this.gameObject.GetComponent<MeshRenderer>();
		if(m_MeshRenderer == null)
		{
			m_MeshRenderer=this.gameObject.AddComponent<MeshRenderer>();
		}
		
		m_MeshFilter=this.gameObject.GetComponent<MeshFilter>();
		if(m_MeshFilter == null)
		{
			m_MeshFilter=this.gameObject.AddComponent<MeshFilter>();
		}
		
		m_Curve.Count=m_Points.Length;
		for(int i=0; i<m_Points.Length; ++i)
		{
			m_Curve[i] = m_Points[i].transform.localPosition;
		}

		UpdateMesh(m_Curve); //only used for test
	}
	
	// Update is called once per frame
	private void Update()
	{
		// Resending unchanged positions keeps the curve clean, so the mesh is rebuilt only after a
		// point moves or the count changes; sampling in UpdateMesh clears Dirty.
		m_Curve.Count=m_Points.Length;
		for(int i=0; i<m_Points.Length; ++i)
		{
			m_Curve[i] = m_Points[i].transform.localPosition;
		}
		
		if(m_Curve.Dirty)
		{
			UpdateMesh(m_Curve);
		}
	}
}
