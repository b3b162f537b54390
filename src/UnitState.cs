/*
 * Pairs a Unit reference with an integer PossessionCount.
 */
using UnityEngine;

public class UnitState
{
	public Unit unit;
	public int PossessionCount;
}
