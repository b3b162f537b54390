/*
 * Fills header labels and an experience gauge for the focused unit. This runs once in BeginPageIn
 * and again every frame in Update, so a change of focus or level shows without a page transition.
 * Every label is optional and only written when assigned. A missing unit leaves everything as it
 * was.
 */
using UnityEngine;

public class UnitViewHeaderControl : SubPageContent {
	[SerializeField]
	private UILabel _UnitName;
	[SerializeField]
	private UILabel _UnitTitle;
	[SerializeField]
	private UILabel _Level;
	[SerializeField]
	private UILabel _MaxLevel;
	[SerializeField]
	private UILabel _Rank;
	[SerializeField]
	private UISprite _ExpGauge;

	long	_FocusUnitID_tmp;

    // ページ遷移開始直後にコールされます。
	public override void BeginPageIn(WinMoniker thisMoniker) {
		var unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
		if (unit != null)
		{
			MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);
			if (_UnitTitle != null) _UnitTitle.text = mstUnit.title;
			if (_UnitName != null) _UnitName.text = mstUnit.name;
			if (_Level != null) _Level.text = unit.level.ToString();
			if (_MaxLevel != null) _MaxLevel.text = UnitManager.GetMaxLevel(unit).ToString();
			if (_Rank != null) _Rank.text = mstUnit.rarity.ToString();

			if (_ExpGauge != null)
			{
				// The gauge is only updated when the experience table holds at least level + 1
				// entries; otherwise it keeps its last fill. For example, at level 5 with
				// thresholds of 1000 and 1500 and an exp of 1200, the fill is 200 / 500 = 0.4.
				if (MstUnitLevelExp.instance.list.Count >= unit.level + 1)
				{
					int cur_exp = MstUnitLevelExp.instance.Search(unit.level).exp;
					int nex_exp = MstUnitLevelExp.instance.Search(unit.level+1).exp;
					_ExpGauge.fillAmount = (float)(unit.exp - cur_exp) / (float)(nex_exp - cur_exp);
				}
			}
		}
    }
    
    // ページ遷移完了終了時にコールされます。
	public override void EndPageIn(WinMoniker thisMoniker) {
	}
    
    // ページ遷移開始直後にコールされます。
	public override void BeginPageOut(WinMoniker thisMoniker) {
	}
    
    // ページ遷移完了直後にコールされます。
	public override void EndPageOut(WinMoniker thisMoniker) {
		this._FocusUnitID_tmp = 0;		//強化度更新時に表示変更のため
	}

	public void OnChangeUnitSelectMode()
	{
	}

	public void OnChangeBilletSelectMode()
	{
	}

	/// <summary>
	/// Repeats the BeginPageIn refresh every frame and records the focus id it last read.
	/// </summary>
	public void Update()
	{
		var unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
		this._FocusUnitID_tmp = MenuGameData.GetInstance().FocusUnitID;
		if (unit != null)
		{
			MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);
			if (_UnitTitle != null) _UnitTitle.text = mstUnit.title;
			if (_UnitName != null) _UnitName.text = mstUnit.name;
			if (_Level != null) _Level.text = unit.level.ToString();
			if (_MaxLevel != null) _MaxLevel.text = UnitManager.GetMaxLevel(unit).ToString();
			if (_Rank != null) _Rank.text = mstUnit.rarity.ToString();

			if (_ExpGauge != null)
			{
				if (MstUnitLevelExp.instance.list.Count >= unit.level + 1)
				{
					int cur_exp = MstUnitLevelExp.instance.Search(unit.level).exp;
					int nex_exp = MstUnitLevelExp.instance.Search(unit.level+1).exp;
					_ExpGauge.fillAmount = (float)(unit.exp - cur_exp) / (float)(nex_exp - cur_exp);
				}
			}
		}
	}

}
