/*
 * The result panel for one unit. It shows the name and title, the level text, the icon and an
 * experience gauge that animates from the unit's level before battle to its level now.
 * Init_GaugeSetting finds the unit's pre-battle EntryUnit in the game info and converts both
 * experience values into gauge percent. It also subscribes to the gauge's events. The gauge then
 * calls UnitLevelUpExp each time a level is crossed, and every level change checks the level cap
 * through Update_LevelMaxInfo.
 */
using UnityEngine;

public class ResultUnitPanel : UnityEngine.MonoBehaviour
{
	[SerializeField] private UITypewriter		m_UnitName;
	[SerializeField] private UITypewriter		m_Desc;			// Lv OR Lv→Lv
	[SerializeField] private UIIcon				m_Icon;
	[SerializeField] private MasteryGauge		m_ExpGauge;
	[SerializeField] private TweenScale			m_TweenScaleExpGauge;
	[SerializeField] private GameObject			m_OldExpGauge;
	[SerializeField] private GameObject			m_EffectBase;
	[SerializeField] private GameObject			m_GaugeEffect;
	[SerializeField] private GameObject			m_LvUpEffectPrefab;
	[SerializeField] private GameObject			m_EffectPrefab;
	[SerializeField] private GameObject			m_ParitcleEffect;
	[SerializeField] private SEAudioClip		m_LevelUpSE;				// レベルアップ

	/// <summary>
	/// The unit as it was before battle. Its level and exp are where the gauge starts, and its
	/// limit fields feed the level-cap check.
	/// </summary>
	private EntryUnit m_EntryUnit = null;

	/// <summary>
	/// The level now shown. It starts at the post-battle level and changes on each level-up event.
	/// </summary>
	private int m_NowLevel = 0;

	[SerializeField] public UIScrollView m_ParentScroolView = null;

	[SerializeField] private SwitchUI			m_LevelMaxInfoObject = null; 

	public float ListUnder = -495f;
	public float ListTop = 120f;

	/// <summary>
	/// Removes the two handlers that Init_GaugeSetting added.
	/// </summary>
	private void OnDestroy()
	{
		m_ExpGauge.OnAnimationEndEvent -= AnimationEndEvent;
		m_ExpGauge.OnLevelUpEvent -= UnitLevelUpExp;

		IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
	}

	private void Update()
	{
		// Restarts the scale tween whenever the gauge is in its result animation and the tween
		// component is not active.
		if (m_ExpGauge.IsResultAnimation() == true
			&& this.m_TweenScaleExpGauge.isActiveAndEnabled == false)
		{
			m_TweenScaleExpGauge.ResetToBeginning();
			m_TweenScaleExpGauge.PlayForward();
		}
	}

	public void Init_GaugeSetting(UnitBase ub)
	{
		var info = Map.instance.gameInfo;

		EntryUnit eu = null;
		bool LevelUP = false;

		// Summon units are checked after front units, so an id found in both lists takes the
		// summon entry. The unit must appear in one of the two lists, because eu is dereferenced
		// below.
		foreach (EntryUnit eu_role in info.frontUnits) {
			if (ub.id == eu_role.id) eu = eu_role;
		} 
		// 支援対象ユニット判定
		foreach (EntryUnit eu_supporter in info.summonUnits) {
			if (ub.id == eu_supporter.id) eu = eu_supporter;
		} 

		m_EntryUnit = eu;

		MstUnit.Param mst_unit = MstUnit.instance.Search(ub.mst_id);
		m_UnitName.text = mst_unit.name +" / "+ mst_unit.title; 
	
		if (eu.level == ub.level)
		{
			m_Desc.text = "Lv" + ub.level.ToString();
			LevelUP = false;
		}else
		{
			m_Desc.text = "Lv"+eu.level.ToString()+"→Lv"+ub.level.ToString();
			LevelUP = true;
		}
	
		// The table value for a level is treated as the exp where that level starts, and the value
		// for level+1 as where it ends.
		float expMinOld = MstUnitLevelExp.instance.Search(eu.level).exp;
		float expMaxOld = MstUnitLevelExp.instance.Search(eu.level+1).exp;
	
		float expMinNow = MstUnitLevelExp.instance.Search(ub.level).exp;
		float expMaxNow = MstUnitLevelExp.instance.Search(ub.level+1).exp;

		IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(ub.mst_id),string.Empty,OnLoadIcon);

		// Percent through the current level, truncated. For example, exp 150 between 100 and 200
		// gives 50.
		int expOld = (int)(((eu.exp - expMinOld) / (expMaxOld - expMinOld)) * 100);
		int expNow = (int)(((ub.exp - expMinNow) / (expMaxNow - expMinNow)) * 100);

		// Gauge end value counted from the old level's zero. Old Lv3 at 50 and new Lv5 at 20 give
		// 20 + 100*2 = 220, so the gauge runs from 50 to 220 and crosses two levels.
		int ExpStartToEnd = expNow + (100 * (ub.level - eu.level));

		m_ExpGauge.SetGaugeParam(expOld, ExpStartToEnd, true);
	
		// アニメーションしてる時間
		m_ExpGauge.SetAnimWaitTime( 1 );

		m_ParitcleEffect.SetActive(true);

		m_ExpGauge.OnAnimationEndEvent += AnimationEndEvent;
		m_ExpGauge.OnLevelUpEvent += UnitLevelUpExp;

		m_NowLevel = ub.level;
		// Checks the cap at once for the final level. LevelUP chooses which gauge is filled if the
		// cap is reached.
		Update_LevelMaxInfo(m_NowLevel, m_EntryUnit._NowLimitLevel, m_EntryUnit.limitBreakLevel, LevelUP);

	}

	private void OnLoadIcon(IconDataRef icon)
	{
		if(icon != null)
		{
			m_Icon.IconDataRef = icon;
		}
	}

	/// <summary>
	/// Raised by the gauge for each level crossed. It hides the old gauge, spawns both effects and
	/// plays the level-up sound before checking the cap again.
	/// </summary>
	public void UnitLevelUpExp(int level)
	{
		m_OldExpGauge.SetActive(false);

		Util.Instantiate(m_LvUpEffectPrefab,m_EffectBase.transform);

		Util.Instantiate(m_EffectPrefab,m_GaugeEffect.transform);


		m_LevelUpSE.Play();

		m_NowLevel = level;
		Update_LevelMaxInfo(m_NowLevel, m_EntryUnit._NowLimitLevel, m_EntryUnit.limitBreakLevel, true);
	}

	public void AnimationEndEvent()
	{
	}

	public void Update_LevelMaxInfo(int nowlevel, int maxlevel, int limitlevel, bool levelup = false)
	{
		Debug.Log("-------------- |max=" + maxlevel + " |now=" + nowlevel + " |limit=" + limitlevel);

		// Tests maxlevel against the stored m_NowLevel rather than the nowlevel argument. While
		// the cap is higher, the info stays hidden and the gauge keeps animating.
		if (maxlevel > m_NowLevel)
		{
			m_LevelMaxInfoObject.gameObject.SetActive(false);
			return;
		}

		// At the cap, the particles and the gauge animation stop. The switch then shows false
		// while nowlevel is below limitlevel, and true otherwise.
		m_ParitcleEffect.SetActive(false);
		m_ExpGauge.EndResultAnimation();

		m_LevelMaxInfoObject.gameObject.SetActive(true);

		if (nowlevel < limitlevel)
		{
			m_LevelMaxInfoObject.SwitchChange(false); // 限界突破できません
		}else
		{
			m_LevelMaxInfoObject.SwitchChange(true); // 限界突破できます
		}

		if (levelup)
		{
			m_ExpGauge.SetGaugeNowMax();
		}else
		{
			m_ExpGauge.SetGaugeOldMax();
		}
	}
}
