/*
 * On start, pillarboxes this camera to a centred 2:3 viewport when the screen is wider than 2:3.
 */
using UnityEngine;

public class CameraViewportModifier : MonoBehaviour {
	void Start () {
		if ((Screen.height * 2) < (Screen.width * 3))
		{
			float width  = (Screen.height * 2.0f) / 3.0f;
			GetComponent<Camera>().pixelRect = new Rect((Screen.width - width) * 0.5f, 0.0f, width, Screen.height);
		}
	}
}
