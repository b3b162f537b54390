/*
 * Shows the footer variant that matches the focused world's type and routes its buttons to
 * MyRoomTop screens, fetching raid or ranking data from the server first where needed. BeginPageIn
 * enables at most one of five footer objects, and EndPageIn starts a once-per-second Update loop
 * that refreshes, for versus-event worlds only, a countdown to the event battle's end. The
 * handlers share m_CurrentIndex as a repeat-tap guard: the boss and ranking handlers return early
 * while it holds their value, and BeginPageIn and OnEventStage set it back to 0.
 */
using System;
using UnityEngine;

public class AdvanceFooter : SubPageContent
{
    #region UI plate
    [SerializeField]
    MyRoomTop m_MyRoomTop;
    #endregion

    #region UI Parts
    [SerializeField]
    private GameObject _NormalFooter;

    [SerializeField]
    private GameObject _MissionFooter;

    [SerializeField]
    private GameObject _EventFooter;

    [SerializeField]
    private GameObject _VersusEventFooter;

    [SerializeField]
    private GameObject _OccupationFooter;

    [SerializeField]
    private UILabel _RelotteryTime;

    [SerializeField]
    private GameObject _RelotteryTimeParent;

    [SerializeField]
    private GameObject _EnableUpdateParent;
    #endregion

    #region Member


    #region Internal
    /// <summary>
    /// Repeat-tap guard for the handlers: 2 after OnBossTest, 3 after either ranking handler, 0
    /// after page-in or OnEventStage. It is set before any request is sent, and neither failure
    /// callback clears it.
    /// </summary>
    int m_CurrentIndex;
    /// <summary>
    /// Seconds accumulated since the last countdown refresh; it is reset only when a refresh is
    /// attempted with Player initialized.
    /// </summary>
    float m_TimeSpan;
    /// <summary>
    /// Realtime of the previous Update; the initial -1 keeps Update idle until EndPageIn sets it.
    /// </summary>
    float m_Now = -1f;
    #endregion
    #endregion

    public override void BeginPageIn(WinMoniker thisMoniker)
    {
        // Clearing the guard on each entry lets the boss and ranking buttons respond again after
        // the page is reopened.
        m_CurrentIndex = 0;
        // All five variants are hidden first, so a footer left over from a previous world never
        // stays visible next to the new one.
        _NormalFooter.SetActive(false);
        _EventFooter.SetActive(false);
        _VersusEventFooter.SetActive(false);
        _MissionFooter.SetActive(false);
        _OccupationFooter.SetActive(false);

        // The chain below enables at most one footer; world types without a branch, such as
        // FriendBattle or MatchingBattle, leave the footer empty.
        WorldItem item = MenuGameData.GetInstance().ForcusWorld;
        {
            if (item.worldType == WorldType.Normal)
            {
                _NormalFooter.SetActive(true);
            }
            else if (item.worldType == WorldType.SpecialMission)
            {
                _MissionFooter.SetActive(true);
            }
            else if (item.worldType == WorldType.EventWorld)
            {
                _EventFooter.SetActive(true);
            }
            else if (item.worldType == WorldType.VersusEvent)
            {
                _VersusEventFooter.SetActive(true);
            }
            else if (item.worldType == WorldType.CaptureBattle)
            {
                _OccupationFooter.SetActive(true);
            }
        }
    }

    public override void EndPageIn(WinMoniker thisMoniker)
    {
        // Backdating by two seconds makes the first Update add about 2 to m_TimeSpan, which
        // already passes the one-second threshold, so the countdown is filled on the first frame
        // rather than a second later.
        m_Now = Time.realtimeSinceStartup - 2f;
    }

    public override void BeginPageOut(WinMoniker thisMoniker)
    {
    }

    public override void EndPageOut(WinMoniker thisMoniker)
    {
    }

    public double GetRelotteryTime()
    {
        // Negates the span to EndAt so the value counts down. Under the sign convention used with
        // ServerTimeSpan elsewhere (a positive span once the time has passed), the result is
        // positive while the event battle is still running and zero or negative afterwards.
        return -(PlayerUtils.ServerTimeSpan(MenuGameData.GetInstance().EventBattleInfo.EndAt, DateTimeOffset.UtcNow));
    }

    void SetRelotteryTime()
    {
        if (_RelotteryTime != null)
        {
            double t = GetRelotteryTime();

            // The label text is written on every refresh, even when t is not positive; only the
            // visibility of the two parents depends on the sign.
            _RelotteryTime.text = Util.TimeToRemainingTimeDetail(t);

            // While time remains, the countdown group is shown and the update group hidden, and
            // once it runs out they swap. For example, t = 90 shows the countdown and t = -5 shows
            // the update group.
            if (t > 0)
            {
                _RelotteryTimeParent.SetActive(true);
                _EnableUpdateParent.SetActive(false);
            }
            else
            {
                _RelotteryTimeParent.SetActive(false);
                _EnableUpdateParent.SetActive(true);
            }
        }
    }

    void Update()
    {
        // Nothing accumulates until EndPageIn has moved m_Now off its initial -1.
        if (m_Now > -1f)
        {
            float now = Time.realtimeSinceStartup;
            // Max clamps any negative delta to zero, so the accumulated time can only grow.
            m_TimeSpan += Mathf.Max(0f, now - m_Now);
            m_Now = now;
            if (1f <= m_TimeSpan)
            {
                // If Player is not initialized, the span is not reset; it keeps growing, so the
                // refresh fires on the first frame after initialization.
                if (Player.initialized)
                {
                    m_TimeSpan = 0;
                    // Only versus-event worlds have the countdown. For other types the tick still
                    // resets the span but changes nothing on screen.
                    if (MenuGameData.GetInstance().ForcusWorld.worldType == WorldType.VersusEvent)
                    {
                        SetRelotteryTime();
                    }
                }
            }
        }
    }

    #region UI event listeners
    public void OnMissionDesc()
    {
        if (MenuGameData.GetInstance().ForcusWorld != null)
        {
            // Looks up the mission text by the focused world's master id; nothing opens when no
            // entry is found.
            MstSpecialMission.Param param = MstSpecialMission.instance.Search(MenuGameData.GetInstance().ForcusWorld.mst_id);
            if (param != null)
            {
                WebViewManager.Instance.OpenBrowser(gameObject, param.details, param.name, WebViewPanel.FooterType.Default);
            }
        }
    }

    public void OnEventDesc()
    {
        MstEvent.Param param = MstEvent.instance.Search(MenuGameData.GetInstance().SelectEvent);
        DateTimeOffset now = DateTimeOffset.UtcNow;
        if (param != null)
        {
            // Details open only between startAt and endAt, and end credits only between endAt and
            // expiresAt. The endAt test has opposite signs in the two branches, so at most one
            // page opens, and neither opens before the start or after expiry.
            if (0 < PlayerUtils.ServerTimeSpan(param.startAt, now) && PlayerUtils.ServerTimeSpan(param.endAt, now) < 0)
            {
                WebViewManager.Instance.OpenBrowser(gameObject, param.details, param.name, WebViewPanel.FooterType.Default);
            }

            if (0 < PlayerUtils.ServerTimeSpan(param.endAt, now) && PlayerUtils.ServerTimeSpan(param.expiresAt, now) < 0)
            {
                WebViewManager.Instance.OpenBrowser(gameObject, param.endcredits, "Endcredits", WebViewPanel.FooterType.Default);
            }
        }
    }

    public void OnEventStage()
    {
        // Routes by the selected event: with no entry it goes to the normal boss screen, eventType
        // 1 goes to the versus screen, and any other type goes to the map. Every path resets the
        // tap guard.
        MstEvent.Param param = MstEvent.instance.Search(MenuGameData.GetInstance().SelectEvent);
        if (param == null)
        {
            m_CurrentIndex = 0;
            m_MyRoomTop.OnAdvanceNormalBoss();
        }
        else
        {
            if (param.eventType == 1)
            {
                m_CurrentIndex = 0;
                m_MyRoomTop.OnAdvanceEventVSClick();
            }
            else
            {
                m_CurrentIndex = 0;
                m_MyRoomTop.OnAdvanceMapClick();
            }
        }
    }

    public void OnBossTest()
    {
        // Later taps are ignored until the guard is reset. It stays 2 even when no raid stage is
        // found below and no request is sent.
        if(m_CurrentIndex == 2)
        {
            return;
        }
        m_CurrentIndex = 2;
        WorldItem world = MenuGameData.GetInstance().ForcusWorld;
        int mst_raid_event_id = 0;
        int event_id = 0;
        // Scans every stage of the focused world. The last stage with a positive raid event id
        // wins, and so does the last event id found for such a stage.
        var stages = MstStage.instance.list.FindAll(it => (it.worldId == world.mst_id));
        foreach (var stage in stages)
        {
            if (0 < stage.mstRaidEventId)
            {
                mst_raid_event_id = stage.mstRaidEventId;
                var Event = MstEvent.instance.list.Find(it => (it.mstRaidEventId == mst_raid_event_id));
                if (Event != null)
                {
                    event_id = Event.id;

                }
            }
        }
        // The request is gated on the raid event id, so it is sent whenever one was found;
        // event_id is left at 0 if no event matched.
        if (0 < mst_raid_event_id)
        {
            // Both callbacks clear the connecting indicator, but only success moves to the boss
            // screen.
            WaitingAnimation.instance.SetConnecting(true);
            Player.GetRaidInfo(event_id, (JsonRpc.RaidRes res) =>
            {
                WaitingAnimation.instance.SetConnecting(false);
                m_MyRoomTop.OnAdvanceBoss();
            },
            (string error) =>
            {
                WaitingAnimation.instance.SetConnecting(false);
            });
        }
    }

    public void OnEventRaidRanking()
    {
        print("OnEventRanking : " + m_CurrentIndex);
        if (m_CurrentIndex == 3)
        {
            return;
        }
        m_CurrentIndex = 3;
        WorldItem world = MenuGameData.GetInstance().ForcusWorld;
        int mst_raid_event_id = 0;
        int event_id = 0;
        var stages = MstStage.instance.list.FindAll(it => (it.worldId == world.mst_id));
        foreach (var stage in stages)
        {
            if (0 < stage.mstRaidEventId)
            {
                mst_raid_event_id = stage.mstRaidEventId;
                var Event = MstEvent.instance.list.Find(it => (it.mstRaidEventId == mst_raid_event_id));
                if (Event != null)
                {
                    event_id = Event.id;

                }
            }
        }
        Debug.Log("EventID:" + event_id + " world.mst_id : " + world.mst_id + " name : " + world.name);
        // Here the gate is the resolved event id. Without one, the ranking screen opens directly
        // with no server request.
        if (0 < event_id)
        {
            WaitingAnimation.instance.SetConnecting(true);
            Player.GetEventRanking(event_id, (JsonRpc.EventRankingRes res) =>
            {
                WaitingAnimation.instance.SetConnecting(false);
                m_MyRoomTop.OnAdvanceRanking();
            },
            (string error) =>
            {
                WaitingAnimation.instance.SetConnecting(false);
            });
        }
        else
        {
            m_MyRoomTop.OnAdvanceRanking();
        }
    }

    public void OnEventVSRanking()
    {
        print("OnEventVSRanking : " + m_CurrentIndex);
        if (m_CurrentIndex == 3)
        {
            return;
        }
        m_CurrentIndex = 3;
        WorldItem world = MenuGameData.GetInstance().ForcusWorld;
        // Takes the event id from the selected event instead of scanning stages, so the focused
        // world is used only in the log line.
        int event_id = MenuGameData.GetInstance().SelectEvent;
        Debug.Log("EventID:" + event_id + " world.mst_id : " + world.mst_id + " name : " + world.name);
        if (0 < event_id)
        {
            WaitingAnimation.instance.SetConnecting(true);
            Player.GetEventRanking(event_id, (JsonRpc.EventRankingRes res) =>
            {
                WaitingAnimation.instance.SetConnecting(false);
                m_MyRoomTop.OnAdvanceRanking();
            },
            (string error) =>
            {
                WaitingAnimation.instance.SetConnecting(false);
            });
        }
        else
        {
            m_MyRoomTop.OnAdvanceRanking();
        }
    }

    public void OnEventPanelMain()
    {
        print("OnEventPanelMain : " + m_CurrentIndex);
        m_MyRoomTop.OnAdvancePanelEventClick();
    }

    public void OnEventPanelBoss()
    {
        // Only logs; no navigation follows.
        print("OnEventPanelBoss : " + m_CurrentIndex);
    }

    public void OnEventPanelRanking()
    {
        print("OnEventPanelRanking : " + m_CurrentIndex);
        // Opens the ranking screen directly, without fetching data or touching the guard.
        m_MyRoomTop.OnAdvanceRanking();
    }
    #endregion
}
