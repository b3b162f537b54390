/*
 * Confirmation page for an evolution. On page-in it copies the shared material selection into
 * request items and creates the content, handing it the evolution entry for the base unit.
 * Starting asks for confirmation above 100 percent. It then posts the fusion request and shows the
 * server result, or, with no JsonRpc instance, builds a local result; either way MyRoomTop then
 * moves to the result page.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitEvolutionConfView : SubPageContent
{
	// 固体リンク情報設定
	[SerializeField]
	private MyRoomTop				_MyRoomTop			= null;
	[SerializeField]
	private MenuBackgroundController	_MenuBackground		= null;
	[SerializeField]
	private UnitEvolutionResultView	_UnitEvolutionResultView	= null;
	[SerializeField]
	private Camera					_Camera				= null;

	[SerializeField]
	private GameObject				_ContentPrefab		= null;
	[SerializeField]
	private GameObject				_ContentAnchor		= null;
	private GameObject				_ContentInstance	= null;

	private Unit					_BaseUnitData		= null;
	private UnitEvolutionConfContent	_UnitContent		= null;

	private PositionSpring			_PageSpring			= new PositionSpring();

	private List<UseItemlist>			_MaterialItemList	= new List<UseItemlist>();

	public override void BeginPageIn( WinMoniker thisMoniker )
	{
		_BaseUnitData	= Player.SearchUnit(MenuGameData.GetInstance().BaseUnitID); 
		// Rebuilt on each entry so the request carries exactly the amounts chosen on the material
		// page, including any left at 0.
		_MaterialItemList.Clear();
		List<EvolutionMaterialListItem> materialItems = MenuGameData.GetInstance().EvolutionMaterialItems;
		foreach (EvolutionMaterialListItem materialItem in materialItems) {
			UseItemlist item = new UseItemlist();
			item.mst_item_id = materialItem.MstItemID;
			item.amount = materialItem.Amount;
			_MaterialItemList.Add(item);
		}

		// Unity's null check is true for an object destroyed in BeginPageOut, so each visit
		// creates a new instance and refreshes _UnitContent.
		if (_ContentInstance == null) {
			_ContentInstance = Util.Instantiate( _ContentPrefab, _ContentAnchor.transform );
			_UnitContent = _ContentInstance.GetComponent<UnitEvolutionConfContent>();
		} 

		Unit unit = Player.SearchUnit(MenuGameData.GetInstance().BaseUnitID);
		// unit must be non-null here; every matching entry is passed to the content, not only the
		// first.
		foreach (MstUnitEvolution.Param param in MstUnitEvolution.instance.list) {
			if (param.mstUnitId == unit.mst_id) {
				_UnitContent.SetEvolutionParam( this.gameObject, _Camera, param, materialItems );
			}
		}

		// バレックス背景
		_MenuBackground.NextBarrackType(4);
	}

	public override void EndPageIn( WinMoniker thisMoniker )
	{
	}

	public override void BeginPageOut( WinMoniker thisMoniker )
	{
		if (_ContentInstance != null)
		{
			Destroy( _ContentInstance );
		}
	}

	public override void EndPageOut( WinMoniker thisMoniker )
	{
	}

	private void Start()
	{
		// スライドバネ設定
		_PageSpring.SetKV( 32.0f, 16.0f, 0.0f, 5.0f );
	}

	private void PostUnitEvolutionStart() {
		print("+++++ PostUnitEvolutionStart");
		if (JsonRpc.instance != null) {
			MenuNetworkManager.PostUnitFusionStart(this.gameObject,
				_BaseUnitData.id,
				null,
				null,
				_MaterialItemList.ToArray(),
				UnitFusionType.Evolution,
				res => {
					// Shows the server's unit and success value together with the description from
					// the evolution entry the content holds.
					_UnitEvolutionResultView.SetResult(res.unit, res.success, _UnitContent.MstUnitEvolution.description);
					_MyRoomTop.OnTroopsUnitEvolutionResult();
				}
			);
		} else {
			int successRate = EvolutionMaterial.GetEvolutionSuccessRate();
			int result = 0;
			// Offline, the result equals the success rate only when the rate is 1 or 2; any other
			// rate gives 0.
			if (successRate == 1) {
				result = 1;
			} else if (successRate == 2) {
				result = 2;
			}
			_UnitEvolutionResultView.SetResult(_BaseUnitData, result, "offline result = " + result);
			_MyRoomTop.OnTroopsUnitEvolutionResult();
		}
	}

	// 進化実行
	public void OnEvolutionStart()
	{
		int successRate = EvolutionMaterial.GetEvolutionSuccessRate();
		print("+++++ success : " + successRate);
		// Above 100 percent, the dialog is given this object and the method name
		// PostUnitEvolutionStart; otherwise the request is posted at once.
		if (successRate > 100) {
			MessageDialog.Open("確認", "進化成功率が100%を越えています。\n進化に使用する素材アイテムは戻ってきません。\nよろしいですか？", 0.2f, this.gameObject, "PostUnitEvolutionStart");
		} else {
			PostUnitEvolutionStart();
		}
	}

	// 強化実行
	public void CallBack_EnhanceStart()
	{
	}

	public void OnHelpClicked() {
		WebViewManager.Instance.OpenBrowser(this.gameObject, "http://help.example/ingame/help/007.aspx", "進化について");
	}
}
