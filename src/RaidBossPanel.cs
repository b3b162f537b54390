/*
 * Lists the player's raid bosses in a scrolling view and handles the actions on each entry. Page
 * lifecycle callbacks build the list sized to Player.raidstages on entry and tear it down on exit.
 * Button handlers do one of four things: forward the chosen stage to the advance map, claim the
 * defeat reward through chained server calls, request support, or resync raid data. The
 * server-calling handlers first find the event id from the focused world's stages, then rebuild
 * the list from the refreshed Player.raidstages.
 */
using UnityEngine;
using System;

/// <summary>
/// Payload for AdvanceMapView.OnBossButtonClick, holding the selected raid stage.
/// </summary>
public class BossSelectEvent
{
    public RaidStage raidstage;
}

public class AdvanceBossListView : SubPageContent
{
    #region variables
    /// <summary>マイルーム</summary>
    [SerializeField] private MyRoomTop m_MyRoomTop;
    /// <summary>ルート</summary>
    [SerializeField] private GameObject m_UIRoot;
    /// <summary>カメラリスト</summary>
    [SerializeField] private CameraListView m_CameraListView;
    /// <summary>進攻マップ</summary>
    [SerializeField] private AdvanceMapView m_AdvanceMapView;
	/// <summary>イベント名</summary>
	[SerializeField] private UILabel m_EventName;
	/// <summary>討伐報酬ダイアログ</summary>
	[SerializeField] private GameObject m_RewardDlg;
	/// <summary>ボスがいない時アンカー</summary>
	[SerializeField] private GameObject m_BossEmpty;
	/// <summary>ランキング変動確認トグル</summary>
	[SerializeField] private UIToggleButton _RankingChangeToggle;
	/// <summary>ポイント表示</summary>
	[SerializeField] private UILabel _EventPoint;
	/// <summary>ランキング表示</summary>
	[SerializeField] private UILabel _Ranking;
	/// <summary>レイド情報ハイライト</summary>
	[SerializeField] private UIButtonHighlight _RaidBossHighlight;
    #endregion
    #region functions
    /// <summary>
    /// ページが開き始めた時点のイベント
    /// </summary>
    public override void BeginPageIn(WinMoniker thisMoniker)
	{
		m_UIRoot.SetActive( true );
		m_CameraListView.gameObject.SetActive( true );
		// The row count follows Player.raidstages, so a row index points at the same position in
		// that array.
		m_CameraListView.ResetScrollArea(Player.raidstages.Length);
		m_BossEmpty.SetActive( Player.raidstages.Length==0 );

		// イベント名
		MstEvent.Param eventData = MstEvent.instance.Search( MenuGameData.GetInstance().SelectEvent );
		if( null != eventData ){
			m_EventName.text = eventData.name;

			EventRanking myRanking = AdvanceRankingListView.GetSelfRanking();
			// These placeholders stay when no self ranking exists. A rank of -1 shows the
			// out-of-ranking label.
			_Ranking.text = "-     ";
			_EventPoint.text = "0";
			if( null != myRanking ){
				// ランキング
				if( myRanking.rank == -1 ){
					_Ranking.text = "ランク外";
				}else{
					_Ranking.text = myRanking.rank.ToString() + "位";
				}
				_EventPoint.text = myRanking.event_point.ToString();
			}

			// オフラインの場合は3件でスクロール領域を作り直す
			if( Player.offline ){
				m_CameraListView.ResetScrollArea(3);
			}
		}

		
		print("Player.raidstages : " + Player.raidstages );
	}

	/// <summary>
	/// ページが開ききったタイミングのイベント
	/// </summary>
	public override void EndPageIn(WinMoniker thisMoniker)
	{
		_RaidBossHighlight.EnableHighlight();
	}

    /// <summary>
    /// ページが閉じ始めた時点のイベント
    /// </summary>
    public override void BeginPageOut(WinMoniker thisMoniker)
    {
        // Stores this page's moniker in MenuGameData as the previous page.
        MenuGameData.GetInstance().PrevMoniker = thisMoniker;
    }

    /// <summary>
    /// ページが閉じ終わったイベント
    /// </summary>
    public override void EndPageOut(WinMoniker thisMoniker)
    {
        // Releases the list rows and their stock before hiding the page.
        m_CameraListView.DeleteScrollArea();
        m_CameraListView.DeleteStock();

        m_UIRoot.SetActive( false );
		m_CameraListView.gameObject.SetActive( false );
    }

    /// <summary>
    /// Aボタンタップ
    /// </summary>
    public void OnAClick(AdvanceBossListContent sender)
    {
        BossSelectEvent selectEvent = new BossSelectEvent();
        // sender.Index picks the raid stage at the same position as the tapped row.
        selectEvent.raidstage = Player.raidstages[sender.Index];
        m_AdvanceMapView.OnBossButtonClick(selectEvent);
    }

    /// <summary>
    /// Bボタンタップ
    /// </summary>
    public void OnBClick(AdvanceBossListContent sender)
    {
        // Scans the focused world's stages for a raid event with a matching MstEvent. When several
        // match, the last one found sets eventId; when none match, eventId stays 0.
        var world = MenuGameData.GetInstance().ForcusWorld;
        int eventId = 0;
        var stages = MstStage.instance.list.FindAll(it => it.worldId == world.mst_id);
        foreach (var stg in stages)
        {
            if (0 < stg.mstRaidEventId)
            {
                var evt = MstEvent.instance.list.Find(it => it.mstRaidEventId == stg.mstRaidEventId);
                if (evt != null)
                {
                    eventId = evt.id;
                }
            }
        }

        int currentPartyCount = 0; // 現在のパーティー構築数
        int currentUnitCount = 0; // 現在のパーティー構成ユニット数


        // Fairy units are skipped. currentPartyCount counts the remaining units with a nonzero
        // party_id, and currentUnitCount counts all remaining units, including those without a
        // master record.
        foreach (var unit in Player.units){
            var mstUnit = MstUnit.instance.Search(unit.mst_id);
            if (mstUnit != null && mstUnit.type == UnitType.Fairy){
                continue;
            }

            if (unit.party_id != 0)
            {
                currentPartyCount += 1;
            }
            currentUnitCount += 1;
        }

        WaitingAnimation.instance.SetConnecting( true );
        // The calls run in order: claim the reward, reload user info, reload raid info, then
        // rebuild the list and open the reward dialog with the claim response. Each failure hides
        // the waiting indicator and shows its own error message.
        Player.RaidReward(Player.raidstages[sender.Index].id // 討伐実施ボス
            , res =>
            {
                Player.GetUserInfo(res2 =>
                {
                    Player.GetRaidInfo(eventId //ここはボスのステージと同じイベントのはず
                    , res3 =>
                    {
						WaitingAnimation.instance.SetConnecting( false );

        				m_CameraListView.DeleteScrollArea();
        				m_CameraListView.DeleteStock();
						m_CameraListView.ResetScrollArea(Player.raidstages.Length);
						m_BossEmpty.SetActive( Player.raidstages.Length==0 );
						// 報酬モーダル表示
						GameObject goParent = GameObject.Instantiate( m_RewardDlg );
						RaidRewardDialog raidDlg = goParent.GetComponent<RaidRewardDialog>();
						print( "+++++ OpenResult ここでイベント情報を表示するか決める : " + MenuGameData.GetInstance().SelectEvent );
						// Any selected event id above 0 marks the result as an event battle.
						bool isEventBattle = (MenuGameData.GetInstance().SelectEvent > 0);
						raidDlg.OpenResult( res, currentPartyCount, currentUnitCount,null,isEventBattle );
                    }
                    , error =>
                    {
                        WaitingAnimation.instance.SetConnecting( false );
				        MessageDialog.OpenOK("エラー", "同期エラー(2):" + error, 0.15f );
                    });
                },
                            (string error) =>
                            {
                                WaitingAnimation.instance.SetConnecting(false);
                                MessageDialog.OpenOK("エラー", "同期エラー(1):" + error, 0.15f );
                            });

            }
            , error_cd =>
            {
                WaitingAnimation.instance.SetConnecting( false );
                // If the server error code has a matching error word, that text is shown.
                // Otherwise a generic failure message is shown.
                MstErrorWord.Param ew = MenuNetworkManager.GetErrorWord(error_cd);
                if (ew != null)
                {
                    MessageDialog.OpenOK("討伐失敗", ew.word,0.15f);
                }
                else
                {
                    MessageDialog.OpenOK("討伐失敗", "討伐に失敗しました。",0.15f);
                }
            });

    }

	/// <summary>
	/// Cボタンタップ
	/// </summary>
	public void OnCClick(AdvanceBossListContent sender)
	{
        var world = MenuGameData.GetInstance().ForcusWorld;
        int eventId = 0;
        var stages = MstStage.instance.list.FindAll(it => it.worldId == world.mst_id);
        foreach (var stg in stages)
        {
            if (0 < stg.mstRaidEventId)
            {
                var evt = MstEvent.instance.list.Find(it => it.mstRaidEventId == stg.mstRaidEventId);
                if (evt != null)
                {
                    eventId = evt.id;
                }
            }
        }

        // 戦力確認を伴わない協力要請
        WaitingAnimation.instance.SetConnecting(true);
        // After the support request succeeds, raid info is reloaded. The list is then reset to
        // zero rows and rebuilt with the new stage count.
        Player.RaidRequest(Player.raidstages[sender.Index].id
                            , res =>
                            {
                                Player.GetRaidInfo(eventId
                                                    , res2 =>
                                                    {
                                                        WaitingAnimation.instance.SetConnecting(false);
                                                        m_CameraListView.ResetScrollArea(0);
                                                        m_CameraListView.ResetScrollArea(Player.raidstages.Length);

                                                    }
                                                    , error =>
                                                    {
                                                        WaitingAnimation.instance.SetConnecting( false );
                                                        MessageDialog.OpenOK("エラー", "同期エラー(3):" + error,0.15f);
                                                    });

                                WaitingAnimation.instance.SetConnecting(false);
                            }
                            , error =>
                            {
                                WaitingAnimation.instance.SetConnecting( false );
                                MessageDialog.OpenOK("エラー", "協力要請エラー:" + error,0.15f);
                            });

    }


    /// <summary>
    /// 協力要請結果
    /// </summary>
    public void OnRequestingSupport(AdvanceBossListContent sender)
    {
        // Requesting support runs the same flow as the C button.
        OnCClick(sender);
    }

    /// <summary>
    /// 協力要請受理
    /// </summary>
    public void OnRequestedSupport(AdvanceBossListContent sender)
    {
    }

    /// <summary>
    /// 初回出撃
    /// </summary>
    public void OnFirstAttack(AdvanceBossListContent sender)
    {
        // Each attack variant forwards to the A button handler.
        OnAClick(sender);
    }

    /// <summary>
    /// 救援出撃
    /// </summary>
    public void OnSupportAttack(AdvanceBossListContent sender)
    {
        OnAClick(sender);
    }

    /// <summary>
    /// 通常出撃
    /// </summary>
    public void OnAttack(AdvanceBossListContent sender)
    {
        OnAClick(sender);
    }

    /// <summary>
    /// 報酬受取
    /// </summary>
    public void OnReward(AdvanceBossListContent sender)
    {
        // Receiving a reward runs the B button reward flow.
        OnBClick(sender);
    }

    /// <summary>
    /// 削除受け取り
    /// </summary>
    public void OnDelete(AdvanceBossListContent sender)
    {
        // Finds the event id the same way as OnBClick, then only reloads raid info and resizes the
        // list.
        var world = MenuGameData.GetInstance().ForcusWorld;
        int eventId = 0;
        var stages = MstStage.instance.list.FindAll(it => it.worldId == world.mst_id);
        foreach (var stg in stages)
        {
            if (0 < stg.mstRaidEventId)
            {
                var evt = MstEvent.instance.list.Find(it => it.mstRaidEventId == stg.mstRaidEventId);
                if (evt != null)
                {
                    eventId = evt.id;
                }
            }
        }

        WaitingAnimation.instance.SetConnecting( true );
        Player.GetRaidInfo(eventId, res2 =>
        {
            WaitingAnimation.instance.SetConnecting( false );
            m_CameraListView.ResetScrollArea(Player.raidstages.Length);

                                                        
        }
        , error =>
        {
            WaitingAnimation.instance.SetConnecting( false );
            MessageDialog.OpenOK("エラー", "同期エラー(3):" + error, 0.15f );
        });
    }

    /// <summary>
    /// 戻るボタン
    /// </summary>
    public void OnBackButtonClicked()
    {
        // Returns to the advance map through MyRoomTop.
        m_MyRoomTop.OnAdvanceMapClick();
    }

    #endregion
}
