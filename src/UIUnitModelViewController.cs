/*
 * Assigns a camera and top-left and bottom-right corner transforms to the perspective viewport
 * component, and exposes the model pivot object read-only.
 */
using UnityEngine;

public class UIUnitModelViewController : MonoBehaviour {
	[SerializeField] GameObject					_ModelPivot;
	[SerializeField] UICameraScrollViewportPerspective	_ViewPort;

	public GameObject ModelPivot { get { return _ModelPivot; } }

	
	public void SetViewPort(Camera viewCamera, Transform topLeft, Transform bottomRight) {
		_ViewPort.sourceCamera				= viewCamera;
		_ViewPort.topLeft					= topLeft;
		_ViewPort.bottomRight				= bottomRight;
	}
}
