using UnityEngine;

/// <summary>
/// One row of the exchange shop list. It reads its entry from MenuGameData.ExchangeItems by the
/// index its list assigns.
/// </summary>
public class ItemExchangeListContent : CameraListViewContent
{
	/// <summary>
	/// ボタンステート
	/// </summary>
	[SerializeField]
	private UIButtonState _State;
	
	/// <summary>
	/// アイテム名ラベル
	/// </summary>
	[SerializeField]
	private UILabel _ItemName;

	/// <summary>
	/// 内容ラベル
	/// </summary>
	[SerializeField]
	private UILabel _Body;

	/// <summary>
	/// 交換アイテム情報アイコン
	/// </summary>
	[SerializeField]
	private UIIcon _ExchangeItem;

	/// <summary>
	/// 残数ラベル
	/// </summary>
	[SerializeField]
	private UILabel _SurplusAmount;

	/// <summary>
	/// 必要アイテム情報アイコン
	/// </summary>
	[SerializeField]
	private UIIcon _NecessaryItem;

	/// <summary>
	/// 必要数ラベル
	/// </summary>
	[SerializeField]
	private UILabel _NecessaryAmount;
	
	/// <summary>
	/// 期限ラベル
	/// </summary>	
	[SerializeField]
	private UILabel _Day;

	/// <summary>
	/// These are the drag handlers under this row. They are gathered once in Awake and pointed at
	/// the owner's camera on every SetContent, so that dragging on the row scrolls the list.
	/// </summary>
	private UIDragCamera2[] _DragCamera2s;

	private CameraListView _Owner;
	private int _Index;

	public int Index{get{return _Index;}}

	void Awake(){
		_DragCamera2s = gameObject.GetComponentsInChildren<UIDragCamera2>();
	}

	/// <summary>
	/// 各ウィジェットの初期化
	/// </summary>
	public void InitWidgets()
	{
		// Before the first SetContent there is no owner, so nothing is rebound until then.
		if (_DragCamera2s != null && _Owner!=null) {
			for (int i = 0; i < _DragCamera2s.Length; ++i) {
				_DragCamera2s[i].draggableCamera = _Owner.draggableCamera;
			}
		}
	}

	/// <summary>
	/// 現在選択しているコンテンツアイテム取得
	/// </summary>
	public ExchangeShopList GetContentItem()
	{
		// This uses the index stored by the last SetContent.
		return GetContentItem(_Index);
	}
	
	/// <summary>
	/// 指定してコンテンツアイテム取得
	/// </summary>
	/// <param name='index'>
	/// Index.
	/// </param>
	public ExchangeShopList GetContentItem(int index)
	{
		// An index past the end gives null instead of throwing.
		if(MenuGameData.GetInstance().ExchangeItems.Count <= index)
			return null;
		return MenuGameData.GetInstance().ExchangeItems[index];
	}
	
	/// <summary>
	/// コンテンツセット
	/// </summary>
	/// <param name='owner'>
	/// Owner.
	/// </param>
	/// <param name='index'>
	/// Index.
	/// </param>
	public override void SetContent (CameraListView owner, int index){
		// Owner and index must be stored before InitWidgets and GetContentItem, because both read
		// them.
		_Owner = owner;
		_Index = index;
		InitWidgets();
		
		ExchangeShopList item = GetContentItem();

		// The exchange target may be any reward type, but the required item is always looked up as
		// an Item.
		string items_name = MstItemManager.GetItemName((RewardType)item.exchange_type, item.exchange_mst_id);
		string nes_items_name = MstItemManager.GetItemName(RewardType.Item, item.need_mst_item_id);

		// A max_set_num of -1 means the exchange has no limit. In that case rest_amount is
		// meaningless and is not shown.
		bool is_no_maxlimit = (item.max_set_num == -1);
		// Remaining exchanges. For example, a max of 5 with 3 already done leaves 2.
		int 	rest_amount = item.max_set_num - item.set_num;
		
		//テキスト設定
		_ItemName.text = item.title;//アイテム名
		_Body.text = item.text;
		_NecessaryAmount.text = item.need_amount.ToString();
		
		if(is_no_maxlimit) // 交換制作無制限
		{
			_SurplusAmount.text = "無制限";
		}
		else
		{
			// The label reads as "remaining N times". It shows 0 or a negative number once the
			// limit is reached.
			_SurplusAmount.text = "残り" + rest_amount.ToString() + "回";
		}

		// The button stays enabled while the exchange is unlimited or at least one exchange
		// remains. Otherwise it is masked.
		var isPossible = is_no_maxlimit || rest_amount > 0;
		if(isPossible) {
			if(_State != null) {
				_State.ChangeState(ButtonState.Enabled);
			}
		} else {
			if(_State != null) {
				_State.ChangeState(ButtonState.Mask);
			}
		}

		// 商品の期限
		if(item.end_at == "0000-00-00 00:00:00") 
		{
			// 期限指定無し（期限無限）
			_Day.text = "無期限";
		} 
		else 
		{
			// 期限指定有り（プレゼントの期限と同じ）
			_Day.text = PlayerUtils.DeadlineTimeString(item.end_at, System.DateTimeOffset.UtcNow);
		}

		
		// アイコン設定(交換出来るアイテムの)

		IconManager.GetInstance().LoadIcon

		(
			ResourceNames.GetIcon((RewardType)item.exchange_type,item.exchange_mst_id),
			string.Empty,
			OnLoadExchangeItemIcon
		);
		
		// Both icons load through callbacks, so either may arrive after the row has been filled
		// with text.
		IconManager.GetInstance().LoadIcon
		(
			ResourceNames.GetIcon(RewardType.Item, item.need_mst_item_id),
			string.Empty,
			OnLoadNecessaryItemIcon
		);
		
	}

	/// <summary>
	/// アイコンロード完了通知(交換出来るアイテムの)
	/// </summary>
	/// <param name='iconData'>
	/// Icon data.
	/// </param>
	void OnLoadExchangeItemIcon(IconDataRef icon){
	
		// A failed load leaves the previous icon in place.
		if(icon != null) {
			_ExchangeItem.IconDataRef = icon;
		}		
	}


	/// <summary>
	/// アイコンロード完了通知(必要アイテムの)
	/// </summary>
	/// <param name='iconData'>
	/// Icon data.
	/// </param>
	void OnLoadNecessaryItemIcon(IconDataRef icon)
	{
		
		if(icon != null) {
			_NecessaryItem.IconDataRef = icon;
		}						
	}
	
	/// <summary>
	/// 選択ボタンクリック時コンテンツ上のボタンクリック時のメッセージの受信処理
	/// </summary>
	public void OnContentSelectClick()
	{
		if(_Owner != null)
		{
			// DontRequireReceiver keeps this from erroring when the list's target has no handler.
			// The row itself is passed so the handler can read Index.
			_Owner.MessageTarget.SendMessage("OnContentSelectClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}	
}
