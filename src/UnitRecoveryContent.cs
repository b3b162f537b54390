/*
 * A recovery row that behaves exactly like the pickup list row it extends.
 */
using UnityEngine;

public class UnitRecoveryContent : UnitPickupListContent
{
	public override void SetContent(CameraListView owner, int index)
	{
		base.SetContent(owner, index);
	}
}
