/*
 * Draws one opponent row in the event battle list. The row shows a name, comment, rank, last login
 * and face icon, plus a result state that decides which buttons and overlays appear. SetContent
 * binds the row to its index, points the child drag scripts at the owner's draggable camera, and
 * reads the opponent from the shared event-opponent list. The face starts as the empty icon and
 * changes when IconManager calls OnLoadIcon. Release unhooks that callback and clears the icon
 * reference on destroy. Button clicks are sent, with this row, to the owner's message target.
 */
using UnityEngine;
using System;

public class EventVSListContent : CameraListViewContent {
    [SerializeField]
    private UILabel _LblUserName;

    [SerializeField]
    private UILabel _LblComment;

    [SerializeField]
    private UIIcon _IcnFace;

    
    [SerializeField]
    private UILabel _LblLastLogin;

    [SerializeField]
    private UILabel _LblRank;
	
	[SerializeField] private GameObject _BattleButton;	// 戦う
	[SerializeField] private GameObject _DetailButton;	// 詳細
	[SerializeField] private GameObject _Result;		// 終了済み部分(Window以下をON/OFFする)
	[SerializeField] private GameObject _Mask;			// キャラアイコンの上に乗ってるマスク表示
	[SerializeField] private GameObject _ResultWin;		// 終了済みの表示
	[SerializeField] private GameObject _ResultLose;	// 終了済みの表示
	[SerializeField] private GameObject _IconNPC;		// NPCアイコン
	
	private CameraListView			m_Owner;
	private int m_Index;
	private UIDragCamera2[] m_DragCamera2s;
	
	public CameraListView Owner
	{
		get { return m_Owner; }
	}
	
	public int Index
	{
		get { return this.m_Index; }
	}

    private void Awake()
    {
        // Collected once here. SetContent uses this array to route drags to the owner's camera.
        this.m_DragCamera2s = base.gameObject.GetComponentsInChildren<UIDragCamera2>();
		
		// Rows start with the result block hidden and the mask shown until SetContent applies a
		// result.
		_Result.SetActive(false);
		_Mask.SetActive(true);
    }

    private void OnDestroy()
    {
        Release();
    }

    protected void Release()
    {
        if (this._IcnFace != null)
        {
            this._IcnFace.IconDataRef = null;
        }
		if (IconManager.GetInstance() != null)
        {
            IconManager.GetInstance().DelegateUnlink(new IconData.OnLoadIcon(this.OnLoadIcon));
        }
    }

    public MatchingBattleList GetContentItem()
    {
        // An index at or past the opponent count returns null, and SetContent then leaves the row
        // unchanged.
        if(MenuGameData.GetInstance().EventBattleOpponents.Count <= m_Index)
        {
            return null;
        }

        return MenuGameData.GetInstance().EventBattleOpponents[m_Index];
    }

    public override void SetContent(CameraListView owner, int index)
    {
		m_Owner = owner;
		this.m_Index = index;

		for (int i = 0; i < (this.m_DragCamera2s == null ? 0 : this.m_DragCamera2s.Length); i++)
		{
			this.m_DragCamera2s[i].draggableCamera = owner.draggableCamera;
		}

        MatchingBattleList item = this.GetContentItem();
		
		if (item != null)
        {
            this._LblUserName.text = item.name;
            this._LblComment.text = item.comment;
			
			_IconNPC.SetActive(item.npc == 1);
			// Result 1 hides the battle button and moves the detail button to x 220. Results 2, 3
			// and any other value keep the battle button and put the detail button at x 60. Result
			// 3 shows the result block with neither the win nor the lose marker.
			if (item.result == 1)
			{
				// 勝ち
				_Mask.SetActive(true);
				_BattleButton.SetActive(false);
				_Result.SetActive(true);
				_ResultWin.SetActive(true);
				_ResultLose.SetActive(false);
				_DetailButton.transform.localPosition = new Vector3(220f, _DetailButton.transform.localPosition.y, 0f);
			}
			else if (item.result == 2)
			{
				// 負け
				_Mask.SetActive(false);
				_BattleButton.SetActive(true);
				_Result.SetActive(true);
				_ResultWin.SetActive(false);
				_ResultLose.SetActive(true);
				_DetailButton.transform.localPosition = new Vector3(60f, _DetailButton.transform.localPosition.y, 0f);
			}
			else if (item.result == 3)
			{
				_Mask.SetActive(false);
				_BattleButton.SetActive(true);
				_Result.SetActive(true);
				_ResultWin.SetActive(false);
				_ResultLose.SetActive(false);
				_DetailButton.transform.localPosition = new Vector3(60f, _DetailButton.transform.localPosition.y, 0f);
			}
			else
			{
				// 結果なし
				_Result.SetActive(false);
				// The mask is not touched here, so it keeps the state set by Awake or by the
				// previous SetContent.
				_BattleButton.SetActive(true);
				_DetailButton.transform.localPosition = new Vector3(60f, _DetailButton.transform.localPosition.y, 0f);
			}
			
            // The empty icon stays until the asynchronous load calls OnLoadIcon with the real one.
            this._IcnFace.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
            if (this._LblRank != null)
            {
                this._LblRank.text = item.level.ToString();
            }

            if (this._LblLastLogin != null) {
                // Elapsed time is measured against the current UTC time when the row is drawn.
                this._LblLastLogin.text = "最終：" + PlayerUtils.DifferenceTimeString(item.logged_in_at, DateTimeOffset.UtcNow);
            }
            IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(item.leader_mst_unit_id), "matchingUser", new IconData.OnLoadIcon(OnLoadIcon));
        }
    }

    private void OnLoadIcon(IconDataRef icon)
    {
		// A null from the loader leaves the empty icon in place.
		if (icon != null)
		{
			icon.Data.SetFaceOnly(false); // マッチングユーザのアイコンは顔だけ表に表示しない
            this._IcnFace.IconDataRef = icon;
		}
    }
	
	public void OnContentSelectClick()
	{
		if (Owner != null)
		{
			// DontRequireReceiver keeps a missing handler silent. The receiver gets this row and
			// can read its Index and GetContentItem.
			Owner.MessageTarget.SendMessage("OnContentSelectClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}

    public void OnContentIconClick()
    {
		if (Owner != null)
		{
			Owner.MessageTarget.SendMessage("OnContentIconClick", this, SendMessageOptions.DontRequireReceiver);
		}
    }
}
