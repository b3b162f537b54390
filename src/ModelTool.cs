/*
 * Makes a passive copy of a model. The clone keeps UnitShadow, loses every other script, nav agent
 * and rigidbody, and gets a UnitControllerBase wherever the source had a UnitController.
 */
using UnityEngine;

public class ModelTool
{
	private static void CopyUnitController(GameObject dst, GameObject src, GameObject dst_root, GameObject src_root)
	{
		UnitController controller = src.GetComponent<UnitController>();
		if (controller != null) {
			UnitControllerBase Base = dst.AddComponent<UnitControllerBase>();
			Base.Copy(dst_root, src_root, controller);
		}
		
		// Children are paired by index, which works because the clone mirrors the source hierarchy
		// and only components are removed.
		for (int i=0; i<src.transform.childCount; ++i) {
			CopyUnitController(dst.transform.GetChild(i).gameObject, src.transform.GetChild(i).gameObject, dst_root, src_root);
		}
	}
	
	public static GameObject CopyModel(GameObject src)
	{
		GameObject go = GameObject.Instantiate(src) as GameObject;
		go.SetActive(true);
		go.name = src.name;
		
		MonoBehaviour[] mb = go.GetComponentsInChildren<MonoBehaviour>();
		foreach (MonoBehaviour b in mb) {
			if ((b as UnitShadow) != null)
				continue;
			
			GameObject.Destroy(b);
		}
		
		UnityEngine.NavMeshAgent[] agents = go.GetComponentsInChildren<UnityEngine.NavMeshAgent>();
		foreach (UnityEngine.NavMeshAgent a in agents) {
			GameObject.Destroy(a);
		}
		
		Rigidbody[] rigidbodies = go.GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody r in rigidbodies) {
			GameObject.Destroy(r);
		}
		
		// Reads controllers from the untouched source, because the clone's scripts are being
		// destroyed.
		CopyUnitController(go, src, go, src);
		return go;
	}
}
