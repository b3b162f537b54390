/*
 * Activates target enableTime scaled seconds after each enable, unless this is disabled first.
 */
using UnityEngine;

public class EnableTargetAtTime : MonoBehaviour {
	public float enableTime;
	public GameObject target;

	void OnEnable() { Invoke("Enable", enableTime); }
	void OnDisable() { CancelInvoke("Enable"); }
	void Enable()
	{
		target.SetActive(true);
	}
}
