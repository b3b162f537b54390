/*
 * Sub-page with a single camera list that is shown with a fixed scroll area of 10 items on
 * page-in. When page-out ends, its scroll area and stock are deleted and it is hidden along with
 * its UI root.
 */
using UnityEngine;

public class NormalVSListView : SubPageContent
{
	[SerializeField] private MyRoomTop m_MyRoomTop;

	[SerializeField] private GameObject m_UIRoot; 
	[SerializeField] private CameraListView m_CameraListView;


	// ---------------------------------------------------------------
	// *** Virtual Function ***
	// ---------------------------------------------------------------
	override public void BeginPageIn(WinMoniker thisMoniker)
	{
		m_UIRoot.SetActive(true);
        m_CameraListView.gameObject.SetActive(true);

        // The item count is a constant 10, not taken from game data.
        m_CameraListView.ResetScrollArea(10);

	}

	override public void EndPageIn(WinMoniker thisMoniker)
	{

	}

	override public void BeginPageOut(WinMoniker thisMoniker)
	{

	}

	override public void EndPageOut(WinMoniker thisMoniker)
	{
		// The scroll area and stock are removed before the list is hidden.
		m_CameraListView.DeleteScrollArea();
        m_CameraListView.DeleteStock();

        m_UIRoot.SetActive(false);
        m_CameraListView.gameObject.SetActive(false);


	}
}
