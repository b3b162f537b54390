/*
 * A party selection row that adds state overlays to the unit list row. A summon, material or
 * expedition mask is chosen by unit type and expedition end time. A sortie mask with a reason
 * label shows stage entry limits, and effects show stage affinity and event abilities. SetContent
 * runs the base binding, resets the three masks and sets the one that applies. It then turns all
 * effects off and checks them again against MenuGameData.SelectStage. StageLimitMask_Update must
 * run after the masks are set, because an active mask skips the sortie check.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UnitPartySelectContent : UnitListContent
{
	[SerializeField]
	protected UIDragCamera2Mask _SummonMask;
	[SerializeField]
	protected UIDragCamera2Mask _ExpeditionMask;
	[SerializeField]
	protected UIDragCamera2Mask _MaterialMask;
	[SerializeField]
	private ObjectList _Effect;

	[SerializeField]
	private GameObject	_SortieMask;
	[SerializeField]
	private UILabel		_SortieLabel;

	private void EffectInit()
	{
		// Turns off every effect object, so the checks that follow switch on only the ones that
		// apply now.
		_Effect.SetActiveALL(false);
	}

	protected override long GetContentItem(int index)
	{
		return MenuGameData.GetInstance().PickupUnitIDs[index];
	}

	public override void SetContent(CameraListView owner, int index)
	{

		base.SetContent(owner, index);

		_ExpeditionMask.SetActive (false);
		_SummonMask.SetActive (false);
		_MaterialMask.SetActive (false);

		Unit unit = Player.SearchUnit(GetContentItem(index));
		MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);
		// サモン
		if (mstUnit.type == UnitType.Summon) {
			_SummonMask.SetActive (true);
		}
		// 素材
		else if (mstUnit.type == UnitType.Material) {
			_MaterialMask.SetActive (true);
		} else {
			// A null end time is replaced with a year-1000 date and written back onto the unit. It
			// therefore parses and compares as before 2000, which leaves the expedition mask off.
			// Any end time after the start of 2000 turns the mask on.
			unit.expedition_end_at = unit.expedition_end_at == null ? "1000/01/01 00:00:00" : unit.expedition_end_at;
			DateTime dt = DateTime.Parse (unit.expedition_end_at);
			DateTime st2000 = new DateTime (2000, 1, 1, 0, 0, 0);
			// 派遣中
			if (dt > st2000) {
				_ExpeditionMask.SetActive (true);
			}
		}

		EffectInit ();
		Update_FitEffect (unit);
		Update_EventAbilityEffect (unit);
		StageLimitMask_Update (unit);
	}

	/// <summary>
	/// インゲームエフェクト：属性相性
	/// </summary>
	/// <param name="unit"></param>
	private void Update_FitEffect(Unit unit)
	{
		// Both effect objects are looked up by name in _Effect and turned off first, so no state
		// from an earlier binding remains.
		string effectName = "TerrainProper";
		string auraMiniShineName = "TerrainProper_AuraMiniShine";

		_Effect.GetGameObject (effectName).SetActive (false);
		_Effect.GetGameObject (auraMiniShineName).SetActive (false);

		int stageID = MenuGameData.GetInstance ().SelectStage;
		// A SelectStage of 0 or less means no stage, so neither effect shows.
		if (stageID <= 0) {
			return;
		}

		// 属性相性チェック
		int reasonableValue = UnitManager.GetUnit_MapReasonable (unit, stageID);

		// An affinity result of -1 shows TerrainProper and 1 shows the aura shine; any other
		// result shows neither.
		switch (UnitManager.Get_MapReasonableResult(reasonableValue)) {
		case -1:
			_Effect.GetGameObject (effectName).SetActive (true);
			break;
		case 1:
			_Effect.GetGameObject (auraMiniShineName).SetActive (true);
			break;
		default:
			break;
		}

	}

	/// <summary>
	/// インゲームエフェクト：イベント専用アビリティ
	/// </summary>
	/// <param name="unit"></param>
	private void Update_EventAbilityEffect(Unit unit)
	{
		string effectName = "TerrainProper_Aura";

		_Effect.GetGameObject (effectName).SetActive (false);

    	// リーダー以外処理しない
		if( !UnitManager.IsLeaderUnit(unit) ) {
			return;
		}

		int stageID = MenuGameData.GetInstance ().SelectStage;

		List<Cloth> clothList = new List<Cloth>();
		// Cloth IDs that do not resolve to owned cloths are dropped.
		foreach (long cloth_id in unit.cloths)
		{
			Cloth cloth = Player.SearchCloth(cloth_id);
			if (cloth != null)
			{
				clothList.Add(cloth);
			}
		}
		Weapon weapon = Player.SearchWeapon(unit.weapon);
		// A missing weapon is checked as master ID 0.
		int weaponID = (weapon == null)? 0: weapon.mst_id;

		// ユニットチェック
		if (UnitManager.IsEventAbilityCheck (EventAbilityType.Unit, unit.mst_id, stageID)) {
			_Effect.GetGameObject (effectName).SetActive (true);
		} else if (UnitManager.IsEventAbilityCheck (EventAbilityType.Weapon, weaponID, stageID)) {
			_Effect.GetGameObject (effectName).SetActive (true);
		} else {
			foreach (Cloth cloth in clothList) {
				// 衣装チェック
				if (UnitManager.IsEventAbilityCheck (EventAbilityType.Avatar, cloth.mst_id, stageID)) {
					_Effect.GetGameObject (effectName).SetActive (true);
					break;
				}
			}
		}
	}

	private void StageLimitMask_Update(Unit unit)
	{
		// If either sortie object is missing, a warning is logged and the mask is left as it was.
		if (_SortieMask == null || _SortieLabel == null) {
			Debug.LogWarning ("noObject");
			return;
		}

		// A unit already covered by a summon, material or expedition mask skips the stage check,
		// so its sortie mask keeps its previous state.
		if (_SummonMask.GetActive () || _MaterialMask.GetActive () || _ExpeditionMask.GetActive ()) {
			return;
		}

		int unitID = unit.mst_id;

		Weapon weapon = Player.SearchWeapon( unit.weapon );
		int weaponID = 0;
		if (weapon != null) {
			weaponID = weapon.mst_id;
		}
		int stageID = MenuGameData.GetInstance ().SelectStage;

		// The result is a StageEntryCheckResult as an int. Error and MaxID hide both the mask and
		// the label, and Possible shows only the mask. Each Cant result shows the mask with a
		// restriction label.
		int code = UnitManager.IsStageEntryCheck( stageID, unitID, weaponID);

		switch (code) {
		case (int)UnitManager.StageEntryCheckResult.Error:
			_SortieMask.SetActive (false);
			_SortieLabel.gameObject.SetActive (false);
			break;

		case (int)UnitManager.StageEntryCheckResult.Possible:
			_SortieMask.SetActive (true);
			_SortieLabel.gameObject.SetActive (false);
			break;

		case (int)UnitManager.StageEntryCheckResult.CantUnit:
			_SortieMask.SetActive (true);
			_SortieLabel.gameObject.SetActive (true);
			_SortieLabel.text = "ユニット制限";
			break;
		case (int)UnitManager.StageEntryCheckResult.CantSex:
			_SortieMask.SetActive (true);
			_SortieLabel.gameObject.SetActive (true);
			_SortieLabel.text = "性別制限";
			break;
		case (int)UnitManager.StageEntryCheckResult.CantAttackType:
			_SortieMask.SetActive (true);
			_SortieLabel.gameObject.SetActive (true);
			_SortieLabel.text = "攻撃タイプ制限";
			break;
		case (int)UnitManager.StageEntryCheckResult.CantItemGroup:
			_SortieMask.SetActive (true);
			_SortieLabel.gameObject.SetActive (true);
			_SortieLabel.text = "装備制限";
			break;

		case (int)UnitManager.StageEntryCheckResult.MaxID:
			_SortieMask.SetActive (false);
			_SortieLabel.gameObject.SetActive (false);
			break;
		}
	}
}
