/*
 * Shows a notice banner from a BannerList entry, with Init downloading its image into the
 * UITexture. A click sends m_Method to the target with this banner, so the receiver can call
 * GetBannerList, and a press pauses the swipe.
 */
using System;
using UnityEngine;

public class NoticeLinkBanner : MonoBehaviour {
	[SerializeField]
	private UITexture m_Texture;

	private TBSwipe m_TBSwipe;
	private GameObject m_Target;
	private string m_Method;
	private BannerList m_BannerList;
	private bool m_Reset;
	
	public BannerList GetBannerList()
	{
		return m_BannerList;
	}
	
	public void Init( TBSwipe swipe,
	                 BannerList bannerList,
	                 GameObject target,
	                 string method )
	{
		m_TBSwipe = swipe;
		m_Target = target;
		m_Method = method;
		m_BannerList = bannerList;
		
		string imageUrl = bannerList.img_url;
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
					                                  // Failures reading or compressing the texture are
					                                  // only logged.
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

	public void OnButtonClick()
	{
		if( m_Target != null && false == string.IsNullOrEmpty( m_Method ) ) {
			m_Target.SendMessage( m_Method, this, SendMessageOptions.DontRequireReceiver );
		}
	}
	
	void OnPress( bool isPressed )
	{
		if( isPressed )
		{
			// The swipe is optional here; with none set, a press only toggles m_Reset.
			if( m_TBSwipe != null )
				m_TBSwipe.enabled = false;
		}
		else
			m_Reset  = true;
	}
	
	void LateUpdate()
	{
		// The swipe comes back in LateUpdate, so it stays off for the rest of the frame in which
		// the press ended.
		if( m_Reset == true ) {
			if( m_TBSwipe != null )
				m_TBSwipe.enabled = true;
			m_Reset = false;
		}
	}
}
