/*
 * Pairs an id and a count with a scene GameObject. Records sort by id, and a shared id-only probe
 * serves searches.
 */
using System;
using UnityEngine;

public class EffectStack : IComparable< EffectStack >
{
	public Int32   id = 0;
	public Int32  count = 0;
	public GameObject  effect = null;

	public int CompareTo( EffectStack other )
	{
		// The sign gives the order: id 3 against id 5 yields -2, so this record sorts first.
		return id - other.id;
	}

	#region Search address securer

	public static EffectStack gSearchThunk = new EffectStack();
	public static EffectStack SearchThunk( Int32 _id )
	{
		EffectStack.gSearchThunk.id = _id;
		return EffectStack.gSearchThunk;
	}
	#endregion
}
