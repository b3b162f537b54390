/*
 * Shows two numbers as numerator over denominator in separate labels. SetParameter hides the slash
 * and denominator when the denominator is zero or less and shifts the numerator sideways; Reset
 * uses this to show a lone 0.
 */
using UnityEngine;

/// <summary>
/// 数値を分数形式で表示する.
/// </summary>
public class UIFractionBoard : MonoBehaviour
{
	/// @cond

	[SerializeField] private UILabel _Numerator;
	[SerializeField] private UILabel _Denominator;
	[SerializeField] private UILabel _Slash;
	
	/// @endcond
	
	/// <summary>
	/// 分子の取得/設定.
	/// </summary>
	public int Numerator
	{
		// Parses the label text back, so it throws if the label holds anything other than an
		// integer.
		get { return int.Parse(this._Numerator.text); }
		set { this._Numerator.text = value.ToString(); }
	}
	/// <summary>
	/// 分母の取得/設定.
	/// </summary>
	public int Denominator
	{
		get { return int.Parse(this._Denominator.text); } 
		set { this._Denominator.text = value.ToString(); }
	}

	/// <summary>
	/// 必要経験値の初期化.
	/// </summary>
	public void Reset()
	{
		this.SetParameter(0, 0);
	}

	// 必要経験値の設定.
	public void SetParameter(int numerator, int denominator)
	{
		this._Numerator.text = numerator.ToString();
		if (denominator > 0) {
			this._Numerator.transform.localPosition = Vector3.zero;
			if (this._Slash != null) {
				this._Slash.gameObject.SetActive(true);
			}
			this._Denominator.gameObject.SetActive(true);
			this._Denominator.text = denominator.ToString();
		} else {
			// With no denominator the numerator moves 12 units right, since the slash and
			// denominator are hidden.
			this._Numerator.transform.localPosition = new Vector3(12, 0, 0);
			if (this._Slash != null) {
				this._Slash.gameObject.SetActive(false);
			}
			this._Denominator.gameObject.SetActive(false);
		}
	}
}
