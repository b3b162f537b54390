/*
 * Shows the trash area for unit drags. It fades its widgets in while
 * DragDropUnitIcon.s_NowDragging is set and out otherwise, plays scale and rotation tweens while
 * s_InGarbageBox is set, and fades a separate doppelganger widget with s_Doppelganger. The dragged
 * icon calls HitCheck through the static instance on each move to learn whether the touch is over
 * the trash target.
 */
using UnityEngine;

public class DropUnitCanceller : MonoBehaviour {
	public UIWidget target = null;
	public UIWidget targetDoppelganger = null;
	public TweenScale m_ScaleAnimation = null;
	public TweenRotation m_RotationAnimation = null;
	
	static public DropUnitCanceller instance { get; private set; }
	
	UIWidget[] m_UIWidgets;
	Color[] m_WidgetCols;
	float alpha;
	float alphaDoppelganger;

	void Awake()
	{
		instance = this;

		targetDoppelganger.alpha = 0f;

		var uiWidgets = new System.Collections.Generic.List<UIWidget>();
		var widgetCols = new System.Collections.Generic.List<Color>();
		// Saves the non-button widgets; colors are stored, but only alpha is changed later.
		foreach(var widget in gameObject.GetComponentsInChildren<UIWidget>())
		{
			if(null == widget.GetComponent<UIButton>())
			{
				uiWidgets.Add (widget);
				widgetCols.Add(widget.color);
			}
		}
		m_UIWidgets = uiWidgets.ToArray();
		m_WidgetCols = widgetCols.ToArray();
	}
	
	void Start()
	{
		for(int i = 0; i < m_UIWidgets.Length; ++i)
			m_UIWidgets[i].alpha = 0f;
	}
	
	void Update()
	{
		if( CommandModeController.instance != null )
		{
			// While the unit count is at most MAX_ICON, the shared dragging flag is cleared, so
			// the trash area fades out.
			int unitCount = CommandModeController.instance.GetUnitCount();

			int deployCount = CommandModeController.MAX_ICON;
			
			if( unitCount <= deployCount )
				DragDropUnitIcon.s_NowDragging = false;
		}
		if(DragDropUnitIcon.s_NowDragging)
		{
			// Alpha moves 4 per second, so a full fade takes 0.25 s.
			alpha = Mathf.Min(alpha + Time.deltaTime*4, 1f);
		}
		else
		{
			alpha = Mathf.Max(0, alpha - Time.deltaTime*4);
			DragDropUnitIcon.s_Doppelganger = false;
		}
		if(DragDropUnitIcon.s_Doppelganger)
		{
			alphaDoppelganger = Mathf.Min(alphaDoppelganger + Time.deltaTime*4, 1f);
		}
		else
		{
			alphaDoppelganger = Mathf.Max(0, alphaDoppelganger - Time.deltaTime*4);
		}
		if(DragDropUnitIcon.s_InGarbageBox)
		{
			m_ScaleAnimation.enabled = true;
			m_RotationAnimation.enabled = true;
		}
		else
		{
			m_ScaleAnimation.enabled = false;
			m_RotationAnimation.enabled = false;
		}
		for(int i = 0; i < m_UIWidgets.Length; ++i)
		{
			if(m_UIWidgets[i].alpha != alpha)
				m_UIWidgets[i].alpha = alpha;
		}
		targetDoppelganger.alpha = alphaDoppelganger;
	}
	public bool HitCheck()
	{
		// No hit is reported until the trash area has fully faded in.
		if(alpha < 1) return false;

		Vector3[] corners = target.worldCorners;
		// Projects the touch onto the plane of the target widget and treats its first and third
		// world corners as the rectangle's minimum and maximum.
		var plane = new Plane(corners[0], corners[1], corners[3]);
		UICamera uiCamera = gameObject.GetComponentInParent<UICamera>();
		Ray ray = uiCamera.cachedCamera.ScreenPointToRay( UICamera.currentTouch.pos );
		float raycastDistance;
		if (plane.Raycast(ray, out raycastDistance))
		{
			Vector3 worldHit = ray.GetPoint(raycastDistance);
			if( ( corners[0].x <= worldHit.x && corners[0].y <= worldHit.y ) &&
			   ( worldHit.x <= corners[2].x && worldHit.y <= corners[2].y ) )
				return true;
		}
		return false;
	}
}
