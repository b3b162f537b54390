// Stand-in for NGUI: layout components (UIGrid, UITable, UIScrollView, UICenterOnChild, UIRoot, UIAnchor).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public bool repositionNow = false;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	// Places the active children in one row, a cell of 200 units apart.
	public void Reposition()
	{
		repositionNow = false;
		Transform t = transform;
		int x = 0;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform c = t.GetChild(i);
			if (c.gameObject.activeSelf) c.localPosition = new Vector3(x++ * 200f, 0f, c.localPosition.z);
		}
	}
}

public class UITable : MonoBehaviour
{
	public bool repositionNow = false;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	// Stacks the children by their widgets' bounds in one row, left to right.
	public void Reposition()
	{
		repositionNow = false;
		Transform t = transform;
		float x = 0f;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform c = t.GetChild(i);
			if (!c.gameObject.activeSelf) continue;
			Bounds b;
			if (!NGUIMath.RelativeWidgetBounds(c, c, out b)) b = new Bounds();
			Vector3 s = c.localScale;
			Vector3 min = Vector3.Scale(b.min, s), max = Vector3.Scale(b.max, s);
			c.localPosition = new Vector3(x - min.x, -max.y, c.localPosition.z);
			x += max.x - min.x;
		}
	}
}

// Scrolls its panel's content by moving the panel and counter-moving the clip offset; the scroll bars follow.
public class UIScrollView : MonoBehaviour
{
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	bool mIgnoreBars;

	// No pointer drags the view here.
	public bool isDragging { get { return false; } }

	UIPanel panel { get { return GetComponent<UIPanel>(); } }

	void Start() { UpdateScrollbars(); }

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null) p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
		UpdateScrollbars();
	}

	// Content bounds and the clipped area's centre and half size, in the panel's space.
	bool GetArea(out Bounds b, out Vector2 center, out Vector2 half)
	{
		UIPanel p = panel;
		center = half = Vector2.zero;
		if (p == null || !NGUIMath.RelativeWidgetBounds(transform, transform, out b)) { b = new Bounds(); return false; }
		half = new Vector2(p.baseClipRegion.z * 0.5f, p.baseClipRegion.w * 0.5f);
		center = new Vector2(p.baseClipRegion.x, p.baseClipRegion.y) + p.clipOffset;
		return true;
	}

	// 0,0 shows the content's top-left corner, 1,1 its bottom-right.
	public void SetDragAmount(float x, float y)
	{
		Bounds b;
		Vector2 center, half;
		if (!GetArea(out b, out center, out half)) return;
		float cx = b.size.x > half.x * 2f ? Mathf.Lerp(b.min.x + half.x, b.max.x - half.x, x) : center.x;
		float cy = b.size.y > half.y * 2f ? Mathf.Lerp(b.max.y - half.y, b.min.y + half.y, y) : b.max.y - half.y;
		MoveRelative(new Vector3(center.x - cx, center.y - cy, 0f));
	}

	public void ResetPosition() { SetDragAmount(0f, 0f); }

	public void OnScrollBar()
	{
		if (mIgnoreBars) return;
		SetDragAmount(horizontalScrollBar != null ? horizontalScrollBar.value : 0f,
			verticalScrollBar != null ? verticalScrollBar.value : 0f);
	}

	void UpdateScrollbars()
	{
		Bounds b;
		Vector2 center, half;
		if (mIgnoreBars || !GetArea(out b, out center, out half)) return;
		mIgnoreBars = true;
		try
		{
			float w = b.size.x - half.x * 2f, h = b.size.y - half.y * 2f;
			if (horizontalScrollBar != null) horizontalScrollBar.value = w > 0f ? (center.x - half.x - b.min.x) / w : 0f;
			if (verticalScrollBar != null) verticalScrollBar.value = h > 0f ? (b.max.y - center.y - half.y) / h : 0f;
		}
		finally { mIgnoreBars = false; }
	}
}

// Springs the scroll view so a child sits at the centre of the clipped area.
public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	// With null, the child closest to the centre is chosen.
	public void CenterOn(Transform target)
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (panel == null) return;
		Transform pt = panel.transform;
		Vector3 center = new Vector3(panel.baseClipRegion.x + panel.clipOffset.x, panel.baseClipRegion.y + panel.clipOffset.y, 0f);
		if (target == null)
		{
			float best = float.MaxValue;
			Transform t = transform;
			for (int i = 0; i < t.childCount; ++i)
			{
				Transform c = t.GetChild(i);
				if (!c.gameObject.activeInHierarchy) continue;
				Vector3 d = pt.InverseTransformPoint(c.position) - center;
				d.z = 0f;
				if (d.sqrMagnitude < best)
				{
					best = d.sqrMagnitude;
					target = c;
				}
			}
			if (target == null) return;
		}
		mCenteredObject = target.gameObject;
		Vector3 offset = pt.InverseTransformPoint(target.position) - center;
		offset.z = 0f;
		SpringPanel.Begin(panel.gameObject, pt.localPosition - offset, springStrength);
	}
}

// Scales the UI so that manualHeight units fill the screen's height.
public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	public float pixelSizeAdjustment
	{
		get { return Screen.height > 0 ? (float)manualHeight / Screen.height : 1f; }
	}

	void Update()
	{
		if (manualHeight <= 0) return;
		float s = 2f / manualHeight;
		transform.localScale = new Vector3(s, s, s);
	}
}

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }
}
