/*
 * Runs the login bonus screen as a state machine. OpenView stores the bonus data and enters
 * Initialize. Update moves to Loading once UnitFactory and UnitDatabase exist, which creates the
 * princess model and opens the daily view. When both that model and the daily view's model report
 * loaded, the background fades and OnFadeInComplete enters FadeInComplete. From there, taps
 * (OnTapScreen) and 0.5 s Invoke timers (OnStateWaitEnd) step through opening the box, the daily
 * result, then each special bonus and its pickup, until Close calls CloseView.
 */
using System;
using UnityEngine;

public class LoginBonusController : MonoBehaviour
{
	/// <summary>
	/// ログインボーナス画面の開く条件のチェック
	/// </summary>
	/// <returns>開く場合は true</returns>
	public static bool UpdateCheck()
	{
		//条件に『チュートリアルをクリアしている』を追加する
		bool tutorialEnd =  Player.offline ? false : PlayerManager.IsStageCleared(10003);
		if( !tutorialEnd ) {
			print("チュートリアルクリアしてません");
			return false;
		}
		// Only after the tutorial check passes does the result come from the saved last-update
		// check.
		return TempSavaDataManager.CheckLoginBonusLastupdate();
	}

	/// <summary>
	/// ChangeState runs actions only for some states. None, FadeInComplete, BoxOpened,
	/// LimitedPickupView and LimitedEnd are only recorded, and the tap and timer handlers decide
	/// what, if anything, follows them.
	/// </summary>
	public enum State
	{
		None,
		Initialize,
		Loading,
		FadeInComplete,
		BoxOpenWait,
		BoxOpening,
		BoxOpened,
		DailyResult,
		LimitedWait,
		LimitedView,
		LimitedPickupWait,
        LimitedPickupView,
        LimitedEnd,
        Close,
    }

	#region serialize properties

	[SerializeField] private LoginBonusDailyView _DailyView;
	[SerializeField] private LoginBonusLimitedView _LimitedView;
	[SerializeField] private UISpriteIndirect _BGFilter;
	[SerializeField] private GameObject _LoadingUI;
	[SerializeField] private GameObject _PrincessModelRoot;

	[SerializeField] private SEAudioClip _SEGetBonus;
	[SerializeField] private SEAudioClip _SEBoxOpen;
	[SerializeField] private SEAudioClip _SEStamp;
	[SerializeField] private VoiceAudioClip _Voice_HIME;

	#endregion

	private GameObject _PrincessModel;
	private UnitController _Unit;
	/// <summary>
	/// This is set once the princess model is in place. Both this flag and the daily view's flag
	/// must be true before the fade-in starts.
	/// </summary>
	private bool _IsLoadComplete;
	/// <summary>
	/// Index in SpecialBonus of the special bonus on screen. OpenView resets it and LoopOrEnd
	/// advances it.
	/// </summary>
	private int _LimitedIndex;
	private LoginBonusInfo _LoginBonus = new LoginBonusInfo();
	private State _State;
	/// <summary>
	/// This object receives OnCloseLoginBonus when the screen closes, and it stays null until
	/// OpenView runs.
	/// </summary>
	private GameObject _MessageOwner = null;

	public bool IsLoadComplete
	{
		get
		{
			return this._IsLoadComplete;
		}
	}
	
	#region クローム

	/// <summary>
	/// ロード処理中の黒背景を出す
	/// </summary>
	public void InitLoadingView()
	{
		this.gameObject.SetActive( true );
		
		// Full opacity hides the screen until OnLoadingCompleteCheck fades the filter out.
		this._BGFilter.alpha = 1f;
		this._BGFilter.gameObject.SetActive( true );

		this._LoadingUI.gameObject.SetActive( true );
	}

	public void OpenView( GameObject owner, LoginBonus login ) 
	{
		this._LimitedIndex = 0;
		
		//_BGFilter
		this._BGFilter.alpha = 1f;
		this._BGFilter.gameObject.SetActive(true);

		this._MessageOwner = owner;
		this._LoginBonus.Set(login);
		// Initialize only closes the limited view, and the move to loading waits for Update.
		this.ChangeState(State.Initialize);
		// The daily view raises this event when its fairy model is in place, which is one of the
		// two conditions that OnLoadingCompleteCheck tests.
		this._DailyView.OnLoadingComplete += this.OnLoadingCompleteCheck;
		
		this.gameObject.SetActive(true);
	}

	public void CloseView()
	{
		// Release runs before the owner is told, so the models and boxes are already destroyed or
		// marked for destruction when the owner reacts.
		this.ReleaseObject();
		
		// メソッド呼び出し順序上nullチェック要
		if ( this._MessageOwner != null){
			this._MessageOwner.SendMessage( "OnCloseLoginBonus", SendMessageOptions.DontRequireReceiver );
		}
		// Every object under the object tagged Background2D that defines ReInit gets the message.
		GameObject.FindGameObjectWithTag( "Background2D" ).BroadcastMessage( "ReInit", SendMessageOptions.DontRequireReceiver );

		this._LoadingUI.gameObject.SetActive( false );
		this.gameObject.SetActive( false );
	}

	public void ReleaseObject()
	{
		// _IsLoadComplete is reset only when a princess model was present, but both views are
		// released either way.
		if (this._PrincessModel != null)
		{
			UnityEngine.Object.Destroy(this._PrincessModel);
			this._PrincessModel = null;
			this._IsLoadComplete = false;
		}
		this._DailyView.Release();
		this._LimitedView.Release();
	}

	/// <summary>
	/// ロード完了チェック
	/// </summary>
	private void OnLoadingCompleteCheck()
	{
		// Both load callbacks reach this check, so whichever model finishes last starts the fade,
		// and the earlier call does nothing.
		if (IsLoadComplete && _DailyView.IsLoadComplete)
		{
			// The filter fades from its current alpha to 0.01 over 0.35 s, and then NGUI calls
			// OnFadeInComplete on this object by name.
			var tween = TweenAlpha.Begin(_BGFilter.gameObject, 0.35f, 0.01f);
			tween.eventReceiver = gameObject;
			tween.callWhenFinished = "OnFadeInComplete";
		}
	}
	#endregion

	#region event

	private void OnLoadPrincessModel(UnitController uc)
	{
		// A null controller leaves the load flag false, so the fade-in never starts.
		if (uc != null)
		{
			this._PrincessModel = uc.gameObject;
			this._PrincessModel.transform.parent = this._PrincessModelRoot.transform;
			this._PrincessModel.transform.localPosition = Vector3.zero;
			this._PrincessModel.transform.localScale = Vector3.one;
			this._PrincessModel.transform.localRotation = Quaternion.identity;
			this._Unit = uc;
			uc.anim.Play(Util.ClipName(uc.normalMotion.idle));
			// Children get ReInit only after the model is attached under _PrincessModelRoot.
			this.gameObject.BroadcastMessage("ReInit", SendMessageOptions.DontRequireReceiver);
			this._IsLoadComplete = true;
			
			OnLoadingCompleteCheck();
		}
	}

	void OnFadeInComplete()
	{
		print("+++++ OnFadeInComplete");
		ChangeState(State.FadeInComplete);
	}

	private void OnDestroy()
	{
		this.ReleaseObject();
	}

	#endregion

	#region ステート
	/// <summary>
	/// 状態を切り替える
	/// </summary>
	/// <param name="state">次の状態</param>
	private void ChangeState(State state)
	{
		// Actions run before the new state is stored, so anything called from here, such as
		// CloseView, still sees the previous _State.
		if (state == State.Initialize)
		{
			this._LimitedView.Close();
		}
		else if (state == State.Loading)
		{
			if( !this._LoadingUI.activeSelf ) {
				this._LoadingUI.gameObject.SetActive( true );
			}
			// プリンセスモデルの生成
			Avatar avatar = new Avatar();
			avatar.Add(101620, 1, AvatarType.Whole);
			// The preview unit is created with one whole-body avatar part, and OnLoadPrincessModel
			// receives it when it is ready.
			UnitFactory.instance.CreateUnitForPreview(40005, Vector3.zero, Quaternion.identity, true, null, avatar, OnLoadPrincessModel);

			// 通常報酬の報酬画面
			this._DailyView.Open(this._LoginBonus.DailyBonus);
		}
		else if (state == State.BoxOpenWait)
		{
			// This uses _Unit, which OnLoadPrincessModel sets. BoxOpenWait is reached only after
			// the fade, and the fade waits for that model.
			this._Unit.anim.CrossFade(Util.ClipName(this._Unit.normalMotion.celebration));

			this._LoadingUI.gameObject.SetActive( false );
        }
		else if (state == State.BoxOpening)
		{
			this._DailyView.OpenBox();
			this._SEBoxOpen.Play();
			this._SEGetBonus.Play();
		}
		else if (state == State.DailyResult)
		{
			this._DailyView.OpenResultWindow();
		}
		else if (state == State.LimitedWait)
		{
			// The 0.5 s timer makes OnStateWaitEnd move LimitedWait to LimitedView and play the
			// stamp sound.
			Invoke("OnStateWaitEnd", 0.5f);
			this._DailyView.Close();
			// Callers enter LimitedWait only when SpecialBonus has an entry at _LimitedIndex: the
			// daily-result tap checks Count > 0 with index 0, and LoopOrEnd checks Count > index.
			this._LimitedView.Open(this._LoginBonus.SpecialBonus[this._LimitedIndex]);
		}
		else if (state == State.LimitedView)
		{
			// LimitedView closes the daily view again, and the limited view opened in LimitedWait
			// stays up.
			this._DailyView.Close();
		}
		else if (state == State.LimitedPickupWait)
		{
			// After 0.5 s OnStateWaitEnd moves this to LimitedPickupView with the stamp sound.
			Invoke("OnStateWaitEnd", 0.5f);
			this._DailyView.Close();
			this._LimitedView.OpenPickup(this._LoginBonus.SpecialBonus[this._LimitedIndex]);
		}
		else if ( state == State.Close )
		{
			CloseView();
		}
		
		this._State = state;
		print("change state : " + this._State);
	}

	void Update()
	{
		// Update waits in Initialize until both singletons exist, and because the state then
		// changes, Loading is entered once.
		if (this._State == State.Initialize && UnitFactory.instance != null && UnitDatabase.instance != null)
		{
			ChangeState(State.Loading);
		}
	}

	/// <summary>
	/// 特定ステート中にInvoke でEnd判定文字列が流れてくるので、ここで次のステートに進行する
	/// </summary>
	void OnStateWaitEnd()
	{
		// The timers chain BoxOpenWait to BoxOpening to BoxOpened to DailyResult, 0.5 s apart,
		// starting from the tap in FadeInComplete. Any state not listed here is ignored, so a
		// timer that fires after a tap has moved the state does nothing.
		if (this._State == State.BoxOpenWait)
		{
			ChangeState(State.BoxOpening);
			Invoke("OnStateWaitEnd", 0.5f);
		}
		else if (_State == State.BoxOpening)
		{
			ChangeState(State.BoxOpened);
            Invoke("OnStateWaitEnd", 0.5f);
        }
		else if (_State == State.BoxOpened)
		{
			ChangeState(State.DailyResult);
		}
		else if (_State == State.LimitedWait)
		{
			_SEStamp.Play ();
			ChangeState(State.LimitedView);
		}
		else if (_State == State.LimitedPickupWait)
		{
			_SEStamp.Play ();
			ChangeState(State.LimitedPickupView);
		}
		else if (_State == State.LimitedPickupView)
		{
			_SEStamp.Play ();
			ChangeState(State.LimitedEnd);
		}
	}
	#endregion

	#region タップ・次へ

	/// <summary>
	/// タップで次へ
	/// </summary>
	public void OnTapScreen()
	{
		// FadeInComplete is the first state that accepts taps, and taps in earlier states are
		// ignored.
		if (_State == State.FadeInComplete)
		{
			ChangeState(State.BoxOpenWait);
			Invoke("OnStateWaitEnd", 0.5f);
			_Voice_HIME.Play();
		} 
		else if (_State == State.BoxOpening || _State == State.BoxOpened ) 
		{
			// A tap during the box animation skips straight to the result. The pending timer then
			// finds DailyResult and does nothing.
			ChangeState(State.DailyResult);
		}
		else if (_State == State.DailyResult)
		{
			// When there are no special bonuses, a tap on the daily result closes the screen.
			if (this._LoginBonus.SpecialBonus != null && this._LoginBonus.SpecialBonus.Count > 0 )
			{
				ChangeState(State.LimitedWait);
			}
			else
			{
				ChangeState(State.Close);
			}
		}
		else if (_State == State.LimitedView)
		{
			// If the master list has a pickup entry beyond this bonus's day, the pickup step is
			// shown. Otherwise the screen moves to the next special bonus or closes.
			MstLoginSpecialBonusList.Param nextPickup =  this._LoginBonus.SpecialBonus[this._LimitedIndex].GetNextPickup();
			if (nextPickup != null && nextPickup.loginBonusNum > 0)
			{
				ChangeState(State.LimitedPickupWait);
			}
			else
			{
				LoopOrEnd();
			}
		}
		else if (_State == State.LimitedPickupView)
		{
			LoopOrEnd();
		}
	}

	/// <summary>
	/// リミテッドボーナスが残っていればループ、残ってなければ閉じる
	/// </summary>
	private void LoopOrEnd()
	{
		// For example, with two special bonuses, index 0 becomes 1 and LimitedWait shows the
		// second bonus. The next call makes it 2, which is not less than Count, so the screen
		// closes.
		_LimitedIndex += 1;
		if (this._LoginBonus.SpecialBonus.Count > this._LimitedIndex && 
            this._LoginBonus.SpecialBonus.Count > this._LimitedIndex &&
            this._LoginBonus.SpecialBonus[this._LimitedIndex] != null)
		{
			ChangeState(State.LimitedWait);
		}
		else
		{
			ChangeState(State.Close);
		}
	}
	#endregion
}
