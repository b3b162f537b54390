/*
 * Data-only component for an equipment mesh: its skinned renderer, body mesh and single-mesh
 * object, an inner texture with mask and UV scale/offset, and the surfaces it hides.
 */
using UnityEngine;

public class EquipMeshRoot : MonoBehaviour {
	public SkinnedMeshRenderer m_SkinnedMeshRenderer;
	public Mesh m_BodyMesh;
	public GameObject m_SingleMesh;

	public Texture2D m_InnerTexture = null;
	public Texture2D m_InnerTextureMask = null;
	public Vector2 m_InnerTextureScale = new Vector2(1.0f, 1.0f);
	public Vector2 m_InnerTextureOffset = new Vector2(0.0f, 0.0f);

	public string[] m_HiddenSurfaces = null;
}
