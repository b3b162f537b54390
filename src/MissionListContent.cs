/*
 * Shows one mission row: title, remaining time, state text, progress bar, type icon and
 * new/complete markers. SetContent binds the owner and index and points the drag handlers at the
 * owner's camera. It then tags TutorialTag objects with the mission ID and fills the widgets from
 * Player.missions and the mission master. OnDisable undoes the tag change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 指定アイテムの内容表示コントロール
/// </summary>
public class MissionListContent : CameraListViewContent
{
	[SerializeField]
	private UILabel _Comment;
	
	[SerializeField]
	private UILabel _TimeLimit;
	
	[SerializeField]
	private UILabel _State;
	
	[SerializeField]
	private UISprite _ProgressBar;

	[SerializeField]
	private UISprite _Icon;

	[SerializeField]
	private GameObject _NewIcon;
	
	[SerializeField]
	private GameObject _CompleteIcon;
	
	private CameraListView _Owner;
	private int _Index;

	protected UIDragCamera2[] _DragCamera2s;
	
	protected UIWidget[] m_UIWidgets;
	
	public CameraListView Owner{get{return _Owner;}}
	public int Index{get{return _Index;}}
	
	void Awake(){
		_DragCamera2s = gameObject.GetComponentsInChildren<UIDragCamera2>();

		// Collects every child widget that has no UIButton on the same object into m_UIWidgets.
		List<UIWidget> list_target = new List<UIWidget>();
		List<Color> org_color = new List<Color>();
		List<int> org_depth = new List<int>();
		
		foreach(UIWidget widget in gameObject.GetComponentsInChildren<UIWidget>())
		{
			if(null == widget.GetComponent<UIButton>())
			{
				list_target.Add(widget);
				org_color.Add(widget.color);
				org_depth.Add(widget.depth);
			}
		}
		
		m_UIWidgets = list_target.ToArray();
	}

	/// <summary>
	/// 各ウィジェットの初期化
	/// </summary>
	public void InitWidgets()
	{
		// This reads _Owner, so it must run after SetContent has assigned it.
		for (int i = 0; i < _DragCamera2s.Length; ++i) {
			_DragCamera2s[i].draggableCamera = _Owner.draggableCamera;
		}
	}
	
	/// <summary>
	/// これ（ミッション詳細ボタン）が非アクティブなったら、っていうか、ミッション詳細を開いた後閉じたら
	/// </summary>
	void OnDisable()
	{
		//小マニュアル用に専用のIDでチュートリアルを検出しやすくしていたのを元に戻す
		foreach(TutorialTag t in gameObject.GetComponentsInChildren<TutorialTag>(true)){
			// Resets IDs such as missiondetail12 back to missiondetail, so a disabled row no
			// longer carries a mission-specific tutorial ID.
			if(t.ID.StartsWith("missiondetail"))
			{
				t.ID = "missiondetail";
			}
		}
	}
	
	public override void SetContent (CameraListView owner, int index){
		_Owner = owner;
		_Index = index;
		
		InitWidgets();
		
		// With a null mission, the tags get the bare missiondetail ID and no widget is changed.
		MissionList mission = (Player.missions.Count <= 0 ? null : Player.missions[index]);

		//小マニュアル用に、チュートリアルタグ（追加された小マニュアル文字列と数字のIDを合成して表示するはずの小マニュアルを検出して表示する機構
		//に使われている本来ダミーのオブジェクト)にミッションIDを割り当てて、ミッション毎に違うウインドウを開くのにつかう
		foreach(TutorialTag t in gameObject.GetComponentsInChildren<TutorialTag>(true)){
			if(t.ID.StartsWith("missiondetail"))
			{
				// Appends the mission ID, e.g. mid 12 gives missiondetail12.
				t.ID = "missiondetail" + ((mission!=null) ? mission.mid.ToString() : string.Empty);
			}
		}
		
		
		if(mission != null)
		{
			// マスター検索
			MstMission.Param param = MstMission.instance.Search(mission.mid);

			// 現在時刻取得
			System.DateTime now = System.DateTime.UtcNow.AddHours(9);

			// 残り
			System.TimeSpan remain = System.DateTime.Parse(mission.end_at) - now;
			// Here now is UTC plus nine hours, and end_at is parsed with DateTime.Parse. The
			// largest unit wins: over 9999 days shows the no-limit text, 2 days 5 hours shows
			// あと2日, and 0 days 3 hours shows あと3時間. Under one minute, including an end time
			// already past, leaves the string empty.
			string remain_string = string.Empty;
			if(remain.Days > 9999)
			{
				remain_string = "時間制限なし";
			}
			else if(remain.Days > 0)
			{
				remain_string = "あと" + remain.Days + "日";
			}
			else if(remain.Hours > 0)
			{
				remain_string = "あと" + remain.Hours + "時間";
			}
			else if(remain.Minutes > 0)
			{
				remain_string = "あと" + remain.Minutes + "分";
			}
			
			// 完了NEW
			_CompleteIcon.SetActive(mission.clear == (int)libMission.Mission.Clear.Success);
			// The new marker shows only for new_flag 1; the complete marker follows the clear
			// result.
			_NewIcon.SetActive(mission.new_flag == 1);

			if(param != null)
			{
				// コメント
				_Comment.text = param.title;
			}

			// Each known event type picks its own sprite, and any other value falls to the last
			// branch.
			if(mission.event_type == (int)MissionEventType.Event)
			{
				_Icon.spriteName = "ui_iconQ_02";
			}
			else if(mission.event_type == (int)MissionEventType.Quest)
			{
				_Icon.spriteName = "ui_iconQ_03";
			}
			else if(mission.event_type == (int)MissionEventType.Special)
			{
				_Icon.spriteName = "ui_iconQ_01";
			}
			else if(mission.event_type == (int)MissionEventType.Tutorial)
			{
				_Icon.spriteName = "ui_iconQ_04";
			}
			else if(mission.event_type == (int)MissionEventType.LvUp)
			{
					_Icon.spriteName = "ui_iconQ_06";
			}
			else
			{
				_Icon.spriteName = "ui_iconQ_05";
			}
			print("mission.event_type : " + mission.event_type);
			

			// 残り
			_TimeLimit.text = remain_string;
				
			// バー
			_ProgressBar.fillAmount = mission.progress/100f;

			// 完了
			if(mission.clear == (int)libMission.Mission.Clear.Success)
			{
				_State.text = "完了";
				_ProgressBar.fillAmount = 1f;
				
			}
			// 遂行中
			else
			{
				_State.text = "遂行中";
			}
		}
	}
	
	/// <summary>
	/// アイコンクリック時コンテンツ上のボタンクリック時のメッセージの受信処理
	/// </summary>
	public void OnIconClick()
	{
		if(_Owner != null)
		{
			_Owner.MessageTarget.SendMessage("OnIconClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
