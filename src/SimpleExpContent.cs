/*
 * Shows one unit's experience result from a before and an after ExpWork snapshot. SetContentData
 * loads the unit icon through an IconManager callback, fills the name and level labels, and gives
 * the gauge a start and an end percentage in which each whole level gained adds 100. SetExpGauge
 * also subscribes UnitLevelUp_Update to the gauge's OnLevelUpEvent. That handler plays the sound,
 * relabels the level, re-checks the max-level state and spawns an effect, and it reads the unit
 * from _AfterData, which SetContentData stores last. Update_LevelMaxInfo shows the max label and
 * ends the gauge animation once the level reaches the rarity's max.
 */
using UnityEngine;

public class SimpleExpContent : MonoBehaviour {

    [SerializeField]
    private UIIcon _Icon;
    [SerializeField]
    private UILabel _UnitNameLabel;
    [SerializeField]
    private UILabel _LevelLabel;
    [SerializeField]
    private MasteryGauge _ExpGauge;
    [SerializeField]
    private SwitchUI _LevelMaxLabel;

    /// <summary>
    /// The after snapshot kept by SetContentData; UnitLevelUp_Update only uses its unitID to find
    /// the unit to relabel.
    /// </summary>
    ExpWork _AfterData;

    [SerializeField]
    private SEAudioClip _LevelUpSE;

    /// <summary>
    /// Level up Effect
    /// </summary>
    [SerializeField]
    private GameObject _LevelUpEffectPrefab;
    [SerializeField]
    private GameObject _LevelUpEffectBase;

    protected void Start()
    {
    }
    protected void Update()
    {
    }
    /////////

    protected void OnDestroy()
    {
        // Detaches the handler that SetExpGauge attached, so the gauge stops calling into this
        // destroyed component.
        _ExpGauge.OnLevelUpEvent -= UnitLevelUp_Update;
    }

    /// <summary>
    /// 画像の読み込み
    /// </summary>
    /// <param name="iconData"></param>
    void OnLoadIcon(IconDataRef iconData)
    {
        // Callback for IconManager.LoadIcon; a null result leaves the empty placeholder that
        // SetUnitIcon set.
        if (iconData != null)
        {
            _Icon.IconDataRef = iconData;
        }
    }
    /// <summary>
    /// ユニットのアイコンを設定する
    /// </summary>
    /// <param name="mstID"></param>
    void SetUnitIcon(int mstID)
    {
        if (_Icon == null)
        {
            Debug.LogWarning("SetUnitIcon:設定対象がNULL");
            return;
        }
        string RsrcName = string.Empty;
        RsrcName = ResourceNames.UnitIcon(mstID);
        // The placeholder is set before the load so the icon shows something until OnLoadIcon
        // receives the loaded data; an mstID of 0 still requests ResourceNames.UnitIcon(0).
        _Icon.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
        IconManager.GetInstance().LoadIcon(RsrcName, string.Empty, OnLoadIcon);
    }
    /// <summary>
    /// ラベルにデータをセットする
    /// </summary>
    /// <param name="expWork"></param>
    void SetUnitLabelData(ExpWork expWork)
    {
        // An unknown unit leaves both labels as they were, while a unit with no master row gets
        // both labels cleared below.
        if (Player.SearchUnit(expWork.unitID) == null)
        {
            Debug.Log("不明なユニット:ID=" + expWork.unitID);
            return;
        }
        Unit unit = Player.SearchUnit(expWork.unitID);
        MstUnit.Param mstuni = MstUnit.instance.Search(unit.mst_id);

        if(mstuni == null)
        {
            _UnitNameLabel.text = string.Empty;
            _LevelLabel.text = string.Empty;
            return;
        }

        _UnitNameLabel.text = mstuni.name;
        // The level shown comes from the unit held by Player, not from expWork.level.
        _LevelLabel.text = "Lv " + unit.level;

    }
    /// <summary>
    /// ゲージデータ初期化
    /// </summary>
    /// <param name="before"></param>
    /// <param name="after"></param>
    void SetExpGauge(ExpWork before, ExpWork after)
    {
        // 対象ユニットの経験値を取得(次のレベルまで)
        int beExp = 0;
        // Looks up the exp needed to reach the next level (level + 1); with no table row, for
        // example at the top level, beExp stays 0 and the start percent stays 0.
        int befoLevel = before.level + 1;
        if (MstUnitLevelExp.instance.Search(befoLevel) != null)
        {
            beExp = MstUnitLevelExp.instance.Search(befoLevel).exp;
        }
        int afExp = 0;
        int afeLevel = after.level + 1;
        if (MstUnitLevelExp.instance.Search(afeLevel) != null)
        {
            afExp = MstUnitLevelExp.instance.Search(afeLevel).exp;
        }
        int beforeLevelExp = 0;
        // Start percent within the current level, truncated: before.exp 30 of a next-level 120
        // gives 0.25, so 25.
        if (beExp != 0)
        {
            float exp = before.exp;
            float next = beExp;
            float ratio = exp / next;
            beforeLevelExp = (int)(ratio * 100);
        }
        // End percent is 100 per level gained plus the after level's own progress: levels 3 to 5
        // with after.exp 45 of 90 gives 200 + 50 = 250; with no next-level row only the 200
        // counts.
        int afterLevelExp = (after.level - before.level) * 100;
        if (afExp != 0)
        {
            float expA = after.exp;
            float nextA = afExp;
            float ratioA = expA / nextA;
            Debug.Log("afterTmp=" + ratioA);
            ratioA = ratioA * 100;
            afterLevelExp = (after.level - before.level) * 100;
            afterLevelExp += (int)ratioA;
        }

        Debug.Log("Aexp=" + after.exp +",Bexp="+before.exp);
        Debug.Log("Anextexp=" + afExp +",Bnextexp="+beExp);
        Debug.Log("Aper=" + afterLevelExp + ",Bper=" + beforeLevelExp);
        // The gauge animates from beforeLevelExp to afterLevelExp, and crossing each 100 is what
        // raises OnLevelUpEvent for UnitLevelUp_Update.
        _ExpGauge.SetGaugeParam(beforeLevelExp, afterLevelExp,true);
        //レベルアップゲージMax設定
        _LevelMaxLabel.gameObject.SetActive(false);

        // ゲージのアニメーション部分を変更　必要なら
        _ExpGauge.SetAnimWaitTime(1);

        // イベント登録
        _ExpGauge.OnLevelUpEvent += UnitLevelUp_Update;

        //Update_LevelMaxInfo
        Unit befUnit = Player.SearchUnit(before.unitID);
        // When the before unit is not in Player, the max-level check is skipped and the gauge
        // keeps the values already set.
        if (befUnit == null)
        {
            return;
        }
        MstUnit.Param mstuniBef = MstUnit.instance.Search(befUnit.mst_id);
        MstUnitLevel.Param beflevelmax = MstUnitLevel.instance.Search(mstuniBef.rarity);
        // Passes before.level so the max check on open compares the current level.
        int nowlv = before.level;
        int maxlevel = UnitManager.GetMaxLevel(mstuniBef.rarity);
        int limitlevel = beflevelmax.limitBreak;
        // levelup is false here, so a unit already at max gets SetGaugeOldMax rather than
        // SetGaugeNowMax.
        Update_LevelMaxInfo(nowlv, maxlevel, limitlevel,false);
    }

    /// <summary>
    /// オールライン結合部分
    /// </summary>
    /// <param name="before"></param>
    /// <param name="after"></param>
    public void SetContentData(ExpWork before, ExpWork after)
    {
        gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

        // ユニットIDからアイコン名を取得 アイコン画像を設定
        int mstid = 0;
        // mstid stays 0 when the unit is not found, and SetUnitIcon is still called with it.
        if (Player.SearchUnit(before.unitID) != null)
        {
            mstid = Player.SearchUnit(before.unitID).mst_id;
        }
        SetUnitIcon(mstid);

        // ラベルに名前と経験地の設定
        SetUnitLabelData(before);

        // ゲージのMasteryGaugeにビフォーアフターを設定
        SetExpGauge(before, after);

        // レベルアップする情報を保存
        _AfterData = after;
    }

    /// <summary>
    /// Treats level as an amount added to the unit's current Player level: unit.level 10 with level
    /// 2 shows "Lv 10 → Lv 12" and checks 12 against the max.
    /// </summary>
    public void UnitLevelUp_Update(int level)
    {
        MasteryGauge gauge = _ExpGauge;
        if (gauge == null)
        {
            return;
        }

        // サウンド再生
        if (_LevelUpSE != null)
        {
            _LevelUpSE.Play();
        }

        // ユニットIDからレベルの設定
        Unit unit = Player.SearchUnit(_AfterData.unitID);
        MstUnit.Param mstuni = MstUnit.instance.Search(unit.mst_id);
        if(mstuni ==null)
        {
            return;
        }

        _UnitNameLabel.text = mstuni.name;
        _LevelLabel.text = "Lv " + unit.level + " → Lv " + (unit.level + level);

        //max情報
        MstUnitLevel.Param levelmax = MstUnitLevel.instance.Search(mstuni.rarity);
        int nowlv = unit.level + level;
        int maxlevel = UnitManager.GetMaxLevel(mstuni.rarity);
        int limitlevel = levelmax.limitBreak;
        Update_LevelMaxInfo(nowlv, maxlevel, limitlevel,true);

        // エフェクト生成
        GameObject levelup_effect = Util.Instantiate(_LevelUpEffectPrefab, _LevelUpEffectBase.transform);
        levelup_effect.transform.localPosition = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// レベル情報 最大値に達したときはtrueに
    /// </summary>
    /// <param name="nowlevel"></param>
    /// <param name="maxlevel"></param>
    /// <param name="limitlevel"></param>
    public void Update_LevelMaxInfo(int nowlevel, int maxlevel, int limitlevel,bool levelup=false)
    {
        // Below maxlevel the label is hidden and nothing else changes. At or above it, the label
        // is shown, the gauge animation ends, and the label switches to its false state below
        // limitlevel and to its true state otherwise. For example, with max 40 and limit 60, level
        // 40 gives false and level 60 gives true.
        Debug.Log("-------------- |max=" + maxlevel + " |now=" + nowlevel + " |limit=" + limitlevel);
        //max度合いが出てない場合
        if (maxlevel > nowlevel)
        {
            _LevelMaxLabel.gameObject.SetActive(false);
            return;
        }

        //max度合いを更新
        _LevelMaxLabel.gameObject.SetActive(true);
        _ExpGauge.EndResultAnimation();
        if (nowlevel < limitlevel)
        {
            //lw表示(new)
            _LevelMaxLabel.SwitchChange(false);
        }
        else
        {
            //max表示(orange)
            _LevelMaxLabel.SwitchChange(true);
        }
        // Picks the gauge's max display: the now variant during a level-up event, the old variant
        // when the panel is first filled.
        if (levelup)
        {
            _ExpGauge.SetGaugeNowMax();
        }else
        {
            _ExpGauge.SetGaugeOldMax();
        }

    }


}
