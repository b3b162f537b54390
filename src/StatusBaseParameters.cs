/*
 * Exposes UI labels for level, maximum level, HP, attack, defense and cost as string properties,
 * so callers set status text without touching the labels.
 */
using UnityEngine;

public class StatusBaseParameters : MonoBehaviour 
{
	[SerializeField]
	protected UILabel _LblLevel;
	[SerializeField]
	protected UILabel _LblMaxLevel;
	[SerializeField]
	protected UILabel _LblHP;
	[SerializeField]
	protected UILabel _LblAttack;
	[SerializeField]
	protected UILabel _LblDefense;
	[SerializeField]
	protected UILabel _LblCost;
	
	public StatusBaseParameters ()
	{
	}
	
	public UILabel LevelLabel
	{
		get
		{
			return _LblLevel;	
		}
	}
	
	public UILabel MaxLevelLabel
	{
		get
		{
			return _LblMaxLevel;
		}
	}
	
	/// <summary>
	/// Reads empty text when no level label is assigned, and writes to a missing label are ignored.
	/// </summary>
	public string Level
	{
		get
		{
			if(_LblLevel != null)
			{
				return _LblLevel.text;
			}
			else
			{
				return string.Empty;
			}
		}
		set
		{
			if(_LblLevel != null)
			{
				_LblLevel.text = value;
			}
		}
	}
	
	public string MaxLevel
	{
		get
		{
			if(_LblMaxLevel != null)
			{
				return _LblMaxLevel.text;
			}
			else
			{
				return string.Empty;
			}
		}
		set
		{
			if(_LblMaxLevel != null)
			{
				_LblMaxLevel.text = value;
			}
		}
	}
	
	/// <summary>
	/// Unlike the level properties, the getters for HP, attack, defense and cost read the label
	/// without a null check, so they need the label assigned; the setters still skip a missing
	/// label.
	/// </summary>
	public string Hp
	{
		get
		{
			return _LblHP.text;
		}
		set
		{
			if(_LblHP != null)
			{
				_LblHP.text = value;
			}
		}
	}
	
	public string Attack
	{
		get
		{
			return _LblAttack.text;
		}
		set
		{
			if(_LblAttack != null)
			{
				_LblAttack.text = value;
			}
		}
	}
	
	public string Defense
	{
		get
		{
			return _LblDefense.text;
		}
		set
		{
			if(_LblDefense != null)
			{
				_LblDefense.text = value;
			}
		}
	}
	
	public string Cost
	{
		get
		{
			return _LblCost.text;
		}
		set
		{
			if(_LblCost != null)
			{
				_LblCost.text = value;
			}
		}
	}
}
