/*
 * Shows the player's received presents as a paged, filterable list, lets the player select some or
 * all of them and claim them through the server, and runs the confirm dialogs for barracks and
 * equipment capacity extensions. On page-in, the saved sort settings become _NowSort, _NowCategory
 * and _NowRarity, and every list request is built from these plus _PageID. Each server response
 * goes through SetPresentContentList, which replaces MenuGameData's PresentIDs, shows the total
 * and clamps the page; ResetList then redraws the view. Selection lives in
 * MenuGameData.SelectionPresents, keyed by present ID, while the checkmarks on visible rows are
 * refreshed separately. Claiming is guarded by _IsConnecting, which stays set until the user-info
 * refresh after the claim has succeeded or failed.
 */
using UnityEngine;
using System.Collections.Generic;

using static JsonRpc;


public class BaggageRoomListView : SubPageContent
{
	[SerializeField]
	private MyRoomTop _MyRoomTop;

	[SerializeField]
	private GameObject _UIRoot;

	[SerializeField]
	private CameraListView _CameraListView;

	[SerializeField]
	private GameObject _ButtonSelect;

	[SerializeField]
	private GameObject _ButtonCancel;

	[SerializeField]
	private ListFilter _ListFilter;

	[SerializeField]
	private UILabel _Possession;

	[SerializeField]
	private GameObject _SortButtonCover;

	/// <summary>
	/// Zero-based page index sent with every list request; lowered by SetPresentContentList when
	/// the total shrinks, and reset to the ListFilter index when the sort changes.
	/// </summary>
	private int _PageID = 0;
	/// <summary>
	/// Last order panel confirmed in OnEnterOrderPanel; dropped on page-out.
	/// </summary>
	private PresentOrderPanel _Order;

	/// <summary>
	/// Current list filters, used by UpdatePresentList; the sort and categories are also sent with
	/// claim requests.
	/// </summary>
	private PresentSort _NowSort;
	private PresentCategory[] _NowCategory;
	private PresentRarity[] _NowRarity;

	/// <summary>
	/// Set from the moment a claim is sent until the follow-up user-info call ends either way;
	/// OnPresentAcceptanceClick returns early while it is true, so a second tap cannot send another
	/// claim.
	/// </summary>
	private bool _IsConnecting = false;

	/// <summary>
	/// Filled from the last extension confirm response and read again in the completion callbacks
	/// to show capacity before and after.
	/// </summary>
	private int _ExtensionPrice = 0;
	private int _ExtensionLimit = 0;
	private int _ExtensionAddNum = 0;

	#region SubPageContent Functions
	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		_UIRoot.SetActive(true);
		_CameraListView.gameObject.SetActive(true);

		MenuGameData.GetInstance().ListOptionEnable(MenuGameData.LISTOPTION.SELECT_ALL);
		// Clears any selection left from an earlier visit before SetSortDataLoad posts the first
		// list request.
		Selection_UnselectAll();
		_ListFilter.Initialize(0, 0);

		SetSortDataLoad();

		// The sort button cover is hidden only when all four category bits are set in the saved
		// mask; if any one is cleared, the cover is shown.
		SortMaskItemReward tmpMask = (SortMaskItemReward)GameOptionManager.GetGameOption().GetSortMask(GameOption.SortMenuType.PresentList);
		if(((tmpMask & SortMaskItemReward.Item) > 0) &&
			((tmpMask & SortMaskItemReward.Unit) > 0) &&
			((tmpMask & SortMaskItemReward.Weapon) > 0) &&
			((tmpMask & SortMaskItemReward.Avatar) > 0))
		{
			_SortButtonCover.SetActive(false);
		}
		else
		{
			_SortButtonCover.SetActive(true);
		}

		_IsConnecting = false;

		_ButtonCancel.gameObject.SetActive(false);
		_ButtonSelect.gameObject.SetActive(true);
	}

	public override void EndPageIn(WinMoniker thisMoniker)
	{
	}

	public override void BeginPageOut(WinMoniker thisMoniker)
	{
	}

	public override void EndPageOut(WinMoniker thisMoniker)
	{
		// Releases the scroll area and stocked rows; the next BeginPageIn rebuilds them through
		// SetSortDataLoad, PostPresentList and ResetList.
		_CameraListView.DeleteScrollArea();
		_CameraListView.DeleteStock();

		_UIRoot.SetActive(false);
		_CameraListView.gameObject.SetActive(false);

		_Order = null;
	}
	#endregion

	#region Sort
	private PresentSort GetOrderPresentSort()
	{
		return _NowSort;
	}

	private PresentCategory[] GetOrderPresentCategories()
	{
		return _NowCategory;
	}

	private PresentRarity[] GetOrderPresentRarities()
	{
		// Builds a new array of all five rarities on each call rather than reading _NowRarity, so
		// claim requests always send every rarity.
		PresentRarity[] rarities = new PresentRarity[]{
			PresentRarity.Rare1, PresentRarity.Rare2, PresentRarity.Rare3,
			PresentRarity.Rare4, PresentRarity.Rare5,
		};

		return rarities;
	}

	private void PostPresentList(int page_id, PresentSort sort, PresentCategory[] categories, PresentRarity[] rarities)
	{
		// Fetches one page; the response replaces the list data and ResetList redraws the view.
		// The bool from SetPresentContentList is not used here, so ResetList runs after every
		// response.
		MenuNetworkManager.PostPresentList(
			gameObject, page_id,
			sort, categories, rarities,
			(PresentRes res) => {
				SetPresentContentList(
					res.presents,
					res.count,
					res.perpage);

				ResetList();
			}
		);
	}

	private void UpdatePresentList()
	{
		PostPresentList(_PageID, _NowSort, _NowCategory, _NowRarity);
	}
	#endregion

	#region Panel Buttons
	public void OnPresentAcceptanceClick() // 選択された受け取り必要品を受け取る
	{
		print("+++++ OnPresentAcceptanceClick");
		// Claims the selected presents: returns while a claim is in flight or when nothing is
		// selected, collects the visible selected rows for the pan-out animation, then sends the
		// IDs with the current page and filters so the response already holds the refreshed page.
		if(_IsConnecting)
		{
			return;
		}
		
		long[] ids = MenuGameData.GetInstance().SelectionPresents.Selects();
		if(ids.Length <= 0)
		{
			MessageDialogSimple.OpenOK(
				"エラー",
				"選択されていません。",
				0.15f
			);
			return;
		}

		WaitingAnimation.instance.SetConnecting(true);

		var lists = _CameraListView.lists;
		var panels = new List<GameObject>();
		// Only active rows are checked; each row's present ID is found by using its Index into
		// PresentIDs and is then matched against the selected IDs.
		for(int i = 0; i < lists.Count; ++i)
		{
			if(lists[i].active == false)
				continue;

			var content = lists[i].content.GetComponent<ItemStockListContent>();
			if(content != null)
			{
				long id = MenuGameData.GetInstance().PresentIDs[content.Index];
				if(System.Array.Exists(ids, (long l) => l == id))
				{
					// Rows that will animate get DelpthOffset(20), and their objects are handed to
					// WaitingAnimationTopPan in UpdateUserData.
					content.DelpthOffset(20);
					panels.Add(lists[i].content);
				}
			}
		}

		if(ids.Length > 0)
		{
			PresentSort sort = GetOrderPresentSort();
			PresentCategory[] categories = GetOrderPresentCategories();
			PresentRarity[] rarities = GetOrderPresentRarities();
			_IsConnecting = true;

			MenuNetworkManager.PostPresentReceive(gameObject, ids, _PageID, sort, categories, rarities,
				delegate(PresentReceiveRes res) {
					WaitingAnimation.instance.SetConnecting(true);
					
					// If the current page no longer exists after the claim, SetPresentContentList
					// lowers _PageID and returns true, and that page is fetched again. Example: 21
					// presents at 20 per page while on page 1; claiming 1 leaves 20, so maxPage
					// becomes 0 and page 0 is requested. With a count of 0, no new request is
					// sent.
					bool update = SetPresentContentList(
						res.presents,
						res.count,
						res.perpage);
					
					if(res.count > 0)
					{
						if(update)
							UpdatePresentList();
					}

					// The result dialog and the reset of _IsConnecting happen in the user-info
					// callbacks of UpdateUserData, after the list data is updated.
					UpdateUserData(panels, res);
			});
		}
		else
		{
			WaitingAnimation.instance.SetConnecting(false);
		}
	}
	#endregion

	#region Method
	void UpdateUserData(List<GameObject> panels, PresentReceiveRes presentRes)
	{
		// Reloads user info under a screen lock; both callbacks clear the selection, stop the
		// connecting indicator and reset _IsConnecting, which is what makes claiming possible
		// again.
		ScreenLocker.Lock(
		Player.GetUserInfo(
			(UserRes res) => {
				MenuGameData.GetInstance().SyncPlayerData();

				// Queues the pan animation on the claimed rows, with FinishRegroup set as the
				// callback that redraws the list.
				WaitingAnimation.instance.PushTask(new WaitingAnimationTopPan(panels.ToArray(), 1f));
				WaitingAnimation.instance.SetCallback(FinishRegroup);
				WaitingAnimation.instance.SetConnecting(false);

				MenuAsyncTransManager.UpdateElectricNoticeBoard(true);

				OnPresentCancelAllClick();
				// When some IDs were rejected, the dialog shows both counts and a note to check
				// the limits; otherwise it shows only the received count.
				if(presentRes.reject_ids.Length == 0)
				{
					MessageDialogSimple.OpenOK("受け取り完了",
					                           presentRes.receive_ids.Length + "件のアイテムを\n受け取りました。",
					                           0.15f
					                           );
				}
				else
				{
					string text = "受け取り完了 : " + presentRes.receive_ids.Length + "件\n受け取り未完了: " + presentRes.reject_ids.Length + "件\n\n[FF0000]※部隊、宿舎、または装備の上限数をご確認ください。";
					MessageDialogSimple.OpenOK("結果",
					                           text,
					                           0.15f
					                           );
				}
				_IsConnecting = false;
			},
			(string error) => {
				print("*** Failed.");

				OnPresentCancelAllClick();

				WaitingAnimation.instance.SetConnecting(false);
				
				MessageDialogSimple.OpenOK("受け取り失敗", error, 0.15f);

				_IsConnecting = false;
			}
		));
	}

	private bool SetPresentContentList(Present[] presents, int totalNum, int perpage)
	{
		print("+++++ SetPresentContentList : " + totalNum + "/" + perpage);
		// Replaces PresentIDs with this page's IDs in response order, shows the total and works
		// out the last zero-based page. Example: 40 presents at 20 per page give 40/20 = 2 with
		// remainder 0, so maxPage is 1; 45 give 2 with remainder 5, so maxPage stays 2; 0 gives 0.
		// Returns true only when _PageID was past maxPage and got clamped, and then ListFilter is
		// left as it was. A perpage of 0 throws DivideByZeroException.
		var presentIDs = new List<long>();
		foreach (Present present in presents)
		{
			presentIDs.Add(present.id);
		}

		MenuGameData.GetInstance().InitPresentItemList(presentIDs);

		// テキストの更新
		if(_Possession != null)
		{
			_Possession.text = totalNum.ToString();
		}
		Player.present_count = totalNum;
		
		int maxPage = totalNum / perpage;
		int rest = totalNum % perpage;
		if(maxPage > 0 && rest == 0)
			maxPage--;
		if(_PageID > maxPage)
		{
			_PageID = maxPage;
			return true;
		}
		else
		{
			_ListFilter.Initialize(_PageID, maxPage);
			return false;
		}
	}

	private void ResetList()
	{
		// Moves the list back to its origin, sizes the scroll area to the PresentIDs count,
		// refreshes the rows and updates the scroll bar.
		_CameraListView.transform.localPosition = new Vector3(0, 0, 0);
		
		_UIRoot.SetActive(true);
		_CameraListView.gameObject.SetActive(true);
		_CameraListView.ResetScrollArea(MenuGameData.GetInstance().PresentIDs.Count);
		
		_CameraListView.ContentUpdate();
		
		_CameraListView.draggableCamera.OnScrollBar();
	}
	
	private void FinishRegroup()
	{
		// Runs as the callback set for the pan animation; after ResetList it refreshes the rows
		// and the scroll bar once more.
		ResetList();
		
		_CameraListView.ContentUpdate();
		
		_CameraListView.draggableCamera.OnScrollBar();
	}
	#endregion

	#region Filter events

	private void Selection_UnselectAll()
	{
		print("UnselectAll");
		
		// The selection data is cleared for every ID; only the active rows have their checkmarks
		// cleared here.
		MenuGameData.GetInstance().SelectionPresents.ClearSelects();
		
		for(int i = 0; i < _CameraListView.lists.Count; ++i)
		{
			
			if(_CameraListView.lists[i].active == false)
				continue;
			
			var content = _CameraListView.lists[i].content.GetComponent<ItemStockListContent>();
			
			content.Unselect();
		}
	}
	
	private void Selection_SelectAll()
	{
		// Selects every ID in PresentIDs, which holds the current page only, then checks the
		// visible rows.
		foreach (int i in MenuGameData.GetInstance().PresentIDs) {
			MenuGameData.GetInstance().SelectionPresents.Select(i);
		}
		
		for(int i = 0; i < _CameraListView.lists.Count; ++i)
		{
			
			if(_CameraListView.lists[i].active == false)
				continue;
			
			var content = _CameraListView.lists[i].content.GetComponent<ItemStockListContent>();
			
			content.Select();
		}
	}
	
	private void OnCheckBoxClick(ItemStockListContent sender)
	{
		// Toggles this row's present in the shared selection; clicks from rows owned by another
		// list view are ignored. Only the selection data changes here.
		if (sender.Owner == _CameraListView) {
			long id = MenuGameData.GetInstance().PresentIDs[sender.Index];
			if (MenuGameData.GetInstance().SelectionPresents.IsSelected(id)) {
				MenuGameData.GetInstance().SelectionPresents.Unselect(id);
				print("UnSelect :" + id + " index : " + sender.Index);
			} else {
				MenuGameData.GetInstance().SelectionPresents.Select(id);
				print("Select :" + id + " index : " + sender.Index);
			}
		}
	}
	
	private void OnSelectClick(ItemStockListContent sender)
	{
		if (sender.Owner == _CameraListView) {
			// A click on the row body is forwarded to the row's checkbox.
			sender.SetCheckBox();
		}
	}
	
	public void OnPresentSelectAllClick()
	{
		// Does nothing until a list response has filled PresentIDs; otherwise it selects all,
		// refreshes the rows and swaps the Select button for Cancel.
		if(MenuGameData.GetInstance().PresentIDs == null)
		{
			return;
		}
		
		Selection_SelectAll();
		
		_CameraListView.ContentUpdate();
		
		_ButtonSelect.gameObject.SetActive(false);
		_ButtonCancel.gameObject.SetActive(true);
	}
	
	public void OnPresentCancelAllClick()
	{
		// Also called after every claim, whether it succeeded or failed, to clear the selection
		// and restore the Select button.
		if(MenuGameData.GetInstance().PresentIDs == null)
		{
			return;
		}
		
		Selection_UnselectAll();
		
		_CameraListView.ContentUpdate();
		
		_ButtonCancel.gameObject.SetActive(false);
		_ButtonSelect.gameObject.SetActive(true);
	}
	#endregion

	#region Filter events
	public void OnPrevPageButtonDown()
	{
		_ListFilter.Prev();
	
		// The page is moved through ListFilter, and its Index becomes the page to fetch.
		ChangePageView(_ListFilter.Index);
	}

	public void OnNextPageButtonDown()
	{
		_ListFilter.Next();
	
		ChangePageView(_ListFilter.Index);
	}

	public void ChangePageView(int pageID)
	{
		// Stores the page and fetches it with the current filters.
		_PageID = pageID;
		UpdatePresentList();
	}
	#endregion

	#region Panel Operations
	public void OnBackPageClick()
	{
		// Returns to the screen recorded as PrevMoniker, which BarracksMenuView.BeginPageOut sets;
		// any other index goes to the barracks.
		if(MenuGameData.GetInstance().PrevMoniker.Index == (int)MonikerIndex.Home)
			_MyRoomTop.OnHomeClick();
		else if(MenuGameData.GetInstance().PrevMoniker.Index == (int)MonikerIndex.Advance)
			_MyRoomTop.OnAdvanceClick();
		else if(MenuGameData.GetInstance().PrevMoniker.Index == (int)MonikerIndex.Troops)
			_MyRoomTop.OnTroopsClick();
		else if(MenuGameData.GetInstance().PrevMoniker.Index == (int)MonikerIndex.Friends)
			_MyRoomTop.OnFriendsClick();
		else
			_MyRoomTop.OnBarracksClick();
	}

	public void OnCloseOrderPanel(PresentOrderPanel order)
	{
	}

	private void OnEnterOrderPanel(PresentOrderPanel order)
	{
		// Applies the order panel's choice: the cover follows the same all-four-bits rule, the
		// sort order maps to a date sort, and each enabled category fills its own slot in a
		// four-element array. Slots of disabled categories keep the enum's default value. The
		// choice is saved, the selection and page are reset, and the panel is closed.
		if(((int)order.GetMask() & (int)SortMaskItemReward.Item) > 0 &&
		   ((int)order.GetMask() & (int)SortMaskItemReward.Unit) > 0 &&
		   ((int)order.GetMask() & (int)SortMaskItemReward.Weapon) > 0 &&
		   ((int)order.GetMask() & (int)SortMaskItemReward.Avatar) > 0)
		{
			_SortButtonCover.SetActive(false);
		}
		else
		{
			_SortButtonCover.SetActive(true);
		}


		print("+++++ OnEnterOrderPanel");

		_Order = order;
		// rarities
		PresentRarity[] rarities = new PresentRarity[]{
			PresentRarity.Rare1, PresentRarity.Rare2, PresentRarity.Rare3,
			PresentRarity.Rare4, PresentRarity.Rare5,
		};
		// sort
		
		PresentSort sort = PresentSort.DateAsc;
		
		// Any SortOrder other than Asc or Desc keeps DateAsc.
		switch (_Order.GetSortOrder()) {
		case SortOrder.Asc:
			sort = PresentSort.DateAsc;
			break;
		case SortOrder.Desc:
			sort = PresentSort.DateDesc;
			break;
		}
		bool isItem = order.IsEnabled(SortMaskItemReward.Item);
		bool isUnit = order.IsEnabled(SortMaskItemReward.Unit);
		bool isWeapon = order.IsEnabled(SortMaskItemReward.Weapon);
		bool isAvatar = order.IsEnabled(SortMaskItemReward.Avatar);
		
		PresentCategory[] categories = new PresentCategory[4];
		if(isItem)categories[0] = PresentCategory.Item;
		if(isUnit)categories[1] = PresentCategory.Unit;
		if(isWeapon)categories[2] = PresentCategory.Weapon;
		if(isAvatar)categories[3] = PresentCategory.Avatar;
		
		// The saved mask and order are what SetSortDataLoad and BeginPageIn read on the next
		// visit.
		GameOptionManager.GetGameOption().SetSortMenuData(GameOption.SortMenuType.PresentList,(int)order.GetMask(),(int)order.GetSortOrder(),0);


		Selection_UnselectAll();
		
		_ListFilter.Initialize(0, 0);
		// ChangePageView posts with the previous _NowSort and _NowCategory, because the new values
		// are stored only after the following PostPresentList; both requests are sent.
		ChangePageView(_ListFilter.Index);
		
		PostPresentList(_PageID, sort, categories, rarities);

		_NowSort = sort;
		_NowCategory = categories;
		_NowRarity = rarities;
		
		order.ClosePanel();
	}
	#endregion

	/// <summary>
	/// Comparisons for sorting EquipmentListItem values by subtraction: the Desc form returns b -
	/// a, so levels 5 and 3 give -2 and 5 sorts first.
	/// </summary>
	public static int CompareLevel_Desc(EquipmentListItem a, EquipmentListItem b)
	{
		return b.level - a.level;
	}
	public static int CompareLevel_Asc(EquipmentListItem a, EquipmentListItem b)
	{
		return a.level - b.level;
	}
	public static int CompareRarity_Desc(EquipmentListItem a, EquipmentListItem b)
	{
		return b.rarity - a.rarity;
	}
	public static int CompareRarity_Asc(EquipmentListItem a, EquipmentListItem b)
	{
		return a.rarity - b.rarity;
	}
	
	#region Panel Buttons
	//パネルボタン
	public void OnButtonExtensionBarrack()
	{
		Debug.Log("OnButtonExtensionBarrack");
		// Asks the server for the price, the amount added per extension and the limit, then opens
		// one of three dialogs: limit reached, confirm purchase, or not enough Player.user.vel
		// with an offer to open the shop.
		MenuNetworkManager.PostUserBarrack_ext_confirm(
			this.gameObject,
			delegate (UserBarrack_ext_confirmRes res) {
			_ExtensionPrice = res.price;
			_ExtensionLimit = res.limit;
			_ExtensionAddNum = res.addnum;
			
			// Extensions done so far are derived from the extra capacity: additional_unit 30 with
			// addnum 10 gives 3, and with a limit of 3 the limit dialog is shown. When addnum is
			// 0, it divides by 1, so ex_count equals additional_unit.
			int ex_count = 0;
			if( _ExtensionAddNum == 0 ){
				ex_count = (Player.user.additional_unit/1);
			}else{
				ex_count = (Player.user.additional_unit/_ExtensionAddNum);
			}
			
			Debug.Log("魔石消費数=" + _ExtensionPrice + " | 1回の増加量=" + _ExtensionAddNum + " | 拡張回数の上限=" + _ExtensionLimit + " | 現在の拡張回数=" + ex_count);

			
			if(ex_count >= res.limit) {
				int MessageId = 10044;
				string mes_title = string.Empty;
				string mes_msg = string.Empty;
				
				// Each dialog takes its title and text from MstMessage when the ID exists, and
				// falls back to built-in text otherwise.
				if(MstMessage.instance.Search(MessageId) == null) {
					mes_title = "拡張上限";
					mes_msg = "これ以上は拡張できません（仮）";
				} else {
					mes_title = MstMessage.instance.Search(MessageId).title;
					mes_msg = MstMessage.instance.Search(MessageId).message;
				}
				
				MessageDialog.OpenOK(mes_title, mes_msg, 0.25f, this.gameObject);
				return;
			}
			
			if(Player.user.vel >= _ExtensionPrice) {
				int MessageId = 10041;
				string mes_title = string.Empty;
				string mes_msg = string.Empty;
				
				if(MstMessage.instance.Search(MessageId) == null) {
					mes_title = "購入ダイアログ";
					mes_msg = "購入（仮）：値段：" + _ExtensionPrice;
				} else {
					mes_title = MstMessage.instance.Search(MessageId).title;
					var args = new Dictionary<string, string>();
					args["VelUse"] = _ExtensionPrice.ToString();
					
					args["BeforeVel"] = Player.user.vel.ToString();
					args["AfterVel"] = (Player.user.vel - _ExtensionPrice).ToString();
					
					args["BeforeCapacity"] = PlayerManager.GetBarracksMaxCount().ToString();
					// Capacity after the purchase is the current max plus addnum.
					args["AfterCapacity"] = (PlayerManager.GetBarracksMaxCount() + _ExtensionAddNum).ToString();
					
					mes_msg = MessageManager.GetMessage(MessageId, args);
				}
				
				// The confirm callback is given by method name, so OnBarrackExtensionFinish must
				// keep this exact name; the same holds for OnPurchaseCoin and
				// OnEquipCapacityExtension.
				MessageDialog.Open(mes_title, mes_msg, 0.25f, this.gameObject, "OnBarrackExtensionFinish");
			} else {
				int MessageId = 10043;
				string mes_title = string.Empty;
				string mes_msg = string.Empty;
				
				if(MstMessage.instance.Search(MessageId) == null) {
					mes_title = "魔石不足";
					mes_msg = "魔石を購入しますか？（仮）";
				} else {
					mes_title = MstMessage.instance.Search(MessageId).title;
					var args = new Dictionary<string, string>();
					args["WantVel"] = _ExtensionPrice.ToString();
					mes_msg = MessageManager.GetMessage(MessageId, args);
				}
				
				MessageDialog.Open(mes_title, mes_msg, 0.25f, this.gameObject, "OnPurchaseCoin");
			}
		});
	}

	public void OnButtonExtensionEquipment()
	{
		// Zeroes the stored extension values, then follows the same three-dialog flow as the
		// barracks version, using additional_equipment and the equipment max count.
		_ExtensionPrice = _ExtensionLimit = _ExtensionAddNum = 0;

		Debug.Log("OnButtonExtensionEquipment");
		MenuNetworkManager.PostUserEquip_ext_confirm(
			this.gameObject,
			delegate (UserEquip_ext_confirmRes res) {
			_ExtensionPrice = res.price;
			_ExtensionLimit = res.limit;
			_ExtensionAddNum = res.addnum;
			
			int ex_count = 0;
			if( _ExtensionAddNum == 0 ){
				ex_count = (Player.user.additional_equipment/1);
			}else{
				ex_count = (Player.user.additional_equipment/_ExtensionAddNum);
			}
			
			Debug.Log("魔石消費数=" + _ExtensionPrice + " | 1回の増加量=" + _ExtensionAddNum + " | 拡張回数の上限=" + _ExtensionLimit + " | 現在の拡張回数=" + ex_count);
			
			if(ex_count >= res.limit) {
				int MessageId = 10054;
				string mes_title = string.Empty;
				string mes_msg = string.Empty;
				
				if(MstMessage.instance.Search(MessageId) == null) {
					mes_title = "拡張上限";
					mes_msg = "これ以上は拡張できません（仮）";
				} else {
					mes_title = MstMessage.instance.Search(MessageId).title;
					mes_msg = MstMessage.instance.Search(MessageId).message;
				}
				
				MessageDialog.OpenOK(mes_title, mes_msg, 0.25f, this.gameObject);
				return;
			}
			
			if(Player.user.vel >= _ExtensionPrice) {
				int MessageId = 10051;
				string mes_title = string.Empty;
				string mes_msg = string.Empty;
				
				if(MstMessage.instance.Search(MessageId) == null) {
					mes_title = "購入ダイアログ";
					mes_msg = "購入（仮）：値段：" + _ExtensionPrice;
				} else {
					mes_title = MstMessage.instance.Search(MessageId).title;
					var args = new Dictionary<string, string>();
					args["VelUse"] = _ExtensionPrice.ToString();
					
					args["BeforeVel"] = Player.user.vel.ToString();
					args["AfterVel"] = (Player.user.vel - _ExtensionPrice).ToString();
					
					args["BeforeCapacity"] = PlayerManager.GetEquipmentMaxCount().ToString();
					args["AfterCapacity"] = (PlayerManager.GetEquipmentMaxCount() + _ExtensionAddNum).ToString();
					
					mes_msg = MessageManager.GetMessage(MessageId, args);
				}
				
				MessageDialog.Open(mes_title, mes_msg, 0.25f, this.gameObject, "OnEquipCapacityExtension");
			} else {
				int MessageId = 10053;
				string mes_title = string.Empty;
				string mes_msg = string.Empty;
				
				if(MstMessage.instance.Search(MessageId) == null) {
					mes_title = "魔石不足";
					mes_msg = "魔石を購入しますか？（仮）";
				} else {
					mes_title = MstMessage.instance.Search(MessageId).title;
					var args = new Dictionary<string, string>();
					args["WantVel"] = _ExtensionPrice.ToString();
					mes_msg = MessageManager.GetMessage(MessageId, args);
				}
				
				MessageDialog.Open(mes_title, mes_msg, 0.25f, this.gameObject, "OnPurchaseCoin");
			}
		});
	}
	
	private void OnBarrackExtensionFinish()
	{
		// Runs when the barracks confirm dialog is accepted; a response with errmsg is only logged
		// and no dialog opens.
		MenuNetworkManager.PostUserBarrack_extension(
			this.gameObject,
			delegate (UserBarrack_extensionRes res) {
			
			
			if( !string.IsNullOrEmpty(res.errmsg) ){
				Debug.Log("エラー:" + res.errmsg );
				return; 
			} 
			
			int MessageId = 10042;
			string mes_title = string.Empty;
			string mes_msg = string.Empty;
			
			if(MstMessage.instance.Search(MessageId) == null) {
				mes_title = "宿舎拡張完了";
				mes_msg = "宿舎を拡張しました（仮）";
			} else {
				mes_title = MstMessage.instance.Search(MessageId).title;
				var args = new Dictionary<string, string>();
				
				// Before-capacity is the current max minus _ExtensionAddNum, so it relies on the
				// max already including the extension and on _ExtensionAddNum still holding the
				// confirm response's value.
				args["BeforeCapacity"] = (PlayerManager.GetBarracksMaxCount() - _ExtensionAddNum).ToString();
				args["AfterCapacity"] = PlayerManager.GetBarracksMaxCount().ToString();
				
				mes_msg = MessageManager.GetMessage(MessageId, args);
			}
			
			MessageDialog.OpenOK(mes_title, mes_msg, 0.25f, this.gameObject);
		});
	}
	
	private void OnEquipCapacityExtension()
	{
		// Equipment counterpart of OnBarrackExtensionFinish, with the same errmsg handling and
		// before/after computation.
		MenuNetworkManager.PostUserEquip_extension(
			this.gameObject,
			(UserEquip_extensionRes res) => {
				
				
				if( !string.IsNullOrEmpty(res.errmsg) ){
					Debug.Log("エラー:" + res.errmsg);
					return; 
				} 
				
				int MessageId = 10052;
				string mes_title = string.Empty;
				string mes_msg = string.Empty;

				if(MstMessage.instance.Search(MessageId) == null) {
					mes_title = "拡張完了";
					mes_msg = "装備所持数を拡張しました（仮）";
				} else {
					mes_title = MstMessage.instance.Search(MessageId).title;
					var args = new Dictionary<string, string>();
					
					args["BeforeCapacity"] = (PlayerManager.GetEquipmentMaxCount() - _ExtensionAddNum).ToString();
					args["AfterCapacity"] = PlayerManager.GetEquipmentMaxCount().ToString();
					
					mes_msg = MessageManager.GetMessage(MessageId, args);
				}
				
				MessageDialog.OpenOK(mes_title, mes_msg, 0.25f, this.gameObject);
			});
	}
	
	//魔石が足りないと言われたとき処理
	void OnPurchaseCoin()
	{
		ShopDialog.CreateDialog(null);
	}

	#region Panel Buttons
	public void OnBackButtonClicked()
	{
		// Goes back to the item exchange tab when this page was entered from the shop's exchange
		// tab, and otherwise to the barracks.
		if(MenuGameData.GetInstance().PrevSubMoniker.IsEqual(MonikerIndex.Shop, (int)ShopTopTabView.TabType.ItemExchange) == true)
		{
			_MyRoomTop.OnBarracksItemExchangeClick();
		}
		else
		{
			_MyRoomTop.OnBarracksClick();
		}
	}
	#endregion
	#endregion

	private void SetSortDataLoad()
	{
		// Rebuilds the three filter fields from the saved settings, with every rarity included; a
		// saved order other than Asc or Desc leaves _NowSort unchanged. The fields are set before
		// the page reset, so ChangePageView and the following PostPresentList both post with the
		// same filters.
		SortMaskItemReward tmpMask = (SortMaskItemReward)GameOptionManager.GetGameOption().GetSortMask(GameOption.SortMenuType.PresentList);
		SortOrder tmpOrder = (SortOrder)GameOptionManager.GetGameOption().GetSortOrder(GameOption.SortMenuType.PresentList);
		
		//レアリティは全表示
		PresentRarity[] rarities = new PresentRarity[]{
			PresentRarity.Rare1, PresentRarity.Rare2, PresentRarity.Rare3,
			PresentRarity.Rare4, PresentRarity.Rare5,
		};
		_NowRarity = rarities;
		
		switch (tmpOrder) {
		case SortOrder.Asc:
			_NowSort = PresentSort.DateAsc;
			break;
		case SortOrder.Desc:
			_NowSort = PresentSort.DateDesc;
			break;
		}
		
		PresentCategory[] categories;
		
		categories = new PresentCategory[4];
		if((tmpMask & SortMaskItemReward.Item) > 0)
			categories[0] = PresentCategory.Item;
		if((tmpMask & SortMaskItemReward.Unit) > 0)
			categories[1] = PresentCategory.Unit;
		if((tmpMask & SortMaskItemReward.Weapon) > 0)
			categories[2] = PresentCategory.Weapon;
		if((tmpMask & SortMaskItemReward.Avatar) > 0)
			categories[3] = PresentCategory.Avatar;
		
		
		_NowCategory = categories;
		
		
		
		Selection_UnselectAll();
		
		_ListFilter.Initialize(0, 0);
		ChangePageView(_ListFilter.Index);
		PostPresentList(_PageID, _NowSort, _NowCategory, _NowRarity);
	}
}
