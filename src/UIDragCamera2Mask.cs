/*
 * Turns a drag mask on or off by enabling its box collider and activating or deactivating each
 * direct child.
 */
using UnityEngine;

[RequireComponent(typeof(UIDragCamera2))]
[RequireComponent(typeof(BoxCollider))]
public class UIDragCamera2Mask : MonoBehaviour
{
	public void SetActive(bool validation)
	{
		this.GetComponent<BoxCollider>().enabled = validation;
		
		for(int i = 0; i < this.transform.childCount; i ++)
		{
			Transform t = this.transform.GetChild(i);
			
			t.gameObject.SetActive(validation);
		}
	}
	
	public bool GetActive()
	{
		// Reports only the collider's state, not the children's.
		return this.GetComponent<BoxCollider>().enabled;
	}
}
