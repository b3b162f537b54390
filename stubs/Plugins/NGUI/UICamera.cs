// Stand-in for NGUI: UICamera (event state; there is no input device here) and the drag components.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification { None, Always, BasedOnDelta }

	public class MouseOrTouch
	{
		public Vector2 pos;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	static public BetterList<UICamera> list = new BetterList<UICamera>();
	// Set while an event is delivered (by whoever delivers it); null otherwise.
	static public MouseOrTouch currentTouch;
	static public int currentTouchID = -1;
	static public GameObject fallThrough;
	static Camera mCurrentCamera;

	public bool useMouse = true;
	public bool useTouch = true;
	Camera mCam;

	// The camera of the last event, or else the first enabled UI camera's.
	static public Camera currentCamera
	{
		get { return mCurrentCamera != null ? mCurrentCamera : (list.size > 0 ? list[0].cachedCamera : null); }
		set { mCurrentCamera = value; }
	}

	public Camera cachedCamera
	{
		get { if (mCam == null) mCam = GetComponent<Camera>(); return mCam; }
	}

	// Whether a UI collider lies under the screen position; nothing is hit with no input device.
	static public bool Raycast(Vector3 inPos) { return false; }

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	void OnDisable() { list.Remove(this); }
}

public class UIDragObject : MonoBehaviour
{
	public enum DragEffect { None, Momentum, MomentumAndSpring }

	public Transform target;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;

	/// <summary>
	/// dragEffect is ignored in this stub, and the target moves by the scaled delta with no
	/// momentum or spring, unlike NGUI.
	/// </summary>
	void OnDrag(Vector2 delta)
	{
		if (!enabled || target == null) return;
		UIRoot root = NGUITools.FindInParents<UIRoot>(target);
		target.localPosition += (Vector3)(delta * (root != null ? root.pixelSizeAdjustment : 1f));
	}
}

public class UIDraggableCamera : MonoBehaviour
{
	public Vector2 scale = Vector2.one;

	public void Drag(Vector2 delta)
	{
		transform.localPosition -= new Vector3(delta.x * scale.x, delta.y * scale.y, 0f);
	}
}

public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;

	void OnDrag(Vector2 delta)
	{
		if (enabled && draggableCamera != null) draggableCamera.Drag(delta);
	}
}

/// <summary>
/// Empty in this stub, unlike NGUI, where it passes its object's drags on to a UIScrollView.
/// </summary>
public class UIDragScrollView : MonoBehaviour
{
}

public class UIDragDropRoot : MonoBehaviour
{
	static public Transform root;

	void OnEnable() { root = transform; }
	void OnDisable() { if (root == transform) root = null; }
}

// A dragged item: lifted under UIDragDropRoot while dragged, put back on release.
public class UIDragDropItem : MonoBehaviour
{
	static public List<UIDragDropItem> draggedItems = new List<UIDragDropItem>();

	/// <summary>
	/// Ignored in this stub, which always drags the item itself, unlike NGUI, which can drag a
	/// clone.
	/// </summary>
	public bool cloneOnDrag = false;
	public float pressAndHoldDelay = 1f;
	public bool interactable = true;

	[NonSerialized] protected Transform mTrans;
	[NonSerialized] protected Transform mParent;
	[NonSerialized] protected Collider mCollider;
	[NonSerialized] protected Collider2D mCollider2D;
	[NonSerialized] protected UIButton mButton;
	[NonSerialized] protected UIRoot mRoot;
	[NonSerialized] protected UIGrid mGrid;
	[NonSerialized] protected UITable mTable;
	[NonSerialized] protected float mDragStartTime = 0f;
	[NonSerialized] protected UIDragScrollView mDragScrollView = null;
	[NonSerialized] protected bool mPressed = false;
	[NonSerialized] protected bool mDragging = false;
	[NonSerialized] protected UICamera.MouseOrTouch mTouch;

	protected virtual void Awake()
	{
		mTrans = transform;
		mCollider = GetComponent<Collider>();
		mCollider2D = GetComponent<Collider2D>();
		mButton = GetComponent<UIButton>();
		mDragScrollView = GetComponent<UIDragScrollView>();
	}

	protected virtual void Start()
	{
		mParent = mTrans.parent;
		mRoot = NGUITools.FindInParents<UIRoot>(mParent);
		mGrid = NGUITools.FindInParents<UIGrid>(mParent);
		mTable = NGUITools.FindInParents<UITable>(mParent);
	}

	void OnPress(bool isPressed)
	{
		if (!interactable) return;
		mPressed = isPressed;
		mTouch = isPressed ? UICamera.currentTouch : null;
		if (isPressed) mDragStartTime = RealTime.time + pressAndHoldDelay;
	}

	void OnDrag(Vector2 delta)
	{
		if (!interactable || !mPressed) return;
		if (mDragging) OnDragDropMove(delta * (mRoot != null ? mRoot.pixelSizeAdjustment : 1f));
		else if (RealTime.time >= mDragStartTime)
		{
			mDragging = true;
			OnDragDropStart();
		}
	}

	void OnDragEnd()
	{
		if (!mDragging) return;
		mDragging = false;
		// This stub passes no surface, so the item always goes back to its first parent, unlike
		// NGUI, which passes the hovered object so that a drop container can take the item.
		OnDragDropRelease(null);
	}

	protected virtual void OnDragDropStart()
	{
		if (!draggedItems.Contains(this)) draggedItems.Add(this);
		if (mButton != null) mButton.isEnabled = false;
		else if (mCollider != null) mCollider.enabled = false;
		else if (mCollider2D != null) mCollider2D.enabled = false;
		if (mDragScrollView != null) mDragScrollView.enabled = false;
		if (UIDragDropRoot.root != null) mTrans.parent = UIDragDropRoot.root;
		NGUITools.MarkParentAsChanged(gameObject);
	}

	protected virtual void OnDragDropMove(Vector2 delta)
	{
		mTrans.localPosition += (Vector3)delta;
	}

	protected virtual void OnDragDropRelease(GameObject surface)
	{
		if (mButton != null) mButton.isEnabled = true;
		else if (mCollider != null) mCollider.enabled = true;
		else if (mCollider2D != null) mCollider2D.enabled = true;
		if (mDragScrollView != null) mDragScrollView.enabled = true;
		mTrans.parent = mParent;
		if (mGrid != null) mGrid.repositionNow = true;
		if (mTable != null) mTable.repositionNow = true;
		NGUITools.MarkParentAsChanged(gameObject);
		OnDragDropEnd();
	}

	protected virtual void OnDragDropEnd()
	{
		draggedItems.Remove(this);
	}
}
