/*
 * Steps the particle system manually every Update by TimeProxy.deltaTime, clamped to 0 to
 * 0.06666667 seconds and scaled by playbackSpeed. It calls Play on the system when destroyed.
 */
using UnityEngine;

public class RealTimeParticle : MonoBehaviour {
	private void OnDestroy() {
		if (GetComponent<ParticleSystem>() == null) {
			return;
		}
		GetComponent<ParticleSystem>().Play();
	}

	private void Update() {
		if (GetComponent<ParticleSystem>() == null) {
			return;
		}
		float deltaTime = TimeProxy.deltaTime;

		if (deltaTime < 0.0f) {
			deltaTime = 0.0f;
		} else if (0.06666667f < deltaTime) {
			deltaTime = 0.06666667f;
		}
		// Simulates child systems too, without restarting.
		GetComponent<ParticleSystem>().Simulate(GetComponent<ParticleSystem>().playbackSpeed * deltaTime, true, false);
	}
}
