/*
 * Deactivates targetObject, by default this GameObject, once the Animation stops playing. It
 * raises onDisable whenever this component is disabled.
 */
using UnityEngine;

public class DisableOnAnimationEnd : MonoBehaviour {
	public Animation targetAnim;
	public GameObject targetObject;

	public event System.Action onDisable;

	void Start() {
		if (targetAnim == null)
			targetAnim = GetComponent<Animation> ();
		if (targetObject == null)
			targetObject = gameObject;
	}

	void Update () {
		if (!targetAnim.isPlaying && targetObject != null)
			targetObject.SetActive (false);
	}

	void OnDisable() {
		if (onDisable != null)
			onDisable ();
	}
}
