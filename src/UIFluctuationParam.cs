/*
 * Shows a value pair in two labels, either as a plain numerator and denominator or as a base value
 * followed by a signed, colour-tagged change.
 */
using UnityEngine;

public class UIFluctuationParam : MonoBehaviour
{
	[SerializeField]
	private UILabel		_Numerator;
	[SerializeField]
	private UILabel		_Denominator;
	
	public UIFluctuationParam()
	{
	}
	
	public int Numerator
	{
		// Parsing needs plain digits as SetParams writes; after SetAmount the denominator holds
		// tags and signs.
		get
		{ return int.Parse(_Numerator.text); }
	}
	
	public int Denominator
	{
		get
		{ return int.Parse(_Denominator.text); }
	}
	
	
	public void Reset()
	{
		SetParams(0, 0);
	}
	
	public void SetParams(int numerator, int denominator)
	{
		_Numerator.text = numerator.ToString();
		_Denominator.text = denominator.ToString();
	}

	public void SetParametersToNumeratorColor(int numerator, int denominator)
	{
		if(numerator >= denominator)
			_Numerator.color = new Color(0.9f, 0.2f, 0.0f);
		else
			_Numerator.color = new Color(0.3254902f, 0.26666668f, 0.22352941f);
	
		SetParams(numerator, denominator);
	}
	
	public void SetAmount(int baseNum, int amountNum, bool reverse)
	{
		_Numerator.text = baseNum.ToString();
		
		_Denominator.text = string.Empty;
		
		if (amountNum > 0) 
		{
			// Zero leaves the label empty, negatives keep their minus, and reverse swaps the tags;
			// SetFluctuation(100, 120) writes "100" and a tagged "+20".
			_Denominator.text = (reverse ? "[FF3600]+" : "[36FF00]+") + amountNum.ToString();
		}
		else if (amountNum < 0)
		{
			_Denominator.text = (reverse ? "[36FF00]" : "[FF3600]") + amountNum.ToString();
		}
	}
	
	public void SetFluctuation(int before, int after, bool reverse = false)
	{
		SetAmount(before, after - before, reverse);
	}
}
