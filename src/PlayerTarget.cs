/*
 * Tracks which units are inside this trigger volume. Enter and exit look up the UnitController
 * above the collider, add or remove it by instance ID, and raise or lower counters for the leader
 * and for units listed in Map.instance.npcUnits. tryNPCUnit then walks npcUnits in order and
 * returns the first living NPC found inside the volume.
 */
using UnityEngine;

using System.Collections.Generic;

public class PlayerTarget : MonoBehaviour
{
    /// <summary>
    /// Keyed by instance ID, so a unit already present is not added twice, and the first exit
    /// reported for it removes the entry.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, UnitController> tryUnits = new System.Collections.Generic.Dictionary<int, UnitController>();


	private void OnTriggerEnter(Collider collider)
	{
		UnitController unit = Util.FindComponentInParents<UnitController>(collider.transform);

		if (unit != null)
		{
            if ( !tryUnits.ContainsKey(unit.GetInstanceID()))
            {
                tryUnits.Add(unit.GetInstanceID(), unit);
            }
		}

		if (unit == GameController.instance.leader)
		{
			++tryPlayer;
		}
		else
		{
			// Adds one for every list entry equal to the unit, so tryNPC rises once per matching
			// entry.
			for (int i = 0; i < Map.instance.npcUnits.Count; ++i)
			{
				if (unit == Map.instance.npcUnits[i])
				{
					++tryNPC;
				}
			}
		}
	}

	private void OnTriggerExit(Collider collider)
	{
		UnitController unit = Util.FindComponentInParents<UnitController>(collider.transform);

        if (unit != null)
        {
            if (tryUnits.ContainsKey(unit.GetInstanceID()))
            {
                tryUnits.Remove(unit.GetInstanceID());
            }
        }

		if (unit == GameController.instance.leader)
		{
			--tryPlayer;
		}
		else
		{
			for (int i = 0; i < Map.instance.npcUnits.Count; ++i)
			{
				if (unit == Map.instance.npcUnits[i])
				{
					--tryNPC;
				}
			}
		}
	}

	public int tryPlayer { get; private set; }

	public int tryNPC { get; private set; }

	public UnitController tryNPCUnit 
	{
		get
		{
            // Dead NPCs are skipped even while inside; returns null when no living NPC is in
            // tryUnits.
            for (int i = 0; i < Map.instance.npcUnits.Count; ++i)
            {
                if (Map.instance.npcUnits[i].isDead == false)
                {
                    if ( tryUnits.ContainsKey(Map.instance.npcUnits[i].GetInstanceID()))
                    {
					    return Map.instance.npcUnits[i];
                    }
                }
            }

			return null;
		}
	}
}
