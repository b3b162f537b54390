/*
 * Drives the unit enhancement confirmation page. When the page opens, it builds the stats panel
 * and unit content once, resets the scrolling material list and sends a fusion check for the base
 * unit and the chosen materials. While building that request it records whether any material is
 * equipped, and the server's reply fills the exp and cost labels, the predicted level, the exp
 * gauge and a no-match flag. OnEnhanceStart uses the two flags to chain up to two confirmation
 * dialogs before PostUnitFusionStart sends the real request, reusing the ID lists the check built.
 * Leaving the page destroys the instantiated panel and content and hides the unit list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitEnhanceConfView : SubPageContent
{
	[SerializeField]
	private MyRoomTop _MyRoomTop;
	[SerializeField]
	private MenuBackgroundController _MenuBackground;	// 背景管理
	[SerializeField]
	private UnitEnhanceResultView _UnitEnhanceResultView;	// 強化結果クラス
	[SerializeField]
	private UnityEngine.GameObject _UnitsUIRoot;
	[SerializeField]
	private CameraListView _UnitsCameraListView;

	[SerializeField]
	UnityEngine.GameObject _PanelPrefab;
	[SerializeField]
	UnityEngine.GameObject _PanelAnchor;
	/// <summary>
	/// Created lazily in BeginPageIn and destroyed in BeginPageOut; Unity's overloaded == makes a
	/// destroyed object compare equal to null, so the next page-in rebuilds it.
	/// </summary>
	UnityEngine.GameObject _PanelInstance;
	EnhanceViewPanel _Panel;

	[SerializeField]
	UnityEngine.GameObject _ContentPrefab;
	[SerializeField]
	UnityEngine.GameObject _ContentAnchor;
	UnityEngine.GameObject _ContentInstance;

	[SerializeField]
	private SEAudioClip _SeClip_Flame;



	// ターゲットユニット
	private Unit _BaseUnitData = null;

	// 素材ユニットID
	private List<long> _UnitIDs = new List<long>();

	// 素材装備IDs
	private List<long> _EquipIDs = new List<long>();

	// ユニットコンテント
	private UnitEmphaticContent _UnitContent;

	// ジャンプ関連
	private PositionSpring _PageSpring = new PositionSpring();

	// 判定変数
	bool _EquipItemCheck;

	// エンハンスマップ合わせしてない判定
	bool _EnhanceNoMatch;



	/// <summary>
	/// Order matters: _BaseUnitData must be loaded before SetExpGauge and OpenEmphaticUnitContent
	/// read it, and _Panel and _UnitContent must exist before PostUnitFusionCheck, whose reply
	/// writes into both.
	/// </summary>
	public override void BeginPageIn( WinMoniker thisMoniker )
	{
		_BaseUnitData = Player.SearchUnit( MenuGameData.GetInstance().BaseUnitID );

		if(_PanelInstance == null){
			_PanelInstance = Util.Instantiate( _PanelPrefab, _PanelAnchor.transform);
			_Panel = _PanelInstance.GetComponent<EnhanceViewPanel>();
			_Panel.SetViewMode(EnhanceViewPanel.ViewMode.Enhance);
		}
		_Panel.ExpLabel.text = "-";
		_Panel.PriceLabel.text = "-";
		// Draws the current exp with no gain until the server reply gives the real difference.
		SetExpGauge(0);

		if(_ContentInstance == null){
			_ContentInstance = Util.Instantiate(_ContentPrefab,_ContentAnchor.transform);
			_UnitContent = _ContentInstance.GetComponent<UnitEmphaticContent>();
		}
		_UnitContent.OpenEmphaticUnitContent(this.gameObject,_BaseUnitData.id,false);

		// ジャンプ位置初期化
		_UnitsCameraListView.transform.localPosition = new Vector3(0, 0, 0);
		// ユニット表示ON
		_UnitsUIRoot.SetActive(true);
		_UnitsCameraListView.gameObject.SetActive( true );
		// スクロールリストを生成
		_UnitsCameraListView.ResetScrollArea( MenuGameData.GetInstance().EnhanceMaterialItems.Count );
		// サーバーチェック送信
		PostUnitFusionCheck();
		// 背景セット
		_MenuBackground.NextBarrackType( MenuBackgroundController.BarrackType.Personal );
	}
	public override void EndPageIn( WinMoniker thisMoniker )
	{
		_SeClip_Flame.Play();
	}
	public override void BeginPageOut( WinMoniker thisMoniker ){
		if(_PanelInstance != null){
			Destroy(_PanelInstance);
		}
		if(_ContentInstance != null){
			Destroy(_ContentInstance);
		}
	}
	public override void EndPageOut( WinMoniker thisMoniker )
	{
		_UnitsCameraListView.DeleteScrollArea(); 
		_UnitsCameraListView.DeleteStock();
		// ユニット表示OFF
		_UnitsUIRoot.SetActive(false);
		_UnitsCameraListView.gameObject.SetActive( false );
	}

	/// <summary>
	/// Sets up the spring that Update uses to pull the unit list back to x = 0.
	/// </summary>
	void Start(){
		// ジャンプ位置初期化
		_PageSpring.SetKV(32.0f,16.0f,0.0f,5.0f);
	}
	/// <summary>
	/// Whenever the list is displaced horizontally, keeps it visible and moves it toward 0 by one
	/// spring step per frame; a snapped spring is reset first so motion starts at once.
	/// </summary>
	void Update(){
		Vector3 ls = _UnitsCameraListView.transform.localPosition;
		if(ls.x != 0){
			_UnitsUIRoot.SetActive(true);
			_UnitsCameraListView.gameObject.SetActive( true );
			// できるだけ早くスタート
			if(_PageSpring.Snapped){
				_PageSpring.Reset();
			}
			ls.x = _PageSpring.Update(0,ls.x,Time.deltaTime,false);
			_UnitsCameraListView.transform.localPosition = ls;
			ls.x += 640.0f;
		}
	}
	/// <summary>
	/// Draws the gauge for a gain of diff_exp. At max level the gauge is emptied. Otherwise the
	/// level table must hold level+1 entries, or nothing is drawn. Example: thresholds 100 for
	/// level 5 and 160 for level 6, exp 130: needBase 30, needNext 60, and NextExp shows 30.
	/// </summary>
	void SetExpGauge(int diff_exp){
		Unit unitData = _BaseUnitData;
		int maxLevel = UnitManager.GetMaxLevel( unitData );
		if(maxLevel<=unitData.level){
			_Panel.NextExp.text = "0";
			_Panel.ExpBar.SetGaugeParam (0,0,true);
		}else if(MstUnitLevelExp.instance.list.Count >= (unitData.level+1)){
			// パーセンテージ計算
			int needBase = unitData.exp - MstUnitLevelExp.instance.Search(unitData.level).exp;
			int needNext = MstUnitLevelExp.instance.Search(unitData.level+1).exp - MstUnitLevelExp.instance.Search(unitData.level).exp;
			// 経験値計算	
			// 強化前
			int bExp = unitData.exp;
			int bLevel = unitData.level;
			// 強化後
			int aExp = (unitData.exp + diff_exp);
			int aLevel = unitData.level;
			// バー表示用
			int nextExp = needNext - needBase;
			int needPer = UnitManager.GetSurplusExpPercent(bExp,bLevel);
			//テキスト表示
			_Panel.NextExp.text = nextExp.ToString();
			// アニメーションさせる
			if(aExp >= MstUnitLevelExp.instance.Search(unitData.level+1).exp){
				// レベルアップ
				// レベル計算
				aLevel = UnitManager.GetLevelFromExp( aExp );
				// Progress into the new level in percent, or 100 at max level. Example: aExp 190
				// reaching level 6, with level 7 at 250: (190-160)*100/90 = 33.
				int afterPer = 0;
				if(aLevel<maxLevel){
					int needNext_a = MstUnitLevelExp.instance.Search(aLevel+1).exp - MstUnitLevelExp.instance.Search(aLevel).exp;
					afterPer = ((aExp - MstUnitLevelExp.instance.Search(aLevel).exp)*100) / needNext_a;
				} else {
					afterPer = 100;
				}
				// Only a unit one level short of max keeps its current fill as the start; other
				// level-ups animate from 0.
				if(unitData.level+1 == maxLevel){
					_Panel.ExpBar.SetGaugeParam (needPer,afterPer,false);
				} else {
					_Panel.ExpBar.SetGaugeParam (0,afterPer,false);	// 余りを0スタート
				}
				print ("!!!!! levelup");
				print("afterUnit_level : " +aLevel);
				print("afterUnit_exp : " + aExp);
				print("afterUnit_levelExp : " + MstUnitLevelExp.instance.Search(aLevel).exp);
				print("afterUnit_levelNextExp : " + MstUnitLevelExp.instance.Search(aLevel+1).exp);
				print("afterPer :" + afterPer);
			} else {
				// レベルアップなし
				int afterPer = UnitManager.GetSurplusExpPercent(aExp,aLevel);
				// aLevel still equals bLevel here, so the added level term is 0.
				_Panel.ExpBar.SetGaugeParam (needPer,afterPer + ((aLevel - bLevel) * 100),false);
				if(diff_exp>0){
					print("diff_exp : " + diff_exp);
					print("nextExp : " + nextExp);
					print("thisLevelExp : " + needBase);
					print("nextNeedExp : " + needNext);
					print("beforeUnit_exp : " + bExp);
					print("beforeUnit_level : " + bLevel);
					print("afterUnit_exp : " + aExp);
					print("afterUnit_level : " + aLevel);
				}
			}
		}
	}
	/// <summary>
	/// Rebuilds both ID lists from the selected materials. PostUnitFusionStart later sends these
	/// same lists, so this must run before it.
	/// </summary>
	void PostUnitFusionCheck(){
		// ターゲットはベースユニットデータのID
		Unit unitData = Player.SearchUnit( MenuGameData.GetInstance().BaseUnitID );

		// リストクリア
		_UnitIDs.Clear();
		_EquipIDs.Clear();
		// メッセージまわりの判定用変数セット
		_EquipItemCheck = false;

		foreach( EnhanceMaterialListItem mc in MenuGameData.GetInstance().EnhanceMaterialItems ){
			if(mc.MaterialType == EnhanceMaterialType.Unit) {
				// ユニットのIDリスト生成
				_UnitIDs.Add(mc.PickUpID);
			} else {
				// アイテムのIDリスト生成
				_EquipIDs.Add(mc.PickUpID);
				// A non-unit material is looked up as a weapon first and as a cloth only if no
				// weapon is found; a unit_id above 0 means it is equipped.
				Weapon weaponData = Player.SearchWeapon(mc.PickUpID);
				if(weaponData != null){
					// 武器なら
					MstWeapon.Param m_data = MstWeapon.instance.Search(weaponData.mst_id);
					print ("mc.name :" + m_data.name);
					// 装備していたら判定
					if(weaponData.unit_id > 0){
						_EquipItemCheck = true;
					}
				} else {
					// アバターなら
					Cloth clothData = Player.SearchCloth(mc.PickUpID);
					MstAvatar.Param m_data = MstAvatar.instance.Search(clothData.mst_id);
					print ("mc.name : " + m_data.name);
					// 装備
					if(clothData.unit_id > 0){
						_EquipItemCheck = true;
					}
				}
				print("equipIDs: " + mc.PickUpID);
			}
		}

		// サーバーへユニット合成確認を送信
		MenuNetworkManager.PostUnitFusionCheck(this.gameObject,unitData.id,_UnitIDs.ToArray(),_EquipIDs.ToArray(),null,UnitFusionType.Enhance,(res) => {
			print("PostUnitFusionCheck/exp:"+res.unit.exp+"/zec:"+res.use_zec);
			int diff_exp = 0;
			// UI表示
			diff_exp = res.unit.exp - _BaseUnitData.exp;
				_Panel.ExpLabel.text = diff_exp.ToString();
			_Panel.PriceLabel.text = res.use_zec.ToString();
			Debug.Log("no_match_flag" + res.no_match_flag);
			// 何が入っていない？　0:マッチ(問題なし)、1:素材or消費アイテムに何かがはいっていない　255:マッチはないけど進められる
			switch(res.no_match_flag){
			case 0:
				_EnhanceNoMatch = false;
				break;
			default:
			case 255:
				// 強化マップのマッチがない
				_EnhanceNoMatch = true;
				break;
			}
			// ユニットレベル(現在はサーバーに送り返しているので生値を出力する)
			if(res.unit.level>_BaseUnitData.level){
				// Turns the level red only when the predicted level is higher.
				_UnitContent.BaseParams.LevelLabel.color = new Color(1,0,0);
			}
			_UnitContent.BaseParams.Level = res.unit.level.ToString();
			// ユニット経験値&バー表示
			SetExpGauge(diff_exp);
		});
	}
	/// <summary>
	/// Sends the request only when JsonRpc exists and at least one unit or equipment ID was
	/// collected. Otherwise it builds a result locally: the base unit's exp is set to 3 and the
	/// after-unit gets level 20 with exp 5 above that level's threshold, shown with zec 0 and
	/// success 1.
	/// </summary>
	void PostUnitFusionStart(){
		//サーバーに通信してユニットの情報を受け取り、表示していく
		if(JsonRpc.instance!=null && (_UnitIDs.Count > 0 || _EquipIDs.Count > 0)){
			MenuNetworkManager.PostUnitFusionStart(this.gameObject,_BaseUnitData.id,_UnitIDs.ToArray(),_EquipIDs.ToArray(),null,UnitFusionType.Enhance,(res) => {
				// リザルトページ表示
				_UnitEnhanceResultView.SetEnhanceResult(_BaseUnitData,res.unit,res.use_zec,res.success);
				// マイルーム処理
				_MyRoomTop.OnTroopsUnitEnhanceResult();
			});
		} else {
			// サーバーに上げれないときは大成功させる
			print("+++++ set local after parameter");
			_BaseUnitData.exp = 3;
			Unit after_unitData = new Unit();
			after_unitData.id = _BaseUnitData.id;
			after_unitData.mst_id = _BaseUnitData.mst_id;
			after_unitData.hp = _BaseUnitData.hp;
			after_unitData.level = 20;
			after_unitData.exp = MstUnitLevelExp.instance.Search(after_unitData.level).exp + 5;
			// リザルトページ表示
			_UnitEnhanceResultView.SetEnhanceResult(_BaseUnitData,after_unitData, 0, 1);
			// マイルーム処理
			_MyRoomTop.OnTroopsUnitEnhanceResult();
		}
	}
	/// <summary>
	/// Entry point of the confirmation chain. If a material is equipped, the first dialog leads to
	/// CallBack_EnhanceStart; if only the no-match flag is set, it leads to
	/// CallBack_EnhanceStart_ExEnhance; with neither flag, the request is sent at once. Callbacks
	/// are passed as method-name strings, so renaming these methods breaks the chain.
	/// </summary>
	public void OnEnhanceStart(){
		print("+++++ OnUnitEnhanceStart");
		if(_EquipItemCheck){
			MessageDialog.instance.BeginOpen("確認", "装備中のアイテムが\n素材に含まれています。\n素材はなくなりますが\nよろしいでしょうか？", 0.15f, this.gameObject, "CallBack_EnhanceStart", "");
		} else if(_EnhanceNoMatch){
			int msg_id = 10025;
			string title_str = MstMessage.instance.Search(msg_id).title;
			string msg_str = MstMessage.instance.Search(msg_id).message;
			MessageDialog.instance.BeginOpen( title_str , msg_str,  0.15f, this.gameObject,"CallBack_EnhanceStart_ExEnhance","");
		} else {
			PostUnitFusionStart();
		}
	}
	/// <summary>
	/// Reached after the equipped-material dialog; it checks the no-match flag again so both
	/// warnings can be shown in turn.
	/// </summary>
	public void CallBack_EnhanceStart(){
		print("+++++ CallBack_EnhanceStart");
		if(_EnhanceNoMatch){
			int msg_id = 10025;
			string title_str = MstMessage.instance.Search(msg_id).title;
			string msg_str = MstMessage.instance.Search(msg_id).message;
			MessageDialog.instance.BeginOpen( title_str , msg_str,  0.15f, this.gameObject,"CallBack_EnhanceStart_ExEnhance","");
		} else {
			PostUnitFusionStart();
		}
	}
	/// <summary>
	/// Final step of the chain, after the no-match dialog.
	/// </summary>
	public void CallBack_EnhanceStart_ExEnhance(){
		print("+++++ CallBack_EnhanceStart_ExEnhance");
		PostUnitFusionStart();
	}
}
