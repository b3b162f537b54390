/*
 * Drives the first evolution page, where the player picks a base unit from one of two side-by-side
 * lists, units or billets. On page-in it clears the shared material selection and sets up both
 * camera lists. It fills them from fixed offline data or from the server reply, then shows owned
 * counts and icons for up to five evolution-type items. Update slides the lists, 640 apart, toward
 * the mode held in TroopsUnitSelect. A row click stores BaseUnitID in the shared menu data before
 * MyRoomTop is asked for the material view, which reads it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitEvolutionBaseView : SubPageContent
{
	[SerializeField]
	private MyRoomTop	_MyRoomTop = null;

	[SerializeField]
	private MenuBackgroundController	_MenuBackground = null;
	[SerializeField]
	private TroopsHeaderMainControl		_MenuBack = null;

	[SerializeField]
	private GameObject		_UnitsUIRoot = null;
	[SerializeField]
	private CameraListView	_UnitsCameraListView = null;
	[SerializeField]
	private GameObject		_BilletsUIRoot = null;
	[SerializeField]
	private CameraListView	_BilletsCameraListView = null;

	[SerializeField]
	private UIIcon[]	_RequiredItemIcons = null;
	[SerializeField]
	private UILabel[]	_RequiredItemLabel = null;

	private WinMoniker	_ThisMoniker = null;
	/// <summary>
	/// Eases the unit list's x toward its target in Update; its constants are set in Start.
	/// </summary>
	private PositionSpring	_PageSpring = new PositionSpring();

	private string _NotApplicable = "進化可能なユニットがありません。";

	public override void BeginPageIn( WinMoniker moniker )
	{
		_ThisMoniker = moniker;
		// With the list empty, GetTotalPoint sums to 0 until the material page adds entries again.
		MenuGameData.GetInstance().EvolutionMaterialItems.Clear();

		List<Unit>	unitSortList = UnitListOrderManager.CreateUnits(SortMaskUnit.DefaultALL, SortOrder.Desc, SortType.Rarity);

		MenuGameData.GetInstance().InitUnitSortList(unitSortList.ToArray(), null);
		// バレックス背景
		_MenuBackground.NextBarrackType(4);

		// Both lists start with no rows; the real counts arrive later through ResetScrollArea,
		// once the offline data or the server reply is ready.
		_UnitsCameraListView.ResetScrollArea(0);
		_BilletsCameraListView.ResetScrollArea(0);
		// The visible list sits at x 0 and the other 640 to its side, the same spots Update
		// settles on, so no slide runs on entry.
		if (MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Unit)
		{
			_UnitsCameraListView.transform.localPosition	= new Vector3(0.0f, 0.0f, 0.0f);
			_BilletsCameraListView.transform.localPosition	= new Vector3(640.0f, 0.0f, 0.0f);

			_UnitsUIRoot.SetActive(true);
			_UnitsCameraListView.gameObject.SetActive(true);

			_BilletsUIRoot.SetActive(false);
			_BilletsCameraListView.gameObject.SetActive(false);

			_MenuBack.OnChangeUnitSelectMode();
		}
		else
		{
			_UnitsCameraListView.transform.localPosition	= new Vector3(-640.0f, 0.0f, 0.0f);
			_BilletsCameraListView.transform.localPosition	= new Vector3(0.0f, 0.0f, 0.0f);

			_UnitsUIRoot.SetActive(false);
			_UnitsCameraListView.gameObject.SetActive(false);

			_BilletsUIRoot.SetActive(true);
			_BilletsCameraListView.gameObject.SetActive(true);

			_MenuBack.OnChangeBilletSelectMode();
		}

		// Offline, one evolvable unit with master id 10 is built, and the entry returned by
		// Search(10) has its unit id and five material ids set, two of them non-zero.
		if (Player.offline) {
			MenuGameData.GetInstance().EvolutionBillets.Clear();

			List<EvolutionUnit> evolutionUnits = new List<EvolutionUnit>();
			EvolutionUnit ev1 = new EvolutionUnit();
			ev1.id = 10;
			ev1.mst_id = 10;
			ev1.rate = 55;
			ev1.party_id = 0;
			ev1.level = 100;
			evolutionUnits.Add(ev1);
			MstUnitEvolution.Param p1 = MstUnitEvolution.instance.Search(10);
			p1.mstUnitId = 10;
			p1.mstItemId1 = 300000;
			p1.mstItemId2 = 300002;
			p1.mstItemId3 = 0;
			p1.mstItemId4 = 0;
			p1.mstItemId5 = 0;
			for (int j = 0; j < 10; j++) {
				MenuGameData.GetInstance().InitEvolutionUnits(evolutionUnits.ToArray());
			}

			// Sizes the unit list to 10 rows and the billet list to none.
			ResetScrollArea(10, 0);
		} else {
			// Online, any open message is closed before the request goes out.
			MessageWindow.Close();

			// Online, the lists are sized from the reply; an empty one shows the "no units"
			// message.
			MenuNetworkManager.PostUnitEvolutionList(this.gameObject,
				new JsonRpc.OnFusion_unitEvolution(
					res=> {							
						// A reply without units leaves both lists at the zero size set above, with
						// no message opened.
						if (res.units != null) {
							ResetScrollArea(MenuGameData.GetInstance().EvolutionUnits.Count, MenuGameData.GetInstance().EvolutionBillets.Count);
						} 
						return;
					}
				)
			);
		}

		// i counts only evolution-type items, in master list order. The first five each get a load
		// callback for their slot, and labels are written while i is within _RequiredItemLabel;
		// the third such item has i = 2 and goes to OnLoadRequiredIcon3 and label 2.
		int i = 0;
		foreach (MstItem.Param param in MstItem.instance.list) {
			if (param.subType == ItemSubType.UnitEvolution) {
				int itemCount = PlayerManager.GetPossessionItemAmount(param.id);
				if (i < _RequiredItemLabel.Length) {
					// An owned count of 3 shows as "x3".
					_RequiredItemLabel[i].text = "x" + itemCount;
				}
				
				if (i == 0) {
					IconManager.GetInstance().LoadIcon(ResourceNames.ItemIcon(param.id), string.Empty, OnLoadRequiredIcon1);
				} else if (i == 1) {
					IconManager.GetInstance().LoadIcon(ResourceNames.ItemIcon(param.id), string.Empty, OnLoadRequiredIcon2);
				} else if (i == 2) {
					IconManager.GetInstance().LoadIcon(ResourceNames.ItemIcon(param.id), string.Empty, OnLoadRequiredIcon3);
				} else if (i == 3) {
					IconManager.GetInstance().LoadIcon(ResourceNames.ItemIcon(param.id), string.Empty, OnLoadRequiredIcon4);
				} else if (i == 4) {
					IconManager.GetInstance().LoadIcon(ResourceNames.ItemIcon(param.id), string.Empty, OnLoadRequiredIcon5);
				} 
				i++;
			}
		}
	}

	public override void EndPageIn( WinMoniker moniker )
	{
		// 次回ベースのユニットID
		MenuGameData.GetInstance().BaseUnitID = 0;

		// エボリューション素材
		MenuGameData.GetInstance().EvolutionMaterialItems.Clear();
	}

	public override void BeginPageOut( WinMoniker moniker )
	{
		// 前回ページ記録
		MenuGameData.GetInstance().PrevMoniker = moniker;

		MessageWindow.Close();
	}

	public override void EndPageOut( WinMoniker moniker )
	{
		// Scroll areas and stock of both lists are deleted and both roots hidden, so the next
		// BeginPageIn builds them again from zero rows.
		_UnitsCameraListView.DeleteScrollArea();
		_UnitsCameraListView.DeleteStock();

		_BilletsCameraListView.DeleteScrollArea();
		_BilletsCameraListView.DeleteStock();
		_UnitsUIRoot.SetActive(false);
		_UnitsCameraListView.gameObject.SetActive(false);
		_BilletsUIRoot.SetActive(false);
		_BilletsCameraListView.gameObject.SetActive(false);

		MessageWindow.Close();

		// Icon references are dropped, and the five callbacks registered in BeginPageIn are
		// unlinked from IconManager.
		foreach (UIIcon icon in _RequiredItemIcons) {
			if (icon != null) {
				icon.IconDataRef = null;
			}
		}

		// Unlinking is skipped when no IconManager instance exists.
		if (IconManager.GetInstance() != null) {
			IconManager.GetInstance().DelegateUnlink(OnLoadRequiredIcon1);
			IconManager.GetInstance().DelegateUnlink(OnLoadRequiredIcon2);
			IconManager.GetInstance().DelegateUnlink(OnLoadRequiredIcon3);
			IconManager.GetInstance().DelegateUnlink(OnLoadRequiredIcon4);
			IconManager.GetInstance().DelegateUnlink(OnLoadRequiredIcon5);
		}
	}

	/// <summary>
	/// The five callbacks differ only in the slot they fill, index 0 to 4: a loaded icon is set to
	/// face-only and handed to that slot, while a null result or an empty slot leaves it unchanged.
	/// </summary>
	private void OnLoadRequiredIcon1( IconDataRef icon ) {
		if (icon != null) {
			icon.Data.SetFaceOnly(true);
			if (_RequiredItemIcons[0] != null) {
				_RequiredItemIcons[0].IconDataRef = icon;
			}
		}
	}

	private void OnLoadRequiredIcon2( IconDataRef icon ) {
		if (icon != null) {
			icon.Data.SetFaceOnly(true);
			if (_RequiredItemIcons[1] != null) {
				_RequiredItemIcons[1].IconDataRef = icon;
			}
		}
	}

	private void OnLoadRequiredIcon3( IconDataRef icon ) {
		if (icon != null) {
			icon.Data.SetFaceOnly(true);
			if (_RequiredItemIcons[2] != null) {
				_RequiredItemIcons[2].IconDataRef = icon;
			}
		}
	}

	private void OnLoadRequiredIcon4( IconDataRef icon ) {
		if (icon != null) {
			icon.Data.SetFaceOnly(true);
			if (_RequiredItemIcons[3] != null) {
				_RequiredItemIcons[3].IconDataRef = icon;
			}
		}
	}

	private void OnLoadRequiredIcon5( IconDataRef icon ) {
		if (icon != null) {
			icon.Data.SetFaceOnly(true);
			if (_RequiredItemIcons[4] != null) {
				_RequiredItemIcons[4].IconDataRef = icon;
			}
		}
	}

	/// <summary>
	/// Both lists are resized, and the no-units message opens only when the list of the current
	/// mode is empty; 0 units in unit mode opens it even when billets exist.
	/// </summary>
	private void ResetScrollArea(int evolutionUnits, int evolutionBillets) {
		_UnitsCameraListView.ResetScrollArea(evolutionUnits);
		_BilletsCameraListView.ResetScrollArea(evolutionBillets);
		if (MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Unit) {
			if (evolutionUnits == 0) {
				MessageWindow.Open(_NotApplicable);
			} else {
				MessageWindow.Close();
			}
		} else if (MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Billets) {
			if (evolutionBillets == 0) {
				MessageWindow.Open(_NotApplicable);
			} else {
				MessageWindow.Close();
			}
		}
	}

	private void Start()
	{
		// スライドバネ設定
		_PageSpring.SetKV(32.0f, 16.0f, 0.0f, 5.0f);
	}

	/// <summary>
	/// Each frame, while the unit list is away from its target x, both lists stay active and the
	/// spring steps toward that target. Once the list is there, the list that slid out is hidden.
	/// </summary>
	private void Update()
	{
		Vector3 v = _UnitsCameraListView.transform.localPosition;
		if ( MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Unit )
		{
			// v.x is the unit list's x; its target is 0 in unit mode and -640 in billet mode.
			if ( v.x != 0.0f )
			{
				_UnitsUIRoot.SetActive( true );
				_UnitsCameraListView.gameObject.SetActive( true );

				// A spring that reports snapped is reset, so a new slide after a mode switch
				// starts fresh.
				if ( _PageSpring.Snapped ) _PageSpring.Reset();
				v.x = _PageSpring.Update( 0.0f, v.x, Time.deltaTime );
				_UnitsCameraListView.transform.localPosition = v;
				// Billets follow 640 to the right of units; units at -200 put billets at 440.
				v.x += 640.0f;
				_BilletsCameraListView.transform.localPosition = v;
			}
			else
			{
				_BilletsUIRoot.SetActive( false );
				_BilletsCameraListView.gameObject.SetActive( false );
			}
		}
		else
		{
			if ( v.x != -640.0f )
			{
				_BilletsUIRoot.SetActive( true );
				_BilletsCameraListView.gameObject.SetActive( true );

				if ( _PageSpring.Snapped ) _PageSpring.Reset();
				v.x = _PageSpring.Update( -640.0f, v.x, Time.deltaTime );
				_UnitsCameraListView.transform.localPosition = v;
				v.x += 640.0f;
				_BilletsCameraListView.transform.localPosition = v;
			}
			else
			{
				_UnitsUIRoot.SetActive( false );
				_UnitsCameraListView.gameObject.SetActive( false );
			}
		}
	}

	/// <summary>
	/// Only resizes the lists and re-checks the empty message for the new mode; the slide itself
	/// happens in Update.
	/// </summary>
	public void OnChangeTroopsSelectMode() {
		MessageWindow.Close();

		ResetScrollArea(MenuGameData.GetInstance().EvolutionUnits.Count, MenuGameData.GetInstance().EvolutionBillets.Count);
	}

	public void OnEnterEvolutionClick() {
	}

	// 所持ユニット一覧からのユニットコンテンツアイコンクリック
	private void OnContentIconClick(UnitListContent sender)
	{
		// sender.Index indexes EvolutionUnits, so the list's row order must match that list.
		MenuGameData.GetInstance().FocusUnitID = MenuGameData.GetInstance().EvolutionUnits[ sender.Index ].id;
		MenuGameData.GetInstance().SelectionUnits.ClearSelects();
		MenuGameData.GetInstance().SelectionBillets.ClearSelects();

		// ワールド外ページリクエスト
		_MyRoomTop.OnTroopsUnitSimpleViewClick( _ThisMoniker );
	}

	// 進化対象選択からの決定
	private void OnContentSelectClick(EvolutionUnitListContent sender)
	{
		// An empty list gives BaseUnitID 0; otherwise it takes the row's unit id, which the
		// material view then looks up.
		long baseUnitID = MenuGameData.GetInstance().EvolutionUnits.Count <= 0 ? 0 : MenuGameData.GetInstance().EvolutionUnits[ sender.Index ].id;
		MenuGameData.GetInstance().BaseUnitID = baseUnitID;
		_MyRoomTop.OnTroopsUnitEvolutionMaterialViewClick();
	}

	// 進化対象選択からの決定
	private void OnContentSelectClick(EvolutionBilletListContent sender)
	{
		// Same as the unit overload, but indexes EvolutionBillets; C# picks the overload by the
		// sender's type.
		long baseUnitID = MenuGameData.GetInstance().EvolutionBillets.Count <= 0 ? 0 : MenuGameData.GetInstance().EvolutionBillets[ sender.Index ].id;
		MenuGameData.GetInstance().BaseUnitID = baseUnitID;
		_MyRoomTop.OnTroopsUnitEvolutionMaterialViewClick();
	}

	public void OnHelpClicked() {
		WebViewManager.Instance.OpenBrowser(this.gameObject, "http://help.example/ingame/help/007.aspx", "進化について");
	}

	public void OnMaterialCheckClicked() {
		_MyRoomTop.OnBarracksItemListClick();
	}
}
