/*
 * Map-selection list element for occupation battles. Initialize fills the enemy count and the
 * description, adding a required-unit line when one applies. It picks win and lose texts by map
 * type and, for Normal maps, by winning condition, then runs the base setup and activates the
 * object. Each frame, Update accumulates real time, and once a second it asks QuestInterval for
 * the signed wait value and redraws the wait label. The three click handlers forward to the owner
 * GameObject by SendMessage; in the shown panel, that owner is the MapSelectScrollPanel that
 * created the element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapSelectOccupationListElement : MapSelectListElement
{
	[SerializeField]
	private UILabel _EnemyCount = null;
	[SerializeField]
	private UILabel _Description = null;
	[SerializeField]
	private GameObject _DescriptionWindow = null;
	[SerializeField]
	private UILabel _WinCondition = null;
	[SerializeField]
	private UILabel _LoseCondition = null;

	private MapType _TmpMapType;
	private bool _IsPanelLock;

	public void Initialize(MstStage.Param mstStage, MstMap.Param mstMainMap, GameObject owner,
		ActiveCostIndicator cost)
	{
		// 単なる敵の数
		_EnemyCount.text = GetEnemyCount(mstStage).ToString();

		// 単なる説明文
		string tmpDescription = mstStage.description;
		// RequireUnit reads the selected stage from MenuGameData rather than from mstStage. It
		// returns 0 unless the player has a quest for that stage and the stage's requireUnit is
		// positive.
		int requireUnitId = RequireUnit();

		// まずステージ情報の説明
		if (0 < requireUnitId)
		{
			MstUnit.Param unit = MstUnit.instance.Search(requireUnitId);
			// A newline is added only when there is already description text, so an empty
			// description yields just the required-unit line.
			tmpDescription += (!string.IsNullOrEmpty(tmpDescription) ? "\n" : string.Empty) + "[必須] " + unit.title + " " + unit.name;
		}
		_Description.text = tmpDescription;

		// Map types not listed here leave both labels unchanged, and under Normal, winning
		// conditions not listed do the same.
		switch (mstMainMap.mapType)
		{
		case MapType.Normal:
			switch (mstMainMap.winningCondition)
			{
				case WinningCondition.NPCTouchdown:
					_WinCondition.text = "特定ユニット踏破";
					_LoseCondition.text = "特定ユニット死亡";
					break;
				case WinningCondition.TouchdownAfterWipeout:
					_WinCondition.text = "敵全滅後踏破";
					_LoseCondition.text = "リーダー死亡";
					break;
				case WinningCondition.NPCTouchdownAfterWipeout:
					_WinCondition.text = "敵全滅後踏破";
					_LoseCondition.text = "特定ユニット死亡";
					break;
				case WinningCondition.Wipeout:
					_WinCondition.text = "敵全滅";
					_LoseCondition.text = "リーダー死亡";
					break;
				case WinningCondition.Default:
				case WinningCondition.Touchdown:
					_WinCondition.text = "ステージ踏破";
					_LoseCondition.text = "リーダー死亡";
					break;
			}
			break;
		case MapType.LineDefense:
			_WinCondition.text = "敵陣撃破";
			_LoseCondition.text = "自陣破壊";
			break;
		case MapType.TowerDefense:
			_WinCondition.text = "敵全滅";
			_LoseCondition.text = "自陣破壊";
			break;
		case MapType.BattleRoyal:
			_WinCondition.text = "敵全滅";
			_LoseCondition.text = "リーダー死亡";
			break;
		case MapType.Boss:
			_WinCondition.text = "ボス撃破";
			_LoseCondition.text = "自軍全滅";
			break;
		case MapType.Movie:
			_WinCondition.text = string.Empty;
			_LoseCondition.text = string.Empty;
			break;
		case MapType.NormalRaid:
			_WinCondition.text = "ボス撃破";
			_LoseCondition.text = "自軍全滅";
			break;
		case MapType.MultiRaid:
			_WinCondition.text = "ボス撃破";
			_LoseCondition.text = "自軍全滅";
			break;
		case MapType.TeamBattle:
			_WinCondition.text = "敵全滅";
			_LoseCondition.text = "自軍全滅";
			break;
		}

		// The base setup runs after this class's labels are set and clears the wait label; the
		// first Update fills it again.
		base.Initialize(mstStage, mstMainMap, owner, cost);
		_TmpMapType = mstMainMap.mapType;

		_IsPanelLock = false;

		this.gameObject.SetActive(true);
	}

	/// <summary>
	/// Counts enemies across the stage's consecutive maps, with ids from mapId to mapId + mapNum -
	/// 1, adding the number of MstMapEnemy entries for each id. For example, mapId 100 with mapNum
	/// 3 sums the entries for maps 100, 101 and 102; a mapNum of 0 returns 0.
	/// </summary>
	private int GetEnemyCount(MstStage.Param mstStage)
	{
		GameInfo.Map[] stageMap = new GameInfo.Map[mstStage.mapNum];
		int enemyCount = 0;
		for (int n = 0; n < stageMap.Length; n++)
		{
			stageMap[n] = new GameInfo.Map();
			stageMap[n].mapId = mstStage.mapId + n;
			MstMap.Param mstMap = MstMap.instance.Search(stageMap[n].mapId);

			List<MstMapEnemy.Param> mapEnemy = MstMapEnemy.instance.list.FindAll(m => m.mapId == mstMap.id);
			enemyCount += mapEnemy.Count;
		}
		return enemyCount;
	}

	private int RequireUnit()
	{
		int stageId = MenuGameData.GetInstance().SelectStage;
		foreach (Quest quest in Player.quests)
		{
			if(quest.mst_id == stageId) {
				MstStage.Param mstParam = MstStage.instance.Search(stageId);
				if(mstParam != null && 0 < mstParam.requireUnit) {
					return mstParam.requireUnit;
				}
			}
		}

		return 0;
	}

	/// <summary>
	/// Returns a signed value that Update reads: positive means remaining time, negative is the
	/// stage wait to show as a plain figure, and zero means show nothing. A selected raid uses its
	/// restart_at. Otherwise, only a quest for the selected stage with a positive wait, on a
	/// LineDefense, TowerDefense or TeamBattle main map, gives a non-zero result.
	/// </summary>
	private double QuestInterval()
	{
		long raidId = MenuGameData.GetInstance().SelectRaid;
		int stageId = MenuGameData.GetInstance().SelectStage;

		// Raidステージ用の処理
		if (0 < raidId)
		{
			RaidStage raidStage = Array.Find(Player.raidstages, it => it.id == raidId);
			if (raidStage != null)
			{
				DateTimeOffset tickTime = DateTimeOffset.UtcNow;
				double elapsedTime = -PlayerUtils.ServerTimeSpan(raidStage.restart_at, tickTime);
				if (0 < elapsedTime)
				{
					return elapsedTime;
				}
			}
		}
		else
		{
			foreach (Quest quest in Player.quests)
			{
				if (quest.mst_id == stageId)
				{
					DateTimeOffset tickTime = DateTimeOffset.UtcNow;
                    MstStage.Param mstStage = MstStage.instance.Search(stageId);
					if (mstStage != null && 0 < mstStage.wait)
					{
						/**
						 * ステージに所属するメインマップを取得する
						 * メインマップは物量戦闘のマップのみ
						 **/
                        MstMap.Param mstMainMap = GameInfo.StageMainMap(mstStage);

						if (mstMainMap.mapType == MapType.LineDefense || mstMainMap.mapType == MapType.TowerDefense || mstMainMap.mapType == MapType.TeamBattle)
						{
							if (!PlayerUtils.IsNullOrEmptyDateTime(quest.last_start_at))
							{
								// A started quest whose negated span to restart_at is no longer
								// positive falls back to the negative wait, just like a quest that
								// has never started.
								double elapsedTime = -PlayerUtils.ServerTimeSpan(quest.restart_at, tickTime);
								if (0 < elapsedTime)
								{
									return elapsedTime;
								}
								return -mstStage.wait;
							}
							return -mstStage.wait;
						}
					}
					break;
				}
			}
		}
		return 0;
	}

	private void Update()
	{
		float tickTime = Time.realtimeSinceStartup;

		// Real time keeps the countdown steady when Time.timeScale changes, and Mathf.Max discards
		// any negative step.
		_TimeSpan += Mathf.Max(0, tickTime - _Now);
		_Now = tickTime;

		if (1.0f <= _TimeSpan)
		{
			_TimeSpan = 0;
			double interval = QuestInterval();
			if (0 < interval)
			{
				_WaitTime.color = new Color(1, 0, 0);
				_WaitTime.text = "あと" + Util.TimeToRemainingTime(interval);
				switch (_WaitTime.text)
				{
					// The formatted text itself is compared, so the smaller font applies only when
					// Util.TimeToRemainingTime produces exactly that under-a-minute string.
					case "あと1分以内":	//1分未満ならサイズを小さくして表示
						_WaitTime.fontSize = 19;
						break;
					default:				//1分以上なら、通常サイズで表示
						_WaitTime.fontSize = 25;
						break;
				}
			}
			
			else if (interval < 0)
			{
				_WaitTime.fontSize = 25;
				_WaitTime.color = new Color(0.1f, 0.1f, 0.1f);
				// The negated wait is floored and shown with ":00" appended; for example, an
				// interval of -30 shows 30:00.
				_WaitTime.text = Mathf.FloorToInt(-(float)interval) + ":00";
			}
			else
			{
				_WaitTime.color = new Color(0, 0, 0);
				_WaitTime.text = string.Empty;
			}
		}
	}

	public void OnGameStartClicked()
	{
		if (_Owner != null)
		{
			_IsPanelLock = true;
			// SendMessage calls the method of this name on every component of the owner; in the
			// shown panel, this reaches MapSelectScrollPanel.OnGameStartClicked.
			_Owner.SendMessage("OnGameStartClicked");
		}
	}

	public void OnCancelScrollView()
	{
		if (_Owner != null)
		{
			_Owner.SendMessage("OnCancelScrollView");
		}
	}

	public void OnItemUseButton()
	{
		if(_Owner != null)
		{
			_Owner.SendMessage("OnItemUseButton");
		}
	}
}
