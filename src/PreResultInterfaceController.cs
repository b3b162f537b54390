/*
 * Runs the result screen shown after a battle. One OpenResult overload per finish response first
 * calls DispResult, which fills the stage icon, title, kill and damage ratios and rank, slides the
 * first page in and subscribes to the experience gauge. The overload then sets the experience
 * gauge, the gold earned and any perfect clear or unlocked difficulty notice, and always ends with
 * SetDifficultStars. Moving on is driven by taps: OnTap_ResultWaiting, called directly or by the
 * auto-tap switch, raises IsNext_ResultTap, and TapDelay gives the extra wait needed while an
 * unlock notice is animating.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PreResultInterfaceController : MonoBehaviour {
    [SerializeField]
    UIIcon m_StageIcon = null;
    [SerializeField]
    UITypewriter m_StageTitle = null;
    [SerializeField]
    UITypewriter m_StageKillRatio = null;
    [SerializeField]
    UITypewriter m_StageDamageRatio = null;
    [SerializeField]
    UITypewriter m_StageGetGold = null;

    [SerializeField]
    GameObject m_Page1 = null;

    [SerializeField]
    GameObject m_LvUpEffectPrefab = null;
    [SerializeField]
    MasteryGauge m_ExpGauge = null;
    [SerializeField]
    GameObject m_OldExpGauge = null;
    [SerializeField]
    GameObject m_EffectBase = null;
    [SerializeField]
    GameObject m_GaugeEffect = null;
    [SerializeField]
    GameObject m_EffectPrefab = null;

    [SerializeField]
    GameObject m_PerfectClear = null;
    [SerializeField]
    GameObject m_NewDifficulty = null;
    [SerializeField]
    UILabel m_NewDifficultyText = null;

    [SerializeField]
    GameObject m_SNSButton = null;

    [SerializeField]
    GameObject _MaskCamera = null;
    [SerializeField]
    GameObject _BackScreen = null;

    [SerializeField]
    UILabel m_RankLabel = null;

    /// <summary>
    /// Player rank before the battle, captured in DispResult so the level-up label can show the old
    /// rank next to the new one.
    /// </summary>
    int _OldRank = 0;

    [SerializeField]
    GameObject m_RankUpEffect = null;

    [SerializeField]
    SEAudioClip m_RankupSE = null;

    [SerializeField]
    ObjectList m_DifficultStarsParent = null;
    [SerializeField]
    ObjectList m_StarsSE = null;

    /// <summary>
    /// Set to true by a tap or an auto-tap; nothing in this class sets it back to false.
    /// </summary>
    public bool IsNext_ResultTap = false;
    [SerializeField]
    GameObject _TapWaitObject = null;
    [SerializeField]
    StageInterfaceController _StageInterfaceController = null;

    /// <summary>
    /// Stays 0 unless the quest result shows a newly unlocked difficulty, which sets it to 2.5.
    /// </summary>
    float m_TapDelay = 0;

    [SerializeField]
    AutoTapSwitch _AutoTapSwitch = null;

    public void Update()
    {
        // Every frame the area that turns auto-tap off is hidden while the rank-up dialog is open
        // and shown again when it closes.
        if (_StageInterfaceController != null) {
            bool is_open = _StageInterfaceController.IsOpenRankUPDialog();

            _AutoTapSwitch._AutoTapOFFElea.SetActive(!is_open);
        }
    }
    /// <summary>
    /// Removes the two gauge handlers that DispResult added and the icon callback given to
    /// LoadIcon.
    /// </summary>
    private void OnDestroy() {
        m_ExpGauge.OnAnimationEndEvent -= AnimationEndEvent;
        m_ExpGauge.OnLevelUpEvent -= UnitLevelUpExp;
        IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
    }

    /// <summary>
    /// A null icon is ignored, so the stage icon keeps whatever it showed before.
    /// </summary>
    private void OnLoadIcon(IconDataRef icon) {
        if(icon != null) {
            m_StageIcon.IconDataRef = icon;
        }
    }

    void UserLevelUpExp(SpriteGrowWidthAnimation sender, int lvl) {
        UIWidget w = sender.GetComponent<UIWidget>();
        GameObject go = Util.Instantiate(m_LvUpEffectPrefab, w.transform);
        go.transform.localPosition = go.transform.localPosition + new Vector3(sender.m_BaseWidth, 0, 0);
    }

    /// <summary>
    /// Shared first step of every OpenResult overload. The stage icon comes from the first result
    /// unit only, and an empty list loads no icon.
    /// </summary>
    void DispResult(List<ResultUnitData> ruds) {
        GameInfo gameInfo = Map.instance.gameInfo;
        if(0 < ruds.Count) {
            IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(ruds[0].mst_id), string.Empty, OnLoadIcon);
        }

        // Enemies are counted over all maps and groups of the stage, and only entries with an id
        // above zero count.
        int deadEnemies = gameInfo.deadEnemies.Count;
        int numEnemies = 0;

        foreach(GameInfo.Map map in gameInfo.maps) {
            foreach(GameInfo.Group group in map.groups) {
                foreach(EntryUnit enemyUnit in group.enemyUnits) {
                    if(0 < enemyUnit.id) {
                        numEnemies++;
                    }
                }
            }
        }

        int sumMaxHp = 0;
        int sumHp = 0;

        // Only player and summon units that took part add to the HP sums, so units that did not
        // take part do not change the damage ratio.
        foreach(ResultUnitData unit in ruds) {
            if(unit.type == EntryUnit.ENTRYTYPE.PLAYER || unit.type == EntryUnit.ENTRYTYPE.SUMMON) {
                if(unit.participation) {
                    sumMaxHp += unit.startHP;
                    sumHp += unit.clearHP;
                }
            }
        }

        // Integer percentages, with Max(1, …) keeping the divisor above zero. For example, 3 dead
        // of 8 enemies gives 300 / 8 = 37, and HP going from 1000 to 750 gives a damage ratio of
        // 25.
        int killRatio = deadEnemies * 100 / Mathf.Max(1, numEnemies);
        int damageRatio = (sumMaxHp - sumHp) * 100 / Mathf.Max(1, sumMaxHp);
        MstMap.Param m = GameInfo.StageMainMap(Map.instance.mstStage);
        // On line and tower defense maps the damage ratio measures the bases' lost HP, not the
        // units'.
        if(m.mapType == MapType.LineDefense || m.mapType == MapType.TowerDefense) {
            damageRatio = (gameInfo.totalBaseMaxHP - gameInfo.totalBaseHP) * 100 / Mathf.Max(1, gameInfo.totalBaseMaxHP);
        }

        m_StageTitle.text = Map.instance.mstStage.name;
        m_StageKillRatio.text = "撃破率 " + killRatio.ToString() + "％";
        m_StageDamageRatio.text = "被ダメージ率 " + damageRatio.ToString() + "％";

        this.gameObject.SetActive(true);

        // The rank is read before the experience gauge runs, so it is the value from before the
        // battle.
        _OldRank = gameInfo.PlayerUserLevel;
        m_RankLabel.text = _OldRank.ToString();
        m_RankUpEffect.SetActive(false);

        // The page is moved 640 units to the right and springs back to where it was;
        // ignoreTimeScale keeps it moving even when game time is paused.
        Vector3 pos = m_Page1.transform.localPosition;
        m_Page1.transform.localPosition = pos + new Vector3(640, 0, 0);
        SpringPosition.Begin(m_Page1, pos, 20f).ignoreTimeScale = true;

        m_ExpGauge.OnAnimationEndEvent += AnimationEndEvent;
        m_ExpGauge.OnLevelUpEvent += UnitLevelUpExp;

        m_SNSButton.SetActive(false);

        if(_MaskCamera != null && _MaskCamera.gameObject.activeSelf) {
            if(_MaskCamera != null) {
                _MaskCamera.SetActive(false);
            }
            if(_BackScreen != null) {
                _BackScreen.SetActive(true);
            }
        }

        AutoTapInit();

    }

    /// <summary>
    /// Raid result: the gauge and gold are set only when a response exists, and the difficulty
    /// stars are always refreshed.
    /// </summary>
    public void OpenResult(List<ResultUnitData> ruds, JsonRpc.RaidFinishRes res) {
        DispResult(ruds);
        GameInfo gameInfo = Map.instance.gameInfo;

        if(res != null) {
            float oldUserNeedExp = MstUserLevelExp.instance.Search(gameInfo.PlayerUserLevel).exp;
            float oldUserMaxExp = MstUserLevelExp.instance.Search(gameInfo.PlayerUserLevel + 1).exp;

            float newUserNeedExp = MstUserLevelExp.instance.Search(res.user.level).exp;
            float newUserMaxExp = MstUserLevelExp.instance.Search(res.user.level + 1).exp;

            // Each gauge value is the fraction of the way from the current level's threshold to
            // the next one, and the gap in full levels is added to the target. For example, old
            // level 5 at 0.4 and new level 6 at 0.25 give SetGaugeParam(40, 125, true).
            float oldExpGauge = (gameInfo.PlayerUserExp - oldUserNeedExp) / (oldUserMaxExp - oldUserNeedExp);
            float newExpGauge = (res.user.exp - newUserNeedExp) / (newUserMaxExp - newUserNeedExp);

            m_ExpGauge.SetGaugeParam((int)(oldExpGauge * 100), (int)((newExpGauge + (res.user.level - gameInfo.PlayerUserLevel)) * 100), true);

            int gold = res.gold;
            // Gold is the response's gold plus every gold reward whose treasure is -1. For
            // example, 500 plus such a 200 reward, with a 100 reward from treasure 3, shows 700G.
            foreach(Reward r in res.rewards) {
                if(r.type == RewardType.Gold && r.treasure == -1) {
                    gold += r.amount;
                }
            }

            m_StageGetGold.text = gold.ToString() + "G";
        }

        SetDifficultStars(gameInfo);
    }

    /// <summary>
    /// Quest result: besides gauge and gold, it can show a perfect clear notice and a newly
    /// unlocked difficulty notice.
    /// </summary>
    public void OpenResult(List<ResultUnitData> ruds, JsonRpc.QuestFinishRes res) {

        DispResult(ruds);
        GameInfo gameInfo = Map.instance.gameInfo;

        if(res != null) {
            float oldUserNeedExp = MstUserLevelExp.instance.Search(gameInfo.PlayerUserLevel).exp;
            float oldUserMaxExp = MstUserLevelExp.instance.Search(gameInfo.PlayerUserLevel + 1).exp;

            float newUserNeedExp = MstUserLevelExp.instance.Search(res.user.level).exp;
            float newUserMaxExp = MstUserLevelExp.instance.Search(res.user.level + 1).exp;

            float oldExpGauge = (gameInfo.PlayerUserExp - oldUserNeedExp) / (oldUserMaxExp - oldUserNeedExp);
            float newExpGauge = (res.user.exp - newUserNeedExp) / (newUserMaxExp - newUserNeedExp);

            m_ExpGauge.SetGaugeParam((int)(oldExpGauge * 100), (int)((newExpGauge + (res.user.level - gameInfo.PlayerUserLevel)) * 100), true);

            int gold = res.gold;
            foreach(Reward r in res.rewards) {
                if(r.type == RewardType.Gold && r.treasure == -1) {
                    gold += r.amount;
                }
            }

            m_StageGetGold.text = gold.ToString() + "G";
        }

        // The notice starts 1000 units to the right and tweens to the centre in 0.35 s, not
        // affected by time scale.
        if(res != null && res.is_perfect_cleared) {
            m_PerfectClear.SetActive(true);
            m_PerfectClear.transform.localPosition = new Vector3(1000, 0, 0);
            TweenPosition.Begin(m_PerfectClear, 0.35f, new Vector3(0, 0, 0)).ignoreTimeScale = true;
        }

        // The difficulty status saved in gameInfo is compared with the player's current quest
        // data; a difficulty that was Close before and is not Close now counts as unlocked. Hard
        // is checked first, so at most one notice text is shown.
        foreach(Quest q in Player.quests) {
            if(q.id == gameInfo.questId) {
                if(gameInfo.questHardStatus == StageStatus.Close && q.hard_status != StageStatus.Close) {
                    m_NewDifficulty.SetActive(true);
                    m_NewDifficultyText.text = "HARD 解放";
                } else if(gameInfo.questVeryHardStatus == StageStatus.Close && q.veryhard_status != StageStatus.Close) {
                    m_NewDifficulty.SetActive(true);
                    m_NewDifficultyText.text = "MAX 解放";
                }
                if(m_NewDifficulty.activeSelf) {
                    m_NewDifficulty.transform.localPosition = new Vector3(1000, 0, 0);
                    TweenPosition.Begin(m_NewDifficulty, 0.35f, new Vector3(0, 0, 0)).ignoreTimeScale = true;

                    // Makes TapDelay report 2.5 so the next tap waits for the unlock notice.
                    m_TapDelay = 2.5f;
                }

                break;
            }
        }

        SetDifficultStars(gameInfo);
    }

    /// <summary>
    /// Friend battle result: it earns no gold, so the gold label is cleared.
    /// </summary>
    public void OpenResult(List<ResultUnitData> ruds, JsonRpc.FriendbattleFinishRes res) {
        DispResult(ruds);
        GameInfo gameInfo = Map.instance.gameInfo;

        if(res != null) {
            float oldUserNeedExp = MstUserLevelExp.instance.Search(gameInfo.PlayerUserLevel).exp;
            float oldUserMaxExp = MstUserLevelExp.instance.Search(gameInfo.PlayerUserLevel + 1).exp;

            float newUserNeedExp = MstUserLevelExp.instance.Search(res.user.level).exp;
            float newUserMaxExp = MstUserLevelExp.instance.Search(res.user.level + 1).exp;

            float oldExpGauge = (gameInfo.PlayerUserExp - oldUserNeedExp) / (oldUserMaxExp - oldUserNeedExp);
            float newExpGauge = (res.user.exp - newUserNeedExp) / (newUserMaxExp - newUserNeedExp);

            m_ExpGauge.SetGaugeParam((int)(oldExpGauge * 100), (int)((newExpGauge + (res.user.level - gameInfo.PlayerUserLevel)) * 100), true);

            m_StageGetGold.text = string.Empty;
        }

        SetDifficultStars(gameInfo);
    }

    /// <summary>
    /// Event battle result: gold starts at 0 and only gold rewards with treasure -1 add to it.
    /// </summary>
    public void OpenResult(List<ResultUnitData> ruds, JsonRpc.EventbattleFinishRes res) {
        DispResult(ruds);
        GameInfo gameInfo = Map.instance.gameInfo;

        if(res != null) {
            float oldUserNeedExp = MstUserLevelExp.instance.Search(gameInfo.PlayerUserLevel).exp;
            float oldUserMaxExp = MstUserLevelExp.instance.Search(gameInfo.PlayerUserLevel + 1).exp;

            float newUserNeedExp = MstUserLevelExp.instance.Search(res.user.level).exp;
            float newUserMaxExp = MstUserLevelExp.instance.Search(res.user.level + 1).exp;

            float oldExpGauge = (gameInfo.PlayerUserExp - oldUserNeedExp) / (oldUserMaxExp - oldUserNeedExp);
            float newExpGauge = (res.user.exp - newUserNeedExp) / (newUserMaxExp - newUserNeedExp);

            m_ExpGauge.SetGaugeParam((int)(oldExpGauge * 100), (int)((newExpGauge + (res.user.level - gameInfo.PlayerUserLevel)) * 100), true);

            int gold = 0;
            foreach(Reward r in res.rewards) {
                if(r.type == RewardType.Gold && r.treasure == -1) {
                    gold += r.amount;
                }
            }

            m_StageGetGold.text = gold.ToString() + "G";
        }

        SetDifficultStars(gameInfo);
    }

    /// <summary>
    /// Handles the gauge's level-up event: the old gauge is hidden, an effect is spawned and the
    /// rank label shows the old and new rank. For example, _OldRank 12 with level 2 shows "12 →
    /// 14".
    /// </summary>
    public void UnitLevelUpExp(int level) {

        m_OldExpGauge.SetActive(false);
        GameObject eff = Util.Instantiate(m_EffectPrefab, m_GaugeEffect.transform);

        m_RankLabel.text = _OldRank + " → " + (_OldRank + level);
        m_RankUpEffect.SetActive(true);
        m_RankupSE.Play();
    }

    public void AnimationEndEvent() {

    }

    /// <summary>
    /// Shows up to three stars for the hardest difficulty cleared before this battle, plus a new
    /// star when this battle first cleared a difficulty, and shifts both so the whole row stays
    /// centred.
    /// </summary>
    public void SetDifficultStars(GameInfo gameinfo) {
        MstStage.Param stage = MstStage.instance.Search(gameinfo.stageId);

        GameObject starsBase = m_DifficultStarsParent.GetGameObject("StarsBase");

        GameObject starLeft = m_DifficultStarsParent.GetGameObject("StarLeft");
        GameObject starCenter = m_DifficultStarsParent.GetGameObject("StarCenter");
        GameObject starRight = m_DifficultStarsParent.GetGameObject("StarRight");

        GameObject newStar = m_DifficultStarsParent.GetGameObject("NewStar");

        // The stars are turned off before the early returns, so a hidden or missing stage never
        // leaves old stars showing.
        starLeft.SetActive(false);
        starCenter.SetActive(false);
        starRight.SetActive(false);

        if(stage == null) {
            m_DifficultStarsParent.gameObject.SetActive(false);
            return;
        }

        // ノーマル/ハード/マックス難易度確認
        if(stage.difficulty <= 0) {
            // A stage with a difficulty of 0 or less shows no stars at all.
            m_DifficultStarsParent.gameObject.SetActive(false);
            return;
        } else {
            m_DifficultStarsParent.gameObject.SetActive(true);
        }

        // Each star after the first shifts the row 16 units to the left: three stars give -32, two
        // give -16 and one gives 0.
        float moveX = 0;
        if(gameinfo.questVeryHardStatus == StageStatus.Cleard) {
            starLeft.SetActive(true);
            starCenter.SetActive(true);
            starRight.SetActive(true);
            moveX += -16 * 2;
        } else if(gameinfo.questHardStatus == StageStatus.Cleard) {
            starLeft.SetActive(true);
            starCenter.SetActive(true);
            moveX += -16;
        } else if(gameinfo.questNormalStatus == StageStatus.Cleard) {
            starLeft.SetActive(true);
        }

        // The open difficulty is used only for these log lines.
        switch(GetOpenStageDifficult(gameinfo)) {
        case StageDifficulty.Normal:
        Debug.Log("ノーマルまで解放");
            break;
        case StageDifficulty.Hard:
        Debug.Log("ハードまで解放");
            break;
        case StageDifficulty.VeryHard:
        Debug.Log("Maxまで解放");
            break;
        }

        // The player's current quest data is needed to tell whether this battle was a first clear.
        Quest quest = null;
        foreach(Quest q in Player.quests) {
            if(q.id == gameinfo.questId) {
                quest = q;
                break;
            }
        }

        // Without that data the method stops here, so the row and the new star keep their earlier
        // positions and state.
        if(quest == null) {
            return;
        }

        // 初討伐ボーナス表示
        if(IsFirstClear(gameinfo, quest, StageDifficulty.Normal)) {
            // A first clear on Hard or Max moves the row another 16 units left to make room for
            // the new star; a first clear on Normal does not move it.
            Debug.Log("ノーマル初クリア!");
            newStar.SetActive(true);
        } else if(IsFirstClear(gameinfo, quest, StageDifficulty.Hard)) {
            Debug.Log("ハード初クリア!");
            newStar.SetActive(true);
            moveX += -16;
        } else if(IsFirstClear(gameinfo, quest, StageDifficulty.VeryHard)) {
            Debug.Log("Max初クリア!");
            newStar.SetActive(true);
            moveX += -16;
        } else {
            // "初討伐用"の表示を消す
            newStar.SetActive(false);
        }

        // The new star is placed at minus twice the row shift. For example, Hard cleared before
        // (-16) plus a first clear on Hard (-16) gives a row at -32 and the new star at 64.
        starsBase.transform.localPosition = new Vector3(moveX, 0, 0);
        newStar.transform.localPosition = new Vector3(-(moveX * 2), 0, 0);
    }

    /// <summary>
    /// Returns the highest difficulty that is not Close in the saved status, checking Max first.
    /// </summary>
    private StageDifficulty GetOpenStageDifficult(GameInfo gameInfo) {
        if(gameInfo.questVeryHardStatus != StageStatus.Close) {
            return StageDifficulty.VeryHard;
        }
        if(gameInfo.questHardStatus != StageStatus.Close) {
            return StageDifficulty.Hard;
        }

        return StageDifficulty.Normal;
    }

    /// <summary>
    /// A first clear means the difficulty was Open, not yet cleared, before the battle and is
    /// Cleard in the player's current quest data.
    /// </summary>
    private bool IsFirstClear(GameInfo gameInfo, Quest playerQuestData, StageDifficulty targetDifficult) {
        switch(targetDifficult) {
        case StageDifficulty.Normal:
            if(gameInfo.questNormalStatus == StageStatus.Open && playerQuestData.normal_status == StageStatus.Cleard) {
                //初討伐!
                return true;
            }
            break;
        case StageDifficulty.Hard:
            if(gameInfo.questHardStatus == StageStatus.Open && playerQuestData.hard_status == StageStatus.Cleard) {
                return true;
            }
            break;
        case StageDifficulty.VeryHard:
            if(gameInfo.questVeryHardStatus == StageStatus.Open && playerQuestData.veryhard_status == StageStatus.Cleard) {
                return true;
            }
            break;
        }

        return false;
    }

    /// <summary>
    /// Plays the sound attached to the StarFinish entry of the star sound list.
    /// </summary>
    public void PlaySE_FirstClear() {
        m_StarsSE.GetGameObject("StarFinish").GetComponent<SEAudioClip>().Play();
    }

    /// <summary>
    /// The SNS button follows the tap-wait view, except that it stays hidden whenever the back
    /// screen is showing.
    /// </summary>
    public void SetTapWaitView(bool active) {
        _TapWaitObject.SetActive(active);

        if(_BackScreen.gameObject.activeSelf) {
            m_SNSButton.SetActive(false);
        } else {
            m_SNSButton.SetActive(active);
        }
    }
    /// <summary>
    /// Tap handler that only raises the flag; it is also called by the auto-tap switch.
    /// </summary>
    public void OnTap_ResultWaiting() {
        IsNext_ResultTap = true;
    }

    //新難易度解放演出中の場合はディレイが入る
    public float TapDelay() {
        return m_TapDelay;
    }

    /// <summary>
    /// Does nothing when no auto-tap switch is assigned. Otherwise it loads the saved auto-tap
    /// setting, decides whether the switch is visible and links its callbacks.
    /// </summary>
    private void AutoTapInit()
    {
        if (_AutoTapSwitch == null) 
        {
            return;
        }
        bool is_auto = _AutoTapSwitch.ConditionFor_IsAuto(false);

        bool autoTapUse = GameOptionManager.GetGameOption()._AutoTapUse;
        _AutoTapSwitch.SetAutoTapInit(autoTapUse, 2);

        bool is_view = _AutoTapSwitch.ConditionFor_IsView();
        _AutoTapSwitch.SetUI_IsView(is_view);

        // The callbacks are passed by method name, so renaming OnTap_ResultWaiting or
        // OnClickAutoTap breaks the link without any compiler error.
        _AutoTapSwitch.SetAutoTapPlayMethod(gameObject, "OnTap_ResultWaiting", "OnClickAutoTap");
    }
    //オートののオンオフだけ変更された場合
    private void OnClickAutoTap()
    {
        bool auto_use = _AutoTapSwitch.GetAutoTapUse();

        // The new setting is stored in the game options and saved right away, so it carries over
        // to later result screens.
        GameOptionManager.GetGameOption()._AutoTapUse = auto_use;
        GameOptionManager.instance.SaveData();
    }
}
