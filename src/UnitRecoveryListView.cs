/*
 * Shows the picked-up units as a checkable list and lets the player recover the checked ones,
 * splitting them between item use and stone use. On page-in every picked-up ID is checked. After
 * each check change, UpdateContentsParameter recomputes the targets and the item use and rewrites
 * the title, description and icon. The confirm button recomputes the same data and opens a dialog;
 * confirming posts the recovery, refreshes the view, and leads back through OnRecoveryFinish to a
 * page chosen from PrevMoniker.
 */
using UnityEngine;
using System.Collections.Generic;


public class UnitRecoveryListView : SubPageContent
{
	[SerializeField]
    MyRoomTop _MyRoomTop;
	[SerializeField]
	MenuBackgroundController _MenuBackground;

	[SerializeField]
	GameObject _UnitsUIRoot;
	[SerializeField]
	CameraListView _UnitsCameraListView;

    [SerializeField]
    UIIcon _Icon;
    [SerializeField]
    UILabel _Title;
    [SerializeField]
    UILabel _Description;
	[SerializeField]
	SEAudioClip _SuccessSE;

    /// <summary>
    /// Holds the result of the last ItemUseManager calculation; PostUnitRecovery reads its
    /// UseItemCount to split the targets.
    /// </summary>
    UseItemData _UseItemData = null;
    /// <summary>
    /// Kept from BeginPageIn so that OnUnitDetailClick can pass it to the simple view.
    /// </summary>
    WinMoniker _ThisMoniker;
	PositionSpring _PageSpring = new PositionSpring();
    /// <summary>
    /// Units the last calculation covers; rebuilt from the checked IDs by both
    /// UpdateContentsParameter and OnUnitRecoveryClick.
    /// </summary>
    private List<Unit> _TargetUnits = new List<Unit>();
    
    /// <summary>
    /// ページ移動開始
    /// </summary>
    public override void BeginPageIn(WinMoniker thisMoniker)
    {
        _ThisMoniker = thisMoniker;

        // Starts with every picked-up unit checked: the selection set is emptied, then each ID in
        // PickupUnitIDs is selected.
        MenuGameData.GetInstance().SelectionPickupUnits.ClearSelects();
        foreach(var id in MenuGameData.GetInstance().PickupUnitIDs)
        {
            MenuGameData.GetInstance().SelectionPickupUnits.Select(id);
        }

        _UnitsCameraListView.transform.localPosition = new Vector3(0f, 0f, 0f);
        _UnitsUIRoot.SetActive(true);
        _UnitsCameraListView.gameObject.SetActive(true);

        // The scroll area is sized to PickupUnitIDs, which OnUnitDetailClick indexes with the
        // content's Index.
        _UnitsCameraListView.ResetScrollArea(MenuGameData.GetInstance().PickupUnitIDs.Count);

        _MenuBackground.BackgroundFilterEffectStart();
        UpdateContentsParameter();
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
        // Ends the background filter started in BeginPageIn.
        _MenuBackground.BackgroundFilterEffectEnd();
    }
    /// <summary>
    /// ページ移動終了
    /// </summary>
    public override void EndPageOut(WinMoniker thisMoniker)
    {
        _UnitsCameraListView.DeleteScrollArea();
        _UnitsCameraListView.DeleteStock();
        _UnitsUIRoot.SetActive(false);
        _UnitsCameraListView.gameObject.SetActive(false);

        // The icon is released on page out as well as in OnDestroy.
        ReleaseIcon();
    }

    /// <summary>
    /// パラメータを更新します。
    /// </summary>
    private void UpdateContentsParameter()
    {
        // Targets come only from the checked IDs, passed through
        // UnitManager.GetRecoveryTargetUnits.
        var ids = new List<long>(MenuGameData.GetInstance().SelectionPickupUnits.Selects());
        _TargetUnits = UnitManager.GetRecoveryTargetUnits(ids);
        
        var title_dict = new Dictionary<string, string>();
        // With no targets, message 10002 fills the title and description, and neither the icon nor
        // _UseItemData is changed.
        if (_TargetUnits.Count == 0)
        {
            _Title.text = MessageManager.GetTitle(10002);
            _Description.text = MessageManager.GetMessage(10002);
        }
        else
        {
            // 使用回復アイテム数を算出
            _UseItemData = ItemUseManager.GetUnitRecoveryUseItemData(_TargetUnits.Count);

            // The title receives the target count as UnitCount.
            title_dict.Add("UnitCount", _TargetUnits.Count.ToString());
            _Title.text = MessageManager.GetTitle(10001,title_dict);
		
            if (_UseItemData.Failure)
			{
				var dict = new Dictionary<string, string>();
                // VelShortage is the absolute gap between BeforeStone and UseStoneCount. For
                // example, BeforeStone 3 and UseStoneCount 8 give 5.
                dict.Add("VelShortage", Mathf.Abs(_UseItemData.BeforeStone - _UseItemData.UseStoneCount).ToString());
                _Description.text = MessageManager.GetMessage(10001,dict);

				// アイコンのロード
                IconManager.GetInstance().LoadIcon(ResourceNames.ItemIcon(UseItemData.MstStoneItemID),string.Empty,OnLoadIcon);
			}
			else
			{
				// Six placeholders report item use and stone use, each with before and after
				// amounts.
				var body_dict = new Dictionary<string, string>();
                body_dict.Add("ItemUse", _UseItemData.UseItemCount.ToString());
                body_dict.Add("ItemBefore", _UseItemData.BeforeItem.ToString());
                body_dict.Add("ItemAfter", _UseItemData.AfterItem.ToString());
                body_dict.Add("VelUse", _UseItemData.UseStoneCount.ToString());
                body_dict.Add("VelBefore", _UseItemData.BeforeStone.ToString());
                body_dict.Add("VelAfter", _UseItemData.AfterStone.ToString());
                _Description.text = MessageManager.GetMessage(10000,body_dict);
				
                // アイコンのロード
                if (_UseItemData.UseStoneCount > 0)
                {
                    // The stone icon is shown whenever any stone is used; otherwise the recovery
                    // item icon is shown.
                    IconManager.GetInstance().LoadIcon(ResourceNames.ItemIcon(UseItemData.MstStoneItemID), string.Empty, OnLoadIcon);
                }
                else
                {
                    IconManager.GetInstance().LoadIcon(ResourceNames.ItemIcon(UseItemData.MstUnitRecoveryItemID), string.Empty, OnLoadIcon);
                }
			}
        }
        // The list is redrawn after every recalculation, including the zero-target case.
        _UnitsCameraListView.ContentUpdate();
    }
    private void OnLoadIcon(IconDataRef icon)
    {
        // A null result leaves the previous icon in place.
        if (icon != null)
        {
            _Icon.IconDataRef = icon;
        }
    }
    void OnDestroy()
    {
        ReleaseIcon();
    }
    void ReleaseIcon()
    {
        // Clears the shown icon and passes OnLoadIcon to IconManager's DelegateUnlink.
        _Icon.IconDataRef = null;
        IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
    }

    /// <summary>
    /// 初期化
    /// </summary>
	void Start()
	{
		_PageSpring.SetKV(32f, 16f, 0f, 5f);
	}
	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		// Every frame, both list objects are kept active and the spring moves the list's x toward
		// 0, where BeginPageIn already placed it.
		Vector3	position = _UnitsCameraListView.transform.localPosition;
		
		_UnitsUIRoot.SetActive(true);
		_UnitsCameraListView.gameObject.SetActive(true);
		
		if (_PageSpring.Snapped)
			_PageSpring.Reset();
		position.x = _PageSpring.Update(0f, position.x, Time.deltaTime);
		
		_UnitsCameraListView.transform.localPosition = position;
		position.x += 640;
	}
    
    /// <summary>
    /// 「決定」ボタンをタップした時のコールバック
    /// </summary>
    public void OnUnitRecoveryClick()
    {
        Debug.Log("OnUnitRecoveryClick");

        // Targets and item use are recomputed from the current checks before the dialog opens, and
        // PostUnitRecovery later uses these same values.
        var ids = new List<long>(MenuGameData.GetInstance().SelectionPickupUnits.Selects());
        _TargetUnits = UnitManager.GetRecoveryTargetUnits(ids);

        if (_TargetUnits.Count > 0)
        {
            // 使用回復アイテム数を算出
            _UseItemData = ItemUseManager.GetUnitRecoveryUseItemData(_TargetUnits.Count);

            var title_dict = new Dictionary<string, string>();
            title_dict.Add("UnitCount", _TargetUnits.Count.ToString());

            // On failure, the dialog shows the stone shortage and its confirm routes to
            // OnPurchaseCoin. Otherwise it shows the full use breakdown and routes to
            // OnRecoverySuccessClicked.
            if (_UseItemData.Failure)
            {
                var mid = 10024;
                var dict = new Dictionary<string, string>();
                dict.Add("VelShortage", Mathf.Abs(_UseItemData.BeforeStone - _UseItemData.UseStoneCount).ToString());

                // 確認ダイアログ表示
                MessageDialog.Open(MessageManager.GetTitle(mid,title_dict), MessageManager.GetMessage(mid,dict), 0.2F, gameObject, "OnPurchaseCoin");
            }
            else
            {
                var body_dict = new Dictionary<string, string>();
                body_dict.Add("ItemUse",   _UseItemData.UseItemCount.ToString());
                body_dict.Add("ItemBefore",_UseItemData.BeforeItem.ToString());
                body_dict.Add("ItemAfter", _UseItemData.AfterItem.ToString());
                body_dict.Add("VelUse",    _UseItemData.UseStoneCount.ToString());
                body_dict.Add("VelBefore", _UseItemData.BeforeStone.ToString());
                body_dict.Add("VelAfter",  _UseItemData.AfterStone.ToString());

                // 確認ダイアログ表示
                MessageDialog.Open(MessageManager.GetTitle(10003,title_dict), MessageManager.GetMessage(10003,body_dict), 0.2F, gameObject, "OnRecoverySuccessClicked");
            }
        }
        else
        {
            // 確認ダイアログ表示
            MessageDialog.OpenOK(MessageManager.GetTitle(10002), MessageManager.GetMessage(10002), 0.2F, gameObject);
        }
    }

    /// <summary>
    /// Reached only through the handler name string given to MessageDialog.Open.
    /// </summary>
    private void OnRecoverySuccessClicked() 
    {
        Debug.Log("OnRecoverySuccess");

        PostUnitRecovery();
    }

    /// <summary>
    /// Confirm handler of the shortage dialog; reached only through its name string.
    /// </summary>
    private void OnPurchaseCoin()
    {
        // 購入ダイアログを開く
        ShopDialog.CreateDialog(null);
    }
	
	private void PostUnitRecovery()
    {
        // The first UseItemCount targets go to item recovery and the rest to stone recovery.
        // Example: 5 targets with UseItemCount 3 put the first three IDs in itemRecovery and the
        // last two in velRecovery.
        List<long> itemRecovery = new List<long>();
        List<long> velRecovery  = new List<long>();

        int count = 0;
        foreach(var target in _TargetUnits)
        {
            if (count < _UseItemData.UseItemCount)
            {
                itemRecovery.Add(target.id);
                count++;
            }
            else
            {
                velRecovery.Add(target.id);
            }
        }

        Debug.Log("itemRecovery" + itemRecovery.Count);
        Debug.Log("velRecovery" + velRecovery.Count);

        MenuNetworkManager.PostUnitRecovery(gameObject, itemRecovery.ToArray(), velRecovery.ToArray(), 
            (JsonRpc.UnitRecoveryRes res) => {
				// The message reads _TargetUnits.Count before the selection is cleared and
				// UpdateContentsParameter replaces _TargetUnits, so it shows the count just sent.
				// Its OK button routes to OnRecoveryFinish.
				MessageDialog.OpenOK(MessageManager.GetTitle(10004), MessageManager.GetMessage(10004,"UnitCount",_TargetUnits.Count.ToString()), 0.2f, gameObject, "OnRecoveryFinish");
                MenuGameData.GetInstance().SelectionPickupUnits.ClearSelects();
                UpdateContentsParameter();
            });
    }

    /// <summary>
    /// ユニットの詳細表示ボタンを押した時に呼ばれるコールバック
    /// </summary>
    /// <param name="sender">呼んだハンドラ</param>
    void OnUnitDetailClick(UnitListContent sender)
    {
        //親が一致した時のみ処理
        if (sender.Owner == _UnitsCameraListView)
        {
            // Index maps into PickupUnitIDs, the same list the scroll area was sized from.
            MenuGameData.GetInstance().FocusUnitID = MenuGameData.GetInstance().PickupUnitIDs[sender.Index];
            _MyRoomTop.OnTroopsUnitSimpleViewClick(_ThisMoniker);
        }
    }

    /// <summary>
    /// コンテンツが押された時のコールバック
    /// </summary>
    /// <param name="sender">呼んだハンドラ</param>
    void OnContentSelectClick(UnitListContent sender)
    {
        Debug.Log("OnContentSelectClick");

        // Toggles the content's check box, then recomputes the targets and texts.
        sender.ChangeCheckBox();
        UpdateContentsParameter();
    }
    /// <summary>
    /// 戻るボタンを押した時のコールバック
    /// </summary>
    public void OnBackButtonClicked()
    {
        MenuGameData.GetInstance().PrevMoniker.DebugLog();
        // The return target depends on PrevMoniker: an Advance group goes to the advance map
        // select, Troops with UnitPassive goes to the unit detail view, and anything else goes to
        // the unit list.
        if (MenuGameData.GetInstance().PrevMoniker.IsIndex(MonikerIndex.Advance))
        {
            _MyRoomTop.OnAdvanceMapSelectClick();
        }
        else if (MenuGameData.GetInstance().PrevMoniker.IsEqual(MonikerIndex.Troops, (int)TroopsMenu.UnitPassive))
        {
            _MyRoomTop.OnTroopsUnitDetailViewClick();
        }
        else
        {
            _MyRoomTop.OnTroopsUnitListClick();
        }
    }
    public void OnBackHomeClicked()
    {
        // Home also branches on PrevMoniker: Advance returns to the advance top, and everything
        // else goes to troops.
        if (MenuGameData.GetInstance().PrevMoniker.IsIndex(MonikerIndex.Advance))
        {
            Debug.Log("OnAdvanceClick");
            _MyRoomTop.OnAdvanceClick();
        }
        else 
        {
            Debug.Log("OnTroopsClick");
            _MyRoomTop.OnTroopsClick();
        }
    }

	public void OnRecoveryFinish()
	{
        // Runs as the OK handler of the finish dialog: plays the success sound, then takes the
        // same route as the back button.
        _SuccessSE.Play();
        OnBackButtonClicked();
	}
}
