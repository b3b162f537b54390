/*
 * Confirmation page shown before fusing material equipment into a focused base weapon or cloth.
 * BeginPageIn records the base item's level and exp and fills the base panel and the material list
 * from PickupEquipmentItems. It then draws the current exp gauge and posts a fusion check, whose
 * reply draws the projected gauge, gained exp and gold cost. The start button asks for
 * confirmation when any material is equipped on a unit; the dialog's OK runs Thread_ButtonOK.
 * Without the confirmation it posts the fusion directly. When JsonRpc.instance is null, both paths
 * skip the server and go straight to the result page.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EquipmentEnhanceConfView : SubPageContent
{
	/// <summary>
	/// Set in BeginPageIn, so it stays null until this page first opens. Other code can read the
	/// old level and exp through GetInstance.
	/// </summary>
	private static EquipmentEnhanceConfView _Instance;
	
	[SerializeField]
	private MyRoomTop _MyRoomTop;
	
	[SerializeField]
	private GameObject _UIRoot = null;
	[SerializeField]
	private CameraListView _CameraListView = null;
	[SerializeField]
	private EquipmentEnhanceContent _EnhanceBase = null;
	[SerializeField]
	private MenuBackgroundController _Background = null;
	[SerializeField]//Exp用
	private MasteryGauge _ExpGauge = null;
	private GameObject _EffectInstance = null;
	private WinMoniker _ThisMoniker;
	
	[SerializeField]//取得経験値表示用
	private UILabel _GetExpLabel = null;
	[SerializeField]//消費ゴールド数表示用
	private UILabel _UseGoldLabel = null;

	[SerializeField]//強化ARM表示ラベル
	private UILabel _ExpLabel = null;
	/// <summary>
	/// Base item's exp and level at page-in. They are the "before" values for the gauges, and
	/// gained exp is the server's exp minus _ExpOld.
	/// </summary>
	private int _ExpOld;
	private int _LevelOld;

	/// <summary>
	/// Spring that slides the material list back to x = 0 in Update.
	/// </summary>
	private PositionSpring _PageSpring = new PositionSpring ();
	public static EquipmentEnhanceConfView GetInstance {
		get { return _Instance; }
	}
	
	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		_ThisMoniker = thisMoniker;
		_Instance = this;
		//素材のアイテムリストからベースの武器・防具の情報を取得する
		long weaponID = MenuGameData.GetInstance ().ForcusWeaponID;
		long clothID = MenuGameData.GetInstance ().ForcusClothID;
		_EnhanceBase.SetContent_Base (weaponID, clothID);
		int level = 0;
		int rarity = 0;
		if (MenuGameData.GetInstance ().ForcusWeaponID > 0) {
			// 武器
			Weapon weapon = Player.SearchWeapon (MenuGameData.GetInstance ().ForcusWeaponID);
			// Must run before SetBaseItemExpGaugeBefore, which compares the rarity's max level
			// against _LevelOld.
			SetEquipmentOldData (weapon.level, weapon.exp);
			level = weapon.level;
			rarity = MstWeapon.instance.Search (weapon.mst_id).rarity;
		} else {
			// 防具
			Cloth cloth = Player.SearchCloth (MenuGameData.GetInstance ().ForcusClothID);
			SetEquipmentOldData (cloth.level, cloth.exp);
			level = cloth.level;
			rarity = MstAvatar.instance.Search (cloth.mst_id).rarity;
		}

		var mstExp = MstEquipmentLevelExp.instance.Search (level);
		// 最大のレベルかどうか
		if(MstEquipmentLevel.instance.Search (rarity).maxLevel <= level){
			_EnhanceBase.SetLevelMaxView (null);
		}else{
			_EnhanceBase.SetLevelMaxView (mstExp);
		}
		
		// Puts the list at x = 0, so Update leaves it alone until something moves it.
		_CameraListView.transform.localPosition = new Vector3(0f, 0f, 0f);
		_UIRoot.SetActive (true);
		_CameraListView.gameObject.SetActive (true);
		
		//スクロールエリア初期化
		_CameraListView.ResetScrollArea(MenuGameData.GetInstance().PickupEquipmentItems.Count);
		Debug.LogWarning("count" +MenuGameData.GetInstance().PickupEquipmentItems.Count);
		//アイテムの一覧を再取得して作り直す
		_CameraListView.ContentUpdate ();
		
		//ゲージセット
		SetBaseItemExpGaugeBefore ();
		
		//本当に合成を成功するかどうかのJsonMessageを送る
		PostEquipmentFusionCheck ();
		
		//取得予定経験値0で表示始め
		_GetExpLabel.text = "0";
		//予定ゴールド数0で表示始め
		_UseGoldLabel.text = "0";
	}
	
	public override void EndPageIn(WinMoniker thisMoniker)
	{
	}
	
	public override void BeginPageOut(WinMoniker thisMoniker)
	{

	}
	
	public override void EndPageOut(WinMoniker thisMoniker)
	{
		_UIRoot.SetActive (false);
		_CameraListView.gameObject.SetActive (false);
	}
	
	
	void Start () 
	{
		// Spring constants are set once here and reused for every slide.
		_PageSpring.SetKV (32.0f, 16.0f, 0.0f, 5.0f);

	}
	
	void Update () 
	{
		Vector3 position = _CameraListView.transform.localPosition;
		// Runs only while the list is off x = 0. A snapped spring is reset first so the new slide
		// starts from fresh state.
		if (position.x != 0f) {
			_UIRoot.SetActive (true);
			_CameraListView.gameObject.SetActive (true);

			if (_PageSpring.Snapped == true) {
				_PageSpring.Reset ();
			}
			position.x = _PageSpring.Update (0.0f, position.x, Time.deltaTime, false);
			
			_CameraListView.transform.localPosition = position;

			position.x += 640f;

		}

	}
	
	//本当に合成を成功するかどうかのJsonMessageを送る
	private void PostEquipmentFusionCheck()
	{
		print ("+++++ PostEquipmentFusionCheck");
		long pickID = MenuGameData.GetInstance ().ForcusWeaponID;
		// The base item's id is the weapon id, or the cloth id when the weapon id is 0. Each
		// material is resolved the same way.
		if (pickID == 0) {
			pickID = MenuGameData.GetInstance ().ForcusClothID;
		}
		
		var equipIdList = new List<long> ();
		foreach (EquipmentListItem item in MenuGameData.GetInstance().PickupEquipmentItems) {
			long itemID = item.weaponID;
			if(itemID == 0){
				itemID = item.clothID;
			}
			equipIdList.Add (itemID);
			Debug.Log ("matrialList add  weaponID=" + item.weaponID + ",clothID=" + item.clothID);
		}
		
		//オフラインだったら
		if (JsonRpc.instance == null) {
			Debug.Log ("PostEquipFusionCheck:オフライン");
		}else{
			// オンライン
			//合成の成否の判定
			MenuNetworkManager.PostEquipFusionCheck (
				this.gameObject, 
				pickID, 
				equipIdList.ToArray (),
				(JsonRpc.Fusion_equipmentCheckRes res) => {
					//成功してる場合は獲得Exp表示　
					SetBaseItemExpGaugeAfter(res.equipment.exp,_ExpOld);
					// For example, with _ExpOld 120 and a reply exp of 300, the label shows 180.
					int getExp = res.equipment.exp - _ExpOld;
					Debug.Log("PostEquipFusionCheck: use_zec=" + res.use_zec + 
						" success=" + res.success + 
						" exp=" + getExp);
					_GetExpLabel.text = getExp.ToString();
					//消費ゴールド数表示
					_UseGoldLabel.text = res.use_zec.ToString();
					
					foreach(long fusionID in res.fusion_ids){
						Debug.Log("fusionID=" + fusionID);
					}
				}
			);
		}
	}
	
	private void ChangeDetailView(long weaponID, long clothID)
	{
		if ( weaponID != 0 ) {
			MenuGameData.GetInstance ().ForcusWeaponID = weaponID;
			MenuGameData.GetInstance ().ForcusClothID = 0L;
			_MyRoomTop.OnTroopsEquipmentSimpleViewClick (_ThisMoniker);
		} else if ( clothID != 0 ){
			MenuGameData.GetInstance ().ForcusClothID = clothID;
			MenuGameData.GetInstance ().ForcusWeaponID = 0L;
			_MyRoomTop.OnTroopsEquipmentSimpleViewClick (_ThisMoniker);
		}
	}
	
	////ここからマスタリーゲージ関係　BaseItemExp
	public void SetBaseItemExpGaugeBefore()
	{
		// Compares total exp against the next level's exp threshold. needExp stays 0 when no
		// next-level row exists.
		Weapon weapon = Player.SearchWeapon (MenuGameData.GetInstance().ForcusWeaponID);
		Cloth cloth = Player.SearchCloth (MenuGameData.GetInstance().ForcusClothID);
		int animeExp = 0;
		int needExp = 0;
		float currentExp = 0;
		float nextExp = 0;
		int rarity = 0;
		if (weapon != null) {
			rarity = MstWeapon.instance.Search (weapon.mst_id).rarity;
			var mstExp = MstEquipmentLevelExp.instance.Search (weapon.level);
			var mstNext = MstEquipmentLevelExp.instance.Search (weapon.level + 1);
			currentExp = weapon.exp;
			nextExp = mstExp.exp;  

			if (mstNext != null) {
				needExp = mstNext.exp - weapon.exp;
				nextExp = mstNext.exp;
			}
		} else if (cloth != null) {
			rarity = MstAvatar.instance.Search (cloth.mst_id).rarity;
			var mstExp = MstEquipmentLevelExp.instance.Search (cloth.level);
			var mstNext = MstEquipmentLevelExp.instance.Search (cloth.level + 1);
			currentExp = cloth.exp;
			nextExp = mstExp.exp;  
			if (mstNext != null) {
				needExp = mstNext.exp - cloth.exp;
				nextExp = mstNext.exp;
			}
		} 

		_ExpLabel.text = needExp.ToString ();

		// No next level fills the gauge to 100. A maxed rarity level with exp still needed shows
		// 99. Otherwise the value is truncated, so exp 150 against next 400 gives 37.
		if (needExp == 0) {
			animeExp = 100;
		}else if(MstEquipmentLevel.instance.Search(rarity).maxLevel <= _LevelOld){
			//経験値は残ってるけど最大レベルになっている場合
			animeExp = 99;
		} else {
			animeExp = (int)(currentExp / nextExp * 100f);
		}
		
		MasteryGauge gauge = _ExpGauge;
		Debug.Log ("e=" + animeExp + " exp=" + currentExp + " next=" + nextExp);
		gauge.SetGaugeParam (animeExp, animeExp, true);
		
	}
	
	/// <summary>
	/// Uses the same threshold as the "before" gauge, from the base item's level in Player data.
	/// Values are not clamped here.
	/// </summary>
	public void SetBaseItemExpGaugeAfter(int afterExp, int beforeExp)
	{
		Weapon weapon = Player.SearchWeapon (MenuGameData.GetInstance().ForcusWeaponID);
		Cloth cloth = Player.SearchCloth (MenuGameData.GetInstance().ForcusClothID);
		float nextExp = 0;
		if (weapon != null) {
			var mstExp = MstEquipmentLevelExp.instance.Search (weapon.level);
			var mstNext = MstEquipmentLevelExp.instance.Search (weapon.level + 1);
			nextExp = mstExp.exp;  
			if (mstNext != null) {
				nextExp = mstNext.exp;
			}
		} else if (cloth != null) {
			var mstExp = MstEquipmentLevelExp.instance.Search (cloth.level);
			var mstNext = MstEquipmentLevelExp.instance.Search (cloth.level + 1);
			nextExp = mstExp.exp;  
			if (mstNext != null) {
				nextExp = mstNext.exp;
			}			
		}
		MasteryGauge gauge = _ExpGauge;
		
		// For example, afterExp 500 with next 400 gives 125, and beforeExp 150 gives 37.
		int afterAnimeExp = (int)(afterExp / nextExp * 100f);
		int beforeAnimeExp = (int)(beforeExp / nextExp * 100f);
		
		Debug.Log ("e=" + afterAnimeExp + " exp=" + afterExp + " next=" + nextExp);
		gauge.SetGaugeParam (beforeAnimeExp, afterAnimeExp, false);
	}
	
	public void OnClick_ButtonBack()
	{
		Debug.LogWarning("OnClick_ButtonBack");
		_MyRoomTop.OnClick_TroopsEquipEnhaceView();
	}

	//強化開始
	public void OnClick_ButtonEnhanceStart()
	{
		Debug.LogWarning("OnClick_ButtonEnhanceStart");
		long pickID = MenuGameData.GetInstance ().ForcusWeaponID == 0?MenuGameData.GetInstance ().ForcusClothID:MenuGameData.GetInstance ().ForcusWeaponID;

		print ("pickupID:" + pickID);
		
		//装備しているユニットの中に素材にしているものがあるかどうか。
		bool isEquipment = false; 
		
		var equipIdList = new List<long> ();
		foreach (EquipmentListItem item in MenuGameData.GetInstance().PickupEquipmentItems) {
			equipIdList.Add (item.weaponID == 0?item.clothID:item.weaponID);
			Debug.Log ("matrialList add  weaponID=" + item.weaponID + ",clothID=" + item.clothID);


			//装備しているユニットの中に素材になる武器or防具があった場合
			Weapon weapon = Player.SearchWeapon(item.weaponID);
			Cloth cloth = Player.SearchCloth(item.clothID);
			if( weapon != null){
				if(weapon.unit_id > 0){
					isEquipment = true;
				}
			}else if( cloth != null){
				if(cloth.unit_id > 0){
					isEquipment = true;
				}
			}
		}
		
		//オフラインだったら
		if (JsonRpc.instance == null) {
			Debug.Log ("PostEquipFusionStart:オフライン");
			_MyRoomTop.OnClick_TroopsEquipEnhaceResult();
		}else if(isEquipment){
			int code = 10501;
			// default 値を突っ込んでおく
			string title = "確認（テスト）";
			string message = "(テスト)\nユニットに装備されているものが\n素材に含まれています。\n合成しても構いませんか？";
			if (MstMessage.instance.Search (code) != null) {
				
				title = MstMessage.instance.Search (code).title;
				message = MstMessage.instance.Search (code).message;
			}

			// The OK handler is passed by name, so this string must keep matching the
			// Thread_ButtonOK method on this object.
			MessageDialog.instance.BeginOpen(
				title,
				message,
				0.15f,
				this.gameObject,
				"Thread_ButtonOK",
				string.Empty
				);

		}else {
			// オンライン
			MenuNetworkManager.PostEquipFusionStart (
				this.gameObject, 
				pickID, 
				equipIdList.ToArray (),
				(JsonRpc.Fusion_equipmentStartRes res) => {
					Debug.Log("PostEquipFusionStart: success=" + res.success);

					_MyRoomTop.OnClick_TroopsEquipEnhaceResult();
					
				}
			);
		}
	}

	/// <summary>
	/// Rebuilds the material id list and posts the fusion without repeating the equipped check.
	/// </summary>
	private void Thread_ButtonOK()
	{
		Debug.LogWarning("Thread_ButtonOK");
		long pickID = MenuGameData.GetInstance ().ForcusWeaponID == 0?MenuGameData.GetInstance ().ForcusClothID:MenuGameData.GetInstance ().ForcusWeaponID;
						
		print ("pickupID:" + pickID);
						
		var equipIdList = new List<long> ();
		foreach (EquipmentListItem item in MenuGameData.GetInstance().PickupEquipmentItems) {
			equipIdList.Add (item.weaponID == 0?item.clothID:item.weaponID);
			Debug.Log ("matrialList add  weaponID=" + item.weaponID + ",clothID=" + item.clothID);
		}
						
		//オフラインだったら
		if (JsonRpc.instance == null) {
			Debug.Log ("PostEquipFusionStart:オフライン");
			_MyRoomTop.OnClick_TroopsEquipEnhaceResult();
		}else{
			// オンライン
			MenuNetworkManager.PostEquipFusionStart (
				this.gameObject, 
				pickID, 
				equipIdList.ToArray (),
				(JsonRpc.Fusion_equipmentStartRes res) => {
					Debug.Log("PostEquipFusionStart: success=" + res.success);
					
					_MyRoomTop.OnClick_TroopsEquipEnhaceResult();
				}
				);
		}
	}
	
	private void SetEquipmentOldData(int level, int exp)
	{
		_LevelOld = level;
		_ExpOld = exp;
	}
	
	/// <summary>
	/// Exposes the exp and level captured in BeginPageIn.
	/// </summary>
	public int GetExpOld()
	{
		return _ExpOld;
	}
	
	public int GetLevelOld()
	{
		return _LevelOld;
	}
	
}
