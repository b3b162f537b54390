/*
 * Runs a unit list page. Page-in fills the base-unit panel from the focused unit, resets the list
 * options and sizes the scroll list by the unit ID count; page-out frees the list and hides it.
 * Each frame, a spring slides the list back to x = 0 while it sits off that position. Clicking an
 * entry focuses that unit and opens its detail view, and the evolution button joins the selected
 * units and billets into one ID array.
 */
using UnityEngine;

public class UnitEvolutionListView : SubPageContent
{
	[SerializeField]
	MyRoomTop m_MyRoomTop = null;
	[SerializeField]
	GameObject m_UnitsUIRoot = null;
	[SerializeField]
	CameraListView m_UnitsCameraListView = null;
	[SerializeField]
	UnitListContent _BaseUnit = null;
	/// <summary>
	/// Saved on page-in and passed on when a unit detail view opens from this page.
	/// </summary>
	WinMoniker _ThisMoniker;
	private PositionSpring m_PageSpring = new PositionSpring();

	/// <summary>
	/// FocusUnitID must name a unit that Player can find, because its mst_id and hp are read at
	/// once. The list is then placed at x = 0, so Update leaves it still, and the scroll area gets
	/// one slot per UnitIDs entry.
	/// </summary>
	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		_ThisMoniker = thisMoniker;

		Unit _u = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
		print("unit : " + _u.mst_id + ", hp : " + _u.hp);
		_BaseUnit.SetUnitStatus((int)_u.id);	//とりあえず強化画面のビューを設定しておく
		MenuGameData.GetInstance().ListOptionEnable(MenuGameData.LISTOPTION.SELECT_UNIT_ALL);	//リストオプションの初期化

		print("UnitIDs: " + MenuGameData.GetInstance().UnitIDs.Count);
		print("BilletIDs: " + MenuGameData.GetInstance().BilletIDs.Count);

		print("UnitIDs_2: " + MenuGameData.GetInstance().UnitIDs.Count);
		print("BilletIDs_2: " + MenuGameData.GetInstance().BilletIDs.Count);

		// ユニットリスト側
		m_UnitsCameraListView.transform.localPosition = new Vector3(0f, 0f, 0f);	//ターゲット
		m_UnitsUIRoot.SetActive(true);
		m_UnitsCameraListView.gameObject.SetActive(true);

		// SelectUnitListView をリセットする
		m_UnitsCameraListView.ResetScrollArea( MenuGameData.GetInstance().UnitIDs.Count );
	}

	public override void EndPageIn(WinMoniker thisMoniker)
	{
	}

	public override void BeginPageOut(WinMoniker thisMoniker)
	{
	}

	/// <summary>
	/// Clears the list's scroll area and stock before hiding both objects shown on page-in.
	/// </summary>
	public override void EndPageOut(WinMoniker thisMoniker)
	{
		m_UnitsCameraListView.DeleteScrollArea();
		m_UnitsCameraListView.DeleteStock();
		m_UnitsUIRoot.SetActive(false);
		m_UnitsCameraListView.gameObject.SetActive(false);
	}

	// Use this for initialization
	void Start()
	{
		m_PageSpring.SetKV(32.0f, 16.0f, 0f, 5f);
	}
	
	// Update is called once per frame
	void Update()
	{
		//遷移用
		Vector3 p = m_UnitsCameraListView.transform.localPosition;
		// A snapped spring is reset so that each new slide starts fresh, and the spring's result
		// is written back as the new x every frame until x reaches 0.
		if (p.x != 0)
		{
			m_UnitsUIRoot.SetActive(true);
			m_UnitsCameraListView.gameObject.SetActive(true);
			if (m_PageSpring.Snapped)
			{
				m_PageSpring.Reset();
			}
			p.x = m_PageSpring.Update(0.0f, p.x, Time.deltaTime, false);
			m_UnitsCameraListView.transform.localPosition = p;
			p.x += 640;
		}
	}

	void OnUnitDetailClick(UnitListContent sender)
	{
		if (sender.Owner == m_UnitsCameraListView)
		{
			// The entry's Index picks its ID from UnitIDs, so the list rows follow UnitIDs order.
			MenuGameData.GetInstance().FocusUnitID = MenuGameData.GetInstance().UnitIDs[sender.Index];
			m_MyRoomTop.OnTroopsUnitSimpleViewClick(_ThisMoniker);
		}
	}

	public void OnUnitEvolutionClick()
	{
		MonoBehaviour.print("+++++ UnitEnhanceConf");
		Unit _u = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
		print("base unit : " + _u.mst_id + ",hp : " + _u.hp);

		//強化配列を取得するためにいろいろ
		long[] selectedUnitIDs = MenuGameData.GetInstance().SelectionUnits.Selects();
		long[] selectedBilletIDs = MenuGameData.GetInstance().SelectionBillets.Selects();

		print("ary1:" + selectedUnitIDs.Length);
		print("ary2:" + selectedBilletIDs.Length);

		// Unit IDs come first, then billet IDs: with 2 units and 1 billet the array has length 3,
		// and the billet sits at index 2.
		long[] _mergedUnitArray = new long[selectedUnitIDs.Length + selectedBilletIDs.Length];
		
		System.Array.Copy(selectedUnitIDs, _mergedUnitArray, selectedUnitIDs.Length);
		System.Array.Copy(selectedBilletIDs, 0, _mergedUnitArray, selectedUnitIDs.Length, selectedBilletIDs.Length);
		
		foreach (var item in _mergedUnitArray) {
			print ("mergedUnitArray:" + item);
		}

		// The error dialog opens only when neither units nor billets are selected.
		if(_mergedUnitArray.Length == 0){
			MessageDialogSimple.OpenOK("エラー", "合成対象が選択されていません。");
		}
	}
}
