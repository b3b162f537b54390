/*
 * Shows the friend list UI sized to the current friend ID count and forwards tab clicks to
 * MyRoomTop. When it leaves, it records its moniker as the previous page in MenuGameData.
 */
using UnityEngine;

public class FriendAcceptListView : SubPageContent
{
	[SerializeField]
	MyRoomTop _MyRoomTop;

	[SerializeField]
	GameObject _UIRoot;
	
	[SerializeField]
	CameraListView _CameraListView;

	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		_UIRoot.SetActive(true);
		_CameraListView.gameObject.SetActive(true);

		// 初期設定
		_CameraListView.ResetScrollArea(MenuGameData.GetInstance().FriendIDs.Count);

	}

	public override void EndPageIn(WinMoniker thisMoniker)
	{

	}

	public override void BeginPageOut(WinMoniker thisMoniker)
	{
		MenuGameData.GetInstance().PrevMoniker = thisMoniker;
	}

	public override void EndPageOut(WinMoniker thisMoniker)
	{
		_UIRoot.SetActive(false);
		_CameraListView.gameObject.SetActive(false);
	}

	public void OnFriendListViewClick()
	{
		_MyRoomTop.OnFriendsListViewClick();
	}

	public void OnFriendOfferViewClick()
	{
		_MyRoomTop.OnFriendOfferViewClick();
	}

	public void OnFriendRequestViewClick()
	{
		_MyRoomTop.OnFriendRequestViewClick();
	}
}
