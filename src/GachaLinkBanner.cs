/*
 * Shows a gacha banner in a swipeable list, with Init downloading the banner image into the
 * UITexture. A click sends m_Method to the target with this banner as the argument, so the
 * receiver can read the entry through GetGachalist. Swiping is paused while the banner is pressed.
 */
using System;
using UnityEngine;

public class GachaLinkBanner : MonoBehaviour
{
	[SerializeField]
	private UITexture m_Texture;

	private TBSwipe m_TBSwipe;
	private GameObject m_Target;
	private string m_Method;
	private Gachalist m_Gachalist;
	private bool m_Reset;

	public Gachalist GetGachalist()
	{
		return m_Gachalist;
	}

	public void Init( TBSwipe swipe,
	                 Gachalist gachalist,
	                 GameObject target,
	                 string method )
	{
		m_TBSwipe = swipe;
		m_Target = target;
		m_Method = method;
		m_Gachalist = gachalist;
		
		string imageUrl = gachalist.banner_url;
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
					                                  // Errors reading or compressing the texture are
					                                  // logged and leave the texture unchanged; null is
					                                  // passed as the failure callback.
					                                  Texture2D tex       = www.texture;
					                                  tex.Compress(true);
				                                	  m_Texture.width     = tex.width;
				                                  	  m_Texture.height    = tex.height;
				                                      m_Texture.mainTexture = tex;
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
		// Nothing is sent unless both a target and a method name are set.
		if( m_Target != null && false == string.IsNullOrEmpty( m_Method )  ) {
			m_Target.SendMessage( m_Method, this, SendMessageOptions.DontRequireReceiver );
		}
	}

	void OnPress( bool isPressed )
	{
		if( isPressed )
			m_TBSwipe.enabled = false;
		else
			m_Reset  = true;
	}
	
	void LateUpdate()
	{
		if( m_Reset == true ) {
			m_TBSwipe.enabled = true;
			m_Reset = false;
		}
	}
}
