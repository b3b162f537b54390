/*
 * A picture book row that shows up to five unit collection icons, taking entries index*5 through
 * index*5+4 from MenuGameData.UnitCollectionIDs. Awake collects the drag cameras and the
 * non-button widgets once. SetContent connects the drag cameras to the owner's draggable camera,
 * then fills or hides each icon. A click records the focused master unit ID and then notifies the
 * owner's message target.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitPicturebookContent : CameraListViewContent
{
	#region Member variables.
	[SerializeField]
	private List<PicturebookIcon>	_PicturebookIconList;

	private CameraListView			m_Owner;
	private int						m_Index;
	private UIDragCamera2[]			m_DragCamera2s;
	private UIWidget[]				m_UIWidgets;
	/// <summary>
	/// Number of icons per row, which is also the step between rows in the collection list.
	/// </summary>
	private int						_HorizontalCount = 5;
	#endregion

	#region Properties.
	/// <summary>
	/// Owner of content.
	/// </summary>
	public CameraListView Owner
	{
		get { return m_Owner; }
	}

	/// <summary>
	/// Owner of content index.
	/// </summary>
	public int Index
	{
		get { return m_Index; }
	}
	#endregion

	#region Methods.

	/// <summary>
	/// The awake.
	/// </summary>
	void Awake()
	{
		m_DragCamera2s = this.gameObject.GetComponentsInChildren<UIDragCamera2>();

		List<UIWidget> widgetList = new List<UIWidget>();
		List<Color> colorList = new List<Color>();
		List<int> depthList = new List<int> ();
		// Widgets on objects that carry a UIButton are left out of m_UIWidgets, so DelpthOffset
		// never shifts buttons.
		foreach (UIWidget widget in this.gameObject.GetComponentsInChildren<UIWidget>()) {
			if (null != widget.GetComponent<UIButton>()) {
				continue;
			}
			widgetList.Add(widget);
			colorList.Add(widget.color);
			depthList.Add (widget.depth);
		}
		m_UIWidgets = widgetList.ToArray();
	}

	/// <summary>
	/// 全てのDepthをいじる.
	/// </summary>
	/// <param name="d">offset.</param>
	public void DelpthOffset(int d)
	{
		// Adds d to the depth of each collected widget; Awake must have filled m_UIWidgets first.
		for( var i = 0 ; i < m_UIWidgets.Length ; ++i ) {
			m_UIWidgets[i].depth = m_UIWidgets[i].depth + d; }
	}
	/// <summary>
	/// Set the content.
	/// </summary>
	/// <param name="owner">Owner.</param>
	/// <param name="index">Owner list index.</param>
	public override void SetContent(CameraListView owner, int index)
	{
		m_Owner = owner;
		m_Index = index;

		for (int i = 0; i < (m_DragCamera2s == null ? 0 : m_DragCamera2s.Length); ++i)
		{
			m_DragCamera2s[i].draggableCamera = owner.draggableCamera;
		}

		for (int i = 0; i < _HorizontalCount; ++i)
		{
			// Example: row 2 covers entries 10 to 14. Icons past the end of the list are hidden,
			// so the last row may be partly filled.
			int contentIndex = index * _HorizontalCount + i;
			if (MenuGameData.GetInstance().UnitCollectionIDs.Count <= contentIndex)
			{
				_PicturebookIconList[i].gameObject.SetActive(false);
				continue;
			}

			UnitCollection unit = MenuGameData.GetInstance().UnitCollectionIDs[contentIndex];
			MstUnit.Param mstUnitParam = MstUnit.instance.Search(unit.mst_unit_id);

			_PicturebookIconList[i].Set(mstUnitParam, unit.category, this.gameObject);
			_PicturebookIconList[i].gameObject.SetActive(true);
		}
	}
	#endregion

	public void OnPicturebookIconClick(PicturebookIcon icon)
	{
		// Resets FocusUnitID to 0 and records the clicked icon's master unit id, so receivers of
		// the message can read both from MenuGameData.
		MenuGameData.GetInstance().FocusUnitID = 0;
		MenuGameData.GetInstance().ForcusMasterUnitID = icon.MasterUnitParam.id;
		if (m_Owner != null)
		{
			m_Owner.MessageTarget.SendMessage("OnPicturebookIconClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}

}
