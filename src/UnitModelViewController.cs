/*
 * Exposes a model pivot object and the camera on a perspective scroll viewport, and lets callers
 * point that viewport at a source camera and two corner transforms.
 */
using UnityEngine;

public class UnitModelViewController : MonoBehaviour 
{
	[SerializeField]
	GameObject _ModelPivot;
	[SerializeField]
	UICameraScrollViewportPerspective _ViewPort;

	public GameObject ModelPivot
	{ 
		get { return _ModelPivot; }
	}

	public Camera SourceCamera
	{
		get { return _ViewPort.GetComponent<Camera>(); }
	}

	/// <summary>
	/// 表示範囲を設定
	/// </summary>
	public void SetViewPort(Camera viewCamera, Transform topLeft, Transform bottomRight)
	{
		_ViewPort.sourceCamera = viewCamera;
        _ViewPort.topLeft = topLeft;
        _ViewPort.bottomRight = bottomRight;
	}
}
