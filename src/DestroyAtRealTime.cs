/*
 * Destroys its GameObject after destroyTime, counted down with TimeProxy.deltaTime, or as soon as
 * it is disabled.
 */
using UnityEngine;
using System.Collections;

public class DestroyAtRealTime : MonoBehaviour {
	public float destroyTime;
	IEnumerator Start()
	{
		for (float seconds = destroyTime; 0 < seconds; seconds -= TimeProxy.deltaTime)
			yield return null;

		Destroy(gameObject);
	}
	void OnDisable() { Destroy(gameObject); }
}
