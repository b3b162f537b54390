/*
 * About once per real-time second while Player is initialized, toggles the mission and news marks
 * by comparing timestamp strings stored in PlayerPrefs with the player's current values. It also
 * copies a changed mission timestamp into a separate effect key. Page-in preloads the timer so the
 * first frame refreshes, and fires a tutorial event.
 */
using UnityEngine;

public class MainHeaderControl : SubPageContent
{
	//! ミッション更新インジケータ.
	public GameObject m_MissionNewMark;
	//! お知らせ未読インジケータ.
	public GameObject m_MailNewMark;
	//! ミッションクリアエフェクト.
	public GameObject m_MissionNewEffect;

	private float m_TimeSpan;
	private float m_Now = -1.0f;

	public override void BeginPageIn( WinMoniker thisMoniker )
	{
		this.m_TimeSpan = 1.0f;			// 必ずデータが表示されるように、一定時間を溜めておく
		TutorialController.instance.EventFire("MainHeaderControl/Initialize");
	}

	public override void EndPageIn( WinMoniker thisMoniker ) { }

	public override void BeginPageOut( WinMoniker thisMoniker ) { }

	public override void EndPageOut( WinMoniker thisMoniker ) { }

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update()
	{
		float now = Time.realtimeSinceStartup;
		// Large negative gaps are clamped to zero. With m_Now starting at -1, the first frame adds
		// now + 1.
		this.m_TimeSpan += Mathf.Max(0.0f, now - this.m_Now);
		this.m_Now = now;
		if ( 1.0f <= this.m_TimeSpan )
		{
			if ( Player.initialized )
			{
				this.m_TimeSpan = 0.0f;

				// ミッション更新インジケータ.
				this.m_MissionNewMark.SetActive( 0 != string.Compare( PlayerPrefs.GetString( "update_mission_cleared_at", string.Empty ),
																		 Player.user_update_mission_cleared_at() ) );

				// お知らせ未読インジケータ.
				this.m_MailNewMark.SetActive   ( 0 != string.Compare( PlayerPrefs.GetString( "update_news_at", string.Empty ),
																		 Player.update_news_at() ) );

				// ミッションクリアエフェクトのタイムスタンプが更新されていれば保存する処理
				if ( PlayerPrefs.GetString( "update_mission_cleared_at_eff", string.Empty ).CompareTo( Player.user_update_mission_cleared_at() ) != 0 )
				{
					// The value is written and saved only when it has changed, so Save does not
					// run every second. The two keys that drive the marks are only read here.
					PlayerPrefs.SetString( "update_mission_cleared_at_eff", Player.user_update_mission_cleared_at() );
					PlayerPrefs.Save();
				}
			}
		}
	}
}
