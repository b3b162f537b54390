/*
 * Nodes form a tree of stage points. A node with a parent and other than exactly one child ends a
 * curve: it climbs through single-child ancestors to collect points and feeds them to a
 * StageGraphMesh it adds. Any other node removes its mesh. Clicks go to the parent object with the
 * node.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class StageGraphNode : MonoBehaviour
{
	[SerializeField] private int                     m_Id;
	[SerializeField] private StageGraphNode          m_Parent;
	[SerializeField] private List<StageGraphNode>    m_Childen = new List<StageGraphNode>();
	private StageGraphMesh  m_Mesh;

	public int Id
	{
		get{
			return m_Id;
		}
		set{
			m_Id = value;
		}
	}

	public StageGraphNode ParentNode {
		get {
			return m_Parent;
		}
	}

	public List<StageGraphNode> Childen {
		get {
			return m_Childen;
		}
	}

	public StageGraphMesh Mesh {
		get {
			return m_Mesh;
		}
	}

	void Start()
	{
		UpdateCurve();
	}

	void ParseCurve(List<GameObject> objs, List<StageGraphNode> sgns)
	{
		objs.Insert(0, gameObject);
		sgns.Insert(0, this);

		// Climbing stops at a node with no parent or other than one child; that node still starts
		// the curve.
		if (m_Parent != null && m_Childen.Count == 1) m_Parent.ParseCurve(objs, sgns);
	}

	public List<StageGraphNode> UpdateCurve()
	{
		if (m_Parent != null && m_Childen.Count != 1)
		{
			m_Mesh = gameObject.GetComponent<StageGraphMesh>();
			if (m_Mesh == null)
			{
				m_Mesh = gameObject.AddComponent<StageGraphMesh>();
				m_Mesh.depth = -1;
			}
			var cp = new List<GameObject>();
			var sgn = new List<StageGraphNode>();
			cp.Insert(0, gameObject);
			sgn.Insert(0, this);

			m_Parent.ParseCurve(cp, sgn);

			m_Mesh.SetCurvePoints(cp.ToArray());

			// Nodes from the curve's start to this one; null when no curve.
			return sgn;
		}
		else
		{
			StageGraphMesh sgm = gameObject.GetComponent<StageGraphMesh>();
			if (sgm != null)
			{
				Destroy(sgm);
			}
			m_Mesh = null;
		}
		return null;
	}

	public void OnButtonClick() {
        gameObject.transform.parent.gameObject.SendMessage("OnButtonClick", this, SendMessageOptions.DontRequireReceiver);

	}
}
