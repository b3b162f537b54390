/*
 * Manages two scrolling lists placed side by side, one built from UnitIDs and one from BilletIDs,
 * and shows one at a time based on TroopsUnitSelect. BeginPageIn places both lists for the current
 * mode and rebuilds them through ResetList. Update slides them with a spring whenever the mode
 * changes. Selection toggles go into the shared MenuGameData selection sets. Regroup sends those
 * sets to SquadDefected and SquadJoined, then plays a side pan on the matching panels and rebuilds
 * both lists in FinishRegroup.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitManageSquadListView : SubPageContent
{
    [SerializeField]
    MyRoomTop		    m_MyRoomTop;
    [SerializeField]
    GameObject          m_UnitsUIRoot;
    [SerializeField]
    CameraListView      m_UnitsCameraListView;
    [SerializeField]
    GameObject          m_BilletsUIRoot;
    [SerializeField]
    CameraListView      m_BilletsCameraListView;

	/// <summary>
	/// Drives the horizontal slide between the two lists in Update; its constants are set once in
	/// Start.
	/// </summary>
	PositionSpring		m_PageSpring = new PositionSpring();

	/// <summary>
	/// 一覧を初期化する.
	/// </summary>
	void		ResetList()
	{
		// Runs on every page-in and after each regroup. It turns on SELECT_UNIT_ALL, turns off
		// SELECT_UNITUNLIMIT, empties the unit, billet and friend selections, and resizes both
		// scroll areas to the current ID counts.
		MenuGameData.GetInstance().ListOptionEnable(MenuGameData.LISTOPTION.SELECT_UNIT_ALL);
		MenuGameData.GetInstance().ListOptionDisable(MenuGameData.LISTOPTION.SELECT_UNITUNLIMIT);
		
		MenuGameData.GetInstance().SelectionUnits.ClearSelects();
        MenuGameData.GetInstance().SelectionBillets.ClearSelects();
		MenuGameData.GetInstance().SelectionFriends.ClearSelects();
		
		//ユニット一覧のエリア生成
		m_UnitsCameraListView.ResetScrollArea(MenuGameData.GetInstance().UnitIDs.Count);
        m_BilletsCameraListView.ResetScrollArea(MenuGameData.GetInstance().BilletIDs.Count);
	}
	
	/// <summary>
	/// ページ移動開始
	/// </summary>
	public override void BeginPageIn(WinMoniker thisMoniker)
	{
        // 部隊を選択していたら
        if (MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units)
        {
            // The billets list always sits 640 units to the right of the units list. In Units mode
            // the units list is at 0 and the billets list at 640; otherwise they sit at -640 and
            // 0. Only the list at 0 and its UI root stay active.
            m_UnitsCameraListView.transform.localPosition = new Vector3(0f, 0f, 0f);
            m_BilletsCameraListView.transform.localPosition = new Vector3(640f, 0f, 0f);
            m_UnitsUIRoot.SetActive(true);
            m_UnitsCameraListView.gameObject.SetActive(true);
            m_BilletsUIRoot.SetActive(false);
            m_BilletsCameraListView.gameObject.SetActive(false);
        }
        // 兵舎を選択していたら
        else
        {
            m_UnitsCameraListView.transform.localPosition = new Vector3(-640f, 0f, 0f);
            m_BilletsCameraListView.transform.localPosition = new Vector3(0f, 0f, 0f);
            m_UnitsUIRoot.SetActive(false);
            m_UnitsCameraListView.gameObject.SetActive(false);
            m_BilletsUIRoot.SetActive(true);
            m_BilletsCameraListView.gameObject.SetActive(true);
        }

        // Because both lists already sit at their target, Update does not slide them on entry;
        // ResetList then clears selections and sizes both lists.
        ResetList();
	}
	/// <summary>
	/// ページ移動終了
	/// </summary>
	public override void EndPageIn(WinMoniker thisMoniker)
	{
	}
	/// <summary>
	/// ページ移動開始
	/// </summary>
	public override void BeginPageOut(WinMoniker thisMoniker)
	{
	}
	/// <summary>
	/// ページ移動終了
	/// </summary>
	public override void EndPageOut(WinMoniker thisMoniker)
	{
		// Tears down both lists regardless of the current mode, undoing everything BeginPageIn and
		// Update made active.
		m_UnitsCameraListView.DeleteScrollArea();
		m_UnitsCameraListView.DeleteStock();
        m_UnitsUIRoot.SetActive(false);
        m_UnitsCameraListView.gameObject.SetActive(false);
        m_BilletsCameraListView.DeleteScrollArea();
        m_BilletsCameraListView.DeleteStock();
        m_BilletsUIRoot.SetActive(false);
        m_BilletsCameraListView.gameObject.SetActive(false); 
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void		Start()
	{
		m_PageSpring.SetKV(32f, 16f, 0f, 5f);
	}
	/// <summary>
	/// 更新
	/// </summary>
	void		Update()
	{
		// The units list's x drives the whole slide, and the billets list is always placed at that
		// x plus 640. Example: after switching to Units mode from x=-640, each frame moves x
		// toward 0 and the billets list follows toward 640.
		Vector3		position = m_UnitsCameraListView.transform.localPosition;

        // 部隊を選択していたら
        if (MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units)
        {
            // Exact comparison: while x is anywhere but 0, both lists stay active for the slide.
            // Only once x equals 0 is the billets list hidden.
            if (position.x != 0f)
            {
                m_UnitsUIRoot.SetActive(true);
                m_UnitsCameraListView.gameObject.SetActive(true);

                // A spring that reports Snapped is reset before it is driven again toward the
                // target.
                if (m_PageSpring.Snapped)
                    m_PageSpring.Reset();
                position.x = m_PageSpring.Update(0f, position.x, Time.deltaTime);

                m_UnitsCameraListView.transform.localPosition = position;
                position.x += 640;
                m_BilletsCameraListView.transform.localPosition = position;
            }
            else
            {
                m_BilletsUIRoot.SetActive(false);
                m_BilletsCameraListView.gameObject.SetActive(false);
            }
        }
        // 兵舎を選択していたら
        else
        {
            // Mirror of the Units branch: the target is -640, which puts the billets list at 0,
            // and the units list is hidden once that is reached.
            if (position.x != -640f)
            {
                m_BilletsUIRoot.SetActive(true);
                m_BilletsCameraListView.gameObject.SetActive(true);

                if (m_PageSpring.Snapped)
                    m_PageSpring.Reset();
                position.x = m_PageSpring.Update(-640f, position.x, Time.deltaTime);

                m_UnitsCameraListView.transform.localPosition = position;
                position.x += 640;
                m_BilletsCameraListView.transform.localPosition = position;
            }
            else
            {
                m_UnitsUIRoot.SetActive(false);
                m_UnitsCameraListView.gameObject.SetActive(false);
            }
        }
	}

	/// <summary>
	/// ユニットの詳細表示ボタンを押した時に呼ばれるコールバック
	/// </summary>
	/// <param name="sender">呼んだハンドラ</param>
	void		OnUnitDetailClick(UnitListContent sender)
	{
		
	}
	/// <summary>
	/// ユニットの選択ボタンを押した時に呼ばれるコールバック
	/// </summary>
	/// <param name="sender">呼んだハンドラ</param>
	void		OnUnitSelectClick(UnitListContent sender)
	{
		//親が一致した時のみ処理
		if (sender.Owner == m_UnitsCameraListView)
		{
			//対象のIDを取得
			long unitID = MenuGameData.GetInstance().UnitIDs[sender.Index];
			
			//選択情報に切り替えを
			if (MenuGameData.GetInstance().SelectionUnits.IsSelected(unitID))
			{
				// Toggles the clicked unit's selection: a selected unit is unselected, otherwise
				// it is selected. Content from other lists was already filtered out by the Owner
				// check, and the ID comes from UnitIDs at the content's Index.
				MenuGameData.GetInstance().SelectionUnits.Unselect(unitID);
			}
			else
			{
				MenuGameData.GetInstance().SelectionUnits.Select(unitID);
			}
			
			//コンテンツの更新
			m_UnitsCameraListView.ContentUpdate();
		}
	}
    /// <summary>
    /// 兵舎の閲覧画面を開く
    /// </summary>
    /// <param name="sender">呼んだハンドラ</param>
    void OnBilletViewClick(BilletListContent sender)
    {

    }
    /// <summary>
    /// 兵舎の選択ボタンを押した時に呼ばれるコールバック
    /// </summary>
    /// <param name="sender">呼んだハンドラ</param>
    void OnBilletBaseClick(BilletListContent sender)
    {
        //親が一致した時のみ処理
        if (sender.Owner == m_BilletsCameraListView)
        {
            //対象のIDを取得
            long billetID = MenuGameData.GetInstance().BilletIDs[sender.Index];

            //選択情報に切り替えを
            if (MenuGameData.GetInstance().SelectionBillets.IsSelected(billetID))
            {
                // Unselecting is always allowed. Selecting a billet is only allowed while
                // UnitIDs.Count plus the selected billets stays below 30. Example: with 28 units
                // and 1 billet selected, 29 < 30, so one more is added; with 2 selected, 30 is not
                // below 30 and the click is ignored.
                MenuGameData.GetInstance().SelectionBillets.Unselect(billetID);
            }
            // 既に30体いたら増えない
            else if (MenuGameData.GetInstance().UnitIDs.Count + MenuGameData.GetInstance().SelectionBillets.Count < 30)
            {
                MenuGameData.GetInstance().SelectionBillets.Select(billetID);
            }

            //コンテンツの更新
            m_BilletsCameraListView.ContentUpdate();
        }
    }
	/// <summary>
	/// 再編成
	/// </summary>
	public void		Regroup()
	{
        // Shows the connecting state first. Every path below clears it again, either in a success
        // or failure handler or directly when nothing is selected.
        WaitingAnimation.instance.SetConnecting(true);

		// Both selection sets are read once here, and these arrays are what the requests and
		// callbacks below use.
		long[] unitIDs = MenuGameData.GetInstance().SelectionUnits.Selects();
        long[] billetIDs = MenuGameData.GetInstance().SelectionBillets.Selects();

        // Only panels of the list matching TroopsUnitSelect are collected, and only active ones
        // whose ID is in that list's selection. dir is 1 for the units list and -1 for the billets
        // list, and it is handed to the side-pan animation.
        List<GameObject> panels = new List<GameObject>();
        float dir;
        if (MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units)
        {
            List<CameraDragPanel> lists = m_UnitsCameraListView.lists;
            for (int i = 0; i < lists.Count; i++)
            {
                if (lists[i].active)
                {
                    UnitListContent content = lists[i].content.GetComponent<UnitListContent>();
                    long unitID = MenuGameData.GetInstance().UnitIDs[content.Index];
                    // The panel's ID is looked up through its Index in UnitIDs and matched against
                    // the selected unit IDs.
                    if (System.Array.Exists(unitIDs, l => l == unitID))
                        panels.Add(lists[i].content);
                }
            }
            dir = 1.0f;
        }
        else
        {
            List<CameraDragPanel> lists = m_BilletsCameraListView.lists;
            for (int i = 0; i < lists.Count; i++)
            {
                if (lists[i].active)
                {
                    BilletListContent content = lists[i].content.GetComponent<BilletListContent>();
                    long billetID = MenuGameData.GetInstance().BilletIDs[content.Index];
                    if (System.Array.Exists(billetIDs, l => l == billetID))
                        panels.Add(lists[i].content);
                }
            }
            dir = -1.0f;
        }

        // 離脱するものがあったら
        if (unitIDs.Length > 0)
        {
            // With units selected, SquadDefected runs first and SquadJoined is chained into its
            // success callback, so billets are only sent after the defection succeeds. With
            // billets alone, only SquadJoined runs.
            Player.SquadDefected(unitIDs, (JsonRpc.PartyReleaseRes res1) =>
                {
                    if (billetIDs.Length > 0)
                    {
                        Player.SquadJoined(billetIDs, (JsonRpc.PartyEntryRes res2) =>
                            {
                                SucceededPostData(panels, dir);
                            },
                            (int error_code) =>
                            {
                                // The defection has already succeeded at this point, so this
                                // failure path resyncs player data and rebuilds the lists instead
                                // of only clearing the connecting state.
                                FailedSecondPostData();
                            });
                    }
                    else
                    {
                        SucceededPostData(panels, dir);
                    }
                },
                (int error_code) =>
                {
                    // A failure in the first request changes nothing locally: only the connecting
                    // state is cleared, and the selections stay as they were.
                    FailedPostData();
                });
        }
        else if (billetIDs.Length > 0)
        {
            Player.SquadJoined(billetIDs, (JsonRpc.PartyEntryRes res) =>
            {
                SucceededPostData(panels, dir);
            },
            (int error_code) =>
            {
                FailedPostData();
            });
        }
        else
        {
            // Nothing is selected, so no request is sent and no animation plays.
            WaitingAnimation.instance.SetConnecting(false);
        }
	}
    /// <summary>
    /// Resyncs player data, then queues a side pan of the collected panels in direction dir.
    /// FinishRegroup is registered as its callback before the connecting state is cleared.
    /// </summary>
    private void SucceededPostData(List<GameObject> panels, float dir)
    {
        MenuGameData.GetInstance().SyncPlayerData();

        WaitingAnimation.instance.PushTask(new WaitingAnimationSidePan(panels.ToArray(), dir));
        WaitingAnimation.instance.SetCallback(FinishRegroup);
        WaitingAnimation.instance.SetConnecting(false);
    }
    private void FailedPostData()
    {
        WaitingAnimation.instance.SetConnecting(false);
    }
    /// <summary>
    /// Performs the same list rebuild as FinishRegroup, preceded by a player data resync and
    /// without any panel animation.
    /// </summary>
    private void FailedSecondPostData()
    {
        MenuGameData.GetInstance().SyncPlayerData();
        WaitingAnimation.instance.SetConnecting(false);
        ResetList();

        //一覧更新
        m_UnitsCameraListView.ContentUpdate();
        m_BilletsCameraListView.ContentUpdate();

        // Only the scroll bar of the list that is currently shown is refreshed.
        if (MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units)
            m_UnitsCameraListView.draggableCamera.OnScrollBar();
        else
            m_BilletsCameraListView.draggableCamera.OnScrollBar();
    }
	/// <summary>
	/// Runs as the WaitingAnimation callback after a successful regroup. It clears the selections
	/// and sizes both lists from the updated ID counts, then refreshes their contents and the
	/// visible list's scroll bar.
	/// </summary>
	private void		FinishRegroup()
	{
		ResetList();
		
		//一覧更新
		m_UnitsCameraListView.ContentUpdate();
        m_BilletsCameraListView.ContentUpdate();

        if (MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units)
            m_UnitsCameraListView.draggableCamera.OnScrollBar();
        else
            m_BilletsCameraListView.draggableCamera.OnScrollBar();
	}
}
