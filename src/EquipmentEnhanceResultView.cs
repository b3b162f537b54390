/*
 * Shows the outcome of an enhancement on the focused weapon or cloth: a card effect, the item's
 * new values and an experience gauge animated from the pre-enhancement state to the new one. Old
 * level and exp come from EquipmentEnhanceConfView.GetInstance, and current values from Player.
 * The gauge raises OnLevelUpEvent while animating; the handler is attached on page-in and detached
 * on page-out, where pickups and selections are also cleared. Leaving through the finish button
 * follows the list page's PrevMonikerData.
 */
using UnityEngine;

// 装備強化結果詳細
public class EquipmentEnhanceResultView : SubPageContent {



    [SerializeField]
    private MyRoomTop _MyRoomTop;


	[SerializeField]
	private EquipmentEnhanceContent _EquipmentContent;
	[SerializeField]
	private UIFractionBoard _LevelBoard;
	[SerializeField]
	private MenuBackgroundController _MenuBackground;
	[SerializeField]
	private UILabel _BalloonComment;
	[SerializeField]
	private MasteryGauge _ExpBar;


	[SerializeField]private SEAudioClip _SeClip_LevelUp;
	[SerializeField]private SEAudioClip _SeClip_CardShine;
	
	[SerializeField]private GameObject _ContentPrefab;
	[SerializeField]private GameObject _ContentAnchor;
	private GameObject _ContentInstance;
	
	[SerializeField]private GameObject _EnhanceEffectPrefab;
	[SerializeField]private GameObject _UpLevelPrefab;

	/// <summary>
	/// Card effect created in StartEnhanceEffect and destroyed on page-out or finish.
	/// </summary>
	private GameObject _EffectInstance;
	
	[SerializeField]private UILabel _NextExp;

	private bool _IsLevelMax;

    #region Unity内メソッド

	public override void BeginPageIn(WinMoniker thisMoniker)
    {
		SetEquipmentParam ();

		_MenuBackground.NextBarrackType (4);

		// 強化エフェクト
		StartEnhanceEffect ();

		// レベルアップエフェクトの監視を登録
		_ExpBar.OnLevelUpEvent += OnLevelUpEffect;

    }
    
    public override void EndPageIn(WinMoniker thisMoniker){
    
		_SeClip_CardShine.Play ();
    }

    public override void BeginPageOut(WinMoniker thisMoniker)
    {
		// Pickups and both selection sets are cleared so the next enhancement starts with nothing
		// chosen.
		MenuGameData.GetInstance ().PickupEquipmentItems.Clear ();
		MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
		MenuGameData.GetInstance().SelectionCloths.ClearSelects();

		// 強化セレクションを破棄
		MenuGameData.GetInstance ().PickupEquipmentItems.Clear ();

		_MenuBackground.NextNormalType ();

		// レベルアップエフェクトの監視を削除
		_ExpBar.OnLevelUpEvent -= OnLevelUpEffect;


	}

	public override void EndPageOut (WinMoniker thisMoniker)
	{
		// 強化エフェクト削除
		GameObject.Destroy (_EffectInstance);
	}

	#endregion


	#region 編集エリア

	/// <summary>次のレベルまでの経験値を表示..</summary>
	private void SetNextExp(int level, int exp, int rarity){
	
		// Shows exp left to the next level, or "0" when there is no row for level+1 or the rarity
		// cap is reached. Example: level 4 with exp 50 and a level-5 row of 200 shows 150.
		int nLevel = level;
		MstEquipmentLevelExp.Param mst_exp = MstEquipmentLevelExp.instance.Search (nLevel);
		MstEquipmentLevelExp.Param mst_next_exp = MstEquipmentLevelExp.instance.Search (nLevel + 1);

		if (mst_next_exp == null) {
			_NextExp.text = "0";
			return;
		}

		// 最大レベル判定
		MstEquipmentLevel.Param param = MstEquipmentLevel.instance.Search (rarity);
		if (param.maxLevel <= level) {
			_NextExp.text = "0";
			return;
		}
		
		_NextExp.text = (mst_next_exp.exp - exp).ToString ();
		
		
	}

	/// <summary>強化エフェクト生成..</summary>
	public void StartEnhanceEffect(){
		
		// Only one effect exists at a time; it is reused until destroyed.
		if (_EffectInstance == null) {
			
			// 生成
			_EffectInstance = GameObject.Instantiate (_EnhanceEffectPrefab);
			_EffectInstance.transform.localPosition = new Vector3 (100.0f, 0.0f, 0.0f);
			_EffectInstance.SetActive (true);
			
			
			// A positive weapon ID shows the weapon's card; otherwise the focused cloth's card is
			// used.
			if (MenuGameData.GetInstance().ForcusWeaponID > 0) {
				
				Weapon target = Player.SearchWeapon (MenuGameData.GetInstance().ForcusWeaponID);
				MstWeapon.Param param = MstWeapon.instance.Search (target.mst_id);
				_EffectInstance.GetComponent<CardEffectView>().OpenView (param, this.gameObject, new Vector3 (0.0f, -0.12f, 0.0f), CardEffectType.None);
				
			} else {
				
				Cloth target = Player.SearchCloth (MenuGameData.GetInstance().ForcusClothID);
				MstAvatar.Param param = MstAvatar.instance.Search (target.mst_id);
				_EffectInstance.GetComponent<CardEffectView>().OpenView (param, this.gameObject, new Vector3 (0.0f, -0.12f, 0.0f), CardEffectType.None);
				
			}
			
			
		}

	}

	/// <summary>装備パラメータの表示..</summary>
	public void SetEquipmentParam(){
	
		// ベース装備
		long wid = MenuGameData.GetInstance().ForcusWeaponID;
		long cid = MenuGameData.GetInstance().ForcusClothID;
		_EquipmentContent.SetContent_Base(wid, cid);
		
		// 装備ゲージ
		Weapon targetWeapon = Player.SearchWeapon (MenuGameData.GetInstance ().ForcusWeaponID);
		Cloth targetCloth = Player.SearchCloth (MenuGameData.GetInstance ().ForcusClothID);

		// 強化前の経験値とレベルを取得
		int nExp = EquipmentEnhanceConfView.GetInstance.GetExpOld();
		int nLevel = EquipmentEnhanceConfView.GetInstance.GetLevelOld();
		
		int percentage = PercentReturn(nLevel, nExp);
		
		int level = 0;
		int exp = 0;
		int rarity = 0;
		if (targetWeapon != null) {
			exp = targetWeapon.exp;
			level = targetWeapon.level;
	
			MstWeapon.Param lvl_param = MstWeapon.instance.Search (targetWeapon.mst_id);
			rarity = lvl_param.rarity;
		} else {
			exp = targetCloth.exp;
			level = targetCloth.level;
		
			MstAvatar.Param lvl_param = MstAvatar.instance.Search (targetCloth.mst_id);
			rarity = lvl_param.rarity;
		}
		
		// レベルアップ予定値
		int equip_percent = PercentReturn(level, exp);
		// Each level gained adds 100 to the end point, so the gauge runs through whole levels.
		// Example: old level 3 at 40%, new level 5 at 20% gives start 40 and end 220.
		equip_percent += ((level-nLevel) * 100);
		
		// 次のレベルまでの経験値を表示
		SetNextExp (level, exp, rarity);

		MasteryGauge gauge = _ExpBar;
		gauge.SetGaugeParam (percentage, equip_percent, true);

		// The level-max view starts from the old level's row; OnLevelUpEffect updates it as levels
		// are passed.
		MstEquipmentLevelExp.Param nextExp = MstEquipmentLevelExp.instance.Search (nLevel);
		_EquipmentContent.SetLevelMaxView(nextExp);
	}
	
	/// <summary>次のレベルまでの経験値の割合(%)を返す</summary>
	private int PercentReturn(int level, int exp){
		
		int nLevel = level;
		MstEquipmentLevelExp.Param mst_exp = MstEquipmentLevelExp.instance.Search (nLevel);
		MstEquipmentLevelExp.Param mst_next_exp = MstEquipmentLevelExp.instance.Search (nLevel + 1);
		
		if (mst_next_exp == null) {
			// 上限
			return 99;
		}
		
		// 次のレベルに必要な経験値を算出
		float exp_level = mst_next_exp.exp;
		float exp_cur = (float)exp;
		int percentage = (int)((exp_cur / exp_level) * 100);

		Debug.Log ("Percent=" + percentage);
		
		return percentage;
	
	}

	// レベルアップエフェクト
	private void OnLevelUpEffect(int level){
		Debug.Log ("OnLevelUpEffect level=" + level);
		GameObject panel = Util.Instantiate (_UpLevelPrefab, _LevelBoard.transform);
		panel.transform.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
		
		
		Weapon targetWeapon = Player.SearchWeapon (MenuGameData.GetInstance().ForcusWeaponID);
		Cloth targetCloth = Player.SearchCloth (MenuGameData.GetInstance().ForcusClothID);

		int nLevel = EquipmentEnhanceConfView.GetInstance.GetLevelOld ();
		int nAtkOld = 0;
		int nAtkCur = 0;
		int nDefOld = 0;
		int nDefCur = 0;
		int nCostOld = 0;
		int nCostCur = 0;
		int rarity = 0;
		
		if (targetWeapon != null) {
			
			// ベース武器のマスタ取得
			MstWeapon.Param baseparam = MstWeapon.instance.Search (targetWeapon.mst_id);
			nAtkOld = EquipmentManager.GetWeaponAttack (baseparam, nLevel);
			nAtkCur = EquipmentManager.GetWeaponAttack (baseparam, nLevel + level);
			nDefOld = EquipmentManager.GetWeaponDefense (baseparam, nLevel);
			nDefCur = EquipmentManager.GetWeaponDefense (baseparam, nLevel + level);
			nCostOld = EquipmentManager.GetWeaponCost (baseparam.id, nLevel);
			nCostCur = EquipmentManager.GetWeaponCost (baseparam.id, nLevel + level);
			rarity = baseparam.rarity;
			
		} else {
			
			// ベース防具のマスタ取得
			MstAvatar.Param param = MstAvatar.instance.Search (targetCloth.mst_id);
			
			nAtkOld = EquipmentManager.GetAvatarAttack (param, nLevel);
			nAtkCur = EquipmentManager.GetAvatarAttack (param, nLevel + level);
			nDefOld = EquipmentManager.GetAvatarDefense (param, nLevel);
			nDefCur = EquipmentManager.GetAvatarDefense (param, nLevel + level);
			nCostOld = EquipmentManager.GetAvatarCost (param.id, nLevel);
			nCostCur = EquipmentManager.GetAvatarCost (param.id, nLevel + level);
			rarity = param.rarity;


		}
		
		// 差分テキストを表示&変更
		int atk_diff = nAtkCur - nAtkOld;
		Debug.Log ("Atk:" + nAtkOld + " → " + nAtkCur);
		int def_diff = nDefCur - nDefOld;
		Debug.Log ("Def:" + nDefOld + " → " + nDefCur);
		// Subtracted old minus new, so a lower cost yields a positive value.
		int cost_diff = nCostOld - nCostCur;
		Debug.Log ("Cost:" + nCostOld + " → " + nCostCur);
		
		if (level != 0) {
			_EquipmentContent.SetUpParamLevel (level);
		}
		if (atk_diff != 0) {
			_EquipmentContent.SetUpParamAtk (atk_diff);
		}
		if (def_diff != 0) {
			_EquipmentContent.SetUpParamDef (def_diff);
		}
		if (cost_diff != 0) {
			_EquipmentContent.SetUpParamCost (cost_diff);
		}
		
		MstEquipmentLevelExp.Param nextExp = MstEquipmentLevelExp.instance.Search (nLevel + level + 1);
		_EquipmentContent.SetLevelMaxView(nextExp);
		
		// With no exp row after the new level, or with the rarity cap reached, the gauge is
		// stopped and pinned at 99.
		if (nextExp == null) {
			// 最大値
			MasteryGauge gauge = _ExpBar;
			gauge.Stop ();
			gauge.SetGaugeParam (0.0f, 99.0f, true);
		} else {

			MstEquipmentLevel.Param param = MstEquipmentLevel.instance.Search (rarity);
			if (param.maxLevel <= nLevel+level)
			{
				_EquipmentContent.SetLevelMaxView(null);
				MasteryGauge gauge = _ExpBar;
				gauge.Stop ();
				gauge.SetGaugeParam (0.0f, 99.0f, true);
			}
		}
		
		_SeClip_LevelUp.Play ();
	}

	/// <summary>
	/// 確認ボタン処理
	/// </summary>
	public void OnClick_EnhanceResultFinish(){

		Debug.LogWarning ("OnClick_EnhanceResultFinish");
		
		MenuGameData.GetInstance().PrevMoniker.DebugLog();

		GameObject.Destroy(_EffectInstance);




		// Read from the list page's static instance, so that page must have been opened before
		// this one.
		WinMoniker prev = EquipmentEnhanceListView.GetInstance.PrevMonikerData;
		
		if( prev.IsEqual( MonikerIndex.Troops, 21 ) ){
			
			Debug.Log ("装備強化対象選択へ");
			_MyRoomTop.OnClick_TroopsEquipEnhaceSelect ();
			
		} else {
			
			Debug.Log ("装備詳細へ");
			MenuGameData.GetInstance().FocusUnitID = MenuGameData.GetInstance().BaseUnitID;
			_MyRoomTop.OnTroopsEquipmentDetailViewClick();
		}
	}

	/// <summary>
	/// 戻るボタン処理
	/// </summary>
	public void OnClick_ButtonBack(){

		Debug.LogWarning ("OnClick_ButtonBack");

		// 再選択ページに戻る。
		_MyRoomTop.OnClick_TroopsEquipEnhaceView ();
	
	}

	#endregion
}
