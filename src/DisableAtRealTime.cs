/*
 * Deactivates its GameObject disableTime after each enable, counting down with
 * TimeProxy.deltaTime. Disabling stops the countdown, so the next enable starts afresh.
 */
using UnityEngine;
using System.Collections;

public class DisableAtRealTime : MonoBehaviour {
	public float disableTime;
	void OnEnable()
	{
		StartCoroutine(Disable(disableTime));
	}
	void OnDisable() { StopAllCoroutines(); }
	IEnumerator Disable(float seconds)
	{
		for (; 0 < seconds; seconds -= TimeProxy.deltaTime)
			yield return null;

		gameObject.SetActive(false);
	}
}
