/*
 * Records the local pose whenever the component is enabled and writes it back in every LateUpdate,
 * so this transform holds still while the component is active.
 */
using UnityEngine;

public class AnimationLatch : MonoBehaviour {
	private Quaternion rot;
	private Vector3 pos;
	
	private void OnEnable() {
		var cachedTransform = transform;
		rot = cachedTransform.localRotation;
		pos = cachedTransform.localPosition;
	}
	
	private void LateUpdate() {
		var cachedTransform = transform;
		cachedTransform.localRotation = rot;
		cachedTransform.localPosition = pos;
	}
}
