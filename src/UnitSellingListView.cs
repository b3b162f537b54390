/*
 * Lets the player sell the picked-up units. Page-in shows their list and a total price, the sell
 * button opens a confirmation dialog, and confirming posts the sale. After the server answers, a
 * top pan plays on the list panels. FinishRegroup then clears selections, rebuilds the list and
 * reports the sold count and price, and OnSellingFinished returns to the unit list. SellingUnits
 * and OnSellingFinished are reached through method name strings passed to MessageDialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitSellingListView : SubPageContent
{
	[SerializeField]
	MyRoomTop		m_MyRoomTop;
	[SerializeField]
	MenuBackgroundController       _MenuBackground;
    [SerializeField]
    GameObject      m_UnitsUIRoot;
    [SerializeField]
    CameraListView  m_UnitsCameraListView;
    [SerializeField]
    UILabel         _SellValue;


    /// <summary>
    /// Filled from the sale response and read by FinishRegroup's result message.
    /// </summary>
    private int _ResSaleZec = 0;
    private int _ResSellUnitCount =0;
	
	PositionSpring	m_PageSpring = new PositionSpring();

    /// <summary>
    /// ページ移動開始
    /// </summary>
    public override void BeginPageIn(WinMoniker thisMoniker)
    {
        m_UnitsCameraListView.transform.localPosition = new Vector3(0f, 0f, 0f);
        m_UnitsUIRoot.SetActive(true);
        m_UnitsCameraListView.gameObject.SetActive(true);

		int sell_value = 0;
        // Sums sellingPrice over each picked-up unit's master record, then scales the total by
        // coeficent_default_zec, with 10 meaning 1 and integer division. Example: prices 100 and
        // 255 give 355; with coefficient 12, 355*12 = 4260 and 4260/10 = 426.
        foreach (long uid in MenuGameData.GetInstance().PickupUnitIDs)
        {
            int mst_id = Player.SearchUnit(uid).mst_id;
            var unit_data = MstUnit.instance.Search(mst_id);
            sell_value += unit_data.sellingPrice;
        }
        // 売却値段係数を加味して 10=1 にする
        Debug.Log("def:"+Player.user.coeficent_default_zec);
        sell_value *= Player.user.coeficent_default_zec;
		sell_value /= 10;
        // This text is what OnSellClick later shows as the price in its dialog.
        _SellValue.text = sell_value.ToString();

        _MenuBackground.BackgroundFilterEffectStart();
        // Existing selections are kept on page-in; only the list is resized.
        ResetList(false);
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
      	// Records this page as PrevMoniker before leaving.
      	MenuGameData.GetInstance().PrevMoniker = thisMoniker;
		_MenuBackground.BackgroundFilterEffectEnd();
    }
    /// <summary>
    /// ページ移動終了
    /// </summary>
    public override void EndPageOut(WinMoniker thisMoniker)
    {
        m_UnitsCameraListView.DeleteScrollArea();
        m_UnitsCameraListView.DeleteStock();
        m_UnitsUIRoot.SetActive(false);
        m_UnitsCameraListView.gameObject.SetActive(false);
    }
		
	/// <summary>
	/// 一覧を初期化する.
	/// </summary>
    private void ResetList(bool selectionClear = true)
	{
		MenuGameData.GetInstance().ListOptionEnable(MenuGameData.LISTOPTION.SELECT_UNIT_ALL);
		
		// Passing false leaves the unit, billet and friend selections untouched.
		if (selectionClear)
		{
            MenuGameData.GetInstance().SelectionUnits.ClearSelects();
            MenuGameData.GetInstance().SelectionBillets.ClearSelects();
			MenuGameData.GetInstance().SelectionFriends.ClearSelects();
		}
		
		//ユニット一覧のエリア生成
		m_UnitsCameraListView.ResetScrollArea(MenuGameData.GetInstance().PickupUnitIDs.Count);
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	void	Start()
	{
		m_PageSpring.SetKV(32f, 16f, 0f, 5f);
	}
	/// <summary>
	/// 更新
	/// </summary>
	void	Update()
	{
		Vector3	position = m_UnitsCameraListView.transform.localPosition;
		
		// Slides the list back toward 0 while it is off position; once it is at 0, nothing is
		// done.
		if (position.x != 0f)
		{
			m_UnitsUIRoot.SetActive(true);
			m_UnitsCameraListView.gameObject.SetActive(true);
			
			if (m_PageSpring.Snapped)
				m_PageSpring.Reset();
			position.x = m_PageSpring.Update(0f, position.x, Time.deltaTime);
			
			m_UnitsCameraListView.transform.localPosition = position;
			position.x += 640;
		}
	}

	/// <summary>
	/// ユニットの詳細表示ボタンを押した時に呼ばれるコールバック
	/// </summary>
	/// <param name="sender">呼んだハンドラ</param>
	void OnUnitDetailClick(UnitListContent sender)
	{
		
	}
	/// <summary>
	/// ユニットの選択ボタンを押した時に呼ばれるコールバック
	/// </summary>
	/// <param name="sender">呼んだハンドラ</param>
	void OnUnitSelectClick(UnitListContent sender)
	{
		//親が一致した時のみ処理
		if (sender.Owner == m_UnitsCameraListView)
		{
			//対象のIDを取得
			long unitID = MenuGameData.GetInstance().UnitIDs[sender.Index];
			
			//選択情報に切り替えを
			if (MenuGameData.GetInstance().SelectionUnits.IsSelected(unitID))
			{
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
    /// 売却を実行
    /// </summary>
    private void SellingUnits()
	{
		// With no picked-up units, nothing is sent.
		if (MenuGameData.GetInstance().PickupUnitIDs.Count < 1)
			return;
		
        List<GameObject> panels = new List<GameObject>();
        List<CameraDragPanel> lists = m_UnitsCameraListView.lists;
        for (int i = 0; i < lists.Count; i++)
        {
            // Every panel with content is collected for the pan animation, and UnitBaseContent
            // panels get a depth offset of 20 first.
            if (lists[i].content != null)
            {
                UnitBaseContent content = lists[i].content.GetComponent<UnitBaseContent>();
                if (content != null)
                    content.DelpthOffset(20);
                panels.Add(lists[i].content);
            }
        }

        // The count is taken before the request, so the result message reports the number that was
        // sent.
        int sale_count = MenuGameData.GetInstance().PickupUnitIDs.Count;

        MenuNetworkManager.PostUnitSale(gameObject, MenuGameData.GetInstance().PickupUnitIDs.ToArray(), 
            (JsonRpc.UnitSaleRes res) => 
            {
                _ResSaleZec = res.sale_zec;
                _ResSellUnitCount = sale_count;
                // The top pan runs on all collected panels, with FinishRegroup as its callback.
                WaitingAnimation.instance.PushTask(new WaitingAnimationTopPan(panels.ToArray(), 1.0f));
                WaitingAnimation.instance.SetCallback(FinishRegroup);
                WaitingAnimation.instance.SetConnecting(false);
            });
	}
	
	private void		FinishRegroup()
	{
		// Unlike the page-in call, this reset clears the selections.
		ResetList(true);

		//一覧更新
		m_UnitsCameraListView.ContentUpdate();
		m_UnitsCameraListView.draggableCamera.OnScrollBar();


		var title = MessageManager.GetTitle(10021);
		var body = MessageManager.GetMessage(10021,
		                                        new Dictionary<string, string>
		                                        {
		                                            { "Count", _ResSellUnitCount.ToString() },
		                                            { "Price", _ResSaleZec.ToString() }
		                                        });
		// The OK handler, OnSellingFinished, clears the pickup, unit and billet selections and
		// opens the unit list.
		MessageDialog.OpenOK(title,body,1f, gameObject,"OnSellingFinished");
	}
	
	private void OnSellingFinished()
	{
		MenuGameData.GetInstance().SelectionPickupUnits.ClearSelects();
        MenuGameData.GetInstance().SelectionUnits.ClearSelects();
		MenuGameData.GetInstance().SelectionBillets.ClearSelects();
		m_MyRoomTop.OnTroopsUnitListClick();
	}
	
    /// <summary>
    /// 「決定」ボタンをタップした時のコールバック
    /// </summary>
    public void OnSellClick()
    {
        Debug.Log("OnSellClick");
        // Message 10007 is used if any picked-up unit has rarity above 2, otherwise 10006; a
        // single such unit is enough.
        int mid = 10006;
        foreach(var key in MenuGameData.GetInstance().PickupUnitIDs)
        {
            int mst_id = Player.SearchUnit(key).mst_id;
            MstUnit.Param param = MstUnit.instance.Search(mst_id);
			if(param.rarity > 2)
			{
				mid = 10007;
			}
        }
		
        string body = MessageManager.GetMessage(mid,
                                        "Count",    MenuGameData.GetInstance().PickupUnitIDs.Count.ToString(),
                                        "Price",    _SellValue.text);

        MessageDialog.Open(MessageManager.GetTitle(mid), body, 0.2F, gameObject, "SellingUnits");
    }
    /// <summary>
    /// 戻るボタンを押した時のコールバック
    /// </summary>
    public void OnPageBackClick()
    {
        // Back goes to the unit detail view when PrevMoniker is Troops with UnitPassive, otherwise
        // to the unit list.
        Debug.Log("PrevMonikerGroop : " + MenuGameData.GetInstance().PrevMoniker.Group);

        //直前が詳細表示なら戻る先を変える
        if (MenuGameData.GetInstance().PrevMoniker.IsEqual(MonikerIndex.Troops, (int)TroopsMenu.UnitPassive))
        {
            m_MyRoomTop.OnTroopsUnitDetailViewClick();
        }
        else
        {
            m_MyRoomTop.OnTroopsUnitListClick();
        }
    }
}
