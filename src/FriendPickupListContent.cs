/*
 * Reuses the friend row for the pickup list. The overrides read counts, ids and Friend objects
 * straight from MenuGameData.PickupFriendIDs instead of FriendIDs and Player.SearchFriend. Because
 * the base SetContent calls GetContentItem, it fills the row from the pickup entries. The extra
 * click handlers send agree, cancel and offer actions to the owner's MessageTarget with this row
 * as the argument, and do nothing without an owner.
 */
using UnityEngine;

/// <summary>
/// フレンドリストの内容.
/// </summary>
public class FriendPickupListContent : FriendListContent
{
    /// <summary>
    /// フレンドリストの管理.
    /// </summary>
    protected override SelectionList SelectionFriends
    {
        get
        {
            return MenuGameData.GetInstance().SelectionFriends;
        }
    }

    /// <summary>
    /// フレンドリストの数.
    /// </summary>
    /// <returns></returns>
    public override int GetContentItemCount()
    {
        return MenuGameData.GetInstance().PickupFriendIDs.Count;
    }

    /// <summary>
    /// フレンドユーザーID.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public override long GetContentItemID(int index)
    {
        return (MenuGameData.GetInstance().PickupFriendIDs.Count <= index) ?
                   0 : MenuGameData.GetInstance().PickupFriendIDs[index].id;
    }

    /// <summary>
    /// Returns the pickup entry itself rather than searching by id; an index past the end gives
    /// null, and the base SetContent then skips filling the row.
    /// </summary>
    public override Friend GetContentItem(int index)
    {
        return (MenuGameData.GetInstance().PickupFriendIDs.Count <= index) ?
                   null : MenuGameData.GetInstance().PickupFriendIDs[index];
    }

    /// <summary>
    /// コンテンツの内容設定.
    /// </summary>
    /// <param name="owner">親のCameraListView.</param>
    /// <param name="index">指定Index.</param>
    public override void SetContent(CameraListView owner, int index)
    {
        // Only delegates: the row is filled through the overridden lookups above.
        base.SetContent(owner, index);
    }

    public void OnFriendAgreeEnterClick()
    {
        if (Owner != null)
        {
            Owner.MessageTarget.SendMessage("OnFriendAgreeEnterClick", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnFriendAgreeCancelClick()
    {
        if (Owner != null)
        {
            Owner.MessageTarget.SendMessage("OnFriendAgreeCancelClick", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnFriendOfferClick()
    {
        if (Owner != null)
        {
            Owner.MessageTarget.SendMessage("OnFriendOfferClick", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnFriendOfferSelfClick()
    {
        if (Owner != null)
        {
            Owner.MessageTarget.SendMessage("OnFriendOfferSelfClick", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnFriendCancelClick()
    {
        if (Owner != null)
        {
            Owner.MessageTarget.SendMessage("OnFriendCancelClick", this, SendMessageOptions.DontRequireReceiver);
        }
    }
}
