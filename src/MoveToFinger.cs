/*
 * Moves this object to each finger-down point, projected at the object's current depth from the
 * main camera.
 */
using UnityEngine;

public class MoveToFinger : MonoBehaviour
{
	void OnEnable()
	{
		FingerGestures.OnFingerDown += OnFingerDown;
	}

	void OnDisable()
	{
		FingerGestures.OnFingerDown -= OnFingerDown;
	}

	void OnFingerDown( int fingerIndex, Vector2 fingerPos )
	{
		transform.position = GetWorldPos( fingerPos );
	}

	Vector3 GetWorldPos( Vector2 screenPos )
	{
		var cam = Camera.main;
		// The depth is taken from the z difference only.
		return cam.ScreenToWorldPoint( new Vector3( screenPos.x, screenPos.y, Mathf.Abs( transform.position.z - cam.transform.position.z ) ) );
	}
}
