// Stand-in for the Melrator platform SDK: MelratorPurchase, the billing service. Every payment stays unpaid.
using System;
using System.Collections.Generic;
using System.Linq;

public static class MelratorPurchase
{
	const int SUCCESS = 0;
	const int ERROR_BAD_ARGUMENT = -5;

	class Payment
	{
		public string id;
		public string itemCode;
		public DateTime orderDate;
		public bool marked;
	}

	static readonly List<Payment> s_Payments = new List<Payment>();

	// The store's one item (the game server's product vel_100); a payment for it never completes.
	public static int GetItemList(string accessToken, out string json)
	{
		json = "{\"stat\":\"ok\",\"coinBalance\":\"0\",\"items\":[{\"id\":1,\"code\":\"vel_100\",\"name\":\"魔石100個\",\"summary\":\"\",\"coinQuantity\":\"120\"}]}";
		return SUCCESS;
	}

	// Opens a payment for the item; it shows in the unmarked history until marked.
	public static int StartSetItemId(string accessToken, string itemCode, string iconDir, out string paymentId)
	{
		paymentId = Guid.NewGuid().ToString("N");
		lock (s_Payments)
		{
			s_Payments.Add(new Payment { id = paymentId, itemCode = itemCode, orderDate = DateTime.Now });
		}
		return SUCCESS;
	}

	// A JSON array of the payment ids not yet marked.
	public static int GetUnmarkedHistory(string accessToken, int type, out string json)
	{
		lock (s_Payments)
		{
			json = "[" + string.Join(",", s_Payments.Where(p => !p.marked).Select(p => "\"" + p.id + "\"")) + "]";
		}
		return SUCCESS;
	}

	public static int IsPurchased(string accessToken, string paymentId, out int purchased, out string orderDate, out string itemCode)
	{
		Payment p = Find(paymentId);
		purchased = 0;
		orderDate = p?.orderDate.ToString("yyyy-MM-dd HH:mm:ss");
		itemCode = p?.itemCode;
		return (p != null) ? SUCCESS : ERROR_BAD_ARGUMENT;
	}

	public static int MarkHistory(string accessToken, string paymentId)
	{
		Payment p = Find(paymentId);
		if (p == null)
		{
			return ERROR_BAD_ARGUMENT;
		}
		p.marked = true;
		return SUCCESS;
	}

	static Payment Find(string paymentId)
	{
		lock (s_Payments)
		{
			return s_Payments.Find(p => p.id == paymentId);
		}
	}
}
