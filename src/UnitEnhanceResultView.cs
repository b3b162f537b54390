/*
 * Shows the result of a unit enhancement as a sub-page. A caller first stores the before and after
 * units with SetEnhanceResult, and the page transitions then drive the display. BeginPageIn builds
 * the stat panel, queues one stat gain per gained level in _RiseStack and starts the experience
 * gauge. Each level-up event from the gauge takes one of those gains into the panel and the level
 * board. The card effect object lives from page-in until page-out or until either navigation
 * button is pressed, and the menu background uses the enhance type only while the page is shown.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the values last passed to SetEnhanceResult. before stays null until that call, and
/// BeginPageIn checks it to decide whether to build the stat display.
/// </summary>
public class UnitFusionResult
{
	public Unit before;
	public Unit after;
	public int use_zec;
	public int success;
}

public class UnitEnhanceResultView : SubPageContent
{
	[SerializeField]
	private MyRoomTop _MyRoomTop;

	[SerializeField]
	private MenuBackgroundController _MenuBackground;

	[SerializeField]
	private UILabel _BalloonComment;

	[SerializeField]
	private UIFractionBoard _LevelBoard;

	[SerializeField]
	private MasteryGauge _ExpBar;

	[SerializeField]
	private SEAudioClip _SeClip_LevelUp;
	[SerializeField]
	private SEAudioClip _SeClip_CardShine;

	// fab
	[SerializeField]
	private GameObject _ContentPrefab;
	[SerializeField]
	private GameObject _ContentAnchor;
	private GameObject _ContentInstance;

	[SerializeField]
	private GameObject _EnhanceEffectPrefab;

	[SerializeField]
	private GameObject _UpLevelPrefab;
	
	private GameObject _EffectInstance;
	
	private UnitRiseContent _UnitRise;
	/// <summary>
	/// Per-level stat gains, ordered from the first gained level upward. OnLevelUpEvent takes them
	/// from the front, one per gauge level-up.
	/// </summary>
	private List<UnitRiseParameter> _RiseStack = new List<UnitRiseParameter>();
	private UnitFusionResult _ResultData = new UnitFusionResult();	// 合成結果


	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		// Skipping the build when no result is set leaves the earlier content as it was.
		// StartEnhanceEffect below reads _ResultData.after, so SetEnhanceResult has to run before
		// the page opens.
		if (_ResultData.before != null) { 
			InitialzeResultParams();
		}

		_MenuBackground.NextBarrackType(4); // Enhance
		// The handler is added here and removed in BeginPageOut, so each open and close pair adds
		// exactly one handler.
		_ExpBar.OnLevelUpEvent += OnLevelUpEvent;
		StartEnhanceEffect();
	}

	public override void EndPageIn(WinMoniker thisMoniker)
	{
		_SeClip_CardShine.Play();
	}

	public override void BeginPageOut(WinMoniker thisMoniker)
	{
		// pickupリストをクリアしておく
		MenuGameData.GetInstance().PickupUnitIDs.Clear();
		MenuGameData.GetInstance().SelectionClearSelectsAll();
		_MenuBackground.NextNormalType();
		_ExpBar.OnLevelUpEvent -= OnLevelUpEvent;
	}

	public override void EndPageOut(WinMoniker thisMoniker)
	{
		// The stat content is created by InitialzeResultParams and is only destroyed here, so a
		// later page-in builds a new one.
		if (_ContentInstance != null) { Destroy(_ContentInstance); }
		EndEnhanceEffect();
	}

	public void StartEnhanceEffect()
	{
		// The null check keeps repeated calls from spawning a second effect. EndEnhanceEffect
		// clears the field so that the next page-in can create one again.
		if (_EffectInstance == null)
		{
			_EffectInstance = GameObject.Instantiate(_EnhanceEffectPrefab);
			_EffectInstance.transform.localPosition = new Vector3(100f, 0f, 0f);
			_EffectInstance.SetActive(true);

			var mst_unit = MstUnit.instance.Search(_ResultData.after.mst_id);
			_EffectInstance.GetComponent<CardEffectView>().OpenView(mst_unit, base.gameObject, Vector3.zero, CardEffectType.None);
		}
	}

	public void EndEnhanceEffect()
	{
		if (_EffectInstance != null) { DestroyObject(_EffectInstance); _EffectInstance = null; }
	}


	public void SetEnhanceResult(Unit before, Unit after, int use_zec, int success) 
	{
		_ResultData.before = before;
		_ResultData.after  = after;
		_ResultData.use_zec = use_zec;
		_ResultData.success = success;

		var maxLevel = UnitManager.GetMaxLevel(before);
		// The board starts at the old level, and OnLevelUpEvent raises its numerator as the gauge
		// passes each level.
		_LevelBoard.SetParameter(before.level, maxLevel);

		print("* before id : " + before.mst_id + " exp : " + before.exp + " level : " + before.level);
		print("* after id : " + after.mst_id + " exp : " + after.exp + " level : " + after.level);
	}

	private void InitialzeResultParams()
	{
		var beforeUnit = _ResultData.before;
		var afterUnit = _ResultData.after;

		// The content is created on the first build only and reused on later page-ins while it
		// exists.
		if (_ContentInstance == null) {
			_ContentInstance = Util.Instantiate(_ContentPrefab, _ContentAnchor.transform);
			_UnitRise = _ContentInstance.GetComponent<UnitRiseContent>();
		}

		// Stats at the old level. The gains queued below are stored as differences against these,
		// and OnLevelUpEvent adds them back.
		var baseAttack = UnitManager.GetBaseAttack(beforeUnit.mst_id, beforeUnit.level);
		var baseHP = UnitManager.GetMaxHp(beforeUnit.mst_id, beforeUnit.level);
		_UnitRise.SetUnitStatus((int)beforeUnit.id, this.gameObject);
		_UnitRise.BaseParams.Attack = baseAttack.ToString();
		_UnitRise.BaseParams.Hp = baseHP.ToString();

		var mst_unit_text_Param = MstUnitTextManager.GetParam(beforeUnit.mst_id);
		if (mst_unit_text_Param != null)
		{
			int maxLevel = MstUnitManager.GetMaxLevel(beforeUnit.mst_id);
			int limitBreakLevel = MstUnitManager.GetLimitBreakLevel(beforeUnit.mst_id);

			// The balloon line is chosen from the new level. Below the master max level it uses
			// lv1, at or above the limit-break level limitBreakMax, and lvMax otherwise. With a
			// max of 50 and a limit break of 70, level 60 shows lvMax.
			if (afterUnit.level < maxLevel) { _BalloonComment.text = mst_unit_text_Param.lv1; }
			else if (afterUnit.level >= limitBreakLevel) { _BalloonComment.text = mst_unit_text_Param.limitBreakMax;}
			else { _BalloonComment.text = mst_unit_text_Param.lvMax; }
		}

		_RiseStack.Clear();
		// A count of zero or less leaves the stack empty, so level-up events from the gauge then
		// change nothing.
		var levelCount = afterUnit.level - beforeUnit.level;
		for(int i = 1; i <= levelCount; i++)
		{
			var rise = beforeUnit.level + i;
			var attack = UnitManager.GetBaseAttack(afterUnit.mst_id, rise) - baseAttack;
			var hp = UnitManager.GetMaxHp(beforeUnit.mst_id, rise) - baseHP;
			print("level:" + rise + "/attack:" + attack + "/hp:" + hp);
			// Stores the gains relative to the old level. If the old level is 5 with base attack
			// 100 and attack at level 7 is 130, entry i=2 holds 30.
			_RiseStack.Add(new UnitRiseParameter(i, hp, attack, 0, 0, 0));
		}

		int beforePer = UnitManager.GetSurplusExpPercent(beforeUnit.exp, beforeUnit.level);
		int afterPer = UnitManager.GetSurplusExpPercent(afterUnit.exp, afterUnit.level);
		print("beforeUnit.level : " + beforeUnit.level + " beforePer : " + beforePer);
		print("afterUnit.level : " + afterUnit.level + " afterPer : " + afterPer);
		// The target adds 100 per gained level to the new level's percent. From level 5 at 40% to
		// level 7 at 20%, the gauge runs from 40 to 20 + 2*100 = 220.
		_ExpBar.SetGaugeParam(beforePer, (afterPer) + (afterUnit.level- beforeUnit.level)*(100), true);
	}

	// gauge level up
	private void OnLevelUpEvent(int level)
	{
		print("+++++ levelup:" + level);
		// Level-up events that arrive after the stack is empty are ignored.
		if (_RiseStack.Count > 0)
		{
			// Adding the queued gain to the old-level base gives the absolute stat at the level
			// being shown.
			var baseAttack = UnitManager.GetBaseAttack(_ResultData.before.mst_id, _ResultData.before.level) + _RiseStack[0].Attack;
			var baseHp = UnitManager.GetMaxHp(_ResultData.before.mst_id, _ResultData.before.level) + _RiseStack[0].HP;
			_UnitRise.BaseParams.Attack = baseAttack.ToString();
			_UnitRise.BaseParams.Hp = baseHp.ToString();

			_UnitRise.UpdateRiseParams(_RiseStack[0]);

			// level-board
			_LevelBoard.Numerator = _ResultData.before.level + _RiseStack[0].Level;
			// Removing the front entry makes the next event show the following level.
			_RiseStack.RemoveAt(0);

			// エフェクトのインスタンス生成
			var obj = Util.Instantiate(_UpLevelPrefab, _LevelBoard.transform);
			obj.transform.localPosition = new Vector3(0f, 0f, 0f);
			
			_SeClip_LevelUp.Play();
		}
	}

	public void OnBackEnhanceClicked()
	{
		// enhanceする前の画面に帰る
		print("OnBackEnhanceClicked");
		// The effect is removed before navigating, since EndPageOut would otherwise be the only
		// place that clears it.
		EndEnhanceEffect();

		// Returns to the enhance screen, while OnCompleteEnhanceClicked goes to the unit list
		// instead.
		_MyRoomTop.OnTroopsUnitEnhanceViewClick();
	}

	public void OnCompleteEnhanceClicked()
	{
		print("OnCompleteEnhanceClicked");
		EndEnhanceEffect();
		_MyRoomTop.OnTroopsUnitListClick();
	}
}
