/*
 * Runs the in-battle user interface: the title splash, the touch controls that steer the leader,
 * the markers that follow units, the fairy messages, the damage popups, the dialogs and the
 * end-of-battle screens. The single instance is published through a static property in Awake. Init
 * fills the title labels and GameStart then shows them; GameStart also makes this object receive
 * touches that no widget catches, through OnPress and OnDrag. Those handlers write fingerPos,
 * center, fingerPressedTime and the drag vectors, and Update reads them every frame to walk the
 * leader and to open or close the unit status window. IncDisableControlPanelCount and
 * DecDisableControlPanelCount maintain a shared counter; Update reads it to slide the control
 * panels and to hide the leader skill button.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ステージインターフェースの制御。
/// </summary>
public class StageInterfaceController : MonoBehaviour
{
    /// <summary>インスタンス。</summary>
    public static StageInterfaceController instance { get; private set; }

    /// <summary>UIにユーザー操作を伝搬させる間隔（画面寸法に対する比率）。</summary>
    [SerializeField]
    private float dragThreshold = 0.05f;

    /// <summary>チーム戦の制限時間。</summary>
    [SerializeField]
    private int _MeasurementTime = 40;

    /// <summary>UIを配置するカメラ。</summary>
    public Camera uiCamera;
    /// <summary>UIのフォアグラウンドパネル。トランジションはこの下に配置される。</summary>
    public Transform frontPanel;
    /// <summary>UIのフォアグラウンドパネル（常に最前）。</summary>
    public Transform frontPanelTop;
    /// <summary>UIのバックグラウンドパネル。ゲージ類はこの下に配置される。</summary>
    public Transform backPanel;
    /// <summary>UIのメインパネル。通常のダイアログはこの下に配置される。</summary>
    public Transform mainPanel;
    /// <summary>UIのメインパネル（常に最前）。</summary>
    public Transform mainPanelTop;
    /// <summary>HP、SPなどのゲージプレハブ。</summary>
    public GameObject hpBarPrefab;
    /// <summary>非アクティブ表現のプレハブ。</summary>
    public GameObject exclamationPrefab;
    /// <summary>スキルカットインを固定表示するためのプレハブ。</summary>
    public GameObject skillCutinPrefab;
    /// <summary>ユニットスキルを発動するためのボタンプレハブ。</summary>
    public GameObject skillButton;
    /// <summary>リーダスキルを発動するためのボタン。</summary>
    public GameObject leaderSkillButton = null;

    /// <summary>吹き出しプレハブ。</summary>
    public GameObject speechBalloon;

    /// <summary>ボス召喚ダイアログ。</summary>
    public GameObject bossDialog;
    /// <summary>ボス召喚ダイアログの本文。</summary>
    public UILabel bossDialogLabel;
    /// <summary>ランクアップダイアログ。</summary>
    public GameObject rankUpDialog;
    /// <summary>ランクアップダイアログの本文。</summary>
    public UILabel rankUpDialogLabel;

    /// <summary>フェアリーメッセージ></summary>
    public GameObject fairyRoot;
    /// <summary>吹き出しフェアリーメッセージ></summary>
    public GameObject fairyBalloon;
    /// <summary>吹き出しフェアリーメッセージ></summary>
    public UITypewriter fairyBalloonText;
    /// <summary>吹き出しフェアリーアイコン></summary>
    public UIIcon fairyBalloonIcon;
    /// <summary>独白フェアリーメッセージ></summary>
    public GameObject fairyNarration;
    /// <summary>独白フェアリーメッセージ></summary>
    public UITypewriter fairyNarrationText;

    /// <summary>このゲームの表題UI。</summary>
    public GameObject gameTitleUI;

    /// <summary>マップ名。</summary>
    public UILabel gameMapStage = null;

    /// <summary>ワールド名。</summary>
    public UILabel gameTitleWorld;
    /// <summary>ステージ名。</summary>
    public UILabel gameTitleStage;
    /// <summary>ステージ情報。</summary>
    public UILabel gameTitleDescription;
    /// <summary>ステージクリア条件。</summary>
    public UILabel gameTitleWinCondition;
    /// <summary>ステージ敗北条件。</summary>
    public UILabel gameTitleLoseCondition;

    /// <summary>バトルロワイヤル戦のボタン面</summary>
    public GameObject gameTitleIconBattle;

    /// <summary>ボスイベントのボタン面</summary>
    public GameObject gameTitleIconBoss;

    /// <summary>防衛戦のボタン面</summary>
    public GameObject gameTitleIconDefence;

    /// <summary>おまけシーンのボタン面</summary>
    public GameObject gameTitleIconMovie;

    /// <summary>攻防戦のボタン面</summary>
    public GameObject gameTitleIconDefenceBattle;

    /// <summary>クエストのボタン面</summary>
    public GameObject gameTitleIconQuest;

    /// <summary>ロックのボタン面</summary>
    public GameObject gameTitleIconLock;

    /// <summary>ボタン面を変えるスプライト</summary>
    public UISprite _GameTitleIcon;

    /// <summary>ゲーム中にドラッグ操作で主人公を動かすためのドラッグエリア（画像）。</summary>
    [SerializeField]
    private UISprite dragAreaSprite;
    /// <summary>ゲーム中にドラッグ操作で主人公を動かすためのドラッグエリア（ドラッグホイール役の画像）。</summary>
    [SerializeField]
    private UISprite dragWheelSprite;
    /// <summary>攻撃力を告知するラベル。</summary>
    [SerializeField]
    private GameObject attackLabel;
    /// <summary>被ダメージを告知するラベル。</summary>
    [SerializeField]
    private GameObject damageLabel;
    /// <summary>被ダメージを告知するラベル。浮上して消えるのタイプ。</summary>
    [SerializeField]
    private GameObject popupDamageLabel;
    /// <summary>命中率を告知するラベル。</summary>
    [SerializeField]
    private GameObject hitRateLabel;
    /// <summary>ミスを告知するラベル。</summary>
    [SerializeField]
    private GameObject missLabel;
    /// <summary>クリティカルを告知するラベル。</summary>
    [SerializeField]
    private GameObject criticalLabel;
    /// <summary>クリティカルを告知するラベル。</summary>
    [SerializeField]
    private GameObject criticalEnemyLabel;
    /// <summary>ポーズ画面</summary>
    [SerializeField]
    private GameObject PauseUI;
    /// <summary>
    /// Dialog that OnPauseButtonClicked opens and initialises with the current stage id.
    /// OnPauseCancelButtonClicked and OnRetireButtonClicked hide it again.
    /// </summary>
    [SerializeField]
    private PauseDialog _PauseDialog;
    /// <summary>
    /// Switched on with the pause screen and off again by both cancel and retire.
    /// </summary>
    [SerializeField]
    private GameObject _PauseButton;
    /// <summary>戦闘クリア画面</summary>
    public GameObject victoryUI;
    /// <summary>戦闘途中クリア画面</summary>
    public GameObject sectionVictoryUI;
    /// <summary>戦闘敗退画面</summary>
    public GameObject defeatUI;
    /// <summary>時間切れ敗退画面</summary>
    public GameObject timeoutUI;
    /// <summary>戦略的撤退画面 </summary>
    public GameObject retreatUI = null;
    /// <summary>リザルト画面</summary>
    public PreResultInterfaceController gameResultUI;
    /// <summary>戦闘開始画面</summary>
    public GameObject gameStartUI;
    /// <summary>味方死亡画面</summary>
    [SerializeField]
    private GameObject UnitDeadPrefab;
    /// <summary>敵死亡画面</summary>
    [SerializeField]
    private GameObject EnemyDeadPrefab;
    /// <summary>スキルダイアログ</summary>
    [SerializeField]
    private UnitSkillDialog SkillDialog;

    /// <summary>スキル発射時に口上を表示する。</summary>
    private SkillCutin skillCutin;

    [SerializeField]
    private GameObject baseDamageEffect;

    /// <summary>
    /// Connection indicator. Update fades it at 8 alpha per unscaled second, so a full fade takes
    /// 0.125 s, and deactivates it once the alpha reaches 0.
    /// </summary>
    [SerializeField]
    private UIWidget waitingCursor;

    /// <summary>
    /// Written only by SetConnecting. Update reads it to choose whether waitingCursor fades in or
    /// out.
    /// </summary>
    private bool m_Connecting;

    /// <summary>
    /// Init initialises it. DeadUnit reports every death to it, including deaths that show no
    /// popup.
    /// </summary>
    [SerializeField]
    private EnemyCountDown m_EnemyCountDown;

    /// <summary>
    /// Optional display of the current map position out of the stage's effective map count. It is
    /// hidden when the stage has one effective map or fewer.
    /// </summary>
    [SerializeField]
    private UIFluctuationParam _StageNumber;
    /// <summary>
    /// Optional timer. ActiveStartUI configures and shows it only on TeamBattle maps, and GameEnd
    /// stops it.
    /// </summary>
    [SerializeField]
    private NGUINumberCountDown _TimeCount;

    /// <summary>ゲームコントロールパネルの変移（ゲーム中ユニット選択直後の表示）。</summary>
    public GameObject gameControlPanelU;
    /// <summary>ゲームコントロールパネルの変移（ゲーム中時の表示）。</summary>
    public GameObject gameControlPanel;

    /// <summary>ゲーム開始指をプレスしている時間。</summary>
    private float fingerPressedTime;

    /// <summary>プレス直後の指位置。</summary>
    private Vector2 center;

    /// <summary>プレス情報が更新された直後の指位置。</summary>
    private Vector2 fingerPos;

    /// <summary>ゲーム開始用にユーザータップしたか。</summary>
    private bool startTap = false;

    /// <summary>終了画面からの遷移用にユーザータップしたか。</summary>
    private bool resultTap = false;

    /// <summary>勝利中のユーザータップの影響を制限するための歯止め。</summary>
    private bool bossDialogResult = false;

    /// <summary>ゲームコントロールパネルを一時的にビジー化するオブジェクトの数。</summary>
    private int disableControlPanelCount = 0;

    /// <summary>ドラッグしたかのフラグ.</summary>
    private bool dragStart;

    /// <summary>プレスを開始した時刻。</summary>
    private float dragStartTime;

    /// <summary>ドラッグウィンドウ透過率。</summary>
    private float dragAlpha;

    /// <summary>押しているキャラクター。</summary>
    private UnitController m_PressingUnit;

    /// <summary>フェアリーのアイコン</summary>
    private int fairyIconID;

    /// <summary>フェアリーの吹き出しID</summary>
    private int fairyBalloonID;

    /// <summary>BossDiliog表示か</summary>
    private bool _IsOpenBossDialog = false;

    /// <summary>時間切れか</summary>
    private bool _IsTimeOut = false;

    /// <summary>
    /// Optional auto-tap switch on the title splash. AutoTapInit does nothing when this is not
    /// assigned.
    /// </summary>
    [SerializeField]
    private AutoTapSwitch _AutoTapObject;

    void Awake()
    {
        // Each instance that wakes overwrites the static reference, so it points at the most
        // recently awoken controller.
        instance = this;
    }

    void OnDestroy()
    {
        // Clears the remembered icon id and the shown icon, and unlinks OnLoadIcon from
        // IconManager. OnLoadIcon is the callback that Start and ShowFairySpeech register.
        if( fairyBalloonIcon != null )
        {
            fairyIconID = 0;
            fairyBalloonIcon.IconDataRef = null;
            IconManager.GetInstance().DelegateUnlink( OnLoadIcon );
        }
    }

    private void OnLoadIcon( IconDataRef icon )
    {
        // Shared load callback. A null result leaves the current icon unchanged; otherwise the
        // icon is switched to face-only and shown in the fairy balloon.
        if( icon != null )
        {
            icon.Data.SetFaceOnly( true );
            fairyBalloonIcon.IconDataRef = icon;
        }
    }

    // Use this for initialization
    void Start()
    {
        UnitKnockOutBanner.Reset();

        // 初期フェアリーアイコン。
        if( fairyBalloonIcon != null )
        {
            // Recording the id here lets ShowFairySpeech skip a reload when it is asked for the
            // same icon, which includes an iconId of 0 because that is mapped to 45000.
            fairyIconID = 45000;
            IconManager.GetInstance().LoadIcon( ResourceNames.UnitIcon( 45000 ), "face", OnLoadIcon );
        }
    }

    /// <summary>キャラクターに対するHPバーをインスタンスする。</summary>
    public	void	InstantiateHpBar(UnitController target)
    {
        // Gauges are placed under backPanel. The FellowObject on the prefab is pointed at the
        // unit's transform so the bar follows the unit on screen.
        GameObject go = Util.Instantiate(hpBarPrefab, backPanel);
        HpBar hpBar = go.GetComponent<HpBar>();
        hpBar.SetTarget(target);
        FellowObject fellowObject = go.GetComponent<FellowObject>();
        fellowObject.target = target.cachedTransform;
    }

    /// <summary>キャラクターに対する非アクティブ表現をインスタンスする。</summary>
    public	void	InstantiateExclamation(UnitController target)
    {
        // Same pattern as InstantiateHpBar: the object is parented to backPanel and follows the
        // unit through FellowObject.
        GameObject go = Util.Instantiate(exclamationPrefab, backPanel);
        Exclamation exclamation = go.GetComponent<Exclamation>();
        exclamation.target = target;
        FellowObject fellowObject = go.GetComponent<FellowObject>();
        fellowObject.target = target.cachedTransform;
    }

    /// <summary>キャラクターに対するスキルボタンをインスタンスする。</summary>
    public	void	InstantiateSkillButton(UnitController target)
    {
        // Skill buttons are placed under mainPanel instead of backPanel. Init binds the button to
        // the unit before FellowObject is attached to it.
        GameObject go = Util.Instantiate(skillButton, mainPanel);
        var button = go.GetComponent<SkillButton>();
        button.Init( target );
        FellowObject fellowObject = go.GetComponent<FellowObject>();
        fellowObject.target = target.cachedTransform;
    }

    /// <summary>スキルカットインを表示します。</summary>
    public	SkillCutin SkillCutin()
    {
        // The cut-in is created on first use under frontPanel, and the same instance is reused on
        // every later call.
        if (skillCutin == null)
        {
            GameObject go = Util.Instantiate(skillCutinPrefab, frontPanel);
            skillCutin = go.GetComponent<SkillCutin>();
        }
        // Both delegates do the same thing: they hide the cut-in and set Time.timeScale back to 1.
        // Whichever of the two the cut-in raises, the game returns to normal speed.
        skillCutin.Fire(new EventDelegate(() => { skillCutin.gameObject.SetActive(false); Time.timeScale = 1f; }), new EventDelegate(() => { skillCutin.gameObject.SetActive(false); Time.timeScale = 1f; }));

        return skillCutin;
    }

    /// <summary>
    /// チェック on の時は通常ボタン  off の時はポーズボタン
    /// </summary>
    private void ChangeGameStartButtonFace(bool _active, MapType mapType)
    {
        // ボタン面を一括off
        gameTitleIconBattle.SetActive(false);
        // The separate face objects are all switched off; from here on the face is shown only
        // through the single _GameTitleIcon sprite.
        gameTitleIconBoss.SetActive(false);
        gameTitleIconDefence.SetActive(false);
        gameTitleIconMovie.SetActive(false);
        gameTitleIconDefenceBattle.SetActive(false);
        gameTitleIconQuest.SetActive(false);
        gameTitleIconLock.SetActive(false);

        // ボタン有効化
        _GameTitleIcon.gameObject.SetActive(true);

        // Passing false always selects the pause face, whatever the map type is.
        if (_active == false)
        {
            // ボタン面を off に変更
            _GameTitleIcon.spriteName = "ui_icon_m_p";
        }
        else
        {
            // マップ条件によって表記面を変更
            switch (mapType)
            {
            case MapType.BattleRoyal:
                // バトルロワイヤル戦
                _GameTitleIcon.spriteName = "ui_icon_m_battle";
                break;

            // The three boss-style map types share one face. Any map type not listed falls to the
            // default branch and gets the pause face.
            case MapType.Boss:
            case MapType.NormalRaid:
            case MapType.MultiRaid:
                // ボス戦
                _GameTitleIcon.spriteName = "ui_icon_m_boss";
                break;

            case MapType.TowerDefense:
                // 防衛戦
                _GameTitleIcon.spriteName = "ui_icon_m_defense";
                break;

            case MapType.Movie:
                // おまけシーン
                _GameTitleIcon.spriteName = "ui_icon_m_movie";
                break;

            case MapType.LineDefense:
                // 攻防戦
                _GameTitleIcon.spriteName = "ui_icon_m_offense_and_defense";
                break;

            case MapType.Normal:
                // クエスト
                _GameTitleIcon.spriteName = "ui_icon_m_qest";
                break;

            case MapType.TeamBattle:
                // チーム戦
                _GameTitleIcon.spriteName = "ui_icon_m_VS";
                break;

            default:
                // ボタン面を off に変更
                _GameTitleIcon.spriteName = "ui_icon_m_p";
                break;
            }
        }
    }

    /// <summary>
    /// ステージ表題UI表示前のセットアップ。
    /// </summary>
    public	void	Init()
    {
        // When StageLoader holds no game info, none of the title labels are touched and only
        // m_EnemyCountDown.Init runs.
        GameInfo gameInfo = null;
        if( StageLoader.gameInfo != null )
        {
            gameInfo = StageLoader.gameInfo;
        }
        if (gameInfo != null)
        {
            // mstStage is dereferenced without a check, but a missing world only empties the world
            // label.
            MstStage.Param     mstStage = MstStage     .instance.Search(gameInfo.stageId);
            MstWorld.Param     mstWorld = MstWorld     .instance.Search(mstStage.worldId);
            MstMap.Param gameMap = GameInfo.StageMainMap(mstStage);
            if (mstWorld != null)
            {
                gameTitleWorld.text = mstWorld.name;
            }
            else
            {
                gameTitleWorld.text = string.Empty;
            }
            // The title label gets a four-space prefix, while the map label gets the plain stage
            // name.
            gameTitleStage.text = "    " + mstStage.name;
            gameMapStage.text = mstStage.name;
            ChangeGameStartButtonFace(true, gameMap.mapType);
            gameTitleDescription.text = mstStage.description;

            // ステージ番号表示 (クエスト戦のみ)
            if(_StageNumber != null)
            {
                // Works out which map of the stage is current. It starts from effectiveCount + 1
                // and subtracts one for each non-Movie map from mapOrder to the end. Example: with
                // 3 effective maps and three non-Movie maps remaining from mapOrder, the result is
                // 4 − 3 = 1, shown as 1 of 3. On the last map, 4 − 1 = 3. Movie maps never lower
                // the number.
                int nMapCount = MstStageManager.GetEffectiveMapCount(mstStage);
                if(1 < nMapCount)
                {
                    if( gameInfo != null )
                    {
                        int nNumber = nMapCount + 1;
                        for( int i = StageLoader.mapOrder; i < gameInfo.maps.Length; ++i )
                        {
                            MstMap.Param mapData = MstMap.instance.Search(gameInfo.maps[i].mapId);
                            if(MapType.Movie != mapData.mapType )
                            {
                                --nNumber;
                            }
                        }
                        _StageNumber.SetParams(nNumber, nMapCount);
                    }
                    _StageNumber.gameObject.SetActive(true);
                }
                else
                {
                    _StageNumber.gameObject.SetActive(false);
                }
            }

            // Win and loss texts depend on the map type, and for Normal maps also on
            // winningCondition. A map type or condition not listed leaves both labels with
            // whatever text they already held.
            switch (gameMap.mapType)
            {
            case MapType.Normal:
                switch (gameMap.winningCondition)
                {
                case WinningCondition.NPCTouchdown:
                    gameTitleWinCondition.text = "特定ユニット踏破";
                    gameTitleLoseCondition.text = "特定ユニット死亡";
                    break;
                case WinningCondition.TouchdownAfterWipeout:
                    gameTitleWinCondition.text = "敵全滅後踏破";
                    gameTitleLoseCondition.text = "リーダー死亡";
                    break;
                case WinningCondition.NPCTouchdownAfterWipeout:
                    gameTitleWinCondition.text = "敵全滅後踏破";
                    gameTitleLoseCondition.text = "特定ユニット死亡";
                    break;
                case WinningCondition.Wipeout:
                    gameTitleWinCondition.text = "敵全滅";
                    gameTitleLoseCondition.text = "リーダー死亡";
                    break;
                case WinningCondition.Default:
                case WinningCondition.Touchdown:
                    gameTitleWinCondition.text = "ステージ踏破";
                    gameTitleLoseCondition.text = "リーダー死亡";
                    break;
                default:break;
                }
                break;
            case MapType.LineDefense:
                gameTitleWinCondition.text = "敵陣撃破";
                gameTitleLoseCondition.text = "自陣破壊";
                break;
            case MapType.TowerDefense:
                gameTitleWinCondition.text = "敵全滅";
                gameTitleLoseCondition.text = "自陣破壊";
                break;
            case MapType.BattleRoyal:
                gameTitleWinCondition.text = "敵全滅";
                gameTitleLoseCondition.text = "リーダー死亡";
                break;
            case MapType.Boss:
                gameTitleWinCondition.text = "ボス撃破";
                gameTitleLoseCondition.text = "自軍全滅";
                break;
            case MapType.Movie:
                gameTitleWinCondition.text = string.Empty;
                gameTitleLoseCondition.text = string.Empty;
                break;
            case MapType.NormalRaid:
                gameTitleWinCondition.text = "ボス撃破";
                gameTitleLoseCondition.text = "自軍全滅";
                break;
            case MapType.MultiRaid:
                gameTitleWinCondition.text = "ボス撃破";
                gameTitleLoseCondition.text = "自軍全滅";
                break;
            case MapType.TeamBattle:
                gameTitleWinCondition.text = "敵全滅";
                gameTitleLoseCondition.text = "自軍全滅";
                break;
            }
        }

        // Runs whether or not game info was found.
        m_EnemyCountDown.Init();
    }

    /// <summary>
    /// ゲーム開始時のインターフェースの制御。
    /// </summary>
    public	void	GameStart(bool visibleSplash)
    {
        // With the splash, the title is shown and startTap stays false until OnStartTap runs, by a
        // tap or by auto-tap. Without it, the start UI is destroyed and startTap is set at once,
        // so CheckStartTap returns true without any input.
        if (visibleSplash)
        {
            gameTitleUI.SetActive(true);

            AutoTapInit();
        }
        else
        {
            Destroy(gameStartUI);
            startTap = true;
        }

        // NGUI sends touches that no widget handles to this object, which is how OnPress and
        // OnDrag get called.
        UICamera.fallThrough = gameObject;
    }

    /// <summary>
    /// ゲーム終了時のインターフェースの制御。
    /// </summary>
    public	void	GameEnd(bool victory, bool visibleSplash, bool sectionClear, bool retreat)
    {
        print("***** gameEnd");

        // The team-battle timer is stopped first so that it cannot run on behind the result
        // screens.
        if (_TimeCount != null )
        {
            _TimeCount.StopCountDown();
        }

        // The stick visuals are hidden and their fade level reset to 0.
        dragAreaSprite.gameObject.SetActive(false);
        dragWheelSprite.gameObject.SetActive(false);

        dragAlpha = 0.0f;
        {
            // A victory shows the retreat or the victory screen only with the splash; without the
            // splash it shows the section screen only when sectionClear is set, and otherwise
            // nothing. A defeat shows a screen only with the splash, choosing the timeout screen
            // when OnMessage_TimeOut has run. Only the victory-side screens go through
            // Util.ActiveEffect.
            if(victory)
            {
                if(visibleSplash)
                {
                    if (retreat == true)
                    {
                        retreatUI.SetActive(true);
                        Util.ActiveEffect(retreatUI);
                    }
		            else
		            {
	                    victoryUI.SetActive(true);
                        Util.ActiveEffect(victoryUI);
                    }
                }
                else if( sectionClear )
                {
                    sectionVictoryUI.SetActive(true);
                    Util.ActiveEffect(sectionVictoryUI);
                }
            }
            else
            {
                if(visibleSplash)
                {
                    if ( IsTimeOut() )
                    {
                        timeoutUI.SetActive(true);
                    }
		            else
		            {
                        defeatUI.SetActive(true);
		            }
                }
            }
        }
    }

    /// <summary>ユニットに張り付いている吹き出しが表示中か確認する。</summary>
    public	bool	NowShowingSpeechBalloon(Transform target)
    {
        // A null target is reported as not showing.
        if(target == null) { return false; }

        // Looks up the pooled balloon bound to this transform. A balloon that is bound but
        // deactivated counts as not showing.
        FellowObject balloon = balloons.Find(f => f.target == target);
        return (balloon != null) && balloon.gameObject.activeSelf;
    }

    /// <summary>ユニットに張り付いている吹き出しが表示中か確認する。</summary>
    public	string	ShowingSpeechBalloonMessage(Transform target)
    {
        // Returns the label text of the bound balloon even when that balloon is currently hidden.
        // It returns empty when there is no balloon or no label.
        if(target == null) { return string.Empty; }

        FellowObject balloon = balloons.Find(f => f.target == target);
        if(balloon != null)
        {
            UILabel label = balloon.GetComponentInChildren<UILabel>();
            if(label != null)
            {
                return label.text;
            }
        }
        return string.Empty;
    }

    /// <summary>表示されるメッセージのリスト</summary>
    private	List<FellowObject> balloons = new List<FellowObject>();

    /// <summary>ユニットに張り付く吹き出しを表示する。</summary>
    public	void	ShowSpeechBalloon(Transform target, int mst_unitId, string text, int fontSize, float time)
    {
        // Balloons come from a pool that only grows. The balloon already bound to the target is
        // used first, then any inactive balloon, and only then a new instance under backPanel,
        // which is added to the pool.
        if(target == null) { return; }

        FellowObject balloon = balloons.Find(f => f.target == target);
        if(balloon == null)
        {
            balloon = balloons.Find(f => f.gameObject.activeSelf == false);
            if(balloon == null)
            {
                balloon = Util.Instantiate(speechBalloon, backPanel).GetComponent<FellowObject>();
                balloons.Add(balloon);
                UILabel label = balloon.GetComponentInChildren<UILabel>();
                if(label != null)
                {
                    // The prefab label's font size is captured once, when the balloon is created.
                    // It is used whenever a caller passes a fontSize of 0.
                    balloon.DefFontSize = label.fontSize;
                }
            }
        }
        balloon.gameObject.SetActive(true);
        // Rebinding the target matters for a reused inactive balloon, which may still point at the
        // unit it last followed.
        balloon.target = target;

        SpeechBalloon speech = balloon.GetComponent<SpeechBalloon>();
        if(speech != null)
        {
            speech.Init(text, fontSize != 0 ? fontSize : balloon.DefFontSize, mst_unitId);
        }
        DisableAtTime disableTime = balloon.GetComponent<DisableAtTime>();
        // The timer is always disarmed first. A time of 0 or less keeps the balloon up until
        // HideSpeechBalloon; a positive time re-arms it, so time 3 hides it after 3.
        disableTime.enabled = false;
        if(time > 0.0f)
        {
            disableTime.disableTime = time;
            disableTime.enabled = true;
        }
    }

    /// <summary>ユニットに張り付く吹き出しを消す。</summary>
    public	void	HideSpeechBalloon(Transform target)
    {
        // Only deactivates the balloon. It stays in the pool, bound to the same target, ready for
        // the next ShowSpeechBalloon.
        FellowObject balloon = balloons.Find(f => f.target == target);
        if(balloon)
        {
            balloon.gameObject.SetActive(false);
        }
    }

    /// <summary>フェアリー合成音声が表示中か。</summary>
    public	bool	NowShowingFairySpeech()
    {
        return (fairyBalloon.activeSelf || fairyNarration.activeSelf);
    }

    /// <summary>表示されているフェアリー合成音声の本文。</summary>
    public	string	ShowingFairySpeechMessage()
    {
        // When narration is active its text wins; otherwise the balloon text is returned, even if
        // the balloon is hidden.
        if(fairyNarration.activeSelf)
        {
            return fairyNarrationText.text;
        }
        return fairyBalloonText.text;
    }

    /// <summary>表示されているフェアリー合成音声のid。</summary>
    public	int		ShowingFairySpeechMessageID()
    {
        // The id of the latest ShowFairySpeech call. It is written even for narration and is not
        // cleared by HideFairySpeech.
        return fairyBalloonID;
    }

    /// <summary>コメント表示</summary>
    public	void	ShowFairySpeech(string text, int fontSize, float time, int iconId, int messageID)
    {
        fairyBalloonID = messageID;
        // Selects the display form by icon id. An id of 0 becomes 45000 and any id of 0 or more
        // uses the balloon with an icon; a negative id uses the narration without an icon.
        // Examples: -1 gives narration, 0 gives the balloon with icon 45000, and 12 gives the
        // balloon with icon 12.
        if( iconId == 0 )	// 0 は主人公のアイコン
        {
            iconId = 45000;
        }

        if( 0 <= iconId )
        {
            // The icon is reloaded only when it changes. The old icon is cleared and the previous
            // callback unlinked before the new load, so only this load updates the icon.
            if( iconId != fairyIconID )
            {
                fairyIconID = iconId;
                fairyBalloonIcon.IconDataRef = null;
                IconManager.GetInstance().DelegateUnlink( OnLoadIcon );
                IconManager.GetInstance().LoadIcon( ResourceNames.UnitIcon( iconId ), "face", OnLoadIcon );
            }

            fairyBalloon.SetActive(true);
            fairyNarration.SetActive(false);
            UILabel label = fairyBalloon.GetComponentInChildren<UILabel>();
            if(label != null)
            {
                label.text = text;
                // A fontSize of 0 falls back to 32.
                label.fontSize = (fontSize != 0 ? fontSize : 32);
            }
            // The typewriter receives the same text and is reset, so it starts typing again from
            // the beginning.
            fairyBalloonText.text = text;
            fairyBalloonText.Reset();
            DisableAtTime disableTime = fairyBalloon.GetComponent<DisableAtTime>();
            disableTime.enabled = false;
            if(time > 0.0f)
            {
                disableTime.disableTime = time;
                disableTime.enabled = true;
            }
            // Fades the balloon in over 0.125 s. Setting both from and value to 0 makes a message
            // shown again restart the fade from transparent.
            TweenAlpha tween = TweenAlpha.Begin(fairyBalloon, 0.125f, 1.0f);
            tween.from = tween.value = 0.0f;
        }
        else
        {
            // Narration mirrors the balloon branch without an icon. The balloon is hidden so that
            // only one form shows at a time.
            fairyBalloon.SetActive(false);
            fairyNarration.SetActive(true);
            UILabel label = fairyNarration.GetComponentInChildren<UILabel>();
            if(label != null)
            {
                label.text = text;
                label.fontSize = (fontSize != 0 ? fontSize : 32);
            }
            fairyNarrationText.text = text;
            fairyNarrationText.Reset();
            DisableAtTime disableTime = fairyNarration.GetComponent<DisableAtTime>();
            disableTime.enabled = false;
            if(time > 0.0f)
            {
                disableTime.disableTime = time;
                disableTime.enabled = true;
            }
            TweenAlpha tween = TweenAlpha.Begin(fairyNarration, 0.125f, 1.0f);
            tween.from = tween.value = 0.0f;
        }
    }

    /// <summary>コメント消去</summary>
    public	void	HideFairySpeech()
    {
        fairyBalloon  .SetActive(false);
        fairyNarration.SetActive(false);
    }

    /// <summary>被ダメージを告知するラベルを表示させる。</summary>
    public	void	PopDamageLabel(int damage, Transform target, bool isEnemy, bool miss, bool critical, bool tagHit)
    {
        // A random offset of up to ±0.25 on each axis keeps hits that arrive in a row from landing
        // on exactly the same point.
        Vector3 v = new Vector3(UnityEngine.Random.Range(-0.25f, 0.25f), UnityEngine.Random.Range(-0.25f, 0.25f), UnityEngine.Random.Range(-0.25f, 0.25f));
        // The popup is instantiated without a parent and placed in world space at the target. The
        // critical and miss labels below go under frontPanel and follow the target through
        // DamageLabel.SetTarget.
        GameObject gob = UnityEngine.Object.Instantiate(popupDamageLabel);
        gob.transform.localPosition = target.transform.position + v;
        PopupDamageLabel pdl = gob.GetComponent<PopupDamageLabel>();
        pdl.Init(damage, isEnemy, tagHit);

        // The critical and miss labels are independent of each other, so either one, both or
        // neither can appear alongside the damage popup.
        if(critical)
        {
            if(isEnemy)
            {
                gob = Util.Instantiate(criticalLabel, frontPanel);
            }
            else
            {
                gob = Util.Instantiate(criticalEnemyLabel, frontPanel);
            }
            DamageLabel descriptor = gob.GetComponent<DamageLabel>();
            descriptor.SetTarget(target);
        }

        if(miss)
        {
            gob = Util.Instantiate(missLabel, frontPanel);
            DamageLabel descriptor = gob.GetComponent<DamageLabel>();
            descriptor.SetTarget(target);

            if (isEnemy)
            {
                // Takes the first UILabel, including inactive children, and colours it red for an
                // enemy and white otherwise.
                gob.GetComponentsInChildren<UILabel>(true)[0].color = Color.red;
            }
            else
            {
                gob.GetComponentsInChildren<UILabel>(true)[0].color = Color.white;
            }
        }
    }

    /// <summary>命中率を告知するラベルを表示させる。</summary>
    public	void	PopHitRateLabel(int rate, Transform target)
    {
    }

    /// <summary>ユーザーのドラッグ指が押された時。</summary>
    private void OnPress(bool pressed)
    {
        // Presses outside the InGame state are ignored entirely.
        if(GameController.instance.state != GameController.State.InGame) { return; }

        if (pressed)
        {
            // A press resets the drag flag and records the time and position. center becomes the
            // anchor of the virtual stick that Update measures the finger against.
            dragStart = false;
            dragStartTime = Time.realtimeSinceStartup;
            fingerPos = UICamera.currentTouch.pos;
            center    = fingerPos;

            fingerPressedTime = Time.realtimeSinceStartup;

            // Pressing on a unit arms the hold check in Update, which opens the unit status window
            // after 0.25 s. Pressing on empty ground starts leader control at once.
            UnitController pickedUnit = GameController.instance.PickUnit(UICamera.currentTouch.pos);
            if (pickedUnit != null)
            {
                m_PressingUnit = pickedUnit;
            }
            else
            {
                BeginLeaderControll();
            }

            // Tap runs only while the leader is user-controlled, which BeginLeaderControll just
            // set when no unit was picked.
            if (GameController.instance.leader != null && GameController.instance.leader.isUserControlled)
            {
                GameController.instance.leader.Tap();
            }
        }
        else
        {
            // On release the pending unit hold is cancelled and the status window is hidden.
            m_PressingUnit = null;
            CommandModeController.instance.HideUnitStatusWindow();

            if (GameController.instance.leader != null)
            {
                if (!dragStart)
                {
                    // A release without any drag, within a third of a second of the press, counts
                    // as a tap and calls PracticeStroke.
                    if (Time.realtimeSinceStartup - dragStartTime < 0.33333334f)
                    {
                        GameController.instance.leader.PracticeStroke();
                    }
                }
                else
                {
                    if (GameController.instance.leader.isUserControlled)
                    {
                        // Flick detection divides the offset from center by the time since the
                        // press, giving pixels per second. Example: on a screen 1080 wide, 300 px
                        // in 0.2 s gives 1500 px/s, which is more than 1080, so the leader rolls.
                        // A zero time is skipped to avoid dividing by zero.
                        float deltaTime = Time.realtimeSinceStartup - fingerPressedTime;
                        if (deltaTime != 0.0f)
                        {
                            Vector2 velocity = (UICamera.currentTouch.pos - center) / deltaTime;
                            float speed = velocity.magnitude;
                            if (speed > Screen.width)
                            {
                                GameController.instance.leader.Rolling( velocity.normalized );
                            }
                        }
                    }
                }
                // Any release hands the leader back from user control.
                GameController.instance.leader.isUserControlled = false;
            }
            dragStart = false;
            // Clearing z ends the recorded drag start, so the next OnDrag captures a fresh first
            // delta.
            v_BeginDrag = Vector3.zero;
            v_CurrentDrag = Vector3.zero;
        }
    }

    /// <summary>
    /// Hands the leader back from user control without the tap or flick handling that a release
    /// triggers.
    /// </summary>
    public void MoveCancel()
    {
        if(GameController.instance.state != GameController.State.InGame) { return; }

        if (GameController.instance.leader != null )
        {
            if (GameController.instance.leader.isUserControlled)
            {
                GameController.instance.leader.isUserControlled = false;
            }
        }
    }

    /// <summary>
    /// Latest per-event drag delta. z is always 0.
    /// </summary>
    private Vector3 v_CurrentDrag = Vector3.zero;
    /// <summary>
    /// First drag delta since the last reset. z set to 1 marks it as recorded. Both vectors hold
    /// deltas for one event, not screen positions.
    /// </summary>
    private Vector3 v_BeginDrag = Vector3.zero;

    /// <summary>ユーザーのドラッグ指が動いた時。</summary>
    private void OnDrag(Vector2 delta)
    {
        // These are recorded before the state check, so they update in every game state.
        dragStart = true;
        if (v_BeginDrag.z == 0.0f)
        {
            v_BeginDrag.x = delta.x;
            v_BeginDrag.y = delta.y;
            v_BeginDrag.z = 1.0f;
        }
        v_CurrentDrag.x = delta.x;
        v_CurrentDrag.y = delta.y;
        v_CurrentDrag.z = 0.0f;


        if(GameController.instance.state != GameController.State.InGame) { return; }

        fingerPos = UICamera.currentTouch.pos;
        // Dragging cancels a pending hold on a unit and hides its status window.
        m_PressingUnit = null;
        CommandModeController.instance.HideUnitStatusWindow();

        // The first drag takes control of the leader if the press did not already do so.
        if (GameController.instance.leader != null && !GameController.instance.leader.isUserControlled)
        {
            BeginLeaderControll();
        }

        // With no leader, dragging scrolls the camera instead, except while the appearance camera
        // is playing.
        if (GameController.instance.leader == null)
        {
            if(!StageEffectController.instance.bPlayingAppearanceCamera)
            {
                CameraController.instance.Scroll(delta);
            }
        }
    }

    /// <summary>ドラッグ指と押している指を比較して、リーダー操作中ならドラッグエリアとドラッグホイールを表示させる。</summary>
    private void BeginLeaderControll()
    {
        // Uses the fingerPos already stored by OnPress or OnDrag, and converts it through uiCamera
        // to place the stick base under the finger.
        if (GameController.instance.leader == null) { return; }
        GameController.instance.leader.isUserControlled = true;
        dragAreaSprite.gameObject.SetActive(true);
        dragWheelSprite.gameObject.SetActive(true);
        dragAreaSprite.transform.position = uiCamera.ScreenToWorldPoint(fingerPos);
    }

    void Update()
    {
        //リザルトの表示できるはずのない状態の時に表示中なら事故だからTrue
        bool isVictoryOrDefeat = GameController.instance.state == GameController.State.Defeat || GameController.instance.state == GameController.State.Victory;
        // Fairy messages are hidden once the state is Victory or Defeat.
        fairyRoot.SetActive(!isVictoryOrDefeat);

        // ゲーム中でないならキープ。
        if(GameController.instance.state != GameController.State.InGame ||
           StageMovieController.instance.Playing ||
           SkillMovieController.instance.Playing)
        {
            // While the game is not in play, or a movie or camera effect is running, the press
            // time is pushed forward every frame. As a result the 0.25 s hold cannot fire and the
            // flick speed is measured only from when play resumed.
            fingerPressedTime = Time.realtimeSinceStartup;
        }
        if (StageEffectController.instance.bPlayingAppearanceCamera ||
            StageEffectController.instance.bPlayingSlowInFlash)
        {
            fingerPressedTime = Time.realtimeSinceStartup;
        }

        {
            // Unscaled time lets the panels slide even at timeScale 0. While the count is
            // positive, the first panel rises to 200 at 800 per second and the second drops to
            // -400 at 1600 per second, so each takes 0.25 s. At a count of 0 they return to 0 at
            // the same rates.
            Vector3 p = gameControlPanelU.transform.localPosition;
            Vector3 q = gameControlPanel.transform.localPosition;
            if (0 < disableControlPanelCount)
            {
                p.y = Mathf.Min(p.y + Time.unscaledDeltaTime * 4 * 200.0f,  200.0f);
                q.y = Mathf.Max(q.y - Time.unscaledDeltaTime * 4 * 400.0f, -400.0f);
            }
            else
            {
                p.y = Mathf.Max(p.y - Time.unscaledDeltaTime * 4 * 200.0f,    0.0f);
                q.y = Mathf.Min(q.y + Time.unscaledDeltaTime * 4 * 400.0f,    0.0f);
            }
            gameControlPanelU.transform.localPosition = p;
            gameControlPanel.transform.localPosition = q;
        }

        if (GameController.instance.leader != null && GameController.instance.leader.isUserControlled)
        {
            // The stick fades at 6 per second, so a full fade in or out takes about a sixth of a
            // second.
            dragAlpha = Mathf.Min(dragAlpha + RealTime.deltaTime * 6f, 1f);
        }
        else
        {
            dragAlpha = Mathf.Max(0f, dragAlpha - RealTime.deltaTime * 6f);
        }

        dragAreaSprite.alpha = dragAlpha;
        dragWheelSprite.alpha = dragAlpha;

        if (m_PressingUnit != null)
        {
            // Holding a unit for more than 0.25 s opens its status window once; clearing the unit
            // stops it from opening again.
            if (0.25f < Time.realtimeSinceStartup - fingerPressedTime)
            {
                CommandModeController.instance.DialogUnitStatusWindow(m_PressingUnit);
                m_PressingUnit = null;
            }
        }
        // With the status window open, the window closes once the change between the first and the
        // latest drag delta exceeds 2.5. Both vectors are reset afterwards.
        if (CommandModeController.instance._dialogUnitStatus && v_BeginDrag.z == 1.0f)
        {
            if (2.5f < ( (Vector2)v_CurrentDrag - (Vector2)v_BeginDrag ).magnitude)
            {
                CommandModeController.instance.CloseUnitStatusWindow();
                v_BeginDrag = Vector3.zero;
                v_CurrentDrag = Vector3.zero;
            }
        }

        // リーダーユニットがユーザーに操作されているか。
        if (GameController.instance.leader != null && GameController.instance.leader.isUserControlled)
        {
            Vector2 delta = fingerPos - center;
            // Dead zone of dragThreshold × screen width; at 0.05 on a 1080-wide screen this is 54
            // px. Inside the dead zone the leader stops and the wheel returns to the centre of the
            // stick.
            if (delta.magnitude > dragThreshold * (float)Screen.width)
            {
                Vector3 heading = new Vector3(delta.x, 0, delta.y);
                // The offset is capped at 130, so magRate runs from 0 to 1. An offset of 65 gives
                // 0.5, and 200 gives 1.
                float len = Mathf.Min(heading.magnitude, 130.0f);
                float magRate = len / 130.0f;	//半径130の正円内を走る時以外はユーザー指案内ウィンドウの半径を超えることがない。

                // The stick direction is turned into camera space and flattened, so pushing up
                // moves the leader away from the camera's view.
                heading = CameraController.instance.cachedTransform.TransformDirection(heading);
                heading.y = 0f;

                GameController.instance.leader.Walk(heading.normalized, magRate);

                // The wheel points along the drag and sits magRate × 130 from the base, so it
                // never leaves a 130 radius.
                dragWheelSprite.transform.up = new Vector3(delta.x, delta.y, 0.0f).normalized;
                dragWheelSprite.transform.localPosition = dragAreaSprite.transform.localPosition + new Vector3(delta.x, delta.y, 0.0f).normalized * magRate * 130.0f;
            }
            else
            {
                // 停止
                GameController.instance.leader.StopWalk();
                dragWheelSprite.transform.localPosition = dragAreaSprite.transform.localPosition;
            }
        }

        // The button is switched on first and then the checks below switch it off. It stays
        // visible only on LineDefense and BattleRoyal maps with a usable leader skill; there
        // CanReserveSkill only switches its face between On and Off.
        leaderSkillButton.SetActive (true);

        if (GameController.instance.leader == null)
        {
            leaderSkillButton.SetActive (false);
        }
        else if (isVictoryOrDefeat)	// リザルトの表示できるはずのない状態
        {
            leaderSkillButton.SetActive (false);
        }
        else if (disableControlPanelCount > 0)
        {
            leaderSkillButton.SetActive (false);
        }
        else if (GameController.instance.leader.mstSkill == null)
        {
            leaderSkillButton.SetActive (false);
        }
        else if (!GameController.instance.leader.GetCanReserveSkill () )
        {
            leaderSkillButton.SetActive (false);
        }
        else if ((Map.instance.mapType == MapType.LineDefense) ||
                 (Map.instance.mapType == MapType.BattleRoyal))
        {
            // スキルを使用してよいか。
            if (GameController.instance.CanReserveSkill () )
            {
                leaderSkillButton.GetComponent<SwitchUI> ().SwitchChange (SwitchUI.UITypeSwitch.On);
            }
            else
            {
                leaderSkillButton.GetComponent<SwitchUI> ().SwitchChange (SwitchUI.UITypeSwitch.Off);
            }
        }
        else
        {
            leaderSkillButton.SetActive (false);
        }

        {	// 指示モードの時はリーダーアビリティーを移動する。
            // Only when a CommandModeController is on the same object, the button is raised to y
            // 305 in command mode and kept at 180 otherwise, with x and z unchanged.
            CommandModeController commandMode = GetComponent<CommandModeController>();
            if(commandMode != null)
            {
                if(commandMode.isCommandMode)
                {
                    float x = leaderSkillButton.transform.localPosition.x;
                    float y = 305.0f;
                    float z = leaderSkillButton.transform.localPosition.z;
                    leaderSkillButton.transform.localPosition = new Vector3(x, y, z);
                }
                else
                {
                    float x = leaderSkillButton.transform.localPosition.x;
                    float y = 180.0f;
                    float z = leaderSkillButton.transform.localPosition.z;
                    leaderSkillButton.transform.localPosition = new Vector3(x, y, z);
                }
            }
        }

        if(m_Connecting) {
            waitingCursor.alpha = Mathf.Min(1.0f, waitingCursor.alpha + Time.unscaledDeltaTime * 8f);
        }
        else {
            waitingCursor.alpha = Mathf.Max(0.0f, waitingCursor.alpha - Time.unscaledDeltaTime * 8f);
        }
        // The cursor object stays active until its fade reaches 0, so the fade-out remains
        // visible.
        waitingCursor.gameObject.SetActive( 0.0f < waitingCursor.alpha );
    }

    public void OnLeaderSkillButtonClicked()
    {
        // The leader is used without a check. Update hides this button whenever there is no
        // leader.
        GameController.instance.leader.ReserveSkill ();
    }

    /// <summary>ゲームポーズボタンが押された時のイベント。</summary>
    public	void	OnPauseButtonClicked()
    {
        // A time scale below 0.5, for example 0 from a pause already open, stops a second pause
        // from opening.
        if(Time.timeScale < 0.5f) { return; }

        Time.timeScale = 0.0f;
        PauseUI.SetActive(true);
        _PauseDialog.gameObject.SetActive(true);
        _PauseButton.SetActive(true);

        GameInfo gameInfo = null;
        if( StageLoader.gameInfo != null )
        {
            gameInfo = StageLoader.gameInfo;
        }
        if( gameInfo != null )
        {
            _PauseDialog.Init(gameInfo.stageId);
        }

        // The dialog starts 1000 below and springs to the centre. ignoreTimeScale lets the spring
        // move even though timeScale was just set to 0.
        _PauseDialog.transform.localPosition = new Vector3(0f, -1000f, 0f);
        SpringPosition position;
        position = SpringPosition.Begin(_PauseDialog.gameObject, Vector3.zero, 15f);
        position.ignoreTimeScale = true;
    }

    /// <summary>ゲームポーズキャンセルボタンが押された時のイベント。</summary>
    public	void	OnPauseCancelButtonClicked()
    {
        // The time scale is restored to 1 whatever it was before the pause.
        Time.timeScale = 1.0f;
        PauseUI.SetActive(false);
        _PauseDialog.gameObject.SetActive(false);
        _PauseButton.SetActive(false);
    }

    /// <summary>ゲームポーズ後退ボタンが押された時のイベント。</summary>
    public	void	OnRetireButtonClicked()
    {
        // The retire flag is set for GameController, and the pause UI is then closed exactly as
        // cancel closes it.
        GameController.instance.Retire = true;	// リタイアを宣言

        Time.timeScale = 1.0f;
        PauseUI.SetActive(false);
        _PauseDialog.gameObject.SetActive(false);
        _PauseButton.SetActive(false);
    }

    /// <summary>スキルダイアローグ表示</summary>
    public	void	OnSkillDialogOpen(SkillButton btn)
    {
        SkillDialog.DialogOpen( btn );
    }

    /// <summary>開幕時 タップが行われた感知するため.</summary>
    public	void	OnStartTap()
    {
        // Starts the title fade and scale tweens and sets the flag that CheckStartTap returns.
        // AutoTapInit registers this method by name for auto-tap.
        gameTitleUI.GetComponentInChildren<TweenAlpha>().enabled = true;
        gameTitleUI.GetComponentInChildren<TweenScale>().enabled = true;
        startTap = true;
    }

    /// <summary>開幕時 タップチェック </summary>
    public	bool	CheckStartTap()
    {
        return startTap;
    }

    public void ActiveStartUI()
    {
        // GameStart(false) destroys gameStartUI, and a destroyed object compares equal to null,
        // hence the check.
        if( gameStartUI != null )
        {
            gameStartUI.SetActive(true);
        }

        print( "***** Map.instance.mapType = " + Map.instance.mapType );
        // Only on TeamBattle maps does the timer run, from _MeasurementTime (40 by default) down
        // to an end time of 0.
        if ((_TimeCount != null) &&
            (Map.instance.mapType == MapType.TeamBattle))
        {
            print( "start countdown" );
            _TimeCount.MeasurementTime = _MeasurementTime;
            _TimeCount.EndTime = 0;
            _TimeCount.gameObject.SetActive(true);
        }
    }

    /// <summary>終了時 タップが行われた感知するため.</summary>
    public	void	OnResultTap()
    {
        resultTap = true;
    }

    /// <summary>勝利時のリザルト処理</summary>
    public	IEnumerator	VictoryResult(List<ResultUnitData> ruds, JsonRpc.RaidFinishRes res)
    {
        // Each overload hands its own result type to gameResultUI and waits one frame before the
        // calling coroutine continues.
        gameResultUI.OpenResult(ruds,res);
        yield return 0;
    }

    public	IEnumerator	VictoryResult(List<ResultUnitData> ruds, JsonRpc.QuestFinishRes res)
    {
        gameResultUI.OpenResult(ruds,res);
        yield return 0;
    }

    public	IEnumerator	VictoryResult(List<ResultUnitData> ruds, JsonRpc.FriendbattleFinishRes res)
    {
        gameResultUI.OpenResult(ruds,res);
        yield return 0;
    }

    public	IEnumerator	VictoryResult(List<ResultUnitData> ruds, JsonRpc.EventbattleFinishRes res)
    {
        gameResultUI.OpenResult(ruds,res);
        yield return 0;
    }

    /// <summary>味方死亡・敵死亡パネルを表示する.</summary>
    public	void	DeadUnit( UnitController uc, bool popup )
    {
        // The countdown learns of every death first; popup only controls whether a banner is
        // shown.
        m_EnemyCountDown.OnEnemyDead( uc );
        if( !popup )   return;

        GameObject obj;
        if(!uc.isEnemy)
        {
            // Allies and enemies use separate banner prefabs, and both are parented under
            // frontPanelTop.
            obj = UnityEngine.Object.Instantiate( UnitDeadPrefab );
        }
        else
        {
            obj = UnityEngine.Object.Instantiate( EnemyDeadPrefab );
        }

        obj.transform.parent = frontPanelTop;

        UnitKnockOutBanner deaddialog = obj.GetComponent<UnitKnockOutBanner>();
        deaddialog.Init( uc );
    }

    /// <summary>BOSS召喚ダイアログ</summary>
    public void OpenBossDialog(int raid_mst_stage_id, int raid_boss_lv)
    {
        MstStage.Param mstStage = MstStage.instance.Search(raid_mst_stage_id);
        // The boss of the stage's map supplies the name and the given level. When no boss entry is
        // found, the label keeps its previous text.
        MstMapEnemy.Param mstMapEnemy = MstMapEnemy.instance.list.Find(it => it.mapId == mstStage.mapId && it.boss == true);
        if (mstMapEnemy != null)
        {
            MstUnit.Param mstUnit = MstUnit.instance.Search(mstMapEnemy.unitId);
            bossDialogLabel.text = "\n" + mstUnit.name + " Lv." + raid_boss_lv + "\n\n闘いますか？";
        }

        // The result starts false. BossJoin sets it true, while BossEscape only closes the dialog
        // and leaves it false.
        bossDialogResult = false;
        bossDialog.SetActive(true);

        // The dialog slides in from the left, independent of the time scale.
        bossDialog.transform.localPosition = new Vector3(-1000f, 0f, 0f);
        SpringPosition position;
        position = SpringPosition.Begin(bossDialog.gameObject, Vector3.zero, 15f);
        position.ignoreTimeScale = true;

        // Once set, this stays true after the dialog closes, unlike InBossDialog, which follows
        // the dialog's visibility.
        _IsOpenBossDialog = true;
    }

    public bool InBossDialog()
    {
        return bossDialog.activeSelf;
    }

    public bool BossDialogResult()
    {
        return bossDialogResult;
    }

    public void BossJoin()
    {
        bossDialogResult = true;
        bossDialog.SetActive(false);
    }
    
    public void BossEscape()
    {
        bossDialog.SetActive(false);
    }

    /// <summary>RankUPダイアログ</summary>
    public void OpenRankUpDialog(int current_level,
                                  int current_max_active_point,
                                  int next_level,
                                  int next_max_active_point )
    {
        print("OpenRankUpDialog :" + current_max_active_point + " to " + next_max_active_point);
        // The dialog appears only when the level rises. The line about the maximum rising is added
        // only when that maximum grows, with the difference: going from 100 to 105 reports 5.
        if( current_level < next_level ) {
            // LvUPによる行動力文言調整
            string rankUpMsg = "";
            if( current_max_active_point < next_max_active_point ) {
                rankUpMsg += "\n行動力の最大値が" + (next_max_active_point - current_max_active_point) + "上昇!";
            }
            rankUpMsg += "\n行動力が回復!";
            rankUpMsg += "\n参加ユニットのＨＰが回復!";

            rankUpDialogLabel.text = rankUpMsg;
            rankUpDialog.SetActive(true);

            rankUpDialog.transform.localPosition = new Vector3(-1000f, 0f, 0f);
            SpringPosition position;
            position = SpringPosition.Begin(rankUpDialog.gameObject, Vector3.zero, 15f);
            position.ignoreTimeScale = true;
        }
    }

    public bool InRankUpDialog()
    {
        return rankUpDialog.activeSelf;
    }

    public void CloseRankUpDialog()
    {
        rankUpDialog.SetActive(false);
    }

    /// <summary>Increments the disable control panel count処理（DecDisableControlPanelCountと対で使う）</summary>
    public void IncDisableControlPanelCount()
    {
        // Callers must pair each increment with a decrement. Any positive count slides the panels
        // away and hides the leader skill button.
        disableControlPanelCount++;
    }

    /// <summary>Decrements the disable control panel count処理（IncDisableControlPanelCountに対応させて処理する）</summary>
    public void DecDisableControlPanelCount()
    {
        // Nothing clamps the count, so an unmatched decrement leaves it below zero, and a later
        // increment then does not hide the panels.
        disableControlPanelCount--;
    }

    /// <summary>拠点ゲージ攻撃を受けたときのエフェクト演出。</summary>
    public void OnBaseAttack() {
        CameraAnimation.instance.Shake();
    }

    public void SetConnecting(bool c) {
        m_Connecting = c;
    }


    /// <summary>勝利時のリザルト処理の次ステージの結果かどうか</summary>
    public bool GetIsNextResult()
    {
        // Delegates to the result screen's flag.
        return gameResultUI.IsNext_ResultTap;
    }

    public bool IsTimeOut()
    {
        // Becomes true only in OnMessage_TimeOut and is not reset within this class.
        return _IsTimeOut;
    }

    public bool GetIsOpenBossDialog()
    {
        return _IsOpenBossDialog;
    }

    /// <summary>Auto tap 初期化</summary>
    private void AutoTapInit()
    {
        // Reads the saved auto-tap option, shows the switch if its own condition allows, and
        // registers OnStartTap and OnClickAutoTap by name on this object.
        if (_AutoTapObject == null) { return; }

        bool IsAutoTap = GameOptionManager.GetGameOption()._AutoTapUse;
        _AutoTapObject.SetAutoTapInit(IsAutoTap, 2);

        bool View_IsOn = _AutoTapObject.ConditionFor_IsView();
        _AutoTapObject.SetUI_IsView(View_IsOn);

        _AutoTapObject.SetAutoTapPlayMethod(gameObject, "OnStartTap", "OnClickAutoTap");
    }

    /// <summary>Auto tap起動した時</summary>
    private void OnClickAutoTap()
    {
        // Whatever setting the switch now holds is written back to the game options and saved.
        bool IsAutoTapSetting = _AutoTapObject.GetAutoTapUse();
        GameOptionManager.GetGameOption()._AutoTapUse = IsAutoTapSetting;
        GameOptionManager.instance.SaveData();
    }

    private void OnMessage_TimeOut()
    {
        // From here on, GameEnd shows the timeout screen instead of the defeat screen on a defeat.
        _IsTimeOut = true;
        print ("++++++++++++++++++ ReceiveMessage_TimeOut");
    }

    private void OnMessage_StartCountDown()
    {
        print ("++++++++++++++++++ ReceiveMessage_StartCountDown");
    }
    
    private void OnMessage_RestartCountDown()
    {
        print ("++++++++++++++++++ ReceiveMessage_RestartCountDown");
    }

    private void OnMessage_StopCountDown()
    {
        print ("++++++++++++++++++ ReceiveMessage_StopCountDown");
    }

    public bool IsOpenRankUPDialog()
    {
        // Uses activeInHierarchy, so it returns false while a parent is inactive, whereas
        // InRankUpDialog checks activeSelf only.
        return rankUpDialog.activeInHierarchy;
    }
}
