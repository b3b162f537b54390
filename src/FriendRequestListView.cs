/*
 * Lists pending friend requests and lets each be accepted or rejected. On entry the list is reset
 * and a Request-type PostFriendSearch is sent. Its response, and each accept or reject reply,
 * resize the list to MenuGameData.PickupFriendIDs and refresh the count board. BeginPageOut
 * records this page's moniker as PrevMoniker, which the profile page uses to pick its buttons and
 * its way back.
 */
using UnityEngine;
using System.Linq;
using System;

public class FriendRequestListView : SubPageContent
{
    [SerializeField]
    MyRoomTop           _MyRoomTop;
    [SerializeField]
    GameObject          _UIRoot;
    [SerializeField]
    CameraListView      _CameraListView;
    [SerializeField]
    UIFractionBoard     _FractionBoard;

    // INNER

    /// <summary> ページ開始時処理 </summary>
    public override void BeginPageIn(WinMoniker thisMoniker)
    {
        _UIRoot.SetActive(true);
        _CameraListView.gameObject.SetActive(true);

        _CameraListView.ResetScrollArea(0);

        // The count is shown at once from whatever PickupFriendIDs holds, and again after the
        // server reply.
        UpdateListCount();
        PostFriendRequestList();
    }

    /// <summary> ページ終了時処理 </summary>
    public override void EndPageIn(WinMoniker thisMoniker)
    {
    }

    /// <summary> ページ開始時処理 </summary>
    public override void BeginPageOut(WinMoniker thisMoniker)
    {
        MenuGameData.GetInstance().PrevMoniker = thisMoniker;
    }

    /// <summary> ページ終了時処理 </summary>
    public override void EndPageOut(WinMoniker thisMoniker)
    {
        // The shared id list is emptied on leaving, so the next page using it does not start with
        // these entries.
        MenuGameData.GetInstance().PickupFriendIDs.Clear();
        _CameraListView.ResetScrollArea(0);

        _UIRoot.SetActive(false);
        _CameraListView.gameObject.SetActive(false);
    }

    private void UpdateListCount()
	{
        // The board's maximum is the free friend slots: maxFriend for the player's level minus
        // current friends, e.g. 30 - 12 = 18. That maximum is shown against the number of listed
        // requests.
        MstUserLevelExp.Param param = MstUserLevelExp.instance.Search(Player.user.level);
        int maxcount = param.maxFriend - Player.friends.Length;

        _FractionBoard.SetParameter(MenuGameData.GetInstance().PickupFriendIDs.Count, maxcount);
        _FractionBoard.gameObject.SetActive(true);
    }

    void PostFriendRequestList()
    {
        MenuNetworkManager.PostFriendSearch(FriendSearchType.Request, 0, this.gameObject, (JsonRpc.FriendSearchRes res) =>
        {
            _CameraListView.ResetScrollArea(MenuGameData.GetInstance().PickupFriendIDs.Count);
            UpdateListCount();
        });
    }

    public void OnFriendAgreeEnterClick(FriendListContent content)
    {
        Int64 id = content.GetContentItemID();
        if (id > 0)
        {
            // Accepting sends 1 and rejecting sends 2. Either way the list is redrawn, resized to
            // the new PickupFriendIDs count, and the board is updated.
            MenuNetworkManager.PostFriendRequestAccept(id, 1, this.gameObject, (JsonRpc.FriendAcceptRes res) =>
            {
                MenuAsyncTransManager.UpdateElectricNoticeBoard(true);

                _CameraListView.ContentUpdate();
                _CameraListView.ResetScrollArea(MenuGameData.GetInstance().PickupFriendIDs.Count);
                UpdateListCount();
            });
        }
    }

    public void OnFriendAgreeCancelClick(FriendListContent content)
    {
        Int64 id = content.GetContentItemID();
        if (id > 0)
        {
            MenuNetworkManager.PostFriendRequestAccept(id, 2, this.gameObject, (JsonRpc.FriendAcceptRes res) =>
            {
                MenuAsyncTransManager.UpdateElectricNoticeBoard(true);

                _CameraListView.ContentUpdate();
                _CameraListView.ResetScrollArea(MenuGameData.GetInstance().PickupFriendIDs.Count);
                UpdateListCount();
            });
        }
    }

    public void OnFriendDetailClick(FriendListContent content)
    {
        // The row's item is turned into a profile and stored as the focused profile before the
        // profile page opens, since that page reads it on entry.
        MenuGameData.GetInstance().ForcusProfile = PlayerUtils.ConvertFriendToProfile(content.GetContentItem());
        _MyRoomTop.OnFriendsProfileClick();
    }

    /// <summary> 好友一覧画面ボタン押下 </summary>
    public void OnFriendListViewClick()
    {
        _MyRoomTop.OnFriendsListViewClick();
    }

    /// <summary> 友軍申請一覧画面ボタン押下 </summary>
    public void OnFriendOfferViewClick()
    {
        _MyRoomTop.OnFriendOfferViewClick();
    }

    /// <summary> 友軍リクエスト画面ボタン押下 </summary>
    public void OnFriendRequestViewClick()
    {
        _MyRoomTop.OnFriendRequestViewClick();
    }


} // FriendRequestListView
