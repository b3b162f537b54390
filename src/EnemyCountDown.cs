/*
 * Shows how many enemies remain on the stage, recomputed from the game info each time OnEnemyDead
 * is called; Init calls it with null.
 */
using UnityEngine;

public class EnemyCountDown : MonoBehaviour
{
	public UILabel m_Counter;

	public void Init()
	{
		OnEnemyDead(null);
	}
	
	public void OnEnemyDead(UnitController unit)
	{
		// Counts every enemy in every group of every map, subtracts the dead from the game info
		// and from TreasureBoxController, counts a passed enemy unit as one more dead, and floors
		// the result at zero. Example: 12 enemies, 10 recorded dead and an enemy passed gives 1.
		int count = 0;

		GameInfo gameInfo = Map.instance.gameInfo;
		if (gameInfo == null) {
			return;
		}

		// 全敵数
		for (int map = 0; map < gameInfo.maps.Length; map++) {
			for (int group = 0; group < gameInfo.maps[map].groups.Length; group++) {
				count += gameInfo.maps[map].groups[group].enemyUnits.Length;
			}
		}

		// 倒した数
		int deadCount = gameInfo.deadEnemies.Count + TreasureBoxController.instance.GetDeadEnemies().Count;
		if(unit != null && unit.entryUnit.type == EntryUnit.ENTRYTYPE.ENEMY) deadCount += 1;

		m_Counter.text = Mathf.Max(0, count - deadCount).ToString();
	}
}
