// Stand-in for the WebView plug-in: WebViewObject, a native web view that has no screen here.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public delegate void PageFinishedEventHandler(string url);

	public static event PageFinishedEventHandler OnPageFinished;

	string _loading;

	public void Init(Action<string> callback)
	{
	}

	public void LoadURL(string url)
	{
		Debug.Log("WebViewObject: LoadURL " + url);
		_loading = url;
	}

	// As on a device, the page reports finished on a later frame, not inside LoadURL.
	void Update()
	{
		if (_loading != null)
		{
			string url = _loading;
			_loading = null;
			OnPageFinished?.Invoke(url);
		}
	}

	public void SetVisibility(bool visible)
	{
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
	}

	public void SetCookie(string host, string key, string value)
	{
	}
}
