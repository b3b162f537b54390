/*
 * Shows web pages in a native web view set inside a panel prefab, and keeps a short history for
 * the panel's back button. OpenBrowser releases any earlier panel, creates a fresh one and loads
 * the first page, while ReloadURL and ReloadURL_Backpage reuse the panel after Close hides and
 * blanks the view. The static page-finished event reaches OnPageFinished, which fades the panel
 * in. The panel then sends OnEndWebViewOpen back, which shows the view and drops the frame rate to
 * 15 until Close restores it. Footer buttons on the panel arrive as messages named after the
 * private handlers below.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class WebViewManager : MonoBehaviour
{
    /// <summary>
    /// One history entry, holding enough to show a page again with its title and footer.
    /// </summary>
    private struct WebViewData
    {
        public string url;
        public string titleName;
        public WebViewPanel.FooterType footerType;
    }

    /// <summary>WebViewのインスタンス</summary>
    public static WebViewManager Instance { get; private set; }

	[SerializeField]
	private Camera _UICamera;
	[SerializeField]
	private GameObject _WebViewPrefab;
	[SerializeField]
	public int GroupID;

    public bool IsOpen
    {
        get;
        set;
    }

	//UIカメラ：UIの元座標取得に使用
	protected Camera UICamera
	{
		get { return this._UICamera; }
		set { this._UICamera = value; }
	}

	//WebViewの本体を取得
	protected WebViewObject GetObject()
	{
		return GetComponent<WebViewObject>();
	}

	//Panelを取得
	public WebViewPanel GetPanel()
	{
		return _PanelInst.GetComponent<WebViewPanel>();
	}

	private bool _Initalize;
	private GameObject _PanelInst;    // WebView表示用パネル
	/// <summary>
	/// History keyed from 1 upward: each new page is stored under Count + 1, so with pages keyed 1
	/// to n the newest is n.
	/// </summary>
	private Dictionary<int, WebViewData> _WebViewUrl = new Dictionary<int, WebViewData>();
	/// <summary>
	/// Cleared by Release and loaded by the gacha detail footer button through OnOpenDetailPage.
	/// </summary>
	public string _RateUrl;

	//URLを指定してパネルのサイズに合ったWebViewを開く
	public void OpenBrowser(GameObject owner, string url, string title, WebViewPanel.FooterType footertype = WebViewPanel.FooterType.Default)
    {
		// Release destroys any earlier panel and clears the history, so each OpenBrowser starts a
		// new history with this page under key 1.
		Release();
		_PanelInst = Util.Instantiate(_WebViewPrefab, gameObject.transform);
		// Passing this object as owner routes the panel's footer and tween messages back to this
		// manager.
		GetPanel().OpenPanel(this.gameObject, title);

		int _index = _WebViewUrl.Count;
		var _nextViewData = new WebViewData();
		_nextViewData.url = url;
		_nextViewData.titleName = title;
		_nextViewData.footerType = footertype;
		Debug.Log("ListAdd: index = " + _index + " | url = " + _nextViewData.url);
		_WebViewUrl.Add((1 + _index), _nextViewData);

		WebViewPanelLayout_Update(footertype);
		// The margins were computed when the panel opened, so the panel has to be opened before
		// the page is loaded.
		OpenURL(url, GetPanel().Left, GetPanel().Top, GetPanel().Right, GetPanel().Bottom);
		WebViewObject.OnPageFinished += new WebViewObject.PageFinishedEventHandler(OnPageFinished);
		IsOpen = true;
	}

	//URLを指定してパネルのサイズに合ったWebViewを開く
	public void ReloadURL(GameObject owner, string url, string title, WebViewPanel.FooterType footertype = WebViewPanel.FooterType.Default)
    {
		// Close hides the view, blanks it and unsubscribes, so the += below leaves a single
		// handler; the panel itself is kept.
		Close();

		int _index = _WebViewUrl.Count;
		var _nextViewData = new WebViewData();
		_nextViewData.url = url;
		_nextViewData.titleName = title;
		_nextViewData.footerType = footertype;
		Debug.Log("ListAdd: index = " + _index + " | url = " + _nextViewData.url);
		// The new page is pushed onto the history so the back button can return past it.
		_WebViewUrl.Add((1 + _index), _nextViewData);

		WebViewPanelLayout_Update(footertype);
		OpenURL(url, GetPanel().Left, GetPanel().Top, GetPanel().Right, GetPanel().Bottom);
		WebViewObject.OnPageFinished += new WebViewObject.PageFinishedEventHandler(OnPageFinished);
		IsOpen = true;
	}

	//URLを指定してパネルのサイズに合ったWebViewを開く
	public void ReloadURL_Backpage(GameObject owner, string url, string title, WebViewPanel.FooterType footertype = WebViewPanel.FooterType.Default)
    {
		// Works like ReloadURL but adds no history entry, because OnOpenBackPage has already
		// removed the current one.
		Close();

		WebViewPanelLayout_Update(footertype);
		OpenURL(url, GetPanel().Left, GetPanel().Top, GetPanel().Right, GetPanel().Bottom);
		WebViewObject.OnPageFinished += new WebViewObject.PageFinishedEventHandler(OnPageFinished);
		IsOpen = true;
	}

    /// <summary>
    /// ページ切り替え
    /// </summary>
    public void OnChangePage()
    {
		// Loads the support page with a fixed address equal to WebURL.SupportURL and pushes it
		// onto the history.
		ReloadURL(gameObject, "http://www.game-portal.example/ingame/support/", "サポート");
	}

	//最終調整レイアウト変更：フォッターデザイン変更
	public void WebViewPanelLayout_Update(WebViewPanel.FooterType footetype)
    {
		if (_PanelInst != null)
        {
			_PanelInst.GetComponent<WebViewPanel>().ChangeFooter_Layout(footetype);
		}
	}

	//WebViewを閉じる
	public void Close()
	{
		print("Close");
        // Restores the normal frame rate lowered in OnEndWebViewOpen; loading about:blank clears
        // the page that was shown.
        ResetQualitySettings();

		GetObject().SetVisibility(false);
		GetObject().LoadURL("about:blank");
		WebViewObject.OnPageFinished -= OnPageFinished;
		IsOpen = false;
	}

	//WebView引用元パネル削除
	public void Release()
	{
        Debug.Log("--- List Clear ---");
        // Works on the singleton's history and resets the detail page URL before destroying the
        // panel.
        Instance._WebViewUrl.Clear();
		_RateUrl = string.Empty;

        if (_PanelInst != null)
        {
            Destroy(_PanelInst);
            _PanelInst = null;
        }
    }

	//ページ読み込み完了したときにEventが呼ばれる
	public static void OnPageFinished(string url)
	{
		print("OnPageFinished");

		// Static because the web view event is static, so it reaches the panel through Instance.
		if (Instance.GetPanel() != null)
			Instance.GetPanel().FadeIn();
	}

	//WebViewの窓を開くのが完了した時に呼ばれる
	private void OnEndWebViewOpen()
	{
		print("OnEndWebViewOpen2");
        // vSync is turned off so targetFrameRate sets the pace, and the page is shown at 15 frames
        // per second.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 15;
		GetObject().SetVisibility(true);
	}

	//WebView詳細ページOpenイベント
	private void OnOpenDetailPage()
	{
		print("OnOpenDetailPage");

		ReloadURL(gameObject, _RateUrl, "ガチャ", WebViewPanel.FooterType.GachaDetail);
	}

	//WebVie戻るときのページOpenイベント
	private void OnOpenBackPage()
	{
		print("OnOpenBackPage");

		// With fewer than two entries there is no earlier page to go back to.
		if (_WebViewUrl.Count < 2)
        {
            print("---");
            return;
        }

		// With pages keyed 1 to 3, this reads entry 2, the previous page, then removes key 3, the
		// current one, leaving Count at 2.
		int _index = _WebViewUrl.Count - 1;
		string _backurl = _WebViewUrl[_index].url;
		string _backtitle = _WebViewUrl[_index].titleName;
		WebViewPanel.FooterType _footertype = _WebViewUrl[_index].footerType;

		print("RemoveIndex: " + _index);
		if (!(_WebViewUrl.Remove(_WebViewUrl.Count)))
			Debug.Log ("Remove Miss");

		ReloadURL_Backpage(gameObject, _backurl, _backtitle, _footertype);
	}

	//WebViewの窓を閉じるのが完了した時に呼ばれる
	private void OnEndWebViewClose()
	{
		print("OnEndWebViewClose2");
		// Sent by the panel once its fade-out finishes; destroying the panel here ends the open
		// and close cycle.
		Release();
	}

	void Awake()
	{
		Instance = this;
        ResetQualitySettings();
	}

	void OnDestroy()
    {
        Debug.Log("--- List Clear ---");
        Instance._WebViewUrl.Clear();

		// Clears the static reference only while it still points to this object.
		if (Instance == this)
        {
            Instance = null;
        }
	}

    private void ResetQualitySettings()
    {
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = Player.DEFAULTFRAMERATE;
    }

    //URLを指定した範囲（ワールド座標）に合わせて開く
    private void OpenURL(string url, Vector3 minPt, Vector3 maxPt)
	{
		Debug.Log (string.Format ("minPt:{0} maxPt:{1}", minPt, maxPt));
		// Screen points start at the bottom-left, while margins count inward from each edge: on a
		// 1080x1920 screen, corners at (100,200) and (980,1700) give left 100, top 220, right 100
		// and bottom 200.
		minPt = _UICamera.WorldToScreenPoint (minPt);
		maxPt = _UICamera.WorldToScreenPoint (maxPt);
		Debug.Log (string.Format ("minPt:{0} maxPt:{1}", minPt, maxPt));
		OpenURL (url, (int)minPt.x, (int)(Screen.height - maxPt.y), (int)(Screen.width - maxPt.x), (int)minPt.y);
	}

    //URLを指定した範囲に合わせて開く
    private void OpenURL(string url, int left, int top, int right, int bottom)
	{
		print ("+++++++++++ OpenURL");

		// The native view is set up once, on the first load.
		if (!_Initalize)
		{
			GetObject ().Init (null);
			_Initalize = true;
		}

		// The placeholder becomes the local time as 16 digits down to hundredths of a second, so
		// repeated requests get different URLs.
		url = url.Replace ("<%timestamp%>", System.DateTime.Now.ToString ("yyyyMMddHHmmssff"));
		var _uri = new Uri(url);

		// Only when online, and only for an authid with at least two parts split on '=', is the
		// text before the first '=' set as an authid cookie for the page's host.
		if (Player.offline == false)
		{
			if (LoginController.authid != null)
			{
				var cookie = LoginController.authid;
				var splitcookie = cookie.Split('=');

				if (!string.IsNullOrEmpty(cookie))
				{
					if (2 <= splitcookie.Length)
						GetObject().SetCookie(_uri.Host, "authid", splitcookie[0]);
                
					print("domain : " + _uri.Host + " key : authid");
				}
			}
		}

		Debug.Log("WebViewManager: open url (" + url + ").");
		Debug.Log(String.Format("left{0} top{1} right{2} bottom{3}", left, top, right, bottom));
		GetObject ().LoadURL (url);
		// Margins are applied after the load call and keep the view between the panel's header and
		// footer.
		GetObject ().SetMargins (left, top, right, bottom);
	}

    /// <summary>
    /// StreamingAssetsのパスをURLとして返す
    /// </summary>
    public static string GetStreamingAssetsPath(string path)
    {
		// Builds a file URL into the Android package's bundled assets and appends the path
		// unchanged.
		return "file:///android_asset/" + path;
	}
}
