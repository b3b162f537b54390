/*
 * Pins a UI object to a world transform plus an offset by projecting through the stage camera into
 * the UI camera each LateUpdate, and deactivates it once the target is null or the game has ended.
 */
using UnityEngine;

public class FellowObject : MonoBehaviour 
{
	public Transform target;
	public Vector3 offset;

	private Transform cachedTransform;

	public int DefFontSize;

	private void Awake()
	{
		cachedTransform = transform;
	}

	private void LateUpdate()
	{
		// Once inactive, LateUpdate stops running, so the object stays off until something else
		// enables it.
		if(target == null)
			gameObject.SetActive(false);
		else
		{
			Vector3 screenPos = CameraController.instance.WorldToScreen(target.position + offset);
			cachedTransform.position = StageInterfaceController.instance.uiCamera.ScreenToWorldPoint(screenPos);
		}

		if(GameController.instance == null || GameController.instance.state == GameController.State.Defeat || GameController.instance.state == GameController.State.Victory)
			gameObject.SetActive(false);
	}

}
