/*
 * Scatters the pieces of a broken box outward when it spawns. It also keeps every live instance in
 * a static set so that DestroyAll can fade them all out together. Each instance fades through
 * TweenChildrenColor when one is present, and otherwise destroys itself at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoxBreakEffect : MonoBehaviour {
	public Transform[] box;
	public float power = 200;

	static HashSet<BoxBreakEffect> effects = new HashSet<BoxBreakEffect>();

	void Start () {
		for(int i=0;i<box.Length;++i) {
			Vector3 dir =
				(box[i].GetComponent<Renderer>().bounds.center-transform.position).normalized;
			// With int arguments Random.Range returns -1 or 0, so each axis shifts by 0 or -1
			// before the direction is renormalized.
			dir +=
				new Vector3(Random.Range(-1,1),Random.Range(-1,1),Random.Range(-1,1));
			box[i].GetComponent<Rigidbody>().AddForce(dir.normalized*power);
		}
		var twc = GetComponent<TweenChildrenColor> ();
		if (twc)
			twc.enabled = false;
		effects.Add (this);
	}
	void OnDestroy()
	{
		effects.Remove (this);
	}
	public static void DestroyAll()
	{
		foreach (var effect in effects)
			if (effect != null)
				effect.FadeOut ();
		effects.Clear ();
	}
	public void FadeOut()
	{
		var twc = GetComponent<TweenChildrenColor> ();
		if (twc) {
			twc.eventReceiver = gameObject;
			twc.callWhenFinished = "OnFadeOut";
			twc.enabled = true;
		} else {
			OnFadeOut ();
		}
	}
	void OnFadeOut()
	{
		Destroy (gameObject);
	}
}
