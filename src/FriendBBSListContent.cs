/*
 * Fills one bulletin-board row from MenuGameData.PickupFriendBBS[index]. It sets the text fields
 * and a mode tab sprite chosen from write_type. It compares the poster's uid with the player and
 * the focused profile to decide whether the profile button shows and which side the layout sits
 * on. It starts an asynchronous load of the leader unit icon, which lands in OnLoadIcon while an
 * empty placeholder is shown. A profile click is sent to the owning list's MessageTarget with this
 * row as the argument.
 */
using UnityEngine;

/// <summary>
/// 招集掲示板リストの内容.
/// </summary>
public class FriendBBSListContent : CameraListViewContent
{
    [SerializeField]
    private UIIcon _IconFace;
    [SerializeField]
    private UILabel _Name;
    [SerializeField]
    private UILabel _Date;
    [SerializeField]
    private UILabel _Message;
    [SerializeField]
    private UISprite _ModeIcon;
    [SerializeField]
    private GameObject _ProfileButton;
    [SerializeField]
    private GameObject _CommentPanelParent;

    private CameraListView _Owner;
    private int _Index;
    public int Index
    {
        get { return _Index; }
    }

    /// <summary>
    /// Drops the shown icon reference and unlinks OnLoadIcon, so a load finishing after destruction
    /// is not delivered to this row.
    /// </summary>
    void OnDestroy() {
        if(_IconFace != null) {
            _IconFace.IconDataRef = null;
        }
        IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
    }
    
    /// <summary>
    /// コンテンツの内容設定.
    /// </summary>
    /// <param name="owner">親のCameraListView.</param>
    /// <param name="index">リスト番号.</param>
    public override void SetContent(CameraListView owner, int index)
    {
        _Owner = owner;
        _Index = index;

        // An empty list gives null and leaves every field as it was; a non-empty list is indexed
        // directly.
        Bbs bbs = MenuGameData.GetInstance().PickupFriendBBS.Count <= 0 ?
                      null : MenuGameData.GetInstance().PickupFriendBBS[index];

        if (bbs != null)
        {
            _Name.text = bbs.name;
            _Message.text = bbs.text;
            // Every dash in created_at is replaced with a slash for display.
            _Date.text = bbs.created_at.Replace("-", "/");

            // Only write_type 1 and 2 have tab sprites; any other value clears the sprite name.
            if (bbs.write_type == 1)
            {
                _ModeIcon.spriteName = "ui_bulletin_tab01";
            }
            else if (bbs.write_type == 2)
            {
                _ModeIcon.spriteName = "ui_bulletin_tab02";
            }
            else
            {
                _ModeIcon.spriteName = string.Empty;
            }

            // 自分か、インスペクト中の人かで切り替える
            long profileID = MenuGameData.GetInstance().ForcusProfile == null ? 0 : MenuGameData.GetInstance().ForcusProfile.id;
            // The profile button shows only for posts from someone other than the player and other
            // than the focused profile, and profileID is 0 when no profile is focused.
            _ProfileButton.SetActive(bbs.uid != Player.user.id && bbs.uid != profileID);

            //自分のレイアウトとクエストのレイアウトで切り替える
            if (bbs.uid == profileID)
            {
                _IconFace.gameObject.transform.localPosition = new Vector3(258, _IconFace.gameObject.transform.localPosition.y, _IconFace.gameObject.transform.localPosition.z);
                _CommentPanelParent.transform.localPosition = new Vector3(-90 - 2, _IconFace.gameObject.transform.localPosition.y, _IconFace.gameObject.transform.localPosition.z);

            } else
            {
                _IconFace.gameObject.transform.localPosition = new Vector3(-258, _IconFace.gameObject.transform.localPosition.y, _IconFace.gameObject.transform.localPosition.z);
                _CommentPanelParent.transform.localPosition = new Vector3(0, _IconFace.gameObject.transform.localPosition.y, _IconFace.gameObject.transform.localPosition.z);
            }

            string iconName = ResourceNames.UnitIcon(bbs.leader_user_unit);
            // The empty unit icon stays until OnLoadIcon receives a non-null result.
            _IconFace.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
            IconManager.GetInstance().LoadIcon(iconName, string.Empty, OnLoadIcon);
        }
    }
    private void OnLoadIcon(IconDataRef icon)
    {
        if (icon != null)
        {
            _IconFace.IconDataRef = icon;
        }
    }

    public void OnProfileClick()
    {
        if (_Owner != null)
        {
            // The click goes to the owner's MessageTarget with this row as the argument, so the
            // receiver can read Index.
            _Owner.MessageTarget.SendMessage("OnProfileClick", this, SendMessageOptions.DontRequireReceiver);
        }
    }
}
