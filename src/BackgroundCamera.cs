/*
 * Each frame, after all Update calls have run, copies the target camera's rotation onto this
 * object and leaves its position alone.
 */
using UnityEngine;

public class BackgroundCamera : MonoBehaviour
{
	public Transform targetCamera;

	Transform cachedTransform;
	
	void Awake(){
		cachedTransform = transform;
	}
	
	void LateUpdate()
	{
		cachedTransform.rotation = targetCamera.rotation;
	}
}
