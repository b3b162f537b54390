/*
 * Shows a non-negative number as a row of NGUI digit sprites. CreateNumberSprites makes
 * _TotalDigit UISprite children spaced by _Margin, with an extra _DecimalMargin gap before the
 * last _DecimalPoint digits. SetNumber scales the value by 10 to the power _DecimalPoint and
 * writes one digit per sprite from the right, with sprite names of _AtlasBaseNumberName plus the
 * digit. Leading zeros are hidden unless _DispFrontNumberZero is set.
 */
using UnityEngine;
using System.Collections.Generic;


public class NGUINumberCounter : MonoBehaviour
{
	public enum Pivot
	{
		Left,
		Right,
	}

	#region SerializeField Fields

	[SerializeField]
	protected GameObject _Atlas;
	[SerializeField]
	protected int _TotalDigit = 4;				
	[SerializeField]
	protected int _DecimalPoint = 2;			
	[SerializeField]
	protected int _DecimalMargin = 14;			
	[SerializeField]
	protected int _Margin = 36;					
	[SerializeField]
	protected string _AtlasBaseNumberName = "TimeNumber_";
	
	[SerializeField]
	protected float _DefaultNumber;

	[SerializeField]
	protected int _SpriteDepth = 5;
	[SerializeField]
	protected Color _SpriteColorTint = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	[SerializeField]
	protected bool _DispFrontNumberZero;
	[SerializeField]
	private Pivot _Pivot;



	#endregion SerializeField Fields

	#region Data Fields

	protected float _Number;
	protected List<GameObject> _NumberSprites = new List<GameObject>();

	#endregion Data Fields

	#region Properties

	public Pivot pivot
	{
		get { return _Pivot; }

		set
		{
			if (_Pivot != value)
			{
				this._Pivot = value;
			}
		}
	}
	/// <summary>
	/// Returns _TotalDigit - _DecimalPoint, which is 2 for the defaults 4 and 2: the count of
	/// digits left of the decimal gap.
	/// </summary>
	public int AfterDecimalPointDigitCount { get { return _TotalDigit - _DecimalPoint; } }

	#endregion Properties

	#region Protected Methods
	protected virtual void CreateNumberSprites()
	{
		_NumberSprites.Clear();
		for (int i = 0; i < _TotalDigit; i++)
		{
			GameObject gObject = new GameObject();

			gObject.name = _AtlasBaseNumberName + i;

			gObject.AddComponent<UISprite>();

			gObject.transform.parent = this.transform;
			gObject.layer = this.gameObject.layer;

			UISprite numberSprite = (UISprite)(gObject.GetComponent("UISprite"));

			// アトラスを登録
			UIAtlas atlasData = (UIAtlas)_Atlas.GetComponent("UIAtlas");

			// 数字のアトラスを登録
			{
				numberSprite.atlas = atlasData;
				// Sprite i starts out showing digit i until SetNumber overwrites it.
				numberSprite.spriteName = _AtlasBaseNumberName + i;
				numberSprite.color = _SpriteColorTint;
				numberSprite.depth = _SpriteDepth;
				numberSprite.MakePixelPerfect();

				float xValue = _Margin * i;
				// With 4 digits and 2 decimals, the x positions are 0, 36, 86 and 122.
				if (i + 1 > _TotalDigit - _DecimalPoint)
				{
					xValue += _DecimalMargin;
				}
				gObject.transform.localPosition = new Vector3(xValue, 0, 0);
				_NumberSprites.Add(gObject);
			}
		}
	}

	/// <summary>
	/// Ignores, with a warning, an index past the last sprite or a digit outside 0 to 9. It also
	/// reactivates a sprite that was hidden as a leading zero.
	/// </summary>
	protected void SetNumberDigit(int index , int number)
	{
		if (index > _NumberSprites.Count - 1)
		{
			Debug.LogWarning("SetNumberDigit Out of range index");
			return;
		}

		if (0 > number || 9 < number)
		{
			Debug.LogWarning("SetNumberDigit Out of range number");
			return;
		}

		GameObject spriteNumber = _NumberSprites[index];

		UISprite uiSpriteNumber = spriteNumber.GetComponent<UISprite>();
		uiSpriteNumber.spriteName = _AtlasBaseNumberName + number;

		spriteNumber.transform.gameObject.SetActive(true);
	}
	#endregion Protected Methods

	#region MonoBehaviour Methods

	/// <summary>
	/// Builds the sprites and shows _DefaultNumber only when no sprites exist yet.
	/// </summary>
	protected virtual void Start()
	{
		if (_NumberSprites.Count == 0)
		{
			CreateNumberSprites();
			SetNumber(_DefaultNumber);
		}
	}

	protected virtual void OnDestroy()
	{
		_NumberSprites.Clear();
	}

	#endregion MonoBehaviour Methods

	public float GetNumber()
	{
		return _Number;
	}

	/// <summary>
	/// Stores the value. With no decimals and a Left pivot, it packs the visible sprites from x 0
	/// at _Margin spacing, so hidden leading zeros leave no gap.
	/// </summary>
	private void CalcNumber(float number)
	{
		_Number = number;

		int validCount = 0;
		foreach (var sprite in _NumberSprites)
		{
			// 整数座標表示
			if (_DecimalPoint == 0 && _Pivot == Pivot.Left)
			{
				if (sprite.activeSelf == true)
				{
					float xValue = _Margin * validCount;
					sprite.transform.localPosition = new UnityEngine.Vector3(xValue, 0, 0);
					++validCount;
				}
			}
		}
	}


	public virtual void SetNumber(float number)
	{
		if (0.0f > number)
		{
			number = 0.0f;
		}

		// For example, 12.345 with 2 decimals becomes 1234 after the floor. Digits above
		// _TotalDigit are never read, so they drop off.
		int number_10_pow_decimalpoint = (int)Mathf.Floor(number * Mathf.Pow(10f, (float)_DecimalPoint));
		int number_temp = number_10_pow_decimalpoint;

		if (_NumberSprites.Count == 0)
		{
			CreateNumberSprites();
		}

		// Walks from the last sprite leftward, taking number_temp % 10 and then dividing by 10.
		for (int i = _TotalDigit - 1; 0 <= i; i--)
		{
			// 一桁切り出し（スプライトアドレス＝一桁目なので）
			int dispNumber = number_temp % 10;

			// 0表示の場合
			if (number == 0.0f && i == _TotalDigit - 1)
			{
				// For zero, only the last digit is written here without the division, which would
				// leave zero unchanged anyway.
				SetNumberDigit(i, dispNumber);
			}
			else
			{
				// 上位桁の0を表示しない場合は無効のまま
				if(_DispFrontNumberZero == false && number_temp == 0 && dispNumber == 0 && i < _TotalDigit - _DecimalPoint - 1)
				{
					// Only digits left of the ones digit can be hidden. With 4 digits and 2
					// decimals, 5.25 becomes 525, giving 5, 2 and 5 from the right, and the first
					// slot is hidden.
					_NumberSprites[i].SetActive(false);
				}
				// 表示する場合
				else
				{
					SetNumberDigit(i, dispNumber);
				}
				number_temp /= 10;
			}
		}

		//計算
		CalcNumber(number);
	}
}
