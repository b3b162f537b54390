/*
 * Moves the object to the vertical middle of uiCamera's view at startup.
 */
using UnityEngine;

public class UIAnchorCenterOnly : MonoBehaviour {
	
	public Camera uiCamera;	
	
	void Start(){
		var p = uiCamera.WorldToViewportPoint(transform.position);
		p.y = 0.5f;
		transform.position = uiCamera.ViewportToWorldPoint(p);
	}
}
