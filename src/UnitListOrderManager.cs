/*
 * Builds filtered and sorted lists of the player's own units and of friend quest entries.
 * CreateUnits goes through Player.units and skips entries with no master data. It applies the
 * SortMaskUnit filter, wraps each kept unit in a UnitState carrying a duplicate count, and sorts
 * through GetSortList before unwrapping back to Units. CreateFriendQuestList and SortFriendList
 * run a weapon-based filter on each FriendQuest leader, then sort with Friend_ comparers whose
 * keys come from GetFriendQuestSortData. Most own-unit comparers break ties by ascending master
 * id; the Friend_ comparers have no tie-break.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Has no fields and every member is static. Each path reads master rows through
/// MstUnit.instance.Search, so that instance has to be populated before any method here runs.
/// </summary>
public class UnitListOrderManager {

	/// <summary>
	/// Returns a new list and never reorders Player.units itself. The mask picks which units
	/// survive, the order picks the ascending or descending comparer, and the type picks the key.
	/// Units whose master row is missing are logged and left out whatever the mask is.
	/// </summary>
	static public List<Unit> CreateUnits(SortMaskUnit mask,SortOrder order,SortType type)
	{
		Debug.Log("CreateUnits | mask: "+mask+" type: "+type + " order: "+ order);
		List<Unit> returnList = new List<Unit>();
		List<Unit> compareList = new List<Unit>();
		List<Unit> sorceryList = new List<Unit>();
		// Holds UnitState wrappers rather than Units so a per-entry PossessionCount can ride along
		// to the sort without adding anything to Unit.
		List<UnitState> nowList = new List<UnitState>();

		// The iteration order of Player.units becomes the final order whenever GetSortList gets a
		// type it has no branch for.
		foreach(Unit unit in Player.units)
		{
			// The master row drives every later filter test (unit type and weapon type), so it is
			// fetched once per unit here.
			MstUnit.Param unitParam = MstUnit.instance.Search(unit.mst_id);

			// A missing master row would make every later field access throw, so the unit is
			// logged and skipped before any filter runs.
			if(unitParam == null)
			{
				Debug.LogError("ID["+unit.mst_id+" ]のユニット情報がありません");
				continue;
			}


			// The wrapper is built before filtering because every accepting branch below adds this
			// same instance.
			UnitState unitState = new UnitState();
			unitState.unit = unit;
				

			// With no mask bits set, every unit with a master row is kept. This check comes before
			// the Summon and Fairy tests, so summon and fairy units appear only in this case or
			// through the branches below.
			if(mask == SortMaskUnit.None){
				nowList.Add(unitState);
				continue;
			}
			// The Favorite bit overrides every other bit. Once it is set, only units with protect
			// above zero are kept and the loop moves on either way. For example, with
			// Favorite|Sword a protected bow unit is kept and an unprotected sword unit is
			// dropped.
			if((mask & SortMaskUnit.Favorite) != 0)
			{
				if(unit.protect > 0)
				{
					nowList.Add(unitState);
				}
				continue;
			}

			// Summon units are decided by the Summon bit alone. The continue stops them from being
			// matched by a weapon bit, so Summon|Sword still drops a summon unit that carries a
			// sword.
			if(unitParam.type == UnitType.Summon)
			{
				if((mask & SortMaskUnit.Summon) != 0)
				{
					nowList.Add(unitState);
				}
				continue;
			}

			// Under any mask other than None, fairy units go to sorceryList and never to nowList,
			// so they are absent from the returned list.
			if(unitParam.type == UnitType.Fairy)
			{
				sorceryList.Add(unit);
				continue;
			}

			// The weapon bits are tested in turn, and the first bit that is set and matches adds
			// the unit and continues, so a unit is added at most once. With Sword|Bow and a bow
			// unit, the Sword bit is set but does not match, so the test falls through and the Bow
			// check adds it.
			if((mask & SortMaskUnit.Sword) != 0)
			{
				if(unitParam.weaponType == WeaponType.Sword)
				{
					nowList.Add(unitState);
					continue;
				}
			}
			// Each weapon block has the same shape: the mask bit must be set and the master
			// weaponType must equal that exact weapon. A unit whose weapon matches no set bit
			// falls through to the Unique test.
			if((mask & SortMaskUnit.LargeSword) != 0)
			{
				if(unitParam.weaponType == WeaponType.LargeSword)
				{
					nowList.Add(unitState);
					continue;
				}
			}
			if((mask & SortMaskUnit.Knife) != 0)
			{
				if(unitParam.weaponType == WeaponType.Knife)
				{
					nowList.Add(unitState);
					continue;
				}
			}
			if((mask & SortMaskUnit.Club) != 0)
			{
				if(unitParam.weaponType == WeaponType.Club)
				{
					nowList.Add(unitState);
					continue;
				}
			}
			if((mask & SortMaskUnit.Spear) != 0)
			{
				if(unitParam.weaponType == WeaponType.Spear)
				{
					nowList.Add(unitState);
					continue;
				}
			}
			if((mask & SortMaskUnit.Bow) != 0)
			{
				if(unitParam.weaponType == WeaponType.Bow)
				{
					nowList.Add(unitState);
					continue;
				}
			}
			if((mask & SortMaskUnit.Wand) != 0)
			{
				if(unitParam.weaponType == WeaponType.Wand)
				{
					nowList.Add(unitState);
					continue;
				}
			}
			if((mask & SortMaskUnit.LongBow) != 0)
			{
				if(unitParam.weaponType == WeaponType.LongBow)
				{
					nowList.Add(unitState);
					continue;
				};
			}
			// This is the last test, so it needs no continue. A Material-type unit is added here
			// only if no weapon bit already took it above, which keeps it from being added twice.
			if((mask & SortMaskUnit.Unique) != 0)
			{
				if(unitParam.type == UnitType.Material)
				{
					nowList.Add(unitState);
				}
			}
		}
		// This is a quadratic pass: each entry is compared with every entry in nowList, itself
		// included. Matching needs both mst_id and party_id to be equal, so the count only
		// reflects duplicates that survived the mask.
		foreach(UnitState m in nowList){
			foreach(UnitState comp in nowList){
				if(m.unit.mst_id == comp.unit.mst_id 
				   && m.unit.party_id == comp.unit.party_id){
					// Because each entry matches itself, every entry gains at least 1. Three kept
					// entries sharing mst_id and party_id each gain 3, and a lone entry gains 1.
					m.PossessionCount++;
				}
			}
		}

		// GetSortList sorts the list in place and hands the same instance back, so reassigning
		// nowList keeps the same object.
		nowList = GetSortList(order,type,nowList);
		compareList.Sort(CompareID_Desc);
		// Unwrapping keeps the sorted order and drops the PossessionCount values, which matter
		// only for the sort.
		foreach(var nowUnit in nowList){
			returnList.Add(nowUnit.unit);
		}
		
		return returnList;
	}

	/// <summary>
	/// Any order value other than Asc takes the descending branch. A type with no branch leaves the
	/// list in the order the filter built it. Time uses the same comparer as GetOrder, and
	/// PossessionCount is only reachable on this UnitState path.
	/// </summary>
	static private List<UnitState> GetSortList(SortOrder order , SortType type,List<UnitState> nowList){
		// Each branch passes a method group whose UnitState overload is chosen by the element type
		// of nowList, not the Unit overload of the same name.
		if(order==SortOrder.Asc){
			if(type == SortType.ID)
			{
				nowList.Sort(CompareID_Asc);
			}
			else if(type == SortType.Level)
			{
				nowList.Sort(CompareLevel_Asc);
			}
			else if(type == SortType.Rarity)
			{
				nowList.Sort(CompareRarity_Asc);
			}
			else if(type == SortType.Hp)
			{
				nowList.Sort(CompareHp_Asc);
				
			}
			else if(type == SortType.Cost)
			{
				nowList.Sort(CompareCost_Asc);
			}
			else if(type == SortType.Attack)
			{
				nowList.Sort(CompareAttack_Asc);
				
			}
			else if(type == SortType.Defense)
			{
				nowList.Sort(CompareDefense_Asc);
				
			}
			else if(type == SortType.MeleeResist)
			{
				nowList.Sort(CompareMeleeResist_Asc);
				
			}
			else if(type == SortType.RangeResist)
			{
				nowList.Sort(CompareRangeResist_Asc);
				
			}
			else if(type == SortType.AreaResist)
			{
				nowList.Sort(CompareAreaResist_Asc);
				
			}
			else if(type == SortType.Plain)
			{
				nowList.Sort(ComparePlain_Asc);
				
			}
			else if(type == SortType.Wasteland)
			{
				nowList.Sort(CompareWasteland_Asc);
				
			}
			else if(type == SortType.Desert)
			{
				nowList.Sort(CompareDesert_Asc);
				
			}
			else if(type == SortType.Water)
			{
				nowList.Sort(CompareWater_Asc);
				
			}
			else if(type == SortType.Bush)
			{
				nowList.Sort(CompareBush_Asc);
				
			}
			else if(type == SortType.Air)
			{
				nowList.Sort(CompareAir_Asc);
			}
			else if(type == SortType.GetOrder)
			{
				nowList.Sort(CompareGetOrder_Asc);
			}
			else if(type == SortType.Time)
			{
				// Time reuses the GetOrder comparer, so for own units a Time sort orders by
				// unit.id exactly as GetOrder does.
				nowList.Sort(CompareGetOrder_Asc);
			}
			else if(type == SortType.PossessionCount)
			{
				// PossessionCount relies on the counts CreateUnits filled in. Called on states
				// that were never counted, it would sort by whatever values those states hold.
				nowList.Sort(ComparePossession_Asc);
			}
			
		}else{
			// The descending branch mirrors the ascending one type for type. Time again maps to
			// the GetOrder comparer.
			if(type == SortType.ID)
			{
				nowList.Sort(CompareID_Desc);
			}
			else if(type == SortType.Level)
			{
				nowList.Sort(CompareLevel_Desc);
			}
			else if(type == SortType.Rarity)
			{
				nowList.Sort(CompareRarity_Desc);
			}
			else if(type == SortType.Hp)
			{
				nowList.Sort(CompareHp_Desc);
				
			}
			else if(type == SortType.Cost)
			{
				nowList.Sort(CompareCost_Desc);
			}
			else if(type == SortType.Attack)
			{
				nowList.Sort(CompareAttack_Desc);
				
			}
			else if(type == SortType.Defense)
			{
				nowList.Sort(CompareDefense_Desc);
				
			}
			else if(type == SortType.MeleeResist)
			{
				nowList.Sort(CompareMeleeResist_Desc);
				
			}
			else if(type == SortType.RangeResist)
			{
				nowList.Sort(CompareRangeResist_Desc);
				
			}
			else if(type == SortType.AreaResist)
			{
				nowList.Sort(CompareAreaResist_Desc);
				
			}
			else if(type == SortType.Plain)
			{
				nowList.Sort(ComparePlain_Desc);
				
			}
			else if(type == SortType.Wasteland)
			{
				nowList.Sort(CompareWasteland_Desc);
				
			}
			else if(type == SortType.Desert)
			{
				nowList.Sort(CompareDesert_Desc);
				
			}
			else if(type == SortType.Water)
			{
				nowList.Sort(CompareWater_Desc);
				
			}
			else if(type == SortType.Bush)
			{
				nowList.Sort(CompareBush_Desc);
				
			}
			else if(type == SortType.Air)
			{
				nowList.Sort(CompareAir_Desc);
			}
			else if(type == SortType.GetOrder)
			{
				nowList.Sort(CompareGetOrder_Desc);
			}
			else if(type == SortType.Time)
			{
				nowList.Sort(CompareGetOrder_Desc);
			}
			else if(type == SortType.PossessionCount)
			{
				nowList.Sort(ComparePossession_Desc);
			}
		}
		return nowList;

	}

	/// <summary>
	/// The key is the master row id, not unit.id. There is no tie-break, and List.Sort is not
	/// stable, so two units of the same master can come out in either relative order.
	/// </summary>
	static public int CompareID_Desc(Unit a,Unit b)
	{
		MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
		MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);

		// Subtracting a from b puts the larger id first. With a at id 3 and b at id 7 the result
		// is 4, which is positive, so b sorts before a.
		return (b_Param.id - a_Param.id);
	}
	static public int CompareID_Asc(Unit a,Unit b)
	{
		MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
		MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
		
		return a_Param.id - b_Param.id;
	}
	
	/// <summary>
	/// Ties on level fall back to ascending master id, even in this descending comparer. With both
	/// units at level 20 and master ids 105 and 101, the unit with master id 101 comes first.
	/// </summary>
	static public int CompareLevel_Desc(Unit a,Unit b)
	{
		if(b.level - a.level ==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		// With a at level 10 and b at level 12, the result is 2, so b comes first and higher
		// levels lead.
		return (b.level - a.level);
	}
	/// <summary>
	/// This is the ascending twin. Equal levels fall back to the same ascending master-id order the
	/// descending version uses.
	/// </summary>
	static public int CompareLevel_Asc(Unit a,Unit b)
	{
		if(a.level - b.level ==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		return a.level - b.level ;
	}

	/// <summary>
	/// The master rows are fetched up front here because rarity lives on the master row, so both
	/// the key and the tie-break reuse one lookup per side.
	/// </summary>
	static public int CompareRarity_Desc(Unit a,Unit b)
	{
		MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
		MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);

		// Equal rarity falls back to ascending master id. Two units sharing a master therefore
		// still tie, and their order is left to the unstable sort.
		if(b_Param.rarity - a_Param.rarity ==0){
			return a_Param.id - b_Param.id;
		}

		return (b_Param.rarity - a_Param.rarity);
	}
	static public int CompareRarity_Asc(Unit a,Unit b)
	{
		MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
		MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
		
		if(a_Param.rarity - b_Param.rarity ==0){
			
			return a_Param.id - b_Param.id;
		}
		return a_Param.rarity - b_Param.rarity ;
	}

	/// <summary>
	/// UnitManager.GetCost is called twice per side when costs differ, once for the test and once
	/// for the return, so any work inside it is repeated per comparison.
	/// </summary>
	static public int CompareCost_Desc(Unit a,Unit b)
	{
		if(UnitManager.GetCost(b) - UnitManager.GetCost(a)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		
		return (UnitManager.GetCost(b) - UnitManager.GetCost(a));
	}
	/// <summary>
	/// This is the ascending cost twin, with the same ascending master-id fallback on ties.
	/// </summary>
	static public int CompareCost_Asc(Unit a,Unit b)
	{
		if(UnitManager.GetCost(a) - UnitManager.GetCost(b)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		
		return UnitManager.GetCost(a) - UnitManager.GetCost(b);
	}

	/// <summary>
	/// Hp is read straight from the unit's hp field rather than computed through UnitManager,
	/// unlike cost, attack, defense and the resist values.
	/// </summary>
	static public int CompareHp_Desc(Unit a,Unit b)
	{
		if(b.hp - a.hp==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}

		return (b.hp - a.hp);
	}
	static public int CompareHp_Asc(Unit a,Unit b)
	{
		if(a.hp - b.hp==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}

		return a.hp - b.hp;
	}
	
	/// <summary>
	/// The attack key comes from UnitManager.GetAttack on the whole Unit. Higher attack leads, and
	/// ties go to the lower master id.
	/// </summary>
	static public int CompareAttack_Desc(Unit a,Unit b)
	{
		if(UnitManager.GetAttack(b) - UnitManager.GetAttack(a)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetAttack(b) - UnitManager.GetAttack(a));
	}
	/// <summary>
	/// This is the ascending attack twin. The lower value leads, with the same master-id tie-break.
	/// </summary>
	static public int CompareAttack_Asc(Unit a,Unit b)
	{
		if(UnitManager.GetAttack(a) - UnitManager.GetAttack(b)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetAttack(a) - UnitManager.GetAttack(b));
	}
	/// <summary>
	/// The defense pair follows the same pattern with UnitManager.GetDefense as the key.
	/// </summary>
	static public int CompareDefense_Desc(Unit a,Unit b)
	{
		if(UnitManager.GetDefense(b) - UnitManager.GetDefense(a)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetDefense(b) - UnitManager.GetDefense(a));
	}
	static public int CompareDefense_Asc(Unit a,Unit b)
	{
		if(UnitManager.GetDefense(a) - UnitManager.GetDefense(b)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetDefense(a) - UnitManager.GetDefense(b));
	}
	/// <summary>
	/// The melee, range and area resist pairs below differ only in which UnitManager getter
	/// supplies the key. Each pair falls back to ascending master id on ties.
	/// </summary>
	static public int CompareMeleeResist_Desc(Unit a,Unit b)
	{
		if(UnitManager.GetMeleeResist(b) - UnitManager.GetMeleeResist(a)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetMeleeResist(b) - UnitManager.GetMeleeResist(a));
	}
	static public int CompareMeleeResist_Asc(Unit a,Unit b)
	{
		if(UnitManager.GetMeleeResist(a) - UnitManager.GetMeleeResist(b)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetMeleeResist(a) - UnitManager.GetMeleeResist(b));
	}
	static public int CompareRangeResist_Desc(Unit a,Unit b)
	{
		if(UnitManager.GetRangeResist(b) - UnitManager.GetRangeResist(a)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetRangeResist(b) - UnitManager.GetRangeResist(a));
	}
	static public int CompareRangeResist_Asc(Unit a,Unit b)
	{
		if(UnitManager.GetRangeResist(a) - UnitManager.GetRangeResist(b)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetRangeResist(a) - UnitManager.GetRangeResist(b));
	}
	static public int CompareAreaResist_Desc(Unit a,Unit b)
	{
		if(UnitManager.GetAreaResist(b) - UnitManager.GetAreaResist(a)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetAreaResist(b) - UnitManager.GetAreaResist(a));
	}
	static public int CompareAreaResist_Asc(Unit a,Unit b)
	{
		if(UnitManager.GetAreaResist(a) - UnitManager.GetAreaResist(b)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetAreaResist(a) - UnitManager.GetAreaResist(b));
	}
	/// <summary>
	/// The terrain pairs for Plain, Wasteland, Desert, Water, Bush and Air repeat the same two-step
	/// pattern. Each getter is called once or twice per side per comparison.
	/// </summary>
	static public int ComparePlain_Desc(Unit a,Unit b)
	{
		if(UnitManager.GetPlain(b) - UnitManager.GetPlain(a)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetPlain(b) - UnitManager.GetPlain(a));
	}
	static public int ComparePlain_Asc(Unit a,Unit b)
	{
		if(UnitManager.GetPlain(a) - UnitManager.GetPlain(b)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetPlain(a) - UnitManager.GetPlain(b));
	}
	static public int CompareWasteland_Desc(Unit a,Unit b)
	{
		if(UnitManager.GetWasteland(b) - UnitManager.GetWasteland(a)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		// This return drops the parentheses the neighbouring comparers use. The value is the same:
		// b minus a, so the larger value comes first.
		return UnitManager.GetWasteland(b) - UnitManager.GetWasteland(a);
	}
	static public int CompareWasteland_Asc(Unit a,Unit b)
	{
		if(UnitManager.GetWasteland(a) - UnitManager.GetWasteland(b)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return UnitManager.GetWasteland(a) - UnitManager.GetWasteland(b);
	}
	static public int CompareDesert_Desc(Unit a,Unit b)
	{
		if(UnitManager.GetDesert(b) - UnitManager.GetDesert(a)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetDesert(b) - UnitManager.GetDesert(a));
	}
	static public int CompareDesert_Asc(Unit a,Unit b)
	{
		if(UnitManager.GetDesert(a) - UnitManager.GetDesert(b)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetDesert(a) - UnitManager.GetDesert(b));
	}
	static public int CompareWater_Desc(Unit a,Unit b)
	{
		if(UnitManager.GetWater(b) - UnitManager.GetWater(a)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetWater(b) - UnitManager.GetWater(a));
	}
	static public int CompareWater_Asc(Unit a,Unit b)
	{
		if(UnitManager.GetWater(a) - UnitManager.GetWater(b)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetWater(a) - UnitManager.GetWater(b));
	}
	static public int CompareBush_Desc(Unit a,Unit b)
	{
		if(UnitManager.GetBush(b) - UnitManager.GetBush(a)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return UnitManager.GetBush(b) - UnitManager.GetBush(a);
	}
	static public int CompareBush_Asc(Unit a,Unit b)
	{
		if(UnitManager.GetBush(a) - UnitManager.GetBush(b)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return UnitManager.GetBush(a) - UnitManager.GetBush(b);
	}
	static public int CompareAir_Desc(Unit a,Unit b)
	{
		if(UnitManager.GetAir(b) - UnitManager.GetAir(a)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetAir(b) - UnitManager.GetAir(a));
	}
	static public int CompareAir_Asc(Unit a,Unit b)
	{
		if(UnitManager.GetAir(a) - UnitManager.GetAir(b)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetAir(a) - UnitManager.GetAir(b));
	}
	/// <summary>
	/// This orders by the unit's own id rather than its master id, and the difference is narrowed
	/// to int. With ids 40 and 15 the result is -25 for (a=40, b=15), so the unit with id 15 sorts
	/// after the one with id 40.
	/// </summary>
	static public int CompareGetOrder_Desc(Unit a,Unit b)
	{
		return((int) (b.id - a.id));
	}
	/// <summary>
	/// Ascending by unit.id, with no tie-break. This is the Unit-typed comparer, so GetSortList,
	/// which sorts UnitStates, does not use it.
	/// </summary>
	static public int CompareGetOrder_Asc(Unit a,Unit b)
	{
		return((int) (a.id - b.id));
	}



	/// <summary>
	/// The UnitState overloads below mirror the Unit comparers one for one by reading through the
	/// unit field. These are the ones GetSortList binds, because nowList holds UnitState.
	/// </summary>
	static public int CompareID_Desc(UnitState a,UnitState b)
	{
		MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
		MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
		
		return (b_Param.id - a_Param.id);
	}
	static public int CompareID_Asc(UnitState a,UnitState b)
	{
		MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
		MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
		
		return a_Param.id - b_Param.id;
	}
	
	/// <summary>
	/// Same rule as the Unit version: descending level, with ascending master id on equal levels.
	/// </summary>
	static public int CompareLevel_Desc(UnitState a,UnitState b)
	{
		if(b.unit.level - a.unit.level ==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (b.unit.level - a.unit.level);
	}
	static public int CompareLevel_Asc(UnitState a,UnitState b)
	{
		if(a.unit.level - b.unit.level ==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		return a.unit.level - b.unit.level ;
	}
	
	/// <summary>
	/// Same as the Unit rarity comparer: descending rarity, ties by ascending master id, one lookup
	/// per side.
	/// </summary>
	static public int CompareRarity_Desc(UnitState a,UnitState b)
	{
		MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
		MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
		
		if(b_Param.rarity - a_Param.rarity ==0){
			return a_Param.id - b_Param.id;
		}
		
		return (b_Param.rarity - a_Param.rarity);
	}
	static public int CompareRarity_Asc(UnitState a,UnitState b)
	{
		MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
		MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
		
		if(a_Param.rarity - b_Param.rarity ==0){
			
			return a_Param.id - b_Param.id;
		}
		return a_Param.rarity - b_Param.rarity ;
	}
	
	/// <summary>
	/// This reads cost from the wrapped unit, so it has the same double GetCost call per side as
	/// the Unit overload.
	/// </summary>
	static public int CompareCost_Desc(UnitState a,UnitState b)
	{
		if(UnitManager.GetCost(b.unit) - UnitManager.GetCost(a.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		
		return (UnitManager.GetCost(b.unit) - UnitManager.GetCost(a.unit));
	}
	static public int CompareCost_Asc(UnitState a,UnitState b)
	{
		if(UnitManager.GetCost(a.unit) - UnitManager.GetCost(b.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		
		return UnitManager.GetCost(a.unit) - UnitManager.GetCost(b.unit);
	}
	
	/// <summary>
	/// The wrapped unit's hp field is the key, with ascending master id on ties.
	/// </summary>
	static public int CompareHp_Desc(UnitState a,UnitState b)
	{
		if(b.unit.hp - a.unit.hp==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (b.unit.hp - a.unit.hp);
	}
	static public int CompareHp_Asc(UnitState a,UnitState b)
	{
		if(a.unit.hp - b.unit.hp==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return a.unit.hp - b.unit.hp;
	}
	
	/// <summary>
	/// The attack and defense UnitState pairs pass the wrapped unit to the same UnitManager getters
	/// as their Unit twins.
	/// </summary>
	static public int CompareAttack_Desc(UnitState a,UnitState b)
	{
		if(UnitManager.GetAttack(b.unit) - UnitManager.GetAttack(a.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetAttack(b.unit) - UnitManager.GetAttack(a.unit));
	}
	static public int CompareAttack_Asc(UnitState a,UnitState b)
	{
		if(UnitManager.GetAttack(a.unit) - UnitManager.GetAttack(b.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetAttack(a.unit) - UnitManager.GetAttack(b.unit));
	}
	static public int CompareDefense_Desc(UnitState a,UnitState b)
	{
		if(UnitManager.GetDefense(b.unit) - UnitManager.GetDefense(a.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetDefense(b.unit) - UnitManager.GetDefense(a.unit));
	}
	static public int CompareDefense_Asc(UnitState a,UnitState b)
	{
		if(UnitManager.GetDefense(a.unit) - UnitManager.GetDefense(b.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetDefense(a.unit) - UnitManager.GetDefense(b.unit));
	}
	/// <summary>
	/// Each resist and terrain UnitState pair from here down only swaps the getter. The tie rule
	/// stays ascending master id.
	/// </summary>
	static public int CompareMeleeResist_Desc(UnitState a,UnitState b)
	{
		if(UnitManager.GetMeleeResist(b.unit) - UnitManager.GetMeleeResist(a.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetMeleeResist(b.unit) - UnitManager.GetMeleeResist(a.unit));
	}
	static public int CompareMeleeResist_Asc(UnitState a,UnitState b)
	{
		if(UnitManager.GetMeleeResist(a.unit) - UnitManager.GetMeleeResist(b.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetMeleeResist(a.unit) - UnitManager.GetMeleeResist(b.unit));
	}
	static public int CompareRangeResist_Desc(UnitState a,UnitState b)
	{
		if(UnitManager.GetRangeResist(b.unit) - UnitManager.GetRangeResist(a.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetRangeResist(b.unit) - UnitManager.GetRangeResist(a.unit));
	}
	static public int CompareRangeResist_Asc(UnitState a,UnitState b)
	{
		if(UnitManager.GetRangeResist(a.unit) - UnitManager.GetRangeResist(b.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetRangeResist(a.unit) - UnitManager.GetRangeResist(b.unit));
	}
	static public int CompareAreaResist_Desc(UnitState a,UnitState b)
	{
		if(UnitManager.GetAreaResist(b.unit) - UnitManager.GetAreaResist(a.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetAreaResist(b.unit) - UnitManager.GetAreaResist(a.unit));
	}
	static public int CompareAreaResist_Asc(UnitState a,UnitState b)
	{
		if(UnitManager.GetAreaResist(a.unit) - UnitManager.GetAreaResist(b.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetAreaResist(a.unit) - UnitManager.GetAreaResist(b.unit));
	}
	static public int ComparePlain_Desc(UnitState a,UnitState b)
	{
		if(UnitManager.GetPlain(b.unit) - UnitManager.GetPlain(a.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetPlain(b.unit) - UnitManager.GetPlain(a.unit));
	}
	static public int ComparePlain_Asc(UnitState a,UnitState b)
	{
		if(UnitManager.GetPlain(a.unit) - UnitManager.GetPlain(b.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetPlain(a.unit) - UnitManager.GetPlain(b.unit));
	}
	static public int CompareWasteland_Desc(UnitState a,UnitState b)
	{
		if(UnitManager.GetWasteland(b.unit) - UnitManager.GetWasteland(a.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return UnitManager.GetWasteland(b.unit) - UnitManager.GetWasteland(a.unit);
	}
	static public int CompareWasteland_Asc(UnitState a,UnitState b)
	{
		if(UnitManager.GetWasteland(a.unit) - UnitManager.GetWasteland(b.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return UnitManager.GetWasteland(a.unit) - UnitManager.GetWasteland(b.unit);
	}
	static public int CompareDesert_Desc(UnitState a,UnitState b)
	{
		if(UnitManager.GetDesert(b.unit) - UnitManager.GetDesert(a.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetDesert(b.unit) - UnitManager.GetDesert(a.unit));
	}
	static public int CompareDesert_Asc(UnitState a,UnitState b)
	{
		if(UnitManager.GetDesert(a.unit) - UnitManager.GetDesert(b.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetDesert(a.unit) - UnitManager.GetDesert(b.unit));
	}
	static public int CompareWater_Desc(UnitState a,UnitState b)
	{
		if(UnitManager.GetWater(b.unit) - UnitManager.GetWater(a.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetWater(b.unit) - UnitManager.GetWater(a.unit));
	}
	static public int CompareWater_Asc(UnitState a,UnitState b)
	{
		if(UnitManager.GetWater(a.unit) - UnitManager.GetWater(b.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetWater(a.unit) - UnitManager.GetWater(b.unit));
	}
	static public int CompareBush_Desc(UnitState a,UnitState b)
	{
		if(UnitManager.GetBush(b.unit) - UnitManager.GetBush(a.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return UnitManager.GetBush(b.unit) - UnitManager.GetBush(a.unit);
	}
	static public int CompareBush_Asc(UnitState a,UnitState b)
	{
		if(UnitManager.GetBush(a.unit) - UnitManager.GetBush(b.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return UnitManager.GetBush(a.unit) - UnitManager.GetBush(b.unit);
	}
	static public int CompareAir_Desc(UnitState a,UnitState b)
	{
		if(UnitManager.GetAir(b.unit) - UnitManager.GetAir(a.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetAir(b.unit) - UnitManager.GetAir(a.unit));
	}
	static public int CompareAir_Asc(UnitState a,UnitState b)
	{
		if(UnitManager.GetAir(a.unit) - UnitManager.GetAir(b.unit)==0){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		
		return (UnitManager.GetAir(a.unit) - UnitManager.GetAir(b.unit));
	}
	/// <summary>
	/// Descending by the wrapped unit.id. Both the GetOrder and the Time sort types end up here in
	/// the descending branch.
	/// </summary>
	static public int CompareGetOrder_Desc(UnitState a,UnitState b)
	{
		return((int) (b.unit.id - a.unit.id));
	}
	/// <summary>
	/// Ascending by the wrapped unit.id, used for the GetOrder and Time sort types when the order
	/// is Asc.
	/// </summary>
	static public int CompareGetOrder_Asc(UnitState a,UnitState b)
	{
		return((int) (a.unit.id - b.unit.id));
	}
	/// <summary>
	/// This sorts by the counts CreateUnits filled in. With counts of 3 and 1, the result is 3 - 1
	/// = 2 for (a=1, b=3), so the entry counted 3 comes first.
	/// </summary>
	static public int ComparePossession_Desc(UnitState a,UnitState b)
	{
		// Equal counts fall back to ascending master id. Entries with the same master and party
		// share both keys, so their relative order is left to the unstable sort.
		if(b.PossessionCount ==a.PossessionCount){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		return (b.PossessionCount - a.PossessionCount);
	}
	/// <summary>
	/// This is the ascending twin. The lowest count leads, so single, unduplicated entries come
	/// before grouped ones.
	/// </summary>
	static public int ComparePossession_Asc(UnitState a,UnitState b)
	{
		if(a.PossessionCount ==b.PossessionCount){
			MstUnit.Param a_Param = MstUnit.instance.Search(a.unit.mst_id);
			MstUnit.Param b_Param = MstUnit.instance.Search(b.unit.mst_id);
			return a_Param.id - b_Param.id;
		}
		return (a.PossessionCount - b.PossessionCount);
	}

	// ---------------
	// - friendQuest -
	// ---------------
	static public List<FriendQuest> CreateFriendQuestList(List<FriendQuest> _friendList, SortMaskUnit mask, SortOrder order, SortType type)
	{
		// Unlike CreateUnits, this works on a caller-supplied list and only looks at each entry's
		// leader_unit. The input list is not modified, though the returned list holds the same
		// FriendQuest references.
		Debug.Log("CreateFriendQuestList : mask: " + mask + " type: " + type + " order: " + order);

		// マスクで絞り込み
		List<FriendQuest> filteredList = new List<FriendQuest>();
		// Each entry is judged by its leader unit's master row alone. Summon, fairy and material
		// types get no special handling on this path.
		foreach(FriendQuest friendUnit in _friendList)
		{
			// 友達のprotectが1以上になることはないので，無条件でfalse扱いで問題無し
			MstUnit.Param unitParam = MstUnit.instance.Search(friendUnit.leader_unit.mst_id);

			// Entries whose leader has no master row are logged and dropped, as CreateUnits does
			// for own units.
			if(unitParam == null)
			{
				Debug.LogError("ID["+friendUnit.leader_unit.mst_id+" ]のユニット情報がありません");
				continue;
			}

			// With no mask bits set, every entry with a master row is kept.
			if(mask == SortMaskUnit.None){
				filteredList.Add(friendUnit);
				continue;
			}
			// This is an exact equality test, not a bit test. Favorite alone keeps everything,
			// while Favorite combined with weapon bits falls through to the weapon tests below.
			if(mask == SortMaskUnit.Favorite)
			{
				filteredList.Add(friendUnit);
				continue;
			}

			// As in CreateUnits, the first weapon bit that is set and matches adds the entry once
			// and continues. A mask carrying only bits not tested here, such as Summon alone,
			// keeps nothing.
			if((mask & SortMaskUnit.Sword) != 0)
			{
				if(unitParam.weaponType == WeaponType.Sword)
				{
					filteredList.Add(friendUnit);
					continue;
				}
			}
			if((mask & SortMaskUnit.LargeSword) != 0)
			{
				if(unitParam.weaponType == WeaponType.LargeSword)
				{
					filteredList.Add(friendUnit);
					continue;
				}
			}
			if((mask & SortMaskUnit.Knife) != 0)
			{
				if(unitParam.weaponType == WeaponType.Knife)
				{
					filteredList.Add(friendUnit);
					continue;
				}
			}
			if((mask & SortMaskUnit.Club) != 0)
			{
				if(unitParam.weaponType == WeaponType.Club)
				{
					filteredList.Add(friendUnit);
					continue;
				}
			}
			if((mask & SortMaskUnit.Spear) != 0)
			{
				if(unitParam.weaponType == WeaponType.Spear)
				{
					filteredList.Add(friendUnit);
					continue;
				}
			}
			if((mask & SortMaskUnit.Bow) != 0)
			{
				if(unitParam.weaponType == WeaponType.Bow)
				{
					filteredList.Add(friendUnit);
					continue;
				}
			}
			if((mask & SortMaskUnit.Wand) != 0)
			{
				if(unitParam.weaponType == WeaponType.Wand)
				{
					filteredList.Add(friendUnit);
					continue;
				}
			}
			if((mask & SortMaskUnit.LongBow) != 0)
			{
				if(unitParam.weaponType == WeaponType.LongBow)
				{
					filteredList.Add(friendUnit);
					continue;
				};
			}
		}

		// マスクがかかっているユニットのソートを実行
		filteredList = SortFriendList(filteredList, mask, order, type);

		// filteredList now refers to the new list SortFriendList returned. That method re-applies
		// the same filter to entries that already passed it, so the logged count is the filtered
		// and sorted total.
		Debug.Log("CreateUnits Finish ListCount:" + filteredList.Count);
		return filteredList;
	}

	/// <summary>
	/// This can be called directly on an unfiltered list. It repeats the filter above, then sorts
	/// its own new list with a Friend_ comparer chosen by order and type. Any order other than Asc
	/// sorts descending.
	/// </summary>
	static public List<FriendQuest> SortFriendList(List<FriendQuest> _friendList, SortMaskUnit mask, SortOrder order, SortType type)
	{
		Debug.Log("SortFriendList | mask: " + mask + " type: " + type + " order: " + order);

		// マスクで絞り込み
		List<FriendQuest> filteredList = new List<FriendQuest>();
		// The filter rules here match CreateFriendQuestList line for line, so an entry kept there
		// is kept here as well.
		foreach(FriendQuest friendUnit in _friendList)
		{
			// 友達のprotectが1以上になることはないので，無条件でfalse扱いで問題無し
			MstUnit.Param unitParam = MstUnit.instance.Search(friendUnit.leader_unit.mst_id);

			if(unitParam == null)
			{
				Debug.LogError("ID["+friendUnit.leader_unit.mst_id+" ]のユニット情報がありません");
				continue;
			}

			if(mask == SortMaskUnit.None){
				filteredList.Add(friendUnit);
				continue;
			}
			// As above, this is an exact match on Favorite, so combined masks go on to the weapon
			// tests.
			if(mask == SortMaskUnit.Favorite)
			{
				filteredList.Add(friendUnit);
				continue;
			}

			if((mask & SortMaskUnit.Sword) != 0)
			{
				if(unitParam.weaponType == WeaponType.Sword)
				{
					filteredList.Add(friendUnit);
					continue;
				}
			}
			if((mask & SortMaskUnit.LargeSword) != 0)
			{
				if(unitParam.weaponType == WeaponType.LargeSword)
				{
					filteredList.Add(friendUnit);
					continue;
				}
			}
			if((mask & SortMaskUnit.Knife) != 0)
			{
				if(unitParam.weaponType == WeaponType.Knife)
				{
					filteredList.Add(friendUnit);
					continue;
				}
			}
			if((mask & SortMaskUnit.Club) != 0)
			{
				if(unitParam.weaponType == WeaponType.Club)
				{
					filteredList.Add(friendUnit);
					continue;
				}
			}
			if((mask & SortMaskUnit.Spear) != 0)
			{
				if(unitParam.weaponType == WeaponType.Spear)
				{
					filteredList.Add(friendUnit);
					continue;
				}
			}
			if((mask & SortMaskUnit.Bow) != 0)
			{
				if(unitParam.weaponType == WeaponType.Bow)
				{
					filteredList.Add(friendUnit);
					continue;
				}
			}
			if((mask & SortMaskUnit.Wand) != 0)
			{
				if(unitParam.weaponType == WeaponType.Wand)
				{
					filteredList.Add(friendUnit);
					continue;
				}
			}
			if((mask & SortMaskUnit.LongBow) != 0)
			{
				if(unitParam.weaponType == WeaponType.LongBow)
				{
					filteredList.Add(friendUnit);
					continue;
				};
			}
		}


		// A type with no branch, PossessionCount included, leaves filteredList in filter order,
		// which follows the order of the input list.
		if(order == SortOrder.Asc)
		{
			if(type == SortType.ID)
			{
				filteredList.Sort(Friend_CompareID_Asc);
			}
			else if(type == SortType.Level)
			{
				filteredList.Sort(Friend_CompareLevel_Asc);
			}
			else if(type == SortType.Rarity)
			{
				filteredList.Sort(Friend_CompareRarity_Asc);
			}
			else if(type == SortType.Hp)
			{
				filteredList.Sort(Friend_CompareHp_Asc);
			}
			else if(type == SortType.Cost)
			{
				filteredList.Sort(Friend_CompareCost_Asc);
			}
			else if(type == SortType.Attack)
			{
				filteredList.Sort(Friend_CompareAttack_Asc);
			}
			else if(type == SortType.Defense)
			{
				filteredList.Sort(Friend_CompareDefense_Asc);
			}
			else if(type == SortType.MeleeResist)
			{
				filteredList.Sort(Friend_CompareMeleeResist_Asc);
			}
			else if(type == SortType.RangeResist)
			{
				filteredList.Sort(Friend_CompareRangeResist_Asc);
			}
			else if(type == SortType.AreaResist)
			{
				filteredList.Sort(Friend_CompareAreaResist_Asc);
			}
			else if(type == SortType.Plain)
			{
				filteredList.Sort(Friend_ComparePlain_Asc);
			}
			else if(type == SortType.Wasteland)
			{
				filteredList.Sort(Friend_CompareWasteland_Asc);
			}
			else if(type == SortType.Desert)
			{
				filteredList.Sort(Friend_CompareDesert_Asc);
			}
			else if(type == SortType.Water)
			{
				filteredList.Sort(Friend_CompareWater_Asc);
			}
			else if(type == SortType.Bush)
			{
				filteredList.Sort(Friend_CompareBush_Asc);
			}
			else if(type == SortType.Air)
			{
				filteredList.Sort(Friend_CompareAir_Asc);
			}
			else if(type == SortType.GetOrder)
			{
				filteredList.Sort(Friend_CompareGetOrder_Asc);
			}
			else if(type == SortType.Time)
			{
				// For friends, Time sorts by elapsed time since logged_in_at. Own units instead
				// sort Time by unit id.
				filteredList.Sort(Friend_CompareLoginDay_Asc);
			}
		}
		else
		{
			// The descending branch mirrors the ascending one, including the login-time mapping
			// for Time.
			if(type == SortType.ID)
			{
				filteredList.Sort(Friend_CompareID_Desc);
			}
			else if(type == SortType.Level)
			{
				filteredList.Sort(Friend_CompareLevel_Desc);
			}
			else if(type == SortType.Rarity)
			{
				filteredList.Sort(Friend_CompareRarity_Desc);
			}
			else if(type == SortType.Hp)
			{
				filteredList.Sort(Friend_CompareHp_Desc);
			}
			else if(type == SortType.Cost)
			{
				filteredList.Sort(Friend_CompareCost_Desc);
			}
			else if(type == SortType.Attack)
			{
				filteredList.Sort(Friend_CompareAttack_Desc);
			}
			else if(type == SortType.Defense)
			{
				filteredList.Sort(Friend_CompareDefense_Desc);
			}
			else if(type == SortType.MeleeResist)
			{
				filteredList.Sort(Friend_CompareMeleeResist_Desc);
			}
			else if(type == SortType.RangeResist)
			{
				filteredList.Sort(Friend_CompareRangeResist_Desc);
			}
			else if(type == SortType.AreaResist)
			{
				filteredList.Sort(Friend_CompareAreaResist_Desc);
			}
			else if(type == SortType.Plain)
			{
				filteredList.Sort(Friend_ComparePlain_Desc);
			}
			else if(type == SortType.Wasteland)
			{
				filteredList.Sort(Friend_CompareWasteland_Desc);
			}
			else if(type == SortType.Desert)
			{
				filteredList.Sort(Friend_CompareDesert_Desc);
			}
			else if(type == SortType.Water)
			{
				filteredList.Sort(Friend_CompareWater_Desc);
			}
			else if(type == SortType.Bush)
			{
				filteredList.Sort(Friend_CompareBush_Desc);
			}
			else if(type == SortType.Air)
			{
				filteredList.Sort(Friend_CompareAir_Desc);
			}
			else if(type == SortType.GetOrder)
			{
				filteredList.Sort(Friend_CompareGetOrder_Desc);
			}
			else if(type == SortType.Time)
			{
				filteredList.Sort(Friend_CompareLoginDay_Desc);
			}
		}

		return filteredList;
	}

	// grid整列用のメソッド
	static public int Friend_CompareID_Desc(FriendQuest a,FriendQuest b)
	{
		// Every Friend_ comparer gets its keys from GetFriendQuestSortData and just subtracts
		// them, with no tie-break. Equal keys leave the order to the unstable sort, unlike the
		// master-id fallback on own units.
		int aId = GetFriendQuestSortData(SortType.ID, a);
		int bId = GetFriendQuestSortData(SortType.ID, b);

		// Here the ID key is the FriendQuest's own id, not the leader's master id. With ids 9 and
		// 4, the result is -5 for (a=9, b=4), so 9 sorts before 4.
		return (bId - aId);
	}
	static public int Friend_CompareID_Asc(FriendQuest a,FriendQuest b)
	{
		int aId = GetFriendQuestSortData(SortType.ID, a);
		int bId = GetFriendQuestSortData(SortType.ID, b);

		return (aId - bId);
	}
	/// <summary>
	/// The level key is the leader's level field, read directly with no master lookup.
	/// </summary>
	static public int Friend_CompareLevel_Desc(FriendQuest a,FriendQuest b)
	{
		int aLevel = GetFriendQuestSortData(SortType.Level, a);
		int bLevel = GetFriendQuestSortData(SortType.Level, b);

		return (bLevel - aLevel);
	}
	static public int Friend_CompareLevel_Asc(FriendQuest a,FriendQuest b)
	{
		int aLevel = GetFriendQuestSortData(SortType.Level, a);
		int bLevel = GetFriendQuestSortData(SortType.Level, b);

		return (aLevel - bLevel);
	}
	/// <summary>
	/// The rarity key comes from the leader's master row. Under SortFriendList the filter has
	/// already dropped leaders without one, so the row is present.
	/// </summary>
	static public int Friend_CompareRarity_Desc(FriendQuest a,FriendQuest b)
	{
		int aRarity = GetFriendQuestSortData(SortType.Rarity, a);
		int bRarity = GetFriendQuestSortData(SortType.Rarity, b);

		return (bRarity - aRarity);
	}
	static public int Friend_CompareRarity_Asc(FriendQuest a,FriendQuest b)
	{
		int aRarity = GetFriendQuestSortData(SortType.Rarity, a);
		int bRarity = GetFriendQuestSortData(SortType.Rarity, b);

		return (aRarity - bRarity);
	}
	/// <summary>
	/// The cost key is 0 for entries whose friend_flag is 1. In ascending order they sort together
	/// with any other entry of cost 0.
	/// </summary>
	static public int Friend_CompareCost_Desc(FriendQuest a,FriendQuest b)
	{
		int aCost = GetFriendQuestSortData(SortType.Cost, a);
		int bCost = GetFriendQuestSortData(SortType.Cost, b);

		return (bCost - aCost);
	}
	static public int Friend_CompareCost_Asc(FriendQuest a,FriendQuest b)
	{
		int aCost = GetFriendQuestSortData(SortType.Cost, a);
		int bCost = GetFriendQuestSortData(SortType.Cost, b);

		return (aCost - bCost);
	}
	/// <summary>
	/// The Hp key is computed from the leader's master id and level only. The leader's weapon and
	/// cloths do not affect it.
	/// </summary>
	static public int Friend_CompareHp_Desc(FriendQuest a,FriendQuest b)
	{
		int aHp = GetFriendQuestSortData(SortType.Hp, a);
		int bHp = GetFriendQuestSortData(SortType.Hp, b);

		return (bHp - aHp);
	}
	static public int Friend_CompareHp_Asc(FriendQuest a,FriendQuest b)
	{
		int aHp = GetFriendQuestSortData(SortType.Hp, a);
		int bHp = GetFriendQuestSortData(SortType.Hp, b);

		return (aHp - bHp);
	}
	/// <summary>
	/// The attack key includes the leader's weapon id and level and the rebuilt Cloth list.
	/// </summary>
	static public int Friend_CompareAttack_Desc(FriendQuest a,FriendQuest b)
	{
		int aAttack = GetFriendQuestSortData(SortType.Attack, a);
		int bAttack = GetFriendQuestSortData(SortType.Attack, b);

		return (bAttack - aAttack);
	}
	static public int Friend_CompareAttack_Asc(FriendQuest a,FriendQuest b)
	{
		int aAttack = GetFriendQuestSortData(SortType.Attack, a);
		int bAttack = GetFriendQuestSortData(SortType.Attack, b);

		return (aAttack - bAttack);
	}
	/// <summary>
	/// The defense key passes the weapon id and Cloth list but no weapon level.
	/// </summary>
	static public int Friend_CompareDefense_Desc(FriendQuest a,FriendQuest b)
	{
		int aDefense = GetFriendQuestSortData(SortType.Defense, a);
		int bDefense = GetFriendQuestSortData(SortType.Defense, b);

		return (bDefense - aDefense);
	}
	static public int Friend_CompareDefense_Asc(FriendQuest a,FriendQuest b)
	{
		int aDefense = GetFriendQuestSortData(SortType.Defense, a);
		int bDefense = GetFriendQuestSortData(SortType.Defense, b);

		return (aDefense - bDefense);
	}
	/// <summary>
	/// The melee, range and area resist keys use the leader's master id and cloth ids only; the
	/// weapon plays no part.
	/// </summary>
	static public int Friend_CompareMeleeResist_Desc(FriendQuest a,FriendQuest b)
	{
		int aMeleeResistDamageRatio = GetFriendQuestSortData(SortType.MeleeResist, a);
		int bMeleeResistDamageRatio = GetFriendQuestSortData(SortType.MeleeResist, b);

		return (bMeleeResistDamageRatio - aMeleeResistDamageRatio);
	}
	static public int Friend_CompareMeleeResist_Asc(FriendQuest a,FriendQuest b)
	{
		int aMeleeResistDamageRatio = GetFriendQuestSortData(SortType.MeleeResist, a);
		int bMeleeResistDamageRatio = GetFriendQuestSortData(SortType.MeleeResist, b);

		return (aMeleeResistDamageRatio - bMeleeResistDamageRatio);
	}
	static public int Friend_CompareRangeResist_Desc(FriendQuest a,FriendQuest b)
	{
		int aRangeResistDamageRatio = GetFriendQuestSortData(SortType.RangeResist, a);
		int bRangeResistDamageRatio = GetFriendQuestSortData(SortType.RangeResist, b);

		return (bRangeResistDamageRatio - aRangeResistDamageRatio);
	}
	static public int Friend_CompareRangeResist_Asc(FriendQuest a,FriendQuest b)
	{
		int aRangeResistDamageRatio = GetFriendQuestSortData(SortType.RangeResist, a);
		int bRangeResistDamageRatio = GetFriendQuestSortData(SortType.RangeResist, b);

		return (aRangeResistDamageRatio - bRangeResistDamageRatio);
	}
	static public int Friend_CompareAreaResist_Desc(FriendQuest a,FriendQuest b)
	{
		int aAreaResistDamageRatio = GetFriendQuestSortData(SortType.AreaResist, a);
		int bAreaResistDamageRatio = GetFriendQuestSortData(SortType.AreaResist, b);

		return (bAreaResistDamageRatio - aAreaResistDamageRatio);
	}
	static public int Friend_CompareAreaResist_Asc(FriendQuest a,FriendQuest b)
	{
		int aAreaResistDamageRatio = GetFriendQuestSortData(SortType.AreaResist, a);
		int bAreaResistDamageRatio = GetFriendQuestSortData(SortType.AreaResist, b);

		return (aAreaResistDamageRatio - bAreaResistDamageRatio);
	}
	/// <summary>
	/// The terrain keys from here to Air use the master id, the weapon id and the cloth ids, with
	/// no levels.
	/// </summary>
	static public int Friend_ComparePlain_Desc(FriendQuest a,FriendQuest b)
	{
		int aPlainResistDamageRatio = GetFriendQuestSortData(SortType.Plain, a);
		int bPlainResistDamageRatio = GetFriendQuestSortData(SortType.Plain, b);

		return (bPlainResistDamageRatio - aPlainResistDamageRatio);
	}
	static public int Friend_ComparePlain_Asc(FriendQuest a,FriendQuest b)
	{
		int aPlainResistDamageRatio = GetFriendQuestSortData(SortType.Plain, a);
		int bPlainResistDamageRatio = GetFriendQuestSortData(SortType.Plain, b);

		return (aPlainResistDamageRatio - bPlainResistDamageRatio);
	}
	static public int Friend_CompareWasteland_Desc(FriendQuest a,FriendQuest b)
	{
		int aWastelandResistDamageRatio = GetFriendQuestSortData(SortType.Wasteland, a);
		int bWastelandResistDamageRatio = GetFriendQuestSortData(SortType.Wasteland, b);

		return (bWastelandResistDamageRatio - aWastelandResistDamageRatio);
	}
	static public int Friend_CompareWasteland_Asc(FriendQuest a,FriendQuest b)
	{
		int aWastelandResistDamageRatio = GetFriendQuestSortData(SortType.Wasteland, a);
		int bWastelandResistDamageRatio = GetFriendQuestSortData(SortType.Wasteland, b);

		return (aWastelandResistDamageRatio - bWastelandResistDamageRatio);
	}
	static public int Friend_CompareDesert_Desc(FriendQuest a,FriendQuest b)
	{
		int aDesertResistDamageRatio = GetFriendQuestSortData(SortType.Desert, a);
		int bDesertResistDamageRatio = GetFriendQuestSortData(SortType.Desert, b);

		return (bDesertResistDamageRatio - aDesertResistDamageRatio);
	}
	static public int Friend_CompareDesert_Asc(FriendQuest a,FriendQuest b)
	{
		int aDesertResistDamageRatio = GetFriendQuestSortData(SortType.Desert, a);
		int bDesertResistDamageRatio = GetFriendQuestSortData(SortType.Desert, b);

		return (aDesertResistDamageRatio - bDesertResistDamageRatio);
	}
	static public int Friend_CompareWater_Desc(FriendQuest a,FriendQuest b)
	{
		int aWaterResistDamageRatio = GetFriendQuestSortData(SortType.Water, a);
		int bWaterResistDamageRatio = GetFriendQuestSortData(SortType.Water, b);

		return (bWaterResistDamageRatio - aWaterResistDamageRatio);
	}
	static public int Friend_CompareWater_Asc(FriendQuest a,FriendQuest b)
	{
		int aWaterResistDamageRatio = GetFriendQuestSortData(SortType.Water, a);
		int bWaterResistDamageRatio = GetFriendQuestSortData(SortType.Water, b);

		return (aWaterResistDamageRatio - bWaterResistDamageRatio);
	}
	static public int Friend_CompareBush_Desc(FriendQuest a,FriendQuest b)
	{
		int aBushResistDamageRatio = GetFriendQuestSortData(SortType.Bush, a);
		int bBushResistDamageRatio = GetFriendQuestSortData(SortType.Bush, b);

		return (bBushResistDamageRatio - aBushResistDamageRatio);
	}
	static public int Friend_CompareBush_Asc(FriendQuest a,FriendQuest b)
	{
		int aBushResistDamageRatio = GetFriendQuestSortData(SortType.Bush, a);
		int bBushResistDamageRatio = GetFriendQuestSortData(SortType.Bush, b);

		return (aBushResistDamageRatio - bBushResistDamageRatio);
	}
	static public int Friend_CompareAir_Desc(FriendQuest a,FriendQuest b)
	{
		int aAirResistDamageRatio = GetFriendQuestSortData(SortType.Air, a);
		int bAirResistDamageRatio = GetFriendQuestSortData(SortType.Air, b);

		return (bAirResistDamageRatio - aAirResistDamageRatio);
	}
	static public int Friend_CompareAir_Asc(FriendQuest a,FriendQuest b)
	{
		int aAirResistDamageRatio = GetFriendQuestSortData(SortType.Air, a);
		int bAirResistDamageRatio = GetFriendQuestSortData(SortType.Air, b);

		return (aAirResistDamageRatio - bAirResistDamageRatio);
	}

	// 獲得順は単にID
	static public int Friend_CompareGetOrder_Desc(FriendQuest a,FriendQuest b)
	{
		// This uses the same key as the ID sort, so GetOrder and ID order friend entries
		// identically.
		int aGetOrder = GetFriendQuestSortData(SortType.GetOrder, a);
		int bGetOrder = GetFriendQuestSortData(SortType.GetOrder, b);

		return (bGetOrder - aGetOrder);
	}
	static public int Friend_CompareGetOrder_Asc(FriendQuest a,FriendQuest b)
	{
		int aGetOrder = GetFriendQuestSortData(SortType.GetOrder, a);
		int bGetOrder = GetFriendQuestSortData(SortType.GetOrder, b);

		return (aGetOrder - bGetOrder);
	}
	static public int Friend_CompareLoginDay_Desc(FriendQuest a,FriendQuest b)
	{
		// The elapsed time from logged_in_at to the current UTC time is narrowed to long, and the
		// difference of the two spans is narrowed again to int. The entry with the larger span
		// comes first.
		long aSpan = (long)PlayerUtils.ServerTimeSpan(a.logged_in_at, DateTimeOffset.UtcNow);
		long bSpan = (long)PlayerUtils.ServerTimeSpan(b.logged_in_at, DateTimeOffset.UtcNow);
		return (int)(bSpan - aSpan);
	}
	static public int Friend_CompareLoginDay_Asc(FriendQuest a,FriendQuest b)
	{
		// Ascending by that span, so the entry with the smallest elapsed time since logged_in_at
		// leads. The current time is read again on every comparison.
		long aSpan = (long)PlayerUtils.ServerTimeSpan(a.logged_in_at, DateTimeOffset.UtcNow);
		long bSpan = (long)PlayerUtils.ServerTimeSpan(b.logged_in_at, DateTimeOffset.UtcNow);
		return (int)(aSpan - bSpan);
	}

	// SortTypeに基づいたソートに必要な数値を返す
	static private int GetFriendQuestSortData(SortType type, FriendQuest friendQuestUnit)
	{
		// This rebuilds the leader's equipment lists on every call. A single comparison therefore
		// does this work twice, once per side, for every sort type, even those that never use the
		// lists.
		FriendQuest friendQuest = friendQuestUnit;
		MstUnit.Param unitParam = MstUnit.instance.Search(friendQuest.leader_unit.mst_id);

		// ステータス取得に必要な情報を抽出
		FriendUnit friendUnit = friendQuest.leader_unit;
		// A missing weapon counts as master id 0 and level 0, so the stat getters still receive a
		// value.
		int weaponMasterId = friendUnit.weapon == null ? 0 : friendUnit.weapon.mst_id;
		int weaponLevel = friendUnit.weapon == null ? 0 : friendUnit.weapon.level;
		List<int> clothMasterIdList = new List<int>();
		List<long> clothMasterIdList_long = new List<long>();
		List<Cloth> clothList = new List<Cloth>();
		List<int> clothLevelList = new List<int>();
		// Cloth data is copied into three parallel shapes in the same order, because the
		// UnitManager getters below take int ids with levels, long ids, or Cloth objects
		// respectively.
		foreach(FriendCloth friendClothUnit in friendUnit.cloths)
		{
			// These are fresh Cloth objects carrying only mst_id and level from the friend's cloth
			// entry, built so the Cloth-list overloads can read them.
			Cloth cloth = new Cloth();
			cloth.mst_id = friendClothUnit.mst_id;
			cloth.level = friendClothUnit.level;

			clothList.Add(cloth);
			clothMasterIdList.Add(friendClothUnit.mst_id);
			clothMasterIdList_long.Add(friendClothUnit.mst_id);
			clothLevelList.Add(friendClothUnit.level);
		}

		switch(type)
		{
		case SortType.ID:
			// The FriendQuest id is narrowed to int, so the ID and GetOrder keys are the same
			// value.
			return (int)friendQuest.id;
			
		case SortType.Level:
			return friendUnit.level;
			
		case SortType.Rarity:
			// unitParam is only used for rarity, and it comes from the same leader master lookup
			// the filter checked for null.
			return unitParam.rarity;
			
		case SortType.Hp:
			// Hp is computed from master id and level alone, so two leaders of the same master and
			// level always tie here.
			return UnitManager.GetMaxHp(friendQuest.leader_unit.mst_id, friendQuest.leader_unit.level);

		case SortType.Cost:
			// Entries with friend_flag equal to 1 skip the cost computation entirely and report 0.
			if(friendQuest.friend_flag == 1)
				return 0;
			// The cost overload takes the int cloth id list and the cloth level list, which line
			// up index for index.
			return UnitManager.GetCost(friendUnit.mst_id, weaponMasterId, weaponLevel, clothMasterIdList, clothLevelList);
			
		case SortType.Attack:
			// Attack is the only key here that takes the leader's level, weapon level and the
			// Cloth objects together.
			return UnitManager.GetAttack(friendQuest.leader_unit.mst_id, friendQuest.leader_unit.level, weaponMasterId, weaponLevel, clothList);
			
		case SortType.Defense:
			// Defense receives the weapon master id but not the weapon level.
			return UnitManager.GetDefense(friendQuest.leader_unit.mst_id, weaponMasterId, clothList);
			
		case SortType.MeleeResist:
			// The resist getters take the long cloth id list and no weapon data.
			return UnitManager.GetMeleeResist(friendQuest.leader_unit.mst_id, clothMasterIdList_long);
			
		case SortType.RangeResist:
			return UnitManager.GetRangeResist(friendQuest.leader_unit.mst_id, clothMasterIdList_long);
			
		case SortType.AreaResist:
			return UnitManager.GetAreaResist(friendQuest.leader_unit.mst_id, clothMasterIdList_long);
			
		case SortType.Plain:
			// The terrain getters receive the weapon master id, 0 when there is no weapon, along
			// with the long cloth id list.
			return UnitManager.GetPlain(friendQuest.leader_unit.mst_id, weaponMasterId, clothMasterIdList_long);
			
		case SortType.Wasteland:
			return UnitManager.GetWasteland(friendQuest.leader_unit.mst_id, weaponMasterId, clothMasterIdList_long);
			
		case SortType.Desert:
			return UnitManager.GetDesert(friendQuest.leader_unit.mst_id, weaponMasterId, clothMasterIdList_long);
			
		case SortType.Water:
			return UnitManager.GetWater(friendQuest.leader_unit.mst_id, weaponMasterId, clothMasterIdList_long);
			
		case SortType.Bush:
			return UnitManager.GetBush(friendQuest.leader_unit.mst_id, weaponMasterId, clothMasterIdList_long);
			
		case SortType.Air:
			return UnitManager.GetAir(friendQuest.leader_unit.mst_id,  weaponMasterId, clothMasterIdList_long);
			
		case SortType.GetOrder:
			// GetOrder returns the same narrowed FriendQuest id as the ID case.
			return (int)friendQuest.id;

		// Time never reaches this method, because SortFriendList sends Time to the login
		// comparers. PossessionCount and any other unlisted type would get 0 for every entry and
		// so tie throughout.
		default:
			return 0;	// SortTypeがどれでもない、かつTime含めて想定されているどのSortTypeのケースにも入らなかった場合
		}
	}
}
