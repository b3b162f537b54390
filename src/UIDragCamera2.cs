using UnityEngine;

/// <summary>
/// Attaching this script to a camera will let you can drag it around using the specified mouse button (by default, the middle mouse button).
/// </summary>

[ExecuteInEditMode]
public class UIDragCamera2 : MonoBehaviour
{
	/// <summary>
	/// Camera to drag, and the one to raycast with.
	/// </summary>

	public UIDraggableCamera2 draggableCamera;

	/// <summary>
	/// Falls back to the nearest parent UIDraggableCamera2; without one, every handler below does
	/// nothing.
	/// </summary>
	void Awake () { if (draggableCamera == null) draggableCamera = NGUITools.FindInParents<UIDraggableCamera2>(gameObject); }

	/// <summary>
	/// Drag the camera by the specified amount in pixels (not multiplied by delta time).
	/// </summary>

	void OnPress (bool isPressed)
	{
        // Passes itself so the camera records which sender is dragging.
        if (enabled && NGUITools.GetActive(gameObject) && draggableCamera != null)
		{
			draggableCamera.Press( this,isPressed );
		}
	}

	void OnDrag (Vector2 delta)
	{
        if (enabled && NGUITools.GetActive(gameObject) && draggableCamera != null)
		{
			draggableCamera.Drag(this, delta);
		}
	}

	void OnScroll (float delta)
	{
        if (enabled && NGUITools.GetActive(gameObject) && draggableCamera != null)
		{
			draggableCamera.Scroll(this, delta);
		}
	}
}
