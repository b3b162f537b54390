/*
 * Runs a single, lazily created name-entry dialog. The static Open creates it from a Resources
 * prefab if needed, sets its motion and position, shows the cost caution and opens it. The player
 * types a name, which is cut to eight characters when the field loses focus, or picks a random one
 * from MstUserName, or clears it. OK opens a confirmation dialog whose callback sends the OK
 * message to the message target and closes; Cancel closes and sends the cancel message. When the
 * close fade ends, the object is destroyed and the static reference cleared, so the next Open
 * builds a fresh one.
 */
using UnityEngine;
using System;

/// <summary>
/// 名称変更用ダイアログ
/// </summary>
public class RenameDialog : PopupDialogBase {
	
    /// <summary>
    /// The current dialog object; null means none exists and the instance getter will instantiate
    /// the prefab.
    /// </summary>
    private static GameObject _RenameDialogInstance;

	/// <summary>
	///  入力する名称の文字数最大
	/// </summary>
    private const int _InputNameLengthMax = 8;
    
    /// <summary>
    ///  キャプションラベル
    /// </summary>
    [SerializeField]
    private UILabel _CaptionLabel;
    /// <summary>
    /// 必要リソースが表示されるラベル
    /// </summary>
    [SerializeField]
    private UILabel _CautionLabel;
    /// <summary>
       ///  決定ボタン
       /// </summary>
    [SerializeField]
       private UIButton _ButtonOK;

    /// <summary>
    /// Serialized fallback message names, used when Open receives null or empty names.
    /// </summary>
    [SerializeField]
    private string _MessageOnClickOKButton;
    [SerializeField]
    private string _MessageOnClickCancelButton;

    /// <summary>
    /// 名称の入力
    /// </summary>
    [SerializeField]
    private UIInput _Input;

    /// <summary>
    /// ダイアログアンカー
    /// </summary>
    [SerializeField]
    private GameObject _DialogAnchor;

    [SerializeField]
    private GameObject _ButtonRundomName;

    [SerializeField]
    private GameObject _ButtonClear;

    /// <summary>
    /// 名称の入力テキスト表示と文字数チェックをするためだけの空オブジェクト。
    /// </summary>
    [SerializeField]
    private GameObject _WritingNameLabel;

    private string _InputName;	

	/// <summary>
	/// Message names in effect for the current opening, chosen in Begin.
	/// </summary>
	private string _CurrentMessageOnClickOKButton;
	private string _CurrentMessageOnClickCancelButton;

	public string CurrentMessageOnClickOK{
		set { _CurrentMessageOnClickOKButton = value; }
	}
	public string CurrentMessageOnClickCancel{
		set { _CurrentMessageOnClickCancelButton = value; }
	}
	public float Duration{
		set { _Duration = value; }
	}

    /// <summary>
    /// Reads the live input text, not _InputName, which is written only when truncating.
    /// </summary>
    public string InputName {
        get { return _Input.value; }
    }
    public int UseVel {
        get { return _UseVel; }
    }


    /// <summary>
    /// Replaced on the first Begin with the OK button's X from the prefab; _Biggined makes that
    /// capture happen only once.
    /// </summary>
    private float		_OriginalPositionX = 140.0f;

    /// <summary>
    ///  リソース消費数
    /// </summary>
    private int _UseVel = -1;

	/// <summary>
	/// Set in Begin; decides whether cancel sends the cancel message (true) or the OK message
	/// (false).
	/// </summary>
	private bool _CheckDialog;
    private bool _Biggined;

	/// <summary>
	/// 入力欄の初期化
	/// </summary>
    private void Start() 
    {
        _InputName = string.Empty;
        _Input.value = string.Empty;
        // Length is not limited while typing; Update cuts the value to _InputNameLengthMax
        // instead.
        _Input.characterLimit = 0;
    }

    private void Update()
    {

        // The placeholder object is shown only while the field is empty.
        if (_Input.value == string.Empty) 
        { 
         _WritingNameLabel.SetActive(true);
        }
        else
        {
 
            _WritingNameLabel.SetActive (false);

            if (!_Input.isSelected) 
            { // 入力欄が選択解除
                // Truncation waits until the field is deselected, so a ten-character entry keeps
                // its first eight characters once focus leaves.
                if (_Input.value.Length > _InputNameLengthMax) 
                {
                    _InputName = _Input.value.Substring (0, _InputNameLengthMax); 
                    _Input.value = _InputName;
                }
            }
        }
    }

	/// <summary>
	/// このダイアログを表示。
	/// </summary>
	public void BeginOpen(int useVel, float duration,GameObject messageTarget = null,string msgOnClick = "",string msgOnCancel = "") {

        _MessageTarget       = messageTarget;
        _Duration            = duration;
        _UseVel              = useVel;

		//注釈のテキストの設定
        _CautionLabel.text   = string.Empty;
        // 0 shows a free change and a positive value shows the cost; a negative value, such as the
        // default -1 of _UseVel, shows no caution.
        if (useVel == 0) {
			_CautionLabel.text = "※初回のため名前変更は無料です。";
        }
        else if (useVel > 0) {
			_CautionLabel.text = "※変更には魔石" + useVel + "個を消費します。";
        }

		Begin(true,msgOnClick,msgOnCancel);//ダイアログの開始
    }

    /// <summary>
    /// ダイアログの開始処理。
    /// </summary>
	private void Begin(bool checkDialog, string msgOnClick = null, string msgOnCancel = null){

		// Null or empty arguments fall back to the serialized names, so Open with the default ""
		// uses _MessageOnClickOKButton.
		_CurrentMessageOnClickOKButton     = msgOnClick   == null || msgOnClick   == string.Empty ? _MessageOnClickOKButton     : msgOnClick;
		_CurrentMessageOnClickCancelButton = msgOnCancel  == null || msgOnCancel  == string.Empty ? _MessageOnClickCancelButton : msgOnCancel;

        if( _Biggined == false )
        {
            _OriginalPositionX = _ButtonOK.transform.localPosition.x;
            _Biggined = true;
        }

        if (_MotionType == MotionType.ScalingV)
        {
            _DialogBeginPosition = new Vector3(0, 0, 0);
        }

        // The base BeginOpen runs before the OK button is placed. checkDialog true puts the button
        // at its prefab X, and false centres it at X = 0.
        BeginOpen();

        _CheckDialog  = checkDialog;

        if (_ButtonOK) 
        {
            Vector3 pos = _ButtonOK.transform.localPosition;
            if (checkDialog == true) 
            {
                _ButtonOK.transform.localPosition = new Vector3(_OriginalPositionX, pos.y, pos.z);
            }
            else 
            {
                _ButtonOK.transform.localPosition = new Vector3(0, pos.y, pos.z);
            }
        }
        return;
    }

	/// <summary>
	/// 画面中央座標を0とした座標でダイアログ開始の為の調整。
	/// </summary>
	/// <param name="adjust"></param>
    public void AdjustPosition(Vector3 adjust) {
        _DialogAnchor.transform.localPosition = adjust;
    }

    /// <summary>
    /// ランダムに名称を入力。
    /// </summary>
    public void OnRundomNameEntry() 
    {

        // 必須テーブルがない場合

        if (MstUserName.instance == null) 
        {
            Debug.LogWarning("！！！！！　ランダム選別用のユーザー名データがありません　！！！！！");
            return;
        }

        int DataMax = MstUserName.instance.list.Count;
        // Unity's integer Random.Range excludes the upper bound, so with 50 entries the id is
        // picked from 1 to 49.
        int randomId = UnityEngine.Random.Range(1,DataMax);
        MstUserName.Param param = MstUserName.instance.Search(randomId);

        // 見つからなければ先頭から有効なデータを探す。
        if (param == null) 
        {
            // Fallback: takes the first id from 1 upward that Search finds.
            for(int i = 1; i < DataMax; ++i)
            {
                if(MstUserName.instance.Search(i) != null)
                {
                    param = MstUserName.instance.Search(i);
                    break;
                }
            }
        }

        _Input.value =param.name;
    }
    /// <summary>
    /// 現在入力されている名称を空欄に。　
    /// </summary>
    public void OnNameClear() 
    {
        _Input.value = string.Empty;
    }

    public void OnClickEnter() 
    {
        // Ignored until the open fade has finished.
        if (IsOpened == false) 
        {
            print ("IsOpened"); 
            return;
        }

        if (string.IsNullOrEmpty (_Input.value) ) 
        {
            MessageDialogSimple.OpenOK ("確認", "名前が未入力です。",
                                         0.15f, gameObject, string.Empty);
        } 
        else 
        {
            string msg = "[882222]「" + _Input.value + "」\n\n[333333]この名前でよろしいですか?\n\n";
            if (_UseVel > 0) 
            {
                int       currentVel = Player.user.vel;
                // Shows the balance before and after, e.g. 100 held and a cost of 30 gives 100→70;
                // the balance itself is not changed here.
                int       after      = currentVel - _UseVel;
                string dialogText = "\n魔石：" + "[000000]" + currentVel + "[-]→[ff0000]" + after;
                msg += _CautionLabel.text + dialogText;
            }

            // The callback name passed here must match OnRegistRenameOK below.
            MessageDialog.Open("確認", msg, 0.15f, gameObject,"OnRegistRenameOK", string.Empty);
        }
    }
	/// <summary>
	/// リネーム登録OK時に呼び出される。
	/// </summary>
    private void OnRegistRenameOK() 
    {
        // Sends this dialog's GameObject, from which InputName and UseVel can be read, before the
        // close starts.
        if (_MessageTarget != null && _CurrentMessageOnClickOKButton != null && _CurrentMessageOnClickOKButton != "") 
        {
            _MessageTarget.SendMessage(_CurrentMessageOnClickOKButton, gameObject, SendMessageOptions.DontRequireReceiver);
        }
        BeginClose();
    }

	/// <summary>
	/// キャンセルボタン押下時に呼び出される。
	/// </summary>
    public void OnClickCancel() 
    {

        if (IsOpened == false) 
        {
            print ("IsOpened");
            return;
        }

        // The close starts before the message is sent; the object stays alive until its fade ends.
        BeginClose();	//ダイアログ終了処理

        if (_MessageTarget != null) 
        {
            string msgOnClick = null;
            if( _CheckDialog == true ){
                msgOnClick      = _CurrentMessageOnClickCancelButton;
            } 
            else {
                msgOnClick      = _CurrentMessageOnClickOKButton;
            }

            if (msgOnClick != null && msgOnClick != "") {
                _MessageTarget.SendMessage(msgOnClick, gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    protected override void OnEndFadeOut() {
        base.OnEndFadeOut();
        // After the base sends the closing message and deactivates the object, the object is
        // destroyed and the static reference cleared.
        ReleaseInstance();
    }

	//------------------------------------------------------------------

	public static RenameDialog instance {
		// Lazily creates the dialog, so any access, including the calls in Open, builds it on
		// first use.
		get{ return (_RenameDialogInstance == null) ? CreateInstance("Prefabs/RenameDialog") : _RenameDialogInstance.GetComponent<RenameDialog>(); }
	}

	public static void Open(int useVel, PopupDialogBase.MotionType motion, float duration, Vector3 adjust , GameObject messageTarget = null, string msgOnClick = "", string msgOnCancel = ""){
		instance.Motion = motion;
		// Motion and position are set before BeginOpen so the opening animation already uses them.
		instance.AdjustPosition(adjust);
		instance.BeginOpen(useVel, duration, messageTarget, msgOnClick, msgOnCancel);
	}

	private static void ReleaseInstance()
	{
		if( _RenameDialogInstance != null ){
			GameObject.Destroy(_RenameDialogInstance);
			_RenameDialogInstance = null;
		}
	}

    /// <summary>
    /// リネームダイアログ生成。
    /// </summary>
    /// <param name="prefabName">Prefab名</param>
	/// <returns>参照先のコンポーネント、nullなら失敗</returns>
	public static RenameDialog CreateInstance(string prefabName)
	{
		// Overwrites the static reference; the instance getter calls this only when the reference
		// is null.
		_RenameDialogInstance = GameObject.Instantiate(Resources.Load(prefabName)) as GameObject;
        return  _RenameDialogInstance.GetComponent<RenameDialog>();
    }
}
