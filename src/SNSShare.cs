/*
 * A share button component. It fetches a friend code and builds the share text, then on press
 * captures a screenshot and hands message, URL and image to SocialConnector.Share. UpdateShareData
 * runs on Start and every frame until SetMessage has filled the data once. The code comes from
 * cached menu data, from a field filled earlier, or from a PostFriendInvite request. _IsConnect
 * keeps a second request from starting while one is pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SNSShare : MonoBehaviour
{
    private enum URLtype
    {
        None,
        OFFICIAL_SITE,
    }

    [SerializeField]
    private GameObject _SNSButton = null;
    [SerializeField]
    private UILabel _ButtonLabel = null;
    private string _ButtonLabelText = null;

    [SerializeField]
    private URLtype _ShareURLtype = URLtype.None;
    private string _ShareMessage = null;
    private string _ShareURL = null;

    private bool _IsConnect = false;
    private bool _IsDataSeted = false;

    public bool _IsActive = true;
	
	private string _FriendCode = string.Empty;
    
    void Start ()
    {
        if(_ButtonLabel != null)
        {
            _ButtonLabel.text = string.Empty;
        }

        UpdateShareData();
    }

    void Update ()
    {
        // Polling every frame lets the label and message appear as soon as the asynchronous
        // request returns. After that, SetMessage returns at once.
        UpdateShareData();
    }

    //以下ボタンイベントから呼び出す
    public void OnButtonShare()
    {
        Debug.Log("OnButtonShare");
        StartCoroutine(ShareProc());
    }

    private IEnumerator ShareProc()
    {
        string texture_url = string.Empty;
        // The old screenshot is deleted first, so the later wait for a file of nonzero size only
        // passes on the new capture.
        texture_url = Application.persistentDataPath + "/screenShot.png";
        if (System.IO.File.Exists(texture_url))
        {
            System.IO.File.Delete(texture_url);
        }

        //シェアボタン非表示
        _SNSButton.SetActive(false);
        //1フレーム待ちを挟みスクリーンキャプチャー
        yield return null;
        // The button is hidden one frame earlier, so it does not appear in the captured image.
        Application.CaptureScreenshot("screenShot.png");
        //スクリーンキャプチャーが撮れる前に処理が通ってしまうので、待つ
        yield return new WaitForEndOfFrame();
        //シェアボタンの表示を戻しておく
        _SNSButton.SetActive(true);

        //ファイルが書き出されるまで待つ
        long filesize = 0;
        // The capture is written later than this call, so the loop waits frame by frame until the
        // file exists and has a nonzero length.
        while (filesize == 0)
        {
            yield return new WaitForEndOfFrame();
            System.IO.FileInfo fi = new System.IO.FileInfo(texture_url);
            if (fi.Exists)
            {
                filesize = fi.Length;
                yield return new WaitForEndOfFrame();
            }
        }
        
        //SNSでのシェア
        //シェア関数を呼び出し
        SocialConnector.Share(_ShareMessage, _ShareURL, texture_url);

        _SNSButton.SetActive(true);
    }

    //ここからプライベート
    private void UpdateShareData()
    {
        //データを更新中かどうかを確認する
        if (_IsConnect == true)
        {
            // A request is in flight. Returning here stops a new PostFriendInvite from being sent
            // every frame until its callback clears the flag.
            return;
        }

		if ( !string.IsNullOrEmpty(_FriendCode))
		{
			SetMessage( _FriendCode );
			return;
		}


		// ゲームデータが無いときは、直接取得しに行く
		if(MenuGameData.GetInstance () == null)
		{
			// データの更新中
			_IsConnect = true;
			// A null response still clears _IsConnect, so the next frame's UpdateShareData sends
			// the request again.
			MenuNetworkManager.PostFriendInvite(this.gameObject, delegate(JsonRpc.InviteRes res)
			{
				if ( res != null )
				{
					Debug.Log ("serial:"+res.serial);
					_FriendCode = res.serial;
					SetMessage ( _FriendCode );
				}
				// データの更新終了
				_IsConnect = false;
				return;
			});				
		}
		else
		{
			// ゲームデータに取得しに行く
			_FriendCode = MenuGameData.GetInstance()._FriendCode;
			if (string.IsNullOrEmpty(_FriendCode))
			{
				// データの更新中
				_IsConnect = true;
				// The fetched code is also written back into MenuGameData, so later instances read
				// it there without a request.
				MenuNetworkManager.PostFriendInvite(this.gameObject, delegate(JsonRpc.InviteRes res)
				{
					if ( res != null )
					{
						Debug.Log ("serial:"+res.serial);
						MenuGameData.GetInstance()._FriendCode = res.serial;
						_FriendCode = res.serial;
						SetMessage ( _FriendCode );	
					}
					// データの更新終了
					_IsConnect = false;
					return;
				});	
			}
			else
			{
				SetMessage ( _FriendCode );	
			}
		}

	}	
	
	private void SetMessage( string friendCode )
	{
		// Runs once: after the first success, later per-frame calls leave the label and message
		// unchanged.
		if(_IsDataSeted == true)
		{
			return;
		}
      
		_ShareURL = string.Empty;
		if(_ButtonLabel != null)
		{
			_ButtonLabel.text = _ButtonLabelText;
		}

		string title = string.Empty;
		string msg = string.Empty;

		//シェアをする際のメッセージを取得する
		int messageId=10070;
		//招待関係のシェアが入っていない方法
		if(ServerAddress.disableFriendInvite()==true)
		{
			messageId=10071;
		}
        if (MstMessage.instance.Search(messageId) != null)
        {
            title = MstMessage.instance.Search(messageId).title;
			Dictionary<string, string> replacement = new Dictionary<string, string>();

			// The user id and friend code are passed to MessageManager under the keys "UserID" and
			// "FriendCode" for the chosen message.
			replacement.Add ( "UserID"  ,Player.user.id.ToString() );
			replacement.Add ( "FriendCode", _FriendCode );
	
            msg = MessageManager.GetMessage( messageId,replacement);
        }
        else
        {
            //メッセージが無くても入れておく
            title = "シェア!!";
			msg = "シェアボタン（テスト）";
        }

        if (_ButtonLabel != null)
        {
            _ButtonLabel.text = title;
        }

		// 有効にする
		_SNSButton.SetActive(true);
		
        _IsDataSeted = true;
        _ShareMessage = msg;
    }
}
