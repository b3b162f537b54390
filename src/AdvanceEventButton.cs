/*
 * Shows a banner for one event on the my-room screen and opens that event's world when it is
 * tapped. Init stores the event, the MyRoomTop receiver and a method name. It also dims the banner
 * with a mask until stage 10020 is cleared (offline play never dims it) and loads the event's open
 * or closed banner image. OnButtonClick finds the event's world and fetches its quest info. It
 * then records the selection in MenuGameData and calls the stored method on MyRoomTop by name.
 */
using System;
using UnityEngine;

/// <summary>
/// イベント開催中のバナー
/// </summary>
public class AdvanceEventButton : MonoBehaviour
{
	[SerializeField, AttachedUnity]
	private UITexture m_Texture;

	[SerializeField] GameObject _MaskFilter;

	private MyRoomTop m_MyRoomTop;
	private string m_Method;

	private MstEvent.Param m_mstEvent;
	private bool m_Open;

	public MstEvent.Param GetMstEvent() { return this.m_mstEvent; }

	public void SetLockMask(bool isLock)
	{
		_MaskFilter.SetActive(isLock);
	}

	public void Init(MstEvent.Param mstEvent, bool open, MyRoomTop myRoomTop, string method)
	{
		this.m_MyRoomTop = myRoomTop;
		this.m_Method = method;
		this.m_mstEvent = mstEvent;
		this.m_Open = open;

		if(PlayerManager.IsStageCleared(10020) == true || Player.offline) {
			SetLockMask(false);
		}
		else {
			SetLockMask(true);
		}

		// When open is true, openSignUrl is used, otherwise closedSignUrl; a null or empty URL
		// leaves the texture untouched.
		string path = "";
		if (this.m_Open == true)
		{
			path = this.m_mstEvent.openSignUrl;
		}
		else
		{
			path = this.m_mstEvent.closedSignUrl;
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
	            // The download is asynchronous. The callback compresses the texture and assigns
	            // it, and any exception is only logged, so the texture keeps what it had.
	            JsonRpc.instance.DownloadSignleFile(path,
	                (www) =>
	                {
	                    // テクスチャ貼り付け
	                    try
	                    {
	                        Texture2D tex = www.texture;
	                       tex.Compress(true);
	                       this.m_Texture.mainTexture = tex;
	                    }
	                    catch (System.Exception exception)
	                    {
	                        Debug.Log(exception.ToString());
	                    }
	                });
	        }
		}
	}

	public void OnButtonClick()
	{
		// イベントワールドIDからバナーを検索する
		int banner_index = MenuGameData.GetInstance().SearchEventWorld(this.m_mstEvent.mstWorldId);
		// A negative index means the event world is not in MenuGameData.EventWorlds, so the tap
		// does nothing.
		if (0 <= banner_index)
		{
			int mst_world_id = this.m_mstEvent.mstWorldId;
			WorldType world_type = MenuGameData.GetInstance().EventWorlds[banner_index].worldType;

			WaitingAnimation.instance.SetConnecting(true);

			print("worldType : " + world_type + " / mstWorldId : " + mst_world_id);

			// The callbacks capture banner_index and use it to index EventWorlds once the response
			// arrives. The connecting indicator is cleared on both success and error.
			Player.GetQuestInfo(world_type, mst_world_id,
				(res) =>
				{
					WaitingAnimation.instance.SetConnecting(false);

					MenuGameData.GetInstance().SelectEvent = this.m_mstEvent.id;
					MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().EventWorlds[banner_index];
					// DontRequireReceiver means no error is raised if MyRoomTop has no method with
					// this name.
					this.m_MyRoomTop.SendMessage(this.m_Method, SendMessageOptions.DontRequireReceiver);
				},
				(error) =>
				{
					print("error : " + error);
					WaitingAnimation.instance.SetConnecting(false);
				});
		}
	}
}
