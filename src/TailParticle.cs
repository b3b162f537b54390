/*
 * Copies a target's position and rotation every LateUpdate. Once the target is gone, it stops
 * emission and looping on the first child particle system and disables itself.
 */
using UnityEngine;

public class TailParticle : MonoBehaviour {
	public Transform target;

	private Transform cachedTransform {
		set;
		get;
	}

	private void Awake() {
		cachedTransform = transform;
	}
	
	// Update is called once per frame
	private void LateUpdate () {
		if (target == null) {
			var ps = GetComponentInChildren<ParticleSystem>();
			if (ps != null) {
				ps.enableEmission = false;
				ps.loop = false;
			}
			enabled = false;
		} else {
			cachedTransform.position = target.position;
			cachedTransform.rotation = target.rotation;
		}
	}
}
