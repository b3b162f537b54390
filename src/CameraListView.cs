/*
 * Virtualizes a vertical scrolling list so that only the rows in view hold a content object. It
 * keeps one CameraDragPanel record per row, each with a vertical band, and a stock of hidden
 * content objects for reuse. ResetScrollArea sizes the rows and makes this object the camera's
 * updateNotify target. OnUIDraggableCamera2Update then checks which bands overlap the camera view.
 * It attaches content to rows that come into view, taking it from the stock or the prefab, and
 * moves content from rows that leave view back to the stock. CameraListViewContent subclasses fill
 * each row through SetContent with the row index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraListView : MonoBehaviour
{
	[SerializeField] private GameObject m_MessageTarget;
	[SerializeField] private GameObject m_LinkRoot;

	[SerializeField] private UIDraggableCamera2 m_DraggableCamera;
	[SerializeField] private CameraDragFrame m_CameraDragFrame;

	[SerializeField] private GameObject m_StockRoot;
	[SerializeField] private GameObject m_PanelContentPrefb;

	/// <summary>
	/// Header, footer and panel sizes go to the drag frame; m_PanelHeight also sets each row's band
	/// and content position.
	/// </summary>
	[SerializeField] private int m_HeaderHeight = 100;
	[SerializeField] private int m_FooterHeight = 100;
	[SerializeField] private int m_PanelWidth = 100;
	[SerializeField] private int m_PanelHeight = 100;

	/// <summary>
	/// One record per row index; a row's content is null while it is out of view.
	/// </summary>
	private List<CameraDragPanel> m_Lists = new List<CameraDragPanel>();
	/// <summary>
	/// Hidden content objects waiting for reuse, parented under m_StockRoot.
	/// </summary>
	private List<GameObject> m_Stock = new List<GameObject>();

	public GameObject MessageTarget { get { return m_MessageTarget; } }
	public UIDraggableCamera2 draggableCamera { get { return m_DraggableCamera; } }
	public List<CameraDragPanel> lists { get { return m_Lists; } }

	/// <summary>
	/// Hides the row's content, moves it under the stock root and into m_Stock, and clears the
	/// row's reference; nothing happens when the row has no content.
	/// </summary>
	void UnlinkContent(CameraDragPanel sender)
	{
		if (sender.content != null)
		{
			sender.content.SetActive(false);
			sender.content.transform.parent = m_StockRoot.transform;
			m_Stock.Add(sender.content);
			sender.content = null;
		}
	}

	/// <summary>
	/// Rows from len upward give their content to the stock and are then removed. New rows start
	/// inactive with no content and a band centred on -m_PanelHeight*i; with a height of 100, row 2
	/// spans -250 to -150.
	/// </summary>
	public void ResetScrollArea(int len)
	{
		m_DraggableCamera.updateNotify = this.gameObject;
		m_CameraDragFrame.ResetDragFrame(m_DraggableCamera, m_PanelWidth, m_HeaderHeight, m_PanelHeight, len, m_FooterHeight);

		// This must run before RemoveRange, or the removed rows' content objects would never reach
		// the stock.
		for (int i = len; i < m_Lists.Count; ++i)
		{
			UnlinkContent(m_Lists[i]);
		}

		if (len < m_Lists.Count)
		{
			m_Lists.RemoveRange(len, m_Lists.Count - len);
		}

		for (int i = m_Lists.Count; i < len; ++i)
		{
			CameraDragPanel cdp = new CameraDragPanel();
			cdp.active = false;
			cdp.miny = -m_PanelHeight * (i + 0.5f);
			cdp.maxy = -m_PanelHeight * (i - 0.5f);
			cdp.content = null;
			m_Lists.Add(cdp);
		}

		m_DraggableCamera.ResetPosition();
	}

	public void ResetScrollPosition()
	{
		m_DraggableCamera.transform.localPosition = Vector3.zero;
		m_DraggableCamera.ResetPosition();
	}

	public void ResetVerticalScrollBar(float value)
	{
		m_DraggableCamera.verticalScrollBar.value = value;
	}

	/// <summary>
	/// Destroys the content of every row and empties the row list; the stock is left for
	/// DeleteStock.
	/// </summary>
	public void DeleteScrollArea()
	{
		for (int i = 0; i < m_Lists.Count; ++i)
		{
			GameObject.Destroy(m_Lists[i].content);
		}
		m_Lists.Clear();
	}

	public void DeleteStock()
	{
		for (int i = 0; i < m_Stock.Count; ++i)
		{
			GameObject.Destroy(m_Stock[i]);
		}
		m_Stock.Clear();
	}

	/// <summary>
	/// Refreshes each visible row in place. This relies on every active row holding a content
	/// object.
	/// </summary>
	public void ContentUpdate()
	{
		for (int i = 0; i < m_Lists.Count;++i)
		{
			if (m_Lists[i].active)
			{
				CameraListViewContent cameraListViewContent = m_Lists[i].content.GetComponent<CameraListViewContent>();

				cameraListViewContent.SetContent(this, i);
			}
		}
	}

	void OnUIDraggableCamera2Update()
	{
		Camera cr = m_DraggableCamera.targetCamera;

		// Stops when there is no camera, or when its viewport is under one pixel wide or high.
		if (cr == null || cr.rect.width * Screen.width < 1f || cr.rect.height * Screen.height < 1f) { return; }

		//表示最適化
		Vector3 min = new Vector3((cr.rect.xMin) * Screen.width, (cr.rect.yMin) * Screen.height, 0);
		// The viewport corners go from screen to world to m_LinkRoot local space, so their y
		// values compare directly with each row's miny and maxy.
		Vector3 max = new Vector3((cr.rect.xMax) * Screen.width, (cr.rect.yMax) * Screen.height, 0);
		min = cr.ScreenToWorldPoint(min);
		max = cr.ScreenToWorldPoint(max);

		Matrix4x4 reverse = m_LinkRoot.transform.worldToLocalMatrix;

		min = reverse.MultiplyPoint(min);
		max = m_LinkRoot.transform.worldToLocalMatrix.MultiplyPoint(max);


		for (int i = 0; i < m_Lists.Count;++i )
		{
			// A row is visible when its band overlaps the span from min.y to max.y.
			bool active = (min.y < m_Lists[i].maxy && m_Lists[i].miny < max.y);

			// A row whose content holds the current drag sender stays active even off-screen, so
			// it is not stocked in the middle of a drag.
			if ( !active && m_DraggableCamera.dragSender != null && m_Lists[i].content != null)
			{
				active = m_DraggableCamera.dragSender.transform.IsChildOf(m_Lists[i].content.transform);
			}


			if (m_Lists[i].active != active)
			{
				m_Lists[i].active = active;

				if (active)
				{
					if (m_Lists[i].content == null)
					{
						GameObject obj;

						// Reuses the most recently stocked object first, and instantiates the
						// prefab only when the stock is empty.
						if (m_Stock.Count == 0)
						{
							obj = GameObject.Instantiate(m_PanelContentPrefb);
						}
						else
						{
							obj = m_Stock[m_Stock.Count - 1];
							m_Stock.RemoveAt(m_Stock.Count - 1);
						}
						obj.SetActive(true);
						CameraListViewContent cameraListViewContent = obj.GetComponent<CameraListViewContent>();

						cameraListViewContent.SetContent(this, i);
						obj.transform.parent = m_LinkRoot.transform;

						// Places the content at the centre of its band. Scale and rotation are
						// reset because setting the parent keeps the world transform.
						obj.transform.localPosition = new Vector3(0f, -m_PanelHeight * i, 0f);
						obj.transform.localScale = Vector3.one;
						obj.transform.localRotation = Quaternion.identity;

						m_Lists[i].content = obj;
					}
				}
				else
				{
					UnlinkContent(m_Lists[i]);
				}
			}
		}
	}
}

/// <summary>
/// Base class for row content; the list calls SetContent when a row becomes visible and from
/// ContentUpdate.
/// </summary>
public abstract class CameraListViewContent : MonoBehaviour
{
	public abstract void SetContent(CameraListView owner, int index);
}
