/*
 * A unit list row that takes its unit IDs, per-index ID and selection list from MenuGameData's
 * billet collections, and forwards icon and select clicks to the owner's message target with this
 * row as the argument.
 */
using System.Collections.Generic;

public class BilletListContent : UnitListContent
{
	protected override List<long> GetUnitIDs()
	{
		return MenuGameData.GetInstance().BilletIDs;
	}
	protected override long GetContentItem(int index)
	{
		// An index outside BilletIDs throws ArgumentOutOfRangeException.
		return MenuGameData.GetInstance().BilletIDs[index];
	}
	protected override SelectionList SelectionUnits
	{
		get { return MenuGameData.GetInstance().SelectionBillets; }
	}
	
	public override void OnContentIconClick()
	{
		if (Owner != null)
		{
			Owner.MessageTarget.SendMessage("OnContentIconClick", this, UnityEngine.SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public override void OnContentSelectClick()
	{
		if (Owner != null)
		{
			Owner.MessageTarget.SendMessage("OnContentSelectClick", this, UnityEngine.SendMessageOptions.DontRequireReceiver);
		}
	}
}
