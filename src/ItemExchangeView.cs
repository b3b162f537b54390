/*
 * Runs the exchange shop page. On page-in it shows the UI, requests the shop list from the server
 * and sorts the entries into event, sale and normal lists, then feeds the selected list to
 * CameraListView through MenuGameData. The tab buttons change _NowSelect, move the highlight and
 * rebuild the list from the cached lists without going back to the server. Picking a row stores
 * the item and opens a quantity dialog. An exchange posts the request, fetches the list again and
 * shows a confirmation. _PrevState remembers which tab was last highlighted so the highlight work
 * can be skipped when nothing changed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemExchangeView : SubPageContent
{
	/// <summary>
	/// 商品リストの描画状態.
	/// </summary>
	private enum ExChangeSelect
	{
		None	= 0,
		Normal,		//!< 通常項目.
		Event,		//!< イベント項目.
		Sale		//!< セール項目.
	}

	/// <summary>
	/// Set when a row is chosen, read by OnExchangeClick and cleared in EndPageIn.
	/// </summary>
	private ExchangeShopList _SelectedItem = null;

	private List<ExchangeShopList> _ItemListEvent;	//!< イベント商品リスト.
	private List<ExchangeShopList> _ItemListSale;	//!< セール商品リスト.
	private List<ExchangeShopList> _ItemListNormal;	//!< 通常商品リスト.

	private ExChangeSelect _NowSelect;
	/// <summary>
	/// BeginPageIn overwrites this with None, which differs from Normal, so the highlight is always
	/// applied when the page opens.
	/// </summary>
	private ExChangeSelect _PrevState = ExChangeSelect.Normal;

	#region SERIALIZE

	[SerializeField] private MenuBackgroundController _MenuBackground;
	[SerializeField] private MyRoomTop _MyRoomTop;
	[SerializeField] private GameObject _UIRoot;
	[SerializeField] private CameraListView _CameraListView;

	[SerializeField] private ObjectList   _ButtonShopListEvent;
	[SerializeField] private ObjectList   _ButtonShopListSale;
	[SerializeField] private ObjectList   _ButtonShopListNormal;
	#endregion // SERIALIZE

	/// <summary>
	/// 交換所画面が開いたときに初期化する項目.
	/// </summary>
	/// <param name="thisMoniker"></param>
	public override void BeginPageIn( WinMoniker thisMoniker )
	{
		this._UIRoot.SetActive(true);
		this._CameraListView.gameObject.SetActive(true);
		this._MenuBackground.NextNormalType();
		// Forcing _PrevState to None guarantees UpdateView_Button does not return early, even when
		// Normal was the last tab shown.
		this._PrevState = ExChangeSelect.None;
		this._NowSelect = ExChangeSelect.Normal;

		// The tab highlight appears at once, but the rows are built only in the response callback.
		// The item lists stay null until SetExchangeShopListData first runs.
		this.UpdateView_Button();

		// Inside the callback the order matters: the lists must be filled before
		// SetExchangeShopList reads them.
		MenuNetworkManager.PostExchangeShopList(this.gameObject, delegate ( JsonRpc.ExchangeshopRes res )
		{
			this.SetExchangeShopListData(res); // 交換アイテムリストを取得しました.
			this.SetExchangeShopList();		   // アイテムをセットします.
		});
	}

	/// <summary>
	/// 初期化します.
	/// </summary>
	/// <param name="thisMoniker"></param>
	public override void EndPageIn( WinMoniker thisMoniker )
	{
		// Clears any selection left over from an earlier visit.
		this._SelectedItem = null;
		MenuGameData.GetInstance().SelectContentID = 0;
	}

	/// <summary>
	/// 終了するときに使います.
	/// </summary>
	/// <param name="thisMoniker"></param>
	public override void BeginPageOut( WinMoniker thisMoniker )
	{
		// Records this page's moniker as the previous sub-page before leaving.
		MenuGameData.GetInstance().PrevSubMoniker = thisMoniker;
	}

	/// <summary>
	/// ページの終了処理を実行します.
	/// </summary>
	/// <param name="thisMoniker"></param>
	public override void EndPageOut( WinMoniker thisMoniker )
	{
		// Rows and stock are torn down before the root and list objects are hidden.
		this._CameraListView.DeleteScrollArea();
		this._CameraListView.DeleteStock();
		this._UIRoot.SetActive(false);
		this._CameraListView.gameObject.SetActive(false);
	}

	/// <summary>
	/// 交換所画面で選択されたときに呼ばれます.
	/// </summary>
	/// <param name="content"></param>
	private void OnContentSelectClick(ItemExchangeListContent content)
	{
		// The row index goes to MenuGameData, and the item itself is kept in _SelectedItem for the
		// dialog's later callback.
		MenuGameData.GetInstance().SelectContentID = content.Index;

		// 商品情報を保持します.
		this._SelectedItem = content.GetContentItem();
		
		// The dialog gets this object and the method name OnExchangeClick. That name is how the
		// private handler below is reached with the chosen count.
		ItemExchangeDialog.Open("アイテム交換", 0.15f, this.gameObject, "OnExchangeClick", "");
	}

	/// <summary>
	/// Does nothing when no item is selected, when the id is not positive or when the count is zero
	/// or less.
	/// </summary>
	private void OnExchangeClick(int exchangeCount)
	{
		// アイテムの交換を行います.
		if (this._SelectedItem != null && this._SelectedItem.id > 0 && exchangeCount > 0)
		{
			UnityEngine.MonoBehaviour.print("list_id : " + this._SelectedItem.id + " / amount : " + exchangeCount);
			// After the exchange succeeds, the list is fetched again so the shown entries reflect
			// the change. _NowSelect is not touched, so the current tab stays selected, and the
			// message appears only once the list has been rebuilt.
			MenuNetworkManager.PostExchangeItem(this.gameObject, this._SelectedItem.id, exchangeCount, delegate (JsonRpc.ExchangeshopExchangeRes r) {
				MenuNetworkManager.PostExchangeShopList(this.gameObject, delegate (JsonRpc.ExchangeshopRes res)
				{
					this.SetExchangeShopListData(res);
					this.SetExchangeShopList();

					MessageDialog.Open("交換しました。", "アイテムは受け取り所に送られました。", 0.5f, null, "", "");
				});
			}
		);
		}
	}

	/// <summary>
	/// プレゼントボックスを開くボタンを押したときに呼ばれます.
	/// </summary>
	public void OnPresentBoxClicked()
	{
		this._MyRoomTop.OnBarracksBaggageRoomClick();
	}

	/// <summary>
	/// 戻るボタンが押されました.
	/// </summary>
	public void OnBackButtonClicked()
	{
		// The destination comes from PrevMoniker. The first matching check wins, and any other
		// origin leads back to the shop menu.
		if (MenuGameData.GetInstance().PrevMoniker.IsEqual(MonikerIndex.Advance, 2))
		{
			this._MyRoomTop.OnAdvanceMapClick();
		}
		else if (MenuGameData.GetInstance().PrevMoniker.IsEqual(MonikerIndex.Advance, 8))
		{
			this._MyRoomTop.OnAdvanceEventVSClick();
		}
		else if (MenuGameData.GetInstance().PrevMoniker.IsEqual(MonikerIndex.Advance, 9))
		{
			this._MyRoomTop.OnAdvancePanelEventClick();
		}
		else if (MenuGameData.GetInstance().PrevMoniker.IsEqual(MonikerIndex.Home, 1))
		{
			this._MyRoomTop.OnHomeClick();
		}
		else
		{
			this._MyRoomTop.OnBarracksShopMenuClick();
		}
	}

	#region EXCHANGESHOP


	/// <summary>
	/// Lists are created on first use and cleared on each call after that, so a repeated server
	/// response replaces entries rather than adding to them.
	/// </summary>
	private void InitExchangeShopList()
	{
		if (null == this._ItemListNormal)
		{
			this._ItemListNormal = new List<ExchangeShopList>();
		}
		this._ItemListNormal.Clear();

		if (null == this._ItemListEvent)
		{
			this._ItemListEvent = new List<ExchangeShopList>();
		}
		this._ItemListEvent.Clear();

		if (null == this._ItemListSale)
		{
			this._ItemListSale = new List<ExchangeShopList>();
		}
		this._ItemListSale.Clear();
	}


	/// <summary>アイテム交換リストを取得します.</summary>
	private void SetExchangeShopListData(JsonRpc.ExchangeshopRes res)
	{
		this.InitExchangeShopList();

		// A positive event_flag wins over end_at. An item with event_flag 1 and an end date goes
		// to the event list. With event_flag 0, any end_at other than the all-zero timestamp
		// string puts it in the sale list, and all other items are normal.
		foreach ( var item in res.exchange_list )
		{
			if ( 0 < item.event_flag )
			{
				this._ItemListEvent.Add(item);
			}
			else if ( item.end_at != "0000-00-00 00:00:00" )
			{
				this._ItemListSale.Add(item);
			}
			else
			{
				this._ItemListNormal.Add(item);
			}
		}
		int countNormal = this._ItemListNormal.Count;
		int countSale   = this._ItemListSale.Count;
		int countEvent  = this._ItemListEvent.Count;
		Debug.Log("ItemCount:Normal=" + countNormal + ",Sale=" + countSale + ",Event=" + countEvent + ",Total=" + res.exchange_list.Length);

		// 商品がなければタブを押せないようにする.
		{
			// An empty event or sale list turns off that tab's collider so it cannot be pressed.
			// The normal tab is never turned off.
			var btn = this._ButtonShopListEvent.gameObject.GetComponent<BoxCollider>();
			var effect = this._ButtonShopListEvent.gameObject.GetComponent<UIButton>();

			btn.enabled = ( this._ItemListEvent.Count != 0 );
			effect.enabled = false;	// ボタンのボックスコライダを使う場合点滅するバグ対策
			effect.enabled = true;	// ボタンのボックスコライダを使う場合点滅するバグ対策
		}
		{
			var btn = this._ButtonShopListSale.gameObject.GetComponent<BoxCollider>();
			var effect = this._ButtonShopListSale.gameObject.GetComponent<UIButton>();

			btn.enabled = ( this._ItemListSale.Count != 0 );
			effect.enabled = false;	// ボタンのボックスコライダを使う場合点滅するバグ対策
			effect.enabled = true;	// ボタンのボックスコライダを使う場合点滅するバグ対策
		}
	}

	/// <summary>
	/// 商品リストを更新します.
	/// </summary>
	private void SetExchangeShopList()
	{
		// The list is copied to an array, so later changes to the cached lists do not affect what
		// was handed over.
		ExchangeShopList[] updateTarget = null;

		switch ( this._NowSelect )
		{
		case ExChangeSelect.None:  updateTarget = this._ItemListNormal.ToArray();	Debug.Log("通常商品リストに切り換えます:Length=" + updateTarget.Length);	break;	// 通常品.
		case ExChangeSelect.Normal:updateTarget = this._ItemListNormal.ToArray();	Debug.Log("通常商品リストに切り換えます:Length=" + updateTarget.Length);	break;	// 通常品.
		case ExChangeSelect.Event: updateTarget = this._ItemListEvent.ToArray();	Debug.Log("イベント商品リストに切り換えます:Length=" + updateTarget.Length);	break; // イベント品.
		case ExChangeSelect.Sale:  updateTarget = this._ItemListSale.ToArray();		Debug.Log("セール商品リストに切り換えます:Length=" + updateTarget.Length);	break; // セール品.
		}

		// MenuGameData receives the array before the scroll area is rebuilt to its length.
		MenuGameData.GetInstance().InitExchangeShopList( updateTarget );
		
		// Old rows and stock are removed, the scroll area is resized to the new count and the view
		// scrolls back to its start.
		this._CameraListView.DeleteScrollArea();
		this._CameraListView.DeleteStock();
		this._CameraListView.ResetScrollArea(updateTarget.Length);
		this._CameraListView.ResetScrollPosition();
	}

	/// <summary>
	/// Each tab handler sets the state, moves the highlight and rebuilds from the cached lists
	/// without a new request.
	/// </summary>
	public void OnButton_ChangeListEvent()
	{
		Debug.Log("イベント項目リストに切り替えます");
		this._NowSelect = ExChangeSelect.Event;
		this.UpdateView_Button();
		this.SetExchangeShopList();
	}

	public void OnButton_ChangeListSale()
	{
		Debug.Log("セール項目リストに切り替えます");
		this._NowSelect = ExChangeSelect.Sale;
		this.UpdateView_Button();
		this.SetExchangeShopList();
	}

	public void OnButton_ChangeListNormal()
	{
		Debug.Log("通常項目リストに切り替えます");
		this._NowSelect = ExChangeSelect.Normal;
		this.UpdateView_Button();
		this.SetExchangeShopList();
	}

	/// <summary>
	///   ヘルプボタンが押されたときに呼ばれます.
	/// </summary>
	public void OnHelpClicked()
	{
		WebViewManager.Instance.OpenBrowser(this.gameObject, "http://www.game.example/ingame/help/011.aspx", "アイテム交換について", WebViewPanel.FooterType.Default);
	}
	#endregion

	#region AUX

	/// <summary>
	///   リスト切り替えボタンの現在状態を反映します.
	/// </summary>
	private void UpdateView_Button()
	{
		// Pressing the active tab again skips the highlight toggling, although the caller still
		// rebuilds the list.
		if ( this._PrevState == this._NowSelect ) { return; }
		this._PrevState = this._NowSelect;

		// Exactly one of the three tabs ends up highlighted.
		switch ( this._NowSelect )
		{
		case ExChangeSelect.None:
			this.UpdateView_ButtonEffect( this._ButtonShopListNormal,  true  );
			this.UpdateView_ButtonEffect( this._ButtonShopListSale,    false );
			this.UpdateView_ButtonEffect( this._ButtonShopListEvent,   false );
			break;
		case ExChangeSelect.Normal:
			this.UpdateView_ButtonEffect( this._ButtonShopListNormal,  true  );
			this.UpdateView_ButtonEffect( this._ButtonShopListSale,    false );
			this.UpdateView_ButtonEffect( this._ButtonShopListEvent,   false );
			break;
		case ExChangeSelect.Sale:
			this.UpdateView_ButtonEffect( this._ButtonShopListNormal,  false );
			this.UpdateView_ButtonEffect( this._ButtonShopListSale,    true  );
			this.UpdateView_ButtonEffect( this._ButtonShopListEvent,   false );
			break;
		case ExChangeSelect.Event:
			this.UpdateView_ButtonEffect( this._ButtonShopListNormal,  false );
			this.UpdateView_ButtonEffect( this._ButtonShopListSale,    false );
			this.UpdateView_ButtonEffect( this._ButtonShopListEvent,   true  );
			break;
		}
	}

	/// <summary>
	///   リスト切り替えボタン用の初期化補助.
	/// </summary>
	/// <param name="target">ターゲット.</param>
	/// <param name="isActive"></param>
	private void UpdateView_ButtonEffect( ObjectList target, bool isActive )
	{
		// A missing target or a missing "highlight" child is ignored without any error.
		if ( null == target ) { return; }

		string key = "highlight";

		GameObject obj = target.GetGameObject(key);
		if ( null == obj ) { return; }

		obj.SetActive( isActive );
	}

	#endregion
}
