/*
 * Component holding a single integer id.
 */
using UnityEngine;

public class UnitPosition : MonoBehaviour {
	
	public int id;
}
