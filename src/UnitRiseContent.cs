/*
 * Shows a unit's status rise. UnitRiseParameter is a read-only bundle of level, HP, attack,
 * defense, cost and max level, and UnitRiseContent pushes one into the StatusRiseParameters
 * display. SetUnitStatus records the message receiver and resets the display before the base
 * status fill. UpdateRiseParams then logs and applies each value. Icon clicks go to the recorded
 * receiver, not to a list owner.
 */
using UnityEngine;

public class UnitRiseParameter
{
	int _Level;
	int _HP;
	int _Attack;
	int _Defense;
	int _Cost;
	int _MaxLevel;

	public UnitRiseParameter(int level, int hp, int attack, int defense, int cost, int maxLevel)
	{
		_Level = level;
		_HP = hp;
		_Attack = attack;
		_Defense = defense;
		_Cost = cost;
		_MaxLevel = maxLevel;
	}

	public int Level
	{
		get { return _Level; }
	}
	public int HP
	{
		get { return _HP; }
	}
	public int Attack
	{
		get { return _Attack; }
	}
	public int Defense
	{
		get { return _Defense; }
	}
	public int Cost
	{
		get { return _Cost; }
	}
	public int MaxLevel
	{
		get { return _MaxLevel; }
	}
}

public class UnitRiseContent : UnitBaseContent
{
	[SerializeField]
	private StatusRiseParameters		_RiseParams;

	public UILabel			_RiseComment;
	public UILabel			_BaseLevelLabel;
	public UILabel			_MaxLevelLabel;

	public GameObject		_Up_BaseLevelLabelParent;
	public UILabel			_Up_BaseLevelLabel;
	
	GameObject _MessageReceiver;

	public GameObject MessageReceiver
	{
		get { return _MessageReceiver; }
		set { _MessageReceiver = value; }
	}

	/// <summary>
	/// Initialize here must come before UpdateRiseParams calls. The receiver stored here can be
	/// replaced later through MessageReceiver.
	/// </summary>
	public void SetUnitStatus(int unit_id, GameObject owner)
	{
		_MessageReceiver = owner;

		_RiseParams.Initialize();
		base.SetUnitStatus(unit_id);
	}

	public void UpdateRiseParams(UnitRiseParameter riseParams)
	{
		// print writes every value to the Unity console on each update.
		print("lvl:" + riseParams.Level + "/hp:" + riseParams.HP + "/atk:" + riseParams.Attack + "/def:" + riseParams.Defense + "/cost:" + riseParams.Cost + "/max:" + riseParams.MaxLevel);
		_RiseParams.SetLevel(riseParams.Level);
		_RiseParams.SetHp(riseParams.HP);
		_RiseParams.SetAttack(riseParams.Attack);
		_RiseParams.SetDefense(riseParams.Defense);
		_RiseParams.SetCost(riseParams.Cost);
		_RiseParams.SetMaxLevel(riseParams.MaxLevel);
	}

	public override void OnContentIconClick()
	{
		if (_MessageReceiver != null)
		{
			_MessageReceiver.SendMessage("OnContentIconClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}

}
