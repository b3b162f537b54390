/*
 * Shows one message at a time in a scene-resident dialog and queues further messages that arrive
 * while it is visible. Awake registers the object as the static instance and hides it, so
 * QueueMessage depends on that Awake having run. A message shown directly is first checked for
 * maintenance and error codes and may be replaced by fixed text; queued ones are shown as given
 * when Close advances. Close runs the current callback, then either shows the next queued message
 * or hides the dialog.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Dialog : MonoBehaviour
{
	[SerializeField] UILabel label = null;
    [SerializeField]
    private GameObject m_RootCamera = null;

	Action onClose;

	private class QueuedData
	{
		public string message;
		public Action onClose;
	}
	Queue<QueuedData> queue = new Queue<QueuedData>();

	static Dialog instance;

	void Awake()
	{
        Dialog.instance = this;
        gameObject.SetActive( false );
	}

	public static void QueueMessage(string message, Action onClose = null)
	{
        // The root camera is turned on for every call, whether the message is queued or shown.
        Dialog.instance.m_RootCamera.SetActive(true);
		if(instance.gameObject.activeInHierarchy)
		{
			// While the dialog is visible the message is queued unchanged; the code checks below
			// apply only to a message shown at once.
			instance.queue.Enqueue(new QueuedData{
				message = message,
				onClose = onClose
			});
		}
		else
		{
			Debug.Log("Dialog[ " + message + " ]");
            //エラーコードとそのエラーコードに対するメッセージ処理
            if (MaintenanceCodeCheck(message))
            {
                message = "ただいまメンテナンス中です。\n詳しい情報は公式サイトを\n御覧ください。";
            }
            else
            {
                // Case 1 swaps in the master error word with ID 10000, case 2 a fixed
                // connection-failed text.
                switch (ErrorCodeCheck(message))
                {
                    case 1:
                        message = MstErrorWord.instance.Search(10000).word;
                        break;
                    case 2:
                        message = "サーバーに接続できませんでした。";
                        break;
                    default://エラーではない
                        break;
                }
            }

            Dialog.instance.gameObject.SetActive(true);
			Dialog.instance.label.text = message;
			Dialog.instance.onClose = onClose;
		}
	}

	public void Close()
	{
		// The callback runs before the next message replaces onClose, so it always belongs to the
		// message being dismissed.
		if(onClose != null)
			onClose();

		if(queue.Count > 0)
		{
			var q = queue.Dequeue();
			label.text = q.message;
			onClose = q.onClose;
		}
		else
		{
			this.gameObject.SetActive(false);
		}
	}

    //サーバー接続が出来ない際のエラーハンドリング処理
    public static int ErrorCodeCheck(string msg)
    {
        //通信エラー
        if (msg.IndexOf("java.") >= 0)
        {
            // All checks are substring searches anywhere in the text, so a message containing
            // "1404" also yields 1; the first group is tested before "500".
            return 1;
        }
        //ステータスコード
        if (msg.IndexOf("401") >= 0 ||
            msg.IndexOf("403") >= 0 ||
            msg.IndexOf("404") >= 0 ||
            msg.IndexOf("440") >= 0 ||
            msg.IndexOf("503") >= 0)
        {
            return 1;
        }
        if (msg.IndexOf("500") >= 0)
        {
            return 2;
        }

        return 0;
    }
    //メンテナンスの際のハンドリングの処理
    //メンテの際はステータスコード600をレスポンスとして返すようになっている
    public static bool MaintenanceCodeCheck(string msg)
    {
        // QueueMessage tests this before ErrorCodeCheck, so a text holding both "600" and "500"
        // becomes the maintenance message.
        if (msg.IndexOf("600") >= 0)
        {
            return true;
        }
        return false;
    }
}
