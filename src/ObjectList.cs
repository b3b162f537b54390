/*
 * Looks up, returns and toggles a fixed array of GameObjects set in the inspector.
 */
using UnityEngine;

public class ObjectList : MonoBehaviour
{
	[SerializeField]
	private GameObject[] ListItems;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Returns the first item whose name matches exactly, or null if none does.
	/// </summary>
	public GameObject GetGameObject(string targetName)
	{
		foreach(GameObject obj in ListItems)
		{
			if(targetName.Equals(obj.name))
			{
				return obj;
			}
		}
		return null;
	}

	public GameObject[] GetList()
	{
		return ListItems;
	}
	
	
	public void SetActiveALL(bool active)
	{
		foreach(GameObject obj in ListItems)
		{
			obj.SetActive(active);
		}
	}
}
