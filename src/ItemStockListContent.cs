/*
 * Shows one present in a list and lets the player mark it for selection. SetContent binds the row
 * to an owner and index and looks up the present by the ID at that index. It fills the date,
 * title, body, deadline and icon, and syncs the checkbox with the shared SelectionPresents set.
 * Select, Unselect and SetCheckBox change that shared set and the checkbox together, and the click
 * handlers forward to the owner's message target.
 */
using System;
using UnityEngine;

/// <summary>
/// 指定アイテムの内容表示コントロール
/// </summary>
public class ItemStockListContent : CameraListViewContent
{
	[SerializeField]
	private UILabel _Title;
	
	[SerializeField]
	private UILabel _Body;
	
	[SerializeField]	
	private UILabel _Date;
	
	[SerializeField]	
	private UILabel _LblButton;
	
	[SerializeField]
	private UIIcon _IconFace;
	
	[SerializeField]
	private UISprite _Lock;
	
	/// <summary>
	/// チェックボックス
	/// </summary>
	[SerializeField]
	private ContentCheckBox _CheckBox;

	/// <summary>
	/// 期限ラベル
	/// </summary>
	[SerializeField]
	private UILabel _Deadline;

	private CameraListView _Owner;
	private int _Index;
	
	UIDragCamera2[] m_DragCamera2s;
	
	public CameraListView Owner{get{return _Owner;}}
	public int Index{get{return _Index;}}
	void Awake(){
		m_DragCamera2s = gameObject.GetComponentsInChildren<UIDragCamera2>();
	}
	
	/// <summary>
	/// アイコンロード完了通知
	/// </summary>
	/// <param name='icon'>
	/// Icon.
	/// </param>
	private void OnLoadIcon(IconDataRef icon)
	{
		if(icon != null)
		{
			_IconFace.IconDataRef = icon;
		}
	}

	// 指定インデックスのプレゼントIDを取得
	protected Int64 GetContentItem(int index)
	{
		// An out-of-range index yields 0 instead of throwing.
		if(MenuGameData.GetInstance().PresentIDs.Count <= index)
			return 0;

		return MenuGameData.GetInstance().PresentIDs[index];
	}
	
	// 現在選択中のプレゼントIDを登録
	public void Select()
	{
		// This uses _Index, so SetContent must set it before this runs.
		MenuGameData.GetInstance().SelectionPresents.Select(
			GetContentItem (_Index)
		);
		
		// The button label changes only together with the checkbox, so a row without a checkbox
		// updates just the shared selection.
		if(_CheckBox!=null){
			_CheckBox.Activate(true);
			_LblButton.text = "はずす";
		}
	}

	// 現在選択中のプレゼントIDをキャンセルする
	public void Unselect()
	{
		MenuGameData.GetInstance().SelectionPresents.Unselect(
			GetContentItem (_Index)
		);
		
		if(_CheckBox!=null){
			_CheckBox.Activate(false);
			_LblButton.text = "選択";
		}
	}

	// 選択状態を切り替える
	public void SetCheckBox()
	{
		// The toggle follows the shared selection state, not the checkbox widget.
		Int64 current = GetContentItem(_Index);
		bool isSelected = MenuGameData.GetInstance().SelectionPresents.IsSelected(current);
		
		if(!isSelected)
		{
			Select();
		}
		else
		{
			Unselect();
		}
	}
	
	public void DelpthOffset(int d){
	}
	
	public override void SetContent (CameraListView owner, int index){
		// m_DragCamera2s is filled in Awake, so Awake must run before this.
		for (int i = 0; i < m_DragCamera2s.Length; ++i) {
			m_DragCamera2s[i].draggableCamera = owner.draggableCamera;
		}
		_Owner = owner;
		_Index = index;
		
		// プレゼントマスター
		Present present = (MenuGameData.GetInstance().PresentIDs.Count <= 0
			? null
			: Player.SearchPresent(GetContentItem(index)));
		
		if(present != null)
		{
			// 日付
			_Date.text = present.date;
			
			// 受け取る報酬
			_Title.text = present.title;
			// Amount 1 leaves the title alone; amount 3 gives "title x3".
			if(present.amount > 1)
			{
				_Title.text += " x" + present.amount;
			}
			
			// 本文
			_Body.text = present.body;
			
			// 報酬のアイコンセット
			string icon_name = string.Empty;
			// アイテム
			if(present.type_id == RewardType.Item)
			{
				icon_name = ResourceNames.ItemIcon(present.target_id);
			}
			// アバター
			else if(present.type_id == RewardType.Avatar)
			{
				icon_name = ResourceNames.AvatarIcon(present.target_id);
			}
			// 武器
			else if(present.type_id == RewardType.Weapon)
			{
				icon_name = ResourceNames.WeaponIcon(present.target_id);
			}
			// ユニット
			else if(present.type_id == RewardType.Unit)
			{
				icon_name = ResourceNames.UnitIcon(present.target_id);
			}

			// The empty placeholder shows until OnLoadIcon delivers the loaded icon. Types outside
			// the four cases keep icon_name empty and still call LoadIcon.
			_IconFace.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
			IconManager.GetInstance().LoadIcon(icon_name, string.Empty, OnLoadIcon);
				
			if(_CheckBox != null)
			{
				// Re-applies the stored selection so the checkbox and button label match the set
				// for this present.
				if(MenuGameData.GetInstance().SelectionPresents.IsSelected(present.id))
				{
					Select();		
				}
				else
				{
					Unselect();
				}
			}		

			Debug.Log ("end_at:"+present.end_at);
			_Deadline.text = string.Empty;
			_Deadline.text = PlayerUtils.DeadlineTimeString (
										present.end_at,
										DateTimeOffset.UtcNow);		
		}
	}	

	/// <summary>
	/// アイコンクリック時コンテンツ上のボタンクリック時のメッセージの受信処理
	/// </summary>
	public void OnIconClick()
	{
		// SendMessage with DontRequireReceiver passes this row to the target, and it does nothing
		// if no method of that name exists.
		if(_Owner != null)
		{
			_Owner.MessageTarget.SendMessage("OnIconClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// 選択ボタンクリック時
	/// </summary>
	public void OnSelectClick()
	{
		if(_Owner != null)
		{
			_Owner.MessageTarget.SendMessage("OnSelectClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
