/*
 * Confirmation page for a limit break. On page-in it looks up the base unit, creates the status
 * content and the panel once, and lists the picked material units. It then asks the server for a
 * preview, whose callback fills in the exp gained, the cost and the resulting level and max level.
 * OnUnitLimitBreakStart sends the actual fusion, hands the result to UnitLimitBreakResultView and
 * tells MyRoomTop to move on. Update springs the list back to x = 0 whenever it has been moved.
 */
using UnityEngine;

public class UnitLimitBreakConfView : SubPageContent
{

	[SerializeField] private MyRoomTop _MyRoomTop;
	[SerializeField] private UnitLimitBreakResultView _UnitLimitBreakResultView;
	// ユニットリストUI
	[SerializeField] private GameObject _UnitsUIRoot;
	[SerializeField] private CameraListView _UnitsCameraListView;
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
	private PositionSpring _PageSpring = new PositionSpring();

	private Unit _BaseUnitData;
	private string _CommentText = "MAXLvと経験値が上昇します。";



	public override void BeginPageIn( WinMoniker thisMoniker )
	{
		// ユニットデータ取得
		_BaseUnitData = Player.SearchUnit(MenuGameData.GetInstance().BaseUnitID);

		//コンテンツ
		if(_ContentInstance == null)
		{
			_ContentInstance = Util.Instantiate(_ContentPrefab, _ContentAnchor.transform);
			_Content = _ContentInstance.GetComponent<UnitEmphaticContent>();
		}
		// The max level label is tinted red because a limit break raises the max level.
		_Content.SetUnitStatus((int)_BaseUnitData.id);
		_Content.BaseParams.MaxLevelLabel.color = new Color( 1, 0, 0 );

		//パネル
		if(_PanelInstance == null)
		{
			_PanelInstance = Util.Instantiate(_PanelPrefab, _PanelAnchor.transform);
			_Panel = _PanelInstance.GetComponent<EnhanceViewPanel>();
		}
		_Panel.Comment.text = _CommentText;

		// 素材ユニットのリストを表示
		_UnitsCameraListView.transform.localPosition = new Vector3( 0, 0, 0 );
		_UnitsUIRoot.SetActive( true );
		_UnitsCameraListView.gameObject.SetActive( true );
		// The list is sized from PickupUnitIDs, which the list view filled before opening this
		// page.
		_UnitsCameraListView.ResetScrollArea( MenuGameData.GetInstance().PickupUnitIDs.Count );

		// The preview request must come after _Content and _Panel exist, because its callback
		// writes to both.
		PostUnitLimitBreakFusionCheck();

		// BANのみ表示
		_Background.NextBarrackType(MenuBackgroundController.BarrackType.Personal);
	}



	public override void EndPageIn( WinMoniker thisMoniker )
	{

	}

	public override void BeginPageOut( WinMoniker thisMoniker )
	{
		// Unity makes destroyed objects compare equal to null, so the null checks in BeginPageIn
		// create fresh instances on the next page-in.
		if(_PanelInstance != null)
			Destroy(_PanelInstance);

		if(_ContentInstance != null)
			Destroy(_ContentInstance);
	}



	public override void EndPageOut( WinMoniker thisMoniker )
	{
		_UnitsCameraListView.DeleteScrollArea();
		_UnitsCameraListView.DeleteStock();
		_UnitsUIRoot.SetActive( false );
		_UnitsCameraListView.gameObject.SetActive( false );
	}



	void Start()
	{
		// バネの初期化
		_PageSpring.SetKV( 32.0f, 16.0f, 0.0f, 5.0f );
	}



	void Update()
	{
		// リストのX座標が定位置でなければ
		Vector3 pos = _UnitsCameraListView.transform.localPosition;
		// Any offset from x = 0 re-shows the list and lets the spring pull it back; once x is
		// exactly 0 nothing runs.
		if (pos.x != 0.0f) {
			// リストを表示
			_UnitsUIRoot.SetActive( true );
			_UnitsCameraListView.gameObject.SetActive( true );

			// バネのリセット処理
			if( _PageSpring.Snapped ) {
			    // A snapped spring is reset so that it can move again.
			    _PageSpring.Reset();
			}

			// バネの更新処理 X座標を更新
			pos.x = _PageSpring.Update( 0.0f, pos.x, Time.deltaTime,false );
			_UnitsCameraListView.transform.localPosition = pos;


			pos.x += 640.0f;


		}
	
	}



	#region Internal

	private void PostUnitLimitBreakFusionCheck( )
	{
		Unit unit = Player.SearchUnit(MenuGameData.GetInstance().BaseUnitID);

		MenuNetworkManager.PostUnitFusionCheck(this.gameObject,
			unit.id,
			MenuGameData.GetInstance().PickupUnitIDs.ToArray(),
			null,
			null,
			UnitFusionType.LimitBreak,
			delegate(JsonRpc.Fusion_unitCheckRes res) {
			// Exp gained is the server's post-fusion exp minus the current exp. For example, 1500
			// - 1200 shows 300.
			int addExp = res.unit.exp - _BaseUnitData.exp;
			_Panel.ExpLabel.text = addExp.ToString();
			_Panel.PriceLabel.text = res.use_zec.ToString();
			// The level label turns red only if the preview level is higher than the current
			// level.
			if(res.unit.level > _BaseUnitData.level){
				_Content.BaseParams.LevelLabel.color = new Color( 1, 0, 0 );
			}
			_Content.BaseParams.Level = res.unit.level.ToString();
			int afterMaxLv = UnitManager.GetMaxLevel(res.unit);
			_Content.BaseParams.MaxLevel = afterMaxLv.ToString();
		});
	}

	private void PostUnitLimitBreakFusionStart( )
	{
		// Without a JsonRpc instance no request is sent, so the result view is opened without new
		// result data.
		if (JsonRpc.instance != null) {
			MenuNetworkManager.PostUnitFusionStart(this.gameObject,
				_BaseUnitData.id,
				MenuGameData.GetInstance().PickupUnitIDs.ToArray(),
				null,
				null,
				UnitFusionType.LimitBreak,
				delegate(JsonRpc.Fusion_unitStartRes res) {
				int additionalLevel = res.unit.additional_level;
				print ("+++ unit : " + res.unit.mst_id);
				print ("additional : " + (additionalLevel - _BaseUnitData.additional_level));
				print ("additional_level : " + res.unit.additional_level);
				_UnitLimitBreakResultView.SetEnhanceResult (_BaseUnitData, res.unit, res.use_zec,res.success);
				_MyRoomTop.OnTroopsUnitLimitBreakResult();
			});
		} else {
			_MyRoomTop.OnTroopsUnitLimitBreakResult();
		}
	}
	#endregion


	public void OnUnitLimitBreakStart()
	{
		PostUnitLimitBreakFusionStart();
	}
}
