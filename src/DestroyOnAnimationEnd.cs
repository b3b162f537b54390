/*
 * Destroys its GameObject once the target Animation stops playing or its ActiveAnimation is
 * disabled, and raises onDestroy from OnDestroy for listeners.
 */
using UnityEngine;

public class DestroyOnAnimationEnd : MonoBehaviour {
	public Animation target;

	ActiveAnimation aa;

	public event System.Action onDestroy;

	void Start() {
		if (target==null)
			target = GetComponent<Animation> ();
		if (target != null)
			aa = target.GetComponent<ActiveAnimation>();
	}

	void Update () {
		if(!target.isPlaying)
			Destroy(gameObject);
		if(aa!=null && !aa.enabled)
			Destroy(gameObject);
	}

	void OnDestroy() {
		if (onDestroy != null)
			onDestroy ();
	}
}
