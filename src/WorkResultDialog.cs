/*
 * Shows a title and a message in a single, lazily created popup. OpenDialog starts the base open
 * animation and sets both labels, and the close button starts the base close. Once the close fade
 * ends, the object is destroyed and the static reference cleared, so the next access creates a new
 * dialog.
 */
using UnityEngine;

/// <summary>
/// タイトルとメッセージを表示する結果ダイアログ。
/// </summary>
public class WorkResultDialog : PopupDialogBase {

    /// <summary>
    /// 親タイトル表示用ラベル。
    /// </summary>
    [SerializeField]
    private UILabel _TitleLabel;   
    /// <summary>
    /// メッセージ表示用ラベル。
    /// </summary>
    [SerializeField]
    private UILabel _MessageLabel;   

    protected override void OnEndFadeOut() {
        base.OnEndFadeOut();
        ReleaseInstance();
    }

    #region static members

    public static WorkResultDialog CreateInstance(string prefabName)
    {
       _Instance = GameObject.Instantiate(Resources.Load(prefabName)) as GameObject;
        return  _Instance.GetComponent<WorkResultDialog>();
    }

    private static string PrefabName = "Prefabs/WorkResultDialog";
    public static WorkResultDialog instance{
        get{ return (_Instance == null) ? CreateInstance(PrefabName) : _Instance.GetComponent<WorkResultDialog>(); }
    }

    #endregion
    private static GameObject _Instance = null;
    private static void ReleaseInstance()
    {
        if(_Instance != null){
            GameObject.Destroy(_Instance);
            _Instance=null;
        }
    }

    /// <summary>
    /// オープン中かどうか
    /// </summary>
    /// <returns></returns>
    public static bool IsOpend(){
        // True whenever an instance exists, including before it is opened.
        if(_Instance == null) {
            return false;
        }
        return true;
    }

    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Ws報酬獲得ダイアログを表示
    /// </summary>
    /// <param name="title">タイトル</param>
    /// <param name="message">表示するメッセージ</param>
    public void OpenDialog(string title,string message){

        BeginOpen();

        // The labels are set in the same call as BeginOpen, before the next frame is drawn.
        _TitleLabel.text   = title;
        _MessageLabel.text = message;

    }

	public void OnCloseButtonClick(){
		// A press before the open fade has finished is ignored by BeginClose.
		BeginClose();
	}
}
