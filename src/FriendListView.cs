/*
 * Shows the friend list with a count-versus-capacity board and handles removing friends and
 * opening profiles. A removal takes two steps: the click stores the friend ID and opens a confirm
 * dialog, then FriendDiscordEnter posts that stored ID and refreshes the list and count. Leaving
 * the page collapses the scroll area to 0 and records this page as the previous one.
 */
using UnityEngine;

public class FriendListView : SubPageContent
{
	[SerializeField]
	MyRoomTop _MyRoomTop;

	[SerializeField]
	GameObject _UIRoot;
	
	[SerializeField]
	CameraListView _CameraListView;

	[SerializeField]
	UIFractionBoard _FractionBoard;

	[SerializeField]
	UIButtonHighlight _FriendListButton;

	/// <summary>
	/// ID awaiting removal confirmation. It is set only for IDs above 0 and is read by
	/// FriendDiscordEnter.
	/// </summary>
	long _DiscordFriendID = 0;

	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		_UIRoot.SetActive(true);
		_CameraListView.gameObject.SetActive(true);
		_FriendListButton.EnableHighlight();
		// 初期設定
		_CameraListView.ResetScrollArea(MenuGameData.GetInstance().FriendIDs.Count);
		UpdateListCount();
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
		_CameraListView.ResetScrollArea(0);
		_UIRoot.SetActive(false);
		_CameraListView.gameObject.SetActive(false);
	}

	void UpdateListCount()
	{
		// Capacity is maxFriend for the player's level. For example, 12 friends at a level
		// allowing 30 shows 12/30.
		MstUserLevelExp.Param levelParam = MstUserLevelExp.instance.Search(Player.user.level);
		_FractionBoard.SetParameter(MenuGameData.GetInstance().FriendIDs.Count, levelParam.maxFriend);
		_FractionBoard.gameObject.SetActive(true);
	}

	public void OnFriendDiscordClick(FriendListContent content)
	{
		long id = content.GetContentItemID();
		if (id > 0) {
			string strMsg = content.GetContentUserName() + "を\n友軍から解除します。";
			// The "FriendDiscordEnter" string matches the public method below. The ID is stored
			// after the dialog opens, but before any confirmation can arrive.
			MessageDialogSimple.Open("確認", strMsg, 0.2f, this.gameObject, "FriendDiscordEnter", "");
			_DiscordFriendID = id;
		}
	}

	public void FriendDiscordEnter()
	{
		Debug.Log("FriendDiscordEnter");
		MenuNetworkManager.PostFriendDiscord(_DiscordFriendID, this.gameObject, delegate(JsonRpc.FriendDiscordRes res) {
			// After removal the contents are redrawn, the scroll area is resized to the new count
			// and the fraction board is updated.
			_CameraListView.ContentUpdate();
			_CameraListView.ResetScrollArea(MenuGameData.GetInstance().FriendIDs.Count);
			UpdateListCount();
		});
	}

	public void OnFriendDetailClick(FriendListContent content)
	{
		MenuGameData.GetInstance().ForcusProfile = PlayerUtils.ConvertFriendToProfile(content.GetContentItem());
		_MyRoomTop.OnFriendsProfileClick();
	}

	public void OnFriendListViewClick()
	{
		// Navigation happens whether the refresh request succeeds or fails.
		MenuNetworkManager.PostFriendList(0, (JsonRpc.FriendRes res) =>
		{
			_MyRoomTop.OnFriendsListViewClick();
		}, (int error) =>
		{
			_MyRoomTop.OnFriendsListViewClick();
		});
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
