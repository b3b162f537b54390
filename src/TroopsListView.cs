/*
 * Runs a menu page with two side-by-side scrolling lists, one for units in the troops and one for
 * units in the barracks (billets). From it the player can move selected units between the two
 * lists, sell them, recover their equipment, auto-equip them, re-sort and filter them, and buy
 * barrack extensions. BeginPageIn places the lists, loads the stored sort settings, rebuilds the
 * sorted ID lists and subscribes to MenuGameData's mode-change event; BeginPageOut removes that
 * subscription. Every frame, Update springs the lists toward the side chosen by
 * MenuGameData.TroopsUnitSelect. Selections live in MenuGameData.SelectionUnits and
 * SelectionBillets; ResetButtons reads them, and most actions finish through ResetList and
 * ContentUpdate, which redraw both lists. Server requests go through MenuNetworkManager with
 * success and failure delegates, and when offline the results are applied locally instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// 傭兵ぺージ
/// </summary>
public class TroopsListView : SubPageContent
{
    // Troops(0) or Barrack(1)

    [SerializeField]
    private MyRoomTop m_MyRoomTop;

    /// <summary>
    /// OnBackButtonClicked switches this background to a barrack type or to the normal type,
    /// depending on the page the user came from.
    /// </summary>
    [SerializeField]
    private MenuBackgroundController _MenuBackground;

    /// <summary>
    /// UI root belonging to the unit list. Update turns it on while the lists slide, and
    /// BeginPageIn and EndPageOut turn it on or off directly.
    /// </summary>
    [SerializeField]
    private GameObject m_UnitsUIRoot;

    /// <summary>
    /// Troop unit list. Its local x is the reference position that Update springs to 0 when units
    /// are shown and to -640 when billets are shown.
    /// </summary>
    [SerializeField]
    private CameraListView m_UnitsCameraListView;

    /// <summary>
    /// UI root belonging to the billet list, shown and hidden the same way as the unit root but for
    /// the opposite mode.
    /// </summary>
    [SerializeField]
    private GameObject m_BilletsUIRoot;

    /// <summary>
    /// Billet list. BeginPageIn and Update keep its x at the unit list's x plus 640, so it always
    /// sits one screen width to the right of the unit list.
    /// </summary>
    [SerializeField]
    private CameraListView m_BilletsCameraListView;
    /// <summary>
    /// Troops tab graphic. ChangeAnimation scales it to 1.0 when the troop list is active and to
    /// 0.65 otherwise.
    /// </summary>
    [SerializeField]
    private GameObject _Troops;
    [SerializeField]
    private GameObject _Barracks;
    /// <summary>
    /// Title sprite. OnTroopsChangeUpdated slides it to x -380 for billets and to x 0 for units.
    /// </summary>
    [SerializeField]
    private UISprite _ScrollTitle;
    /// <summary>
    /// Header text "count/max" for troops, always black through the NGUI colour code; ResetList and
    /// UpdateHeaderData write it.
    /// </summary>
    [SerializeField]
    private UILabel _TroopsCount;
    /// <summary>
    /// Header text "count/max" for billets. The count turns red when there are more billets than
    /// the barracks maximum.
    /// </summary>
    [SerializeField]
    private UILabel _BilletCount;

    // 方向スプリング
    private PositionSpring m_PageSpring = new PositionSpring();

    //ソート
    private SortMaskUnit _SortMaskUnit;

    /// <summary>
    /// Auto-equip button. Its UIButton components, like those of the sell and recovery buttons, are
    /// enabled whenever anything is selected in either list.
    /// </summary>
    [SerializeField]
    private GameObject _UnitAutoment;
    [SerializeField]
    private GameObject _UnitSellButton;
    [SerializeField]
    private GameObject _UnitRecoveryButton;
    /// <summary>
    /// Shown only in units mode, and enabled only when at least one troop unit is selected.
    /// </summary>
    [SerializeField]
    private GameObject _MoveToBillet;
    /// <summary>
    /// Shown only in billets mode, and enabled only when at least one billet is selected.
    /// </summary>
    [SerializeField]
    private GameObject _MoveToUnit;

    /// <summary>
    /// Overlay on the sort button, shown when GameOption.CheckSortMask returns true for the current
    /// mask.
    /// </summary>
    [SerializeField]
    private GameObject _SortButtonCover;


    /// <summary>
    /// Kept by OnEnterOrderPanel so that OnEnterOrderPanel_CallBack, which takes no argument, can
    /// read the panel's choices.
    /// </summary>
    private UnitListOrderPanel _UnitListOrderPanel;
    /// <summary>
    /// These defaults apply until BeginPageIn loads stored values; BeginPageIn keeps them when no
    /// GameOption exists.
    /// </summary>
    private SortOrder _SortOrder = SortOrder.Desc;
    private SortType _SortType = SortType.Time;
    /// <summary>
    /// Duration in seconds of the tab scale tweens and the title position tweens.
    /// </summary>
    private float _ChangeSpeed = 0.5f;
    /// <summary>
    /// These three fields hold values from the barrack extension confirm response.
    /// OnBarrackButtonExtensionOK runs later from a dialog and still needs _ExtensionAddNum to show
    /// the capacity change.
    /// </summary>
    private int _ExtensionPrice;
    private int _ExtensionLimit;
    private int _ExtensionAddNum;

    //
    // Functions
    //

    /// <summary>
    /// イニシャライズ
    /// </summary>
    public override void BeginPageIn(WinMoniker thisMoniker)
    {
        // Each page entry starts in view mode 0; OnChangeListViewMode toggles the mode between 0
        // and 1.
        MenuGameData.GetInstance().ContentViewMode = 0;

        // Puts the visible list at x 0 and the hidden list 640 away, so Update has nothing to
        // animate on the first frame. The hidden list's objects are deactivated.
        if (MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units)
         {
              // Units at 0 and billets at 640, which keeps the rule Update relies on: billet x
              // equals unit x plus 640.
              m_UnitsCameraListView.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
              m_BilletsCameraListView.transform.localPosition = new Vector3(640.0f, 0.0f, 0.0f);
              m_UnitsUIRoot.SetActive(true);
              m_UnitsCameraListView.gameObject.SetActive(true);
              m_BilletsUIRoot.SetActive(false);
              m_BilletsCameraListView.gameObject.SetActive(false);
             ChangeAnimation(true);
         }
         else
        {
              // Units at -640 and billets at 0, the resting position Update targets in billet
              // mode.
              m_UnitsCameraListView.transform.localPosition = new Vector3(-640.0f, 0.0f, 0.0f);
              m_BilletsCameraListView.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
              m_UnitsUIRoot.SetActive(false);
              m_UnitsCameraListView.gameObject.SetActive(false);
              m_BilletsUIRoot.SetActive(true);
              m_BilletsCameraListView.gameObject.SetActive(true);
             ChangeAnimation(false);
         }

        //
        // ソート設定の読み込み
        GameOption.SortMenuType sortMenuType = GameOption.SortMenuType.UnitList;
        // When a GameOption exists, the settings stored under the UnitList menu type replace these
        // defaults. They are stored as ints and cast back here.
        _SortMaskUnit = SortMaskUnit.DefaultALL;
        _SortOrder = SortOrder.Desc;
        _SortType = SortType.Time;

        if (GameOptionManager.GetGameOption() != null)
        {
            _SortMaskUnit = (SortMaskUnit)GameOptionManager.GetGameOption().GetSortMask(sortMenuType);
            _SortOrder = (SortOrder)GameOptionManager.GetGameOption().GetSortOrder(sortMenuType);
            _SortType = (SortType)GameOptionManager.GetGameOption().GetSortType(sortMenuType);
        }

        // Builds the sorted and filtered lists in MenuGameData. Through FinishRegroup this already
        // clears all selections and redraws both lists.
        RefleshUnitSortList();


        // Redraws again without clearing, since the selections were cleared in the step above.
        ResetList(false /*selectionClear*/);

        // Runs after the selections were cleared, so the sell, recovery, auto-equip and move
        // buttons start disabled.
        ResetButtons();

        // Paired with the -= in BeginPageOut, so the handler runs only while this page is in.
        MenuGameData.GetInstance().OnTroopsUnitSelectUpdated += OnTroopsChangeUpdated;

        //----フィルタがかかってる表示
        GameOption gameOptions = GameOptionManager.GetGameOption();
        // GameOptionManager.GetGameOption() may be null here, as above. Without an option
        // object the cover stays hidden.
        if (gameOptions != null && gameOptions.CheckSortMask(_SortMaskUnit) == true)
        {
            _SortButtonCover.SetActive(true);
        }
        else
        {
            _SortButtonCover.SetActive(false);
        }
    
    }
    /// <summary>
    /// Nothing is needed once the page-in transition ends.
    /// </summary>
    public override void EndPageIn(WinMoniker thisMoniker)
    {
    }
    public override void BeginPageOut(WinMoniker thisMoniker)
    {
        // Stores this page's moniker in MenuGameData as PrevMoniker before leaving.
        MenuGameData.GetInstance().PrevMoniker = thisMoniker;

        MenuGameData.GetInstance().OnTroopsUnitSelectUpdated -= OnTroopsChangeUpdated;
        MenuGameData.GetInstance().ContentViewMode = 0;
    }
    /// <summary>
    /// Runs once the page has fully left. It deletes the scroll areas and stocks of both lists and
    /// hides both sides; the next BeginPageIn rebuilds the lists through ResetScrollArea.
    /// </summary>
    public override void EndPageOut(WinMoniker thisMoniker)
    {
        // リストパネルを削除します。
        m_UnitsCameraListView.DeleteScrollArea();
        m_UnitsCameraListView.DeleteStock();

        m_UnitsUIRoot.SetActive(false);
        m_UnitsCameraListView.gameObject.SetActive(false);

        // リストパネルを削除して、ストックへ
        m_BilletsCameraListView.DeleteScrollArea();
        m_BilletsCameraListView.DeleteStock();

        m_BilletsUIRoot.SetActive(false);
        m_BilletsCameraListView.gameObject.SetActive(false);
    }

    /// <summary>
    /// タブ切り替え
    /// </summary>
    /// <param name="isTroops"></param>
    void ChangeAnimation(bool isTroops)
    {
        // The active tab tweens to full scale and the other tab to 0.65, both over _ChangeSpeed
        // seconds.
        if(isTroops)
        {
            TweenScale.Begin(_Troops, _ChangeSpeed, new Vector3(1.0f, 1.0f, 1.0f));
            TweenScale.Begin(_Barracks, _ChangeSpeed, new Vector3(0.65f, 0.65f, 0.65f));
        }else
        {
            TweenScale.Begin(_Troops, _ChangeSpeed, new Vector3(0.65f, 0.65f, 0.65f));
            TweenScale.Begin(_Barracks, _ChangeSpeed, new Vector3(1.0f, 1.0f, 1.0f));
        }
    }

    /// <summary>
    /// Handles MenuGameData.OnTroopsUnitSelectUpdated. It only animates the title and the tabs;
    /// Update does the list slide by reading the same mode every frame.
    /// </summary>
    public void OnTroopsChangeUpdated()
    {
        bool result = MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units;

        if (!result)
        {
            // Billets mode: the title eases to x -380. In units mode it returns to x 0.
            TweenPosition tlt = TweenPosition.Begin(_ScrollTitle.gameObject, _ChangeSpeed, new Vector3(-380.0f, 0.0f, 0.0f));
            tlt.method = UITweener.Method.EaseInOut;
            ChangeAnimation(false);
        }
        else
        {
            UITweener tlt = TweenPosition.Begin(_ScrollTitle.gameObject, _ChangeSpeed, new Vector3(0.0f, 0.0f, 0.0f));
            tlt.method = UITweener.Method.EaseInOut;
            ChangeAnimation(true);
        }
    }
    /// <summary>
    /// Re-enables selecting all units and disables unlimited selection, then clears the troop,
    /// billet and friend selections unless selectionClear is false. It then rewrites both header
    /// counts, resets both list cameras to a full viewport, resizes each scroll area to the current
    /// UnitIDs or BilletIDs count, redraws, and refreshes the scroll bar of the list on screen.
    /// </summary>
    private void ResetList(bool selectionClear = true)
    {
        // リストの操作可能状態をリセット
        MenuGameData.GetInstance().ListOptionEnable(MenuGameData.LISTOPTION.SELECT_UNIT_ALL);
        MenuGameData.GetInstance().ListOptionDisable(MenuGameData.LISTOPTION.SELECT_UNITUNLIMIT);

        // セレクト初期化
        if (selectionClear)
        {
            MenuGameData.GetInstance().SelectionUnits.ClearSelects();
            MenuGameData.GetInstance().SelectionBillets.ClearSelects();
            MenuGameData.GetInstance().SelectionFriends.ClearSelects();
        }

        // For example, 12 troop units with a maximum of 20 give "[000000]12/20".
        _TroopsCount.text = string.Format("[000000]{0}/{1}", Player.GetUnitTroopsNum().ToString(), PlayerManager.GetTroopsMaxCount());
        // With 32 billets and a maximum of 30 the text becomes "[FF0000]32[000000]/30", so only
        // the count turns red; 30 of 30 stays black.
        string colorCode =Player.GetUnitBilletNum() <= PlayerManager.GetBarracksMaxCount() ? "[000000]":"[FF0000]";
        _BilletCount.text = colorCode + Player.GetUnitBilletNum().ToString() +"[000000]/" + PlayerManager.GetBarracksMaxCount().ToString();

        // カメラポートが解除されていたら元に戻しておく
        if (m_UnitsCameraListView.draggableCamera.targetCamera != null)
        {
            m_UnitsCameraListView.draggableCamera.targetCamera.rect = new Rect(0, 0, 1, 1);
        }

        if (m_BilletsCameraListView.draggableCamera.targetCamera != null)
        {
            m_BilletsCameraListView.draggableCamera.targetCamera.rect = new Rect(0, 0, 1, 1);
        }

        // リストパネル再配置
        m_UnitsCameraListView.ResetScrollArea(MenuGameData.GetInstance().UnitIDs.Count);
        m_BilletsCameraListView.ResetScrollArea(MenuGameData.GetInstance().BilletIDs.Count);

        // 更新
        m_UnitsCameraListView.ContentUpdate();
        m_BilletsCameraListView.ContentUpdate();

        // Only the list on screen gets its scroll bar refreshed.
        if (MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units)
        {
            m_UnitsCameraListView.draggableCamera.OnScrollBar();
        }
        else
        {
            m_BilletsCameraListView.draggableCamera.OnScrollBar();
        }
    }

    /// <summary>
    /// Sets isEnabled on every UIButton attached directly to the given object (GetComponents, not
    /// children). An object without a UIButton is left unchanged.
    /// </summary>
    private void SetButtonsEnabled(GameObject go, bool isEnabled)
    {
        UIButton[] buttons = go.GetComponents<UIButton>();

        foreach (UIButton bt in buttons)
        {
            bt.isEnabled = isEnabled;
        }
    }

    /// <summary>
    /// Example: in units mode with no troop units selected and 2 billets selected, sell, recovery
    /// and auto-equip are enabled, and _MoveToBillet is shown but disabled because only the visible
    /// list's selection counts for the move button.
    /// </summary>
    private void ResetButtons()
    {
        bool selectMode = MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units;

        int selectUnitCount = MenuGameData.GetInstance().SelectionUnits.Selects().Length;
        int selectBilletCount = MenuGameData.GetInstance().SelectionBillets.Selects().Length;

        //テンキーボタン
        if (selectUnitCount > 0 || selectBilletCount > 0)
        {
            SetButtonsEnabled(_UnitAutoment, true);

            SetButtonsEnabled(_UnitSellButton, true);

            SetButtonsEnabled(_UnitRecoveryButton, true);
        }
        else
        {
            SetButtonsEnabled(_UnitAutoment, false);

            SetButtonsEnabled(_UnitSellButton, false);

            SetButtonsEnabled(_UnitRecoveryButton, false);
        }

        if (selectMode == true)
        {
            if (selectUnitCount > 0)
            {
                SetButtonsEnabled(_MoveToBillet, true);
            }
            else
            {
                SetButtonsEnabled(_MoveToBillet, false);
            }

            _MoveToBillet.SetActive(true);
            _MoveToUnit.SetActive(false);
        }
        else
        {
            if (selectBilletCount > 0)
            {
                SetButtonsEnabled(_MoveToUnit, true);
            }
            else
            {
                SetButtonsEnabled(_MoveToUnit, false);
            }

            _MoveToUnit.SetActive(true);
            _MoveToBillet.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the page spring's constants once, before Update starts stepping it.
    /// </summary>
    void Start()
    {
        m_PageSpring.SetKV(
            32.0f,
            16.0f,
            0.0f,
            5.0f
        );
    }

    /// <summary>
    /// 画面横幅 640px 基準で書いています。
    /// </summary>
    void Update()
    {
        // Only the unit list's position is read; the billet list is always placed relative to it.
        Vector3 pos = m_UnitsCameraListView.transform.localPosition;

        if (MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units)
        {
            // During the slide both sides stay active: the unit side is switched on here, and the
            // billet side stays on until the slide finishes.
            if(pos.x != 0.0f)
            {
                m_UnitsUIRoot.SetActive(true);
                m_UnitsCameraListView.gameObject.SetActive(true);

                // Calls Reset on the spring whenever Snapped is true, before stepping it toward
                // the target.
                if(m_PageSpring.Snapped)
                {
                    m_PageSpring.Reset();
                }

                // Steps the unit list's x toward 0 with the frame's delta time.
                pos.x = m_PageSpring.Update(0.0f, pos.x, Time.deltaTime, false);
                m_UnitsCameraListView.transform.localPosition = pos;

                // The billet list follows at +640. For example, a unit x of -320 in mid-slide puts
                // the billets at 320.
                pos.x += 640f;
                m_BilletsCameraListView.transform.localPosition = pos;
            }else
            {
                // The exact comparison means the billet side is hidden only once the spring output
                // equals 0.
                m_BilletsUIRoot.SetActive(false);
                m_BilletsCameraListView.gameObject.SetActive(false);
            }
        }
        else
        {
            // Billet mode mirrors units mode: the unit list targets -640, which puts the billet
            // list at 0.
            if(pos.x != -640.0f)
            {
                m_BilletsUIRoot.SetActive(true);
                m_BilletsCameraListView.gameObject.SetActive(true);

                if(m_PageSpring.Snapped)
                {
                    m_PageSpring.Reset();
                }

                pos.x = m_PageSpring.Update(-640.0f, pos.x, Time.deltaTime, false);
                m_UnitsCameraListView.transform.localPosition = pos;

                pos.x += 640f;
                m_BilletsCameraListView.transform.localPosition = pos;
            }else
            {
                // Once the unit list rests at -640, the unit side is hidden.
                m_UnitsUIRoot.SetActive(false);
                m_UnitsCameraListView.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// パネル開き
    /// </summary>
    public void OpenPanel()
    {
        // This only prints a message.
        print("base.OpenPanel");
    }
    /// <summary>
    /// パネルを閉じる。閉じ完了コールバック例
    /// </summary>
    public void OnCloseOrderPanel(UnitListOrderPanel order)
    {
    }
    /// <summary>
    /// 並び替え、フィルター　パネルの開きコールバック
    /// これが大元。
    /// </summary>
    private void OnEnterOrderPanel(UnitListOrderPanel order)
    {
        Debug.Log("TroopsListView:OnEnterOrderPanel");

        // Stored for OnEnterOrderPanel_CallBack, which this method may call directly or hand to
        // the message dialog as a method name.
        _UnitListOrderPanel = order;

        Debug.Log("***** SetOrder  Order:" + order.GetSortOrder() + " Type:" + order.GetSortType() + " mask:" + order.GetMask());

        //filter check
        SortMaskUnit mask = order.GetMask();
        SortOrder sortO = order.GetSortOrder();
        SortType sortT = order.GetSortType();

        // Applies the chosen mask, order and type once, only to test whether any unit matches.
        // When none matches, the dialog for master message 10026 is opened with this object and
        // the name OnEnterOrderPanel_CallBack.
        List<Unit> unitList = UnitListOrderManager.CreateUnits(mask, sortO, sortT);
        if (unitList.Count == 0)
        {
            int ID = 10026;
            string title = MstMessage.instance.Search(ID).title;
            string description = MstMessage.instance.Search(ID).message;

            MessageDialogSimple.instance.BeginOpen(title,
                                               description,
                                               0.25f,
                                                base.gameObject,
                                                "OnEnterOrderPanel_CallBack",
                                                string.Empty);
        }
        else
        {
            // At least one unit matches, so the settings are applied at once.
            OnEnterOrderPanel_CallBack();
        }
    }


    /// <summary>
    /// 並び替えパネル　コールバック
    /// </summary>
    private void OnEnterOrderPanel_CallBack()
    {
        // Reads the panel stored by OnEnterOrderPanel.
        UnitListOrderPanel order = _UnitListOrderPanel;

        //----フィルタがかかってる表示
        GameOption gameOptions = GameOptionManager.GetGameOption();
        if (gameOptions.CheckSortMask(order.GetMask()) == true)
        {
            _SortButtonCover.SetActive(true);
        }
        else
        {
            _SortButtonCover.SetActive(false);
        }
        // 値取得
        Debug.Log("***** SetOrder  Order:" + order.GetSortOrder() + " Type:" + order.GetSortType() + " mask:" + order.GetMask());

        // Copied into the fields so that later calls to RefleshUnitSortList, such as the one after
        // Regroup, keep this filter and order.
        _SortMaskUnit = order.GetMask();
        _SortOrder = order.GetSortOrder();
        _SortType = order.GetSortType();

        // ソート、マスクを適用する、ゲームパラメータを更新しに行く。
        List<Unit> units = UnitListOrderManager.CreateUnits(_SortMaskUnit, _SortOrder, _SortType);

        // Hands the units to MenuGameData and then, through FinishRegroup, clears all selections
        // and redraws both lists from the new data.
        MenuGameData.GetInstance().InitUnitSortList(units.ToArray(), null);

        FinishRegroup();

        // Refreshes the scroll bar only for the list on screen, and only when that list has
        // panels.
        switch (MenuGameData.GetInstance().TroopsUnitSelect)
        {
            case TroopsMainListMode.Units:
                if (0 < m_UnitsCameraListView.lists.Count)
                {
                    //リストのスクロール位置の指定
                    m_UnitsCameraListView.draggableCamera.OnScrollBar();
                }
                break;

            case TroopsMainListMode.Billets:
                if (0 < m_BilletsCameraListView.lists.Count)
                {
                    //リストのスクロール位置の指定
                    m_BilletsCameraListView.draggableCamera.OnScrollBar();
                }
                break;
        }

        //ソートの保存
        GameOption.SortMenuType sortMenuType = GameOption.SortMenuType.UnitList;
        // Saves the settings under the UnitList menu type, the same key BeginPageIn loads them
        // from.
        GameOptionManager.GetGameOption().SetSortMenuData(sortMenuType, (int)_SortMaskUnit, (int)_SortOrder, (int)_SortType);

        // メニューを閉じる
        order.ClosePanel();
    }

    /// <summary>
    /// An icon tap looks up the tapped content's Index in UnitIDs or BilletIDs, depending on which
    /// list owns it, and sets FocusUnitID from that. It then clears both selections and opens the
    /// detail view through MyRoomTop. Content owned by any other list is ignored.
    /// </summary>
    private void OnContentIconClick( UnitListContent sender)
    {
        if (sender.Owner == m_UnitsCameraListView)
        {
            MenuGameData.GetInstance().FocusUnitID = MenuGameData.GetInstance().UnitIDs[sender.Index];

            MenuGameData.GetInstance().SelectionUnits.ClearSelects();
            MenuGameData.GetInstance().SelectionBillets.ClearSelects();

            m_MyRoomTop.OnTroopsUnitDetailViewClick();
        }else if(sender.Owner == m_BilletsCameraListView)
        {
            MenuGameData.GetInstance().FocusUnitID = MenuGameData.GetInstance().BilletIDs[sender.Index];

            MenuGameData.GetInstance().SelectionUnits.ClearSelects();
            MenuGameData.GetInstance().SelectionBillets.ClearSelects();

            m_MyRoomTop.OnTroopsUnitDetailViewClick();
        }
    }
    /// <summary>
    /// Toggles the tapped content's checkbox and then recomputes the button states. Both lists are
    /// handled the same way, and content owned by any other list is ignored.
    /// </summary>
    private void OnContentSelectClick(UnitListContent sender)
    {
        if (sender.Owner == m_UnitsCameraListView)
        {

            sender.ChangeCheckBox();

            ResetButtons();
        }
        else if (sender.Owner == m_BilletsCameraListView)
        {
            sender.ChangeCheckBox();

            ResetButtons();
        }
    }

    /// <summary>
    /// 編成ボタンが押された場合の処理
    /// </summary>
    public void Regroup()
    {
        // Turns the connecting indicator on. Each path below ends by turning it off again:
        // directly in the final else, in SucceededPostData, or in either failure handler.
        WaitingAnimation.instance.SetConnecting(true);

        // Both arrays are captured before the selections are cleared below, so the server
        // delegates still hold these IDs.
        long[] units = MenuGameData.GetInstance().SelectionUnits.Selects();
        long[] billetIDs = MenuGameData.GetInstance().SelectionBillets.Selects();


        float dir;

        List<GameObject> panels = new List<GameObject>();

        if (MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units)
        {
            List<CameraDragPanel> lists = m_UnitsCameraListView.lists;

            // Checks only active panels. Each panel's Index is mapped into UnitIDs and the panel
            // is kept if that ID is selected. For example, with troop units {7, 9} selected and
            // active panels showing IDs 5 and 7, only the panel for 7 is kept for the animation.
            for (int i = 0; i < lists.Count; i++)
            {
                if (lists[i].active)
                {
                    UnitListContent unitListContent = lists[i].content.GetComponent<UnitListContent>();

                    long slectionID = MenuGameData.GetInstance().UnitIDs[unitListContent.Index];

                    if (System.Array.Exists<long>(units, delegate(long l) { return l == slectionID; }))
                    {
                        panels.Add(lists[i].content);
                    }
                }
            }

            // The value passed as the direction to WaitingAnimationSidePan is 1.0 for the unit
            // list and -1.0 for the billet list.
            dir = 1.0f;
        }
        else
        {
            // In billets mode only the billet panels are collected, even when troop units are also
            // selected.
            List<CameraDragPanel> lists = m_BilletsCameraListView.lists;

            for (int i = 0; i < lists.Count; i++)
            {
                if (lists[i].active)
                {
                    BilletListContent billetListContent = lists[i].content.GetComponent<BilletListContent>();

                    long slectionID = MenuGameData.GetInstance().BilletIDs[billetListContent.Index];

                    if (System.Array.Exists<long>(billetIDs, delegate(long l) { return l == slectionID; }))
                    {
                        panels.Add(lists[i].content);
                    }
                }
            }

            dir = -1.0f;
        }

        // The selections are cleared before the requests are sent, so the action buttons are off
        // while the requests run.
        MenuGameData.GetInstance().SelectionUnits.ClearSelects();
        MenuGameData.GetInstance().SelectionBillets.ClearSelects();
        ResetButtons();

        // Offline, no request is sent and the success path runs directly.
        if (MenuNetworkManager.CheckOnline == false)
        {
            SucceededPostData(panels, dir);
            return;
        }

        // The release of troop units comes first. The join for billets is sent only from the
        // release's success delegate, so when both lists have selections the order is always
        // release, then join.
        if (0 < units.Length)
        {
            MenuNetworkManager.PostSquadDefected(base.gameObject, units, delegate(JsonRpc.PartyReleaseRes res)
            {
                if (0 < billetIDs.Length)
                {
                    MenuNetworkManager.PostSquadJoined(base.gameObject, billetIDs, delegate(JsonRpc.PartyEntryRes res2)
                    {
                        SucceededPostData(panels, dir);
                        return;
                    }, delegate(int error_code)
                    {
                        // A join that fails after a successful release goes to
                        // FailedSecondPostData, which resyncs player data. A failure of the first
                        // request goes to FailedPostData, which does not resync.
                        FailedSecondPostData();
                        return;
                    });
                }
                else
                {
                    SucceededPostData(panels, dir);
                }
            }, delegate(int error_code)
            {
                FailedPostData();
                return;
            });
        }
        else if (0 < billetIDs.Length)
        {
            MenuNetworkManager.PostSquadJoined(base.gameObject, billetIDs, delegate(JsonRpc.PartyEntryRes res)
            {
                SucceededPostData(panels, dir);
                return;
            }, delegate(int error_code)
            {
                FailedPostData();
                return;
            });
        }
        else
        {
            // With nothing selected in either list, only the connecting indicator is turned off.
            WaitingAnimation.instance.SetConnecting(false);
        }
    }

    //成功
    private void SucceededPostData(List<GameObject> panels, float dir)
    {
        // Syncs player data, queues a side-pan animation for the moved panels, and registers a
        // WaitingAnimation callback that rebuilds the sorted lists with the current filter.
        MenuGameData.GetInstance().SyncPlayerData();

        WaitingAnimation.instance.PushTask(new WaitingAnimationSidePan(panels.ToArray(), dir));

        
        WaitingAnimation.instance.SetCallback(delegate
        {
            // ソート、マスクを適用する、ゲームパラメータを更新しに行く。
            RefleshUnitSortList();

        } );

        WaitingAnimation.instance.SetConnecting(false);
    }
    private void FailedPostData()
    {
        // Clears the selections and redraws both lists from MenuGameData without syncing, then
        // turns the indicator off.
        ResetList(true /*selectionClear*/);

        // 更新
        m_UnitsCameraListView.ContentUpdate();
        m_BilletsCameraListView.ContentUpdate();

        WaitingAnimation.instance.SetConnecting(false);
    }
    private void FailedSecondPostData()
    {
        // Syncs player data first so the redraw below uses it, then clears the selections, redraws
        // both lists and refreshes the visible list's scroll bar.
        MenuGameData.GetInstance().SyncPlayerData();

        WaitingAnimation.instance.SetConnecting(false);

        ResetList(true /*selectionClear*/);

        // 更新
        m_UnitsCameraListView.ContentUpdate();
        m_BilletsCameraListView.ContentUpdate();

        if (MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units)
        {
            m_UnitsCameraListView.draggableCamera.OnScrollBar();
        }
        else
        {
            m_BilletsCameraListView.draggableCamera.OnScrollBar();
        }
    }

    /// <summary>
    /// リセットの後始末が入る。
    /// </summary>
    private void FinishRegroup()
    {
        // Clears all selections, then redraws both lists. OnEnterOrderPanel_CallBack and
        // RefleshUnitSortList use this after rebuilding the sorted lists.
        ResetList(true /*selectionClear*/);

        // 更新
        m_UnitsCameraListView.ContentUpdate();
        m_BilletsCameraListView.ContentUpdate();
    }

    /// <summary>
    /// ソートに関わる処理、Unityデータをオリジナルクラスに変換して流し込む
    /// </summary>
    private void RefleshUnitSortList()
    {
        // Uses the stored mask, order and type, so it reproduces the user's last sort and filter
        // choice.
        List<Unit> units = UnitListOrderManager.CreateUnits(_SortMaskUnit, _SortOrder, _SortType);

        MenuGameData.GetInstance().InitUnitSortList(units.ToArray(), null);

        FinishRegroup();
    }

    /// <summary>
    /// 部屋画面の下のボタンの活性判定処理
    /// </summary>
    public void OnChangeTroopsSelectMode()
    {
        // Only recomputes the button states.
        ResetButtons();
    }

    /// <summary>
    /// 装備リカバリが押された！
    /// </summary>
    public void OnUnitRecoveryClick()
    {
        // セレクトしてなかったらスルー
        if (MenuGameData.GetInstance().SelectionUnits.Selects().Length + MenuGameData.GetInstance().SelectionBillets.Selects().Length > 0)
        {
            // リカバリに渡すユニットリストの初期化
            List<long> unitList = new List<long>(MenuGameData.GetInstance().SelectionUnits.Selects());
            // Troop IDs come first, then billet IDs. The combined list is stored through
            // InitPickupUnitList before MyRoomTop takes over the recovery.
            unitList.AddRange(MenuGameData.GetInstance().SelectionBillets.Selects());

            // リストの初期化
            MenuGameData.GetInstance().InitPickupUnitList(unitList);

            // リカバリー処理！
            m_MyRoomTop.OnTroopsUnitRecoveryClick();
        }
    }
    /// <summary>
    /// 売却ボタンが押された!!
    /// </summary>
    public void OnSellClick()
    {
        // セレクトしてなかったらスルー
        if (MenuGameData.GetInstance().SelectionUnits.Selects().Length + MenuGameData.GetInstance().SelectionBillets.Selects().Length > 0)
        {

            // 売却するユニットリストの初期化
            List<long> unitList = new List<long>(MenuGameData.GetInstance().SelectionUnits.Selects());
            // The sell list combines both selections in the same order as recovery does.
            unitList.AddRange(MenuGameData.GetInstance().SelectionBillets.Selects());

            // 売却するキャラがゼロならエラー
            if (unitList.Count == 0)
            {
                MessageDialogSimple.OpenOK("エラー", "対象が選択されていません。",
                    0.15f,
                    null, string.Empty);

                return;
            }

            // 売却するキャラにお気に入りが含まれていないかチェック
            foreach (long unitId in unitList)
            {
                // The first unit with protect == 1 stops the whole sale with an error, so nothing
                // is sold. IDs that Player.SearchUnit cannot find are skipped by the check.
                Unit unit = Player.SearchUnit(unitId);

                if (unit != null && unit.protect == 1)
                {
                    // The error text is word 411 from MstErrorWord when that instance exists, and
                    // a built-in text otherwise.
                    if (MstErrorWord.instance != null)
                    {
                        MessageDialog.OpenOK("エラー", MstErrorWord.instance.Search(411).word,
                            0.15f,
                            null, string.Empty);
                    } else
                    {
                        MessageDialog.OpenOK("エラー", "お気に入りに設定したユニットは売却できません。",
                            0.15f,
                            null, string.Empty);                        
                    }

                    return;
                }
            }

            // リストの初期化
            MenuGameData.GetInstance().InitPickupUnitList(unitList);

            // 売却処理！
            m_MyRoomTop.OnTroopsUnitSellingClick();
        }
    }
    /// <summary>
    /// おまかせ装備ボタンが押された場合、オプション設定ダイアログを開く
    /// </summary>
    public void OnAutoEquipmentClicked()
    {
        // 装備のセットするモードを取得
        UnitEquipmentManager.AutoEquipParam aep = MenuGameData.GetInstance().GetAutoEquipParam();
        // The current auto-equip settings from MenuGameData fill the dialog, which is given this
        // object and a fixed description text.
        bool isEquipGenderLimit = MenuGameData.GetInstance().GetGenderSelect();

        // 装備のオプション設定（最適 or 装備を付けてない子だけ or (男子 or 女子）)
        AutoEquipSettingDialog.instance.Open(aep, isEquipGenderLimit, 
            MenuGameData.GetInstance().GetEquipTargetSelect(),
            base.gameObject,
            "選択したユニットの装備を変更します。");
    }

    /// <summary>
    /// おまかせ装備のオプションでOKが押された時の処理
    /// </summary>
    public void AutoEquipOK()
    {
        // OKが押された時のコールバック

        // ダイアログが開いていれば設定を取り込む
        if (AutoEquipSettingDialog.IsOpend() == true)
        {
			// The choices are copied into MenuGameData only while the dialog is open; the apply
			// step then reads them back from MenuGameData in either case.
			Debug.Log("AutoEquipOK|GenderLimit=" + AutoEquipSettingDialog.GetGenderLimit());
            UnitEquipmentManager.AutoEquipParam aep2 = AutoEquipSettingDialog.GetReasonable();
            bool isEquipGenderLimit = AutoEquipSettingDialog.GetGenderLimit();
            bool isEquipTargetNoEquipOnly = AutoEquipSettingDialog.GetEquipTargetNoEquipOnly();
			Debug.Log("AutoEquipOK|Reasonable=" + AutoEquipSettingDialog.GetReasonable());
			Debug.Log("AEP=" + aep2 + " |GenderLimit=" + isEquipGenderLimit);
            MenuGameData.GetInstance().SetAutoEquimentData(aep2, isEquipGenderLimit, isEquipTargetNoEquipOnly);
        }

        // 装備のフィルタ処理
        OnAutoEquipmentOKClicked_Callback();
    }

    /// <summary>
    /// おまかせ装備の適用処理
    /// </summary>
    private void OnAutoEquipmentOKClicked_Callback()
    {
        print("+++++ change equip not implemented. ");
        // Reads the settings back from MenuGameData, so it uses whatever AutoEquipOK stored.
        UnitEquipmentManager.AutoEquipParam aep = MenuGameData.GetInstance().GetAutoEquipParam();
        bool isEquipGenderLimit = MenuGameData.GetInstance().GetGenderSelect();

        List<UnitEquipmentParams> resultList = new List<UnitEquipmentParams>();
        List<long> resultKeyList = new List<long>();

        // セレクトしているユニット一覧の取得
        foreach (long slectionKey in MenuGameData.GetInstance().SelectionUnits.Selects())
        {
            // Troop selections come first, then billet selections.
            resultKeyList.Add(slectionKey);
        }
        foreach (long slectionKey in MenuGameData.GetInstance().SelectionBillets.Selects())
        {
            resultKeyList.Add(slectionKey);
        }

        // 更新するユニット毎に装備を探す
        int noEquipUnitCount = 0;   
        // Each selected unit gets a weapon and three avatar slots chosen by UnitEquipmentManager.
        // The code below treats an ID above 0 as chosen and 0 as nothing chosen.
        foreach(long unitKey in resultKeyList)
        {
            Unit unit = Player.SearchUnit(unitKey);
            MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);
            print("selectionUnit : " + unitKey + " / " + mstUnit.name);

            long weapon = UnitEquipmentManager.AutoSelectWeapon(unit, aep);
            long head = UnitEquipmentManager.AutoSelectAvatar(unit, aep, AvatarType.Head, isEquipGenderLimit);
            long upper = UnitEquipmentManager.AutoSelectAvatar(unit, aep, AvatarType.Upper, isEquipGenderLimit);
            long downer = UnitEquipmentManager.AutoSelectAvatar(unit, aep, AvatarType.Downer, isEquipGenderLimit);

            // もし上が全身装備なら、下はつけない
            if (upper > 0)
            {
                // When the chosen upper piece is a Whole avatar type, the downer slot is set to 0.
                Cloth cloth = Player.SearchCloth(upper);
                MstAvatar.Param mstCloth = MstAvatar.instance.Search(cloth.mst_id);
                if (mstCloth.avatarType == AvatarType.Whole)
                {
                    downer = 0;
                }
            }


			// Attached locally before any server call. When online, a later failure reloads the
			// player's data from the server before redrawing.
			UnitEquipmentManager.EquipmentAttachUnit(unitKey, weapon, head, upper, downer);

            // isNoEquip stays true only when all four IDs are 0. Each chosen item is removed from
            // MenuGameData's weapon or cloth ID lists.
            bool isNoEquip = true;

            if (weapon > 0)
            {
                MenuGameData.GetInstance().WeaponIDs.Remove(weapon);
                isNoEquip = false;
            }

            if (head > 0)
            {
                MenuGameData.GetInstance().ClothIDs.Remove(head);
                isNoEquip = false;
            }

            if (upper > 0)
            {
                MenuGameData.GetInstance().ClothIDs.Remove(upper);
                isNoEquip = false;
            }

            if (downer > 0)
            {
                MenuGameData.GetInstance().ClothIDs.Remove(downer);
                isNoEquip = false;
            }

            // 結果を保存
            resultList.Add(new UnitEquipmentParams(unitKey, weapon, head, upper, downer));

            // 装備を解除しない設定で、装備が全部なかった奴
            if (isNoEquip == true && aep != UnitEquipmentManager.AutoEquipParam.NoEquip)
            {
                // Counted only when the mode is not NoEquip. For example, with 5 units selected
                // and 2 of them getting nothing, the success message reports 3 units.
                noEquipUnitCount++;
            }
        }

        // API送信用の形式へ変換
        List<EquipmentList> equipmentLists = new List<EquipmentList>();

        // Converts each result into the EquipmentList form sent to the server or applied offline.
        foreach (UnitEquipmentParams ep in resultList)
        {
            equipmentLists.Add(ep.ToEquipmentList());
        }

        {
            // Online: on success both lists are redrawn and the number of changed units is
            // reported; on failure the user info is reloaded before the redraw.
            if(MenuNetworkManager.CheckOnline == true)
            {
                MenuNetworkManager.PostEquipmentEquip(
                base.gameObject,
                equipmentLists.ToArray(),
                delegate(JsonRpc.EquipmentEquipRes res)
                {
                    ResetList();
                    RefleshUnitSortList();
                    m_UnitsCameraListView.ContentUpdate();
                    m_BilletsCameraListView.ContentUpdate();
                    ResetButtons();

                    // Example: 4 lists and 4 units without equipment give 0, which shows the "no
                    // usable equipment" message instead of a count.
                    int changeCharlength = equipmentLists.Count - noEquipUnitCount;

                    if (changeCharlength == 0)
                    {
                        MessageDialogSimple.OpenOK("確認", "使用可能な装備がありません",
                            0.2f,
                            null, string.Empty);
                    }
                    else
                    {
                        MessageDialogSimple.OpenOK("確認",
                                changeCharlength + "名のユニットをおまかせ装備に変更しました。",
                            0.2f,
                            null, string.Empty);
                    }
                    return;
                },
                delegate(int error_code)
                {
                    // 装備をサーバーの状態に同期し直す
                    Player.GetUserInfo(
                        user_res =>
                        {
                            // Runs only after the user info reload succeeds. If the reload itself
                            // fails, its error delegate does nothing and the lists are not
                            // redrawn.
                            MenuGameData.GetInstance().SyncPlayerData();
                            ResetList();
                            RefleshUnitSortList();
                            m_UnitsCameraListView.ContentUpdate();
                            m_BilletsCameraListView.ContentUpdate();
                            ResetButtons();
                        },
                        (string error) => { });

                    return;
                });
            }
            else
            {
                print("offline...");
                // Offline: Player.DoneEquipmentEquip applies the lists locally, then player data
                // is synced and both lists are redrawn.
                Player.DoneEquipmentEquip(equipmentLists.ToArray());
                MenuGameData.GetInstance().SyncPlayerData();
                RefleshUnitSortList();
                ResetList();
                ResetButtons();
                m_UnitsCameraListView.ContentUpdate();
                m_BilletsCameraListView.ContentUpdate();
            }
        }
    }

    /// <summary>
    /// “戻る”は押した、
    /// </summary>
    public void OnBackButtonClicked()
    {
        // Both selections are cleared. Coming from an Advance page, the background switches to
        // barrack type 4 and the advance map select opens; otherwise the normal background and the
        // troops screen come back.
        MenuGameData.GetInstance().PrevMoniker.DebugLog();

        MenuGameData.GetInstance().SelectionUnits.ClearSelects();
        MenuGameData.GetInstance().SelectionBillets.ClearSelects();

        if (MenuGameData.GetInstance().PrevMoniker.IsIndex(MonikerIndex.Advance))
        {
            _MenuBackground.NextBarrackType(4);
            m_MyRoomTop.OnAdvanceMapSelectClick();
        }
        else
        {
            _MenuBackground.NextNormalType();
            m_MyRoomTop.OnTroopsClick();
        }
    }
    public void OnChangeListViewMode()
    {
        // 切り替える
        MenuGameData.GetInstance().ContentViewMode = MenuGameData.GetInstance().ContentViewMode > 0 ? 0 : 1;

        // Both lists are redrawn so their content reflects the toggled view mode.
        m_UnitsCameraListView.ContentUpdate();
        m_BilletsCameraListView.ContentUpdate();

        print("+++++ OnChangeViewMode : " + MenuGameData.GetInstance().ContentViewMode );
    }

    /// <summary>
    /// 宿舎拡張
    /// </summary>
    public void OnButtonBarrackExtension()
    {
        // The confirm response gives the price, the limit and the amount added per extension.
        // Extensions done so far are additional_unit divided by addnum, with 1 used as the divisor
        // when addnum is 0. For example, additional_unit 20 and addnum 5 give 4, and a limit of 4
        // then shows the limit dialog.
        Debug.Log("OnBarrackButton");

        MenuNetworkManager.PostUserBarrack_ext_confirm(
            base.gameObject,
            delegate(JsonRpc.UserBarrack_ext_confirmRes res)
            {
                _ExtensionPrice = res.price;
                _ExtensionLimit = res.limit;
                _ExtensionAddNum = res.addnum;

                int extensionCount = 0;

                // ゼロ除算回避
                if (_ExtensionAddNum == 0)
                { 
                    extensionCount = ((Player.user.additional_unit / 1));
                }
                else
                {
                    extensionCount = ((Player.user.additional_unit / _ExtensionAddNum));
                }

                Debug.Log("魔石消費数=" + _ExtensionPrice
                    + " | 1回の増加量=" + _ExtensionAddNum
                    + " | 拡張回数の上限=" + _ExtensionLimit
                    + " | 現在の拡張回数=" + extensionCount
                    );

                // Three outcomes: the limit is reached; or the user has at least the price in vel,
                // which opens the purchase confirmation; or the user has too little, which offers
                // a coin purchase.
                if (extensionCount >= res.limit)
                {
                    int ID = 10044;
                    
                    string title = "拡張上限";
                    string message = "これ以上は拡張できません（仮）";

                    // Master message 10044 is used when present, and the built-in title and text
                    // otherwise.
                    if (MstMessage.instance.Search(ID) != null)
                    {
                        title = MstMessage.instance.Search(ID).title;
                        message = MstMessage.instance.Search(ID).message;
                    }

                    MessageDialog.OpenOK(title, message, 0.25f, base.gameObject, string.Empty);
                }
                else if (Player.user.vel >= _ExtensionPrice)
                {
                    int ID = 10041;
                    
                    string title = string.Empty;
                    string message = string.Empty;

                    if (MstMessage.instance.Search(ID) != null)
                    {
                        title = MstMessage.instance.Search(ID).title;

                        // Fills the placeholders of message 10041. For example, price 50, vel 120,
                        // barracks maximum 30 and addnum 5 give AfterVel 70 and AfterCapacity 35.
                        System.Collections.Generic.Dictionary<string, string> model_data = new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "VelUse", _ExtensionPrice.ToString()},
                        { "BeforeVel", Player.user.vel.ToString()},
                        { "AfterVel", (Player.user.vel - _ExtensionPrice).ToString()},
                        { "BeforeCapacity", PlayerManager.GetBarracksMaxCount().ToString()},
                        { "AfterCapacity", (PlayerManager.GetBarracksMaxCount() + _ExtensionAddNum).ToString()},

                    };

                        message = MessageManager.GetMessage(ID, model_data);
                    }
                    else
                    {
                        title = "購入ダイアログ";
                        message = "購入（仮）：値段：" + _ExtensionPrice;
                    }


                    // The confirmation dialog is given this object and the name
                    // OnBarrackButtonExtensionOK.
                    MessageDialog.Open(title,
                        message, 
                        0.25f,
                        base.gameObject, "OnBarrackButtonExtensionOK", string.Empty);
                }
                else
                {
                    int ID = 10043;
                    
                    string title = string.Empty;
                    string message = string.Empty;

                    if (MstMessage.instance.Search(ID) == null)
                    {
                        title = "魔石不足";
                        message = "魔石を購入しますか？（仮）";
                    }
                    else
                    {
                        title = MstMessage.instance.Search(ID).title;

                        System.Collections.Generic.Dictionary<string, string> model_data = new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "WantVel", _ExtensionPrice.ToString()},
                    };

                        message = MessageManager.GetMessage(ID, model_data);
                    }
                    // The shortage dialog is given this object and the name OnPurchaseCoin.
                    MessageDialog.Open(title,
                        message, 
                        0.25f,
                        base.gameObject, "OnPurchaseCoin", string.Empty);
                }
            });
    }

    /// <summary>
    /// OK決定コールバック
    /// </summary>
    void OnBarrackButtonExtensionOK()
    {
        // Posts the extension request. A non-empty errmsg is only logged, and the method returns
        // without a dialog or a header update.
        MenuNetworkManager.PostUserBarrack_extension(
            base.gameObject,
            delegate(JsonRpc.UserBarrack_extensionRes res)
            {
                if (!String.IsNullOrEmpty(res.errmsg))
                {
                    Debug.Log("エラー:"+ res.errmsg);
                    return;
                }

                int ID = 10042;
                
                string title = string.Empty;
                string message = string.Empty;

                if (MstMessage.instance.Search(ID) == null)
                {
                    title = "宿舎拡張完了";
                    message = "宿舎を拡張しました（仮）";
                }
                else
                {
                    title = MstMessage.instance.Search(ID).title;

                    // The before-capacity is the maximum read now minus the stored addnum. For
                    // example, if GetBarracksMaxCount returns 35 and _ExtensionAddNum is 5, the
                    // message shows 30 to 35.
                    System.Collections.Generic.Dictionary<string, string> model_data = new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "BeforeCapacity", (PlayerManager.GetBarracksMaxCount() - _ExtensionAddNum).ToString()},
                        { "AfterCapacity", PlayerManager.GetBarracksMaxCount().ToString()},
                    };

                    message = MessageManager.GetMessage(ID, model_data);
                }

                MessageDialog.OpenOK(title,
                    message, 0.25f,
                    base.gameObject, string.Empty);

                // ヘッダーの更新
                UpdateHeaderData();
            });
    }

    void OnPurchaseCoin()
    {
        // Opens the shop dialog with a null argument.
        ShopDialog.CreateDialog(null);
    }

    /// <summary>
    /// Rewrites the two header counts with the same formatting and red-over-capacity rule as
    /// ResetList, without touching the lists.
    /// </summary>
    private void UpdateHeaderData()
    {
        _TroopsCount.text = string.Format("[000000]{0}/{1}", Player.GetUnitTroopsNum().ToString(), PlayerManager.GetTroopsMaxCount());
        string colorCode = Player.GetUnitBilletNum() <= PlayerManager.GetBarracksMaxCount() ? "[000000]" : "[FF0000]";
        _BilletCount.text = colorCode + Player.GetUnitBilletNum().ToString() + "[000000]/" + PlayerManager.GetBarracksMaxCount().ToString();
    }
}
