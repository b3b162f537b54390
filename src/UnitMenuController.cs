/*
 * Holds inspector references to a unit list item and a table; Start does nothing.
 */
using UnityEngine;

public class UnitMenuController : MonoBehaviour
{
	#region inspector members
	[SerializeField] private GameObject unitListItem;
	[SerializeField] private UITable unitListTable;
	#endregion inspector members

	void Start()
	{
	}
}
