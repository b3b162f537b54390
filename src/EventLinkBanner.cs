/*
 * Shows an event banner in a swipeable list. Init picks the open or closed image and downloads it
 * into the UITexture. A click fetches quest info for the event's world before notifying the room
 * screen, and a press switches the swipe off until the frame in which the press ends.
 */
using System;
using UnityEngine;

public class EventLinkBanner : MonoBehaviour {
	[SerializeField]
	private UITexture m_Texture;
	
	private TBSwipe m_TBSwipe;
	private MyRoomTop m_MyRoomTop;
	private string m_Method;
	private MstEvent.Param m_mstEvent;
	private bool m_Open;
	private bool m_Reset;

	public MstEvent.Param GetMstEvent()
	{
		return m_mstEvent;
	}
	
	public void Init(TBSwipe swipe, MstEvent.Param mstEvent, bool open, MyRoomTop myRoomTop, string method)
	{
		m_TBSwipe = swipe;
		m_MyRoomTop = myRoomTop;
		m_Method = method;
		m_mstEvent = mstEvent;
		m_Open = open;

		string imageUrl;
		if( m_Open )
			imageUrl = m_mstEvent.openBanner;
		else
			imageUrl = m_mstEvent.closedBanner;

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
					                                  // The UITexture is resized to the image's own size,
					                                  // and any failure reading or compressing the texture
					                                  // is only logged.
					                                  Texture2D tex       = www.texture;
				                                      tex.Compress( true );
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
		int idx = MenuGameData.GetInstance().SearchEventWorld( m_mstEvent.mstWorldId );

		// A negative index means the event's world is not among the loaded event worlds, so the
		// click does nothing.
		if( 0 <= idx )
		{
			WaitingAnimation.instance.SetConnecting( true );
			Player.GetQuestInfo( MenuGameData.GetInstance().EventWorlds[idx].worldType, m_mstEvent.mstWorldId,
			                    ( JsonRpc.QuestRes res ) => { //取得成功
				                   WaitingAnimation.instance.SetConnecting( false );

				                	// The selection is stored before SendMessage so the handler
				                	// named by m_Method can read it; a failed request only clears
				                	// the connecting indicator.
				                	MenuGameData.GetInstance().SelectEvent = m_mstEvent.id;
				                	MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().EventWorlds[idx];
				                    m_MyRoomTop.SendMessage( m_Method, SendMessageOptions.DontRequireReceiver );
			                    },
			                    ( string error ) => { //取得失敗
				                   WaitingAnimation.instance.SetConnecting( false );
			                    } );
		}
	}

	void OnPress( bool isPressed )
	{
		// Re-enabling waits for LateUpdate, so the swipe stays off for the rest of the frame in
		// which the press ends.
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
