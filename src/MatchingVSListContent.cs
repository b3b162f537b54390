/*
 * Shows one matching opponent row: name, comment, NPC marker, level, time since last login and
 * leader unit icon. It also shows either a battle button or the result of a finished battle.
 * SetContent binds the owner and index, then reads the opponent from MatchingBattleOpponents. The
 * icon arrives asynchronously through OnLoadIcon. Release runs on destroy, clears the icon and
 * unlinks that callback from IconManager. The click handlers forward to the owner's message
 * target.
 */
using System;
using UnityEngine;
/// <summary>
/// マッチング相手リスト用コントロール
/// </summary>
public class MatchingVSListContent : CameraListViewContent
{
	/// <summary>
	/// 名前ラベル
	/// </summary>
	[SerializeField]
	private UILabel _LblUserName;	
	
	/// <summary>
	/// コメントラベル
	/// </summary>
	[SerializeField]
	private UILabel _LblComment;	
	
	/// <summary>
	/// アイコン
	/// </summary>
	[SerializeField]
	private UIIcon _IcnFace;
	
	/// <summary>
	/// 最終ログイン日時
	/// </summary>
	[SerializeField]
	private UILabel _LblLastLogin;
	
	/// <summary>
	/// ランクラベル
	/// </summary>
	[SerializeField]
	private UILabel _LblRank;
	
	/// <summary>
	/// バトルボタンオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject _BattleButton;
	
	/// <summary>
	/// 結果表示オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject _Result;
	
	/// <summary>
	/// 勝利表示オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject _ResultWin;
	
	/// <summary>
	/// 敗北表示オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject _ResultLose;

	[SerializeField]
	private GameObject _IconNPC;


	private CameraListView m_Owner;
	public CameraListView Owner{get{return m_Owner;}}
	private int m_Index;
	public int Index{get{return m_Index;}}
	UIDragCamera2[] m_DragCamera2s;

	void Awake(){
		m_DragCamera2s = gameObject.GetComponentsInChildren<UIDragCamera2>();
		// The result panel starts hidden; SetContent turns it on only for a win, a loss or a draw.
		_Result.SetActive(false);
	}

	void OnDestroy()
	{
		Release();
	}

	protected void Release()
	{
		if(_IcnFace != null)
		{
			_IcnFace.IconDataRef = null;
		}

		// Unlinking is skipped when no IconManager instance is available at teardown.
		if(IconManager.GetInstance() != null)
		{
			IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
		}
	}
	/// <summary>
	/// 現在選択しているコンテンツアイテム取得
	/// </summary>		
	public MatchingBattleList GetContentItem()
	{
		// Returns null when m_Index is past the end, and SetContent then changes nothing.
		return MenuGameData.GetInstance().MatchingBattleOpponents.Count <= m_Index
			? null
			: MenuGameData.GetInstance().MatchingBattleOpponents[m_Index];
	}
	
	/// <summary>
	/// 指定インデックスのコンテントセット
	/// </summary>
	public override void SetContent (CameraListView owner, int index){
		m_Owner = owner;
		m_Index = index;
		// Points every child drag handler at the owner's camera; m_DragCamera2s comes from Awake.
		for (int i = 0; i < m_DragCamera2s.Length; ++i) {
			m_DragCamera2s[i].draggableCamera = owner.draggableCamera;
		}

		// MatchingBattleListを取得
		MatchingBattleList mbl = GetContentItem();

		if(mbl != null)
		{
			// ユーザー名設定
			_LblUserName.text = mbl.name;	
			
			// コメント設定
			_LblComment.text = mbl.comment;
			
			// The NPC marker shows only when npc equals 1.
			_IconNPC.SetActive(mbl.npc == 1);
			
			// 結果設定
			if(mbl.result == (int)BattleResultType.Win) 
			{//勝ち
				// A win, a loss and a draw all hide the battle button and show the result panel; a
				// draw shows neither the win marker nor the lose marker.
				_BattleButton.SetActive(false);
				_Result.SetActive(true);
				_ResultWin.SetActive(true);
				_ResultLose.SetActive(false);
			}
			else if(mbl.result == (int)BattleResultType.Lose) 
			{//負け
				_BattleButton.SetActive(false);
				_Result.SetActive(true);
				_ResultWin.SetActive(false);
				_ResultLose.SetActive(true);
			}
			else if(mbl.result == (int)BattleResultType.Draw) 
			{//引き分け
				_BattleButton.SetActive(false);
				_Result.SetActive(true);
				_ResultWin.SetActive(false);
				_ResultLose.SetActive(false);
			}
			else 
			{
				// Any other result value means no result yet: the panel is hidden and the battle
				// button is shown. The win and lose markers keep their last state under the hidden
				// panel.
				_Result.SetActive(false);
				_BattleButton.SetActive(true);
			}
			
			//隊長ユニットアイコン
			_IcnFace.IconData = IconManager.GetInstance().m_EmptyUnitIcon;

			
			//ランク設定
			if(_LblRank != null)
			{
				// The rank and last-login labels are optional and are skipped when unassigned.
				_LblRank.text = mbl.level.ToString();
			}

			// 最後にログインした時間
			if(_LblLastLogin != null)
			{
				// Prefixes the time elapsed since logged_in_at, measured against the current UTC
				// time.
				_LblLastLogin.text = "最終：" + PlayerUtils.DifferenceTimeString(mbl.logged_in_at, DateTimeOffset.UtcNow);
			}

			// アイコン設定
			IconManager.GetInstance().LoadIcon(
					ResourceNames.UnitIcon(mbl.leader_mst_unit_id), "matchingUser", OnLoadIcon);
		}
	}
	
	/// <summary>
	/// 指定アイテムのアイコン初期化
	/// </summary>
	/// <param name='iconData'>
	/// Icon data.
	/// </param>
	void OnLoadIcon(IconDataRef icon){
		if(icon != null) {
			icon.Data.SetFaceOnly(false);
			_IcnFace.IconDataRef = icon;
		}
	}
	
	/// <summary>
	/// 選択ボタンクリック時コンテンツ上のボタンクリック時のメッセージの受信処理
	/// </summary>
	public void OnContentSelectClick()
	{
		if(Owner != null)
		{
			Owner.MessageTarget.SendMessage("OnContentSelectClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}	
	
	/// <summary>
	/// アイコンボタンクリック時コンテンツ上のボタンクリック時のメッセージの受信処理
	/// </summary>
	public void OnContentIconClick()
	{
		if(Owner != null)
		{
			Owner.MessageTarget.SendMessage("OnContentIconClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
