/*
 * Builds a character by copying the skinned-mesh object of each equipment prefab under the body's
 * CharacterMeshRoot, then switches off the named child surfaces. Every call instantiates new
 * copies, so calling BuildMesh twice on the same object adds every equipment mesh twice.
 */
using UnityEngine;

/// <summary>
/// 素体（CharacterMeshRoot）に装備のメッシュ（EquipMeshRoot）をつなぐ
/// </summary>
public class MeshLink : MonoBehaviour
{
	public GameObject[] m_EquipMeshes = null;

	/// <summary>隠す面（子オブジェクト）の名前</summary>
	public string[] m_HiddenSurfaces = null;

	/// <summary>
	/// 各装備の描画メッシュを素体の下に複製し、m_HiddenSurfaces の面を隠す。素体の CharacterMeshRoot を返す（なければ null）
	/// </summary>
	public CharacterMeshRoot BuildMesh()
	{
		CharacterMeshRoot root = GetComponentInChildren<CharacterMeshRoot>();
		// Without a CharacterMeshRoot the copies go under this object itself, and the method
		// returns null.
		Transform parent = root != null ? root.transform : transform;
		if (m_EquipMeshes != null)
		{
			foreach (GameObject equip in m_EquipMeshes)
			{
				// Null entries, and prefabs lacking an EquipMeshRoot or its renderer, are skipped
				// without any error.
				EquipMeshRoot emr = equip != null ? equip.GetComponent<EquipMeshRoot>() : null;
				if (emr != null && emr.m_SkinnedMeshRenderer != null)
				{
					Util.Instantiate(emr.m_SkinnedMeshRenderer.gameObject, parent);
				}
			}
		}
		if (m_HiddenSurfaces != null)
		{
			foreach (string surface in m_HiddenSurfaces)
			{
				Transform t = Util.FindInChildren(transform, surface);
				if (t != null)
				{
					t.gameObject.SetActive(false);
				}
			}
		}
		return root;
	}
}
