/*
 * Drives the barrack and equipment capacity-extension screen: each button asks the server for the
 * extension terms, then opens one of three dialogs depending on the player's extension count and
 * owned currency. The confirm response is stored in the three _Extension fields. BarrackExtension
 * or EquipExtension later reads _ExtensionAddNum from those fields to word its completion message,
 * so a confirm call must come before each extension call. BeginPageIn and EndPageOut switch the
 * whole UI root on and off.
 */
using UnityEngine;

public class ExtensionMenuView : SubPageContent
{
	[SerializeField]
	MyRoomTop	_MyRoomTop;

	[SerializeField]
	GameObject _UIRoot;
	
	[SerializeField]
	GameObject[]	_ButtonGroup;

	/// <summary>
	/// Price, limit and per-extension increment from the latest confirm response; they are shared
	/// by the barrack and equipment flows.
	/// </summary>
	int _ExtensionPrice = 0;
	int _ExtensionLimit = 0;
	int _ExtensionAddNum = 0;

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}

	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		//	UI の on/off
		_UIRoot.SetActive(true);
	}

	public override void EndPageIn(WinMoniker thisMoniker)
	{

	}

	public override void BeginPageOut(WinMoniker thisMoniker)
	{

	}

	public override void EndPageOut(WinMoniker thisMoniker)
	{
		//	UI の on/off
		_UIRoot.SetActive(false);
	}

	enum ButtonType
	{
		BarrackExtension,
		EquipExtension
	};
	
	// 宿舎拡張
	public void OnButton_BarrackExtension()
	{
		Debug.Log("OnButton_BarrackExtension");
		// The callback copies the server terms and then picks a dialog: limit reached, enough
		// currency, or not enough currency.
		MenuNetworkManager.PostUserBarrack_ext_confirm(gameObject
			, delegate(JsonRpc.UserBarrack_ext_confirmRes res) {
			_ExtensionPrice = res.price;
			_ExtensionLimit = res.limit;
			_ExtensionAddNum = res.addnum;
			//拡張回数に応じて購入ダイアログの内容を変更
			// 現在の拡張回数を算出
			int extensionCount = 0;
			// The count of extensions already done is the extra capacity divided by the increment.
			// For example, 20 extra slots at 5 per extension gives 4. An increment of 0 would
			// divide by zero, so it is treated as 1, and the count becomes the raw extra capacity.
			if (_ExtensionAddNum == 0) {
				extensionCount = Player.user.additional_unit / 1;
			} else {
				extensionCount = Player.user.additional_unit / _ExtensionAddNum;
			}
			Debug.Log("魔石消費数=" + _ExtensionPrice + " | 1回の増加量=" + _ExtensionAddNum + " | 拡張回数の上限=" + _ExtensionLimit + " | 現在の拡張回数=" + extensionCount);
			// 現在の拡張回数が上限値以上の場合
			if (extensionCount >= res.limit) {
				int msgID = 10044;
				string title = string.Empty;
				string message = string.Empty;
				// Each message ID falls back to hard-coded text when it is missing from the master
				// table. The same pattern repeats for every dialog here.
				if (MstMessage.instance.Search(msgID) == null) {
					title = "拡張上限";
					message = "これ以上は拡張できません（仮）";
				} else {
					title = MstMessage.instance.Search(msgID).title;
					message = MstMessage.instance.Search(msgID).message;
				}
				MessageDialog.OpenOK(title, message, 0.25f, gameObject);
			} else {
				//	所持魔石数が拡張に必要な魔石数以上で処理
				if (Player.user.vel >= _ExtensionPrice) {
					int msgID = 10041;
					string title = string.Empty;
					string message = string.Empty;
					if (MstMessage.instance.Search(msgID) == null) {
						title = "購入ダイアログ";
						message = "購入（仮）：値段：" + _ExtensionPrice;
					} else {
						title = MstMessage.instance.Search(msgID).title;
						// These are placeholder values for the confirm text. For example, with 100
						// owned, a price of 30, a current max of 50 and an increment of 5, the
						// text shows 100→70 and 50→55.
						message = MessageManager.GetMessage(msgID, new System.Collections.Generic.Dictionary<string, string>() {
							{"VelUse", _ExtensionPrice.ToString()},
							{"BeforeVel", Player.user.vel.ToString()},
							{"AfterVel", (Player.user.vel - _ExtensionPrice).ToString() },
							{"BeforeCapacity", PlayerManager.GetBarracksMaxCount().ToString()},
							{"AfterCapacity", (PlayerManager.GetBarracksMaxCount() + _ExtensionAddNum).ToString() }
						});
					}
					// The string argument matches the name of the private BarrackExtension method
					// below; keep them in step if either is renamed.
					MessageDialog.Open(title, message, 0.25f, gameObject, "BarrackExtension");
				} else {
					int msgID = 10043;
					string title = string.Empty;
					string message = string.Empty;
					if (MstMessage.instance.Search(msgID) == null) {
						title = "魔石不足";
						message = "魔石を購入しますか？（仮）";
					} else {
						title = MstMessage.instance.Search(msgID).title;
						message = MessageManager.GetMessage(msgID, new System.Collections.Generic.Dictionary<string, string>() {
							{"WantVel", _ExtensionPrice.ToString()}
						});
					}
					// Not enough currency leads to the shop through OnPurchaseCoin, which is named
					// by this string.
					MessageDialog.Open(title, message, 0.25f, gameObject, "OnPurchaseCoin");
				}
			}
		});
	}

	void BarrackExtension()
	{
		// Performs the extension after the player confirms; a non-empty errmsg is only logged, and
		// no dialog opens.
		MenuNetworkManager.PostUserBarrack_extension(gameObject
			, delegate(JsonRpc.UserBarrack_extensionRes res) {
				//拡張完了ウインドウを開く
				if (!string.IsNullOrEmpty(res.errmsg)) {
				Debug.Log("エラー:" + res.errmsg);
				return;
				}
				int msgID = 10042;
				string title = string.Empty;
				string message = string.Empty;
				if (MstMessage.instance.Search(msgID) == null) {
					title = "宿舎拡張完了";
					message = "宿舎を拡張しました（仮）";
				} else {
					title = MstMessage.instance.Search(msgID).title;
					message = MessageManager.GetMessage(msgID, new System.Collections.Generic.Dictionary<string, string>() {
						{"BeforeCapacity", (PlayerManager.GetBarracksMaxCount() - _ExtensionAddNum).ToString()},
						{"AfterCapacity", PlayerManager.GetBarracksMaxCount().ToString()}
					});
				}
				MessageDialog.OpenOK(title, message, 0.25f, gameObject);
			});
	}


	// 装備拡張
	public void OnButton_EquipExtension()
	{
		// Clears the previous terms before the request, so a stale barrack response is not reused
		// while this one is pending.
		_ExtensionPrice = _ExtensionLimit = _ExtensionAddNum = 0;
		Debug.Log("OnButtonExtensionEquipment");
		MenuNetworkManager.PostUserEquip_ext_confirm(gameObject
			, delegate(JsonRpc.UserEquip_ext_confirmRes res) {
			_ExtensionPrice = res.price;
			_ExtensionLimit = res.limit;
			_ExtensionAddNum = res.addnum;
			//拡張回数に応じて購入ダイアログの内容を変更
			// 現在の拡張回数を算出
			int extensionCount = 0;
			if (_ExtensionAddNum == 0) {
				// Same count rule as the barrack flow, applied to extra equipment slots.
				extensionCount = Player.user.additional_equipment / 1;
			} else {
				extensionCount = Player.user.additional_equipment / _ExtensionAddNum;
			}
			Debug.Log("魔石消費数=" + _ExtensionPrice + " | 1回の増加量=" + _ExtensionAddNum + " | 拡張回数の上限=" + _ExtensionLimit + " | 現在の拡張回数=" + extensionCount);
			// 現在の拡張回数が上限値以上の場合
			if (extensionCount >= res.limit) {
				int msgID = 10054;
				string title = string.Empty;
				string message = string.Empty;
				if (MstMessage.instance.Search(msgID) == null) {
					title = "拡張上限";
					message = "これ以上は拡張できません（仮）";
				} else {
					title = MstMessage.instance.Search(msgID).title;
					message = MstMessage.instance.Search(msgID).message;
				}
				MessageDialog.OpenOK(title, message, 0.25f, gameObject);
			} else {
				//	所持魔石数が拡張に必要な魔石数以上で処理
				if (Player.user.vel >= _ExtensionPrice) {
					int msgID = 10051;
					string title = string.Empty;
					string message = string.Empty;
					if (MstMessage.instance.Search(msgID) == null) {
						title = "購入ダイアログ";
						message = "購入（仮）：値段：" + _ExtensionPrice;
					} else {
						title = MstMessage.instance.Search(msgID).title;
						message = MessageManager.GetMessage(msgID, new System.Collections.Generic.Dictionary<string, string>() {
							{"VelUse", _ExtensionPrice.ToString()},
							{"BeforeVel", Player.user.vel.ToString()},
							{"AfterVel", (Player.user.vel - _ExtensionPrice).ToString() },
							{"BeforeCapacity", PlayerManager.GetEquipmentMaxCount().ToString()},
							{"AfterCapacity", (PlayerManager.GetEquipmentMaxCount() + _ExtensionAddNum).ToString() }
						});
					}
					// Names the private EquipExtension method below.
					MessageDialog.Open(title, message, 0.25f, gameObject, "EquipExtension");
				} else {
					int msgID = 10053;
					string title = string.Empty;
					string message = string.Empty;
					if (MstMessage.instance.Search(msgID) == null) {
						title = "魔石不足";
						message = "魔石を購入しますか？（仮）";
					} else {
						title = MstMessage.instance.Search(msgID).title;
						message = MessageManager.GetMessage(msgID, new System.Collections.Generic.Dictionary<string, string>() {
							{"WantVel", _ExtensionPrice.ToString()}
						});
					}
					MessageDialog.Open(title, message, 0.25f, gameObject, "OnPurchaseCoin");
				}
			}
		});
	}

	void EquipExtension()
	{
		MenuNetworkManager.PostUserEquip_extension(gameObject
			, delegate(JsonRpc.UserEquip_extensionRes res) {
				//拡張完了ウインドウを開く
				if (!string.IsNullOrEmpty(res.errmsg)) {
					Debug.Log("エラー:" + res.errmsg);
					return;
				}
				int msgID = 10052;
				string title = string.Empty;
				string message = string.Empty;
				if (MstMessage.instance.Search(msgID) == null) {
					title = "拡張完了";
					message = "装備所持数を拡張しました（仮）";
				} else {
					title = MstMessage.instance.Search(msgID).title;
					message = MessageManager.GetMessage(msgID, new System.Collections.Generic.Dictionary<string, string>() {
						{"BeforeCapacity", (PlayerManager.GetEquipmentMaxCount() - _ExtensionAddNum).ToString()},
						{"AfterCapacity", PlayerManager.GetEquipmentMaxCount().ToString()}
					});
				}
				MessageDialog.OpenOK(title, message, 0.25f, gameObject);
			});
	}

	//	掛け合わせ：魔石購入	
	void OnPurchaseCoin()
	{
		// Opens the shop with a null argument, reached from the not-enough-currency dialog.
		// OnShopClick does the same for a direct button.
		ShopDialog.CreateDialog(null);
	}

	public void OnShopClick(){
		ShopDialog.CreateDialog(null);
	}
}
