/*
 * Frames the web view with a header, a footer and a loading indicator, and tracks its open and
 * close progress through State. OpenPanel sizes the view's margins from the screen and the
 * sprites. FadeIn and ClosePanel start alpha tweens whose completion calls OnEndWebViewOpen and
 * OnEndWebViewClose, and those pass on to the owner object by SendMessage. Footer buttons forward
 * OnOpenDetailPage, OnOpenBackPage and OnChangePage to the owner in the same way, and a message
 * with no receiver is dropped.
 */
using UnityEngine;

public class WebViewPanel : MonoBehaviour
{
	[SerializeField] private UIPanel		_Background;				//窓背景
	[SerializeField] private UISprite		_HeaderSprite;				//窓ヘッダースプライト
	[SerializeField] private UISprite		_FooterSprite;              //窓フッタースプライト
	[SerializeField] private UILabel		_Title;				    	//窓ヘッダータイトル
	[SerializeField] private GameObject		_LoadingWait;				//ロード画面
	
	[SerializeField] private GameObject		_FooterPattern1;			//必ず表示されるメニュー
	[SerializeField] private GameObject		_FooterPattern2;			//購入ガチャのメニュー
	[SerializeField] private GameObject		_FooterPattern3;			//詳細説明ページのメニュー
	[SerializeField] private GameObject		_FooterPattern4;
	
	/// <summary>
	/// Taken off the sprite heights in design pixels before scaling, so the view reaches that far
	/// into the header or footer.
	/// </summary>
	[SerializeField] private int			_TopFrameMargin = 7;		//黒い枠の分太く見えるので枠分を空けて表示
	[SerializeField] private int			_BottomFrameMargin = 4;

	private GameObject						_OwnerWindow = null;
	
	private State							_State = State.Closed;		//現在の状態
	
	private int								_Left = 0;
	/// <summary>
	/// Margins in screen pixels, recomputed by OpenPanel and read by WebViewManager when it loads a
	/// page.
	/// </summary>
	private int								_Top = 640;					//上のフル座標
	private int								_Right = 0;
	private int								_Bottom = 640;				//下のフル座標

	//現在の状態を列挙
	public enum State
	{
		Loading,
		OpenFade,
		Opened,
		CloseFade,
		Closed
	}

	//フッターの形状を列挙
	public enum FooterType
	{
		Default,
		Gacha,
		GachaDetail
	}

	//Webビューが開いているかのフラグ
	public bool IsOpened
	{
		get{ return _State == State.Opened; }
	}
	public int Left
	{
		get{ return _Left; }
	}
	public int Right
	{
		get{ return _Right; }
	}
	public int Top
	{
		get{ return _Top; }
	}
	public int Bottom
	{
		get{ return _Bottom; }
	}

	//パネルのオープン
	public void OpenPanel(GameObject owner, string title)
	{
		// クローズステートの時だけ有効
		if (_State != State.Closed) return;

		// The owner receives every message passed on below.
		_OwnerWindow = owner;
		_State = State.Loading;
		_Title.text = title;
		
		// Starts almost transparent; the tween below brings it to full opacity over 0.5 seconds.
		_Background.alpha = 0.05f;
		gameObject.SetActive (true);
		
		const float DefaultWidth = 640.0f;
		const float DefaultHeight = 960.0f;
		
		// The side margins center a 640:960 layout scaled to the screen height: a 1536x2048 screen
		// gives a 1365-pixel column with 85 on each side, while 1080x1920 gives -100, which is
		// clamped to 0.
		_Left = (Screen.width - (int)((Screen.height / DefaultHeight) * DefaultWidth)) / 2;
		
		if (_Left < 0)
			_Left = 0;
		
		// Header and footer heights are in the 640-wide design space and scale by screen width: at
		// 1080 wide, a 100-unit header gives (100-7)×1.6875, truncated to 156.
		_Top = (int)(Screen.width / DefaultWidth * (_HeaderSprite.height - _TopFrameMargin));
		
		_Right = _Left;
		_Bottom = (int)(Screen.width / DefaultWidth * (_FooterSprite.height - _BottomFrameMargin));
		TweenAlpha.Begin(_Background.gameObject, 0.5f, 1.0f);

		// Each new panel starts with the default footer; WebViewManager may switch it right after.
		ChangeFooter_Layout(FooterType.Default);
		_LoadingWait.SetActive (true);
	}
	
	//パネルのフェードイン
	public void FadeIn()
	{
		// The tween runs from 1 to 1, so nothing changes on screen and it only delays the
		// OnEndWebViewOpen callback by 0.2 seconds.
		var _TA = TweenAlpha.Begin(_Background.gameObject, 0.2f, 1.0f);
		_TA.from = 1.0f;
		_TA.eventReceiver = gameObject;
		_TA.callWhenFinished = "OnEndWebViewOpen";
		
		_State = State.OpenFade;
		_LoadingWait.SetActive(false);
	}
	
	//パネルのクローズ
	public void ClosePanel()
	{
		_State = State.CloseFade;
		// The native view is hidden at once, before the panel's 0.2-second fade to transparent.
		WebViewManager.Instance.Close ();
		var _TA = TweenAlpha.Begin(_Background.gameObject, 0.2f, 0.0f);
		_TA.eventReceiver = gameObject;
		_TA.callWhenFinished = "OnEndWebViewClose";
	}
	
	//WebViewの窓を開くのが完了した時に呼ばれる
	void OnEndWebViewOpen()
	{
		_State = State.Opened;

		if (_OwnerWindow != null)
			_OwnerWindow.SendMessage ("OnEndWebViewOpen", SendMessageOptions.DontRequireReceiver);
	}
	
	//WebViewの窓を閉じるのが完了した時に呼ばれる
	void OnEndWebViewClose()
	{
		print("OnEndWebViewClose");
		// Returning to Closed lets OpenPanel accept another open.
		gameObject.SetActive(false);
		_State = State.Closed;

		if (_OwnerWindow != null)
			_OwnerWindow.SendMessage ("OnEndWebViewClose", SendMessageOptions.DontRequireReceiver);
	}
	
	//WebView詳細ページOpenイベント
	public void OnOpenDetailPage()
	{
		if (_OwnerWindow != null)
			_OwnerWindow.SendMessage ("OnOpenDetailPage", SendMessageOptions.DontRequireReceiver);
	}
	
	//WebVew戻るときのページOpenイベント
	public void OnOpenBackPage()
	{
		if (_OwnerWindow != null)
			_OwnerWindow.SendMessage ("OnOpenBackPage", SendMessageOptions.DontRequireReceiver);
	}
	
	//ページ切り替えイベント
	public void OnChangePage()
	{
		if (_OwnerWindow != null)
			_OwnerWindow.SendMessage ("OnChangePage", SendMessageOptions.DontRequireReceiver);
	}
	
	//フッター形状の変更
	public void ChangeFooter_Layout(FooterType _type)
	{
		// All four patterns are switched off first, then the switch turns one back on; no
		// FooterType selects the fourth.
		_FooterPattern1.SetActive (false);
		_FooterPattern2.SetActive (false);
		_FooterPattern3.SetActive (false);
		_FooterPattern4.SetActive (false);
		
		switch (_type)
		{
		case FooterType.Default: _FooterPattern1.SetActive (true); break;
		case FooterType.Gacha: _FooterPattern2.SetActive (true); break;
		case FooterType.GachaDetail: _FooterPattern3.SetActive(true); break;
		}
	}
}
