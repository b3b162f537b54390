/*
 * Turns this object toward a camera every LateUpdate, either on all axes or by yaw alone. When no
 * camera is assigned, it falls back to the main camera.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour {
	public Camera cameraToLookAt;
	
	public Mode mode;
	private Transform targetTransform;
	private Transform cachedTransform;

	public enum Mode {
		Normal,
		YAxis,
	}

	// Use this for initialization
	private void Awake () {
		cachedTransform = transform;
	}

	private void Start () {
		if (cameraToLookAt == null) {
			cameraToLookAt = Camera.main;
		}
		targetTransform = cameraToLookAt.transform;
	}
	
	// Update is called once per frame
	private void LateUpdate () {
		switch (mode) {
		case Mode.Normal:
			// Normal mode also pitches the object toward the camera.
			cachedTransform.LookAt(targetTransform.position);
			break;
		case Mode.YAxis:
			var rot = cachedTransform.eulerAngles;
			var pos = targetTransform.position;
			// Yaw comes from Atan2 of the x and z offsets. A target straight along +x gives 90
			// degrees, and pitch and roll keep their values.
			rot.y = Mathf.Atan2(pos.x - cachedTransform.position.x, targetTransform.position.z - cachedTransform.position.z) * Mathf.Rad2Deg;
			cachedTransform.eulerAngles = rot;
			break;
		}
	}
}
