/*
 * Groups four value-change displays for HP, cost, attack and defense so callers reach each by
 * name; each accessor returns the inspector-assigned object as is.
 */
using UnityEngine;

public class UnitBaseFluctuationParams : MonoBehaviour
{
	[SerializeField]
	private UIFluctuationParam		_HP;
	[SerializeField]
	private UIFluctuationParam		_Cost;
	[SerializeField]
	private UIFluctuationParam		_Attack;
	[SerializeField]
	private UIFluctuationParam		_Defense;
	
	public UnitBaseFluctuationParams()
	{
	}
	
	public UIFluctuationParam HP
	{
		get
		{ return _HP; }
	}
	
	public UIFluctuationParam Attack
	{
		get
		{ return _Attack; }
	}
	
	public UIFluctuationParam Defense
	{
		get
		{ return _Defense; }
	}
	
	public UIFluctuationParam Cost
	{
		get
		{ return _Cost; }
	}
}
