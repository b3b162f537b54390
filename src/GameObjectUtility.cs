/*
 * Static helpers for reparenting, instantiating, relayering and component search over a transform
 * hierarchy.
 */
using UnityEngine;
public class GameObjectUtility
{
	public static void ChangeParent(GameObject obj, Transform parentTransform)
	{

		Vector3 pos = obj.transform.localPosition;
		Vector3 scale = obj.transform.localScale;
		Quaternion rotation = obj.transform.localRotation;

		// Assigning parent directly keeps the world pose, so the saved local position, scale and
		// rotation are reapplied to keep the same pose relative to the new parent.
		obj.transform.parent = parentTransform;
		obj.transform.localPosition = pos;
		obj.transform.localScale = scale;
		obj.transform.localRotation = rotation;
	}

	public static GameObject CreateObject(GameObject prefab, Transform parentTransform)
	{
		if (null != prefab)
		{
			GameObject result = Object.Instantiate(prefab) as GameObject;
			ChangeParent(result, parentTransform);
			return result;
		}
		return null;
	}

	public static void ChangeLayerChildren(GameObject obj, int layer)
	{

		obj.layer = layer;
		int count = obj.transform.childCount;
		for (int i = 0; i < count; i++)
		{
			ChangeLayerChildren(obj.transform.GetChild(i).gameObject, layer);
		}
	}

	public static T SearchComponent<T>(Transform transform) where T : Component
	{
		// Searches depth-first in pre-order: the object itself is checked first, then each child
		// subtree in order, returning the first match or null.
		T value = transform.GetComponent<T>();
		if (null != value)
		{
			return value;
		}

		foreach (Transform t in transform)
		{
			value = SearchComponent<T>(t);
			if (null != value)
			{
				return value;
			}
		}

		return null;
	}

	public static T SearchComponent<T>(GameObject obj) where T : Component
	{
		return SearchComponent<T>(obj.transform);
	}

}
