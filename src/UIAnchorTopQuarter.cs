/*
 * Moves the object three quarters of the way up uiCamera's view at startup.
 */
using UnityEngine;

public class UIAnchorTopQuarter : MonoBehaviour {
	
	public Camera uiCamera;	
	
	void Start(){
		var p = uiCamera.WorldToViewportPoint(transform.position);
		p.y = 0.75f;
		transform.position = uiCamera.ViewportToWorldPoint(p);
	}
}
