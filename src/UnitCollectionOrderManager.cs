/*
 * Builds a list of the player's owned unit collections that pass a unit-category mask, then sorts
 * it by one integer stat from the master data, ascending or descending. CreateUnits walks
 * Player.unitCollections and looks up each entry's master record through MstUnit.instance.Search
 * by mst_unit_id. It keeps or drops the entry by mask, then picks one of the paired static
 * comparers and hands it to List.Sort. Every comparer does the same two lookups and returns the
 * difference of one field, so each Asc and Desc pair differs only in which side is subtracted.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds only static members and keeps no state between calls, so each CreateUnits call reads the
/// current Player.unitCollections afresh.
/// </summary>
public class UnitCollectionOrderManager
{
	/// <summary>
	/// Returns a newly built list, so sorting it never reorders Player.unitCollections itself. The
	/// mask is tested as bit flags, order chooses the comparer set, and type chooses the field
	/// compared.
	/// </summary>
	public static List<UnitCollection> CreateUnits(SortMaskUnit mask, SortOrder order, SortType type)
	{
		List<UnitCollection> units = new List<UnitCollection>();
		UnitCollection collection;
		using (var enumerator = Player.unitCollections.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				collection = enumerator.Current;
				
				// The master record drives filtering: its unit type is checked before its weapon
				// type, so the category branches take precedence over the weapon branches.
				MstUnit.Param param = MstUnit.instance.Search(collection.mst_unit_id);
				// A mask of None means no filtering: every owned unit is kept, whatever its type
				// or weapon.
				if(mask == SortMaskUnit.None)
				{
					units.Add(collection);
				}
				else if(param.type == UnitType.Summon)
				{
					if((mask & SortMaskUnit.Summon) != 0)
					{
						units.Add(collection);
					}
				}
				else if(param.type == UnitType.Material)
				{
					if((mask & SortMaskUnit.Unique) != 0)
					{
						units.Add(collection);
					}
				}
				else if(((mask & SortMaskUnit.Sword) != 0) && param.weaponType == WeaponType.Sword)
				{
					units.Add(collection);
				}
				else if(((mask & SortMaskUnit.LargeSword) != 0) && param.weaponType == WeaponType.LargeSword)
				{
					units.Add(collection);
				}
				else if(((mask & SortMaskUnit.Knife) != 0) && param.weaponType == WeaponType.Knife)
				{
					units.Add(collection);
				}
				else if(((mask & SortMaskUnit.Club) != 0) && param.weaponType == WeaponType.Club)
				{
					units.Add(collection);
				}
				else if(((mask & SortMaskUnit.Spear) != 0) && param.weaponType == WeaponType.Spear)
				{
					units.Add(collection);
				}
				else if(((mask & SortMaskUnit.Bow) != 0) && param.weaponType == WeaponType.Bow)
				{
					units.Add(collection);
				}
				else if(((mask & SortMaskUnit.Wand) != 0) && param.weaponType == WeaponType.Wand)
				{
					units.Add(collection);
				}
				else if(((mask & SortMaskUnit.LongBow) != 0) && param.weaponType == WeaponType.LongBow)
				{
					units.Add(collection);
				}
			}
		}
		// Only Asc selects the ascending comparers; any other order value, SortOrder.None
		// included, goes to the descending branch.
		if(order == SortOrder.Asc)
		{
			// If type matches no branch, SortType.None for example, no sort runs and the list
			// keeps the enumeration order of Player.unitCollections.
			if(type == SortType.ID)
			{
				// List.Sort is not stable, so units with equal keys can come out in any relative
				// order.
				units.Sort(CompareID_Asc);
			}
			else if(type == SortType.Rarity)
			{
				units.Sort(CompareRarity_Asc);
			}
			else if(type == SortType.Hp)
			{
				units.Sort(CompareHp_Asc);
			}
			else if(type == SortType.Cost)
			{
				units.Sort(CompareCost_Asc);
			}
			else if(type == SortType.Attack)
			{
				units.Sort(CompareAttack_Asc);
			}
			else if(type == SortType.MeleeResist)
			{
				units.Sort(CompareMeleeResist_Asc);
			}
			else if(type == SortType.RangeResist)
			{
				units.Sort(CompareRangeResist_Asc);
			}
			else if(type == SortType.AreaResist)
			{
				units.Sort(CompareAreaResist_Asc);
			}
			else if(type == SortType.Plain)
			{
				units.Sort(ComparePlain_Asc);
			}
			else if(type == SortType.Wasteland)
			{
				units.Sort(CompareWasteland_Asc);
			}
			else if(type == SortType.Desert)
			{
				units.Sort(CompareDesert_Asc);
			}
			else if(type == SortType.Water)
			{
				units.Sort(CompareWater_Asc);
			}
			else if(type == SortType.Bush)
			{
				units.Sort(CompareBush_Asc);
			}
			else if(type == SortType.Air)
			{
				units.Sort(CompareAir_Asc);
			}
		}
		else
		{
			// Uses the same type-to-field mapping as the ascending branch, with each comparer's
			// operands swapped.
			if(type == SortType.ID)
			{
				units.Sort(CompareID_Desc);
			}
			else if(type == SortType.Rarity)
			{
				units.Sort(CompareRarity_Desc);
			}
			else if(type == SortType.Hp)
			{
				units.Sort(CompareHp_Desc);
			}
			else if(type == SortType.Cost)
			{
				units.Sort(CompareCost_Desc);
			}
			else if(type == SortType.Attack)
			{
				units.Sort(CompareAttack_Desc);
			}
			else if(type == SortType.MeleeResist)
			{
				units.Sort(CompareMeleeResist_Desc);
			}
			else if(type == SortType.RangeResist)
			{
				units.Sort(CompareRangeResist_Desc);
			}
			else if(type == SortType.AreaResist)
			{
				units.Sort(CompareAreaResist_Desc);
			}
			else if(type == SortType.Plain)
			{
				units.Sort(ComparePlain_Desc);
			}
			else if(type == SortType.Wasteland)
			{
				units.Sort(CompareWasteland_Desc);
			}
			else if(type == SortType.Desert)
			{
				units.Sort(CompareDesert_Desc);
			}
			else if(type == SortType.Water)
			{
				units.Sort(CompareWater_Desc);
			}
			else if(type == SortType.Bush)
			{
				units.Sort(CompareBush_Desc);
			}
			else if(type == SortType.Air)
			{
				units.Sort(CompareAir_Desc);
			}
		}
		// The caller gets the only reference to this list. It is empty when nothing is owned or
		// nothing passes the mask.
		return units;
	}
	/// <summary>
	/// Orders by master id, highest first; a positive result places left after right. For example,
	/// left id 10 and right id 25 give 25 - 10 = 15, so the unit with id 25 comes first.
	/// </summary>
	public static int CompareID_Desc(UnitCollection left, UnitCollection right)
	{
		// Both units are resolved through the master table on every comparison, so sorting n units
		// costs roughly two lookups per comparison made by List.Sort.
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return rightParam.id - leftParam.id;
	}

	
	/// <summary>
	/// Mirrors CompareID_Desc: left minus right puts the lower id first.
	/// </summary>
	public static int CompareID_Asc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return leftParam.id - rightParam.id;
	}
	
	/// <summary>
	/// For example, rarity 3 on the left and 5 on the right give 5 - 3 = 2, so the rarity 5 unit is
	/// placed first.
	/// </summary>
	public static int CompareRarity_Desc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return rightParam.rarity - leftParam.rarity;
	}
	
	/// <summary>
	/// The same inputs give 3 - 5 = -2 here, so the rarity 3 unit is placed first.
	/// </summary>
	public static int CompareRarity_Asc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return leftParam.rarity - rightParam.rarity;
	}
	
	/// <summary>
	/// Orders by cost, highest first, using the same right-minus-left pattern.
	/// </summary>
	public static int CompareCost_Desc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return rightParam.cost - leftParam.cost;
	}
	
	/// <summary>
	/// Orders by cost, lowest first.
	/// </summary>
	public static int CompareCost_Asc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return leftParam.cost - rightParam.cost;
	}
	
	/// <summary>
	/// Orders by hp, highest first; equal hp returns 0 and leaves the pair's placement to
	/// List.Sort.
	/// </summary>
	public static int CompareHp_Desc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return rightParam.hp - leftParam.hp;
	}
	
	/// <summary>
	/// Orders by hp, lowest first.
	/// </summary>
	public static int CompareHp_Asc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return leftParam.hp - rightParam.hp;
	}
	
	/// <summary>
	/// Orders by attack, highest first.
	/// </summary>
	public static int CompareAttack_Desc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return rightParam.attack - leftParam.attack;
	}
	
	public static int CompareAttack_Asc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return leftParam.attack - rightParam.attack;
	}
	
	/// <summary>
	/// Each of the three resist comparer pairs reads one field, meleeResist, rangeResist or
	/// areaResist, and orders by it in the same way.
	/// </summary>
	public static int CompareMeleeResist_Desc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return rightParam.meleeResist - leftParam.meleeResist;
	}
	
	public static int CompareMeleeResist_Asc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return leftParam.meleeResist - rightParam.meleeResist;
	}
	
	public static int CompareRangeResist_Desc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return rightParam.rangeResist - leftParam.rangeResist;
	}
	
	public static int CompareRangeResist_Asc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return leftParam.rangeResist - rightParam.rangeResist;
	}
	
	public static int CompareAreaResist_Desc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return rightParam.areaResist - leftParam.areaResist;
	}
	
	public static int CompareAreaResist_Asc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return leftParam.areaResist - rightParam.areaResist;
	}
	
	/// <summary>
	/// The terrain comparers (plain, wasteland, desert, water, bush, air) each read one per-terrain
	/// integer from the master record and order by it like the stat comparers.
	/// </summary>
	public static int ComparePlain_Desc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return rightParam.plain - leftParam.plain;
	}
	
	public static int ComparePlain_Asc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return leftParam.plain - rightParam.plain;
	}
	
	public static int CompareWasteland_Desc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return rightParam.wasteland - leftParam.wasteland;
	}
	
	public static int CompareWasteland_Asc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return leftParam.wasteland - rightParam.wasteland;
	}
	
	public static int CompareDesert_Desc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return rightParam.desert - leftParam.desert;
	}
	
	public static int CompareDesert_Asc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return leftParam.desert - rightParam.desert;
	}
	
	public static int CompareWater_Desc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return rightParam.water - leftParam.water;
	}
	
	public static int CompareWater_Asc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return leftParam.water - rightParam.water;
	}
	
	public static int CompareBush_Desc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return rightParam.bush - leftParam.bush;
	}
	
	public static int CompareBush_Asc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return leftParam.bush - rightParam.bush;
	}
	
	public static int CompareAir_Desc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return rightParam.air - leftParam.air;
	}
	
	/// <summary>
	/// Last ascending comparer: left minus right on air, so the lower value comes first.
	/// </summary>
	public static int CompareAir_Asc(UnitCollection left, UnitCollection right)
	{
		MstUnit.Param leftParam = MstUnit.instance.Search(left.mst_unit_id);
		MstUnit.Param rightParam = MstUnit.instance.Search(right.mst_unit_id);
		return leftParam.air - rightParam.air;
	}
}
