/*
 * Builds a preview model under m_Pivot from m_Target and keeps a preview camera framing it. Start
 * picks how to build the model: targets with an EquipMeshRoot are assembled through MeshLink,
 * either on a mannequin clone or on a new object. Targets with a WeaponController get a plain
 * clone, and anything else is cloned as a fallback. Update then reapplies the camera viewport, the
 * camera depth, the pivot offset and the rotation every frame.
 */
using UnityEngine;

public class ModelImageData : MonoBehaviour
{
	public GameObject m_Mannequin = null;
	public GameObject m_Target = null;
	public string m_TargetBone = null;
	public Camera m_PreviewCamera = null;
	public float m_CameraDepth = 2.5f;
	public Vector3 m_TargetCenter = Vector3.zero;
	public Vector3 m_TargetRotate = Vector3.zero;
	public GameObject m_Rotate = null;
	public GameObject m_Pivot = null;
	public RenderTexture m_RenderTexture = null;

	private void Start()
	{
		GameObject go = null;
		// m_Target is required here, since every later branch reads components from it or clones
		// it.
		EquipMeshRoot root = m_Target.GetComponent<EquipMeshRoot>();
		if (root != null)
		{
			if (m_Mannequin != null) {
				go = GameObject.Instantiate(m_Mannequin) as GameObject;

				MeshLink link = go.GetComponent<MeshLink>();
				// Without a single mesh, the target itself becomes MeshLink's only equip mesh;
				// with one, MeshLink builds from whatever list the component already holds.
				if (root.m_SingleMesh == null) {
					link.m_EquipMeshes = new GameObject[1];
					link.m_EquipMeshes[0] = m_Target;
				}
				link.BuildMesh();
			}
			else {
				go = new GameObject("model");

				MeshLink link = go.AddComponent<MeshLink>();
				if (root.m_SingleMesh == null) {
					link.m_EquipMeshes = new GameObject[1];
					link.m_EquipMeshes[0] = m_Target;
				}
				link.BuildMesh();
			}

			// The single mesh goes under the child named m_TargetBone, or under the model root if
			// no such child exists; its world rotation, not its local one, is reset.
			if (root.m_SingleMesh != null)
			{
				GameObject obj = GameObject.Instantiate(root.m_SingleMesh) as GameObject;
				Transform tf = Util.FindInChildren(go.transform, m_TargetBone);
				if (tf != null) {
					obj.transform.parent = tf;
				}
				else {
					obj.transform.parent = go.transform;
				}
				obj.transform.localPosition = Vector3.zero;
				obj.transform.rotation = Quaternion.identity;
			}

			// Moves the assembled model onto layer 17 before it is parented.
			NGUITools.SetLayer(go, 17);
		}

		// A weapon target replaces any model built above with a plain clone, and this path does
		// not set the layer.
		WeaponController weapon = m_Target.GetComponent<WeaponController>();
		if (weapon != null) {
			go = GameObject.Instantiate(m_Target) as GameObject;
		}

		// Fallback for targets with neither component.
		if (go == null)
		{
			go = GameObject.Instantiate(m_Target) as GameObject;
			NGUITools.SetLayer(go, 17);
		}

		// Resetting the local transform puts the model exactly at the pivot, so m_TargetCenter
		// alone controls its offset.
		go.transform.parent = m_Pivot.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
	}

	private void Update()
	{
		// Keeps the viewport square and centred: at 1920x1080, size is 1080 and the rect is (420,
		// 0, 1080, 1080).
		int size = Mathf.Min(Screen.width, Screen.height);
		Rect pixelRect = new Rect((Screen.width - size) / 2, (Screen.height - size) / 2, size, size);
		m_PreviewCamera.pixelRect = pixelRect;
		m_PreviewCamera.transform.localPosition = new Vector3(0.0f, 0.0f, m_CameraDepth);

		m_Pivot.transform.localPosition = m_TargetCenter;
		m_Rotate.transform.localRotation = Quaternion.Euler(m_TargetRotate);
	}

	private void SetCompressTextureImporterSettings(string path)
	{
	}

	public void OutputIconPrefab(string dstpath, string filename,
	                             Texture texRGB, Texture texAAA, Vector2 offset, Vector2 scale,
	                             int backgroundType, int frameIndex, int rangeIndex, int rarityIndex, UIIconData.TYPE iconType)
	{
	}

	public void OutputCompressIcon(
		CharacterImageSetting setting, Texture2D image, bool weaponMode,
		MstWeapon.Param mstWeapon, MstAvatar.Param mstAvatar
	)
	{
	}

	public void OutputImage()
	{
	}

	public void OverrideIconPrefab(string dstpath,
	                               Vector2 offset, Vector2 scale,
	                               int backgroundType, int frameIndex, int rangeIndex, int rarityIndex, UIIconData.TYPE iconType)
	{
	}

	public void OverrideIconInfo(
		CharacterImageSetting setting, bool weaponMode,
		MstWeapon.Param mstWeapon, MstAvatar.Param mstAvatar
	)
	{
	}

	public void OutputFrame()
	{
	}
}
