/*
 * Points a cursor at a hooked tutorial button each frame. It finds a camera that renders the
 * button's layer, converts the button's position to viewport coordinates, then moves and turns a
 * pivot seen by a second camera to match. The object destroys itself once the hook is gone.
 */
using UnityEngine;

public class TutorialCursor : MonoBehaviour
{
	[SerializeField] GameObject m_Pivot;	// 楕円回転軸
	[SerializeField] Camera m_PivotCamera;	// 回転軸基点

	TutorialButtonHook m_Hook = null;

	public void Execute(TutorialButtonHook hook)
	{
		m_Hook = hook;
	}

	void Update()
	{
		if (m_Hook == null)
		{
			Destroy(gameObject);
			return;
		}

		//===== 自身を回転 =====

		// フックしたボタンを検索
		var scene = m_Hook.Widget.GetComponentInParent<UIRoot>();

		// ボタンの親UIにレイヤーの合うカメラゲームオブジェクトがあるかどうか
		Camera camera_r = null;
		foreach (Camera camera in scene.GetComponentsInChildren<Camera>())
		{
			// Picks the first camera whose culling mask contains the button's layer bit; for
			// example, layer 5 tests the value 32.
			if ((camera.cullingMask & (1 << m_Hook.Widget.gameObject.layer)) != 0)
			{
				camera_r = camera;
				break;
			}
		}
		if (camera_r == null)
		{
			return;
		}

		// スクリーン座標↓変換
		var viewportPoint = camera_r.WorldToViewportPoint(m_Hook.transform.position);

		var center = new Vector3(0.5f, 0.5f, 0.0f);
		if ((viewportPoint - center).magnitude < 0.01f)
		{
			// 上を指させたいので調整
			viewportPoint.y += 0.01f;
		}

		// テキストの向きを中心から外向きに調整
		var lookAt = Vector3.Scale(viewportPoint - new Vector3(0.5f, 0.5f, 0.0f), new Vector3(2.0f, 2.0f, 1.0f)).normalized;

		// 回転軸をボタン座標↓移動
		m_Pivot.transform.position = m_PivotCamera.ViewportToWorldPoint(viewportPoint);
		// 回転軸を回転
		m_Pivot.transform.up = lookAt;
	}
}
