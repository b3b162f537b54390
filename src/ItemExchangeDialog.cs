/*
 * Shows a popup that lets the player trade a required item for a reward item a chosen number of
 * times, then reports that count back to a target object. Begin opens the popup. Initialize then
 * reads the selected shop entry, counts how much of the required item the player holds and sizes
 * the slider. Its top is the smaller of the affordable trades and the remaining set limit. The
 * slider handlers keep _ExchangeCount and the amount labels in step. On OK the count is sent by
 * SendMessage, first through an extra MessageDialog confirmation when the cost is Vel; one
 * instance is built from a prefab on demand and destroyed after its fade-out.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemExchangeDialog : PopupDialogBase {
	[SerializeField] UILabel			_CaptionLabel;
	[SerializeField] UIButton			_ButtonOK;
	[SerializeField] UIButton			_ButtonCancel;
	[SerializeField] string				_MessageOnClickOKButton;
	[SerializeField] string				_MessageOnClickCancelButton;
	[SerializeField] UILabel			_NecessaryName;
	[SerializeField] UILabel			_NecessaryAmount;
	[SerializeField] UILabel			_NecessaryPossession;
	[SerializeField] UILabel			_ExchangeName;
	[SerializeField] UILabel			_ExchangeAmount;
	[SerializeField] ItemExchangeListContent _Content;
	[SerializeField] UISlider			_Slider;
	[SerializeField] UILabel			_SliderMin;
	[SerializeField] UILabel			_SliderMax;
	[SerializeField] UILabel			_CenterLabel;
	[SerializeField] GameObject			_SliderAnchor;

	/// <summary>
	/// Callback method names chosen per opening: the name passed to Begin, or the serialized
	/// default when that name is null or empty.
	/// </summary>
	string  _CurrentMessageOnClickOKButton = null;
	string  _CurrentMessageOnClickCancelButton = null;
	/// <summary>
	/// True for the two-button form; decides which callback the cancel path sends.
	/// </summary>
	bool	_CheckDialog;
	/// <summary>
	/// Holds the OK button's x from the prefab, captured once per instance while _Biggined is
	/// false. Begin can then move the button to 0 for the OK-only form and restore this x for the
	/// two-button form.
	/// </summary>
	float	_OriginalPositionX = 140;
	bool	_Biggined = false;
	
	//交換アイテム数
	int		_NecessaryItemAmount;
	int		_ExchangeItemAmount;
	
	/// <summary>
	/// Set only in OnSliderValueChange and passed as the SendMessage argument on OK and cancel.
	/// </summary>
	int		_ExchangeCount;			//交換回数
	
	public string	CurrentMessageOnClickOK     { set { _CurrentMessageOnClickOKButton     = value; } }
	public string	CurrentMessageOnClickCancel { set { _CurrentMessageOnClickCancelButton = value; } }
	public float	Duration					{ set { _Duration = value;						} }
	public int		ExchangeCount				{ get { return _ExchangeCount;					} }
	/// <summary>
	/// Reads the current entry from _Content on every access.
	/// </summary>
	public ExchangeShopList	Content				{ get { return _Content.GetContentItem();		} }
	
	
	/// <summary>
	/// Needs _Content to resolve MenuGameData's SelectContentID, and fills every label from that
	/// entry.
	/// </summary>
	void Initialize()
	{
		//サーバーからアイテム選択
		_Content.SetContent(null, MenuGameData.GetInstance().SelectContentID);
		
		//テキストにセット
		ExchangeShopList es = _Content.GetContentItem();
		int	possession = 0;
		// A max_set_num of -1 marks an entry with no set limit.
		bool unlimited = (es.max_set_num == -1);
		MstItem.Param	param = MstItem.instance.Search(es.need_mst_item_id);
		// Currency items are held as fields on the user rather than as inventory entries, so the
		// sub type picks where possession is read from.
		if(param.subType == ItemSubType.Vel)
		{
			possession = Player.user.vel;
		}
		else if(param.subType == ItemSubType.Respect)
		{
			possession = Player.user.respect_point;
		}
		else if(param.subType == ItemSubType.Gold)
		{
			possession = Player.user.zec;
		}
		else
		{
			// Other items use the first inventory entry with a matching id; possession stays 0
			// when none matches.
			foreach(Itemlist it in Player.items)
			{
				if(it.mst_item_id == es.need_mst_item_id)	
				{
					possession = it.amount;
					break;
				}
			}
		}
		_NecessaryName.text = MstItemManager.GetItemName(RewardType.Item, es.need_mst_item_id);
		_NecessaryAmount.text = es.need_amount.ToString();
		_NecessaryPossession.text = possession.ToString();
		_ExchangeName.text = MstItemManager.GetItemName((RewardType)es.exchange_type, es.exchange_mst_id);
		_ExchangeAmount.text = es.exchange_amount.ToString();

		//所持数で表示切替
		if(possession < es.need_amount)
		{
			// Too few to afford even one trade: the OK collider is disabled, the slider hidden and
			// a shortage message shown in its place.
			_ButtonOK.gameObject.SetActive(false);
			_ButtonOK.GetComponent<BoxCollider>().enabled = false;
			_CenterLabel.text = _NecessaryName.text + "が足りません。";
			_CenterLabel.gameObject.SetActive(true);
			_SliderAnchor.SetActive(false);
		}
		else
		{
			_ButtonOK.gameObject.SetActive(false);
			_ButtonOK.GetComponent<BoxCollider>().enabled = true;
			_NecessaryPossession.text = possession.ToString();
			_CenterLabel.gameObject.SetActive(false);
			_SliderAnchor.SetActive(true);
		}
		
		// Trades left under the set limit, or 999 when unlimited. Example: max_set_num 5 and
		// set_num 3 give 2.
		int max = (!unlimited)? es.max_set_num - es.set_num: 999;	
		// Only the lower bound label uses min.
		int min = (possession > 0)? 1: 0;
		// Affordable trades by integer division, capped at max. Example: possession 25 and
		// need_amount 10 give 2, so step is 2 with max 999 and 1 with max 1.
		int step = possession / es.need_amount >= max? max: possession / es.need_amount;
		
		//スライダー設定
		_Slider.numberOfSteps = step;
		// At value 0, GetSliderStepCount returns 1.
		_Slider.value = 0;
		
		_SliderMin.text = min.ToString();
		_SliderMax.text = step.ToString();
		
		_ButtonOK.gameObject.SetActive(true);
	}
	
	int GetSliderStepCount()
	{
		// Maps the slider position to a trade count that starts at 1, adding one per _Slider.one.
		// The 0.0001 nudge keeps a float just under a multiple from truncating down: value 0.4999
		// with one 0.25 gives 1 + 2.0 = 3, where without it the result would be 1 + 1.9996,
		// truncated to 2.
		return (int)(1 + (_Slider.value + 0.0001f) / _Slider.one);
	}
	
	/// <summary>
	/// Scales both amount labels by the step count and stores that count; does nothing when no
	/// entry is selected.
	/// </summary>
	public void OnSliderValueChange()
	{
		ExchangeShopList es = _Content.GetContentItem();
		if(es != null)
		{
			_NecessaryAmount.text = (es.need_amount * GetSliderStepCount()).ToString();
			_ExchangeAmount.text = (es.exchange_amount * GetSliderStepCount()).ToString();
			_ExchangeCount = GetSliderStepCount();
		}
	}
	
	//減らすボタン
	public void OnSliderDown()
	{
		// Moves by one _Slider.one, the same unit GetSliderStepCount counts in.
		_Slider.value -= _Slider.one;
	}
	
	//増やすボタン
	public void OnSliderUp()
	{
		_Slider.value += _Slider.one;
	}
	
	/// OKだけのダイアログ
	public void BeginOpenOK(string caption, float duration = 0.2f, GameObject messageTarget = null, string msgOnClick = "")
	{
		// OK-only form: Begin hides the cancel button and centres OK at x 0.
		_MessageTarget = messageTarget;
		_Duration = duration;
		Begin(caption, false, msgOnClick);
	}

	/// キャンセルボタン付きのダイアログ
	public void BeginOpen(string caption, float duration, GameObject messageTarget = null, string msgOnClick = "", string msgOnCancel = "")
	{
		_MessageTarget = messageTarget;
		_Duration = duration;
		Begin(caption, true, msgOnClick, msgOnCancel);
	}

	/// ダイアログ開始
	void Begin(string caption, bool checkDialog, string msgOnClick = null, string msgOnCancel = null)
	{
		//コールバックメッセージ保存
		_CurrentMessageOnClickOKButton     = (!string.IsNullOrEmpty(msgOnClick))?   msgOnClick:     _MessageOnClickOKButton;
		_CurrentMessageOnClickCancelButton = (!string.IsNullOrEmpty(msgOnCancel))? msgOnCancel: _MessageOnClickCancelButton;
		
		//縦方向へのモーションの場合は、初期位置へ
		if(_MotionType == MotionType.ScalingV) 
		{
			_DialogBeginPosition = new Vector3(0, 0, 0);
		}
		// The first opening of an instance records the prefab's x before any later opening moves
		// the button to 0.
		if(_Biggined == false)
		{
			_OriginalPositionX = _ButtonOK.transform.localPosition.x;
			_Biggined = true;
		}
		// BeginOpen runs before Initialize, and Initialize before the button layout below, so the
		// OK button that Initialize reactivates is positioned last.
		BeginOpen();
		
		Initialize();
		
		_CheckDialog = checkDialog;
		_CaptionLabel.text = caption;
		
		// The checks let a prefab omit either button.
		if(_ButtonCancel)
		{
			_ButtonCancel.gameObject.SetActive(checkDialog);
		}
		if(_ButtonOK)
		{
			Vector3 position = _ButtonOK.transform.localPosition;
			if(checkDialog)
			{
				_ButtonOK.transform.localPosition = new Vector3(_OriginalPositionX, position.y, position.z);
			}
			else
			{
				_ButtonOK.transform.localPosition = new Vector3(0, position.y, position.z);
			}
		}
	}
	
	/// OKボタンが押された時
	public void OnClickOKButton()
	{
		// Clicks are ignored while the base class reports the dialog as not open.
		if(IsOpened == false) 
		{
			print("IsOpened");

			return;
		}
		
		ExchangeShopList es = _Content.GetContentItem();
		
		//アイテムマスタ取得
		MstItem.Param param = MstItem.instance.Search(es.need_mst_item_id);
		// When the cost is Vel, OK only opens a confirmation MessageDialog aimed at this object.
		// This dialog stays open, and the trade callback is sent later by OnClickOK_VelUseCheck.
		if(param.subType == ItemSubType.Vel)
		{
			// VELを使用します。よろしいですか
			int MessageId = 10400;
			string title = string.Empty;
			string message = string.Empty;
			// Without message 10400 in the master data, a fixed fallback title and text are shown.
			if(MstMessage.instance.Search(MessageId) == null) 
			{
				title = "確認";
				message = "データ未反映（仮）";
			}
			else
			{
				int beforeVel = Player.user.vel;
				// Projected balance after all chosen trades. Example: vel 500, need_amount 30 and
				// _ExchangeCount 3 give 410.
				int afterVel  = Player.user.vel - es.need_amount * _ExchangeCount;

				title = MstMessage.instance.Search(MessageId).title;
				message = MessageManager.GetMessage(
						MessageId,
						new Dictionary<string,string> { 
							{ "VelUse",    es.need_amount.ToString() },
							{ "BeforeVel", beforeVel.ToString()   },
							{ "AfterVel",  afterVel.ToString()    } 
						});
			}
			
			MessageDialog.Open(
				title,
				message,
				0.25f,
				gameObject,
				"OnClickOK_VelUseCheck", //OnClickOKボタン
				string.Empty
				);
			return;
		}
		
		if(_MessageTarget != null && !string.IsNullOrEmpty(_CurrentMessageOnClickOKButton)) 
		{
			// The callback receives the trade count; DontRequireReceiver keeps a target without
			// that method from raising an error.
			_MessageTarget.SendMessage(_CurrentMessageOnClickOKButton, _ExchangeCount, SendMessageOptions.DontRequireReceiver);
		}
		
		//ダイアログクローズ
		BeginClose();
	}
	
	/// キャンセルボタンが押された時
	public void OnClickCancelButton()
	{
		if(IsOpened == false) 
		{
			print("IsOpened");
			return;
		}
		
		if(_MessageTarget != null) 
		{
			string msg = null;
			
			// An OK-only dialog sends its OK callback on cancel as well.
			if(_CheckDialog) msg = _CurrentMessageOnClickCancelButton;
			else msg = _CurrentMessageOnClickOKButton;
			
			if(!string.IsNullOrEmpty(msg)) 
			{
				_MessageTarget.SendMessage(msg, _ExchangeCount, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		//ダイアログクローズ
		BeginClose();
	}
	
	//シーンチェンジをするタイミングでSEをならないように、インスタンスは破棄させます。
	protected override void OnEndFadeOut()
	{
		base.OnEndFadeOut();
		// The next access to instance then builds a fresh copy from the prefab, with _Biggined and
		// all labels reset.
		ReleaseInstance();
	}
	
	static GameObject _Instance;
	public static ItemExchangeDialog instance
	{
		get
		{ 
			// Lazily instantiates Prefabs/ItemExchangeDialog from Resources when no copy exists.
			return (_Instance != null)? _Instance.GetComponent<ItemExchangeDialog>(): CreateInstance("Prefabs/" + typeof(ItemExchangeDialog).Name); 
		}
	}

	//--------------------------------------------
	// static method
	//--------------------------------------------
	
	public static void Open(string caption, float duration, GameObject messageTarget = null, string msgOnClick = "", string msgOnCancel = "")
	{
		instance.BeginOpen(caption, duration, messageTarget, msgOnClick, msgOnCancel);
	}

	//インスタンスの解放
	static void ReleaseInstance()
	{
		if(_Instance != null) 
		{
			GameObject.Destroy(_Instance); 
			_Instance = null;
		}
	}

	//Prefabのリソースからインスタンス生成
	public static ItemExchangeDialog CreateInstance(string prefabName)
	{
		_Instance = GameObject.Instantiate(Resources.Load(prefabName)) as GameObject;
		return _Instance.GetComponent<ItemExchangeDialog>();
	}
	
	//サーバーから返ってくるエラークリエイター
	public static bool ErrorCodeCheck(string msg)
	{
		// True when the text contains java. anywhere; msg must not be null.
		if(msg.IndexOf("java.") >= 0)
		{
			return true;
		}
		
		return false;
	}
	
	//メンテナンスェックコードクリエイター
	public static bool MaintenanceCodeCheck(string msg)
	{
		// Matches 600 anywhere in the text, including inside longer numbers such as 1600.
		if(msg.IndexOf("600") >= 0)
		{
			return true;
		}
		
		return false;
	}
	
	//タイトルへ戻る　エラーコードメッセージ時
	public void BackTitle()
	{
		// Does nothing when the current scene is already Title. Otherwise it shows the connecting
		// indicator and starts the scene change.
		if(Application.loadedLevelName == "Title")						{ return; }
		WaitingAnimation.instance.SetConnecting(true);
		SceneFade.instance.ChangeScene("Title");
	}

	// VelUses確認時
	void OnClickOK_VelUseCheck()
	{
		// Reached through SendMessage when the Vel confirmation is accepted. It forwards the
		// stored count to the original target and closes this dialog.
		Debug.Log("OnClickOK_VelUseCheck");
		if(_MessageTarget != null && !string.IsNullOrEmpty(_CurrentMessageOnClickOKButton)) 
		{
			_MessageTarget.SendMessage(_CurrentMessageOnClickOKButton, _ExchangeCount, SendMessageOptions.DontRequireReceiver);
		}
		//ダイアログクローズ
		BeginClose();
	}
}
