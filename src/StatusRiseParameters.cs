/*
 * Displays status increases. Each setter writes a number into the inherited label and toggles the
 * label's parent row. Where an up-arrow sprite exists, the setter toggles it too. Both are shown
 * only when the number is above zero. Initialize sets every value to zero, which hides all rows
 * and cursors.
 */
using UnityEngine;

public class StatusRiseParameters : StatusBaseParameters
{
	[SerializeField]
	private UISprite _UpCursorHp;
	[SerializeField]
	private UISprite _UpCursorAttack;
	[SerializeField]
	private UISprite _UpCursorDefence;
	[SerializeField]
	private UISprite _UpCursorCost;
	[SerializeField]
	private UISprite _UpCursorLevel;
	
	public StatusRiseParameters ()
	{
	}
	
	public void Initialize()
	{
		// Zero hides each row, so after this call nothing is shown until a positive value is set.
		this.SetLevel(0);
		this.SetMaxLevel(0);
		this.SetHp(0);
		this.SetAttack(0);
		this.SetDefense(0);
		this.SetCost(0);
	}
	
	
	public void SetLevel(int value)
	{
		if(_LblLevel != null)
		{
			// Toggles the label's parent, so the label needs a parent transform; SetLevel(3) shows
			// the row with "3" and the cursor, while 0 or a negative value hides both but still
			// writes the text.
			_LblLevel.gameObject.transform.parent.gameObject.SetActive(value > 0 ? true : false);
			this.Level = value.ToString();
		}
		if(_UpCursorLevel != null)
		{
			_UpCursorLevel.gameObject.SetActive(value > 0 ? true : false);
		}
	}
	
	/// <summary>
	/// Maximum level has no up cursor, so only its row is toggled.
	/// </summary>
	public void SetMaxLevel(int value)
	{
		if(_LblMaxLevel != null)
		{
			_LblMaxLevel.gameObject.transform.parent.gameObject.SetActive(value > 0 ? true : false);
			this.MaxLevel = value.ToString();
		}
	}
	
	public void SetHp(int value)
	{
		if(_LblHP != null)
		{
			_LblHP.gameObject.transform.parent.gameObject.SetActive(value > 0 ? true : false);
			this.Hp = value.ToString();	
		}
		if(_UpCursorHp != null)
		{
			_UpCursorHp.gameObject.SetActive(value > 0 ? true : false);
		}
	}
	
	public void SetAttack(int value)
	{
		if(_LblAttack != null)
		{
			_LblAttack.gameObject.transform.parent.gameObject.SetActive(value > 0 ? true : false);
			this.Attack = value.ToString();	
		}
		if(_UpCursorAttack != null)
		{
			_UpCursorAttack.gameObject.SetActive(value > 0 ? true : false);
		}
	}
	
	public void SetDefense(int value)
	{
		if(_LblDefense != null)
		{
			_LblDefense.gameObject.transform.parent.gameObject.SetActive(value > 0 ? true : false);
			this.Defense = value.ToString();
		}
		if(_UpCursorDefence != null)
		{
			_UpCursorDefence.gameObject.SetActive(value > 0 ? true : false);
		}
	}
	
	public void SetCost(int value)
	{
		if(_LblCost != null)
		{
			_LblCost.gameObject.transform.parent.gameObject.SetActive(value > 0 ? true : false);
			this.Cost = value.ToString();
		}
		if(_UpCursorCost != null)
		{
			_UpCursorCost.gameObject.SetActive(value > 0 ? true : false);
		}
	}
}
