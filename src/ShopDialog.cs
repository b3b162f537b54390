/*
 * Runs the shop dialog as a chain of server steps. It first fetches the item list and coin
 * balance. It then handles unmarked purchase history one payment at a time (purchase check,
 * billing order, history mark) and finally fetches the billing product list to build the panels.
 * Each step's Create starts work on a new thread or through a JsonRpc callback, and Update
 * dispatches the callback on the main thread, which mostly creates the next step. A failed step
 * shows a message and saves itself and its arguments in the retry fields, so OnMessageClose starts
 * that step again.
 */
using UnityEngine;
using System;
using System.IO;
using LitJson;

/// <summary>
/// Shop dialog. Only one request runs at a time: m_MelraTorThread holds it, and Update runs its
/// callback on the main thread once m_Finished is set.
/// </summary>
public class ShopDialog : MonoBehaviour
{
	[SerializeField] GameObject m_ShopItemRoot;
	[SerializeField] UILabel m_CoinLabel;
	[SerializeField] GameObject m_ShopItemPanelPrefab;
	/// <summary>
	/// Local vertical spacing between product panels; the first sits at 0 and each next one this
	/// much lower.
	/// </summary>
	[SerializeField] int m_ShopItemPanelHeight = 140;
	[SerializeField] GameObject m_MessageRoot;
	[SerializeField] UILabel m_MessageLabel;
	[SerializeField] GameObject m_CancelButton;
	[SerializeField] GameObject m_VelnelinButton;

	ProductList[] m_ProductList = new ProductList[0];
	MelraTorThread m_MelraTorThread;

	ItemData m_ItemData;

	enum RETRYFUNCTION {
		RF_Null,
		RF_GetUnmarkedHistory,
		RF_IsPurchased,
		RF_SendBillingOrder,
		RF_MarkHistory
	};
	/// <summary>
	/// Step that OnMessageClose starts; also set after a completed purchase so that closing the
	/// message scans the history again.
	/// </summary>
	RETRYFUNCTION m_RetryFunction;

	/// <summary>
	/// Arguments saved from the failed step for OnMessageClose to reuse.
	/// </summary>
	bool m_RetrySkip;
	string m_RetryPaymentId = string.Empty;
	string m_RetryItemCode = string.Empty;
	int m_RetryPurchased;

	string m_MelratorUid;
	string m_MelratorToken;
	string m_MelratorAppId;

	System.Action m_OnClose;
	/// <summary>
	/// True only when Start disabled FingerGestures, so closing re-enables it only in that case.
	/// </summary>
	bool isLockFingerGestures = false;

	// ▼▼注意：StreamingAssetsフォルダにアイコン画像を用意しておくこと
	void Start ()
	{
		if (FingerGestures.Instance != null && FingerGestures.Instance.enabled) {
			isLockFingerGestures = true;
			FingerGestures.Instance.enabled = false;
		}

		m_CoinLabel.text = string.Empty;

		m_MelratorUid = LoginController.melratorUserID;
		m_MelratorToken = LoginController.melratorAccessToken;
		m_MelratorAppId = LoginController.melratorAppId;
		// First step of the chain; everything else follows from its callback.
		m_MelraTorThread = GTGetItemList.Create(m_MelratorToken, new MelraTorThread.OnFinish(OnGetItemList));
	}


	void ClearList()
	{
		// Inactive panels are included, so hidden ones are destroyed too.
		ShopItemPanel[] list = m_ShopItemRoot.GetComponentsInChildren<ShopItemPanel>(true);
		foreach (ShopItemPanel item in list) {
			Destroy(item.gameObject);
		}
	}
	//-------------------------------------------------------------------------
	void OnGetItemList(MelraTorThread _sender)
	{
		GTGetItemList sender = (GTGetItemList)_sender;

		// On failure only a log follows; no request is pending afterwards, so the close buttons
		// respond.
		if (sender.m_Res == 0) {
			Debug.Log("MelratorPurchase.GetItemList:" + sender.m_Json);

			// A parse failure leaves m_ItemData null: the coin label stays empty and no product
			// panels are made, but the history step still runs.
			m_ItemData = null;
			try {
				m_ItemData = JsonMapper.ToObject<ItemData>(sender.m_Json);
			}
			catch(Exception _e) {
				Debug.Log("NetException: " + _e.ToString());
			}

			if (m_ItemData != null) {
				m_CoinLabel.text = m_ItemData.coinBalance;
			}

			m_MelraTorThread = GTGetUnmarkedHistory.Create(m_MelratorToken, new MelraTorThread.OnFinish(OnGetUnmarkedHistory));
		}
		else {
			Debug.LogError("MelratorPurchase.GetItemList: error, " + sender.m_Res);
		}
	}

	void OnGetUnmarkedHistory(MelraTorThread _sender)
	{
		GTGetUnmarkedHistory sender = (GTGetUnmarkedHistory)_sender;

		if (sender.m_Res == 0) {
			Debug.Log("MelratorPurchase.GetUnmarkedHistory:" + sender.m_Json);

			string[] list = new string[0];
			try {
				list = JsonMapper.ToObject<string[]>(sender.m_Json);
			}
			catch(Exception _e) {
				Debug.Log("NetException: " + _e.ToString());
			}

			// Only the first unmarked entry is handled per round; a skipped mark asks for the
			// history again, and a completed purchase does so when its message closes, until the
			// list is empty and the product list is loaded.
			if (1 <= list.Length) {
				m_MelraTorThread = GTIsPurchased.Create(m_MelratorToken, list[0], new MelraTorThread.OnFinish(OnIsPurchased));
			}
			else {
				m_MelraTorThread = GTBillingList.Create(new MelraTorThread.OnFinish(OnGetBillingList));
			}
		}
		else {
			Debug.LogError("MelratorPurchase.GetUnmarkedHistory: error, " + sender.m_Res);

			m_RetryFunction = RETRYFUNCTION.RF_GetUnmarkedHistory;
			m_MessageRoot.SetActive(true);
			m_MessageLabel.text = "購入履歴の取得に失敗しました";
		}
	}

	void OnIsPurchased(MelraTorThread _sender)
	{
		GTIsPurchased sender = (GTIsPurchased)_sender;

		if (sender.m_Res == 0) {
			Debug.Log("MelratorPurchase.IsPurchased: " + sender.m_PaymentId);

			// m_Purchased is passed on; GTSendBillingOrder turns a value of 0 into error 1707
			// without a server call.
			m_MelraTorThread = GTSendBillingOrder.Create(m_MelratorUid, m_MelratorToken, m_MelratorAppId, sender.m_PaymentId, sender.m_ItemCode, sender.m_Purchased, new MelraTorThread.OnFinish(OnSendBillingOrder));
		}
		else {
			Debug.LogError("MelratorPurchase.IsPurchased: error, " + sender.m_Res);

			m_RetryFunction = RETRYFUNCTION.RF_IsPurchased;
			m_RetryPaymentId = sender.m_PaymentId;
			m_RetryItemCode = sender.m_ItemCode;
			m_MessageRoot.SetActive(true);
			m_MessageLabel.text = "購入情報の取得に失敗しました";
		}
	}

	void OnSendBillingOrder(MelraTorThread _sender)
	{
		GTSendBillingOrder sender = (GTSendBillingOrder)_sender;

		// 1706 is handled the same as success and ends with the purchase message; 1707 marks the
		// entry with skip true, which goes straight to the next history scan without a message.
		if (sender.m_Res == 0 || sender.m_Error == 1706) {
			Debug.Log("OnSendBillingOrder: success");

			m_MelraTorThread = GTMarkHistory.Create(m_MelratorToken, sender.m_PaymentId, sender.m_ItemCode, false, new MelraTorThread.OnFinish(OnMarkHistory));
		}
		else if (sender.m_Error == 1707) {
			Debug.Log("OnSendBillingOrder: error and skip");

			m_MelraTorThread = GTMarkHistory.Create(m_MelratorToken, sender.m_PaymentId, sender.m_ItemCode, true, new MelraTorThread.OnFinish(OnMarkHistory));
		}
		else {
			Debug.LogError("OnSendBillingOrder: error");

			m_RetryFunction = RETRYFUNCTION.RF_SendBillingOrder;
			m_RetryPaymentId = sender.m_PaymentId;
			m_RetryItemCode = sender.m_ItemCode;
			m_RetryPurchased = sender.m_Purchased;
			m_MessageRoot.SetActive(true);
			m_MessageLabel.text = "購入情報の送信に失敗しました\n[" + sender.m_Error + "]";
		}
	}

	void OnMarkHistory(MelraTorThread _sender)
	{
		GTMarkHistory sender = (GTMarkHistory)_sender;

		if (sender.m_Res == 0) {
			Debug.Log("MelratorPurchase.MarkHistory: " + sender.m_PaymentId);

			// Skipped entries rescan at once; completed ones show a message first.
			if (sender.m_Skip) {
				m_MelraTorThread = GTGetUnmarkedHistory.Create(m_MelratorToken, new MelraTorThread.OnFinish(OnGetUnmarkedHistory));
			}
			else {
				// The name comes from the item list by item code; with no match only the generic
				// text shows.
				ItemRecord item = Array.Find(m_ItemData.items, it => it.code == sender.m_ItemCode);

				m_RetryFunction = RETRYFUNCTION.RF_GetUnmarkedHistory;
				m_MessageRoot.SetActive(true);
				if (item != null) {
					m_MessageLabel.text = item.name + "\n" + "購入しました";
				}
				else {
					m_MessageLabel.text = "購入しました";
				}
			}
		}
		else {
			Debug.LogError("MelratorPurchase.MarkHistory: error, " + sender.m_Res);

			m_RetryFunction = RETRYFUNCTION.RF_MarkHistory;
			m_RetryPaymentId = sender.m_PaymentId;
			m_RetrySkip = sender.m_Skip;
			m_MessageRoot.SetActive(true);
			m_MessageLabel.text = "購入完了に失敗しました";
		}
	}

	void OnStartSetItemId(MelraTorThread _sender)
	{
		GTStartSetItemId sender = (GTStartSetItemId)_sender;

		if (sender.m_Res == 0) {
			Debug.Log("MelratorPurchase.StartSetItemId:" + sender.m_ItemCode + "," + sender.m_PaymentId);

			// After a successful start the panels are removed and the chain runs again from the
			// item list.
			ClearList();
			m_MelraTorThread = GTGetItemList.Create(m_MelratorToken, new MelraTorThread.OnFinish(OnGetItemList));
		}
		else {
			Debug.Log("MelratorPurchase.StartSetItemId: error, " + sender.m_Res);
		}
	}
	void OnGetBillingList(MelraTorThread _sender)
	{
		GTBillingList sender = (GTBillingList)_sender;

		if (sender.m_Res == 0) {
			m_ProductList = sender.m_ProductList;

			// Y falls by m_ShopItemPanelHeight only for products that match an item code, so
			// unmatched ones leave no gap. With height 140 and products A, B, C where B has no
			// match, A sits at 0 and C at -140.
			int Y = 0;
			for (int i=0; i<m_ProductList.Length && m_ItemData != null; ++i) {
				ItemRecord item = Array.Find(m_ItemData.items, it => it.code == m_ProductList[i].item_code);
				if (item != null) {
					GameObject go = GameObject.Instantiate(m_ShopItemPanelPrefab) as GameObject;
					go.transform.parent = m_ShopItemRoot.transform;
					go.transform.localPosition = new Vector3(0, Y, 0);
					go.transform.localRotation = Quaternion.identity;
					go.transform.localScale = Vector3.one;
					Y -= m_ShopItemPanelHeight;

					ShopItemPanel panel = go.GetComponent<ShopItemPanel>();
					panel.Init(this, item.code, m_ProductList[i].title, m_ProductList[i].body, item.coinQuantity);
					panel.BannerInit(m_ProductList[i].img_url);
				}
			}
		}
		else {
			Debug.Log("JsonRpc.instance.Billing: error, " + sender.m_Error);
		}
	}

	void Update()
	{
		// The field is cleared before the callback so a request that the callback starts is kept
		// in m_MelraTorThread.
		if (m_MelraTorThread != null && m_MelraTorThread.m_Finished) {
			MelraTorThread thread = m_MelraTorThread;
			m_MelraTorThread = null;

			if (thread.m_Callback != null)
				thread.m_Callback(thread);
		}

		// The cancel button is centered when the other button is hidden and shifted 140 left when
		// it is shown.
		if (m_VelnelinButton != null && m_CancelButton != null) {
			if (m_VelnelinButton.activeSelf == false) {
				m_CancelButton.transform.localPosition = new Vector3(0, -350, 1);	// Okボタン分移動
			}
			else {
				m_CancelButton.transform.localPosition = new Vector3(-140, -350, 1);	// Okボタン分移動
			}
		}
	}
	//-------------------------------------------------------------------------
	public void OnOKClick(ShopItemPanel sender)
	{
		// Ignored while a request is pending.
		if (m_MelraTorThread != null)
			return;

		Debug.Log("OnOKClick:" + sender.GetCode());

		m_MelraTorThread = GTStartSetItemId.Create(m_MelratorToken, sender.GetCode(), new MelraTorThread.OnFinish(OnStartSetItemId));
	}
	//-------------------------------------------------------------------------
	public void OnCancel()
	{
		if (m_MelraTorThread != null)
			return;

		if (this.isLockFingerGestures) {
			FingerGestures.Instance.enabled = true;
		}

		// Runs before the dialog's GameObject is destroyed.
		if (m_OnClose != null) {
			m_OnClose();
		}
		GameObject.Destroy(gameObject);
	}
	//-------------------------------------------------------------------------
	public void OnOk ()
	{
		if (m_MelraTorThread != null)
			return;

		if (this.isLockFingerGestures) {
			FingerGestures.Instance.enabled = true;
		}

		if (m_OnClose != null) {
			m_OnClose();
		}
		GameObject.Destroy(gameObject);
	}

	public void OnMessageClose ()
	{
		// With RF_Null only the message is hidden.
		m_MessageRoot.SetActive(false);
		switch (m_RetryFunction) {
		case RETRYFUNCTION.RF_GetUnmarkedHistory:
			m_MelraTorThread = GTGetUnmarkedHistory.Create(m_MelratorToken, new MelraTorThread.OnFinish(OnGetUnmarkedHistory));
			break;
		case RETRYFUNCTION.RF_IsPurchased:
			m_MelraTorThread = GTIsPurchased.Create(m_MelratorToken, m_RetryPaymentId, new MelraTorThread.OnFinish(OnIsPurchased));
			break;
		case RETRYFUNCTION.RF_SendBillingOrder:
			m_MelraTorThread = GTSendBillingOrder.Create(m_MelratorUid, m_MelratorToken, m_MelratorAppId, m_RetryPaymentId, m_RetryItemCode, m_RetryPurchased, new MelraTorThread.OnFinish(OnSendBillingOrder));
			break;
		case RETRYFUNCTION.RF_MarkHistory:
			m_MelraTorThread = GTMarkHistory.Create(m_MelratorToken, m_RetryPaymentId, m_RetryItemCode, m_RetrySkip, new MelraTorThread.OnFinish(OnMarkHistory));
			break;
		}
	}

	public class ItemRecord
	{
		public long		id;
		public string	code;
		public string	name;
		public string	summary;
		public string	coinQuantity;
		public string	option1;
		public string	option2;
		public string	option3;
		public string	option4;
		public string	option5;
	};

	public class ItemData
	{
		public string			stat;
		public string			coinBalance;
		public ItemRecord[]		items;
	};

	private class MelraTorThread
	{
		public delegate void	OnFinish(MelraTorThread sender);
		public OnFinish			m_Callback;
		/// <summary>
		/// Written on a worker thread or in a JsonRpc callback and read by Update; it is set only
		/// after the result fields.
		/// </summary>
		public volatile bool	m_Finished = false;
	}

	private class GTBillingList : MelraTorThread
	{
		public int				m_Res;
		public int				m_Error;
		public ProductList[]	m_ProductList;

		private void	OnBilling(JsonRpc.BillingRes res)
		{
			// res.res 0 is success; otherwise m_Error keeps the server code, while OnError uses
			// 10000, and both set m_Res to -32768.
			if (res.res == 0) {
				m_Res = 0;
				m_ProductList = res.product_list;
				m_Error = 0;
			}
			else {
				m_Res = -32768;
				m_Error = res.res;
			}
			m_Finished = true;
		}

		private void	OnError(String error)
		{
			m_Res = -32768;
			m_Error = 10000;
			m_Finished = true;
		}
		
		public static GTBillingList	Create(OnFinish callback)
		{
			GTBillingList thread = new GTBillingList();
			thread.m_Callback = callback;
			// Starts empty so the product list is never null after an error.
			thread.m_ProductList = new ProductList[0];
			JsonRpc.instance.Billing(new JsonRpc.OnBilling(thread.OnBilling), new JsonRpc.OnErrorCallback(thread.OnError));
			return thread;
		}
	};

	private class GTGetItemList : MelraTorThread
	{
		public string	m_AccessToken;
		public int		m_Res;
		public string	m_Json;

		private void	threadFunc()
		{
			// Runs on its own thread; m_Finished is set after the result, so Update reads a
			// complete m_Json.
			m_Res = MelratorPurchase.GetItemList(m_AccessToken, out m_Json);
			m_Finished = true;
		}
		
		public static GTGetItemList	Create(string accessToken, OnFinish callback)
		{
			GTGetItemList thread = new GTGetItemList();
			
			thread.m_Callback = callback;
			thread.m_AccessToken = accessToken;
			new System.Threading.Thread(new System.Threading.ThreadStart(thread.threadFunc)).Start();
			return thread;
		}
	};

	private class GTGetUnmarkedHistory : MelraTorThread
	{
		public string	m_AccessToken;
		public int		m_Res;
		public string	m_Json;

		private void	threadFunc()
		{
			// The 1 passed here is handed to MelratorPurchase.GetUnmarkedHistory as is.
			m_Res = MelratorPurchase.GetUnmarkedHistory(m_AccessToken, 1, out m_Json);
			m_Finished = true;
		}
		
		public static GTGetUnmarkedHistory	Create(string accessToken, OnFinish callback)
		{			
			GTGetUnmarkedHistory thread = new GTGetUnmarkedHistory();
			
			thread.m_Callback = callback;
			thread.m_AccessToken = accessToken;
			new System.Threading.Thread(new System.Threading.ThreadStart(thread.threadFunc)).Start();
			return thread;
		}
	};

	private class GTIsPurchased : MelraTorThread
	{
		public string	m_AccessToken;
		public string	m_PaymentId;
		public int		m_Res;
		public int		m_Purchased;
		public string	m_OrderDate;
		public string	m_ItemCode;

		private void	threadFunc()
		{
			m_Res = MelratorPurchase.IsPurchased(m_AccessToken, m_PaymentId, out m_Purchased, out m_OrderDate, out m_ItemCode);
			m_Finished = true;
		}

		public static GTIsPurchased	Create(string accessToken, string paymentId, OnFinish callback)
		{
			GTIsPurchased thread = new GTIsPurchased();

			thread.m_Callback = callback;
			thread.m_PaymentId = paymentId;
			thread.m_AccessToken = accessToken;
			new System.Threading.Thread(new System.Threading.ThreadStart(thread.threadFunc)).Start();
			return thread;
		}
	};

	private class GTSendBillingOrder : MelraTorThread
	{
		public string	m_PaymentId;
		public string	m_ItemCode;
		public int		m_Purchased;
		public int		m_Res;
		public int		m_Error = 0;

		private void OnBillingOrder(JsonRpc.BillingOrderRes res)
		{
			// The response content is not read; any response counts as success.
			m_Res = 0;
			m_Error = 0;
			m_Finished = true;
		}

		private void OnError(int error)
		{
			m_Res = -32768;
			m_Error = error;
			m_Finished = true;
		}

		public static GTSendBillingOrder	Create(string melratorUid, string melratorToken, string melratorAppId, string paymentId, string itemCode, int purchased, OnFinish callback)
		{
			GTSendBillingOrder thread = new GTSendBillingOrder();

			thread.m_Callback = callback;
			thread.m_PaymentId = paymentId;
			thread.m_ItemCode = itemCode;
			thread.m_Purchased = purchased;
			// With purchased 0, OnError runs synchronously, so the object is already finished when
			// Create returns; Update still runs the callback.
			if (purchased != 0) {
				Player.BillingOrder(melratorUid, melratorToken, melratorAppId, paymentId, itemCode, new JsonRpc.OnBillingOrder(thread.OnBillingOrder), new JsonRpc.OnErrorCode(thread.OnError));
			} else {
				thread.OnError(1707);
			}
			return thread;
		}
	};

	private class GTMarkHistory : MelraTorThread
	{
		public string	m_AccessToken;
		public string	m_PaymentId;
		public string	m_ItemCode;
		public bool		m_Skip;
		public int		m_Res;

		private void	threadFunc()
		{
			// Only the token and payment id are sent; m_ItemCode and m_Skip are carried back to
			// OnMarkHistory.
			m_Res = MelratorPurchase.MarkHistory(m_AccessToken, m_PaymentId);
			m_Finished = true;
		}

		public static GTMarkHistory	Create(string accessToken, string paymentId, string itemCode, bool skip, OnFinish callback)
		{
			GTMarkHistory thread = new GTMarkHistory();

			thread.m_Callback = callback;
			thread.m_PaymentId = paymentId;
			thread.m_ItemCode = itemCode;
			thread.m_Skip = skip;
			thread.m_AccessToken = accessToken;
			new System.Threading.Thread(new System.Threading.ThreadStart(thread.threadFunc)).Start();
			return thread;
		}
	};

	private class GTStartSetItemId : MelraTorThread
	{
		public string	m_AccessToken;
		public string	m_IconDir;
		public string	m_ItemCode;
		public int		m_Res;
		public string	m_PaymentId;

		private void threadFunc()
		{
			m_Res = MelratorPurchase.StartSetItemId(m_AccessToken, m_ItemCode, m_IconDir, out m_PaymentId);
			m_Finished = true;
		}
		
		public static GTStartSetItemId	Create(string accessToken, string itemCode, OnFinish callback)
		{
			GTStartSetItemId thread = new GTStartSetItemId();

			thread.m_Callback = callback;
			// Streaming assets path with a trailing slash.
			thread.m_IconDir = Application.streamingAssetsPath + "/";
			thread.m_ItemCode = itemCode;
			thread.m_AccessToken = accessToken;
			new System.Threading.Thread(new System.Threading.ThreadStart(thread.threadFunc)).Start();
			return thread;
		}
	};

	static public ShopDialog CreateDialog(System.Action _OnClose = null)
	{
		// Loads and instantiates the prefab at each call; _OnClose runs when OnCancel or OnOk
		// closes the dialog.
		GameObject prefab = Instantiate(Resources.Load("Prefabs/ShopDialog")) as GameObject;
		ShopDialog dlg = prefab.GetComponent<ShopDialog>();
		dlg.m_OnClose = _OnClose;
		return dlg;
	}

}
