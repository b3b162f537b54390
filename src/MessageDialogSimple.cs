/*
 * Follows the same popup flow as MessageDialog, but shows the message text unchanged, with no
 * colour prefix or scroll reset, and lets the caller recolour it. OpenOK screens error texts in
 * three steps: a maintenance code, then a 610 code, then a server exception text. The 610 case
 * becomes a two-button purchase prompt whose OK opens the shop; the first and last cases route OK
 * to BackTitle. Presses reach the target by SendMessage with the dialog's GameObject, and the
 * single instance is destroyed after fade-out.
 */
using UnityEngine;

public class MessageDialogSimple : PopupDialogBase {
	[SerializeField] UILabel			_CaptionLabel;
	[SerializeField] UILabel			_MessageLabel;
	[SerializeField] UIButton			_ButtonOK;
	[SerializeField] UIButton			_ButtonCancel;
	
	[SerializeField] string				_MessageOnClickOKButton;
	[SerializeField] string				_MessageOnClickCancelButton;
	
	/// <summary>
	/// Resolved on each opening from Begin's arguments, falling back to the serialized names when
	/// those are null or empty.
	/// </summary>
	string  _CurrentMessageOnClickOKButton = null;
	string  _CurrentMessageOnClickCancelButton = null;
	
	bool	_CheckDialog;
	
	/// <summary>
	/// The prefab's OK button x, captured once per instance so the OK-only form can centre the
	/// button and the two-button form can restore it.
	/// </summary>
	float	_OriginalPositionX 	= 140;
	bool	_Biggined 			= false;
	
	public string	CurrentMessageOnClickOK     { set { _CurrentMessageOnClickOKButton     = value; } }
	public string	CurrentMessageOnClickCancel { set { _CurrentMessageOnClickCancelButton = value; } }
	public float	Duration					{ set { _Duration = value;						} }
	
	/// OKだけのダイアログ
	public void BeginOpenOK(string caption, string message, float duration = 0.2f, GameObject messageTarget = null, string msgOnClick = "")
	{
		_MessageTarget = messageTarget;
		_Duration = duration;
		Begin(caption, message, false, msgOnClick);
	}

	/// キャンセルボタン付きのダイアログ
	public void BeginOpen(string caption, string message, float duration, GameObject messageTarget = null, string msgOnClick = "", string msgOnCancel = "")
	{
		_MessageTarget = messageTarget;
		_Duration = duration;
		Begin(caption, message, true, msgOnClick, msgOnCancel);
	}

	/// ダイアログ開始
	void Begin(string caption, string message, bool checkDialog, string msgOnClick = null, string msgOnCancel = null)
	{
		//コールバックメッセージ保存
		_CurrentMessageOnClickOKButton     = (!string.IsNullOrEmpty(msgOnClick))?   msgOnClick:     _MessageOnClickOKButton;
		_CurrentMessageOnClickCancelButton = (!string.IsNullOrEmpty(msgOnCancel))? msgOnCancel: _MessageOnClickCancelButton;
		
		//縦方向へのモーションの場合は、初期位置へ
		if(_MotionType == MotionType.ScalingV) 
		{
			_DialogBeginPosition = new Vector3(0, 0, 0);
		}
		if(_Biggined == false)
		{
			_OriginalPositionX = _ButtonOK.transform.localPosition.x;
			_Biggined = true;
		}
		BeginOpen();
		
		_CheckDialog = checkDialog;
		_CaptionLabel.text = caption;
		// No colour tag is prepended here, so the label's own colour, as set by SetTextColor,
		// applies.
		_MessageLabel.text = message;
		
		if(_ButtonCancel)
		{
			_ButtonCancel.gameObject.SetActive(checkDialog);
		}
		if(_ButtonOK)
		{
			Vector3 position = _ButtonOK.transform.localPosition;
			if(checkDialog)
			{
				_ButtonOK.transform.localPosition = new Vector3(_OriginalPositionX, position.y, position.z);
			}
			else
			{
				_ButtonOK.transform.localPosition = new Vector3(0, position.y, position.z);
			}
		}
	}
	
	public void SetTextColor(Color new_color)
	{
		// Begin never resets the colour, so it persists across openings until the instance is
		// destroyed and rebuilt from the prefab.
		_MessageLabel.color = new_color;
	}
	
	/// OKボタンが押された時
	public void OnClickOKButton()
	{
		if(IsOpened == false) 
		{
			print("IsOpened");

			return;
		}
		
		//ダイアログクローズ
		BeginClose();
		
		// The callback is sent after closing starts; the object is destroyed only when the
		// fade-out ends.
		if(_MessageTarget != null) 
		{
			if(!string.IsNullOrEmpty(_CurrentMessageOnClickOKButton)) 
			{
				_MessageTarget.SendMessage(_CurrentMessageOnClickOKButton, gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// キャンセルボタンが押された時
	public void OnClickCancelButton()
	{
		if(IsOpened == false) 
		{
			print("IsOpened");
			return;
		}
		
		//ダイアログクローズ
		BeginClose();
		
		if(_MessageTarget != null) 
		{
			string msg = null;
			
			// An OK-only dialog sends its OK callback on cancel as well.
			if(_CheckDialog) msg = _CurrentMessageOnClickCancelButton;
			else msg = _CurrentMessageOnClickOKButton;
			
			if(!string.IsNullOrEmpty(msg)) 
			{
				_MessageTarget.SendMessage(msg, gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	//シーンチェンジをするタイミングでSEをならないように、インスタンスは破棄させます。
	protected override void OnEndFadeOut()
	{
		base.OnEndFadeOut();
		ReleaseInstance();
	}
	
	static GameObject _Instance;
	public static MessageDialogSimple instance
	{
		get
		{ 
			// Lazily instantiates Prefabs/MessageDialogSimple from Resources when no copy exists.
			return (_Instance != null)? _Instance.GetComponent<MessageDialogSimple>(): CreateInstance("Prefabs/" + typeof(MessageDialogSimple).Name); 
		}
	}

	//--------------------------------------------
	// static method
	//--------------------------------------------
	
	public static void OpenOK(string caption, string message, float duration = 0.2f, GameObject messageTarget = null, string msgOnClick = "")
	{
		Debug.Log("DialogMsg[ " + message + " ]");
		
		if(message.IndexOf("エラー") >= 0 || caption.IndexOf("エラー") >= 0)
		{
			// The checks run in order: maintenance, then 610, then java. A text holding both 600
			// and 610 is therefore treated as maintenance.
			if(MaintenanceCodeCheck(message)) 
			{
				message = "ただいまメンテナンス中です。\n詳しい情報は公式サイトを御覧ください。";
				caption = "メンテナンス";
				instance.BeginOpenOK(caption, message, duration, instance.gameObject, "BackTitle");
				return;
			}
			else if(GachaErrorCodeCheck(message)) 
			{
				//-- Set stone purchase confirmation
				message = "魔石が不足しています。\n購入しますか？";
				// Two-button form aimed at this dialog, where OK calls CallBack_StoneBuy. No
				// cancel name is passed, so cancel falls back to the serialized
				// _MessageOnClickCancelButton.
				instance.BeginOpen(caption, message, duration, instance.gameObject, "CallBack_StoneBuy");
				return;
			}
			else if(ErrorCodeCheck(message)) 
			{
				// Error word 10000 replaces the server text, followed by a notice about returning
				// to the title.
				message = MstErrorWord.instance.Search(10000).word + "\nタイトルに戻ります。";
				instance.BeginOpenOK(caption, message, duration, instance.gameObject, "BackTitle");
				return;
			}
			
		}
		
		instance.BeginOpenOK(caption, message, duration, messageTarget, msgOnClick);

	}

	public static void Open(string caption, string message, float duration, GameObject messageTarget = null, string msgOnClick = "", string msgOnCancel = "")
	{
		// Unlike MessageDialog.Open, this form neither logs nor screens the text.
		instance.BeginOpen(caption, message, duration, messageTarget, msgOnClick, msgOnCancel);
	}

	//インスタンスの解放
	static void ReleaseInstance()
	{
		if(_Instance != null) 
		{
			GameObject.Destroy(_Instance); 
			_Instance = null;
		}
	}

	//Prefabのリソースからインスタンス生成
	public static MessageDialogSimple CreateInstance(string prefabName)
	{
		_Instance = GameObject.Instantiate(Resources.Load(prefabName)) as GameObject;
		return _Instance.GetComponent<MessageDialogSimple>();
	}
	
	//サーバーから返ってくるエラークリエイター
	public static bool ErrorCodeCheck(string msg)
	{
		if(msg.IndexOf("java.") >= 0)
		{
			return true;
		}
		
		return false;
	}
	
	//メンテナンスェックコードクリエイター
	public static bool MaintenanceCodeCheck(string msg)
	{
		// Matches 600 anywhere, including inside longer numbers.
		if(msg.IndexOf("600") >= 0)
		{
			return true;
		}
		
		return false;
	}
	
	//タイトルへ戻る　エラーコードメッセージ時
	public void BackTitle()
	{
		if(Application.loadedLevelName == "Title")						{ return; }
		WaitingAnimation.instance.SetConnecting(true);
		SceneFade.instance.ChangeScene("Title");
	}

	// 魔石確認処理
	public static bool GachaErrorCodeCheck(string msg)
	{
		// Matches 610 anywhere, including inside longer numbers; msg must not be null.
		if(msg.IndexOf("610") >= 0)
		{
			return true;
		}
		
		return false;
	}
	
	//魔石確認時
	public void CallBack_StoneBuy()
	{
		Debug.Log("CallBack_StoneBuy");
		// Opens the shop dialog with a null argument; by now this popup has already started
		// closing in OnClickOKButton.
		ShopDialog.CreateDialog(null);
	}
}
