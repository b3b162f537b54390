/*
 * Banner that takes the player back to the normal world list, focused on the last normal world
 * they used. Init stores the MyRoomTop receiver and method name. It then loads the texture set in
 * the inspector, turning SwitchUI on when the texture is applied and off if applying it throws.
 * Unlike the event banners, it has no lock mask.
 */
using System;
using UnityEngine;

/// <summary>
/// べリアルの砦バナー
/// </summary>
public class AdvanceScenarioButton : MonoBehaviour
{
    private MyRoomTop m_MyRoomTop;
	private string m_Method;

	[SerializeField, AttachedUnity]
	private UITexture m_Texture;

	[SerializeField]
	private string m_TexturePath;

	[SerializeField, AttachedUnity]
	private SwitchUI m_SwitchUI;

    public void Init(MyRoomTop myRoomTop, string method)
    {
        this.m_MyRoomTop = myRoomTop;
        this.m_Method = method;

		string path = this.m_TexturePath;

		// A null or empty path skips loading, and SwitchUI keeps its current state.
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
	                       this.m_Texture.mainTexture = tex;
						   m_SwitchUI.SwitchChange(true);
	                    }
	                    catch (System.Exception exception)
	                    {
	                        Debug.Log(exception.ToString());
						   m_SwitchUI.SwitchChange(false);
	                    }
	                });
	        }
		}
    }


    public void OnButtonClick()
    {
        // The list is rebuilt before searching, so the index refers to the current NormalWorlds.
        MenuGameData.GetInstance().InitNormalWorldList();
        // LocalLastNormalWorld is searched in NormalWorlds; if it is not found (negative index),
        // the first normal world is focused instead. SelectEvent is reset to 0 in both branches,
        // which clears any event selection.
        int idx = MenuGameData.GetInstance().SearchNormalWorld(MenuGameData.GetInstance().LocalLastNormalWorld);
		if(0 <= idx) {
			MenuGameData.GetInstance().SelectEvent = 0;
            MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[idx];
		}
		else {
			MenuGameData.GetInstance().SelectEvent = 0;
            MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[ 0];
		}
		this.m_MyRoomTop.SendMessage(this.m_Method, SendMessageOptions.DontRequireReceiver);
    }
}
