/*
 * Material selection page for the chosen base unit. On page-in it adds a zero-amount entry to the
 * shared material list for each item id set on the unit's evolution entry, then sizes the slider
 * list and opens the unit content. Offline, it takes the first evolution entry and picks an owned
 * unit of that entry as the base. Each slider change writes its amount back into the shared list
 * and pushes the recomputed success rate to the content. Moving on to the confirmation page needs
 * a rate above 0.
 */
using UnityEngine;

public class UnitEvolutionMaterialView : SubPageContent
{
	[SerializeField]
	private MyRoomTop		_MyRoomTop = null;

	[SerializeField]
	private MenuBackgroundController	_MenuBackground	= null;

	[SerializeField]
	private GameObject		_UnitsUIRoot		= null;

	[SerializeField]
	private CameraListView	_SliderCameraListView	= null;

	[SerializeField]
	private GameObject		_ContentPrefab		= null;
	[SerializeField]
	private GameObject		_ContentAnchor		= null;

	private WinMoniker		_ThisMoniker		= null;

	private GameObject		_ContentInstance	= null;

	private MstUnitEvolution.Param _MstUnitEvolution = null;

	private PositionSpring	_PageSpring			= new PositionSpring();

	public override void BeginPageIn( WinMoniker moniker )
	{
		_ThisMoniker	= moniker;
		_MenuBackground.NextBarrackType(4);

		// Cleared first, so old rows are gone until the new slider count is known.
		_SliderCameraListView.ResetScrollArea(0);


		Unit	unit	= Player.SearchUnit( MenuGameData.GetInstance().BaseUnitID );
		int sliderCount = 0;

		// unit must be non-null here, and only the first entry with its master id is used.
		if (!Player.offline) {
			Debug.Log("DBGLG: online " + MstUnitEvolution.instance.list.Count);
			_MstUnitEvolution = null;
			foreach (MstUnitEvolution.Param param in MstUnitEvolution.instance.list) {
				if (param.mstUnitId == unit.mst_id) {

					// Each item id above 0 adds a slider, and sliderCount counts the set slots,
					// so a gap leaves as many sliders as items added.
					if (param.mstItemId1 > 0) {
						SetSliderItem(param.mstItemId1);
						sliderCount++;
					}
					if (param.mstItemId2 > 0) {
						SetSliderItem(param.mstItemId2);
						sliderCount++;
					}
					if (param.mstItemId3 > 0) {
						SetSliderItem(param.mstItemId3);
						sliderCount++;
					}
					if (param.mstItemId4 > 0) {
						SetSliderItem(param.mstItemId4);
						sliderCount++;
					}
					if (param.mstItemId5 > 0) {
						SetSliderItem(param.mstItemId5);
						sliderCount++;
					}

					// With no match this stays null and sliderCount stays 0.
					_MstUnitEvolution = param;

					break;
				}
			}
			// An entry with item ids 300000, 300002, 0, 0, 0 gives 2 sliders.
			_SliderCameraListView.ResetScrollArea(sliderCount);
			Debug.Log("DBGLG: contentCount : " + sliderCount);
			Debug.Log("DBGLG: MstUnitEvolution : " + (_MstUnitEvolution != null ? _MstUnitEvolution.id.ToString() : "none"));
		} else {
			// オフライン用ユニットのBaseId取得
			Debug.Log("DBGLG: offline " + MstUnitEvolution.instance.list.Count);

			// Offline, the loop breaks after the first entry whatever its unit, so that entry's
			// materials and unit master id are used.
			foreach (MstUnitEvolution.Param param in MstUnitEvolution.instance.list) {
				if (param.mstItemId1 > 0) {
					SetSliderItem(param.mstItemId1);
					sliderCount++;
				}
				if (param.mstItemId2 > 0) {
					SetSliderItem(param.mstItemId2);
					sliderCount++;
				}
				if (param.mstItemId3 > 0) {
					SetSliderItem(param.mstItemId3);
					sliderCount++;
				}
				if (param.mstItemId4 > 0) {
					SetSliderItem(param.mstItemId4);
					sliderCount++;
				}
				if (param.mstItemId5 > 0) {
					SetSliderItem(param.mstItemId5);
					sliderCount++;
				}

				_MstUnitEvolution = param;
				break;
				
			}
			_SliderCameraListView.ResetScrollArea(sliderCount);

			// The first owned unit with that master id becomes the base; with none, BaseUnitID
			// keeps its earlier value.
			foreach (Unit u in Player.units) {
				if (u.mst_id == _MstUnitEvolution.mstUnitId) {
					MenuGameData.GetInstance().BaseUnitID = u.id;
					break;
				}
			}
		}


		// Runs after the offline override, so the content shows the base unit chosen above.
		if (_ContentInstance == null)
		{
			_ContentInstance = Util.Instantiate( _ContentPrefab, _ContentAnchor.transform );
			_ContentInstance.GetComponent<EvolutionEmphaticContent>().OpenEmphaticUnitContent( this.gameObject, MenuGameData.GetInstance().BaseUnitID );
		}
		_SliderCameraListView.transform.localPosition	= new Vector3(0.0f, 0.0f, 0.0f);
		_UnitsUIRoot.SetActive(true);
		_SliderCameraListView.gameObject.SetActive(true);
	}

	public override void EndPageIn( WinMoniker moniker )
	{
	}

	public override void BeginPageOut( WinMoniker moniker )
	{
		// 前回ページ記録
		MenuGameData.GetInstance().PrevMoniker = moniker;

		if (_ContentInstance != null)
		{
			Destroy( _ContentInstance );
		}
	}

	public override void EndPageOut( WinMoniker moniker )
	{
		// 素材ユニット一覧消去
		_UnitsUIRoot.SetActive(false);
		_SliderCameraListView.DeleteScrollArea();
		_SliderCameraListView.DeleteStock();
		_SliderCameraListView.gameObject.SetActive(false);
	}

	private void Start()
	{
		// スライドバネ設定
		_PageSpring.SetKV( 32.0f, 16.0f, 0.0f, 5.0f );
	}

	private void SetSliderItem(int mstItemId) {
		bool isContain = false;
		// An id already listed keeps its entry and amount; only new ids are added, starting at 0.
		foreach (EvolutionMaterialListItem k in MenuGameData.GetInstance().EvolutionMaterialItems) {
			if (k.MstItemID == mstItemId) {
				isContain = true;
				break;
			}
		}
		if (!isContain) {
			MenuGameData.GetInstance().EvolutionMaterialItems.Add(new EvolutionMaterialListItem(mstItemId, 0));
		}
	}

	// 進化率更新
	private void SetEvolutionPercent( int percent )
	{
		if ( _ContentInstance != null )
		{
			_ContentInstance.GetComponent<EvolutionEmphaticContent>().SetEvolutionPercent( percent );
		}
	}

	// 進化確認画面に移動
	public void OnEnterEvolutionClick()
	{
		print("+++++ OnEnterEvolutionClick");
		// A rate of 0 comes from no chosen materials, from no evolution entry for the unit, or
		// from points under 1 percent of needPoint.
		if (EvolutionMaterial.GetEvolutionSuccessRate() <= 0) {
			MessageDialog.Open("確認", "進化素材が設定されていません。", 0.1f, null, string.Empty, string.Empty);
			return;
		}
		_MyRoomTop.OnTroopsUnitEvolutionConf();
	}

	// SelectSliderItem変更
	public void OnSliderValueChange(UnitEvolutionSliderContent item)
	{
		// The slider's first step means none, so a step count of 1 stores 0 and 4 stores 3;
		// item.Index must match the order SetSliderItem built.
		MenuGameData.GetInstance().EvolutionMaterialItems[item.Index].Amount = item.GetSliderStepCount() - 1;

		// 加算して新しい進化率を計算して反映
		SetEvolutionPercent( EvolutionMaterial.GetEvolutionSuccessRate() );
	}

	public void OnBackButtonClick() {
		_MyRoomTop.OnTroopsUnitEvolutionBaseViewClick(false);
	}

	public void OnHelpClicked() {
		print("OnHelpClicked");
		WebViewManager.Instance.OpenBrowser(this.gameObject, "http://help.example/ingame/help/007.aspx", "進化について");
	}
}
