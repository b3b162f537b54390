/*
 * Each frame, after all Update calls have run, moves this object to the target camera's position.
 */
using UnityEngine;

public class Background : MonoBehaviour
{
	public Transform targetCamera;

	Transform cachedTransform;
	
	void Awake(){
		cachedTransform = transform;
	}
	
	void LateUpdate()
	{
		cachedTransform.position = targetCamera.position;
	}
}
