/*
 * Fills the pause dialog for one stage: the stage caption and type button, how many enemies are
 * still alive, the description, the win and lose condition text, the terrain icons and the
 * difficulty badge. Init must be called with a stage id once the map is running, because it reads
 * the live enemy list from Map.instance and the chosen difficulty from StageLoader.gameInfo. Most
 * labels come from the stage's main map type, and Normal maps also use the map's winning
 * condition.
 */
using UnityEngine;

public class PauseDialog : MonoBehaviour {
    [SerializeField]
    private UILabel _StageCaption = null;
    [SerializeField]
    private UILabel _EnemyNumCount = null;
    [SerializeField]
    private UILabel _EnemyMaxCount = null;
    [SerializeField]
    private UILabel _Description = null;
    [SerializeField]
    private UILabel _WinCondition = null;
    [SerializeField]
    private UILabel _LoseCondition = null;
    [SerializeField]
    private StageGraphButton _StageButton = null;
    [SerializeField]
    private SwitchUI _LandIcon_Plain = null;
    [SerializeField]
    private SwitchUI _LandIcon_Wasteland = null;
    [SerializeField]
    private SwitchUI _LandIcon_Desert = null;
    [SerializeField]
    private SwitchUI _LandIcon_Water = null;
    [SerializeField]
    private SwitchUI _LandIcon_Bush = null;
    [SerializeField]
    private SwitchUI _LandIcon_Air = null;

    [SerializeField]
    private GameObject _StageDifficult = null;
    [SerializeField]
    private UISprite _DifficultSprite = null;

    /// <summary>
    /// Rewrites every label and icon on each call, so calling it again for the same dialog replaces
    /// the previous state instead of adding to it.
    /// </summary>
    public void Init(int stageId) {
        // Every label below comes from this stage record and its main map, so the map type chosen
        // here drives both switches.
        MstStage.Param stage = MstStage.instance.Search(stageId);
        MstMap.Param mainMap = GameInfo.StageMainMap(stage);
        // Each listed map type sets the caption to the stage name; a type not listed here leaves
        // the caption text as it was.
        switch (mainMap.mapType) {
        case MapType.Normal:

            _StageCaption.text = stage.name;
            break;
        case MapType.LineDefense:

            _StageCaption.text = stage.name;
            break;
        case MapType.TowerDefense:

            _StageCaption.text = stage.name;
            break;
        case MapType.BattleRoyal:

            _StageCaption.text = stage.name;
            break;
        case MapType.Boss:

            _StageCaption.text = stage.name;
            break;
        case MapType.Movie:

            _StageCaption.text = stage.name;
            break;
        case MapType.NormalRaid:

            _StageCaption.text = stage.name;
            break;
        case MapType.MultiRaid:

            _StageCaption.text = stage.name;
            break;
        case MapType.TeamBattle:

            _StageCaption.text = stage.name;
            break;
        }
        _StageButton.ChangeButtonFace(true, mainMap.mapType, 0);
        // Alive count is the total minus the dead units, and the max label is the total. For
        // example, 10 enemy units with 3 dead show 7 and 10.
        int count = 0;
        count = Map.instance.enemyUnitSource.Count;
        foreach(UnitController uc in Map.instance.enemyUnitSource) {
            if(uc.isDead) {
                count--;
            }
        }
        _EnemyNumCount.text = count.ToString();
        _EnemyMaxCount.text = Map.instance.enemyUnitSource.Count.ToString();
        _Description.text = stage.description;
        // Only Normal maps look at the winning condition; every other map type has one fixed win
        // and lose pair.
        switch(mainMap.mapType) {
        case MapType.Normal:
            // Default and Touchdown share one text pair, and a winning condition not listed here
            // leaves both labels unchanged.
            switch(mainMap.winningCondition) {
            case WinningCondition.NPCTouchdown:
                _WinCondition.text = "特定ユニット踏破";
                _LoseCondition.text = "特定ユニット死亡";
                break;
            case WinningCondition.TouchdownAfterWipeout:
                _WinCondition.text = "敵全滅後踏破";
                _LoseCondition.text = "リーダー死亡";
                break;
            case WinningCondition.NPCTouchdownAfterWipeout:
                _WinCondition.text = "敵全滅後踏破";
                _LoseCondition.text = "特定ユニット死亡";
                break;
            case WinningCondition.Wipeout:
                _WinCondition.text = "敵全滅";
                _LoseCondition.text = "リーダー死亡";
                break;
            case WinningCondition.Default:
            case WinningCondition.Touchdown:
                _WinCondition.text = "ステージ踏破";
                _LoseCondition.text = "リーダー死亡";
                break;
            }
            break;
        case MapType.LineDefense:
            _WinCondition.text = "敵陣撃破";
            _LoseCondition.text = "自陣破壊";
            break;
        case MapType.TowerDefense:
            _WinCondition.text = "敵全滅";
            _LoseCondition.text = "自陣破壊";
            break;
        case MapType.BattleRoyal:
            _WinCondition.text = "敵全滅";
            _LoseCondition.text = "リーダー死亡";
            break;
        case MapType.Boss:
            _WinCondition.text = "ボス撃破";
            _LoseCondition.text = "自軍全滅";
            break;
        // Movie maps have no win or lose condition, so both labels are cleared.
        case MapType.Movie:
            _WinCondition.text = string.Empty;
            _LoseCondition.text = string.Empty;
            break;
        case MapType.NormalRaid:
            _WinCondition.text = "ボス撃破";
            _LoseCondition.text = "自軍全滅";
            break;
        case MapType.MultiRaid:
            _WinCondition.text = "ボス撃破";
            _LoseCondition.text = "自軍全滅";
            break;
        case MapType.TeamBattle:
            _WinCondition.text = "敵全滅";
            _LoseCondition.text = "自軍全滅";
            break;
        }

        // 地形切替
        if(_LandIcon_Plain != null) {
            // Each terrain icon is first switched Off and then On only when its flag on the main
            // map is above zero, so no icon keeps its state from an earlier Init; icons that are
            // not assigned are skipped.
            _LandIcon_Plain.SwitchChange(SwitchUI.UITypeSwitch.Off);
            if(mainMap.plainFlag > 0) {
                _LandIcon_Plain.SwitchChange(SwitchUI.UITypeSwitch.On);
            }
        }
        if(_LandIcon_Wasteland != null) {
            _LandIcon_Wasteland.SwitchChange(SwitchUI.UITypeSwitch.Off);
            if(mainMap.wastelandFlag > 0) {
                _LandIcon_Wasteland.SwitchChange(SwitchUI.UITypeSwitch.On);
            }
        }
        if(_LandIcon_Desert != null) {
            _LandIcon_Desert.SwitchChange(SwitchUI.UITypeSwitch.Off);
            if(mainMap.desertFlag > 0) {
                _LandIcon_Desert.SwitchChange(SwitchUI.UITypeSwitch.On);
            }
        }
        if(_LandIcon_Water != null) {
            _LandIcon_Water.SwitchChange(SwitchUI.UITypeSwitch.Off);
            if(mainMap.waterFlag > 0) {
                _LandIcon_Water.SwitchChange(SwitchUI.UITypeSwitch.On);
            }
        }
        if(_LandIcon_Bush != null) {
            _LandIcon_Bush.SwitchChange(SwitchUI.UITypeSwitch.Off);
            if(mainMap.bushFlag > 0) {
                _LandIcon_Bush.SwitchChange(SwitchUI.UITypeSwitch.On);
            }
        }
        if(_LandIcon_Air != null) {
            _LandIcon_Air.SwitchChange(SwitchUI.UITypeSwitch.Off);
            if(mainMap.airFlag > 0) {
                _LandIcon_Air.SwitchChange(SwitchUI.UITypeSwitch.On);
            }
        }
        Debug.Log("+++++ " + StageLoader.gameInfo.difficulty);
        // Only VeryHard and Hard show the badge, each with its own sprite; every other difficulty
        // hides it.
        switch(StageLoader.gameInfo.difficulty) {
        case StageDifficulty.VeryHard:
            _StageDifficult.SetActive(true);
            _DifficultSprite.spriteName = "ui_mode_03max";
            break;
        case StageDifficulty.Hard:
            _StageDifficult.SetActive(true);
            _DifficultSprite.spriteName = "ui_mode_02hard";
            break;
        default:
            _StageDifficult.SetActive(false);
            break;
        }
    }
}
