/*
 * Shows a single text-input popup built from a prefab loaded from Resources. It fills in the
 * caption, description and character limit, and reports an OK press to an object the caller picks.
 * The static Open and Close go through the instance property, which creates the prefab when no
 * instance exists. The end of the fade-out destroys that object and clears the static reference,
 * so the next Open builds a fresh dialog. Cancel only closes the dialog; OK sends a message and
 * leaves the dialog open.
 */
using UnityEngine;

/// <summary>
/// 入力ダイアログ
/// </summary>
public class InputDialog : PopupDialogBase
{
	#region UnityGUI用

	/// <summary>
	/// 入力欄
	/// </summary>
	[SerializeField] private UIInput _NameInput;

	#endregion

    #region OKボタンが押された時に送られるオブジェクトとメッセージ

    /// <summary>
    /// Method name that OK sends to the message target; an empty value means no message is sent.
    /// </summary>
    [SerializeField] private string _MessageOnClickOKButton;

    #endregion

    #region Cancelボタンが押された時に送られるオブジェクトとメッセージ

	[SerializeField] private string _MessageOnClickCancelButton;

    #endregion	//! Cancelボタンが押された時に送られるオブジェクトとメッセージ

    #region タイトル自体タイトル

    /// <summary>
    /// ダイアログ自体のタイトル
    /// </summary>
    [SerializeField] private UILabel _Caption;

    #endregion

    #region ダイアログの説明

    /// <summary>
    /// ダイアログの説明
    /// </summary>
    [SerializeField] private UILabel _Desciption;

    #endregion

    #region サブ的な
    /// <summary>
    /// サブ的な
    /// </summary>
    [SerializeField] private UILabel _SubDesciption;

    #endregion

    /// <summary>
    /// Holds the instantiated prefab's GameObject, not the component; while it is null, the next
    /// read of instance loads and creates a new dialog.
    /// </summary>
    private static GameObject _Instance;

	public string MessageOnClickOKButton {
		set { _MessageOnClickOKButton = value; }
	}

	public string MessageOnClickCancelButton {
		set { _MessageOnClickCancelButton = value; }
	}

	public string InputLabel {
		get { return _NameInput.label.text; }
	}

	public UIInput InputData {
		get {
			return _NameInput;
		}
	}

	/// <summary>
	/// ダイアログを開く
	/// </summary>
	public static void Open (string caption, string discription, int characterLimit, GameObject messageTarget = null, string onClickOKMsg   = "") {
		// Because this goes through instance, Open works even when no dialog exists yet.
		instance.BeginOpen (caption, discription, characterLimit, messageTarget, onClickOKMsg);
	}

	/// <summary>
	/// ダイアログを閉じる
	/// </summary>
	public static void Close () {
		// Close also goes through instance, so calling it with no dialog present first creates one
		// and then starts closing it.
		instance.BeginClose ();
	}

	#region PopupDialogBase の実装

	protected override void OnEndFadeOut () {
		// Runs once the fade-out has finished, so the object is destroyed only after it is fully
		// hidden.
		ReleaseInstance ();
	}

	#endregion

	/// <summary>
	/// ダイアログを開く
	/// </summary>
	public void BeginOpen (string caption, string discription, int characterLimit, GameObject messageTarget = null, string onClickOKMsg	 = "")
	{	
		if (_Caption != null) {
			_Caption.text = caption;
		}
		if (_Desciption != null) {
			_Desciption.text = discription;
		}
		_NameInput.characterLimit = characterLimit;
		// A null target leaves the OK button without effect, as OnInputEnterClicked checks for it.
		_MessageTarget              = messageTarget;
		_MessageOnClickOKButton		= onClickOKMsg;
		
		BeginOpen ();
	}

    /// <summary>
    /// OKボタンのハンドラ
    /// </summary>
    public void OnInputEnterClicked ()
    {
        // OKボタンを押した合図
        if (!IsOpened) {
			return;
		}

        // The UIInput itself is the argument, so the receiver reads the entered text from it.
        // DontRequireReceiver keeps a target without that method from raising an error. The dialog
        // stays open, so closing is up to the receiver or a call to Close.
        if (_MessageTarget != null && !string.IsNullOrEmpty (_MessageOnClickOKButton)) {
        	_MessageTarget.SendMessage (_MessageOnClickOKButton,
        	                            _NameInput, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// キャンセルボタンが押された時の処理
	/// </summary>
	public void OnInputCancelClicked ()
	{
		if (!IsOpened) {
			return;
		}
		
		// Cancel sends no message; it only starts the fade-out, which ends in ReleaseInstance.
		BeginClose ();
	}



	public static InputDialog instance {
		get {
			return _Instance != null ? _Instance.GetComponent<InputDialog>() : CreateInstance ();
		}
	}
	
	
	public static void ReleaseInstance () {
		if (_Instance != null) {
			// The reference is cleared at once, so the next read of instance creates a new dialog
			// even before Unity finishes destroying this one.
			Object.Destroy (_Instance);
			_Instance = null;
		}
	}
	
	private static InputDialog CreateInstance () {
		
		// The loaded prefab is cast to GameObject after instantiation; the GameObject is stored
		// and its InputDialog component is returned.
		var prefab = Resources.Load ("Prefabs/InputDialog");
		
		_Instance = (GameObject)Object.Instantiate (prefab);
		
		return _Instance.GetComponent<InputDialog>();
	}
}
