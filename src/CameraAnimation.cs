/*
 * Drives the Animation component on the camera. Shake plays a shake clip only when no stage or
 * skill movie is playing, and Clear plays the stage-clear clip in a coroutine and calls back when
 * it ends.
 */
using UnityEngine;
using System;
using System.Collections;

public class CameraAnimation : MonoBehaviour
{
	public static CameraAnimation instance { get; private set; }

	void Awake()
	{
		instance = this;
	}

	public void Shake()
	{
		// Both movie controllers must exist; if either is missing the shake is skipped.
		if (StageMovieController.instance != null && !StageMovieController.instance.Playing &&
			SkillMovieController.instance != null && !SkillMovieController.instance.Playing)
		{
			GetComponent<Animation>().Play("CameraShake");
		}
	}

	public void Clear(Action onComplete)
	{
		StartCoroutine(_Clear(onComplete));
	}

	IEnumerator _Clear(Action onComplete)
	{
		GetComponent<Animation>().Play("Camera_StageClear");

		// Polls once per frame until no clip is playing.
		while (GetComponent<Animation>().isPlaying)
		{
			yield return 0;
		}

		if (onComplete != null)
		{
			onComplete();
		}
	}	
}
