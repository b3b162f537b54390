/*
 * Moves the object to the top edge of uiCamera's view at startup.
 */
using UnityEngine;

public class UIAnchorTopOnly : MonoBehaviour {
	
	public Camera uiCamera;	
	
	void Start(){
		var p = uiCamera.WorldToViewportPoint(transform.position);
		p.y = 1.0f;
		transform.position = uiCamera.ViewportToWorldPoint(p);
	}
}
