/*
 * Shows an event ranking page that switches between an overall list and a list of users near the
 * player, both read from Player's static ranking arrays. BeginPageIn picks the list from
 * MenuGameData.RankingViewMode, sizes the scroll view to that array's length and fills in the
 * player's own rank and points. EndPageOut frees the scroll area and its stock. The toggle
 * handlers rebuild the view and store the new mode, which OnProfileClick reads to index the
 * matching array.
 */
using UnityEngine;
using System;

public class AdvanceRankingListView : SubPageContent
{
	[SerializeField]
	MyRoomTop		m_MyRoomTop;
	[SerializeField]
	GameObject		m_UIRoot;
	[SerializeField]
	CameraListView	m_CameraListView;
	[SerializeField]
	UILabel			m_EventName;
	[SerializeField]
	GameObject      m_ListEmpty;

	[SerializeField] UITexture	_BannerTexture;
	[SerializeField] UIToggleButton	_RankingChangeToggle;
	[SerializeField] UILabel	_EventPoint;
	[SerializeField] UILabel	_Ranking;
	[SerializeField] UILabel	_RankingTitle;


	private static JsonRpc.OnErrorCallback s_OnErrorCallback;

	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		m_UIRoot.SetActive(true);
		m_CameraListView.gameObject.SetActive(true);
		_RankingChangeToggle.gameObject.SetActive(true);

		// 表示する一覧データ数を決定
		int	disp_count = 0;
		// Mode 0 selects the overall list with the toggle off; any other value selects the
		// near-user list with the toggle on. A null array counts as zero rows.
		if( MenuGameData.GetInstance().RankingViewMode == 0 ) {
			disp_count = (Player.eventUpperUserRankings == null ) ? 0 : Player.eventUpperUserRankings.Length;

			// 全体ランク
			_RankingChangeToggle.value = false;
			if( _RankingTitle != null ) {
				_RankingTitle.text = "全体ランキング";
			}
		}
		else {
			disp_count = (Player.eventNearUserRankings == null ) ? 0 : Player.eventNearUserRankings.Length;

			// 個人ランク
			_RankingChangeToggle.value = true;
			if( _RankingTitle != null ) {
				_RankingTitle.text = "個人ランキング";
			}
		}

		// スクロールビューを再構築
		m_CameraListView.ResetScrollArea( disp_count );
		
		// 一覧に1件も表示するものがなかったら
		m_ListEmpty.SetActive( 0 == disp_count );

		// テキスト指示
		if( m_ListEmpty.GetComponent<UILabel>() != null ) {
			// The text is set whether or not the empty marker is visible.
			m_ListEmpty.GetComponent<UILabel>().text = "ランキング集計中です";
		}

		MstEvent.Param	mst = MstEvent.instance.Search( MenuGameData.GetInstance().SelectEvent );
		if( mst != null ) {
			m_EventName.text = mst.name;
		}

		// オフライン時はサンプル表示
		if( Player.offline ) {
			// Offline, the view is rebuilt with three rows whatever the array held, but the empty
			// marker keeps the state computed from the real count above.
			m_CameraListView.ResetScrollArea( 3 );
		}

		// 自分のランキングを更新します
		EventRanking	eventRanking = GetSelfRanking();
		// The defaults stay when the player is not in the near-user list. Rank -1 shows as out of
		// ranking; otherwise rank 12, for example, becomes "12位".
		_Ranking.text = "-     ";
		_EventPoint.text = "0";
		if( eventRanking != null ) {
			if( eventRanking.rank == -1 ) {
				_Ranking.text = "ランク外";
			}
			else {
				_Ranking.text = eventRanking.rank.ToString() + "位";
			}
			_EventPoint.text = eventRanking.event_point.ToString();
		}
	}

	public override void EndPageIn(WinMoniker thisMoniker)
	{
	}

	public override void BeginPageOut(WinMoniker thisMoniker)
	{
		_RankingChangeToggle.gameObject.SetActive(false);

		MenuGameData.GetInstance().PrevMoniker = thisMoniker;
	}

	public override void EndPageOut(WinMoniker thisMoniker)
	{
		// Both page-out steps record this moniker as PrevMoniker.
		m_CameraListView.DeleteScrollArea();
		m_CameraListView.DeleteStock();
		
		m_UIRoot.SetActive(false);
		m_CameraListView.gameObject.SetActive(false);

		MenuGameData.GetInstance().PrevMoniker = thisMoniker;
	}

	/// <summary>
	///  自分のランキングを取得します
	/// </summary>
	public static EventRanking GetSelfRanking()
	{
		// Only the near-user list is searched, matching on user id. Returns null when that list is
		// null or the player is not in it.
		if( Player.eventNearUserRankings != null ) {
			foreach( EventRanking info in Player.eventNearUserRankings ) {
				if( info != null ) {
					print(info.rank + "/" + info.user_id + "/" + info.name + "/" + info.leader_mst_unit_id + "/" + info.event_point);
					if( info.user_id == Player.user.id ) {
						return info;
					}
				}
			}
		}
		return null;
	}

	private void LoadEventBanner(MstEvent.Param mst, bool isOpen)
	{
		print("LoadEventBanner");

		var openUrl = isOpen ? mst.openSignUrl : mst.closedSignUrl;

		openUrl = openUrl.Replace("[StreamingAssets]", Application.streamingAssetsPath);

		if(openUrl.StartsWith("file://") && 0 < openUrl.IndexOf("jar:file://"))
		{
			openUrl = openUrl.Substring(7);
		}

		if(JsonRpc.instance != null) {
			JsonRpc.instance.DownloadSignleFile(
				openUrl,
				delegate (WWW www) {
				// A failure reading or compressing the texture is only logged, and the banner
				// keeps its current texture.
				try {
					Texture2D	tex = www.texture;
					tex.Compress(true);

					_BannerTexture.mainTexture = tex;
				}
				catch(Exception e) {
					Debug.Log(e.ToString());
				}
			},
			null
				);
		}
	}

	private void OnProfileClick(AdvanceRankingListContent sender)
	{
		print("++++++++++ OnProfileClick");

		// sender.Index is used as a position in whichever array the current mode selects.
		EventRanking info = null;
		if( MenuGameData.GetInstance().RankingViewMode == 0 ) {
			info = Player.eventUpperUserRankings[sender.Index];
		}
		else {
			info = Player.eventNearUserRankings[sender.Index];
		}

		if( info != null ) {
			// The connecting indicator is cleared in both the success and error callbacks.
			WaitingAnimation.instance.SetConnecting(true);
			JsonRpc.instance.Profile(info.user_id,
				delegate (JsonRpc.ProfileRes res) {
					WaitingAnimation.instance.SetConnecting(false);
					MenuGameData.GetInstance().ForcusProfile = res.profile;

					m_MyRoomTop.OnFriendsProfileClick();
				},
				delegate(string error) {
					WaitingAnimation.instance.SetConnecting(false);
				});
		}
	}

	/// <summary>
	///  全体ランキングに変更する
	/// </summary>
	public void OnChangeOverallRanking()
	{
		print("+++++ OnChangeOverallRanking");

		if( _RankingTitle != null ) {
			_RankingTitle.text = "全体ランキング";
		}
		// The title changes even when the array is null, but the list and RankingViewMode then
		// stay as they were. Otherwise the list object is deactivated and reactivated around the
		// mode change, and the view is rebuilt to the array's length.
		if( Player.eventUpperUserRankings != null ) {
			foreach( EventRanking info in Player.eventUpperUserRankings ) {
				if( info != null ) {
					print(info.rank + "/" + info.user_id + "/" + info.name + "/" + info.leader_mst_unit_id + "/" + info.event_point);
				}
			}
			m_CameraListView.DeleteScrollArea();
			m_CameraListView.DeleteStock();
			m_CameraListView.gameObject.SetActive(false);
			MenuGameData.GetInstance().RankingViewMode = 0;
			m_CameraListView.gameObject.SetActive(true);
			m_CameraListView.ResetScrollArea( Player.eventUpperUserRankings.Length );
			m_CameraListView.draggableCamera.OnScrollBar();
		}
	}

	/// <summary>
	///  個人ランキングに変更する
	/// </summary>
	public void OnChangeSelfRanking()
	{
		print("+++++ OnChangeSelfRanking");

		if( _RankingTitle != null ) {
			_RankingTitle.text = "個人ランキング";
		}
		// Same steps as OnChangeOverallRanking, with mode 1 and the near-user array.
		if( Player.eventNearUserRankings != null ) {
			foreach( EventRanking info in Player.eventNearUserRankings ) {
				if( info != null ) {
					print(info.rank + "/" + info.user_id + "/" + info.name + "/" + info.leader_mst_unit_id + "/" + info.event_point);
				}
			}
			m_CameraListView.DeleteScrollArea();
			m_CameraListView.DeleteStock();
			m_CameraListView.gameObject.SetActive(false);
			MenuGameData.GetInstance().RankingViewMode = 1;
			m_CameraListView.gameObject.SetActive(true);
			m_CameraListView.ResetScrollArea( Player.eventNearUserRankings.Length );
			m_CameraListView.draggableCamera.OnScrollBar();
		}
	}

}
