/*
 * Moves the object to the bottom edge of uiCamera's view at startup.
 */
using UnityEngine;

public class UIAnchorBottomOnly : MonoBehaviour {
	
	public Camera uiCamera;	
	
	void Start(){
		var p = uiCamera.WorldToViewportPoint(transform.position);
		p.y = 0.0f;
		transform.position = uiCamera.ViewportToWorldPoint(p);
	}
}
