/*
 * Advances a ParticleSystem by the extra real time that a time scale below 1 holds back each
 * frame, and turns itself off when no ParticleSystem is attached.
 */
using UnityEngine;

public class ActiveParticle : MonoBehaviour {
	private ParticleSystem mParticle;

	void Awake(){
		mParticle = GetComponent<ParticleSystem>();
	}

	void Update () {
		if (mParticle != null) {
			//スロー倍速時などにヌルヌル再生するようにするスクリプト
			if (Time.timeScale < 1f) {
				float r_elapsedTime = Mathf.Max (0f, RealTime.deltaTime - Time.deltaTime);
				float r_rePlaySpeed = mParticle.playbackSpeed * r_elapsedTime;
				mParticle.Simulate (r_rePlaySpeed, true, false);
				mParticle.Play ();
			}
		} else {
			enabled = false;
		}
	}
}
