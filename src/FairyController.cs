/*
 * Drives a fairy companion that follows the battle leader and shows speech balloons through
 * StageInterfaceController. Init picks one speech entry per trigger, preferring override entries
 * over defaults, and prepares the messages and voices. Each Update starts with the leader's
 * position as the destination, then runs the stage-start, winning-condition, combat and idle
 * checks in that order. Finally it eases toward whatever destination the checks left. Later checks
 * can override earlier ones: the combat check sets the idle counter to -1 after the condition
 * checks have set it to 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class FairyController : MonoBehaviour {
	public enum EventType {
		StageStart,  // ステージ開始
		DefeatBoss,  // ボス撃破
		Victory,     // 勝利メッセージ
		Dead,        // リーダー死亡
		Dying,       // リーダー瀕死
		FindEnemy,   // 敵発見
		Idle,        // 放置
	}

	public Transform cachedTransform { get; private set; }
	public UnitAudioSource unitAudio { get; private set; }

	public float moveSpeed;
	public float navigationTime = 1.0f;	// この秒数経過したら画面外へワープ
	public float navigationDistance = 2.0f;	// リーダーからこの距離だけ離れた場所へワープ
	public Vector3 fadePos;
	private float navigationCount;
	private float combatCount;

	private SpeechData idle = new SpeechData();
	private SpeechData start = new SpeechData();
	private SpeechData combat = new SpeechData();
	private SpeechData winningCondition = new SpeechData();
	private SpeechData npcWinningCondition = new SpeechData();
	private bool sendBalloon;
	private bool showBalloon;
	private bool showCombatMessage;
	private bool showWinningCondition;
	private bool showNPCWinningCondition;
	private bool showStart;

	private Vector3 destination;

	private bool m_Start;

	void Awake() {
		cachedTransform = transform;
		// Takes the first UnitAudioSource among the children, inactive ones included; if there is
		// none, the index throws.
		unitAudio = GetComponentsInChildren<UnitAudioSource>(true)[0];
	}

	// 妖精のしゃべり情報を作る
	private SpeechData SpeechSetup(MstSpeech.Param param) {
		SpeechData result = new SpeechData();
		result.iconID = param.iconId;
		// There are always three messages and three voices in matching order, so one random index
		// selects a pair.
		result.messages = new string[] {
			MovieTextFilter.PreFilter( param.messageA ),
			MovieTextFilter.PreFilter( param.messageB ),
			MovieTextFilter.PreFilter( param.messageC ),
		};
		result.voices = new string[] {
			param.voiceA,
			param.voiceB,
			param.voiceC,
		};
		// 表示時間はゲーム設定から
		result.duration = param.duration;

		// 必要な音声をUnitAudioに登録しておく
		foreach (string voice in result.voices) {
			unitAudio.AddVoice(voice);
		}

		return result;
	}

	// 吹き出し表示
	private void Speech(SpeechData sd, int messageID) {
		if (0 < sd.messages.Length) {
			// メッセージをランダム
			int i = Random.Range(0, sd.messages.Length);
			// The balloon stays at least 1 second even if the master duration is smaller.
			StageInterfaceController.instance.ShowFairySpeech(sd.messages[i], 0, Mathf.Max(1, sd.duration), sd.iconID, messageID);
			// 対応ボイスを再生
			unitAudio.PlayVoice(sd.voices[i]);
		}
	}

	public void Init(List<MstSpeech.Param> defSpeeches, List<MstSpeech.Param> ovrSpeeches) {
		// 初期化
		// 基本放置時しゃべりをチェック
		MstSpeech.Param master = ovrSpeeches.Find(it => it.speechTrigger == SpeechTrigger.FairyIdle);
		// Each trigger is looked up in the override list first and then in the defaults. A trigger
		// found in neither keeps its empty SpeechData, for which Speech shows nothing.
		if (master == null) {
			master = defSpeeches.Find(it => it.speechTrigger == SpeechTrigger.FairyIdle);
		}
		if (master != null) {
			// マスタがあったので反映
			idle = SpeechSetup(master);
			// The idle entry's option value also sets how long the leader must stand idle before
			// the idle speech.
			navigationTime = master.optionParam1;
		}
		
		// ステージ開始時しゃべりをチェック
		master = ovrSpeeches.Find(it => it.speechTrigger == SpeechTrigger.FairyStageStart);
		if (master == null) {
			master = defSpeeches.Find(it => it.speechTrigger == SpeechTrigger.FairyStageStart);
		}
		if (master != null) {
			// マスタがあったので反映
			start = SpeechSetup(master);
		}

		// 戦闘中しゃべりをチェック
		master = ovrSpeeches.Find(it => it.speechTrigger == SpeechTrigger.FairyInCombat);
		if (master == null) {
			master = defSpeeches.Find(it => it.speechTrigger == SpeechTrigger.FairyInCombat);
		}
		if (master != null) {
			// マスタがあったので反映
			combat = SpeechSetup(master);
		}

		// 勝利条件しゃべりをチェック
		master = ovrSpeeches.Find(it => it.speechTrigger == SpeechTrigger.FairyWinningConditionNotSatisfied);
		if (master == null) {
			master = defSpeeches.Find(it => it.speechTrigger == SpeechTrigger.FairyWinningConditionNotSatisfied);
		}
		if (master != null) {
			// マスタがあったので反映
			winningCondition = SpeechSetup(master);
		}

		// 勝利条件（NPC到達）しゃべりをチェック
		master = ovrSpeeches.Find(it => it.speechTrigger == SpeechTrigger.FairyWinningConditionNPCNotYetArrived);
		if (master == null) {
			master = defSpeeches.Find(it => it.speechTrigger == SpeechTrigger.FairyWinningConditionNPCNotYetArrived);
		}
		if (master != null) {
			// マスタがあったので反映
			npcWinningCondition = SpeechSetup(master);
		}
		// Tells the next Update to try the stage-start speech.
		m_Start = true;
	}


	void Update() {
		if (GameController.instance == null) {
			return;
		}

		// リーダーの先に座標を当てておく
		destination = GameController.instance.leader.cachedTransform.position;

		if (m_Start == true) {
			m_Start = false;
			// The start speech is tried only on the first Update after Init, and is skipped if
			// another balloon is already up.
			if (StageInterfaceController.instance.NowShowingFairySpeech() == false && showStart == false) {
				showStart = true;
				Speech(start, (int)SpeechTrigger.FairyStageStart);
			}
			// ステージの最初の方はアイドルしゃべり発動させない
			navigationCount = 0.0f;
			sendBalloon = false;
			showBalloon = false;
		}

		// 勝利条件を満たしていない
		if (GameController.instance.needWipeout()) {
			// Each condition message is shown once while its condition holds. The flag is cleared
			// when the condition ends, so the message can appear again if the condition returns.
			if (StageInterfaceController.instance.NowShowingFairySpeech() == false && showWinningCondition == false) {
				showWinningCondition = true;
				Speech(winningCondition, (int)SpeechTrigger.FairyWinningConditionNotSatisfied);
			}
			// 勝利条件を満たしていない場合、アイドルモードにならないようにする
			navigationCount = 0.0f;
			sendBalloon = false;
			showBalloon = false;
		} else {
			if (StageInterfaceController.instance.ShowingFairySpeechMessageID() == (int)SpeechTrigger.FairyWinningConditionNotSatisfied) {
				StageInterfaceController.instance.HideFairySpeech();
			}
			showWinningCondition = false;
		}

        // NPC初期配置到達

        // なんかとにかく勝利条件を満たしていない
        if (GameController.instance.needNPCTouchdown()) {
			if (StageInterfaceController.instance.NowShowingFairySpeech() == false && showNPCWinningCondition == false) {
				showNPCWinningCondition = true;
				Speech(npcWinningCondition, (int)SpeechTrigger.FairyWinningConditionNPCNotYetArrived);
			}
			// 勝利条件を満たしていない場合、アイドルモードにならないようにする
			navigationCount = 0.0f;
			sendBalloon = false;
			showBalloon = false;
		} else {
			if (StageInterfaceController.instance.ShowingFairySpeechMessageID() == (int)SpeechTrigger.FairyWinningConditionNPCNotYetArrived) {
				StageInterfaceController.instance.HideFairySpeech();
			}
			showNPCWinningCondition = false;
		}

		// 戦闘中は画面外に行ってしまうので、位置が分からなくなってしまう
		bool inCombat = GameController.instance.IsAttackPhase();
		if (inCombat == true) {
			// 戦闘中とします
			combatCount = 3.0f;
			// 吹き出しが出ていない時は妖精を画面外へ飛ばす
			if (StageInterfaceController.instance.NowShowingFairySpeech() == false) {
				// Without a balloon, the fairy heads to fadePos in camera space.
				destination = CameraController.instance.cachedTransform.TransformPoint(fadePos);
			}
		} else {
			// 戦闘状態のカウント中
			combatCount -= Time.deltaTime;
		}
		if (0.0f < combatCount) {
			// 戦闘中はメッセージを出すフラグ
			if (inCombat == true && !StageInterfaceController.instance.NowShowingFairySpeech() && !showCombatMessage) {
				showCombatMessage = true;
				Speech(combat, (int)SpeechTrigger.FairyInCombat);
			}
			// 戦闘中または戦闘直後。この場合アイドルモードにならないようにする
			navigationCount = -1.0f;
			sendBalloon = false;
			showBalloon = false;
		} else {
			// 戦闘メッセージを削除
			if (StageInterfaceController.instance.ShowingFairySpeechMessageID() == (int)SpeechTrigger.FairyInCombat) {
				StageInterfaceController.instance.HideFairySpeech();
			}
			showCombatMessage = false;
		}

		if (GameController.instance.state == GameController.State.InGame && GameController.instance.leader.state == UnitController.State.Idle) {
			navigationCount += Time.deltaTime;
			if( navigationTime < navigationCount ) {
				// The idle speech is attempted once per idle spell. showBalloon becomes true only
				// if the speech was actually shown, and only then does the fairy move to the
				// leader's navigation point.
				if( !sendBalloon ) {
					if (StageInterfaceController.instance.NowShowingFairySpeech() == false) {
						showBalloon = true;
						Speech(idle, (int)SpeechTrigger.FairyIdle);
					}
					sendBalloon = true;
				}
				if( showBalloon ) {
					destination = GameController.instance.leader.GetNavigationPoint(navigationDistance);
				}
			}
		} else {
			// アイドルモード中でないため、しゃべりを消す
			if (StageInterfaceController.instance.ShowingFairySpeechMessageID() == (int)SpeechTrigger.FairyIdle) {
				StageInterfaceController.instance.HideFairySpeech();
			}
			
			navigationCount = 0.0f;
			sendBalloon = false;
			showBalloon = false;
		}

		// Far away, the fairy moves moveSpeed × deltaTime per frame; close in, the 3 × deltaTime
		// cap turns this into easing. With moveSpeed 4 and dt 0.02, the fraction is 0.04 at
		// distance 2, moving 0.08 units. At distance 0.5 it is capped at 0.06, moving 0.03 units.
		var speed = Mathf.Min(1.0f, moveSpeed * Time.deltaTime / Vector3.Distance(cachedTransform.position, destination));
		speed = Mathf.Min(speed, 3.0f * Time.deltaTime);
		cachedTransform.position = Vector3.Lerp(cachedTransform.position, destination, speed);
	}

	private class SpeechData {
		public int iconID;
		public string[] messages = new string[0];
		public string[] voices = new string[0];
		public float duration = 2.0f;
	}
}
