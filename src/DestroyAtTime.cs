/*
 * Destroys its GameObject after destroyTime scaled seconds, or at once when disabled.
 */
using UnityEngine;
using System.Collections;

public class DestroyAtTime : MonoBehaviour {
	public float destroyTime;
	IEnumerator Start()
	{
		yield return new WaitForSeconds(destroyTime);
		Destroy(gameObject);
	}
	void OnDisable() { Destroy(gameObject); }
}
