/*
 * Shows a unit's full illustration in a viewer that can be dragged, pinched to zoom and tapped to
 * reset. Open resets the transform root, requests the image and shows the object. Gesture handlers
 * are registered only while the object is enabled. Close or destruction drops the image and the
 * pending load callback.
 */
using UnityEngine;

public class UnitCardFullView : MonoBehaviour
{
	[SerializeField]
	private GameObject	_TransRoot; // スケーリング・移動用トランスフォーム
	[SerializeField]
	private UIIcon			_CardIllust;
	
	private float _ScaleValue = 1.0f;
	
	public UnitCardFullView ()
	{
	}
	
	public void Open(Unit unit)
	{
		MstUnit.Param param = MstUnit.instance.Search(unit.mst_id);
		
		_TransRoot.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		_TransRoot.transform.localPosition = Vector3.zero;
		
		// A model number of 0 falls back to the master record's own id.
		IconManager.GetInstance().LoadFull(ResourceNames.ModelFull(param.model != 0 ? param.model : param.id), string.Empty, OnLoadCardIllust);

		gameObject.SetActive(true);
	}
	
	public void Close()
	{
		Clear();
		gameObject.SetActive(false);
	}
	
	private void Clear()
	{
		if(_CardIllust != null)
		{
			_CardIllust.IconDataRef = null;
		}
		// Unlinking keeps a load that finishes later from setting the image after closing.
		IconManager.GetInstance().DelegateUnlink(OnLoadCardIllust);
	}
	
	private void OnDestroy()
	{
		Clear();
	}

	private void OnLoadCardIllust(IconDataRef icon)
	{
		if(icon != null)
		{
			_CardIllust.IconDataRef = icon;
		}
	}
	
	void OnEnable()
	{
		FingerGestures.OnTap += FingerGestures_OnDoubleTap;
		FingerGestures.OnPinchMove += FingerGestures_OnPinchMove;
		FingerGestures.OnDragMove += FingerGestures_OnDragMove;
	}

	void OnDisable()
	{
		FingerGestures.OnTap -= FingerGestures_OnDoubleTap;
		FingerGestures.OnPinchMove -= FingerGestures_OnPinchMove;
		FingerGestures.OnDragMove -= FingerGestures_OnDragMove;
	}
	
	void FingerGestures_OnDoubleTap (Vector2 fingerPos)
	{
		TweenPosition.Begin (_TransRoot, 0.1f, Vector3.zero);
		TweenScale.Begin (_TransRoot, 0.1f, Vector3.one);
	}
	
	void FingerGestures_OnDragMove (Vector2 fingerPos, Vector2 delta)
	{
		Vector3 pos = _TransRoot.transform.localPosition + new Vector3 (delta.x, delta.y, 0);
		
		// Position stays within ±160 in x and ±240 in y; at x 150, a drag of 20 stops at 160.
		if (pos.x > 160f) {
			pos.x = 160f;
		} else if (pos.x < -160f) {
			pos.x = -160f;
		}
		
		if (pos.y > 240f) {
			pos.y = 240f;
		} else if (pos.y < -240f) {
			pos.y = -240f;
		}
		
		_TransRoot.transform.localPosition = pos;
	}
	
	void FingerGestures_OnPinchMove (Vector2 fingerPos1, Vector2 fingerPos2, float delta)
	{
		// Only the sign of delta matters, and 0 counts as shrinking; from 1.0 the scale goes 0.9,
		// 0.8, 0.7 and then stops, because each check comes before its step.
		if (delta > 0) {
			// 拡大
			if (_ScaleValue < 1.5f) {
				_ScaleValue += 0.1f;
			}
		} else {
			// 縮小
			if (_ScaleValue > 0.75f) {
				_ScaleValue -= 0.1f;
			}
		}
		
		_TransRoot.transform.localScale = new Vector3(_ScaleValue, _ScaleValue, 1);
	}

}
