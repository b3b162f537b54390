/*
 * Runs the shop menu page, chiefly paid capacity extension for barracks units and for equipment.
 * Each extension button first posts a confirm request. Its response supplies the price, the
 * per-extension amount and the extension limit, which are cached in the three _Extension fields.
 * The page then shows a limit notice, a purchase confirmation, or an offer to buy more currency.
 * The confirmation dialog names BarrackExtension or EquipExtension, which post the actual
 * extension and report old and new capacity using the cached amount, so the confirm call must
 * complete before them.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopMenuView : SubPageContent
{
	/// <summary>
	/// Cached from the latest confirm response and read later by BarrackExtension and
	/// EquipExtension when they build their completion messages.
	/// </summary>
	private int							_ExtensionPrice;
	private int							_ExtensionLimit;
	private int							_ExtensionAddNum;
	[SerializeField] private			MyRoomTop				_MyRoomTop;
	[SerializeField] private			MenuBackgroundController		_Background;
	[SerializeField] private			GameObject						_UIRoot;
	[SerializeField] private			GameObject[]					_ButtonGroup;

	[SerializeField] private			UIButtonState							_ItemExchangeButton;
	[SerializeField] private			UIGrid									_Grid;

	private enum ButtonType
	{
		BarrackExtension,
		EquipExtension,
	}

	/// <summary>
	/// Sets the item exchange button state straight from Player.event_shop cast to ButtonState,
	/// asks the grid to lay itself out again, then shows the UI root.
	/// </summary>
	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		_ItemExchangeButton.ChangeState((ButtonState)Player.event_shop);
		
		_Grid.repositionNow = true;

		_UIRoot.SetActive(true);
	}

	public override void EndPageIn(WinMoniker thisMoniker)
	{
	}

	public override void BeginPageOut(WinMoniker thisMoniker)
	{
		// Records this page as the previous moniker in MenuGameData while leaving.
		MenuGameData.GetInstance().PrevMoniker = thisMoniker;
	}

	public override void EndPageOut(WinMoniker thisMoniker)
	{
		_UIRoot.SetActive(false);
	}

	public void OnButton_BarrackExtension()
	{
		Debug.Log("OnButton_BarrackExtension");
		
		MenuNetworkManager.PostUserBarrack_ext_confirm( this.gameObject, (res) => {

			// 拡張する際の課金通貨・一回の拡張で増加する量・拡張回数の上限がとれます
			_ExtensionPrice = res.price;
			_ExtensionLimit = res.limit;
			_ExtensionAddNum = res.addnum;
			               
			
			// Extensions already bought are extra units divided by the amount per extension, e.g.
			// 30 / 10 = 3. An amount of 0 divides by 1 instead, which avoids division by zero and
			// uses the raw count of extra units.
			int additionNum = 0;
			if( _ExtensionAddNum == 0 ){
				additionNum = Player.user.additional_unit / 1;
			}else{
				additionNum = Player.user.additional_unit / _ExtensionAddNum;
			}

			Debug.Log("魔石消費数=" + _ExtensionPrice + " | 1回の増加量=" + _ExtensionAddNum + " | 拡張回数の上限=" + _ExtensionLimit + " | 現在の拡張回数=" + additionNum);
			
			// 拡張ダイアログ
			if( additionNum >= res.limit ){

				// これ以上は拡張できません（仮）
				int MessageID_0044 = 10044;
				string Title_0044 = string.Empty;
				string Message_0044 = string.Empty;
				// Each dialog text comes from the master message table when the id exists, with
				// built-in placeholder strings as the fallback.
				if (MstMessage.instance.Search(MessageID_0044) == null){
					Title_0044 = "拡張上限";
					Message_0044 = "これ以上は拡張できません（仮）";
				}else{
					Title_0044 = MstMessage.instance.Search(MessageID_0044).title;
					Message_0044 = MstMessage.instance.Search(MessageID_0044).message;
				}

				// OpenOK shows a single-button notice and the handler then returns, so no purchase
				// dialog follows.
				MessageDialog.OpenOK( Title_0044, 
				                     Message_0044,
				                     0.25f,
				                     this.gameObject );

				return;
			}

			// 魔石を保有しているか
			if (Player.user.vel >= _ExtensionPrice) 
			{
				// 宿舎を拡張して所持可能数を増やしますか？（仮）
				int ConfirmID_0041 = 10041;
				string ConfirmTitle_0041 = string.Empty;
				string ConfirmMessage_0041 = string.Empty;
				if (MstMessage.instance.Search(ConfirmID_0041) == null){
					ConfirmTitle_0041 = "購入ダイアログ";
					ConfirmMessage_0041 = "購入（仮）：値段：" + _ExtensionPrice;
				}else{
					ConfirmTitle_0041 = MstMessage.instance.Search(ConfirmID_0041).title;
					
					// Macros fill the confirm text: with 100 held, a price of 30 and capacity 100
					// growing by 10, this gives BeforeVel 100, AfterVel 70, BeforeCapacity 100 and
					// AfterCapacity 110.
					Dictionary<string,string> macroDic_0041 = new Dictionary<string, string>();
					macroDic_0041.Add("VelUse",			_ExtensionPrice.ToString());
					macroDic_0041.Add("BeforeVel",		Player.user.vel.ToString());
					macroDic_0041.Add("AfterVel",		(Player.user.vel - _ExtensionPrice).ToString());
					macroDic_0041.Add("BeforeCapacity",	PlayerManager.GetBarracksMaxCount().ToString());
					macroDic_0041.Add("AfterCapacity",	( PlayerManager.GetBarracksMaxCount() + _ExtensionAddNum ).ToString());
					ConfirmMessage_0041 = MessageManager.GetMessage( ConfirmID_0041 , macroDic_0041 );
				}

				// The last argument names the private BarrackExtension method below; this page has
				// no other reference to it.
				MessageDialog.Open( ConfirmTitle_0041, 
				                   ConfirmMessage_0041, 
				                   0.25f,
				                   this.gameObject,
				                   "BarrackExtension" );

			} 
			else 
			{
				// マジックストーン不足
				int ConfirmID_0043 = 10043;
				string ConfirmTitle_0043 = string.Empty;
				string ConfirmMessage_0043 = string.Empty;

				if (MstMessage.instance.Search(ConfirmID_0043) == null){
					ConfirmTitle_0043 = "魔石不足";
					ConfirmMessage_0043 = "魔石を購入しますか？（仮）";
				}else{
					ConfirmTitle_0043 = MstMessage.instance.Search(ConfirmID_0043).title;

					Dictionary<string,string> macroDic_0043 = new Dictionary<string, string>();
					macroDic_0043.Add("WantVel",	_ExtensionPrice.ToString());
					ConfirmMessage_0043 = MessageManager.GetMessage( ConfirmID_0043 , macroDic_0043 );
				}

				// Names the private OnPurchaseCoin, which opens the shop dialog.
				MessageDialog.Open( ConfirmTitle_0043, 
				                   ConfirmMessage_0043, 
				                   0.25f,
				                   this.gameObject,
				                   "OnPurchaseCoin");
			}
		});
	}

	public void OnButton_EquipExtension()
	{
		// Zeroes the cached price, limit and amount before posting; they stay zero until the
		// response arrives.
		_ExtensionPrice = _ExtensionLimit = _ExtensionAddNum = 0;
		Debug.Log("OnButtonExtensionEquipment");
		
		MenuNetworkManager.PostUserEquip_ext_confirm( this.gameObject, (res) => { 

			// 拡張する際の課金通貨・一回の拡張で増加する量・拡張回数の上限がとれます
			_ExtensionPrice = res.price;
			_ExtensionLimit = res.limit;
			_ExtensionAddNum = res.addnum;

			// Same count as for barracks but taken from additional_equipment, e.g. 40 / 20 = 2
			// extensions done.
			int additionNum = 0;
			if( _ExtensionAddNum == 0 ){
				additionNum = Player.user.additional_equipment / 1;
			}else{
				additionNum = Player.user.additional_equipment / _ExtensionAddNum;
			}

			Debug.Log("魔石消費数=" + _ExtensionPrice + " | 1回の増加量=" + _ExtensionAddNum + " | 拡張回数の上限=" + _ExtensionLimit + " | 現在の拡張回数=" + additionNum);
			// 拡張ダイアログ
			if( additionNum >= res.limit ){
							
				// これ以上は拡張できません（仮）
				int MessageID_0054 = 10054;
				string Title_0054 = string.Empty;
				string Message_0054 = string.Empty;
				if (MstMessage.instance.Search(MessageID_0054) == null){
					Title_0054 = "拡張上限";
					Message_0054 = "これ以上は拡張できません（仮）";
				}else{
					Title_0054 = MstMessage.instance.Search(MessageID_0054).title;
					Message_0054 = MstMessage.instance.Search(MessageID_0054).message;
				}
				
				MessageDialog.OpenOK( Title_0054, 
				                     Message_0054,
				                     0.25f,
				                     this.gameObject );
				return;
			}

			// 魔石を保有しているか
			if (Player.user.vel >= _ExtensionPrice) 
			{
				// 装備所持数を拡張しますか？（仮）
				int ConfirmID_0051 = 10051;
				string ConfirmTitle_0051 = string.Empty;
				string ConfirmMessage_0051 = string.Empty;
				if (MstMessage.instance.Search(ConfirmID_0051) == null){
					ConfirmTitle_0051 = "購入ダイアログ";
					ConfirmMessage_0051 = "購入（仮）：値段：" + _ExtensionPrice;
				}else{
					ConfirmTitle_0051 = MstMessage.instance.Search(ConfirmID_0051).title;
					
					Dictionary<string,string> macroDic_0051 = new Dictionary<string, string>();
					macroDic_0051.Add("VelUse",			_ExtensionPrice.ToString());
					macroDic_0051.Add("BeforeVel",		Player.user.vel.ToString());
					macroDic_0051.Add("AfterVel",		(Player.user.vel - _ExtensionPrice).ToString());
					macroDic_0051.Add("BeforeCapacity",	PlayerManager.GetEquipmentMaxCount().ToString());
					macroDic_0051.Add("AfterCapacity",	( PlayerManager.GetEquipmentMaxCount() + _ExtensionAddNum ).ToString());
					ConfirmMessage_0051 = MessageManager.GetMessage( ConfirmID_0051 , macroDic_0051 );
				}

				MessageDialog.Open( ConfirmTitle_0051, 
				                   ConfirmMessage_0051, 
				                   0.25f,
				                   this.gameObject,
				                   "EquipExtension" );

			} 
			else 
			{
				// マジックストーン不足
				int ConfirmID_0053 = 10053;
				string ConfirmTitle_0053 = string.Empty;
				string ConfirmMessage_0053 = string.Empty;

				if (MstMessage.instance.Search(ConfirmID_0053) == null){
					ConfirmTitle_0053 = "魔石不足";
					ConfirmMessage_0053 = "魔石を購入しますか？（仮）";
				}else{
					ConfirmTitle_0053 = MstMessage.instance.Search(ConfirmID_0053).title;

					Dictionary<string,string> macroDic_0053 = new Dictionary<string, string>();
					macroDic_0053.Add("WantVel",	_ExtensionPrice.ToString());
					ConfirmMessage_0053 = MessageManager.GetMessage( ConfirmID_0053 , macroDic_0053 );
				}
				
				MessageDialog.Open( ConfirmTitle_0053, 
				                   ConfirmMessage_0053, 
				                   0.25f,
				                   this.gameObject,
				                   "OnPurchaseCoin");
			}
		});
	}

	/// <summary>
	/// Posts the barracks extension. A non-empty errmsg is only logged, and no dialog is shown.
	/// </summary>
	private void BarrackExtension()
	{
		MenuNetworkManager.PostUserBarrack_extension( this.gameObject, (res) => { 

			if (!string.IsNullOrEmpty(res.errmsg)) 
			{
				Debug.Log("エラー:" + res.errmsg);
				return;
			}

			// 宿舎拡張完了
			int MessageID_0042 = 10042;
			string Title_0042 = string.Empty;
			string Message_0042 = string.Empty;

			if (MstMessage.instance.Search(MessageID_0042) == null){
				Title_0042 = "宿舎拡張完了";
				Message_0042 = "宿舎を拡張しました（仮）";
			}else{
				Title_0042 = MstMessage.instance.Search(MessageID_0042).title;

				Dictionary<string,string> macroDic_0042 = new Dictionary<string, string>();
				// The old capacity is derived by subtracting the cached per-extension amount from
				// the current maximum, e.g. 110 - 10 = 100, so it depends on the value cached by
				// the preceding confirm call.
				macroDic_0042.Add("BeforeCapacity",	( PlayerManager.GetBarracksMaxCount() - _ExtensionAddNum ).ToString());
				macroDic_0042.Add("AfterCapacity",	PlayerManager.GetBarracksMaxCount().ToString());
				Message_0042 = MessageManager.GetMessage( MessageID_0042 , macroDic_0042 );
			}

			MessageDialog.OpenOK( Title_0042, 
			                   Message_0042, 
			                   0.25f,
			                   this.gameObject);
		});
	}

	private void EquipExtension()
	{
		// Same flow as BarrackExtension but for equipment capacity, with the same reliance on the
		// cached amount.
		MenuNetworkManager.PostUserEquip_extension( this.gameObject, (res) => { 
			
			if (!string.IsNullOrEmpty (res.errmsg)) 
			{
				Debug.Log("エラー:" + res.errmsg);
				return;
			}
			
			// 拡張完了
			int MessageID_0052 = 10052;
			string Title_0052 = string.Empty;
			string Message_0052 = string.Empty;
			if (MstMessage.instance.Search(MessageID_0052) == null){
				Title_0052 = "拡張完了";
				Message_0052 = "装備所持数を拡張しました（仮）";
			}else{
				Title_0052 = MstMessage.instance.Search(MessageID_0052).title;

				Dictionary<string,string> macroDic_0052 = new Dictionary<string, string>();
				macroDic_0052.Add("BeforeCapacity",	( PlayerManager.GetEquipmentMaxCount() - _ExtensionAddNum ).ToString());
				macroDic_0052.Add("AfterCapacity",	PlayerManager.GetEquipmentMaxCount().ToString());
				Message_0052 = MessageManager.GetMessage( MessageID_0052 , macroDic_0052 );
			}
			
			MessageDialog.OpenOK( Title_0052, 
			                     Message_0052, 
			                     0.25f,
			                     this.gameObject);
		});
		
	}

	// マジックストーン購入
	private void OnPurchaseCoin()
	{
		ShopDialog.CreateDialog(null);
	}

	/// <summary>
	/// Opens the shop dialog directly, like OnPurchaseCoin.
	/// </summary>
	public void OnShopClick()
	{
		ShopDialog.CreateDialog(null);
	}

	/// <summary>
	/// Item exchange is handled by MyRoomTop.
	/// </summary>
	public void OnItemExchangeClick()
	{
		_MyRoomTop.OnBarracksItemExchangeClick();
	}
}
