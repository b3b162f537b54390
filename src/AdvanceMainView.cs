/*
 * Builds and maintains the scrollable list of mode buttons on the advance menu from the world and
 * event master data. Update does one-time setup on the first frame that both corner anchors exist:
 * ButtonCreate instantiates every row under a fresh root, and the panel's clip rectangle is fitted
 * between the anchors. From then on, about once a second, ButtonUpdate does one of two things. If
 * an open special mission or a displayable event has no row yet, it rebuilds everything. Otherwise
 * it hides rows whose time window has closed and packs the visible ones into consecutive
 * positions. CheckEventState classifies each event by its start, end and expiry times, and both
 * building and updating rely on it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdvanceMainView : SubPageContent
{
    [SerializeField]
    MyRoomTop m_MyRoomTop;
    /// <summary>
    /// Vertical distance between rows: row n sits at y = -_ButtonCellHeight * n, so with 120 the
    /// third row (n = 2) sits at -240.
    /// </summary>
    [SerializeField]
    int _ButtonCellHeight;

    public UIPanel m_Panel;
    public Transform m_TopLeft;
    public Transform m_BottomRight;
    public UIGrid m_Grid;

    public GameObject m_ScenarioButtonPrefab;
    public GameObject m_EventButtonPrefab;
    public GameObject m_VsButtonPrefab;
    public GameObject m_SpecialButtonPrefab;

    /// <summary>
    /// Set once the first layout has been built; after that, rows are rebuilt only through
    /// ButtonUpdate.
    /// </summary>
    bool m_Init;
    float m_TimeSpan;
    /// <summary>
    /// The initial -1 makes the first Update add realtime + 1, which is at least one second, so
    /// ButtonUpdate also runs on that very first frame.
    /// </summary>
    float m_Now = -1f;

    List<AdvanceScenarioButton> m_ScenarioButtons = new List<AdvanceScenarioButton>();
    List<AdvanceSpecialButton> m_SpecialButtons = new List<AdvanceSpecialButton>();
    List<AdvanceEventButton> m_OpenEventButtons = new List<AdvanceEventButton>();    //開催中のイベント
    List<AdvanceMatchingVSButton> m_MatchingVSButtons = new List<AdvanceMatchingVSButton>();    //対人
    List<AdvanceEventButton> m_ClosedEventButtons = new List<AdvanceEventButton>();    //開催終了のイベント

    /// <summary>
    /// Every instantiated row in creation order. ButtonUpdate walks it to lay rows out again, and
    /// the Check_ methods walk it to decide whether a rebuild is needed.
    /// </summary>
    List<GameObject> m_ButtonsList = new List<GameObject>();

    /// <summary>
    /// Parent of all rows under the grid; destroying it removes the whole list at once.
    /// </summary>
    GameObject m_ButtonRoot;

    public override void BeginPageIn(WinMoniker thisMoniker)
    {
    }

    public override void EndPageIn(WinMoniker thisMoniker)
    {
    }

    public override void BeginPageOut(WinMoniker thisMoniker)
    {
        // When leaving, records this page as the previous one and empties the picked friendly
        // forces.
        MenuGameData.GetInstance().PrevMoniker = thisMoniker;
        MenuGameData.GetInstance().PickupFriendlyForces.Clear();
    }

    public override void EndPageOut(WinMoniker thisMoniker)
    {
    }

    void Update()
    {
        // Initialisation waits for both anchors, because the clip rectangle is computed from their
        // positions.
        if (!m_Init && m_TopLeft != null && m_BottomRight != null)
        {
            m_Init = true;
            ButtonCreate();

            // 2Dパネルのクリッピング情報の矩形設定
            Vector3 topLeft = m_Panel.transform.worldToLocalMatrix.MultiplyPoint(m_TopLeft.position);
            Vector3 bottomRight = m_Panel.transform.worldToLocalMatrix.MultiplyPoint(m_BottomRight.position);
            // The anchors are converted to panel-local space, and the y-centre expression reduces
            // to their midpoint. For example, top 200 and bottom -300 give a height of 500 and a
            // centre of 250 + 200 - 500 = -50. The x centre stays at 0 whatever the anchors' x
            // values are.
            m_Panel.baseClipRegion = new Vector4(0f, ((topLeft.y - bottomRight.y) / 2f) + topLeft.y - (topLeft.y - bottomRight.y), bottomRight.x - topLeft.x, topLeft.y - bottomRight.y);
            m_Panel.clipOffset = new Vector2(0f, 0f);
            // The tutorial event fires only after the rows exist and the clip rectangle is set.
            TutorialController.instance.EventFire("AdvanceMainView/Initialize");
        }
        float now = Time.realtimeSinceStartup;
        m_TimeSpan += Mathf.Max(0f, now - m_Now);
        m_Now = now;
        if (1f <= m_TimeSpan)
        {
            // The span is reset to zero rather than reduced by one second, so any time over the
            // threshold is dropped.
            m_TimeSpan = 0f;
            ButtonUpdate();
        }
    }

    void ButtonCreate()
    {
        // Earlier rows are destroyed together with their root; Unity's Destroy takes effect at the
        // end of the frame.
        if (m_ButtonRoot != null)
        {
            Destroy(m_ButtonRoot);
            m_ButtonRoot = null;
        }

        m_ScenarioButtons.Clear();
        m_SpecialButtons.Clear();
        m_OpenEventButtons.Clear();
        m_MatchingVSButtons.Clear();
        m_ClosedEventButtons.Clear();

        m_ButtonRoot = new GameObject("ButtonRoot");
        m_ButtonRoot.transform.parent = m_Grid.transform;
        m_ButtonRoot.transform.localPosition = Vector3.zero;
        m_ButtonRoot.transform.localRotation = Quaternion.identity;
        m_ButtonRoot.transform.localScale = Vector3.one;

        System.DateTimeOffset now = System.DateTimeOffset.UtcNow;

        // Copying the master list means sorting never reorders MstWorld.instance.list itself.
        List<MstWorld.Param> SortParamList = new List<MstWorld.Param>();
        foreach (var param in MstWorld.instance.list)
        {
            SortParamList.Add(param);
        }
        // Highest priority first; rows are laid out in this order.
        SortParamList.Sort(ComparePriority_Desc);

        // isCreateMainStory lets only the first Normal world create a row. isExistMatchingVsMenu
        // decides whether a locked placeholder is appended at the end. counter is the next row
        // index.
        bool isCreateMainStory = false;
        bool isExistMatchingVsMenu = false;
        int counter = 0;

        m_ButtonsList.Clear();

        foreach (var param in SortParamList)
        {
            Debug.Log("MstWorldid=" + param.id + " | priority=" + param.priority + " | name=" + param.name + " | valid=" + param.valid);
            switch(param.worldType)
            {
                case WorldType.Normal:
                    if (isCreateMainStory)
                    {
                        break;
                    }
                    isCreateMainStory = true;

                    GameObject objScenario = Util.Instantiate(m_ScenarioButtonPrefab, m_ButtonRoot.transform);
                    AdvanceScenarioButton scenario = objScenario.GetComponent<AdvanceScenarioButton>();
                    scenario.Init(m_MyRoomTop, "OnAdvanceMapClick");
                    scenario.transform.localPosition = new Vector3(0, -_ButtonCellHeight * counter++, 0);

                    m_ButtonsList.Add(scenario.gameObject);
                    break;

                case WorldType.SpecialMission:
                    // A special mission gets a row only while it is open (startAt passed, endAt
                    // not yet). One that opens later is picked up by the new-entry check in
                    // ButtonUpdate.
                    if (0 < PlayerUtils.ServerTimeSpan(param.startAt, now) && PlayerUtils.ServerTimeSpan(param.endAt, now) < 0)
                    {
                        GameObject objSpecial = Util.Instantiate(m_SpecialButtonPrefab, m_ButtonRoot.transform);
                        AdvanceSpecialButton Special = objSpecial.GetComponent<AdvanceSpecialButton>();
                        Special.Init(param,m_MyRoomTop, "OnAdvanceMapClick");
                        Special.transform.localPosition = new Vector3(0, -_ButtonCellHeight * counter++, 0);

                        m_ButtonsList.Add(Special.gameObject);
                    }
                    break;

                case WorldType.EventWorld:
                case WorldType.VersusEvent:
                case WorldType.CaptureBattle:
                    // An event world can produce several rows: one for each event whose mstWorldId
                    // is this world and whose state is 1 (running) or 2 (ended but not expired).
                    // Init receives true for state 1 and false for state 2.
                    foreach (var eventParam in MstEvent.instance.list)
                    {
                        if (param.id != eventParam.mstWorldId)
                        {
                            continue;
                        }

                        int dirstate = CheckEventState(eventParam, true);
                        if (dirstate > 0)
                        {
                            GameObject objEvent = Util.Instantiate(m_EventButtonPrefab, m_ButtonRoot.transform);
                            AdvanceEventButton events = objEvent.GetComponent<AdvanceEventButton>();
                            // Clicks on eventType 1 events go to the versus handler; clicks on all
                            // other types go to the map handler.
                            if (eventParam.eventType == 1)
                            {
                                switch (dirstate)
                                {
                                case 1:
                                    events.Init(eventParam, true, m_MyRoomTop, "OnAdvanceEventVSClick");
                                    break;
                                case 2:
                                    events.Init(eventParam, false, m_MyRoomTop, "OnAdvanceEventVSClick");
                                    break;
                                }
                            }
                            else
                            {
                                switch (dirstate)
                                {
                                case 1:
                                    events.Init(eventParam, true, m_MyRoomTop, "OnAdvanceMapClick");
                                    break;
                                case 2:
                                    events.Init(eventParam, false, m_MyRoomTop, "OnAdvanceMapClick");
                                    break;
                                }
                            }
                            events.transform.localPosition = new Vector3(0, -_ButtonCellHeight * counter++, 0);

                            m_ButtonsList.Add(events.gameObject);
                        }
                    }
                    break;

                // Friend battle worlds get no row.
                case WorldType.FriendBattle:
                        break;

                case WorldType.MatchingBattle:
                    GameObject objMatchingVs = Util.Instantiate(m_VsButtonPrefab, m_ButtonRoot.transform);
                    AdvanceMatchingVSButton matchingVs = objMatchingVs.GetComponent<AdvanceMatchingVSButton>();
                    matchingVs.Init(m_MyRoomTop, "OnAdvanceMatchingVSClick");
                    matchingVs.GetComponent<UIButton>().isEnabled = true;
                    matchingVs.transform.localPosition = new Vector3(0, -_ButtonCellHeight * counter++, 0);

                    m_ButtonsList.Add(matchingVs.gameObject);
                    isExistMatchingVsMenu = true;
                    break;
            }
        }

        // With no MatchingBattle world in the master data, a locked versus row is still appended
        // last, so the mode stays visible.
        if ( isExistMatchingVsMenu == false )
        {
            GameObject objMatchingVs_2 = Util.Instantiate(m_VsButtonPrefab, m_ButtonRoot.transform);
            AdvanceMatchingVSButton matchingVs_2 = objMatchingVs_2.GetComponent<AdvanceMatchingVSButton>();
            matchingVs_2.transform.localPosition = new Vector3(0, -_ButtonCellHeight * counter++, 0);
            matchingVs_2.SetLockMask(true);

            m_ButtonsList.Add(matchingVs_2.gameObject);
        }

        SortParamList.Clear();
        // Resetting the panel position and clip offset puts the rebuilt list back at the top.
        m_Panel.transform.localPosition = new Vector3(0f, 0f, 0f);
        m_Panel.clipOffset = Vector2.zero;
    }

    void ButtonUpdate()
    {
        System.DateTimeOffset now = System.DateTimeOffset.UtcNow;

        // ボタンが消えたり増えたりしてたらレイアウトボタン再生成
        if ( Check_NewEntryWorld() == true )
        {
            // Returning right after a rebuild skips the layout pass, because the new rows already
            // have consecutive positions.
            ButtonCreate();
            return;
        }

        // Only the first scenario row is positioned; any further one keeps its old place.
        bool isFisrt = false;
        int counter = 0;

        // 世界が切り替わっていた場合は、ボタンのレイアウトを変更する
        foreach ( var cell in m_ButtonsList )
        {
            if( cell.GetComponent<AdvanceScenarioButton>() != null )
            {
                if (isFisrt == true)
                {
                    continue;
                }
                cell.transform.localPosition = new Vector3(0, -_ButtonCellHeight * counter++, 0);
                isFisrt = true;
            }
            // スペシャルミッション
            else if (cell.GetComponent<AdvanceSpecialButton>() != null)
            {
                MstWorld.Param param = cell.GetComponent<AdvanceSpecialButton>().GetMstWorld();
                // Hides the row if its world object is no longer the one in the master data
                // (compared by reference) or if now is outside startAt to endAt. Each visible row
                // takes the next free index, which closes gaps left by hidden ones.
                if (param != MstWorld.instance.Search(param.id)
                 || PlayerUtils.ServerTimeSpan(param.startAt,now) <= 0 || 0 <= PlayerUtils.ServerTimeSpan(param.endAt, now))
                {
                    cell.SetActive(false);
                }
                else
                {
                    cell.SetActive(true);
                    cell.transform.localPosition = new Vector3(0, -_ButtonCellHeight * counter++, 0);
                }
            }
            // イベントリスト
            else if (cell.GetComponent<AdvanceEventButton>() != null)
            {
                MstEvent.Param param = cell.GetComponent<AdvanceEventButton>().GetMstEvent();
                // States 1 and 2 stay visible. State -1 (missing from the master data, not
                // started, or expired) hides the row without a rebuild.
                int dirState = CheckEventState(param);
                if (dirState < 0)
                {
                    cell.SetActive(false);
                }
                else
                {
                    cell.SetActive(true);
                    cell.transform.localPosition = new Vector3(0, -_ButtonCellHeight * counter++, 0);
                }
            }
			// イベントリスト
			else if (cell.GetComponent<AdvancePanelEventButton>() != null)
			{
				MstEvent.Param param = cell.GetComponent<AdvancePanelEventButton>().GetMstEvent();
				// Panel event rows are always shown and take the next index.
				cell.SetActive(true);
				cell.transform.localPosition = new Vector3(0, -_ButtonCellHeight * counter++, 0);
			}

			// 対人モードは無条件で常に作成
			else if (cell.GetComponent<AdvanceMatchingVSButton>() != null)
            {
                // Versus rows are never hidden, only moved to the next index.
                cell.transform.localPosition = new Vector3(0, -_ButtonCellHeight * counter++, 0);
            }
        }
    }

    public static int ComparePriority_Desc( MstWorld.Param a , MstWorld.Param b )
    {
        // Descending by priority: for a = 10 and b = 3 the result is -7, so a sorts first.
        return b.priority - a.priority;
    }

    // 新しく追加された世界か
    bool Check_NewEntryWorld()
    {
        // A rebuild is triggered only by missing rows; rows that should disappear are handled by
        // hiding them in ButtonUpdate.
        if( Check_NewSpecialMission() == true )
        {
            return true;
        }

        if( Check_NewEvent() == true )
        {
            return true;
        }

        return false;
    }

    // スペシャルミッションが追加されているか
    bool Check_NewSpecialMission()
    {
        System.DateTimeOffset now = System.DateTimeOffset.UtcNow;

        bool isNew = false;
        // Returns true if any open special mission lacks a row holding the same object; a hidden
        // row still counts as present. isNew marks whether the last open mission checked was
        // missing. That result is returned at the next special-mission entry, or by the final
        // return.
        foreach ( var param in MstWorld.instance.list )
        {
            if (param.worldType != WorldType.SpecialMission)
            {
            }
            else if( isNew == true )
            {
                return true;
            }
            else if(0 < PlayerUtils.ServerTimeSpan(param.startAt, now) && PlayerUtils.ServerTimeSpan(param.endAt, now) < 0)    //開催中のスペシャルミッション
            {
                isNew = true;
                foreach( var cell in m_ButtonsList )
                {
                    // Only special rows are compared, by reference, so reloaded master data
                    // objects count as new.
                    if(cell.GetComponent<AdvanceSpecialButton>() == null )
                    {
                        continue;
                    }

                    MstWorld.Param cellTable = cell.GetComponent<AdvanceSpecialButton>().GetMstWorld();
                    if( param == cellTable )
                    {
                        isNew = false;
                        break;
                    }

                    isNew = true;
                }
            }
        }

        return isNew;
    }

    // イベントが追加されているか
    bool Check_NewEvent()
    {
        System.DateTimeOffset now = System.DateTimeOffset.UtcNow;

        bool isNew = false;
        // Same pattern for events: returns true if any event in state 1 or 2 has no row holding
        // the same object. The result is checked at the start of the next iteration, or returned
        // at the end.
        foreach (var param in MstEvent.instance.list)
        {
            if( isNew == true )
            {
                return true;
            }

            int dirState = CheckEventState(param);
            if ( dirState < 0 )
            {
                continue;
            }

            isNew = true;
            foreach (var cell in m_ButtonsList)
            {
                if (cell.GetComponent<AdvanceEventButton>() == null)
                {
                    continue;
                }

                MstEvent.Param cellTable = cell.GetComponent<AdvanceEventButton>().GetMstEvent();
                if (param == cellTable)
                {
                    isNew = false;
                    break;
                }

                isNew = true;
            }
        }

        return isNew;
    }

    // イベント情報が正常な情報かどうかを調べる
    int CheckEventState(MstEvent.Param eventParam, bool debuglog = false)
    {
        System.DateTimeOffset now = System.DateTimeOffset.UtcNow;
        MstEvent.Param param = eventParam;

        // Reference check: an object that Search no longer returns for its id is treated as stale
        // and gets -1.
        if (param != MstEvent.instance.Search(param.id))
        {
            if (debuglog == true)
            {
                Debug.Log(" マスターデータに無いイベントIDが指定されている: " + param.id);
            }
            return -1;
        }

        // As the log message states, a span to startAt of zero or less means the event has not
        // started.
        if (PlayerUtils.ServerTimeSpan(param.startAt, now) <= 0)
        {
            if (debuglog == true)
            {
                Debug.Log("開始前のイベント情報[ " + param.name + " ] | startAt=" + param.startAt + " | endAt=" + param.endAt + " | expiresAt=" + param.expiresAt + " | now=" + now);
            }
            return -1;
        }

        // Expiry is tested before the end time, so any event past expiresAt gets -1 even though it
        // is also past endAt.
        if (PlayerUtils.ServerTimeSpan(param.expiresAt, now) >= 0)
        {
            if (debuglog == true)
            {
                Debug.Log("公開終了のイベント情報[ " + param.name + " ] | startAt=" + param.startAt + " | endAt=" + param.endAt + " | expiresAt=" + param.expiresAt + " | now=" + now);
            }
            return -1;
        }

        // The event has started, is not expired and is not past endAt, so it is running and gets
        // state 1. Reaching the final return means it has ended but is still shown, which is state
        // 2.
        if (PlayerUtils.ServerTimeSpan(param.endAt, now) <= 0)
        {
            if (debuglog == true)
            {
                Debug.Log("開催中のイベント情報[ " + param.name + " ] | startAt=" + param.startAt + " | endAt=" + param.endAt + " | expiresAt=" + param.expiresAt + " | now=" + now);
            }
            return 1;
        }

        if (debuglog == true)
        {
            Debug.Log("公開中のイベント情報[ " + param.name + " ] | startAt=" + param.startAt + " | endAt=" + param.endAt + " | expiresAt=" + param.expiresAt + " | now=" + now);
        }
        return 2;
    }
}
