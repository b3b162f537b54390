/*
 * Runs a hold-to-activate button that switches the leader's isAutoMove on and off. A short press
 * turns auto-move on, and it stops autoTime seconds after release. A hold longer than 2 seconds
 * latches it on (repeat) until the next press and release. OnPress makes the transitions and
 * stamps timeStamp, LateUpdate turns elapsed real time into the timed transitions, and any other
 * finger-down resets the button to idle. Update restores the state after a map change from
 * StageLoader._AMB_State, or from the game option on the first map, and fades the sprites while
 * the leader is user-controlled.
 */
using UnityEngine;

public class AutoMoveButton : MonoBehaviour
{
	/// <summary>
	/// Set to the press flag by OnPress and cleared in every LateUpdate, so a finger-down in the
	/// same frame as a press on this button does not reset it.
	/// </summary>
	private bool tapFilter = false;

	/// <summary>
	/// Trace with autoTime 1: press at t=0 gives pressed; release at t=0.5 gives decay; after t=1.5
	/// LateUpdate returns it to idle. Pressing during decay or repeat gives repressed, and
	/// releasing that turns auto-move off.
	/// </summary>
	public enum STATE {idle,pressed,repressed,decay,repeat};
	public enum DIRECTION {right,left,up,down};
	private STATE state = STATE.idle;
	/// <summary>
	/// Time.realtimeSinceStartup at the last entry into pressed, repressed or decay; the hold and
	/// decay durations are measured from it.
	/// </summary>
	private float timeStamp;

	public UISprite		buttonSprite1;
	public UISprite		buttonSprite2;
	public UISprite		buttonSprite3;

	public SEAudioClip	tapSE;

	public SEAudioClip	longTapSE;

	/// <summary>
	/// Seconds that auto-move keeps running in decay after a short press is released.
	/// </summary>
	public float		autoTime = 1.00f;
	/// <summary>
	/// Shared alpha of all three sprites, kept within 0..1.
	/// </summary>
	private float		dragAlpha = 1.00f;

	/// <summary>
	/// Setting this changes only the field; no sprite or isAutoMove update follows.
	/// </summary>
	public STATE	_state		{ get { return state; }		set { state = value; } }

	// ▼▼プロパティの制約：StartメソッドでstateがidleになるのでOnDisableでは値設定してはいけない
	// ▼▼プロパティの制約：iOSではOnDisableが複数回呼ばれることがある（重複解除出来ない）
	// ▼▼プロパティの制約：StartメソッドよりもOnEnableの方がが最初に呼ばれる

	void OnEnable ()
	{
		// Paired with the removal in OnDisable so each enable adds exactly one handler.
		FingerGestures.OnFingerDown += FingerGestures_OnFingerDown;
	}

	void OnDisable ()
	{
		FingerGestures.OnFingerDown -= FingerGestures_OnFingerDown;
	}

	void	FingerGestures_OnFingerDown (int fingerIndex, Vector2 fingerPos)
	{
		// 表示がずれないように、自動移動ボタン以外のタップで消える
		if (!tapFilter && state != STATE.idle) {
			state = STATE.idle;
			EndPressed();
		
		}
	}

	//------------------------------------------------------------------
	void Start(){
		// Every start begins idle, showing buttonSprite1 with auto-move off.
		state = STATE.idle;
		EndPressed();
	}
	//------------------------------------------------------------------
	void OnDestroy()
	{
	}
	//------------------------------------------------------------------
	void Update(){
		// The button only exists on a Normal map with a loaded map. It deactivates itself otherwise,
		// and Update then stops running.
		if (Map.instance.gameInfoMap == null || Map.instance.mapType != MapType.Normal)
		{
			this.gameObject.SetActive(false);
			return;
		}

		// 自動で進むフラグが開始時に効いている
		if (GameController.instance.state == GameController.State.InGame)
		{
			// 元々前マップにいたら以下の処理をスルーさせる
			if (Map.instance.gameInfoMap.mapId != Map.instance.gameInfo.maps[0].mapId)
			{
				// ▼▼注意：ステージ移動による初期化時に自動移動の設定をゲームに返す
				if (Map.instance.gameInfoMap.mapId != StageLoader._PreviousMapID)
				{
					// プレイヤーの移動したマップの更新
					StageLoader._PreviousMapID = Map.instance.gameInfoMap.mapId;
				
					// 前のマップの状態による自動移動ボタンの表示
					state = StageLoader._AMB_State;
				
					// Only a saved repeat carries auto-move into the new map; any other saved
					// value shows buttonSprite1 with auto-move off, though state keeps that value.
					if (state == STATE.repeat)
					{
						buttonSprite1.gameObject.SetActive(false);
						buttonSprite3.gameObject.SetActive(true);
				
						if (GameController.instance.leader != null){
							GameController.instance.leader.isAutoMove = true;
						}
					}
					else
					{
						buttonSprite1.gameObject.SetActive(true);
						buttonSprite3.gameObject.SetActive(false);
				
						if (GameController.instance.leader != null){
							GameController.instance.leader.isAutoMove = false;
						}
					}
				}
			}
			else
			{
				// On the first map only the id is recorded, so a later move away from it counts as
				// a change.
				StageLoader._PreviousMapID = Map.instance.gameInfoMap.mapId;
			}
		}
		
		// 起動してきた場合はゲームオプションファイルで判断
		if (GameController.instance.state != GameController.State.InGame && Map.instance.gameInfoMap.mapId == Map.instance.gameInfo.maps[0].mapId)
		{
			// Outside InGame on the first map this runs every frame, so the option keeps
			// overriding state until the game enters InGame.
			if (GameOptionManager.GetGameOption()._AutoTapUse)
			{
				state = STATE.repeat;
				buttonSprite1.gameObject.SetActive(false);
				buttonSprite3.gameObject.SetActive(true);

				if (GameController.instance.leader != null){
					GameController.instance.leader.isAutoMove = true;
				}
			}
			else
			{
				state = STATE.idle;
				buttonSprite1.gameObject.SetActive(true);
				buttonSprite3.gameObject.SetActive(false);
				
				if (GameController.instance.leader != null){
					GameController.instance.leader.isAutoMove = false;
				}
			}
		}

		if (GameController.instance.leader != null && GameController.instance.leader.isUserControlled)
		{
			// At 8 per second, a full fade takes 0.125 s, in either direction.
			dragAlpha = Mathf.Max (0, dragAlpha - RealTime.deltaTime*8);
		}
		else
		{
			dragAlpha = Mathf.Min (dragAlpha + RealTime.deltaTime*8, 1);
		}

		buttonSprite1.alpha = dragAlpha;
		buttonSprite2.alpha = dragAlpha;
		buttonSprite3.alpha = dragAlpha;
	}

	//------------------------------------------------------------------
	void LateUpdate(){
		// Clearing here limits the tap filter to the frame of the press.
		tapFilter = false;

		switch(state){
		case STATE.pressed:
		case STATE.repressed:
			// A hold over 2 real seconds latches repeat and shows buttonSprite3; isAutoMove stays
			// true from StartPressed.
			if(2.00f < Time.realtimeSinceStartup - timeStamp){
				state = STATE.repeat;
				longTapSE.Play();
				buttonSprite1.gameObject.SetActive(false);
				buttonSprite3.gameObject.SetActive(true);
			}
			break;

		case STATE.decay:
			// Decay ends autoTime seconds after the release.
			if(autoTime < Time.realtimeSinceStartup - timeStamp){
				state = STATE.idle;
				EndPressed();
			}
			break;
			
		}

		// ゲーム状態が不正な場合にアイコンを消す
		if (GameController.instance.state != GameController.State.InGame && state != STATE.idle) {			
				state = STATE.idle;
				EndPressed();			
		}

		if (GameController.instance.state == GameController.State.Defeat ||
			GameController.instance.state == GameController.State.Victory)
		{
			// Runs after the idle reset above, so on Defeat or Victory all three sprites end
			// hidden.
			buttonSprite1.gameObject.SetActive(false);
			buttonSprite2.gameObject.SetActive(false);
			buttonSprite3.gameObject.SetActive(false);
		}
	}

	//------------------------------------------------------------------
	void OnPress(bool pressed){

		// Ignored presses leave state and tapFilter unchanged.
		if(GameController.instance.state != GameController.State.InGame
		   || StageMovieController.instance.Playing
		   || SkillMovieController.instance.Playing)
			return;

		if(pressed){
			// Every press hides sprites 1 and 3 and turns auto-move on before the state decides
			// what the release will do.
			StartPressed ();

			tapSE.Play();

			if(state == STATE.decay || state == STATE.repeat){
				state = STATE.repressed;
				timeStamp = Time.realtimeSinceStartup;
			}else{
				state = STATE.pressed;
				timeStamp = Time.realtimeSinceStartup;
			}
		}else{
			// Releasing in repeat changes nothing, so the latched auto-move continues.
			if(state == STATE.pressed){
				state = STATE.decay;
				timeStamp = Time.realtimeSinceStartup;
			}else if(state == STATE.repressed){
				state = STATE.idle;
				EndPressed();
			}
		}

		// 表示がずれないようにするためのフィルタ
		tapFilter = pressed;
	}

	//========================================================================
	// オート移動ボタンの押し方による表示の変更
	void StartPressed()
	{
		// buttonSprite2 is not touched here.
		buttonSprite1.gameObject.SetActive(false);
		buttonSprite3.gameObject.SetActive(false);

		if (GameController.instance.leader != null){
			GameController.instance.leader.isAutoMove = true;
		}
	}
	// オート移動ボタンを離した時による表示の変更
	void EndPressed()
	{
		buttonSprite1.gameObject.SetActive(true);
		buttonSprite3.gameObject.SetActive(false);

		if (GameController.instance.leader != null){
			GameController.instance.leader.isAutoMove = false;
		}
	}
}
