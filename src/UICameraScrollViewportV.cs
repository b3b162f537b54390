/*==============================================================================
	項目：UICameraScrollViewportのエディタでも動くバージョン
==============================================================================*/
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class UICameraScrollViewportV : MonoBehaviour
{
	public Camera	sourceCamera;

	public Transform	topLeft;			// マスクの左上の位置
	public Transform	bottomRight;		// マスクの右下
	public Transform	WindowCenter;		// 元となるウィンドウの位置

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
		
		// ローカル変数の準備
		var topLeftScreenPoint = sourceCamera.WorldToScreenPoint(topLeft.position);
		var bottomRightScreenPoint = sourceCamera.WorldToScreenPoint(bottomRight.position);
		var sourceCameraPixelRect = sourceCamera.pixelRect;
		
		// 画面内のテクスチャ位置を求める
		var pixelRectX = Mathf.Max(sourceCameraPixelRect.xMin, Mathf.Min(topLeftScreenPoint.x, sourceCameraPixelRect.xMax));
		// The vertical bounds are crossed over, just as in the perspective variant, so the
		// rectangle runs from the mask's bottom up to its top.
		var pixelRectY = Mathf.Max(sourceCameraPixelRect.yMin, Mathf.Min(bottomRightScreenPoint.y, sourceCameraPixelRect.yMax));	// 高さは左下
		var pixelRectRight = Mathf.Max(sourceCameraPixelRect.xMin, Mathf.Min(bottomRightScreenPoint.x, sourceCameraPixelRect.xMax));
		var pixelRectTop = Mathf.Max(sourceCameraPixelRect.yMin, Mathf.Min(topLeftScreenPoint.y, sourceCameraPixelRect.yMax));
		var pixelRectWidth = pixelRectRight - pixelRectX;
		var pixelRectHeight = pixelRectTop - pixelRectY;
		var newPixelRect = new Rect(pixelRectX, pixelRectY, pixelRectWidth, pixelRectHeight);
		
		// 表示域を求める
		var orthographicSize = pixelRectHeight / sourceCameraPixelRect.height;
		if (mCam.orthographicSize != orthographicSize) {	// 要は　this.transform.localScale.y のこと
			mCam.orthographicSize = orthographicSize;
		}
		// マスク位置を変更
		if (newPixelRect != mCam.pixelRect)
		{
			// The pixel rectangle is assigned only when it changes, so an unchanged mask leaves
			// the camera alone.
			mCam.pixelRect = newPixelRect;
		}
		// ProjectionMatrixを初期化
		mCam.ResetProjectionMatrix();
		// 縦サイズか横サイズが指定サイズ(カメラ解像度1pixel分以上)あったら
		if(0.1f <= pixelRectWidth && 0.1f <= pixelRectHeight){
			// projection を補正
			var tmpW = (bottomRightScreenPoint.x + topLeftScreenPoint.x) * 0.5f / pixelRectWidth;
			// The vertical terms divide by the unclipped mask height, taken from the top minus the
			// bottom, while the horizontal terms divide by the clipped width.
			var tmpH = (topLeftScreenPoint.y + bottomRightScreenPoint.y) * 0.5f / (topLeftScreenPoint.y - bottomRightScreenPoint.y);
			var tmpW2 = (pixelRectRight + pixelRectX) * 0.5f/pixelRectWidth;
			var tmpH2 = (pixelRectTop + pixelRectY) * 0.5f/(topLeftScreenPoint.y - bottomRightScreenPoint.y);
			// The offset moves the view so that the visible part of a partly off-screen mask keeps
			// showing the same content.
			var tmpSift = new Vector3(2.0f*(tmpW-tmpW2), 2.0f*(tmpH-tmpH2), 0);
			var a = Matrix4x4.TRS(tmpSift, Quaternion.identity, Vector3.one);
			var b = mCam.projectionMatrix;
			mCam.projectionMatrix = a * b;
		}
		// The camera renders only while topLeft's object is active in the hierarchy.
		mCam.enabled = topLeft.gameObject.activeInHierarchy;
	}
}
