/*
 * Runs the outgoing friend-offer list page. Entering it resets scrolling and requests the offer
 * list from the server; the response callback shows the UI, refreshes the list and updates the
 * count board. Leaving it clears the pickup list and hides the UI. Cancelling an offer posts a
 * cancel request and refreshes the same way, and the navigation buttons delegate to MyRoomTop.
 */
using UnityEngine;

public class FriendOfferListView : SubPageContent
{
	[SerializeField]
	private MyRoomTop			_MyRoomTop;
	[SerializeField]
	private GameObject			_UIRoot;
	[SerializeField]
	private CameraListView		_CameraListView;
	[SerializeField]
	private UIFractionBoard		_FractionBoard;

	#region implemented abstract members of SubPageContent
	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		// Sized first from the current PickupFriendIDs count, then sized again in the response
		// callback.
		_CameraListView.ResetScrollArea(MenuGameData.GetInstance().PickupFriendIDs.Count);
		PostFriendOfferList();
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
		// Clearing the list here and resetting the scroll to 0 means the next visit starts empty
		// until the server responds.
		MenuGameData.GetInstance().PickupFriendIDs.Clear();
		_CameraListView.ResetScrollArea(0);
		_UIRoot.SetActive(false);
		_CameraListView.gameObject.SetActive(false);
	}

	void PostFriendOfferList()
	{
		// The search uses type Offer with a 0L argument; the callback reveals the UI only after
		// the response arrives.
		MenuNetworkManager.PostFriendSearch(FriendSearchType.Offer, 0L, gameObject, delegate(JsonRpc.FriendSearchRes res)
		{
			_UIRoot.SetActive(true);
			_CameraListView.gameObject.SetActive(true);
			_CameraListView.ContentUpdate();
			_CameraListView.ResetScrollArea(MenuGameData.GetInstance().PickupFriendIDs.Count);

			UpdateListCount();
		});
	}

	void UpdateListCount()
	{
		MstUserLevelExp.Param param = MstUserLevelExp.instance.Search(Player.user.level);
		// The second figure is the level's maxFriend minus the current friend count. For example,
		// maxFriend 50 with 20 friends gives 30.
		int maxFriend = param.maxFriend - Player.friends.Length;
		_FractionBoard.SetParameter(MenuGameData.GetInstance().PickupFriendIDs.Count, maxFriend);
		_FractionBoard.gameObject.SetActive(true);
	}
	#endregion

	public void OnFriendCancelClick(FriendListContent content)
	{
		long friendID = content.GetContentItemID();
		// Non-positive IDs send no request.
		if (friendID <= 0L)
			return;

		MenuNetworkManager.PostFriendCancel(friendID, gameObject, delegate(JsonRpc.FriendCancelRes res)
		{
			// Refreshes the notice board after a successful cancel, then rebuilds the list and
			// count.
			MenuAsyncTransManager.UpdateElectricNoticeBoard(true);
			_CameraListView.gameObject.SetActive(true);
			_CameraListView.ContentUpdate();
			_CameraListView.ResetScrollArea(MenuGameData.GetInstance().PickupFriendIDs.Count);

			UpdateListCount();
		});
	}

	public void OnFriendDetailClick(FriendListContent content)
	{
		print("OnFriendDetailClick : " + content.Index);
		MenuGameData.GetInstance().ForcusProfile = PlayerUtils.ConvertFriendToProfile(content.GetContentItem());
		_MyRoomTop.OnFriendsProfileClick();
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
