/*
 * Destroys its GameObject when the particle system has passed its duration with no live particles,
 * when the system is gone, or 30 game-time seconds after Start.
 */
using UnityEngine;

public class DestroyOnParticleEnd : MonoBehaviour {
	const float timeout = 30;

	public ParticleSystem particle;

	float time;

	void Start () {
		if (particle == null) {
			particle = GetComponentInChildren<ParticleSystem> ();
		}
		if (particle == null) {
			Destroy (this);
		}
		time = Time.time;
	}

	void Update () {
		if (particle==null || (particle.time>=particle.duration && 0>=particle.particleCount))
			Destroy (gameObject);
		if(time+timeout<Time.time)
			Destroy (gameObject);
	}
}
