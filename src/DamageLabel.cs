/*
 * Keeps a UI label over a world transform by projecting its position through the stage camera into
 * the UI camera each LateUpdate, and hides the label once the game ends.
 */
using UnityEngine;

public class DamageLabel : MonoBehaviour
{
	private Transform target;
	private Vector3 position;
	private Transform cachedTransform;

	private void Awake()
	{
		cachedTransform = transform;
	}

	public void SetTarget(Transform target)
	{
		this.target = target;
		position = target.position;
	}

	private void LateUpdate()
	{
		// If the target is gone, the label stays on the last recorded position.
		if(target != null)
			position = target.position;
		cachedTransform.position = StageInterfaceController.instance.uiCamera.ScreenToWorldPoint(CameraController.instance.WorldToScreen(position));

		if(GameController.instance == null || GameController.instance.state == GameController.State.Defeat || GameController.instance.state == GameController.State.Victory)
			gameObject.SetActive(false);
	}

}
