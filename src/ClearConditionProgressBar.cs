/*
 * Each frame, sets a slider to the fraction of the map's clear condition that is still left,
 * choosing the measure from the map type and winning condition. Start caches the line-defense
 * target and the starting player-to-destination distance once. Update then reads live state from
 * Map.instance and GameController.instance, so both must exist before this component starts.
 * Distance measures are divided by the cached distance, health measures by max HP, and count
 * measures by the size of the enemy source list.
 */
using UnityEngine;

public class ClearConditionProgressBar : MonoBehaviour
{
	private UISlider slider;

	private IDamageable targetBo;

	private float distance;

	private void Start()
	{
		slider = GetComponent<UISlider>();
		if (!(Map.instance.playerDestinationForLineDefense == null))
		{
			BreakableObject breakableObject = Map.instance.playerDestinationForLineDefense.GetComponent<BreakableObject>();
			if (breakableObject != null)
			{
				targetBo = breakableObject;
			}
		}
		if ((!(Map.instance.playerDestination == null)) && (!(Map.instance.playerPosition == null)))
		{
			// Floored at 1 so the divisions in Update never divide by zero; a start 20 units away
			// stores 20, one 0.3 units away stores 1.
			distance = Mathf.Max((Map.instance.playerDestination.transform.position - Map.instance.playerPosition.transform.position).magnitude, 1f);
		}
		else
		{
			distance = 1f;
		}
	}

	private void Update()
	{
		// Outside raid maps, a won battle empties the bar at once instead of keeping the last
		// measured value.
		if (!(Map.instance.mapType == MapType.NormalRaid) && !(Map.instance.mapType == MapType.MultiRaid) && GameController.instance.state == GameController.State.Victory)
		{
			slider.value = 0f;
			return;
		}
		switch (Map.instance.mapType)
		{
		case MapType.Normal:
			switch (Map.instance.winningCondition)
			{
			case WinningCondition.Default:
			case WinningCondition.Touchdown:
				if (Map.instance.playerDestination != null && GameController.instance.leader != null)
				{
					// The bar is 1 at the starting distance and 0 at the destination; a stored
					// distance of 20 with the leader 5 away gives 0.25.
					slider.value = (Map.instance.playerDestination.transform.position - GameController.instance.leader.cachedTransform.position).magnitude / distance;
				}
				else
				{
					slider.value = 0f;
				}
				break;
			case WinningCondition.NPCTouchdown:
			{
				// Starting at the stored distance caps the value at 1, and the bar stays at 1 when
				// every NPC is dead.
				float nearestDistance = distance;
				foreach (UnitController npcUnit in Map.instance.npcUnits)
				{
					if (!npcUnit.isDead)
					{
						nearestDistance = Mathf.Min(nearestDistance, (Map.instance.playerDestination.transform.position - npcUnit.cachedTransform.position).magnitude);
					}
				}
				slider.value = nearestDistance / distance;
				break;
			}
			case WinningCondition.TouchdownAfterWipeout:
			case WinningCondition.NPCTouchdownAfterWipeout:
			case WinningCondition.Wipeout:
			{
				float totalMaxHP = 0f;
				float totalHP = 0f;
				foreach (UnitController enemyUnit in Map.instance.enemyUnits)
				{
					// Only units with a positive enemyId count. Enemies at 50/100 and 0/200 give
					// 50/300, about 0.17; with none counted, the floor of 1 keeps the result at 0.
					if (0 < enemyUnit.enemyId)
					{
						totalMaxHP += enemyUnit.maxHP;
						totalHP += enemyUnit.hp;
					}
				}
				slider.value = totalHP / Mathf.Max(totalMaxHP, 1f);
				break;
			}
			}
			break;
		case MapType.LineDefense:
			if (targetBo != null)
			{
				slider.value = (float)targetBo.hp / (float)targetBo.maxHP;
			}
			else
			{
				slider.value = 0f;
			}
			break;
		case MapType.TowerDefense:
		case MapType.BattleRoyal:
		{
			// Starts from the full count and subtracts the dead ones: 10 sources with 4 dead gives
			// 0.6, and an empty list gives 0 through the floor of 1.
			float aliveCount = Map.instance.enemyUnitSource.Count;
			foreach (UnitController enemyUnit in Map.instance.enemyUnitSource)
			{
				if (enemyUnit.isDead)
				{
					aliveCount -= 1f;
				}
			}
			slider.value = aliveCount / Mathf.Max(Map.instance.enemyUnitSource.Count, 1);
			break;
		}
		case MapType.Movie:
			slider.value = 0f;
			break;
		case MapType.Boss:
		case MapType.NormalRaid:
		case MapType.MultiRaid:
			switch (Map.instance.winningCondition)
			{
			case WinningCondition.Wipeout:
			{
				float totalMaxHP = 0f;
				float totalHP = 0f;
				foreach (UnitController enemyUnit in Map.instance.enemyUnits)
				{
					if (0 < enemyUnit.enemyId)
					{
						totalMaxHP += enemyUnit.maxHP;
						totalHP += enemyUnit.hp;
					}
				}
				slider.value = totalHP / Mathf.Max(totalMaxHP, 1f);
				break;
			}
			default:
				if (GameController.instance.boss != null)
				{
					slider.value = (float)GameController.instance.boss.hp / (float)GameController.instance.boss.maxHP;
				}
				else
				{
					slider.value = 0f;
				}
				break;
			}
			break;
		case MapType.TeamBattle:
		{
			float totalMaxHP = 0f;
			float totalHP = 0f;
			foreach (UnitController enemyUnit in Map.instance.enemyUnits)
			{
				if (0 < enemyUnit.enemyId)
				{
					totalMaxHP += enemyUnit.maxHP;
					totalHP += enemyUnit.hp;
				}
			}
			slider.value = totalHP / Mathf.Max(totalMaxHP, 1f);
			break;
		}
		}
	}
}
