/*
 * Fills one row of a camera list view with the bulletin post at the given index in
 * Player.bbsData.list: poster name, message, date, mode tab and the poster's face icon, which
 * loads asynchronously through IconManager. Posts whose uid matches the current user get a
 * mirrored layout and no profile button. The row keeps its owner and index so a profile click can
 * be passed on to the owner's message target. OnDestroy clears the icon reference and unlinks
 * OnLoadIcon from IconManager.
 */
using UnityEngine;

public class BBSListContent : CameraListViewContent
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
	private GameObject _Anchor;
	[SerializeField]
	private GameObject _BoardAnchor;
	
	private CameraListView _Owner;
	private int _Index;

	
	public int Index
	{
		get { return _Index; }
	}
	
	
	public override void SetContent(CameraListView owner, int index)
	{
		_Owner = owner;
		_Index = index;

		// An index past the end of the list gives null, and then nothing below runs, so the row
		// keeps whatever an earlier SetContent call put in it.
		Bbs bbs = index >= Player.bbsData.list.Count ? null : Player.bbsData.list[index];
		if (bbs != null)
		{
			// 名前
			_Name.text = bbs.name;
			
			// メッセージ
			_Message.text = bbs.text;
			
			// 投稿日時
			_Date.text = bbs.created_at.Replace("-", "/");
			
			// 位置調整
			if (Player.user != null && bbs.uid == Player.user.id)
			{
				// 自分の場合は左右を交換
				_Anchor.transform.localPosition = new Vector3(-92f, 0f, 0f);
				// The face icon moves from x = -256 to x = 256, and the two anchors shift left by
				// 92 and 96.
				_IconFace.transform.localPosition = new Vector3(256f, 2f, 0f);
				_BoardAnchor.transform.localPosition = new Vector3(-96f, 0f, 0f);
			}
			else
			{
				// 他人の場合は通常
				_Anchor.transform.localPosition = Vector3.zero;
				_IconFace.transform.localPosition = new Vector3(-256f, 2f, 0f);
				_BoardAnchor.transform.localPosition = Vector3.zero;
			}
			
			// 掲示板モードアイコン
			if (bbs.write_type == 1)
			{
				// write_type 1 and 2 pick the two tab sprites; any other value clears the sprite
				// name.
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
			
			// プロフィールボタン
			_ProfileButton.SetActive(Player.user == null || bbs.uid != Player.user.id);
			
			// アイコン
			string faceIconName = ResourceNames.UnitIcon(bbs.leader_user_unit);
			// The empty unit icon is shown until OnLoadIcon receives the loaded face.
			_IconFace.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
			IconManager.GetInstance().LoadIcon(
				faceIconName,
				string.Empty,
				OnLoadIcon
			);
		}
	}
	
	void OnDestroy()
	{	
		if (_IconFace != null) {
			_IconFace.IconDataRef = null;
		}
		IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
	}
	
	private void OnLoadIcon(IconDataRef icon)
	{
		if (icon != null) {
			_IconFace.IconDataRef = icon;
		}
	}
	
	public void OnProfileClick()
	{
		if (_Owner != null)
		{
			// The row itself is the argument, so the receiver can read Index; DontRequireReceiver
			// means a target without the handler raises no error.
			_Owner.MessageTarget.SendMessage("OnProfileClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
