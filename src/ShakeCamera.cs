/*
 * One-shot timer: after shakeTime seconds of scaled time counted only while InGame, it asks
 * CameraAnimation to shake once.
 */
using UnityEngine;

public class ShakeCamera : MonoBehaviour
{
	public float shakeTime;

	private float sumT;
	private bool fire;

	void Update()
	{
		if (GameController.instance == null || GameController.instance.state != GameController.State.InGame)
		{
			return;
		}

		sumT += Time.deltaTime;

		if (shakeTime < sumT && !fire)
		{
			fire = true;
			if (CameraAnimation.instance != null)
			{
				CameraAnimation.instance.Shake();
			}
		}
	}
}
