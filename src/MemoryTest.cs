/*
 * Each button click loads a head and a body from asset bundles and builds the body's mesh from two
 * equipment meshes, with the head's hidden-surface list. It then parents the head and a weapon to
 * named bones and shows the click count. Bundles are read from persistent data; a missing file is
 * first copied from the streaming assets file numbered 0001.
 */
using UnityEngine;
using System.IO;

public class MemoryTest : MonoBehaviour
{
	public UILabel	label;
	public UILabel	memorylabel;
	
	/// <summary>
	/// Counts clicks; it also sets each body's x offset and the number in every bundle file name.
	/// </summary>
	int count = 0;
	
	public void OnButtonClick()
	{
		count++;
		GameObject head = Instantiate("head");
		GameObject body = Instantiate("body");
		
		// Bodies sit one unit apart on x: the first click gives count 1, so x = -2.
		body.transform.position = new Vector3(count - 3, 0, 0);

		MeshLink ml = body.GetComponentInChildren<MeshLink>();
		if (ml != null)
		{
			ml.m_EquipMeshes = new GameObject[] { Instantiate("upper"), Instantiate("downer") };
			HiddenSurface hs = null;
			if (head != null)
			{
				hs = head.GetComponent<HiddenSurface>();
			}
			if (hs == null)
				ml.m_HiddenSurfaces = null;
			else
				ml.m_HiddenSurfaces = hs.hiddenSurfaces;
			
			ml.BuildMesh();
			// Equipment sources are deactivated once BuildMesh has run.
			ml.m_EquipMeshes[0].SetActive(false);
			ml.m_EquipMeshes[1].SetActive(false);
	}
	
		if (head != null)
		{
			Transform trans = Util.FindInChildren(body.transform, "head_item");
			if (trans != null)
			{
				head.transform.parent = trans;
				head.transform.localPosition = Vector3.zero;
				head.transform.rotation = Quaternion.identity;
			}
			else
			{
				// With no head_item bone found, the loaded head is destroyed.
				Destroy(head);
			}
		}
		
		Transform weaponTrans = Util.FindInChildren(body.transform, "R_item_M");
		if (weaponTrans == null)
			weaponTrans = Util.FindInChildren(body.transform, "R_item");
		if (weaponTrans != null)
		{
			GameObject weapon = Instantiate("weapon");
			weapon.transform.parent = weaponTrans;
			weapon.transform.localPosition = Vector3.zero;
			weapon.transform.rotation = Quaternion.identity;
			weapon.transform.localScale = Vector3.one;
		}
		
		label.text = count.ToString();
	}
	
	GameObject Instantiate(string id)
	{
		// For id "body" and count 3 this is persistentDataPath/body0003.unity3d; if that file is
		// missing, streaming assets' body0001 is copied to that name.
		string path = string.Format("{0}/{1}{2:0000}.unity3d", Application.persistentDataPath, id, count);
		if (!File.Exists(path))
		{
			File.Copy(
				string.Format("{0}/{1}{2:0000}.unity3d", Application.streamingAssetsPath, id, 1),
				path);
		}
		AssetBundle ab = AssetBundle.CreateFromFile(path);
		GameObject go = Instantiate(ab.mainAsset) as GameObject;
		// Unload(false) frees the bundle but keeps the instantiated object.
		ab.Unload(false);
		return go;
	}
	
	void Update()
	{
		// Used heap in megabytes over system memory, which SystemInfo reports in megabytes.
		memorylabel.text = string.Format("{0}/{1}", Profiler.usedHeapSize / (1024 * 1024), SystemInfo.systemMemorySize);
	}
}
