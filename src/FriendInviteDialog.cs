/*
 * Displays the player's own invite code and lets them enter someone else's, posting it to the
 * server and showing the reward in a message box. Open activates the object and plays the scale
 * tween forward; Close plays it backward, and Update deactivates the object once the tween has
 * stopped while _IsOpen is false. The input dialog reports back by SendMessage to
 * OnFriendInviteCodeEnter, which is how that private method is reached.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendInviteDialog : MonoBehaviour {
	/// <summary>
	/// Passed to InputDialog as the input length limit.
	/// </summary>
	const int _CodeMax = 16;			// 招待コードの長さ最大.
	
	private string _MyInviteCode;		// 自分のコード.
	
	public UILabel _MyInviteCode_Label;	// 自分の招待コードのラベル.
	
	public GameObject _Button_InviteCodeInput;	// 招待コードボタン.
	
	public TweenScale _TweenScaleTarget;// 招待ダイアログのウィンドウ.
	
	private bool _IsOpen = false;
	
	void Start () {
	
	}
	
	void Update () {
	
		//招待コードはUI_Labelで表示
		_MyInviteCode_Label.text = _MyInviteCode;	// 自分の招待コード.

		// 自分の招待コードのラベルにUIInputがついていたら.
		if( _MyInviteCode_Label.GetComponent<UIInput>() != null ){

			UIInput uiInput = _MyInviteCode_Label.GetComponent<UIInput>();

			// When the label carries a UIInput, its value and savedAs are rewritten every frame,
			// so any edit is replaced on the next frame.
			uiInput.value = _MyInviteCode;
			uiInput.savedAs = _MyInviteCode;
		}

		// アニメーションが再生中かを調べる.
		if( _TweenScaleTarget.enabled == true ) return;

		// 開いていない場合は非アクティブに.
		if( _IsOpen == false ){

			// Deactivating also stops Update, so this runs once after the closing tween ends.
			gameObject.SetActive(false);
			return;
		}
	}
		
	public void Open(){
		
		//招待ボタンを表示
		gameObject.SetActive(true);
		
		//ウィンドウを開く
		_IsOpen = true;
		
		//ウィンドウのアニメーションを再生
		_TweenScaleTarget.PlayForward();
		
	}
	
	public void Close(){
		
		//招待ボタンを非表示
		if( _IsOpen == true ){

			//ウィンドウを閉じる
			_IsOpen = false;
			
			//ウィンドウのアニメーションを再生
			_TweenScaleTarget.PlayReverse();
		}
	}

	//自分の招待コード・スタミナ使用値・スタミナ回復値を受け取る
	public void SetMyInviteData(string _my_code, int _receive/*スタミナ回復値*/, int _invite/*スタミナ使用値*/){
		_MyInviteCode = _my_code;
		_MyInviteCode_Label.text = _MyInviteCode;
	}
	
	//招待コード入力ダイアログの表示
	public void Open_InputDialog(){
		
		Debug.Log("Open_InputDialog()");
		
		// The last two arguments route the result back by name to this object's
		// OnFriendInviteCodeEnter.
		InputDialog.Open("招待コードを入力してください" ,
							string.Empty,
							_CodeMax,
							gameObject,	// FriendInviteDialog_Menuの
							"OnFriendInviteCodeEnter"	// OnFriendInviteCodeEnterに戻ってくる
							);
	}
	
	//コード入力のクリック後
	private void OnFriendInviteCodeEnter(UIInput input){
		
		// The text is read from the input's label.
		string _inputText = input.label.text;
		
		Debug.Log("入力した招待コード:" + _inputText);
		
		//InputDialogを閉じる
		InputDialog.Close();
		
		//入力チェック結果.
		if(string.IsNullOrEmpty(_inputText)){

			//エラーオープン
			MessageDialogSimple.OpenOK("エラー", 
										"招待コードが入力されていません。", 
										 0.15f, 
										gameObject,	// 受け取るViewのgameObject
										string.Empty);	// 受け取るView
			
		} else {
			MenuNetworkManager.PostFriendInviteInput(_inputText, gameObject, 
				(res) => {	// 応答を受け取ったら.
					// エラーあり.
					if( res.errmsg != string.Empty ){
						// On error only a log line is written and no dialog is shown.
						Debug.Log("エラー:" + res.errmsg);
						return;
					}

					// Message 10023 is filled with the reward item's name and amount through the
					// ItemName and Amount keys.
					int _messageId = 10023;
					string _messageTitle = MessageManager.GetTitle(_messageId);
					Dictionary<string, string> _params = new Dictionary<string, string>();
					_params.Add("ItemName", res.invite_item.name);
					_params.Add("Amount", res.invite_item.amount.ToString());
					string _messageText = MessageManager.GetMessage(_messageId, _params);

					//結果ダイアログの表示
					MessageDialogSimple.OpenOK(_messageTitle, 
												_messageText,
												0.15f, 
												gameObject,	// 受け取るViewのgameObject
												string.Empty);	// 受け取るView
					}
				);

		}

	}
	
	public void Update_MyInviteCode(){
	}
	
}
