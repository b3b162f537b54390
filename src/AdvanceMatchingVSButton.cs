/*
 * Matching-battle banner that loads a fixed texture path set in the inspector. When tapped, it
 * focuses the matching-battle world and then calls a method on MyRoomTop by name. Init disables
 * the UIButton component, applies the same stage 10020 lock mask as the other banners and
 * downloads the image. SwitchUI is switched on only after the texture is assigned, and off if that
 * throws.
 */
using UnityEngine;

/// <summary>
/// マッチング対戦
/// </summary>
public class AdvanceMatchingVSButton : MonoBehaviour
{
	[SerializeField] GameObject _MaskFilter;

    private MyRoomTop m_MyRoomTop;
	private string m_Method;

	[SerializeField, AttachedUnity]
	private UITexture m_Texture;

	[SerializeField]
	private string m_TexturePath;

	[SerializeField, AttachedUnity]
	private SwitchUI m_SwitchUI;

	public void SetLockMask(bool isLock)
	{
		_MaskFilter.SetActive(isLock);
	}

    public void Init(MyRoomTop myRoomTop, string method)
    {
        this.m_MyRoomTop = myRoomTop;
		this.m_Method = method;
		// The button is left disabled here, and nothing in this class enables it again.
		GetComponent<UIButton>().isEnabled = false;

		if(PlayerManager.IsStageCleared(10020) == true || Player.offline) {
			SetLockMask(false);
		}
		else {
			SetLockMask(true);
		}

		string path = this.m_TexturePath;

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
						   // SwitchChange(true) runs only after the texture is assigned, so a
						   // failed assignment falls into the catch and switches to false instead.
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
	
        // Takes the first MstWorld entry whose type is MatchingBattle. It then focuses the
        // FriendWorlds entry at the index SearchFriendWorld returns for that world's id.
        var world = MstWorld.instance.list.Find(it => it.worldType == WorldType.MatchingBattle);
	   MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().FriendWorlds[MenuGameData.GetInstance().SearchFriendWorld(world.id)];
	   this.m_MyRoomTop.SendMessage(this.m_Method, SendMessageOptions.DontRequireReceiver);
	
		
    }
}
