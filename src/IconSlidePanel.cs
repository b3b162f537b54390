/*
 * Each LateUpdate stretches the filter board vertically so it spans from topLeft down to
 * bottomRight, keeping its width.
 */
using UnityEngine;

public class IconSlidePanel : MonoBehaviour {
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public UISprite _FilterBoard;

	// Use this for initialization
	void Start () {
		if(sourceCamera == null){
			sourceCamera = Camera.main;
		}
	}
	
	void LateUpdate () {
		if(topLeft != null && bottomRight != null){
			Matrix4x4 m = _FilterBoard.transform.worldToLocalMatrix;
			Vector3 posStart = m.MultiplyPoint( topLeft.transform.position);
			Vector3 posEnd = _FilterBoard.transform.worldToLocalMatrix.MultiplyPoint( bottomRight.transform.position);
			// Measured in the board's local space; a start y of 200 and an end y of -150 give a
			// height of 350, truncated to int.
			float h = posStart.y - posEnd.y;
			_FilterBoard.SetDimensions(_FilterBoard.width,(int)h);
		}
	}
}
