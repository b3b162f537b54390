/*
 * Banner announcing an event, showing the event's open or closed sign image. Init keeps the event,
 * the MyRoomTop receiver and a method name, applies the stage 10020 lock mask (cleared when
 * offline) and downloads the image. A tap only calls the stored method on MyRoomTop; it fetches no
 * quest info and does not change MenuGameData.
 */
using UnityEngine;
using System;

/// <summary>
/// 開催告知のバナー
/// </summary>
public class AdvancePanelEventButton : MonoBehaviour
{
	[SerializeField, AttachedUnity]
	private UITexture _Texture;

	[SerializeField] GameObject _MaskFilter;

	private MyRoomTop _MyRoomTop;
	private string _Method;

	private MstEvent.Param _MstEvent;
	private bool _Open;

	public MstEvent.Param GetMstEvent() { return this._MstEvent; }

	public void SetLockMask(bool isLock)
	{
		_MaskFilter.SetActive(isLock);
	}

	public void Init(MstEvent.Param mstEvent, bool open, MyRoomTop myRoomTop, string method)
	{
		this._MyRoomTop = myRoomTop;
		this._Method = method;
		this._MstEvent = mstEvent;
		this._Open = open;

		if(PlayerManager.IsStageCleared(10020) == true || Player.offline) {
			SetLockMask(false);
		}
		else {
			SetLockMask(true);
		}

		string path = string.Empty;
		// When open is true, openSignUrl is used, otherwise closedSignUrl; a null or empty URL
		// skips loading.
		if (this._Open == true)
		{
			path = this._MstEvent.openSignUrl;
		}
		else
		{
			path = this._MstEvent.closedSignUrl;
		}

		if (!string.IsNullOrEmpty(path))
		{
			path = path.Replace("[StreamingAssets]", Application.streamingAssetsPath);
			if (path.StartsWith("file://") &&
				0 < path.IndexOf("jar:file://"))
			{
				path = path.Substring("file://".Length);
			}
			if(JsonRpc.instance != null) {
	            JsonRpc.instance.DownloadSignleFile(path,
	                (www) =>
	                {
	                    // テクスチャ貼り付け
	                    try
	                    {
	                        Texture2D tex = www.texture;
	                       tex.Compress(true);
	                       this._Texture.mainTexture = tex;
	                    }
	                    catch (System.Exception exception)
	                    {
	                        // Exceptions during compression or assignment are only logged, so the
	                        // texture keeps whatever it had before.
	                        Debug.Log(exception.ToString());
	                    }
	                });
	        }
		}
	}

	public void OnButtonClick()
	{
		print("+++++ AdvancePanelEventButton::OnButtonClick : " + this._Method);
		// DontRequireReceiver means no error is raised if MyRoomTop lacks the named method.
		this._MyRoomTop.SendMessage(this._Method, SendMessageOptions.DontRequireReceiver);
	}
}
