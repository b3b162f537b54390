/*
 * Gacha banner on the my-room screen that loads its image at Start from MenuGameData's gacha icon
 * URL.
 */
using UnityEngine;

/// <summary>
/// マイルームのガチャバナー
/// </summary>
public class GachaBannerButton : MonoBehaviour {

	[SerializeField]
	UITexture _Texture;

	void Start () {
		Init(MenuGameData.GetInstance().GachaIconURL);
	}

	public void Init(string path)
	{
		if(!string.IsNullOrEmpty(path))
		{
			path = path.Replace("[StreamingAssets]", Application.streamingAssetsPath);
			if(path.StartsWith("file://") && 0 < path.IndexOf("jar:file://"))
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
	                  _Texture.mainTexture = tex;
	              }
	              catch (System.Exception exception)
	              {
	                  Debug.Log(exception.ToString());
	              }
	          });
	      }
		}
	}
}
