/*
 * Sizes a drag frame widget to cover a header, a stack of equal-height panels and a footer, and
 * attaches it to the given draggable camera. It then matches any box collider to the widget and
 * shifts the frame so the first panel sits in place.
 */
using UnityEngine;

public class CameraDragPanel
{
	public bool active;	//表示（遷移）中はfalse
	public float miny;
	public float maxy;
	public GameObject content;
}

public class CameraDragFrame : MonoBehaviour {
	[SerializeField]
	UIWidget		m_UIWidget;
	[SerializeField]
	UIDragCamera2	m_UIDragCamera2;

	[SerializeField]
	private bool	_ActiveWidth = true;
	[SerializeField]
	private bool	_ActiveHeight = true;

	public void ResetDragFrame(UIDraggableCamera2 draggableCamera, int width, int headerHeight, int panelHeight, int panelCount, int footerHeight )
	{
		m_UIDragCamera2.draggableCamera = draggableCamera;
		if(_ActiveWidth) m_UIWidget.width = width;
		// Height is the header plus every panel plus the footer. For example, a header of 100,
		// three panels of 200 and a footer of 50 give 750. When _ActiveHeight is off, the widget
		// keeps its current height, and the collider and offset below use that value.
		if(_ActiveHeight) m_UIWidget.height = headerHeight + panelHeight * panelCount + footerHeight;
		var box = gameObject.GetComponent<Collider>() as BoxCollider;
		if (box != null)
		{
			box.size = new Vector3( m_UIWidget.width, m_UIWidget.height, 1 );
		}
		// With the 750 example and panelHeight 200, this is -((750 - 200) / 2 - 100) = -175. The
		// division is on ints, so odd differences round toward zero.
		transform.localPosition = new Vector3( 0, - ((m_UIWidget.height - panelHeight)/2 - headerHeight), 0 );
	}
}
