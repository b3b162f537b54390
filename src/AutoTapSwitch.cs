/*
 * Drives an auto-tap cycle: while the switch is on and visible, it counts frames each Update and
 * broadcasts a configured message to a target GameObject whenever the wait for the current speed
 * runs out. Callers register the target and message names with SetAutoTapPlayMethod or its Advance
 * variant, then call SetAutoTapInit to show the switch and pick a speed, while player taps go
 * through OnClick_UseSelect. Both paths reset the frame counter, and a grace count in
 * _SwitchWaitFrameCount holds off counting for a while. The two ConditionFor methods decide from
 * stage, map and quest data whether the switch may be shown or used.
 */
using UnityEngine;

/// <summary>
/// オートタップするかどうかのスイッチ
/// </summary>
public class AutoTapSwitch : MonoBehaviour
{
    /// <summary>
    /// Underlying values run from 0 to 4 in declaration order, so the int passed to SetAutoTapInit
    /// maps by position: the default 2 becomes Normal.
    /// </summary>
    public enum AutoTapSpeed
    {
        None,
        Slow,
        Normal,
        Hi,

        CustomFlame_60,
    }

    /// <summary>SetAutoTapInit に渡す値（2 はタイトル用、1 はロード用）</summary>
    public static class _OpenMode
    {
        public const int Raid = 2;
    }

    /// <summary>
    /// スイッチ
    /// </summary>
    [SerializeField]
    private SwitchUI _SwitchUI;

    /// <summary>
    /// 通常速度のエフェクト
    /// </summary>
    [SerializeField]
    private GameObject _EffectNormal;

    /// <summary>
    /// 遅い速度のエフェクト
    /// </summary>
    [SerializeField]
    private GameObject _EffectSlow;

    /// <summary>
    /// 高速速度のエフェクト
    /// </summary>
    [SerializeField]
    private GameObject _EffectHi;

    public GameObject _AutoTapOFFElea;

    /// <summary>
    /// オートタップするかどうか
    /// </summary>
    private bool _IsUse;

    /// <summary>
    /// 描画状態かどうか
    /// </summary>
    private bool _IsView;

    /// <summary>
    /// オートタップのウェイト
    /// </summary>
    private int _WaitFrame;

    /// <summary>
    /// 現在のフレームカウント
    /// </summary>
    private int _NowFrameCount;

    /// <summary>
    /// オート使用の切り替え時、どれくらい待ってからオートボタンの使用可否を考慮するか。
    /// スキルを連続して使っていると、たまにタッチが抜けるのを回避するために入れた
    /// </summary>
    private int _SwitchWaitFrameCount;

    /// <summary>
    /// オートタップの速度
    /// </summary>
    [SerializeField]
    private AutoTapSpeed _AutoTapSpeed;

    /// <summary>
    /// オートタップの速度をロックして、変更できないようにするかどうか
    /// </summary>
    [SerializeField]
    private bool _AutoSpeedLock;

    /// <summary>
    /// オートタップのゲームオブジェクト
    /// </summary>
    public GameObject _Target;

    /// <summary>
    /// 時間が来た時に送るメッセージ
    /// </summary>
    public string _TimeOverMethodName;

    /// <summary>
    /// クリック時に送るメッセージ
    /// </summary>
    public string _OnClickMethodName;

    /// <summary>
    /// インスタンス
    /// </summary>
    private static AutoTapSwitch instance;

    /// <summary>
    /// 描画状態かどうかのプロパティ
    /// </summary>
    public bool IsView { get { return _IsView; } }

    /// <summary>
    /// インスタンスのプロパティ
    /// </summary>
    public static AutoTapSwitch Instance { get { return instance; } }

	// Use this for initialization
	void Start ()
    {
        // Instance stays null until some Start has run, and with several switches the one started
        // last wins.
        instance = this;


        // オートタップのスイッチ ＯＦＦ
        if (_SwitchUI != null)
        {
            _SwitchUI.SwitchChange(false);
        }
        
        // フレームカウント初期化
        _NowFrameCount = 0;

        // オートタップ速度の初期化
        SetAutoTapWaitFrame();
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Runs every frame, so the switch visual matches _IsUse one frame after any toggle or
        // init, including when SetAutoTapWaitFrame forces _IsUse off for speed None.
        if (_IsView == false)
        {
            _SwitchUI.gameObject.SetActive(false);
        }
        else
        {
            _SwitchUI.gameObject.SetActive(true);
            _SwitchUI.SwitchChange(_IsUse);
        }

        // カウントを進める
        CountUpdate();
	}

    /// <summary>
    /// スイッチズ押下処理
    /// </summary>
    public void OnClick_UseSelect()
    {
        // Starts a 90-frame grace in which CountUpdate only counts down, so no timed message fires
        // right after the tap.
        _SwitchWaitFrameCount = 90;

        // 切り替える
        _IsUse = !_IsUse;
        // Called after the toggle so that, with speed None, the new value is forced straight back
        // to false.
        SetAutoTapWaitFrame();

        // 呼び出す
        if (_Target != null)
        {
            // The click message is sent whether the switch ended on or off; GetAutoTapUse gives
            // the new state.
            _Target.BroadcastMessage(_OnClickMethodName);
        }

    }

    /// <summary>
    /// オートタップの速度取得プロパティ
    /// </summary>
    /// <returns>オートと速度</returns>
    public int GetAutoTapSpeed()
    {
        // Returns the enum position, for example 1 for Slow, the same int form that SetAutoTapInit
        // accepts.
        return (int)_AutoTapSpeed;
    }

    public bool GetAutoTapUse()
    {
        return _IsUse;
    }

    /// <summary>
    /// オートタップ初期化
    /// </summary>
    /// <param name="isUse">使用するか</param>
    /// <param name="speed">速度</param>
    public void SetAutoTapInit(bool isUse, int speed = 2)
    {

        // 使用するか
        _IsUse = isUse;

        _IsView = true;

        // フレーム初期化
        _NowFrameCount = 0;

        // オートの速度固定がOFFなら速度更新
        if (!_AutoSpeedLock)
        {
            // The cast has no range check; a value outside 0 to 4 matches no case in
            // SetAutoTapWaitFrame, so _WaitFrame keeps its previous value.
            _AutoTapSpeed = (AutoTapSpeed)speed;
        }

        // オートタップ速度の初期化
        SetAutoTapWaitFrame();
    }

    /// <summary>
    /// オートタップ再生メソッドの設定
    /// </summary>
    /// <param name="target">呼び出すゲームオブジェクト</param>
    /// <param name="timeOverMethodName">時間終了時のメソッド</param>
    /// <param name="onClickMethod">クリック時のメソッド</param>
    public void SetAutoTapPlayMethod(GameObject target, string timeOverMethodName, string onClickMethod)
    {
        _Target = target;
        _TimeOverMethodName = timeOverMethodName;
        _OnClickMethodName = onClickMethod;
        // This variant always starts with a 60-frame grace; the Advance variant takes the length
        // from the caller, and zero or less starts counting at once.
        _SwitchWaitFrameCount = 60;
    }

    /// <summary>
    /// オートタップ再生メソッドの設定 少し待ち時間をフレーム指定可能版
    /// </summary>
    /// <param name="target">呼び出すゲームオブジェクト</param>
    /// <param name="timeOverMethodName">時間終了時のメソッド</param>
    /// <param name="onClickMethod">クリック時のメソッド</param>
    /// <param name="waitFrame">ウェイトフレーム</param>
    public void SetAutoTapPlayMethod_Advance(GameObject target, string timeOverMethodName, string onClickMethod, int waitFrame)
    {
        _Target = target;
        _TimeOverMethodName = timeOverMethodName;
        _OnClickMethodName = onClickMethod;
        _SwitchWaitFrameCount = waitFrame;
    }

    /// <summary>
    /// 自動再生判定
    /// </summary>
    /// <returns></returns>
    private bool CountUpdate()
    {
        // Turning off or hiding resets the counter, so a later resume waits the full interval
        // again.
        if (!_IsUse)
        {
            _NowFrameCount = 0;
            return false;
        }
        
        if (!_IsView)
        {
            _NowFrameCount = 0;
            return false;
        }

        // During the grace period the method reports true but neither counts nor broadcasts.
        if (_SwitchWaitFrameCount > 0)
        {
            _SwitchWaitFrameCount--;
            return true;
        }
        else
        {
            // The counter climbs to _WaitFrame, then the next frame broadcasts and resets, so one
            // message goes out every _WaitFrame + 1 frames: Slow (180) fires every 181 frames,
            // Normal and Hi (1) every 2 frames, and a wait of 0 every frame.
            if (_NowFrameCount < _WaitFrame)
            {
                _NowFrameCount++;
            }
            else
            {
                if (_Target != null)
                {
                    _Target.BroadcastMessage(_TimeOverMethodName);
                }

                _NowFrameCount = 0;
            }
        }
        return true;
    }

    /// <summary>
    /// 自動の速度セット
    /// </summary>
    private void SetAutoTapWaitFrame()
    {
        _NowFrameCount = 0;

        switch (_AutoTapSpeed)
        {
            case AutoTapSpeed.None:
                _WaitFrame = 0;
                // Speed None also turns the switch off, so an init or tap with this speed leaves
                // auto-tap disabled.
                _IsUse = false;
                break;
            case AutoTapSpeed.Slow:
                _WaitFrame = 180;
                break;
            case AutoTapSpeed.Normal:
                _WaitFrame = 1;
                break;
            case AutoTapSpeed.Hi:
                _WaitFrame = 1;
                break;
            case AutoTapSpeed.CustomFlame_60:
                _WaitFrame = 60;
                break;
        }
    }

    /// <summary>
    /// UIの描画判定を設定
    /// </summary>
    /// <param name="isView">描画状態か</param>
    public void SetUI_IsView(bool isView)
    {
        _IsView = isView;
    }

    /// <summary>
    /// Returns true when no game info is loaded, and event or special-mission stages pass at once.
    /// Otherwise a Normal-difficulty stage whose normal quest is not cleared passes only on
    /// team-battle or raid maps, and the quest comparison below can still refuse.
    /// </summary>
    public bool ConditionFor_IsView()
    {
        if (StageLoader.gameInfo != null)
        {
            if(IsEventWorld(StageLoader.gameInfo.stageId)){
                return true;
            }
            if (
                StageLoader.gameInfo.questNormalStatus != StageStatus.Cleard
                && StageLoader.gameInfo.difficulty == StageDifficulty.Normal
            ){
                MstMap.Param mstMap = MstMap.instance.Search(MstStage.instance.Search(
                    StageLoader.gameInfo.stageId
                ).mapId);
                switch(mstMap.mapType){
                case MapType.TeamBattle:
                case MapType.NormalRaid:
                case MapType.MultiRaid:
                    break;
                default:
                    return false;
                }
            }

            if (Map.instance != null)
            {
                GameInfo mapInfo = Map.instance.gameInfo;
                if (mapInfo != null)
                {
                    // Finds the player's record for the current map's quest; only the first
                    // matching id is checked.
                    foreach (var quest in Player.quests)
                    {
                        if (quest.id == mapInfo.questId)
                        {
                            // Refuses when the map's game info shows hard or very hard as not
                            // cleared while the player's quest record shows a different status.
                            if (mapInfo.questHardStatus == StageStatus.NotCleard && quest.hard_status != StageStatus.NotCleard)
                                return false;
                            if (mapInfo.questVeryHardStatus == StageStatus.NotCleard && quest.veryhard_status != StageStatus.NotCleard)
                                return false;
                            break;
                        }
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// オートタップ判定
    /// </summary>
    /// <returns></returns>
    public bool ConditionFor_IsAuto(bool stageCleardCheck = true)
    {
        // Same shape as ConditionFor_IsView, but without the event-world shortcut and using the
        // clear status of the current difficulty; passing false skips the map-type restriction and
        // leaves only the quest comparison.
        if (StageLoader.gameInfo != null)
        {
            // Hard and VeryHard read their own status; any other difficulty falls back to the
            // normal status.
            var status = StageStatus.NotCleard;
            switch(StageLoader.gameInfo.difficulty){
            case StageDifficulty.Hard:
                status = StageLoader.gameInfo.questHardStatus;
                break;
            case StageDifficulty.VeryHard:
                status = StageLoader.gameInfo.questVeryHardStatus;
                break;
            default:
                status = StageLoader.gameInfo.questNormalStatus;
                break;
            }
            if (stageCleardCheck && status != StageStatus.Cleard
            ){
                MstMap.Param mstMap = MstMap.instance.Search(MstStage.instance.Search(
                    StageLoader.gameInfo.stageId
                ).mapId);
                switch(mstMap.mapType){
                case MapType.TeamBattle:
                case MapType.NormalRaid:
                case MapType.MultiRaid:
                    break;
                default:
                    return false;
                }
            }

            if (Map.instance != null)
            {
                GameInfo mapInfo = Map.instance.gameInfo;
                if (mapInfo != null)
                {
                    foreach (var quest in Player.quests)
                    {
                        if (quest.id == mapInfo.questId)
                        {
                            if (mapInfo.questHardStatus == StageStatus.NotCleard && quest.hard_status != StageStatus.NotCleard)
                                return false;
                            if (mapInfo.questVeryHardStatus == StageStatus.NotCleard && quest.veryhard_status != StageStatus.NotCleard)
                                return false;
                            break;
                        }
                    }
                }
            }
        }

        return true;
    }
    private bool IsEventWorld(int stageID){
        MstStage.Param mstStage = MstStage.instance.Search(stageID);
        MstWorld.Param mstWorld = MstWorld.instance.Search(mstStage.worldId);
        // A stage whose world is not found counts as not an event world.
        if(mstWorld==null){
            return false;
        }
        switch(mstWorld.worldType){
        case WorldType.EventWorld:
        case WorldType.SpecialMission:
            return true;
        default:
            return false;
        }
    }
}
