/*
 * Shows the list of units to choose from for buildup. It uses two camera lists, units and billets,
 * placed 640 apart, that slide between modes. BeginPageIn places both lists for the current
 * TroopsUnitSelect mode and restores the saved BuildupUnit sort settings. It then sorts the units,
 * filters them through UnitManager into MenuGameData, and subscribes to the selection-mode event,
 * which BeginPageOut removes. Update springs the lists toward the active mode each frame. The sort
 * panel flow runs OnEnterOrderPanel then OnEnterOrderPanel_CallBack, which rebuilds the list and
 * saves the settings. Icon and select clicks store the tapped ID in MenuGameData and hand off to
 * MyRoomTop.
 */
using UnityEngine;
using System.Collections.Generic;


public class BuildupUnitListView : SubPageContent
{
	[SerializeField]
	private MyRoomTop _MyRoomTop;


	[SerializeField]
	private MenuBackgroundController _MenuBackground;


	[SerializeField]
	private GameObject _UnitsUIRoot;


	[SerializeField]
	private CameraListView _UnitsCameraListView;


	[SerializeField]
	private GameObject _BilletsUIRoot;


	[SerializeField]
	private CameraListView _BilletsCameraListView;


	[SerializeField]
	private GameObject _SortButtonCover;
	[SerializeField]
	private TroopsHeaderMainControl _ExchangeHeader;

	/// <summary>
	/// Moniker saved in BeginPageIn and passed on when the simple unit view opens.
	/// </summary>
	private WinMoniker _ThisMoniker;

	// 並び変え画面
	private UnitListOrderPanel _UnitListOrderPanel;

	// 位置用バネ
	private PositionSpring _PageSpring = new PositionSpring();



	//獲得時ソート条件
	SortMaskUnit _SortMaskUnit = SortMaskUnit.DefaultALL;
	//昇順降順
	SortOrder _SortOrder = SortOrder.Desc;
	//ソート条件
	SortType _SortType = SortType.Rarity;
	public override void BeginPageIn( WinMoniker thisMoniker)
	{
		_ThisMoniker = thisMoniker;

		// 兵士と兵舎の遷移を入れ替える
		if (TroopsMainListMode.Unit == MenuGameData.GetInstance().TroopsUnitSelect)
		{
			// Unit mode starts the unit list at x=0 and billets at 640, which are Update's rest
			// positions, so nothing slides on entry.
			_UnitsCameraListView.transform.localPosition = new Vector3(0, 0, 0);
			_BilletsCameraListView.transform.localPosition = new Vector3(640, 0, 0);

			_UnitsUIRoot.SetActive(true);
			_UnitsCameraListView.gameObject.SetActive(true);
			_BilletsUIRoot.SetActive(false);
			_BilletsCameraListView.gameObject.SetActive(false);

			ChangeAnimation(true);

			_ExchangeHeader.OnChangeUnitSelectMode();

		}
		else
		{
			// Billet mode rests with units at -640 and billets at 0.
			_UnitsCameraListView.transform.localPosition = new Vector3(-640, 0, 0);
			_BilletsCameraListView.transform.localPosition = new Vector3(0, 0, 0);

			_UnitsUIRoot.SetActive(false);
			_UnitsCameraListView.gameObject.SetActive(false);
			_BilletsUIRoot.SetActive(true);
			_BilletsCameraListView.gameObject.SetActive(true);

			ChangeAnimation(false);
            _ExchangeHeader.OnChangeBilletSelectMode();
		}

		// Without a GameOption the field defaults stay: DefaultALL mask, descending order, rarity
		// sort.
		if (GameOptionManager.GetGameOption() != null)
		{
			GameOption.SortMenuType type = new GameOption.SortMenuType();
			type = GameOption.SortMenuType.BuildupUnit;

			GameOption gameOption = GameOptionManager.GetGameOption();

			_SortMaskUnit = (SortMaskUnit)gameOption.GetSortMask(type);
			_SortOrder = (SortOrder)gameOption.GetSortOrder(type);
			_SortType = (SortType)gameOption.GetSortType(type);

			// The sort button cover is shown when CheckSortMask is true for the restored mask;
			// OnEnterOrderPanel_CallBack runs the same test after a re-sort.
			if (gameOption.CheckSortMask(_SortMaskUnit))
			{
				_SortButtonCover.SetActive(true);
			}
			else
			{
				_SortButtonCover.SetActive(false);
			}
		}

		// Units are sorted first, then passed through GetDispenseBuildupImpossibleUnits, and that
		// result becomes MenuGameData's unit sort list.
		List<Unit> orderUnits = UnitListOrderManager.CreateUnits(_SortMaskUnit, _SortOrder, _SortType);

		print("orderUnits : " + orderUnits.Count);

		List<Unit> listUpUnits = UnitManager.GetDispenseBuildupImpossibleUnits(orderUnits);

		print("listUpUnits : " + listUpUnits.Count);

		// デッキ編成：リスト方式
		MenuGameData.GetInstance().InitUnitSortList(listUpUnits.ToArray(), null);

		// Passing false skips clearing inside ResetList. The unit and billet selections are
		// cleared just below, while friend selections are left as they are.
		ResetList(false);


		MenuGameData.GetInstance().SelectionUnits.ClearSelects();
		MenuGameData.GetInstance().SelectionBillets.ClearSelects();
		// Added on every page-in and removed in BeginPageOut, so each page-in must be paired with
		// a page-out or the handler is added twice.
		MenuGameData.GetInstance().OnTroopsUnitSelectUpdated += new MenuGameData.OnChangeEventDelegate(OnTroopsChangeUpdated);
	}


	public override void EndPageIn(WinMoniker thisMoniker)
	{
	}

	public override void BeginPageOut(WinMoniker thisMoniker)
	{
		MenuGameData.GetInstance().PrevMoniker = thisMoniker;
		// A new delegate instance still removes the earlier one, because delegates compare equal
		// by target and method.
		MenuGameData.GetInstance().OnTroopsUnitSelectUpdated -= new MenuGameData.OnChangeEventDelegate(OnTroopsChangeUpdated);
	}

	public override void EndPageOut(WinMoniker thisMoniker)
	{
		// Both lists drop their scroll areas and stock and are hidden, so the next BeginPageIn
		// starts from empty lists.
		_UnitsCameraListView.DeleteScrollArea();
		_UnitsCameraListView.DeleteStock();

		_UnitsUIRoot.SetActive(false);
		_UnitsCameraListView.gameObject.SetActive(false);

		_BilletsCameraListView.DeleteScrollArea();
		_BilletsCameraListView.DeleteStock();

		_BilletsUIRoot.SetActive(false);
		_BilletsCameraListView.gameObject.SetActive(false);
	}



	private void ChangeAnimation(bool isTroops)
	{
	}

	public void OnTroopsChangeUpdated()
	{
	}


	/// <summary>
	/// Enables SELECT_UNIT_ALL and disables SELECT_UNITUNLIMIT. It can also clear unit, billet and
	/// friend selections. It then sizes each list's scroll area to the current UnitIDs and
	/// BilletIDs counts.
	/// </summary>
	private void ResetList(bool selectionClear = true)
	{
		MenuGameData.GetInstance().ListOptionEnable(MenuGameData.LISTOPTION.SELECT_UNIT_ALL);
		MenuGameData.GetInstance().ListOptionDisable(MenuGameData.LISTOPTION.SELECT_UNITUNLIMIT);

		if (selectionClear)
		{
			MenuGameData.GetInstance().SelectionUnits.ClearSelects();
			MenuGameData.GetInstance().SelectionBillets.ClearSelects();
			MenuGameData.GetInstance().SelectionFriends.ClearSelects();
		}

		_UnitsCameraListView.ResetScrollArea(MenuGameData.GetInstance().UnitIDs.Count);
		_BilletsCameraListView.ResetScrollArea(MenuGameData.GetInstance().BilletIDs.Count);
	}


	/// <summary>
	/// Used after a re-sort. It clears selections, resizes both lists and refreshes their content.
	/// In billet mode it also calls OnScrollBar on the billet list's draggable camera.
	/// </summary>
	private void FinishRegroup()
	{
		ResetList(true);
		_UnitsCameraListView.ContentUpdate();
		_BilletsCameraListView.ContentUpdate();
		if (TroopsMainListMode.Unit == MenuGameData.GetInstance().TroopsUnitSelect)
		{
		}
		else
		{
			_BilletsCameraListView.draggableCamera.OnScrollBar();
		}
	}


	// Use this for initialization
	private void Start()
	{
		// Sets the spring up once, before Update first uses it to slide the lists.
		_PageSpring.SetKV(32, 16, 0, 5);
	}


	// Update is called once per frame
	private void Update()
	{
		// Only the unit list's x is tracked; the billet list is always placed 640 to its right, so
		// the pair moves as one.
		Vector3 pos = _UnitsCameraListView.transform.localPosition;

		if (TroopsMainListMode.Unit == MenuGameData.GetInstance().TroopsUnitSelect)
		{
			// Unit mode rests at x=0. While the lists are away from it, the unit side is shown, a
			// snapped spring is reset so it can move again, and both lists step toward 0. Once at
			// 0, the billet side is hidden.
			if (pos.x != 0)
			{
				_UnitsUIRoot.SetActive(true);
				_UnitsCameraListView.gameObject.SetActive(true);
				if (_PageSpring.Snapped)
				{
					_PageSpring.Reset();
				}
				// For example, after a switch from billet mode the unit list is at -640. The
				// spring moves it toward 0, and the billet list follows at pos.x+640, ending at
				// 640.
				pos.x = _PageSpring.Update(0, pos.x, Time.deltaTime);
				_UnitsCameraListView.transform.localPosition = pos;
				pos.x += 640;
				_BilletsCameraListView.transform.localPosition = pos;
			}
			else
			{
				_BilletsUIRoot.SetActive(false);
				_BilletsCameraListView.gameObject.SetActive(false);
			}
		}
		else
		{
			// Billet mode rests with the unit list at -640 and billets at 0. The unit side is
			// hidden once the slide ends.
			if (pos.x != -640)
			{
				_BilletsUIRoot.SetActive(true);
				_BilletsCameraListView.gameObject.SetActive(true);
				if (_PageSpring.Snapped)
				{
					_PageSpring.Reset();
				}
				pos.x = _PageSpring.Update(-640, pos.x, Time.deltaTime);
				_UnitsCameraListView.transform.localPosition = pos;
				pos.x += 640;
				_BilletsCameraListView.transform.localPosition = pos;
			}
			else
			{
				_UnitsUIRoot.SetActive(false);
				_UnitsCameraListView.gameObject.SetActive(false);
			}
		}

	}


	/**************************************************************************
	 * 汎用的なイベント、メソッド
	 *************************************************************************/


	/// <summary>
	/// 呼び出し中画面を変える
	/// </summary>
	public void OnChangeTroopsSelectMode()
	{
	}





	/// <summary>
	/// 並び変えボタンが押された場合
	/// </summary>
	public void OpenPanel()
	{

	}


	public void OnCloseOrderPanel(UnitListOrderPanel order)
	{
	}



	/// <summary>
	/// Called when the sort panel is confirmed. It saves the panel and builds a trial list with the
	/// panel's mask, order and type. If that list is empty, it shows message 10026 from MstMessage,
	/// and the dialog names OnEnterOrderPanel_CallBack as its callback. Otherwise it calls that
	/// method at once.
	/// </summary>
	private void OnEnterOrderPanel(UnitListOrderPanel order)
	{
		Debug.Log("BuildupUnitListView:OnEnterOrderPanel");



		_UnitListOrderPanel = order;

		//現在の並び替え条件が現在のユニットに適合しているかチェック
		SortMaskUnit mask = order.GetMask();


		//現在のソート条件で生成ユニットのリスト
		SortOrder sortOrder = order.GetSortOrder(); ;
		SortType sortType = order.GetSortType();


		List<Unit> orderUnits = UnitListOrderManager.CreateUnits(mask, sortOrder, sortType);


		//実際にかかるユニットの数チェック
		if (orderUnits.Count == 0)
		{
			//0体の場合にはエラー
			int messageID = 10026;
			string title = MstMessage.instance.Search(messageID).title;
			string message = MstMessage.instance.Search(messageID).message;
			MessageDialogSimple.instance.BeginOpen(title, message, 0.25f, gameObject, "OnEnterOrderPanel_CallBack", null);
		}
		else
		{
			OnEnterOrderPanel_CallBack();
		}

	}

	/// <summary>
	/// Reads the panel saved by OnEnterOrderPanel, so it must run after that call. It updates the
	/// sort button cover and copies the panel's settings into the fields. Then it rebuilds and
	/// filters the unit list, refreshes the views through FinishRegroup, saves the settings under
	/// BuildupUnit, and closes the panel.
	/// </summary>
	private void OnEnterOrderPanel_CallBack()
	{
		UnitListOrderPanel order = _UnitListOrderPanel;


		// Unlike BeginPageIn, this path needs GameOptionManager to return a GameOption.
		GameOption gameOption = GameOptionManager.GetGameOption();

		if (gameOption.CheckSortMask(order.GetMask()))
		{
			_SortButtonCover.SetActive(true);
		}
		else
		{
			_SortButtonCover.SetActive(false);
		}

		_SortMaskUnit = order.GetMask();
		_SortOrder = order.GetSortOrder();
		_SortType = order.GetSortType();

		Debug.Log("***** SetOrder  Order:" + order.GetSortOrder()
			+ " Type:" + order.GetSortType()
			+ " mask:" + order.GetMask());


		//現在のソート条件で生成ユニットのリスト
		List<Unit> orderUnits = UnitListOrderManager.CreateUnits(_SortMaskUnit, _SortOrder, _SortType);


		//生成ユニットリストから強化可能ユニットのリストを構築
		List<Unit> buildupUnits = UnitManager.GetDispenseBuildupImpossibleUnits(orderUnits);

		MenuGameData.GetInstance().InitUnitSortList(buildupUnits.ToArray(), null);


		print("buildupUnits : " + buildupUnits.Count);

		FinishRegroup();

		//ソートの条件を記録
		GameOption.SortMenuType type = new GameOption.SortMenuType();
		type = GameOption.SortMenuType.BuildupUnit;

		GameOption gameOption2 = GameOptionManager.GetGameOption();
		// BeginPageIn reads these saved values back on the next page-in.
		gameOption2.SetSortMenuData(type, (int)_SortMaskUnit, (int)_SortOrder, (int)_SortType);

		order.ClosePanel();
	}


	/// <summary>
	/// Routes a tapped icon by the list that owns it. The index is looked up in UnitIDs or
	/// BilletIDs, and that ID becomes FocusUnitID. Unit and billet selections are cleared, and
	/// MyRoomTop opens the simple unit view with this page's moniker. A sender owned by neither
	/// list is ignored.
	/// </summary>
	private void OnContentIconClick(UnitListContent sender)
	{
		if (sender.Owner == _UnitsCameraListView)
		{
			MenuGameData.GetInstance().FocusUnitID = MenuGameData.GetInstance().UnitIDs[sender.Index];
			MenuGameData.GetInstance().SelectionUnits.ClearSelects();
			MenuGameData.GetInstance().SelectionBillets.ClearSelects();
			_MyRoomTop.OnTroopsUnitSimpleViewClick(_ThisMoniker);
		}
		else if (sender.Owner == _BilletsCameraListView)
		{
			MenuGameData.GetInstance().FocusUnitID = MenuGameData.GetInstance().BilletIDs[sender.Index];
			MenuGameData.GetInstance().SelectionUnits.ClearSelects();
			MenuGameData.GetInstance().SelectionBillets.ClearSelects();
			_MyRoomTop.OnTroopsUnitSimpleViewClick(_ThisMoniker);
		}
	}


	/// <summary>
	/// Stores the selected row's ID as BaseUnitID and opens the enhance view; selections are not
	/// cleared on this path.
	/// </summary>
	private void OnContentSelectClick(UnitListContent sender)
	{
		if (sender.Owner == _UnitsCameraListView)
		{
			MenuGameData.GetInstance().BaseUnitID = MenuGameData.GetInstance().UnitIDs[sender.Index];
			_MyRoomTop.OnTroopsUnitEnhanceViewClick();
		}
		else if (sender.Owner == _BilletsCameraListView)
		{
			MenuGameData.GetInstance().BaseUnitID = MenuGameData.GetInstance().BilletIDs[sender.Index];
			_MyRoomTop.OnTroopsUnitEnhanceViewClick();
		}
	}




	/// <summary>
	/// ヘルプボタンから兵員強化説明を表示
	/// </summary>
	public void OnHelpClicked()
	{	
		// Opens the unit buildup help page in the in-game web view.
		WebViewManager.Instance.OpenBrowser(gameObject, "http://www.game-info.example/ingame/help/013.aspx", "兵員強化について", WebViewPanel.FooterType.Default);
	}
}
