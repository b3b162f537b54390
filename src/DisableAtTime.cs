/*
 * Deactivates its GameObject disableTime scaled seconds after each enable; disabling cancels the
 * pending call.
 */
using UnityEngine;

public class DisableAtTime : MonoBehaviour {
	public float disableTime;
	void OnEnable()
	{
		Invoke("Disable", disableTime);
	}
	void OnDisable() { CancelInvoke("Disable"); }
	void Disable()
	{
		gameObject.SetActive(false);
	}
}
