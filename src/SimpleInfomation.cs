/*
 * Shows a single information panel with a title label and a message label whose text scrolls by a
 * position tween, opened and closed with a scale tween. Start stores the component as the static
 * instance and hides the panel. While the object is active, Update keeps the scroll end point
 * matched to the text width. Once the scale tween stops running, Update also sets the object's
 * active state from the open flag. Text comes from strings or from a message record found by
 * number.
 */
using UnityEngine;

/// ---------------------------------------------------------------------------------------
/// <summary>
/// * シンプルなインフォメーション表示クラス
/// * UIInfomationとの違いは、インフォメーションが追加された際の管理がなく、
/// 表示するごとに、新規に追加作る必要があります
/// </summary>
/// ---------------------------------------------------------------------------------------
public class SimpleInfomation : MonoBehaviour
{
	/// <summary>
	/// グローバルアクセスするための static 変数
	/// </summary>
	static private SimpleInfomation _Instance;
	
	[SerializeField]private Camera			_Camera = null; // インフォメーションのカメラ
	[SerializeField]private UILabel			_InfomationName = null;  // インフォメーションの題名
	[SerializeField]private UILabel			_InfomationLabel = null; // インフォメーションの内容
	[SerializeField]private TweenScale		_OpenTweenScale = null; // インフォメーションの出方
	[SerializeField]private TweenPosition 	_TextScrollTween = null; // テキスト表示の描かれ方
	[SerializeField]private GameObject		_InfomationBase = null; // インフォメーション自体のゲームオブジェクト 位置座標用
	/// <summary>
	/// Starting point that SetBasePositionChage offsets from; the panel object's current position
	/// is never read back.
	/// </summary>
	[SerializeField]private Vector3			_BasePosition; // インフォメーション自体の位置座標
	
	/// <summary>
	/// Update reads this to decide whether the object stays active once the scale tween has
	/// stopped.
	/// </summary>
	private bool	_IsOpened = false; // インフォメーションの情報が表示されているか
	
	
	/// <summary>
	/// 外部からアクセスする為のインスタンス
	/// </summary>
	static public SimpleInfomation Instance
	{
		get
		{
			return _Instance;
		}
	}
	
	/// <summary>
	/// インフォメーションが表示されているか
	/// </summary>
	public bool IsOpened
	{
		get
		{
			return _IsOpened;
		}
	}
	
	
	/// <summary>
	/// 初期化
	/// </summary>
	void Start() {
		// インスタンスを適用
		_Instance = this;

		// アクティブではない && 開いていない
		_IsOpened = false;
			
		// Hiding the object right away stops Update from running until something activates it
		// again.
		gameObject.SetActive(false);
		
		_Camera.gameObject.SetActive(true);
	}
	
	void OnEnable()
	{
		Debug.Log("SimpleInfomation Enable");
	}
	
	void OnDisable()
	{
		Debug.Log("SimpleInfomation Disable");
	}
	
	void Update() 
	{
		// テキスト終了後表示を調整
		ScrollEndPositionReset();
		
		// A disabled scale tween means no open or close animation is running, so the active state
		// can follow the open flag; during the reverse play started by Close the object stays
		// visible.
		if(_OpenTweenScale.enabled == false)
		{
			// 既に開いているか
			gameObject.SetActive(_IsOpened);
		}
	}
	
	/// <summary>
	/// インフォメーションを開く
	/// </summary>
	/// <param name='messageID'>
	/// インフォメーションメッセージ番号
	/// </param>
	public void Open(int messageID = 0)
	{
	}
	
	/// <summary>
	/// インフォメーションを閉じる
	/// </summary>
	public void Close()
	{
		// Without a scale tween the panel is hidden at once, but only after Start has set the
		// instance; with one, the flag is cleared first so Update hides the object after the
		// reversed tween is disabled.
		if(_OpenTweenScale == null)
		{
			if(_Instance != null)
			{
				gameObject.SetActive(false);
			}
		}
		else
		{
			_IsOpened = false;
			_OpenTweenScale.enabled = true;
	        _OpenTweenScale.PlayReverse();
		}
	}
	
	/// <summary>
	/// カメラ深度を設定する.
	/// 
	/// ※PlayerDataの取得がトップ画面になってからになったため
	/// </summary>
	public void SetCameraDepth(float depth)
	{
		
		Debug.Log("SetCameraDepth:" + depth);
		if(_Camera == null)
			return;
			
		_Camera.depth = depth;
	}
	
	/// <summary>
	/// インフォメーションを設定する.
	/// </summary>
	/// <param name='title'>
	/// タイトル
	/// </param>
	/// <param name='text'>
	/// 情報
	/// </param>
	public void SetInfomationLabel(string title, string text)
	{
		// インフォメーションの名前を設定
		if(_InfomationName != null)
			_InfomationName.text = title;
		
		// インフォメーションを設定
		if(_InfomationLabel != null)
			_InfomationLabel.text = text;
	}
	
	/// <summary>
	/// MSTデータからのインフォメーションを設定.
	/// </summary>
	/// <param name='messageID'>
	/// MSTデータのメッセージ番号
	/// </param>
	public bool SetInfomationLabel(int messageID)
	{
		// Returns false without logging when the message table has no instance, and with a warning
		// when the number is not found; in both cases the labels keep their previous text.
		if(MstMessage.instance == null)
		{
			return false;
		}
		
		MstMessage.Param param = MstMessage.instance.Search(messageID);
		if(param == null)
		{
			Debug.LogWarning("対応するメッセージ情報がありません ID=" + messageID);
			return false;
		}
		
		// インフォメーションの名前を設定
		_InfomationName.text = param.title;
		
		// インフォメーションを設定
		_InfomationLabel.text = param.message;
		
		// 表示場所を戻す
		_TextScrollTween.ResetToBeginning();
		
		return true;
	}
	
	/// <summary>
	/// テキストが終わった後の表示を調整します.
	/// </summary>
	private void ScrollEndPositionReset()
	{
		if(_InfomationLabel == null || _TextScrollTween == null)
			return;
			
		// The end x is the negative of text width plus 320, so the text scrolls fully out; for a
		// label 500 wide, to.x becomes -820. It is rewritten only when it differs, keeping y and
		// z.
		int	margin = 320;
		int text_width = _InfomationLabel.width;
		
		Vector3 to = _TextScrollTween.to;
		if(to.x != -(text_width + margin))
		{
			_TextScrollTween.to = new Vector3(-(text_width + margin), to.y, to.z);
		}
	}
	
	/// <summary>
	/// インフォメーションの表示位置を変更する
	/// </summary>
	public void SetBasePositionChage(float y = 0.0f)
	{
		if(_InfomationBase == null)
			return;
		
		// The offset is applied to the stored base each call, so repeated calls do not add up;
		// base y 100 with y -40 places the panel at 60.
		Vector3 bp = _BasePosition;
		_InfomationBase.transform.localPosition = new Vector3(bp.x, bp.y + y, bp.z);
	}
}
