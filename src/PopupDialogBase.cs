/*
 * Base behaviour for NGUI popups: opens and closes _DialogWindow with one of four motions while
 * fading a background widget. BeginOpen moves or scales the window into place and fades
 * _Background up to _BGFilterAlpha, and the fade's finish callback OnOpened marks the dialog as
 * open. BeginClose and BeginClosePanel act only on an open dialog: they run the motion backwards
 * and fade the background, or the whole object, to zero. OnEndFadeOut then sends the optional
 * closing message to _MessageTarget and deactivates the object; subclasses override it to destroy
 * their single instance afterwards.
 */
using UnityEngine;

/// <summary>
/// Popup dialog base.
/// </summary>
public class PopupDialogBase : MonoBehaviour {

	/// <summary>
	/// Popup springs the window in from _DialogBeginPosition, Scaling grows X and Y from zero,
	/// ScalingV grows only Y, and Motionless applies no window motion.
	/// </summary>
	public enum MotionType
	{
		Popup = 0,
		Scaling,
		ScalingV,
		Motionless,
	}

	/// <summary>
	/// ダイアログウィンドウ
	/// </summary>
	[SerializeField]
	protected GameObject	_DialogWindow;
	/// <summary>
	/// 表示時の動き種類
	/// </summary>
	[SerializeField]
	protected MotionType	_MotionType;
	/// <summary>
	/// ウィンドウ開閉時のアニメーションの速さ
	/// </summary>
	[SerializeField]
	protected float			_Duration =	0.2f;
	/// <summary>
	/// ダイアログ表示開始時のウィンドウ位置
	/// 通常の中央を０とした座標
	/// </summary>
	[SerializeField]
	protected Vector3		_DialogBeginPosition = new Vector3(0, -1200, 0);
	/// <summary>
	/// ダイアログ表示開始時のスプリングの強さ
	/// </summary>
	[SerializeField]
	protected float			_SpringBeginStrength = 15.0f;
	/// <summary>
	/// ダイアログ終了時のスプリングの強さ
	/// </summary>
	[SerializeField]
	protected float			_SpringCloseStrength = 10.0f;
	/// <summary>
	/// 背景画像
	/// </summary>
	[SerializeField]
	protected UIWidget		_Background;
	/// <summary>
	/// ダイアログが閉じられる前のバックグラウンドの不透明度
	/// </summary>
	protected float			_BGFilterAlpha       = 0.55f;
	/// <summary>
	/// ダイアログ閉じた時メッセージを飛ばしたい相手を設定を可にする
	/// </summary>
	[SerializeField]
	protected GameObject	_MessageTarget = null;
	/// <summary>
	/// 送りたいメッセージの登録
	/// </summary>
	[SerializeField]
	protected string		_MessageOnClosed = null;

	public GameObject MessageTarget{
		set{ _MessageTarget = value;	}
	}
	public string MessageOnClosed{
		set{ _MessageOnClosed = value;	}
	}

	//アニメーションの種類
	public MotionType Motion {
		set { _MotionType = value; }
	}
	/// <summary>
	/// 開始時のアニメーションフラグ
	/// </summary>
	private bool _IsBeginOpen = false;
	/// <summary>
	/// 表示完了フラグ
	/// </summary>
	private bool _IsOpened = false;

	/// <summary>
	/// True only after the open fade has finished; subclasses check it to ignore button presses
	/// during the opening animation.
	/// </summary>
	public bool IsOpened{
		get { return _IsOpened; }
	}
	/// <summary>
	/// True from BeginOpen until a close starts, so it also covers the opening animation.
	/// </summary>
	public bool IsValid{
		get { return _IsBeginOpen || _IsOpened; }
	}

	/// <summary>
	/// ダイアログの開始
	/// </summary>
	public virtual void BeginOpen() {
		_IsBeginOpen = true;
		_IsOpened    = false;

		// The background starts fully transparent, so the fade below runs from 0 up to the filter
		// alpha, e.g. 0 to 0.55 over _Duration.
		_Background.alpha = 0f;

		gameObject.SetActive(true);
		if (_MotionType == MotionType.Popup)				//ポップアップ動作時
		{	//ポップアップ動作
			_DialogWindow.transform.localPosition = _DialogBeginPosition;
			SpringPosition.Begin(_DialogWindow, Vector3.zero, _SpringBeginStrength);
		}
		else if (_MotionType == MotionType.Scaling)			//XY時
		{	//XY共に拡縮(小さい状態から表示
			_DialogWindow.transform.localScale		=	Vector3.zero;

			TweenScale.Begin(_DialogWindow, _Duration, Vector3.one);
		}
		else if (_MotionType == MotionType.ScalingV)		//Y時
		{	//Y軸拡縮
			// ScalingV starts at 5% height rather than zero.
			_DialogWindow.transform.localScale		=	new Vector3(1.0f,0.05f,1.0f);

			TweenScale.Begin(_DialogWindow, _Duration, new Vector3(1.0f,1.0f,1.0f));
		}




		// Motionless skips every tween and counts as opened at once, so the background is set
		// straight to the filter alpha.
		if (_MotionType == MotionType.Motionless) {
			_Background.alpha = _BGFilterAlpha;
			OnOpened();
		}
		else {
			//UIPanelの透明度を1に
			UIPanel uiPanel = this.gameObject.GetComponent<UIPanel>();
			// BeginClosePanel fades this whole object's alpha to zero, so it is put back to 1 here
			// before the next opening.
			if(uiPanel!=null) uiPanel.alpha = 1.0f;

			//BGフィルタに対して動作
			TweenAlpha alphaFilter = TweenAlpha.Begin(_Background.gameObject, _Duration, _BGFilterAlpha);
			// NGUI calls OnOpened by name on this object when the fade finishes; renaming OnOpened
			// would leave the dialog never marked as opened.
			alphaFilter.eventReceiver = gameObject;
			alphaFilter.callWhenFinished = "OnOpened";
		}
	}
	/// <summary>
	/// Raises the opened event.
	/// TweenAlpha側から呼び出される
	/// </summary>
	private void OnOpened() {
		_IsBeginOpen = false;
		_IsOpened    = true;
	}

	/// <summary>
	/// ダイアログの停止
	/// </summary>
	public virtual void BeginClose() {
		// A close during the opening animation is ignored because _IsOpened is still false; the
		// same check blocks a second close.
		if (_IsOpened == false) {
			return;
		}
		_IsOpened = false;

		if (_MotionType == MotionType.Popup)			//ポップアップ動作時
		{	//ポップアップ動作
			_DialogWindow.transform.localPosition = Vector3.zero;
			SpringPosition.Begin(_DialogWindow, _DialogBeginPosition, _SpringCloseStrength);
		}
		else if (_MotionType == MotionType.Scaling)			//XY時
		{	//XY軸拡縮
			_DialogWindow.transform.localScale	= Vector3.one;
			TweenScale.Begin(_DialogWindow, _Duration, Vector3.zero);
		}
		else if (_MotionType == MotionType.ScalingV)		//Y時
		{	//Y軸拡縮
			_DialogWindow.transform.localScale	= Vector3.one;
			TweenScale.Begin(_DialogWindow, _Duration, new Vector3(1.0f, 0.0f, 1.0f));
		}


		// The fade lasts 0.1 seconds longer than the scale tweens, e.g. 0.3 seconds for a duration
		// of 0.2, so OnEndFadeOut runs after the scaling has finished.
		TweenAlpha alpha = TweenAlpha.Begin(_Background.gameObject, _Duration + 0.1f, 0f);
		alpha.eventReceiver = gameObject;
		alpha.callWhenFinished = "OnEndFadeOut";
	}

	/// <summary>
	/// TweenAlpha.callWhenFinishedを、非Widget用のアニメーションに差し替えたBeginClose
	/// </summary>
	public virtual void BeginClosePanel() {
		if (_IsOpened == false) {
			return;
		}
		_IsOpened = false;

		if (_MotionType == MotionType.Popup)			//ポップアップ動作時
		{	//ポップアップ動作
			_DialogWindow.transform.localPosition = Vector3.zero;
			SpringPosition.Begin(_DialogWindow, _DialogBeginPosition, _SpringCloseStrength);
		}
		else if (_MotionType == MotionType.Scaling)			//XY時
		{	//XY軸拡縮
			_DialogWindow.transform.localScale	= Vector3.one;
			TweenScale.Begin(_DialogWindow, _Duration, Vector3.zero);
		}
		else if (_MotionType == MotionType.ScalingV)		//Y時
		{	//Y軸拡縮
			_DialogWindow.transform.localScale	= Vector3.one;
			TweenScale.Begin(_DialogWindow, _Duration, new Vector3(1.0f, 0.0f, 1.0f));
		}
		
		// Unlike BeginClose, this fades this object itself rather than only the background, so
		// every widget under it fades out.
		TweenAlpha alpha = TweenAlpha.Begin(this.gameObject, _Duration + 0.1f, 0f);
		alpha.eventReceiver = gameObject;
		alpha.callWhenFinished = "OnEndFadeOut";

	}
	
	protected virtual void OnEndFadeOut() {
		// Needs both a target and a nonempty method name; the dialog's own GameObject is passed as
		// the argument.
		if (_MessageTarget != null && _MessageOnClosed != "" && _MessageOnClosed != null) {
			_MessageTarget.SendMessage(_MessageOnClosed, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		// Deactivation comes after the message, so the receiver still finds the dialog object
		// active.
		gameObject.SetActive(false);
	}


}
