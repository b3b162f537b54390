/*
 * Runs a paid continue prompt. It asks the server for the continue price, shows the player's
 * balance and the price, and lets the player confirm, cancel, or open the shop when the balance is
 * short. Player.Continue's callbacks fill in the price and set m_Init, which gates OnOK and
 * OnCancel. Every exit sets m_Finished and m_Result before destroying the object, so a caller made
 * by CreateDialog polls IsFinished and then reads GetResult and GetPrice.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContinueDialog : MonoBehaviour
{
	[SerializeField] UILabel m_VelLabel;
	[SerializeField] UILabel m_VelUnit;
	[SerializeField] UILabel m_Title;
	[SerializeField] UILabel m_Body;
	[SerializeField] UILabel m_OkButton;
	[SerializeField] GameObject m_ConfirmWindow;
	[SerializeField] UILabel m_ConfirmTitle;
	[SerializeField] UILabel m_ConfirmBody;

	bool m_Init = false;
	int m_Price;

	bool m_Finished = false;
	bool m_Result = false;

	void Start()
	{
		// VelUpdate and ButtonUpdate both dereference Player.user, so a null user gets DummySetup
		// first.
		if ( Player.user == null ) Player.DummySetup();
		m_Price = 999999999;

		m_VelUnit.text = string.Empty;
		m_VelLabel.text = string.Empty;
		m_Title.text = string.Empty;
		m_Body.text = string.Empty;
		m_OkButton.text = string.Empty;
		VelUpdate();
		Init();
	}

	void Init()
	{
		Player.Continue(
			(JsonRpc.ContinueRes res) =>
			{
				m_Price = res.need_vel;
				m_Init = true;
				VelUpdate();
				PriceUpdate();
				ButtonUpdate();
			},
			(string error) =>
			{
				m_Finished = true;
				m_Result = false;
				Destroy(gameObject);
			});
	}

	void VelUpdate()
	{
		m_VelUnit.text = MessageManager.GetTitle(MessageManager.Id.Continue_Vel);
		m_VelLabel.text = MessageManager.GetMessage(MessageManager.Id.Continue_Vel, new Dictionary<string,string>{{"Vel",Player.user.vel.ToString()}});
	}

	void PriceUpdate()
	{
		m_Title.text = MessageManager.GetTitle(MessageManager.Id.Continue);
		m_Body.text = MessageManager.GetMessage(MessageManager.Id.Continue, new Dictionary<string,string>{{"VelUse",m_Price.ToString()}});

		m_ConfirmTitle.text = MessageManager.GetTitle(MessageManager.Id.ContinueConfirm);
		m_ConfirmBody.text = MessageManager.GetMessage(MessageManager.Id.ContinueConfirm, new Dictionary<string,string>{{"VelUse",m_Price.ToString()}});
	}

	void ButtonUpdate()
	{
		// Picks between two fixed labels using the same balance test as OnOK, so the text matches
		// whether OK opens the shop or the confirm window.
		if ( Player.user.vel < m_Price ) m_OkButton.text = "魔石購入";
		else m_OkButton.text = "はい";
	}

	/// <summary>
	/// Passed to ShopDialog as its close callback; the balance may have changed, so the balance
	/// text and button label are refreshed.
	/// </summary>
	void OnCloseShop()
	{
		VelUpdate();
		ButtonUpdate();
	}

	public void OnConfirmOk()
	{
		m_Finished = true;
		m_Result = true;
		Destroy(gameObject);
	}

	public void OnConfirmCancel()
	{
		m_ConfirmWindow.SetActive(false);
	}

	public void OnOK()
	{
		if ( ! m_Init ) return;

		if ( Player.user.vel < m_Price ) ShopDialog.CreateDialog(OnCloseShop);
		else m_ConfirmWindow.SetActive(true);
	}

	public void OnCancel()
	{
		if ( ! m_Init ) return;
		
		m_Finished = true;
		m_Result = false;
		Destroy(gameObject);
	}

	public bool IsFinished()
	{
		return m_Finished;
	}

	public bool GetResult()
	{
		return m_Result;
	}

	public int GetPrice()
	{
		return m_Price;
	}

	public static ContinueDialog CreateDialog()
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/ContinueDialog"));
		return go.GetComponent<ContinueDialog>();
	}
}
