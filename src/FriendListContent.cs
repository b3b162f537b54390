/*-----------------------------------------------------------------
 * フレンドリストの内容
 *-----------------------------------------------------------------*/
using UnityEngine;

/// <summary>
/// フレンドリストの内容.
/// </summary>
public class FriendListContent : CameraListViewContent
{
    [SerializeField]
    private UILabel _LblUserName; // ユーザー名.

    [SerializeField]
    private UILabel _LblComment; // コメント.

    [SerializeField]
    private UIIcon _IcnFace;

    [SerializeField]
    private GameObject _FriendIcon;

    [SerializeField]
    private UILabel _LblLastLogin; // 最終ログイン.

    [SerializeField]
    private UILabel _LblRank; // ランク.

    private CameraListView m_Owner;

    private int m_Index;

    /// <summary>
    /// 親に使われた判別値.
    /// </summary>
    public CameraListView Owner
    {
        get
        {
            return m_Owner;
        }
    }

    /// <summary>
    /// 親で判別に使われた値.
    /// </summary>
    public int Index
    {
        get
        {
            return m_Index;
        }
    }

    /// <summary>
    /// Frame index forced onto a friend's loaded icon; _DefaultFrameIndex keeps the icon's earlier
    /// value so OnDestroy can put it back.
    /// </summary>
    private int FRIEND_ICON_FRAME_INDEX = 3;
    private int _DefaultFrameIndex;


    /// <summary>
    /// OnLoadIcon changed the frame index on the icon data itself, so it is restored before the
    /// reference is dropped; then the load callback is unlinked.
    /// </summary>
    void OnDestroy() {
        if(_IcnFace.IconDataRef != null) {
            _IcnFace.IconDataRef.Data.FrameIndex = _DefaultFrameIndex;
            _IcnFace.IconDataRef = null;
        }
        IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
    }


    //======================================================================
    //    Member.
    //======================================================================

    /// <summary>
    /// フレンドリストの管理.
    /// </summary>
    protected virtual SelectionList SelectionFriends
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
    public virtual int GetContentItemCount()
    {
        return MenuGameData.GetInstance().FriendIDs.Count;
    }

    /// <summary>
    /// フレンドユーザーID.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public virtual long GetContentItemID(int index)
    {
        return (MenuGameData.GetInstance().FriendIDs.Count <= index) ?
                   0 : MenuGameData.GetInstance().FriendIDs[index];
    }

    /// <summary>
    /// Resolves the id through Player.SearchFriend. The overloads without an index use the index
    /// stored by the last SetContent.
    /// </summary>
    public virtual Friend GetContentItem(int index)
    {
        long friendID = GetContentItemID(index);

        if (friendID <= 0)
        {
            return null;
        }

        return Player.SearchFriend(friendID);
    }

    public long GetContentItemID()
    {
        return GetContentItemID(m_Index);
    }

    public Friend GetContentItem()
    {
        return GetContentItem(m_Index);
    }

    /// <summary>
    /// ユーザー名.
    /// </summary>
    /// <returns></returns>
    public string GetContentUserName()
    {
        return _LblUserName.text;
    }

    private UIDragCamera2[] m_DragCamera2s;

    /// <summary>
    /// Collects the drag components under this row once; SetContent points each one at the current
    /// owner's draggable camera every time the row is reused.
    /// </summary>
    void Awake()
    {
        m_DragCamera2s = gameObject.GetComponentsInChildren<UIDragCamera2>();
    }

    /// <summary>
    /// コンテンツの内容設定.
    /// </summary>
    /// <param name="owner">親のCameraListView.</param>
    /// <param name="index">リスト番号.</param>
    public override void SetContent(CameraListView owner, int index)
    {
        m_Owner = owner;
        m_Index = index;
        // The loop condition also guards against Awake not having run.
        for (int i = 0; m_DragCamera2s != null && i < m_DragCamera2s.Length; i++)
        {
            m_DragCamera2s[i].draggableCamera = owner.draggableCamera;
        }

        Friend friend = GetContentItem(index);

        // When no friend is found, the labels and icon keep whatever they showed before.
        if (friend != null)
        {
            if (_FriendIcon != null)
            {
                _FriendIcon.SetActive(true);
            }

            _LblUserName.text = friend.name;
            _LblComment.text = friend.comment;
            _IcnFace.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
            if (_LblRank != null)
            {
                _LblRank.text = friend.level.ToString();
            }
            if (_LblLastLogin != null)
            {
                // Shows the time since logged_in_at, measured against the current UTC time and
                // prefixed with 最終：.
                _LblLastLogin.text = "最終：" + PlayerUtils.DifferenceTimeString(friend.logged_in_at, System.DateTimeOffset.UtcNow);
            }

            // The icon loads asynchronously; the empty unit icon set above shows until OnLoadIcon
            // receives it.
            IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(friend.leader_unit.mst_id), "friend", OnLoadIcon);
        }
    }
    private void OnLoadIcon(IconDataRef icon)
    {
        if (icon != null)
        {
            // The frame index is saved before it is overwritten, so OnDestroy can restore the
            // value the icon arrived with.
            _DefaultFrameIndex = icon.Data.FrameIndex;
            _IcnFace.IconDataRef = icon;
            _IcnFace.IconDataRef.Data.FrameIndex = FRIEND_ICON_FRAME_INDEX;
        }
    }

    /// <summary>
    /// フレンド詳細を見る.
    /// </summary>
    public void OnFriendDetailClick()
    {
        if (m_Owner != null)
        {
            m_Owner.MessageTarget.SendMessage("OnFriendDetailClick", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnFriendDiscordClick()
    {
        if (m_Owner != null)
        {
            m_Owner.MessageTarget.SendMessage("OnFriendDiscordClick", this, SendMessageOptions.DontRequireReceiver);
        }
    }
}
