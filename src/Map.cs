/*
 * Sets up a battle map scene and schedules when its enemies enter. Awake applies the fog settings,
 * measures the camera path and builds a raycastable collider from the navigation mesh. It also
 * derives the auto-move offset and the sideways walking limits, and loads MainStage additively
 * when no StageLoader exists. InitShowInstances must run before ShowInstances: it resolves the
 * stage and map master data and the map type, hides or arms the destination gates, and sizes the
 * progress gauge. ShowInstances creates NPCs, grouped enemies, mimics and treasure boxes, then
 * hands the enemy list to ShowInstancesByTime, which releases each enemy frame by frame once its
 * pivot condition and accumulated wait are met.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public class Map : MonoBehaviour
{
	/// <summary>
	/// Inspector fog values; Awake copies every field into RenderSettings once, and changes made
	/// after Awake are not reapplied here.
	/// </summary>
	[Serializable]
	public class FogSetting
	{
		public bool fog;
		public FogMode fogMode = FogMode.ExponentialSquared;
		public Color fogColor = Color.gray;
		public float fogDensity = 0.01f;
		public float linearFogStart;
		public float linearFogEnd = 300f;
	}

	/// <summary>
	/// One scheduled enemy entry, rewritten in place by ShowInstancesByTime: pivotThreshold is
	/// clamped and rounded, timePivot may fall back to GameStart, key picks a timetable bucket, and
	/// waitTime becomes the running total for that bucket.
	/// </summary>
	public class EnemyListData
	{
		public int id;
		public TimePivot timePivot;
		public float pivotThreshold;
		public int pivotOption;
		public float waitTime;
		/// <summary>
		/// Set only for WingmanHP entries whose pivotOption matches an entry with a smaller id;
		/// that unit's HP is polled every frame.
		/// </summary>
		public UnitController unit;
		public UnitController wingman;
		public int key;
	}

	/// <summary>
	/// Assigned in Awake, so when several Map objects exist the last one to wake is the one exposed
	/// here.
	/// </summary>
	public static Map instance
	{
		get;
		private set;
	}

	public UnitController boss
	{
		get;
		private set;
	}

	/// <summary>
	/// Every unit handed to the timed entry, dead or alive, added before any of them enters;
	/// enemyUnits instead holds only units that have entered, plus mimics.
	/// </summary>
	public List<UnitController> enemyUnitSource
	{
		get;
		private set;
	}

	public List<UnitController> enemyUnits
	{
		get;
		private set;
	}

	public List<UnitController> npcUnits
	{
		get;
		private set;
	}

	/// <summary>
	/// Becomes true only when the timed-entry loop ends, after a frame in which no scheduled entry
	/// still had a non-negative wait.
	/// </summary>
	public bool isAllEnemiesInstantiated
	{
		get;
		private set;
	}

	public MapType mapType
	{
		get;
		private set;
	}

	public WinningCondition winningCondition
	{
		get;
		private set;
	}

	/// <summary>
	/// Smallest z among the camera path points, computed in Awake; maxLookAt below holds the
	/// largest.
	/// </summary>
	public float minLookAt
	{
		get;
		private set;
	}

	public float maxLookAt
	{
		get;
		private set;
	}

	/// <summary>
	/// Game objects of child MeshRenderers on the RAYCAST_TARGET layer, gathered once in Awake.
	/// </summary>
	public GameObject[] navmeshCollisions
	{
		get;
		private set;
	}

	public GameInfo gameInfo
	{
		get;
		private set;
	}

	public GameInfo.Map gameInfoMap
	{
		get;
		private set;
	}

	public MstStage.Param mstStage
	{
		get;
		private set;
	}

	/// <summary>
	/// Map id used for master lookups and for filtering movies; in the StageLoader master-stage
	/// branch it is the stage map id plus the map order.
	/// </summary>
	public int mstMapId
	{
		get;
		private set;
	}

	public MstMap.Param mstMap
	{
		get;
		private set;
	}

	public List<MstMovie.Param> movies
	{
		get;
		private set;
	}

	/// <summary>
	/// Half-length unit vector along the final leg of the navigation path from playerPosition to
	/// playerDestination, set in Awake.
	/// </summary>
	public Vector3 AutoMove_Offset = Vector3.zero;
	public Transform playerPosition;
	public Transform playerDestination;
	/// <summary>
	/// ライン防衛モードのみ
	/// </summary>
	public Transform playerDestinationForLineDefense;
	/// <summary>
	/// Its BreakableObject acts as the start gate on LineDefense and TowerDefense maps;
	/// InitShowInstances hides it and sets it to null on other listed map types, so
	/// ShowInstancesByTime then finds no start gate.
	/// </summary>
	public Transform enemyDestination;
	public FogSetting fog;
	/// <summary>
	/// Ordered points; consecutive pairs form the segments used by GetSphereCenterX. Awake sizes
	/// its buffers to one less than the point count, and InitShowInstances refuses fewer than two
	/// points.
	/// </summary>
	public Transform[] cameraPath;
	public float dropUnitThreshold;
	public Transform initialCameraLookAt;
	public bool playOpeningMotion;
	public Animation OpeningCamera;
	public GameObject skyBox;
	/// <summary>
	/// Per-segment scratch buffers for GetSphereCenterX: the distance from the query point and the
	/// nearest point on each segment.
	/// </summary>
	float[] pathLength;
	Vector3[] nearestPos;
	/// <summary>
	/// Collider built in Awake from the navigation mesh triangulation; its mesh is created at
	/// runtime and destroyed in OnDestroy.
	/// </summary>
	MeshCollider navmeshCollider;
	public bool sphericalShader = true;

	/// <summary>
	/// Sideways walking limits found in Awake by probing along the x axis at height 10; only the x
	/// components carry the result.
	/// </summary>
	public Vector3 _x_Max = Vector3.zero;
	public Vector3 _x_Min = Vector3.zero;

	void Awake()
	{
		instance = this;

		// One entry per segment, so a path of n points gives n-1 slots.
		pathLength = new float[cameraPath.Length - 1];
		nearestPos = new Vector3[cameraPath.Length - 1];

		enemyUnitSource = new List<UnitController>();
		enemyUnits = new List<UnitController>();
		npcUnits = new List<UnitController>();

		RenderSettings.fog = fog.fog;
		RenderSettings.fogMode = fog.fogMode;
		RenderSettings.fogColor = fog.fogColor;
		RenderSettings.fogDensity = fog.fogDensity;
		RenderSettings.fogStartDistance = fog.linearFogStart;
		RenderSettings.fogEndDistance = fog.linearFogEnd;

		// Starting from the opposite extremes lets the first point's z replace both bounds.
		minLookAt = float.MaxValue;
		maxLookAt = float.MinValue;

		foreach (Transform tr in cameraPath)
		{
			if (tr.position.z < minLookAt)
			{
				minLookAt = tr.position.z;
			}
			if (tr.position.z > maxLookAt)
			{
				maxLookAt = tr.position.z;
			}
		}

		MeshRenderer[] rArr = this.GetComponentsInChildren<MeshRenderer>();
		navmeshCollisions = rArr.Where(r => r.gameObject.layer == LayerSettings.RAYCAST_TARGET).Select(r => r.gameObject).ToArray();

		// The baked navigation mesh becomes an ordinary Mesh so IsNavmeshPos can raycast against
		// it; the holder object sits on the IGNORE_RAYCAST layer.
		NavMeshTriangulation navMeshTriangulation = NavMesh.CalculateTriangulation();
		Mesh mesh = new Mesh();
		mesh.vertices = navMeshTriangulation.vertices;
		mesh.triangles = navMeshTriangulation.indices;

		GameObject navmeshColliderObj = new GameObject("NavMeshCollider");
		navmeshColliderObj.layer = LayerSettings.IGNORE_RAYCAST;
		navmeshCollider = navmeshColliderObj.AddComponent<MeshCollider>();
		navmeshCollider.sharedMesh = mesh;

		// Without a StageLoader the map scene was opened on its own, so the shared MainStage scene
		// is added here.
		if (StageLoader.instance == null)
		{
			StartCoroutine(DoLoadLevelAdditive());
		}

		//オートムーブ用のoffset計算
		AutoMove_Offset = Vector3.zero;

		//ステージ最初の目標散歩位置
		Vector3 offsetPos = Vector3.zero;
		//ステージ最後の目標散歩位置
		Vector3 lastPos = Vector3.zero;
		{
			NavMeshHit hitInfo;
			//メッシュ上の点を得る
			if (NavMesh.SamplePosition(playerPosition.position, out hitInfo, 1.0f, NavMesh.AllAreas) == true)
			{
				offsetPos = hitInfo.position;//ステージ最初の目標散歩位置
			}
			//メッシュ上の点を得る
			if (NavMesh.SamplePosition(playerDestination.position, out hitInfo, 1.0f, NavMesh.AllAreas) == true)
			{
				lastPos = hitInfo.position;//ステージ最後の目標散歩位置
			}
			// If either SamplePosition finds no navmesh point within 1 unit, that end stays at the
			// origin and the path is planned from or to there.
			NavMeshPath navMeshPath = new NavMeshPath();
			NavMesh.CalculatePath(offsetPos, lastPos, NavMesh.AllAreas, navMeshPath);
			//最終地点のひとつ手前からオフセットを算出する
			if (2 <= navMeshPath.corners.Length)
			{
				// Example: corners ending at (0,0,4) then (3,0,8) give (3,0,4), which the
				// normalising and halving below turn into (0.3,0,0.4).
				AutoMove_Offset = navMeshPath.corners[navMeshPath.corners.Length - 1] - navMeshPath.corners[navMeshPath.corners.Length - 2];
			}
			else
			{
				// Used when the path has fewer than two corners: the straight line between the two
				// transforms.
				AutoMove_Offset = playerDestination.position - playerPosition.position;
			}
		}

		// Vector3.Normalize sets a vector too small to normalise to zero, so coincident positions
		// leave the offset at zero.
		AutoMove_Offset.Normalize();
		AutoMove_Offset *= 0.5f;

		//左右移動可能距離を取得
		{
			NavMeshHit hitInfo;
			_x_Max = new Vector3(0.0f,10.0f,0.0f);
			_x_Min = new Vector3(0.0f,10.0f,0.0f);
			// Steps 0.1 along x while a navmesh point lies within 10 units of the probe; each loop
			// stops only when a sample fails.
			while (NavMesh.SamplePosition(_x_Max, out hitInfo, 10.0f, NavMesh.AllAreas))
			{
				_x_Max.x += 0.1f;
			}
			while (NavMesh.SamplePosition(_x_Min, out hitInfo, 10.0f, NavMesh.AllAreas))
			{
				_x_Min.x -= 0.1f;
			}
			// Step back to the last probe that succeeded, then pull in 0.05 more. Example: success
			// at x=3.0 and failure at 3.1 give _x_Max.x = 2.95.
			_x_Max.x -= 0.1f;
			_x_Min.x += 0.1f;

			//端にいかせたくないのでマージンも取る
			_x_Max.x -= 0.05f;
			_x_Min.x += 0.05f;
		}
	}

	/// <summary>
	/// Disables every Light found under any Transform in the scene, inactive children included, and
	/// turns off its shadows before MainStage loads additively; SoundManager is notified only after
	/// the load completes.
	/// </summary>
	IEnumerator DoLoadLevelAdditive()
	{
		List<Light> lights = new List<Light>();

		Transform[] transforms = FindObjectsOfType<Transform>();
		for (int i = 0; i < transforms.Length; i++)
		{
			Transform tr = transforms[i];
			Light[] lTemp = tr.GetComponentsInChildren<Light>(true);
			for (int j = 0; j < lTemp.Length; j++)
			{
				Light light = lTemp[j];
				// Parents and their children return the same lights, so duplicates are filtered
				// before the lights are switched off.
				if (lights.Exists(it => it == light) == false)
				{
					lights.Add(light);
				}
			}
		}

		foreach (Light light in lights)
		{
			light.shadows = LightShadows.None;
			light.enabled = false;
		}

		AsyncOperation ao = Application.LoadLevelAdditiveAsync("MainStage");
		yield return ao;
		SoundManager.CallOnLevelWasLoaded();
	}

	void OnDestroy()
	{
		if (navmeshCollider != null)
		{
			Destroy(navmeshCollider.sharedMesh);
		}
	}

	/// <summary>
	/// Runs in two phases. First it normalises each entry, gives it a timetable key and turns its
	/// wait into a running total per key, so entries sharing a release condition enter one after
	/// another. Once GameController leaves Loading it loops once per frame: entries with a
	/// non-negative wait whose pivot condition holds count down by Time.deltaTime and enter at zero
	/// or below.
	/// </summary>
	IEnumerator ShowInstancesByTime(GameInfo.Map gameInfoMap, List<EnemyListData> unitList)
	{
		Dictionary<int, float> timetable = new Dictionary<int, float>();

		BreakableObject goalPost = null;
		BreakableObject startPost = null;

		// The goal gate is looked up only on LineDefense maps and the start gate on LineDefense
		// and TowerDefense; otherwise they stay null and the HP tests below pass at once.
		if (playerDestinationForLineDefense != null && mapType == MapType.LineDefense)
		{
			goalPost = playerDestinationForLineDefense.GetComponent<BreakableObject>();
		}
		if (enemyDestination != null)
		{
			if (mapType == MapType.LineDefense || mapType == MapType.TowerDefense)
			{
				startPost = enemyDestination.GetComponent<BreakableObject>();
			}
		}
		List<UnitController> ulc = new List<UnitController>();
		for (int i = 0; i < unitList.Count; i++)
		{
			// Clamped to 0..100 and rounded; example 37.6 becomes 38 and 140 becomes 100. The
			// rounded value is written back and used by the HP tests later.
			int threshold = Mathf.RoundToInt(Mathf.Max(0f, Mathf.Min(unitList[i].pivotThreshold, 100f)));
			unitList[i].pivotThreshold = threshold;
			float waitTime = Mathf.Max(0f, unitList[i].waitTime);
			// Units already dead get no wait, so they are released on the first counting frame.
			if (unitList[i].unit.isDead) waitTime = 0;
			unitList[i].waitTime = waitTime;

			//「ゲーム時間 - 時間」
			if (unitList[i].timePivot == TimePivot.GameStart)
			{
				//ウェーブドロップ出現ゲーム開始
				unitList[i].key = 0;
			}
			//「ゴールの門Hp% - 時間」
			else if (unitList[i].timePivot == TimePivot.GoalPostHP)
			{
				//勝利条件に「ゴール地点を	〜	％保護する」があるステージのみ有効な出現パターン。
				unitList[i].key = 1 + threshold * 4;
				if (mapType != MapType.LineDefense)
				{
					//ライン防衛以外ではゲーム開始出現扱い。
					unitList[i].timePivot = TimePivot.GameStart;
					unitList[i].key = 0;
				}
			}
			//「スタート地点の門Hp% - 時間」
			else if (unitList[i].timePivot == TimePivot.StartPostHP)
			{
				//開始地点に「開始地点の門があり、「開始地点の門が撃破されるまで出現させたくない」というステージでのみ有効な出現パターン。
				unitList[i].key = 2 + threshold * 4;
				//※printON... 開始地点門が撃破されるまで出現止めるという指定ステージ以外ではこの指定は不正.
				if (mapType != MapType.LineDefense && mapType != MapType.TowerDefense)
				{
					//冒険場で、玄関の扉常に閉まっていて開かないから永遠に待ち続けて出現しなくなるよ
					//イコールゲーム開始出現。
					unitList[i].timePivot = TimePivot.GameStart;
					unitList[i].key = 0;
				}
			}
			//「ウィングマンHp%減少時 - 時間」
			else if (unitList[i].timePivot == TimePivot.WingmanHP)
			{
				//HPが減ったら出現する雑魚敵出現パターン。
				unitList[i].key = 3 + threshold * 4 + unitList[i].pivotOption * 4 * 101;
				//※printｎ... pivotOptionにきているウィングマンIDを持つ敵を検索する.
				int j = unitList.FindIndex(it => it.id == unitList[i].pivotOption && it.id < unitList[i].id);

				//※printON... ウィングマンが設定されていない場合は0に戻す
				if (j < 0)
				{
					unitList[i].timePivot = TimePivot.GameStart;
					unitList[i].key = 0;
				}
				else
				{
					// Only an entry whose id equals pivotOption and is smaller than this entry's
					// id qualifies; its unit becomes the watched wingman.
					unitList[i].wingman = unitList[j].unit;
				}
			}

			// Keys put the pivot type in the remainder mod 4 and the threshold above it, and
			// WingmanHP adds pivotOption*404, so entries share a key only when they share a
			// release condition; GameStart is always 0. Example: WingmanHP, threshold 50,
			// pivotOption 7 gives 3+200+2828 = 3031.
			if (timetable.ContainsKey(unitList[i].key) == false)
			{
				timetable.Add(unitList[i].key, 0f);
			}
			// Each entry's wait becomes the bucket's running total. Example: two GameStart entries
			// with waits 2 and 3 end with 2 and 5, so the second enters three seconds after the
			// first.
			timetable[unitList[i].key] = (unitList[i].waitTime = timetable[unitList[i].key] + waitTime);
			ulc.Add(unitList[i].unit);
		}

		// All scheduled units are recorded before the first one enters.
		enemyUnitSource.AddRange(ulc.ToArray());

		//ゲーム開始出現の脅威対象判定GameController監視のために.
		while (GameController.instance.state == GameController.State.Loading)
		{
			yield return null;
		}

		bool update = false;
		do
		{
			// update stays false only when every entry has a negative wait, meaning all have
			// entered.
			update = false;
			//脅威対象カウント退避変数
			int threatTargetCount = 0;

			//まずは生きてるユニットをカウンタする
			for (int ecnt = 0; ecnt < enemyUnits.Count; ecnt++)
			{
				if (!enemyUnits[ecnt].isDead)
				{
					threatTargetCount++;
				}
			}

			//次に予約されているユニットをカウンタする
			for (int p = 0; p < unitList.Count; p++)
			{
				// Pending GameStart and GoalPostHP entries count as threats alongside living
				// enemies; StartPostHP and WingmanHP entries do not.
				switch (unitList[p].timePivot)
				{
				case TimePivot.GameStart:
				case TimePivot.GoalPostHP:
					//何もチェックせずに脅威対象としてカウントしてよい.
					//ゲームの進行上でいずれアンダーゼロで出現予定.
					if (0f <= unitList[p].waitTime)
					{
						threatTargetCount++;
					}
					//TimePivot.GoalPostHP : ハラハラ中も脅威対象.
					break;
				}
			}

			// One frame's delta is shared by every entry in this pass.
			float dt = Time.deltaTime;

			//吹き飛ばしノックバック系ドロップリスト
			//※エントリー出現敵に対して常に一体だけ、エントリー出現演出を実際に再生する.
			List<UnitController> ucList = new List<UnitController>();
			// Units that enter this frame are sorted by entry effect into knock-back kinds, Flash
			// and the rest.
			List<UnitController> ucList_Flash = new List<UnitController>();
			List<UnitController> ucList_None = new List<UnitController>();

			for (int i = 0; i < unitList.Count; i++)
			{ 
				//まずは浮いた時間が発生してないか確認する
				if (0f <= unitList[i].waitTime)
				{
					// Any entry still waiting keeps the loop alive, even when its condition is not
					// yet met.
					update = true;
					switch (unitList[i].timePivot)
					{
					//ゲームスタート起点の出現
					case TimePivot.GameStart:
						{
							unitList[i].waitTime -= dt;
							if (unitList[i].waitTime <= 0f)
							{
								UnitController uc = unitList[i].unit;
								if (!uc.isDead)
								{
									uc.UnitSetActive();
									
									// The drop effect is spawned only when the unit is closer to
									// the camera than the far clip plane.
									float fDistance = Vector3.Distance(CameraController.instance.cachedTransform.position, uc.cachedTransform.position);
									if (fDistance < CameraController.instance.fieldCamera.farClipPlane)
									{
										Instantiate(UnitParam.instance.dropEndEffect, uc.cachedTransform.position, uc.cachedTransform.rotation);
									}
								}
								// Dead units are still added to enemyUnits and reported to
								// GameController, just without activation or effect.
								enemyUnits.Add(uc);
								GameController.instance.OnEnemyEntryByTime(uc);

								//吹き飛びノックバックドロップリストに追加
								switch (uc.entryUnit.entryEffect)
								{
									case EntryEffect.KnockBack:
									case EntryEffect.KnockBackX3:
									case EntryEffect.KnockBackX9:
									ucList.Add(uc);
									break;

									case EntryEffect.Flash:
									ucList_Flash.Add(uc);
									break;

									default:
									ucList_None.Add(uc);
									break;
								}
							}
						}
						break;

					// Percentage test without division: hp*100 <= maxHP*threshold. Example: maxHP
					// 2000 and threshold 30 release the entry once hp is 600 or less.
					case TimePivot.GoalPostHP:
						//ブレイクオブジェクトがnullであるか、もしくは撃破済みであれば、出現解禁が出ています。
						if ((goalPost == null || goalPost.isDead || (goalPost.hp * 100) <= (goalPost.maxHP * unitList[i].pivotThreshold)))
						{
							//ソレまで抽選待機.
							unitList[i].waitTime -= dt;
							if (unitList[i].waitTime <= 0f)
							{
								UnitController uc = unitList[i].unit;
								if (!uc.isDead)
								{
									uc.UnitSetActive();
									
									float fDistance = Vector3.Distance(CameraController.instance.cachedTransform.position, uc.cachedTransform.position);
									if (fDistance < CameraController.instance.fieldCamera.farClipPlane)
									{
										Instantiate(UnitParam.instance.dropEndEffect, uc.cachedTransform.position, uc.cachedTransform.rotation);
									}
								}
								enemyUnits.Add(uc);
								GameController.instance.OnEnemyEntryByTime(uc);

								//吹き飛びノックバックドロップリストに追加
								switch (uc.entryUnit.entryEffect)
								{
									case EntryEffect.KnockBack:
									case EntryEffect.KnockBackX3:
									case EntryEffect.KnockBackX9:
									ucList.Add(uc);
									break;

									case EntryEffect.Flash:
									ucList_Flash.Add(uc);
									break;

									default:
									ucList_None.Add(uc);
									break;
								}
							}
						}
						break;

					// Besides the gate conditions, these entries are released as soon as no living
					// enemy and no pending GameStart or GoalPostHP entry remains.
					case TimePivot.StartPostHP:
						//ブレイクオブジェクトがnullであるか、もしくは撃破済みであれば、出現解禁が出ています。
						//※printON... 追記：および脅威対象がゲームスタート以降の起点出現１つもないという場合は、出現許可を出します。
						if ((startPost == null || startPost.isDead || (startPost.hp * 100) <= (startPost.maxHP * unitList[i].pivotThreshold) || threatTargetCount == 0))
						{
							//ソレまで抽選待機.
							unitList[i].waitTime -= dt;
							if (unitList[i].waitTime <= 0f)
							{
								UnitController uc = unitList[i].unit;
								if (!uc.isDead)
								{
									uc.UnitSetActive();
									
									float fDistance = Vector3.Distance(CameraController.instance.cachedTransform.position, uc.cachedTransform.position);
									if (fDistance < CameraController.instance.fieldCamera.farClipPlane)
									{
										Instantiate(UnitParam.instance.dropEndEffect, uc.cachedTransform.position, uc.cachedTransform.rotation);
									}
								}
								enemyUnits.Add(uc);
								GameController.instance.OnEnemyEntryByTime(uc);

								//吹き飛びノックバックドロップリストに追加
								switch (uc.entryUnit.entryEffect)
								{
									case EntryEffect.KnockBack:
									case EntryEffect.KnockBackX3:
									case EntryEffect.KnockBackX9:
									ucList.Add(uc);
									break;

									case EntryEffect.Flash:
									ucList_Flash.Add(uc);
									break;

									default:
									ucList_None.Add(uc);
									break;
								}
							}
						}
						break;

					// wingman is set for every WingmanHP entry that is still one here, because
					// entries without a match were turned into GameStart during setup.
					case TimePivot.WingmanHP:
						//ウィングマンのHPが指定閾値以下になるまで待ちます。
						if (unitList[i].wingman.hp * 100 <= unitList[i].wingman.maxHP * unitList[i].pivotThreshold)
						{
							//ソレまで抽選待機.
							unitList[i].waitTime -= dt;
							if (unitList[i].waitTime <= 0f)
							{
								UnitController uc = unitList[i].unit;
								if (!uc.isDead)
								{
									uc.UnitSetActive();
									
									float fDistance = Vector3.Distance(CameraController.instance.cachedTransform.position, uc.cachedTransform.position);
									if (fDistance < CameraController.instance.fieldCamera.farClipPlane)
									{
										Instantiate(UnitParam.instance.dropEndEffect, uc.cachedTransform.position, uc.cachedTransform.rotation);
									}
								}
								enemyUnits.Add(uc);
								GameController.instance.OnEnemyEntryByTime(uc);

								//吹き飛びノックバックドロップリストに追加
								switch (uc.entryUnit.entryEffect)
								{
									case EntryEffect.KnockBack:
									case EntryEffect.KnockBackX3:
									case EntryEffect.KnockBackX9:
									ucList.Add(uc);
									break;

									case EntryEffect.Flash:
									ucList_Flash.Add(uc);
									break;

									default:
									ucList_None.Add(uc);
									break;
								}
							}
						}
						break;
					}
				}
			}

			//ゆらゆら制御（エントリーユニット対象）
			if (ucList.Count() > 0)
			{
				//スポーンエフェクト中で無いならコルーチン起動
				if (StageEffectController.instance.bPlayingAppearanceCamera == false)
				{
					// The camera centres on the unit with the largest absolute z among all units
					// that entered this frame; the knock-back list seeds the choice and the Flash
					// and plain lists can still replace it.
					Vector3 vecCenter = default(Vector3);
					//ターゲットユニットを探す
					UnitController TargetUC = null;
					foreach (UnitController uc in ucList)
					{
						if (TargetUC == null)
						{
							TargetUC = uc;
						}
						else
						{
							//このステージに出現する予定の敵を総当たりで比較して、
							//Z値が最も大きい敵を抽出する
							if (Mathf.Abs(uc.transform.position.z) > Mathf.Abs(TargetUC.transform.position.z))
							{
								TargetUC = uc;
							}
						}
					}
					foreach (UnitController uc in ucList_Flash)
					{
						//このステージに出現する予定の敵を総当たりで比較して、
						//Z値が最も大きい敵を抽出する
						if (Mathf.Abs(uc.transform.position.z) > Mathf.Abs(TargetUC.transform.position.z))
						{
							TargetUC = uc;
						}
					}
					foreach (UnitController uc in ucList_None)
					{
						//このステージに出現する予定の敵を総当たりで比較して、
						//Z値が最も大きい敵を抽出する
						if (Mathf.Abs(uc.transform.position.z) > Mathf.Abs(TargetUC.transform.position.z))
						{
							TargetUC = uc;
						}
					}
					//センターはターゲットの座標
					vecCenter = TargetUC.transform.position;
					if (null != TargetUC)
					{
						StartCoroutine(StageEffectController.instance.PlayEnemyAppearCamera(vecCenter));
					}
				}
			}
			//フラッシュ演出ドロップリストのみ出現時はスロー再生
			else if (ucList_Flash.Count() > 0)
			{
				// Frames with only Flash entries play slow motion instead, unless the appearance
				// camera or a slow motion is already running.
				if (StageEffectController.instance.bPlayingAppearanceCamera == false && StageEffectController.instance.bPlayingSlowInFlash == false)
				{
					StartCoroutine(StageEffectController.instance.PlaySlowMotion());
				}
			}

			yield return null;

		} while (update);

		isAllEnemiesInstantiated = true;
	}

	/// <summary>
	/// Creates the map's NPCs and enemy groups from the game info and starts the timed entry.
	/// Enemies and mimics wait inactive; a mimic is woken by its treasure box.
	/// </summary>
	public IEnumerator ShowInstances()
	{
		// Uses the map id set by InitShowInstances.
		movies = MstMovie.instance.list.FindAll(it => it.mapId == mstMapId);
		List<EnemyListData> unitList = new List<EnemyListData>();
		if (gameInfo != null)
		{
			// Yielding each returned Coroutine makes Unity wait for it before the next unit is
			// requested.
			foreach (EntryUnit eu in gameInfoMap.npcUnits)
			{
				MstNpc.Param npc = MstNpc.instance.Search((int)eu.id);
				// NPCs take their position id from their master row, or 0 when no row is found.
				yield return CreateUnit(eu, UnitControllerBase.Side.Npc, (npc != null) ? npc.position : 0, (uc, option) =>
				{
					// Progress runs before the null check, so the gauge advances even when no unit
					// comes back.
					Progress();
					if (uc != null)
					{
						npcUnits.Add(uc);
					}
				});
			}
			foreach (GameInfo.Group group in gameInfoMap.groups)
			{
				List<UnitController> groupUnits = new List<UnitController>();
				foreach (EntryUnit eu in group.enemyUnits)
				{
					yield return CreateUnit(eu, UnitControllerBase.Side.Enemy, eu.position, (uc, option) =>
					{
						Progress();
						if (uc == null)
						{
							return;
						}
						uc.enemyId = (int)eu.id;
						// Enemies start inactive; ShowInstancesByTime activates them when their
						// entry is due.
						uc.gameObject.SetActive(false);
						if (eu.boss)
						{
							boss = uc;
							// A raid's boss enters the battle with the raid's hp left.
							if (gameInfo.raidStage != null)
							{
								uc.InitHP(gameInfo.raidStage.hp);
							}
						}
						groupUnits.Add(uc);
						// Entry data is copied into a new EnemyListData, so rewriting it later
						// leaves the EntryUnit untouched.
						unitList.Add(new EnemyListData { id = uc.enemyId, timePivot = eu.timePivot, pivotThreshold = eu.pivotThreshold, pivotOption = eu.pivotOption, waitTime = eu.waitTime, unit = uc });
					});
				}
				UnitController mimic = null;
				if (group.mimicUnit != null)
				{
					// A mimic gets no Progress call and skips the timetable; it goes straight into
					// enemyUnits while inactive.
					yield return CreateUnit(group.mimicUnit, UnitControllerBase.Side.Enemy, 0, (uc, option) => { mimic = uc; });
					if (mimic != null)
					{
						mimic.gameObject.SetActive(false);
						enemyUnits.Add(mimic);
					}
				}
				// A negative treasure id means the group has no treasure box; Array.Find yields
				// null when no treasure carries the id.
				if (0 <= group.treasureId)
				{
					TreasureBoxController.instance.AddTreasureBox(groupUnits, mimic, Array.Find(gameInfo.treasures, it => it.id == group.treasureId));
				}
			}
		}
		// Started rather than yielded, so ShowInstances completes while the timed entry keeps
		// running.
		StartCoroutine(ShowInstancesByTime(gameInfoMap, unitList));
	}

	/// <summary>
	/// A unit stands at the UnitPosition with the given id (the map's own origin when there is
	/// none), moved by its z offset.
	/// </summary>
	Coroutine CreateUnit(EntryUnit eu, UnitControllerBase.Side side, int position, Action<UnitController, int> onComplete)
	{
		// Searches every UnitPosition in the scene on each call and returns the factory's
		// coroutine so callers can yield on it.
		UnitPosition up = Array.Find(FindObjectsOfType<UnitPosition>(), it => it.id == position);
		Transform tr = (up != null) ? up.transform : transform;
		return UnitFactory.instance.CreateUnit(eu, tr.position + new Vector3(0f, 0f, eu.positionOffsetZ), tr.rotation, side, 0, onComplete);
	}

	/// <summary>
	/// Advances the progress gauge by one cell; InitLoadObjCount sets how many cells there are.
	/// </summary>
	public void Progress()
	{
		ProgressGauge.SIncCell();
	}

	/// <summary>
	/// The total is the front, friend and summon units plus the map's NPCs and every group's
	/// enemies; mimics are not counted, matching ShowInstances, which calls Progress for NPCs and
	/// group enemies only. Without gameInfo the gauge gets zero cells.
	/// </summary>
	private void InitLoadObjCount()
	{
		int count = 0;
		if (gameInfo != null)
		{
			count += gameInfo.frontUnits.Length;
			count += gameInfo.friendUnits.Length;
			count += gameInfo.summonUnits.Length;
			count += gameInfoMap.npcUnits.Length;
			foreach (GameInfo.Group group in gameInfoMap.groups)
			{
				count += group.enemyUnits.Length;
			}
		}
		ProgressGauge.SInitCell(count);
	}

	/// <summary>
	/// Resolves the master stage and map, then prepares the map for its type. Returns false when
	/// the camera path has fewer than two points or the map data cannot be found, leaving mapType
	/// and the gates unset. It must run before ShowInstances, which reads gameInfo, gameInfoMap and
	/// mstMapId, and before ShowInstancesByTime, which reads mapType.
	/// </summary>
	public bool InitShowInstances()
	{
		if (cameraPath.Length < 2)
		{
			return false;
		}
		
		// A stage started with game info uses the map at StageLoader.mapOrder.
		if (StageLoader.gameInfo != null)
		{
			gameInfo = StageLoader.gameInfo;
			gameInfoMap = gameInfo.maps[StageLoader.mapOrder];
		}
		if (gameInfo != null)
		{
			mstStage = MstStage.instance.Search(gameInfo.stageId);
			mstMapId = gameInfoMap.mapId;
			mstMap = MstMap.instance.Search(mstMapId);
		}
		else if (StageLoader.mstStage == null)
		{
			// With no stage chosen at all, the map model comes from the scene name: a scene named
			// Map12 gives 12. The first stage whose map has that model is used, and mstMapId
			// becomes 0 when none matches.
			int mapModel = 0;
			if (int.TryParse(Application.loadedLevelName.Replace("Map", string.Empty), out mapModel) == false)
			{
				return false;
			}
			List<MstMap.Param> maps = MstMap.instance.list.FindAll(it => it.mapModel == mapModel);
			if (maps.Count == 0)
			{
				return false;
			}
			mstStage = MstStage.instance.list.Find(it => maps.Exists(jt => jt.id == it.mapId));
			if (mstStage != null)
			{
				mstMapId = mstStage.mapId;
			}
			else
			{
				mstMapId = 0;
			}
			mstMap = MstMap.instance.Search(mstMapId);
		}
		else
		{
			mstStage = StageLoader.mstStage;
			// The map id is offset by the map order, and the master map lookup uses that offset
			// map id.
			mstMapId = mstStage.mapId + StageLoader.mapOrder;
			mstMap = MstMap.instance.Search(mstMapId);
			if (mstMap == null)
			{
				return false;
			}
		}
		InitLoadObjCount();
		// Without master map data the map is treated as Normal with the default winning condition.
		mapType = (mstMap == null ? MapType.Normal : mstMap.mapType);
		winningCondition = (mstMap == null ? WinningCondition.Default : mstMap.winningCondition);
		if (playerDestination != null)
		{
			// The listed types hide the player destination; any other type, Normal included, keeps
			// it.
			if (mapType == MapType.BattleRoyal || mapType == MapType.Boss || mapType == MapType.TowerDefense || mapType == MapType.LineDefense || mapType == MapType.Movie || mapType == MapType.NormalRaid || mapType == MapType.MultiRaid || mapType == MapType.TeamBattle)
			{
				playerDestination.gameObject.SetActive(false);
			}
		}
		if (playerDestinationForLineDefense != null && mapType != MapType.LineDefense)
		{
			playerDestinationForLineDefense.gameObject.SetActive(false);
		}



		// On these types the enemy destination is hidden; LineDefense and TowerDefense keep it as
		// the start gate.
		if (enemyDestination != null)
		{
			if (mapType == MapType.BattleRoyal || mapType == MapType.Boss || mapType == MapType.Normal || mapType == MapType.NormalRaid || mapType == MapType.Movie || mapType == MapType.TeamBattle || mapType == MapType.MultiRaid)
			{
				enemyDestination.gameObject.SetActive(false);
				//※printON... enemyDestinationは消えてなくなる
				enemyDestination = null;
			}
		}

		//ライン防衛モード以外はゴールとスタート地点の門を使わない.
		if (mstStage != null)
		{
			// Gate HP comes from the stage: the LineDefense goal gate gets enemyBaseHp with true,
			// the start gate playerBaseHp with false, and both use baseSkillDamageCut.
			if (playerDestinationForLineDefense != null && mapType == MapType.LineDefense)
			{
				BreakableObject destinationBO = playerDestinationForLineDefense.GetComponent<BreakableObject>();
				destinationBO.SetInitialHp(mstStage.enemyBaseHp, mstStage.baseSkillDamageCut, true);
			}
			if (enemyDestination != null)
			{
				if (mapType == MapType.LineDefense || mapType == MapType.TowerDefense)
				{
					BreakableObject destinationBO = enemyDestination.GetComponent<BreakableObject>();
					destinationBO.SetInitialHp(mstStage.playerBaseHp, mstStage.baseSkillDamageCut, false);
				}
			}
		}
		return true;
	}

	/// <summary>
	/// For every FieldTrigger under the map, fills the fairy, leader and NPC messages from the
	/// speech lists, taking a row from ovrSpeeches before defSpeeches for the same trigger, then
	/// calls Init on the trigger. Each message is one of up to three texts picked at random, with
	/// the voice from the same slot.
	/// </summary>
	public void SpeechInit(List<MstSpeech.Param> defSpeeches, List<MstSpeech.Param> ovrSpeeches)
	{
		FieldTrigger[] triggers = GetComponentsInChildren<FieldTrigger>();
		for (int i = 0; i < triggers.Length; i++)
		{
			//妖精発言の初期化
			{
				//その場限りの再生でない場合は時間指定を反映する
				MstSpeech.Param data = ovrSpeeches.Find(it => it.speechTrigger == SpeechTrigger.FairyFieldTrigger && it.targetId == triggers[i].triggerId);
				if (data == null)
				{
					data = defSpeeches.Find(it => it.speechTrigger == SpeechTrigger.FairyFieldTrigger && it.targetId == triggers[i].triggerId);
				}

				if (data != null)
				{
					FieldTrigger.MessageData md = new FieldTrigger.MessageData();
					md.id = data.iconId;
					List<string> messages = new List<string>();
					List<string> voices = new List<string>();
					// Messages and voices grow together, so one random index picks a matching
					// pair; a row with no text leaves message and voice unset.
					if (!string.IsNullOrEmpty(data.messageA))
					{
						messages.Add(data.messageA);
						voices.Add(data.voiceA);
					}
					if (!string.IsNullOrEmpty(data.messageB))
					{
						messages.Add(data.messageB);
						voices.Add(data.voiceB);
					}
					if (!string.IsNullOrEmpty(data.messageC))
					{
						messages.Add(data.messageC);
						voices.Add(data.voiceC);
					}
					if (0 < messages.Count)
					{
						int index = UnityEngine.Random.Range(0, messages.Count);
						md.message = MovieTextFilter.PreFilter(messages[index]);
						md.voice = voices[index];
					}
					// A non-positive duration is stored as -1, and any non-zero optionParam1 marks
					// the message as play-once.
					md.duration = (data.duration <= 0f) ? -1f : data.duration;
					md.onlyOnce = (0f != data.optionParam1);
					md.played = false;
					triggers[i].fairyMessageData = md;
				}
			}
			
			//リーダー発言の初期化
			{
				//その場限りの再生でない場合は時間指定を反映する
				MstSpeech.Param data = ovrSpeeches.Find(it => it.speechTrigger == SpeechTrigger.LeaderFieldTrigger && it.targetId == triggers[i].triggerId);
				if (data == null)
				{
					data = defSpeeches.Find(it => it.speechTrigger == SpeechTrigger.LeaderFieldTrigger && it.targetId == triggers[i].triggerId);
				}

				if (data != null)
				{
					FieldTrigger.MessageData md = new FieldTrigger.MessageData();
					md.id = data.iconId;
					List<string> messages = new List<string>();
					List<string> voices = new List<string>();
					if (!string.IsNullOrEmpty(data.messageA))
					{
						messages.Add(data.messageA);
						voices.Add(data.voiceA);
					}
					if (!string.IsNullOrEmpty(data.messageB))
					{
						messages.Add(data.messageB);
						voices.Add(data.voiceB);
					}
					if (!string.IsNullOrEmpty(data.messageC))
					{
						messages.Add(data.messageC);
						voices.Add(data.voiceC);
					}
					if (0 < messages.Count)
					{
						int index = UnityEngine.Random.Range(0, messages.Count);
						md.message = MovieTextFilter.PreFilter(messages[index]);
						md.voice = voices[index];
					}
					md.duration = (data.duration <= 0f) ? -1f : data.duration;
					md.onlyOnce = (0f != data.optionParam1);
					md.played = false;
					triggers[i].leaderMessageData = md;
				}
			}
			
			//ＮＰＣ発言リストの初期化
			{
				// unitids stays sorted and distinct: BinarySearch returns the complement of the
				// insertion point when an icon id is absent. Example: override icons 5 and 3 plus
				// default icons 3 and 8 give 3, 5, 8.
				List<int> unitids = new List<int>();
				{
					List<MstSpeech.Param> datas = ovrSpeeches.FindAll(it => it.speechTrigger == SpeechTrigger.NpcFieldTrigger && it.targetId == triggers[i].triggerId);
					foreach (MstSpeech.Param data in datas)
					{
						int index = unitids.BinarySearch(data.iconId);
						if (index < 0)
						{
							unitids.Insert(~index, data.iconId);
						}
					}

					datas = defSpeeches.FindAll(it => it.speechTrigger == SpeechTrigger.NpcFieldTrigger && it.targetId == triggers[i].triggerId);
					foreach (MstSpeech.Param data in datas)
					{
						int index = unitids.BinarySearch(data.iconId);
						if (index < 0)
						{
							unitids.Insert(~index, data.iconId);
						}
					}
				}

				List<FieldTrigger.MessageData> mdatas = new List<FieldTrigger.MessageData>();
				// One message per icon id, in ascending order, with an override row winning over a
				// default row.
				foreach (int unitid in unitids)
				{
						//その場限りの再生でない場合は時間指定を反映する
						MstSpeech.Param data = ovrSpeeches.Find(it => it.speechTrigger == SpeechTrigger.NpcFieldTrigger && it.targetId == triggers[i].triggerId && it.iconId == unitid);
						if (data == null)
						{
							data = defSpeeches.Find(it => it.speechTrigger == SpeechTrigger.NpcFieldTrigger && it.targetId == triggers[i].triggerId && it.iconId == unitid);
						}

						if (data != null)
						{
							FieldTrigger.MessageData md = new FieldTrigger.MessageData();
							md.id = data.iconId;
							List<string> messages = new List<string>();
							List<string> voices = new List<string>();
							if (!string.IsNullOrEmpty(data.messageA))
							{
								messages.Add(data.messageA);
								voices.Add(data.voiceA);
							}
							if (!string.IsNullOrEmpty(data.messageB))
							{
								messages.Add(data.messageB);
								voices.Add(data.voiceB);
							}
							if (!string.IsNullOrEmpty(data.messageC))
							{
								messages.Add(data.messageC);
								voices.Add(data.voiceC);
							}
							if (0 < messages.Count)
							{
								int index = UnityEngine.Random.Range(0, messages.Count);
								md.message = MovieTextFilter.PreFilter(messages[index]);
								md.voice = voices[index];
							}
							md.duration = (data.duration <= 0f) ? -1f : data.duration;
							md.onlyOnce = (0f != data.optionParam1);
							md.played = false;
							mdatas.Add(md);
						}
				}
				triggers[i].npsMessageDatas = mdatas.ToArray();
				
				//トリガーの初期化
				triggers[i].Init();
			}
		}
	}

	/// <summary>
	/// Returns an x for pos taken along the camera path. For each segment it finds the nearest
	/// point and its distance, picks the closest segment, then blends toward the nearer
	/// neighbouring segment's point. When the neighbours are equally far, or there is only one
	/// segment, the nearest point's x is returned unblended.
	/// </summary>
	public float GetSphereCenterX(Vector3 pos)
	{
		// The buffers are resized if cameraPath has been replaced since Awake.
		if (this.pathLength.Length != this.cameraPath.Length - 1)
		{
			this.pathLength = new float[this.cameraPath.Length - 1];
		}
		if (this.nearestPos.Length != this.cameraPath.Length - 1)
		{
			this.nearestPos = new Vector3[this.cameraPath.Length - 1];
		}
		int index = 0;
		float nearestLength = float.MaxValue;
		for (int i = 0; i < this.cameraPath.Length - 1; i++)
		{
			Vector3 segmentStart = this.cameraPath[i].position;
			Vector3 segmentEnd = this.cameraPath[i + 1].position;
			Vector3 direction = segmentEnd - segmentStart;
			float segmentLength = direction.magnitude;
			direction /= segmentLength;
			// projection is the distance along the segment to the foot of the perpendicular; below
			// 0 or beyond the segment length the nearest point clamps to an end.
			float projection = Vector3.Dot(pos - segmentStart, direction);
			if (projection < 0f)
			{
				this.nearestPos[i] = segmentStart;
			}
			else if (projection > segmentLength)
			{
				this.nearestPos[i] = segmentEnd;
			}
			else
			{
				this.nearestPos[i] = direction * projection + segmentStart;
			}
			this.pathLength[i] = (this.nearestPos[i] - pos).magnitude;
			if (this.pathLength[i] < nearestLength)
			{
				nearestLength = this.pathLength[i];
				index = i;
			}
		}
		// The next segment is nearer than the previous one, or there is no previous one, so the
		// blend goes forward.
		if (index != this.pathLength.Length - 1 && (index == 0 || this.pathLength[index - 1] > this.pathLength[index + 1]))
		{
			if (index == 0)
			{
				// First segment: t = d0/(d0+d1). Example: d0=1 and d1=3 give t=0.25, a quarter of
				// the way from nearest[0] toward nearest[1].
				return Vector3.Lerp(this.nearestPos[index], this.nearestPos[index + 1], this.pathLength[index] / (this.pathLength[index] + this.pathLength[index + 1])).x;
			}
			// Interior case scales that ratio by (d[i+1]-d[i-1])/(d[i]-d[i-1]). Example: distances
			// 4, 1, 2 around i give (-2/-3)*(1/3) = 2/9, about 0.22 toward the next segment's
			// point.
			return Vector3.Lerp(this.nearestPos[index], this.nearestPos[index + 1], (this.pathLength[index + 1] - this.pathLength[index - 1]) / (this.pathLength[index] - this.pathLength[index - 1]) * this.pathLength[index] / (this.pathLength[index] + this.pathLength[index + 1])).x;
		}
		else
		{
			// Mirror case: the previous segment is nearer, or this is the last segment, so the
			// same formulas blend backward.
			if (index != 0 && (index == this.pathLength.Length - 1 || this.pathLength[index - 1] < this.pathLength[index + 1]))
			{
				if (index == this.pathLength.Length - 1)
				{
					return Vector3.Lerp(this.nearestPos[index], this.nearestPos[index - 1], this.pathLength[index] / (this.pathLength[index] + this.pathLength[index - 1])).x;
				}
				return Vector3.Lerp(this.nearestPos[index], this.nearestPos[index - 1], (this.pathLength[index - 1] - this.pathLength[index + 1]) / (this.pathLength[index] - this.pathLength[index + 1]) * this.pathLength[index] / (this.pathLength[index] + this.pathLength[index - 1])).x;
			}
			
			return this.nearestPos[index].x;
		}
	}

	/// <summary>
	/// True when a ray cast straight down from 100 units above pos hits the navmesh collider;
	/// Collider.Raycast tests only that collider, so other scene geometry cannot block it.
	/// </summary>
	public bool IsNavmeshPos(Vector3 pos)
	{
		RaycastHit hitInfo;
		return navmeshCollider.Raycast(new Ray(pos + Vector3.up * 100f, Vector3.down), out hitInfo, float.MaxValue);
	}

	/// <summary>
	/// Adds RealTimeAnimation to every playing Animation and RealTimeParticle to every playing
	/// ParticleSystem in the scene that is not under a UnitController and lacks one already, and
	/// switches off animatePhysics on those animations. Anything that starts playing later is
	/// covered only by a later call.
	/// </summary>
	public void StartRealTimeControl()
	{
		foreach (Animation a in FindObjectsOfType<Animation>())
		{
			if (a.isPlaying == true && null == a.gameObject.GetComponentInParent<UnitController>() && null == a.gameObject.GetComponent<RealTimeAnimation>())
			{
				a.animatePhysics = false;
				a.gameObject.AddComponent<RealTimeAnimation>();
			}
		}
		foreach (ParticleSystem p in FindObjectsOfType<ParticleSystem>())
		{
			if (p.isPlaying == true && null == p.gameObject.GetComponentInParent<UnitController>() && null == p.gameObject.GetComponent<RealTimeParticle>())
			{
				p.gameObject.AddComponent<RealTimeParticle>();
			}
		}
	}
	/// <summary>
	/// Removes every RealTimeAnimation and RealTimeParticle in the scene, whichever code added
	/// them.
	/// </summary>
	public void StopRealTimeControl()
	{
		foreach (RealTimeAnimation a in FindObjectsOfType<RealTimeAnimation>())
		{
			Destroy(a);
		}
		foreach (RealTimeParticle p in FindObjectsOfType<RealTimeParticle>())
		{
			Destroy(p);
		}
	}
}
