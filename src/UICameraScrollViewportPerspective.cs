/*
 * Each LateUpdate, shrinks this camera's pixel rectangle to the screen area between topLeft and
 * bottomRight as seen by sourceCamera, clipped to sourceCamera's own rectangle. It then shifts the
 * projection, and for perspective cameras also scales it, so content stays where it was when part
 * of the mask leaves the screen. sourceCamera falls back to Camera.main in Start. The camera
 * renders only while topLeft's object is active in the hierarchy.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class UICameraScrollViewportPerspective : MonoBehaviour
{
	public Camera	sourceCamera;

	public Transform topLeft;           // マスクの左上の位置（原点はこのカメラのある位置）
	public Transform bottomRight;       // マスクの右下

	Camera mCam;

	void Start ()
	{
		mCam = GetComponent<Camera>();
		
		if (sourceCamera == null)
		{
			sourceCamera = Camera.main;
		}
	}

	// Update is called once per frame
	void LateUpdate ()
	{
		// 設定されていなければ、何もしない.
		if(topLeft == null || bottomRight == null) return;
		
		Vector3 topLeftScreenPoint = sourceCamera.WorldToScreenPoint(topLeft.position);
		Vector3 bottomRightScreenPoint = sourceCamera.WorldToScreenPoint(bottomRight.position);
		Rect sourceCameraPixelRect = sourceCamera.pixelRect;

		float topLeftScreenPositionX = topLeftScreenPoint.x;
		// Screen y grows upward, so the mask's lower edge comes from bottomRight and its upper
		// edge from topLeft.
		float topLeftScreenPositionY = bottomRightScreenPoint.y;
		float bottomRightScreenPositionX = bottomRightScreenPoint.x;
		float bottomRightScreenPositionY = topLeftScreenPoint.y;
		float pixelRectXMax = sourceCameraPixelRect.xMax;
		float pixelRectXMin = sourceCameraPixelRect.xMin;
		float pixelRectYMax = sourceCameraPixelRect.yMax;
		float pixelRectYMin = sourceCameraPixelRect.yMin;
		// sourceCamera に写っているところだけにする
		float pixelRectX = Mathf.Max( pixelRectXMin, Mathf.Min( topLeftScreenPositionX, pixelRectXMax ) );
		float pixelRectY = Mathf.Max( pixelRectYMin, Mathf.Min( topLeftScreenPositionY, pixelRectYMax ) );
		float pixelRectRight = Mathf.Max( pixelRectXMin, Mathf.Min( bottomRightScreenPositionX, pixelRectXMax ) );
		float pixelRectTop = Mathf.Max( pixelRectYMin, Mathf.Min( bottomRightScreenPositionY, pixelRectYMax ) );
		float pixelRectWidth = pixelRectRight - pixelRectX;
		float pixelRectHeight = pixelRectTop - pixelRectY;
		Rect newPixelRect = new Rect( pixelRectX, pixelRectY, pixelRectWidth, pixelRectHeight );
		if (newPixelRect != mCam.pixelRect)
		{
			mCam.pixelRect = newPixelRect;
		}

		// カメラのタイプによって
		if (mCam.orthographic)
		{
			// 正射影
			float orthographicSize = pixelRectHeight / sourceCameraPixelRect.height;
			if (mCam.orthographicSize != orthographicSize) {	// 要は　this.transform.localScale.y のこと
				mCam.orthographicSize = orthographicSize;
			}
			// ProjectionMatrixの初期化
			mCam.ResetProjectionMatrix();
			// 縦サイズか横サイズが指定サイズ(カメラ解像度1pixel分以上)あったら
			if(0.1f <= pixelRectWidth
			   && 0.1f <= pixelRectHeight){
				// projection を補正
				var tmpW = (bottomRightScreenPositionX + topLeftScreenPositionX) * 0.5f / pixelRectWidth;
				var tmpH = (bottomRightScreenPositionY + topLeftScreenPositionY) * 0.5f / (bottomRightScreenPositionY - topLeftScreenPositionY);
				var tmpW2 = (pixelRectRight + pixelRectX) * 0.5f/pixelRectWidth;
				var tmpH2 = (pixelRectTop + pixelRectY) * 0.5f/(bottomRightScreenPositionY - topLeftScreenPositionY);
				var tmpSift = new Vector3( 2.0f*(tmpW-tmpW2), 2.0f*(tmpH-tmpH2), 0 );
				Matrix4x4	a = Matrix4x4.TRS( tmpSift, Quaternion.identity, Vector3.one );
				Matrix4x4	b = mCam.projectionMatrix;
				mCam.projectionMatrix = a * b;
			}
		}
		else
		{
			mCam.ResetProjectionMatrix();
			// 縦サイズか横サイズが指定サイズ(カメラ解像度1pixel分以上)あったら
			if(0.1f <= pixelRectWidth
			   && 0.1f <= pixelRectHeight){
				// 表示したい領域の倍率を求める
				var scale = pixelRectHeight/(bottomRightScreenPositionY - topLeftScreenPositionY);
				// projection を補正
				var tmpW = (bottomRightScreenPositionX + topLeftScreenPositionX) * 0.5f / pixelRectWidth;
				var tmpH = (bottomRightScreenPositionY + topLeftScreenPositionY) * 0.5f / (bottomRightScreenPositionY - topLeftScreenPositionY);
				var tmpW2 = (pixelRectRight + pixelRectX) * 0.5f/pixelRectWidth;
				var tmpH2 = (pixelRectTop + pixelRectY) * 0.5f/(bottomRightScreenPositionY - topLeftScreenPositionY);
				var tmpScale = Matrix4x4.Scale(new Vector3(1.0f/scale, 1.0f/scale, 1.0f));
				var tmpSift = Matrix4x4.TRS( new Vector3( 2.0f*(tmpW-tmpW2), 2.0f*(tmpH-tmpH2), 0 ), Quaternion.identity, Vector3.one );
				var tmpProjectionMatrix = mCam.projectionMatrix;
				// The scale is applied after the shift and after the reset projection.
				mCam.projectionMatrix = tmpScale * tmpSift * tmpProjectionMatrix;
			}	
		}
		// Disabling the camera when topLeft is inactive stops it from drawing a stale rectangle.
		mCam.enabled = topLeft.gameObject.activeInHierarchy;
	}
}
