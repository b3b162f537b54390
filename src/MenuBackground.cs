/*
 * Scrolls four texture layers of this object's own material copy horizontally, giving a parallax
 * effect. Each layer moves by the shared scroll value times its own factor, added to the offset
 * that layer had at start.
 */
using UnityEngine;

public class MenuBackground : MonoBehaviour {
	public float m_FarScroll;
	public float m_CloudScroll;
	public float m_MiddleScroll;
	public float m_NearScroll;
	
	MeshRenderer m_MeshRenderer;
	Material m_Material;
	
	Vector2 m_MainTexOffset = Vector2.zero;
	Vector2 m_CloudTexOffset = Vector2.zero;
	Vector2 m_MiddleTexOffset = Vector2.zero;
	Vector2 m_NearTexOffset = Vector2.zero;
	
	// Use this for initialization
	void Start () {
		m_MeshRenderer = gameObject.GetComponent<MeshRenderer>();
		// Copying the shared material lets offset changes affect only this renderer; the offsets
		// read next are the bases that SetScroll adds to.
		m_Material = new Material(m_MeshRenderer.sharedMaterial);
		m_MainTexOffset = m_Material.GetTextureOffset("_MainTex");
		m_CloudTexOffset = m_Material.GetTextureOffset("_CloudTex");
		m_MiddleTexOffset = m_Material.GetTextureOffset("_MiddleTex");
		m_NearTexOffset = m_Material.GetTextureOffset("_NearTex");
		m_MeshRenderer.material = m_Material;
	}
	
	public void SetScroll(float v)
	{
		// Calls before Start are ignored. For example, v = 0.5 with m_NearScroll = 0.2 shifts the
		// near layer by 0.1 in U from its starting offset.
		if(m_Material != null)
		{
			m_Material.SetTextureOffset("_MainTex", m_MainTexOffset + new Vector2(v * m_FarScroll, 0.0f));
			m_Material.SetTextureOffset("_CloudTex", m_CloudTexOffset + new Vector2(v * m_CloudScroll, 0.0f));
			m_Material.SetTextureOffset("_MiddleTex", m_MiddleTexOffset + new Vector2(v * m_MiddleScroll, 0.0f));
			m_Material.SetTextureOffset("_NearTex", m_NearTexOffset + new Vector2(v * m_NearScroll, 0.0f));
		}
	}
}
