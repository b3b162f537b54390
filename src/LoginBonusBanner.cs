/*
 * Downloads a login bonus banner image from the given URL into the UITexture, sized to the image.
 * On click it sends m_Method to the target with this banner, when both are set.
 */
using System;
using UnityEngine;

public class LoginBonusBanner : MonoBehaviour {
	[SerializeField]
	private UITexture _Texture;

	private GameObject m_Target;
	private string m_Method;

	public void Init( string url,
	                 GameObject target,
	                 string method )
	{
		m_Target = target;
		m_Method = method;
		
		string imageUrl = url;
		Debug.Log( "BannerImageURL:" + imageUrl );
		imageUrl = imageUrl.Replace( "[StreamingAssets]", Application.streamingAssetsPath );
		if( imageUrl.StartsWith( "file://" ) && 0 < imageUrl.IndexOf( "jar:file://" ) )
		{
			imageUrl = imageUrl.Substring( 7 );
		}

		if( JsonRpc.instance != null )
			JsonRpc.instance.DownloadSignleFile( imageUrl, 
			    ( WWW www ) => { //取得成功
				   try
				   {
					  Texture2D tex       = www.texture;
					  tex.Compress(true);
				      _Texture.width     = tex.width;
				      _Texture.height    = tex.height;
				      _Texture.mainTexture = tex;
				   }
				   catch( Exception e )
				   {
					    Debug.Log( e.ToString() );
				   }
				},
			    null );
	}


	public void OnButtonClick( )
	{
		if( m_Target != null && false == string.IsNullOrEmpty( m_Method )  ) {
			m_Target.SendMessage( m_Method, this, SendMessageOptions.DontRequireReceiver );
		}
	}

}
