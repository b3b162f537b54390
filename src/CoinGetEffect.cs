/*
 * Flies a coin sprite on a parabola from a world point, mapped into the UI camera's space, to a UI
 * target. When its time runs out it runs the callback and destroys itself.
 */
using System;
using UnityEngine;

public class CoinGetEffect : MonoBehaviour
{
	public float duration;

	private Transform mTrans;

	private Vector3 p0;

	private Vector3 p1;

	private Vector3 v0;

	private Vector3 a;

	private float time;

	private Action onDestroy;

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null)
			{
				mTrans = base.transform;
			}
			return mTrans;
		}
	}

	public void Begin(Vector3 from, Vector3 p2, Vector3 to, Action _onDestroy)
	{
		onDestroy = _onDestroy;
		p0 = CameraController.instance.WorldToScreen(from);
		p0.z = 0f;
		p0 = StageInterfaceController.instance.uiCamera.ScreenToWorldPoint(p0);
		p1 = to;
		cachedTransform.position = p0;
		v0 = new Vector3(0f, 2f, 0f) * 1f;
		// Chosen so that v0*t + a*t*t/2 + p0 equals p1 at t = 1, since v0 + (p1 - p0 - v0) + p0 =
		// p1. The coin reaches the target at time 1, whatever duration is.
		a = (p1 - p0 - v0) * 2f;
		time = 0f;
	}

	private void Update()
	{
		time += TimeProxy.deltaTime;
		if (time > duration)
		{
			if (onDestroy != null)
			{
				onDestroy();
			}
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			Vector3 position = v0 * time + 0.5f * a * time * time + p0;
			cachedTransform.position = position;
		}
	}
}
