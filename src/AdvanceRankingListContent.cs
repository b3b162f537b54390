/*
 * Fills one ranking row from either the upper or the near event ranking list, chosen by
 * MenuGameData's RankingViewMode. A missing list or an index past its end shows the blank panel
 * instead. Otherwise the row shows the name and points, loads the leader unit's icon
 * asynchronously, and shows either the rank number or an out-of-rank marker. Ranks 1 to 3 also get
 * a crown sprite.
 */
using UnityEngine;

	//Call from CameraListView
public class AdvanceRankingListContent : CameraListViewContent
{
	[SerializeField] protected GameObject m_MainPanel = null;
	[SerializeField] protected GameObject m_BlankPanel = null;
	[SerializeField] protected UIIcon m_Icon = null;
	[SerializeField] protected UILabel m_Ranking = null;
	[SerializeField] protected UILabel m_NameLabel = null;
	[SerializeField] protected UILabel m_ScoreLabel = null;
	[SerializeField] protected GameObject _RankingCrown = null;
	[SerializeField] protected UISprite _CrownIcon = null;
	[SerializeField] protected GameObject _RankIn = null;
	[SerializeField] protected GameObject _RankOut = null;
	
	
	private CameraListView m_Owner = null;
	private int m_Index = 0;
	private UIDragCamera2[] m_DragCamera2s = null;

	//--------------------------------
	//プロパティ
	public CameraListView Owner{get{return m_Owner;}}
	public int Index{get{return m_Index;}}

	//--------------------------------
	//Unityメソッド
	void Awake()
	{
		m_DragCamera2s = gameObject.GetComponentsInChildren<UIDragCamera2>();
	}

	void OnDestroy()
	{
		if (m_Icon != null)
		{
			m_Icon.IconDataRef = null;
		}
		IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
	}

	//--------------------------------
	//継承メソッド
	public override void SetContent(CameraListView owner, int index)
	{
		m_Owner = owner;
		m_Index = index;
		
		// The crown is reset every time because rows are reused. Only ranks 1, 2 and 3 turn it
		// back on.
		_RankingCrown.SetActive(false);

		for (int i = 0;m_DragCamera2s != null && i < m_DragCamera2s.Length;++i)
		{
			m_DragCamera2s[i].draggableCamera = owner.draggableCamera;
		}
		
		EventRanking param = null;

		if (MenuGameData.GetInstance().RankingViewMode == 0){
			// Mode 0 reads the upper list and any other mode reads the near list. A null list or
			// an index at or past Length yields null, which leads to the blank panel.
			param = (Player.eventUpperUserRankings == null || Player.eventUpperUserRankings.Length <= m_Index)
								? null
								: Player.eventUpperUserRankings[m_Index];
		}else{
			param = (Player.eventNearUserRankings == null || Player.eventNearUserRankings.Length <= m_Index)
								? null
								: Player.eventNearUserRankings[m_Index];
		}
		
		if (param != null){
			
			m_MainPanel.SetActive(true);
			m_BlankPanel.SetActive(false);
			
			m_NameLabel.text = param.name;
			m_ScoreLabel.text = param.event_point.ToString();
				
				IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(param.leader_mst_unit_id), string.Empty, this.OnLoadIcon);

				// A rank of -1 shows the out-of-rank marker and leaves m_Ranking's text as it was.
				if (param.rank == -1){
					_RankIn.SetActive(false);
					_RankOut.SetActive(true);
				}else{
					_RankIn.SetActive(true);
					_RankOut.SetActive(false);
					m_Ranking.text       = param.rank.ToString();
					// Each of the top three ranks gets its own crown sprite name. Rank 4 and below
					// show only the number.
					if (param.rank == 1) {
						_RankingCrown.SetActive(true);
						_CrownIcon.spriteName = "ui_icon_check_00a1";
					} else if (param.rank == 2) {
						_RankingCrown.SetActive(true);
						_CrownIcon.spriteName = "ui_icon_check_00a2";
					} else if (param.rank == 3) {
						_RankingCrown.SetActive(true);
						_CrownIcon.spriteName = "ui_icon_check_00a3";
					}
				}
		}else{
			
			m_MainPanel.SetActive(false);
			m_BlankPanel.SetActive(true);
		}
	}
	
	// アイコンロードによりアイコンが作成された際の処理
	private void OnLoadIcon(IconDataRef icon)
	{
		// A null icon leaves the previous icon in place.
		if (icon != null)
		{
			m_Icon.IconDataRef = icon;
		}
	}

	//--------------------------------
	//Call From UIButtonSoundEvents.cs

	//某BWのアイコンを選択した時
	public void OnIconClick()
	{
	}
	
	public void OnProfileClick()
	{
		if (m_Owner != null)
		{			
			// Forwards the profile click to the owner's MessageTarget with this row, from which
			// the receiver can read Index.
			m_Owner.MessageTarget.SendMessage("OnProfileClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
