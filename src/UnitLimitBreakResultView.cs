/*
 * Result page for a limit break. UnitLimitBreakConfView calls SetEnhanceResult with the server
 * result before asking MyRoomTop to show this page. SetEnhanceResult stores the before and after
 * units, creates the rise content and sets the level labels. BeginPageIn then fills the balloon
 * comment and the rise parameters, schedules the level-up prefab and starts the card effect.
 * BeginPageOut clears the pickup list and both selections. EndPageOut destroys the content and the
 * effect.
 */
using UnityEngine;

public class UnitLimitBreakResultView : SubPageContent
{
	[SerializeField] private MyRoomTop _MyRoomTop;

	[SerializeField] private MenuBackgroundController _MenuBackground;

	[SerializeField] UILabel _ResultLabel;
	[SerializeField] UILabel _BalloonComment;
	
	[SerializeField] private GameObject _ContentPrefab;
	[SerializeField] private GameObject _ContentAnchor;
	private GameObject _ContentInstance;
	[SerializeField] private GameObject _EnhanceEffectPrefab;
	[SerializeField] private GameObject _UpLevelPrefab;

	private GameObject _EffectInstance;
	private UnitFusionResult _ResultData = new UnitFusionResult();

	public override void BeginPageIn( WinMoniker thisMoniker )
	{
		// InitialzeResultParams reads both units and the content instance, so it runs only after a
		// result has been stored.
		if (_ResultData.before != null)
		{
			InitialzeResultParams();
		}
		_MenuBackground.NextBarrackType(4);
		// エンハンス用のエフェクトを再生
		StartEnhanceEffect();

	}

	public override void EndPageIn( WinMoniker thisMoniker )
	{

	}

	public override void BeginPageOut( WinMoniker thisMoniker )
	{
		// Clearing the picks and checkmarks here means the next limit break starts with an empty
		// selection.
		MenuGameData.GetInstance().PickupUnitIDs.Clear();
		MenuGameData.GetInstance().SelectionUnits.ClearSelects();
		MenuGameData.GetInstance().SelectionBillets.ClearSelects();
	}

	public override void EndPageOut( WinMoniker thisMoniker )
	{
		if(_ContentInstance != null)
			Destroy(_ContentInstance);
		EndEnhanceEffect();
	}

	private void StartEnhanceEffect( )
	{
		// The effect is created only once; EndEnhanceEffect nulls the field so the next page-in
		// builds a fresh one.
		if( _EffectInstance == null ) {
			_EffectInstance = Instantiate( _EnhanceEffectPrefab );
			_EffectInstance.transform.localPosition = new Vector3( 100.0f, 0.0f, 0.0f );
			_EffectInstance.SetActive( true );

			// The card view is opened only when a result unit exists, since it needs that unit's
			// master data.
			if (_ResultData.after != null)
			{
				MstUnit.Param param = MstUnit.instance.Search(_ResultData.after.mst_id);
				_EffectInstance.GetComponent<CardEffectView>().OpenView(param,
												this.gameObject, Vector3.zero,
												CardEffectType.None);
			}
		}
	}

	private void EndEnhanceEffect()
	{
		if( _EffectInstance != null ) {
			DestroyObject( _EffectInstance );
			_EffectInstance = null;
		}
	}

	public void SetEnhanceResult( Unit before, Unit after, int useZec ,int success)
	{
		_ResultData.before = before;
		_ResultData.after = after;
		_ResultData.use_zec = useZec;
		_ResultData.success = success;

		//コンテンツ
		if(_ContentInstance == null)
		{
			_ContentInstance = Util.Instantiate(_ContentPrefab, _ContentAnchor.transform);
		}
		
		_ContentInstance.GetComponent<UnitRiseContent>().SetUnitStatus((int)after.id, this.gameObject);

		//まずは基礎レベル
		if(before.level < after.level){
			_ContentInstance.GetComponent<UnitRiseContent>()._Up_BaseLevelLabelParent.gameObject.SetActive(true);
			_ContentInstance.GetComponent<UnitRiseContent>()._RiseComment.text = "MAXLVとLVが上がりました";
			_ContentInstance.GetComponent<UnitRiseContent>()._Up_BaseLevelLabel.text = (after.level-before.level).ToString();
			_ContentInstance.GetComponent<UnitRiseContent>()._BaseLevelLabel.gradientTop = new Color(1.0f,0.9019608f,0.0f);
			_ContentInstance.GetComponent<UnitRiseContent>()._BaseLevelLabel.gradientBottom = new Color(1.0f,0.7372549f,0.34117648f);
			_ContentInstance.GetComponent<UnitRiseContent>()._BaseLevelLabel.effectColor = new Color(0.3254902f,0.18039216f,0.078431375f);
		}else{
			_ContentInstance.GetComponent<UnitRiseContent>()._Up_BaseLevelLabelParent.gameObject.SetActive(false);
			_ContentInstance.GetComponent<UnitRiseContent>()._RiseComment.text = "MAXLVが上がりました";
		}
		
	}

	private void InitialzeResultParams()
	{
		//ユニットコンテンツの値更新
		Unit baseData = _ResultData.before;
		Unit resultUnit = _ResultData.after; ;

		//吹き出し情報更新
		int mstId = baseData.mst_id;
		MstUnitText.Param param = MstUnitTextManager.GetParam(mstId);
		if (param != null)
		{
			int maxLevel = MstUnitManager.GetMaxLevel(baseData.mst_id);
			int limitbreakLevel = MstUnitManager.GetLimitBreakLevel(baseData.mst_id);
			// The balloon text depends on where the result level falls against the master caps.
			// With a max level of 50 and a limit break level of 80, level 40 gives lv1, level 60
			// gives lvMax, and level 80 gives limitBreakMax.
			if(resultUnit.level < maxLevel)
			{
				_BalloonComment.text = param.lv1;
			}
			else if (resultUnit.level >= limitbreakLevel)
			{
				_BalloonComment.text = param.limitBreakMax;
			}
			else
			{
				_BalloonComment.text = param.lvMax;
			}
		}

		// Only the last argument is nonzero: the gain in additional_level between the result and
		// the base unit.
		UnitRiseParameter riseParameter = new UnitRiseParameter(0, 0, 0, 0, 0, resultUnit.additional_level-baseData.additional_level);
		_ContentInstance.GetComponent<UnitRiseContent>().UpdateRiseParams(riseParameter);
		// Invoke looks the method up by name, so renaming OnLevelUpEvent requires changing this
		// string as well.
		Invoke("OnLevelUpEvent", .5f);

	}

	private void OnLevelUpEvent()
	{
		GameObject obj = Util.Instantiate(_UpLevelPrefab, _ContentAnchor.transform);
		obj.transform.localPosition = new Vector3(0f,0f,0f);
	}

	public void OnBackEnhanceClicked()
	{
		print("OnBackEnhanceClicked");
		EndEnhanceEffect();
		_MenuBackground.NextNormalType();
		_MyRoomTop.OnTroopsUnitEnhanceViewClick();
	}

	public void OnCompleteEnhanceClicked()
	{
		print("OnCompleteEnhanceClicked");
		EndEnhanceEffect();
		_MenuBackground.NextNormalType();
		_MyRoomTop.OnTroopsUnitListClick();

	}

	/// <summary>
	/// Unlike the other two handlers, this one does not end the effect itself; EndPageOut still
	/// destroys it.
	/// </summary>
	public void OnHomeTroopsClicked()
	{
		_MenuBackground.NextNormalType();
		_MyRoomTop.OnTroopsClick();

	}
}
