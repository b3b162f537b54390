// Stand-in for NGUI: UIWidget (a sized, coloured UI element), UIPanel (its container) and UIDrawCall (a panel's batch per material).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] int mDepth = 0;
	[NonSerialized] protected Vector4 mDrawRegion = new Vector4(0f, 0f, 1f, 1f);
	public bool autoResizeBoxCollider = false;
	[NonSerialized] public bool forceVisible = false;
	[NonSerialized] public UIDrawCall drawCall;
	UIPanel mPanel;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
				if (mPanel != null) mPanel.AddWidget(this);
			}
			return mPanel;
		}
	}

	public Color color
	{
		get { return mColor; }
		set { if (mColor != value) { mColor = value; MarkAsChanged(); } }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { if (mColor.a != value) { mColor.a = value; MarkAsChanged(); } }
	}

	// Alpha with the panels' alpha applied.
	public float finalAlpha
	{
		get { UIPanel p = panel; return p != null ? mColor.a * p.finalAlpha : mColor.a; }
	}

	public int width
	{
		get { return mWidth; }
		set { SetDimensions(value, mHeight); }
	}

	public int height
	{
		get { return mHeight; }
		set { SetDimensions(mWidth, value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { if (mDepth != value) { mDepth = value; if (mPanel != null) mPanel.SetDirty(); } }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { if (mPivot != value) { mPivot = value; MarkAsChanged(); } }
	}

	// 0..1 position of the pivot within the rectangle (x from the left, y from the bottom).
	public Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	// Corners in the transform's space: bottom-left, top-left, top-right, bottom-right.
	Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			for (int i = 0; i < 4; ++i) c[i] = transform.TransformPoint(c[i]);
			return c;
		}
	}

	public virtual Vector4 drawingDimensions
	{
		get
		{
			Vector3[] c = localCorners;
			float x0 = c[0].x, y0 = c[0].y, x1 = c[2].x, y1 = c[2].y;
			return new Vector4(Mathf.Lerp(x0, x1, mDrawRegion.x), Mathf.Lerp(y0, y1, mDrawRegion.y),
				Mathf.Lerp(x0, x1, mDrawRegion.z), Mathf.Lerp(y0, y1, mDrawRegion.w));
		}
	}

	public virtual Material material
	{
		get { return null; }
		set { throw new NotImplementedException(GetType() + " has no material setter"); }
	}

	public virtual Texture mainTexture
	{
		get { Material mat = material; return mat != null ? mat.mainTexture : null; }
		set { throw new NotImplementedException(GetType() + " has no mainTexture setter"); }
	}

	public virtual Shader shader
	{
		get { Material mat = material; return mat != null ? mat.shader : null; }
		set { throw new NotImplementedException(GetType() + " has no shader setter"); }
	}

	public void SetDimensions(int w, int h)
	{
		if (mWidth == w && mHeight == h) return;
		mWidth = w;
		mHeight = h;
		if (autoResizeBoxCollider) ResizeCollider();
		MarkAsChanged();
	}

	// Fits a BoxCollider on this object to the widget's rectangle.
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		Vector3[] c = localCorners;
		box.center = new Vector3((c[0].x + c[2].x) * 0.5f, (c[0].y + c[2].y) * 0.5f, box.center.z);
		box.size = new Vector3(mWidth, mHeight, box.size.z);
	}

	// Marks the panel for a rebuild, joining the closest panel if the widget has left its own.
	public virtual void MarkAsChanged()
	{
		UIPanel p = panel;
		if (p != null) p.SetDirty();
	}

	public void RemoveFromPanel()
	{
		if (mPanel != null) mPanel.RemoveWidget(this);
		mPanel = null;
		drawCall = null;
	}

	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
	}

	public void Update()
	{
		if (mPanel == null && panel == null) return;
		OnUpdate();
	}

	protected virtual void OnUpdate() { }

	public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols) { }

	void OnDisable() { RemoveFromPanel(); }
}

/// <summary>
/// A plain object with no mesh or renderer, whereas NGUI's UIDrawCall is a MonoBehaviour that owns
/// and draws the batch's mesh.
/// </summary>
public class UIDrawCall
{
	public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }

	public Material baseMaterial;
	public Material dynamicMaterial;
	public int renderQueue;
}

public class UIPanel : MonoBehaviour
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public Vector4 baseClipRegion = Vector4.zero;
	public Vector2 clipOffset = Vector2.zero;
	const int startingRenderQueue = 3000;
	[NonSerialized] public List<UIDrawCall> drawCalls = new List<UIDrawCall>();
	List<UIWidget> mWidgets = new List<UIWidget>();
	bool mDirty = true;

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	internal float finalAlpha
	{
		get
		{
			Transform p = transform.parent;
			UIPanel parent = p != null ? NGUITools.FindInParents<UIPanel>(p) : null;
			return parent != null ? mAlpha * parent.finalAlpha : mAlpha;
		}
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	internal void AddWidget(UIWidget w)
	{
		if (!mWidgets.Contains(w)) mWidgets.Add(w);
		mDirty = true;
	}

	internal void RemoveWidget(UIWidget w)
	{
		if (mWidgets.Remove(w)) mDirty = true;
	}

	public void SetDirty() { mDirty = true; }

	public void Refresh()
	{
		mDirty = true;
		LateUpdate();
	}

	// Batches the enabled widgets, in depth order, into one draw call per run of the same material.
	void LateUpdate()
	{
		// No geometry is built here: the widgets' OnFill is never called and the clipping settings
		// go unused, whereas NGUI fills each draw call's mesh from its widgets and clips it.
		if (!mDirty) return;
		mDirty = false;
		mWidgets.RemoveAll(w => w == null);
		List<UIWidget> list = mWidgets.Where(w => w.enabled && w.gameObject.activeInHierarchy).OrderBy(w => w.depth).ToList();
		List<UIDrawCall> old = drawCalls;
		drawCalls = new List<UIDrawCall>();
		UIDrawCall dc = null;
		foreach (UIWidget w in list)
		{
			Material mat = w.material;
			if (mat == null) { w.drawCall = null; continue; }
			if (dc == null || dc.baseMaterial != mat)
			{
				dc = old.Find(d => d.baseMaterial == mat && !drawCalls.Contains(d));
				if (dc == null) dc = new UIDrawCall { baseMaterial = mat, dynamicMaterial = new Material(mat) };
				dc.renderQueue = startingRenderQueue + drawCalls.Count;
				drawCalls.Add(dc);
			}
			w.drawCall = dc;
		}
	}
}
