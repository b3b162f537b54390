/*
 * Copies the text from a UIInput into a UILabel each frame, with _DefaultMessage standing in for
 * empty input and _CharcterLimit shortening long input. With Now, the label follows the input
 * live. With InputClose, the label keeps the last committed text while the input is focused. With
 * NoInput, the label is never changed. Missing references suspend work until both are set, either
 * in the inspector or through Setting.
 */
using UnityEngine;

public class UIInputSupporter : MonoBehaviour {
	
	//入力状況にテキストスケールを追従いたします。
	public enum InputTiming{
		NoInput,
		Now,
		InputClose,
	}
	
	[SerializeField]
	private	UIInput			_UIinput;			//取得するインプット
	[SerializeField]
	private	UILabel			_TargetLabel;		//映したいテキスト。テキストボックスをインプットに
	[SerializeField]
	private	InputTiming		_ViewTiming;	//表示制御を行うポタン
	[SerializeField]
	private int				_CharcterLimit;	//とりあえず。。入力文字数を制限したい時に。（最大入力時-5　くらいで）
	
	// エラー回避用強制的な出力文字
	public	string			_DefaultMessage;
	
	private string			_NowInput;
	private bool			_IsPlay;
	private string			_Old_LabelData;//表示変更をおこるまでの時間稼ぎ
	
	// Use this for initialization
	void Start () {
		_IsPlay = true;
		#region エラー回避
		if(_UIinput == null)
		{
			Debug.LogError("UIInputが未設定");
			_IsPlay = false;
			return;
		}
		if(_TargetLabel == null)
		{
			Debug.LogError("UILabelが未設定");
			_IsPlay = false;
			return;
		}
		#endregion
		
		
		//テキストの制限はしない
		_UIinput.characterLimit = 0;
		// The label's starting text is what GetAfterText returns until input is committed.
		_Old_LabelData = _TargetLabel.text;
	}
	
	// Update is called once per frame
	void Update () {
		//準備ができていなかったら
		if(!_IsPlay)
		{
			//再開できるかチェック
			_IsPlay = CheckInputSetting();
			return;
		}
	
		//インプットデータ取得
		SetInputData();
		//インプットデータになんかする
		SetView();
	}
	
	//インプットとラベルの確認
	private bool CheckInputSetting()
	{
		if(_UIinput == null)
		{
			Debug.LogError("UIInputが未設定");
			return false;
		}
		if(_TargetLabel == null)
		{
			Debug.LogError("UILabelが未設定");
			return false;
		}
		return true;
	}
	
	//テキストインプットデータを取り込みなんかする
	private void SetInputData()
	{
		_NowInput = _UIinput.value;
		//文字数をチェック、何も入力されていない事を考慮
		if(_UIinput.value.Length == 0)
		{
			_NowInput = _DefaultMessage;
		}
		else
		{
			// Returning here keeps the whole input, since a limit of zero means no cut.
			if(_CharcterLimit == 0)	return;
			//予め制限を決めておく
			if(_UIinput.value.Length > _CharcterLimit)
			{
				_NowInput = _UIinput.value.Substring(0,_CharcterLimit);	
			}
		}
	}
	
	//表示制御
	private void SetView()
	{
		switch(_ViewTiming)
		{
			case InputTiming.Now:
				_TargetLabel.text	= _NowInput;
				_Old_LabelData		= _NowInput;
				break;
			case InputTiming.InputClose:
				//入力がされてなければ代入する
				if(_UIinput.isSelected == false)
				{
					_TargetLabel.text = _NowInput;
					_Old_LabelData = _NowInput;
				}else{
					//されていない場合は古い情報を表示
					_TargetLabel.text = _Old_LabelData;
				}
				break;
		}
	}
	//外から変更して確認するようにの設定。設定途中で確認できるようにしている
	public void Setting(UIInput _input ,UILabel _targetLabel , InputTiming _nowview = InputTiming.Now ){
		_UIinput = _input;	
		_TargetLabel = _targetLabel;
		_ViewTiming = _nowview;
		// No null check is done here; Update then uses the new references straight away.
		_IsPlay = true;
	}
	//データ取得
	public string GetAfterText()
	{
		// Returns the last committed text, not the live input, when InputClose is in use and the
		// input is focused.
		return _Old_LabelData;	
	}
}
