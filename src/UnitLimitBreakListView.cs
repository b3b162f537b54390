/*
 * Material selection page for a limit break. BeginPageIn builds the candidate ID list and passes
 * it to MenuGameData.InitUnitAndBilletList, which fills the UnitIDs and BilletIDs that size the
 * two lists. The unit list and the billet list sit 640 apart. Update springs them between x = 0
 * and x = -640 according to TroopsUnitSelect and hides whichever list is off screen. The icon
 * handlers store FocusUnitID and open the detail view. OnUnitLimitBreakConf merges the checked
 * units and billets into the pickup list and opens the confirmation page.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitLimitBreakListView : SubPageContent
{
	[SerializeField] private MyRoomTop m_MyRoomTop;

	[SerializeField] private GameObject m_UnitsUIRoot;
	[SerializeField] private CameraListView m_UnitsCameraListView;

	[SerializeField] private GameObject m_BilletsUIRoot;
	[SerializeField] private CameraListView m_BilletsCameraListView;

	//BG
	[SerializeField] private MenuBackgroundController _Background;
	// パネル
	[SerializeField] private GameObject _PanelPrefab;
	[SerializeField] private GameObject _PanelAnchor;
	private GameObject _PanelInstance;
	private EnhanceViewPanel _Panel;
	// コンテンツ
	[SerializeField] private GameObject _ContentPrefab;
	[SerializeField] private GameObject _ContentAnchor;
	private GameObject _ContentInstance;
	private UnitEmphaticContent _Content;

	private WinMoniker _ThisMoniker;

	private PositionSpring m_PageSpring = new PositionSpring();

	public override void BeginPageIn( WinMoniker thisMoniker )
	{
		// The moniker is kept so that the click handlers can pass it to MyRoomTop.
		_ThisMoniker = thisMoniker;

		long baseId = MenuGameData.GetInstance().BaseUnitID;
		Unit unit = Player.SearchUnit(baseId);

		
		// 限界突破の素材になるユニットを抽出
		MstUnit.Param baseParam = MstUnit.instance.Search(unit.mst_id);
		List<long> unitIds = new List<long>();
		// The list begins with the base unit's own master id.
		unitIds.Add(unit.mst_id);
		foreach(Unit u in Player.units) {
			MstUnit.Param param = MstUnit.instance.Search(u.mst_id);
			// A candidate must be a Material-type unit of the same rarity as the base unit, and
			// must also have a type 2 entry in MstUnitSpecialExp.
			if( param.type == UnitType.Material && 
				param.rarity == baseParam.rarity){
				foreach(MstUnitSpecialExp.Param specialUnit in MstUnitSpecialExp.instance.list){
					if(specialUnit != null){
						if(param.id == specialUnit.mstUnitId && specialUnit.type == 2){
							unitIds.Add(param.id);
							// The break stops at the first matching entry, so each owned unit adds
							// its id at most once. Two owned copies of the same material add that
							// id twice.
							break;
						}
					}
				}
			}
		}

		MenuGameData.GetInstance().InitUnitAndBilletList( unitIds.ToArray(), new long[] { baseId } );

		// The starting layout follows TroopsEnhanceSelect. In Unit mode the unit list is at 0 and
		// the billet list at 640; otherwise units are at -640 and billets at 0. Only the visible
		// list is active.
		if( MenuGameData.GetInstance().TroopsEnhanceSelect == TroopsEnhanceListMode.Unit ) {

			m_UnitsCameraListView.transform.localPosition = new Vector3( 0, 0, 0 );
			m_BilletsCameraListView.transform.localPosition = new Vector3( 640, 0, 0 );
			m_UnitsUIRoot.SetActive( true );
			m_UnitsCameraListView.gameObject.SetActive( true );
			m_BilletsUIRoot.SetActive( false );
			m_BilletsCameraListView.gameObject.SetActive( false );

		} else {

			m_UnitsCameraListView.transform.localPosition = new Vector3( -640, 0, 0 );
			m_BilletsCameraListView.transform.localPosition = new Vector3( 0, 0, 0 );
			m_UnitsUIRoot.SetActive( false );
			m_UnitsCameraListView.gameObject.SetActive( false );
			m_BilletsUIRoot.SetActive( true );
			m_BilletsCameraListView.gameObject.SetActive( true );

		}


		// Both lists are sized after InitUnitAndBilletList has filled UnitIDs and BilletIDs.
		m_UnitsCameraListView.ResetScrollArea( MenuGameData.GetInstance().UnitIDs.Count );
		m_BilletsCameraListView.ResetScrollArea( MenuGameData.GetInstance().BilletIDs.Count );

		// BANのみ表示
		_Background.NextBarrackType(MenuBackgroundController.BarrackType.Personal);

		//コンテンツ
		if(_ContentInstance == null)
		{
			_ContentInstance = Util.Instantiate(_ContentPrefab, _ContentAnchor.transform);
			_Content = _ContentInstance.GetComponent<UnitEmphaticContent>();
		}
		// The content instance is created once and then reused across page-ins until BeginPageOut
		// destroys it.
		_Content.OpenEmphaticUnitContent( this.gameObject, (int)unit.id, false );

		//パネル
		if(_PanelInstance == null)
		{
			_PanelInstance = Util.Instantiate(_PanelPrefab, _PanelAnchor.transform);
			_Panel = _PanelInstance.GetComponent<EnhanceViewPanel>();
		}
	}

	public override void EndPageIn( WinMoniker thisMoniker )
	{

	}

	public override void BeginPageOut( WinMoniker thisMoniker )
	{
		if(_PanelInstance != null)
			Destroy(_PanelInstance);

		if(_ContentInstance != null)
			Destroy(_ContentInstance);
	}

	public override void EndPageOut( WinMoniker thisMoniker )
	{
		m_UnitsCameraListView.DeleteScrollArea();
		m_UnitsCameraListView.DeleteStock();

		m_UnitsUIRoot.SetActive( false );
		m_UnitsCameraListView.gameObject.SetActive( false );

		m_BilletsCameraListView.DeleteScrollArea();
		m_BilletsCameraListView.DeleteStock();

		m_BilletsUIRoot.SetActive( false );
		m_BilletsCameraListView.gameObject.SetActive( false );
	}

	void Start()
	{
		// バネの初期化
		m_PageSpring.SetKV( 32.0f, 16.0f, 0.0f, 5.0f );
	}



	void Update()
	{
	    Vector3 pos = m_UnitsCameraListView.transform.localPosition;
	    // TroopsUnitSelect picks the spring target: Unit mode pulls the unit list to 0, and any
	    // other mode pulls it to -640. The billet list always follows at unit x + 640, so a unit
	    // list at -200 puts the billets at 440.
	    if( MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Unit ) {
	        // ユニットリストが定位置にない場合
	        if( pos.x != 0.0f ) {
	            // バトルユニットのUIを表示
	            m_UnitsUIRoot.SetActive( true );
	            m_UnitsCameraListView.gameObject.SetActive( true );
	            // スナップ済みならバネをリセット
	            if( m_PageSpring.Snapped ) {
	                m_PageSpring.Reset();
	            }
	            // スプリングでリストを移動
	            pos.x = m_PageSpring.Update( 0.0f, pos.x, Time.deltaTime, false );
	            m_UnitsCameraListView.transform.localPosition = pos;

	            pos.x += 640.0f;
	            m_BilletsCameraListView.transform.localPosition = pos;
	        } else {
	            // ビレッタのUIは非表示化
	            m_BilletsUIRoot.SetActive( false );
	            m_BilletsCameraListView.gameObject.SetActive( false );
	        }
	    } else {
	        if( pos.x != -640.0f ) {
	            // ビレッタのUIを表示
	            m_BilletsUIRoot.SetActive( true );
	            m_BilletsCameraListView.gameObject.SetActive( true );
	            // スナップ済みならバネをリセット
	            if( m_PageSpring.Snapped ) {
	                m_PageSpring.Reset();
	            }
	            // スプリングでリストを移動
	            pos.x = m_PageSpring.Update( -640.0f, pos.x, Time.deltaTime, false );
	            m_UnitsCameraListView.transform.localPosition = pos;

	            pos.x += 640.0f;
	            m_BilletsCameraListView.transform.localPosition = pos;
	        } else {
	            // バトルユニットのUIは非表示化
	            m_UnitsUIRoot.SetActive( false );
	            m_UnitsCameraListView.gameObject.SetActive( false );
	        }
	    }
	}

	#region Events
	/// <summary>
	/// Each overload handles clicks from a different content type. This one focuses the emphasized
	/// base unit itself.
	/// </summary>
	private void OnContentIconClick(UnitEmphaticContent sender)
	{
		MenuGameData.GetInstance().FocusUnitID = sender.UnitID;
		m_MyRoomTop.OnTroopsUnitSimpleViewClick(_ThisMoniker);
	}

	private void OnContentIconClick( UnitListContent sender )
	{
		// 選択されたユニットを記憶して詳細画面へ
		if( sender.Owner == m_UnitsCameraListView )
		{
			// sender.Index indexes UnitIDs, the same list the scroll area was sized from.
			MenuGameData.GetInstance().FocusUnitID = MenuGameData.GetInstance().UnitIDs[ sender.Index ];
			m_MyRoomTop.OnTroopsUnitSimpleViewClick(_ThisMoniker);
		}
	}

	private void OnContentIconClick( BilletListContent sender )
	{
		// 選択されたビレッタを記憶して詳細画面へ
		if( sender.Owner == m_BilletsCameraListView ) {
			MenuGameData.GetInstance().FocusUnitID = MenuGameData.GetInstance().BilletIDs[ sender.Index ];
			m_MyRoomTop.OnTroopsUnitSimpleViewClick( _ThisMoniker );
		}
	}

	public void OnUnitLimitBreakConf()
	{
		// These prints only log the current selections; the merge below reads the selections
		// again.
		print("Length : " + MenuGameData.GetInstance().SelectionUnits.Selects().Length);
		foreach (long id in MenuGameData.GetInstance().SelectionUnits.Selects()) {
			print ("id1 : " + id);	
		}
		print("Length : " + MenuGameData.GetInstance().SelectionBillets.Selects().Length);
		foreach (long id in MenuGameData.GetInstance().SelectionBillets.Selects()) {
			print ("id2 : " + id);	
		}

		long[] unitIDs = MenuGameData.GetInstance().SelectionUnits.Selects();
		long[] billetIDs = MenuGameData.GetInstance().SelectionBillets.Selects();
		// Units come first and billets follow. For example, 2 units and 1 billet give a length-3
		// array with the billet at index 2.
		long[] list = new long[unitIDs.Length + billetIDs.Length];
		System.Array.Copy(unitIDs, list, unitIDs.Length);
		System.Array.Copy(billetIDs, 0, list, unitIDs.Length, billetIDs.Length);
		// An empty selection shows an error dialog and stays on this page.
		if(list.Length == 0){
			MessageDialogSimple.OpenOK("エラー","合成対象が選択されていません。",0.15f,null,string.Empty);
		}else{
			MenuGameData.GetInstance().InitPickupUnitList(new List<long>(list));

			m_MyRoomTop.OnTroopsUnitLimitBreakConf();
		}
	}

	private void OnContentSelectClick( UnitListContent sender )
	{
		// ユニットリスト
		if( sender.Owner == m_UnitsCameraListView ) {
			// Both lists toggle the checkbox the same way; clicks from any other owner are
			// ignored.
			sender.ChangeCheckBox();
		}
		// ビレッタリスト
		else if( sender.Owner == m_BilletsCameraListView ) {
			sender.ChangeCheckBox();
		}
	}

	public void OnChangeTroopsSelectMode()
	{
	}
	#endregion
}
