/*
 * Holds a unit ID with four equipment IDs, all fixed by the constructor since the class exposes
 * getters only. ToEquipmentList turns these into an EquipmentList, keeping only IDs above 0.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class UnitEquipmentParams
{
	/// <summary>
	/// The arguments come in the order weapon, head, upper, downer; each is stored in its matching
	/// field.
	/// </summary>
	public UnitEquipmentParams(long unitID, long weaponID, long headID, long upperID, long downerID)
	{
		_UnitID = unitID;
		_WeaponID = weaponID;
		_DownerID = downerID;
		_UpperID = upperID;
		_HeadID = headID;
	}

	private long _UnitID;

	private long _WeaponID;

	private long _DownerID;

	private long _UpperID;

	private long _HeadID;

	public long UnitID
	{
		get
		{
			return this._UnitID;
		}
	}

	public long WeaponID
	{
		get
		{
			return this._WeaponID;
		}
	}

	public long DownerID
	{
		get
		{
			return this._DownerID;
		}
	}

	public long UpperID
	{
		get
		{
			return this._UpperID;
		}
	}

	public long HeadID
	{
		get
		{
			return this._HeadID;
		}
	}

	/// <summary>
	/// IDs of 0 or below are dropped, so the array holds 0 to 4 entries ordered weapon, downer,
	/// upper, head. Example: weapon 12, head 0, upper 7 and downer 0 give [12, 7].
	/// </summary>
	public EquipmentList ToEquipmentList()
	{
		var equipmentIDs = new List<long>();
		if(_WeaponID > 0){
			equipmentIDs.Add(_WeaponID);
		}
		if(_DownerID > 0){
			equipmentIDs.Add(_DownerID);
		}
		if(_UpperID > 0){
			equipmentIDs.Add(_UpperID);
		}
		if(_HeadID > 0){
			equipmentIDs.Add(_HeadID);
		}

		var recommendParam = new EquipmentList();
		recommendParam.unit_id = _UnitID;
		recommendParam.equipment_ids = equipmentIDs.ToArray();
		return recommendParam;
	}
}
