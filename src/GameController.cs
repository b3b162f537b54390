/*
 * Runs one battle map from loading to result. It builds the player's units from the game info,
 * then checks the current map type's win and loss rules once per frame. On victory or defeat it
 * stops combat, writes unit HP and map progress back into the game info, and reports to the
 * server. It then moves on to the next map, the continue screen, the result scene or the home
 * menu. Awake sets the static instance, Start chains the database loads before Loading, and
 * Loading starts CheckClearCondition only after the start tap; other components call back through
 * DropUnit, OnDead, OnBaseAttack, OnEnemyEntryByTime and the unit queries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class GameController : MonoBehaviour
{
	/// <summary>
	/// Phase of the battle. Awake sets it to Initialize, CheckClearCondition sets InGame once the
	/// start effect is showing, and Victory or Defeat set their own value as they begin;
	/// forcusUnit, needWipeout, needNPCTouchdown and IsAttackPhase give their answers only in the
	/// phases they test.
	/// </summary>
	public enum State
	{
		Initialize,
		InGame,
		Victory,
		Defeat,
		Loading = Initialize,	// 読み込み中は Initialize のまま
	}
	
	/// <summary>
	/// Assigned in Awake and never cleared here. Other components reach the battle through it, so
	/// only one controller per scene is expected.
	/// </summary>
	public static GameController instance { get; private set; }
	
	/// <summary>
	/// The first unit created from the front entries in Loading; it stays null when the game info
	/// has no front units. The Normal and BattleRoyal checks in CheckClearCondition read
	/// leader.isDead directly, so those maps need a front unit.
	/// </summary>
	public UnitController leader { get; private set; }
	/// <summary>
	/// Picks the unit the player should follow. While InGame on an NPC-touchdown map, it returns
	/// the first living NPC once playerTarget counts a player try; on the after-wipeout variant
	/// this also waits until all enemies are dead. After a defeat on those maps with the leader
	/// still alive, it returns the NPC recorded by OnDead. In every other case it returns null.
	/// </summary>
	public UnitController forcusUnit
	{
		get
		{
			if (state == GameController.State.InGame)
			{
				if (Map.instance.mapType == MapType.Normal)
				{
					if (Map.instance.winningCondition == WinningCondition.NPCTouchdown)
					{
						// A player try must already be recorded; until then no NPC is singled out.
						// The list is scanned in order, so the earliest living NPC wins.
						if (0 < playerTarget.tryPlayer)
						{
							for (int i = 0; i < Map.instance.npcUnits.Count; ++i)
							{
								if (!Map.instance.npcUnits[i].isDead)
								{
									return Map.instance.npcUnits[i];
								}
							}
						}
					}
					else if (Map.instance.winningCondition == WinningCondition.NPCTouchdownAfterWipeout)
					{
						if (IsAllEnemyDead())
						{
							if (0 < playerTarget.tryPlayer)
							{
								for (int i = 0; i < Map.instance.npcUnits.Count; ++i)
								{
									if (!Map.instance.npcUnits[i].isDead)
									{
										return Map.instance.npcUnits[i];
									}
								}
							}
						}
					}
				}
			}
			else if (state == GameController.State.Defeat)
			{
				if (Map.instance.mapType == MapType.Normal)
				{
					if (Map.instance.winningCondition == WinningCondition.NPCTouchdown)
					{
						// On these maps Defeat comes from leader death, all NPCs dying or Retire,
						// so a living leader means the loss came from the NPC side or a
						// retirement.
						if (!leader.isDead)
						{
							return lastDeadNPC;
						}
					}
					else if (Map.instance.winningCondition == WinningCondition.NPCTouchdownAfterWipeout)
					{
						if (!leader.isDead)
						{
							return lastDeadNPC;
						}
					}
				}
			}
			return null;
		}
	}
	/// <summary>
	/// May still point at a unit that has died or been disabled since it was set; the getter
	/// replaces it lazily.
	/// </summary>
	UnitController _centerUnit;
	/// <summary>
	/// If the stored unit is inactive or dead, it is replaced by the active, living player unit
	/// nearest to that unit's last position, and the choice is kept for later calls. If no unit
	/// qualifies, the dead or inactive unit stays stored and is returned anyway. A null field is
	/// returned as null without a search.
	/// </summary>
	public UnitController centerUnit
	{
		get
		{
			if (_centerUnit == null)
			{
				return null;
			}
			if (!_centerUnit.gameObject.activeSelf
				|| _centerUnit.isDead)
			{
				Vector3 pos = _centerUnit.cachedTransform.position;
				// A large starting value so any living unit beats it. Squared distances are
				// compared, which keeps the same order as real distances without a square root.
				float dist = 1000000f;
				foreach (var it in playerUnits)
				{
					if (it.gameObject.activeSelf && !it.isDead)
					{
						Vector3 itp = it.cachedTransform.position;
						float d = (pos - itp).sqrMagnitude;
						if (d < dist)
						{
							dist = d;
							_centerUnit = it;
						}
					}
				}
			}
			return _centerUnit;
		}
		private set
		{
			_centerUnit = value;
		}
	}
	
	/// <summary>
	/// Copied from the Map after ShowInstances in Loading. It is null on maps without one, and the
	/// Boss and raid checks treat a null boss the same as a dead one.
	/// </summary>
	public UnitController boss { get; private set; }
	/// <summary>
	/// Only this class changes it, through Awake, CheckClearCondition, Victory and Defeat.
	/// </summary>
	public State state { get; private set; }
	/// <summary>
	/// The unit the clear camera follows in Victory. When nothing has set it, Victory falls back to
	/// centerUnit, and Normal and Movie maps then override it with their own choice.
	/// </summary>
	public UnitController clearTriggerUnit { get; set; }
	
	/// <summary>
	/// Polled by CheckClearCondition each frame. On raid maps it ends the map in Victory (marked as
	/// a retreat if the boss lives) and elsewhere in Defeat; Defeat also withholds the continue
	/// offer while it is set.
	/// </summary>
	public bool Retire { get; set; }
	
	/// <summary>
	/// Spawned at the leader in Loading, only when both the prefab and a leader exist.
	/// </summary>
	[SerializeField] private GameObject fairyPrefab = null;
	/// <summary>
	/// Spawned at the player destination on touchdown-type victories, but only when the clear
	/// camera will play; goalEffectSEPrefab is used instead when the camera is skipped.
	/// </summary>
	[SerializeField] private GameObject goalEffectPrefab = null;
	[SerializeField] private GameObject goalEffectSEPrefab = null;
	/// <summary>
	/// Holds every player unit Loading created, including summon cards that start hidden, plus
	/// units added by DropUnit. A unit's index in this list picks its formation offset, and
	/// inactive entries count as absent in the life checks.
	/// </summary>
	List<UnitController> playerUnits = new List<UnitController>();
	public UnitConfig m_UnitConfig;
	public FairyController fairy;
	bool bInKnockback;
	float _StartSlowTime;
	/// <summary>
	/// Set by OnDead whenever an NPC dies, so it holds the most recent NPC death; forcusUnit
	/// returns it after a defeat.
	/// </summary>
	UnitController lastDeadNPC;
	/// <summary>
	/// Collects the map start, unit deaths, base attacks and the map end in order. Commit and
	/// revert copy it into the game info, replacing what was there.
	/// </summary>
	public List<BattleEvent> battleLog = new List<BattleEvent>();

	/// <summary>
	/// Together with stageDurability, set from the stage's playerBaseHp in Loading when mstStage
	/// exists; otherwise both keep their default of 0.
	/// </summary>
	public int stageDurabilityMax { get; set; }
	/// <summary>
	/// Lowered by OnBaseAttack and never below 0. The Boss and raid checks end the map once it
	/// reaches 0, so a stage without mstStage starts at 0 on those maps.
	/// </summary>
	public int stageDurability { get; set; }
	/// <summary>
	/// The PlayerTarget on the map's player destination, or null when the map has none. The Normal
	/// win rules, forcusUnit and the two need checks read its try counts without a null check.
	/// </summary>
	public PlayerTarget playerTarget { get; private set; }

	/// <summary>
	/// Runs before Start, so instance and state are ready before any loading begins.
	/// </summary>
	void Awake()
	{
		instance = this;
		state = State.Initialize;
		// vSync is switched off because Unity ignores targetFrameRate while vSyncCount is
		// non-zero.
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = Player.GAMEFRAMERATE;
		StageLoader.enterBattleScene = true;
	}

	/// <summary>
	/// The unit database must finish before the effect database starts, and both before Loading
	/// runs, because each step starts only inside the previous callback.
	/// </summary>
	void Start()
	{
		UnitDatabase.Initialize(() =>
		{
			EffectDatabase.Initialize(() =>
			{
				StartCoroutine(Loading());
			});
		});
	}

	/// <summary>
	/// Builds the player's side and the map's units from the game info behind the loading screen,
	/// then shows the stage title, waits for the start tap and starts the win/loss check. Front
	/// units (the first is the leader) and friends take the field at once; summons become cards.
	/// </summary>
	IEnumerator Loading()
	{
		// Map instances and the stage UI are set up before any unit is created, because unit
		// creation reports progress to the Map.
		Map.instance.InitShowInstances();
		StageInterfaceController.instance.Init();
		GameInfo gameInfo = Map.instance.gameInfo;
		List<UnitController> cards = new List<UnitController>();
		if (gameInfo != null)
		{
			// The groups are handled in this order: front, friend, summon. The leader and the
			// first formation slots therefore come from front units, and friend units take the
			// next slots.
			EntryUnit[][] entries = { gameInfo.frontUnits, gameInfo.friendUnits, gameInfo.summonUnits };
			for (int i = 0; i < entries.Length; ++i)
			{
				foreach (EntryUnit eu in entries[i])
				{
					InitHelper(eu);
					UnitController uc = null;
					// Yielding on CreateUnit finishes each unit before the next starts. The
					// callback hands the unit back through uc; if it leaves uc null, progress is
					// still advanced and the entry is skipped.
					yield return UnitFactory.instance.CreateUnit(eu, Map.instance.playerPosition.position, Map.instance.playerPosition.rotation, UnitControllerBase.Side.Player, 0, (u, option) => { uc = u; });
					Map.instance.Progress();
					if (uc == null)
					{
						continue;
					}
					// Restores the HP and skill reserve flag saved for this entry, so damage taken
					// on an earlier map of the stage carries into this one.
					LoadUnitHP(uc);
					LoadingMascot(uc);
					if (entries[i] == gameInfo.summonUnits)
					{
						// Summons start hidden and are given to the command mode as cards. They
						// keep their place in playerUnits, but no formation is set here; DropUnit
						// assigns one from that index when the card is played.
						uc.gameObject.SetActive(false);
						cards.Add(uc);
					}
					else
					{
						// Only the first front unit that was created becomes leader and centre
						// unit; friend units never do, even when no front unit loads.
						if (leader == null && entries[i] == gameInfo.frontUnits)
						{
							leader = uc;
							centerUnit = uc;
						}
						// Offsets cycle through the five formation entries. For example, the sixth
						// unit in the list (count 5) gets 5 % 5 = 0, the same centre slot as the
						// first.
						uc.formation = formations[playerUnits.Count % formations.Length];
					}
					playerUnits.Add(uc);
				}
			}
		}
		// Shows the map's own instances only after the player side exists; the boss is read right
		// after it.
		yield return StartCoroutine(Map.instance.ShowInstances());
		boss = Map.instance.boss;
		if (Map.instance.mstStage != null)
		{
			stageDurabilityMax = stageDurability = Map.instance.mstStage.playerBaseHp;
		}
		if (Map.instance.playerDestination != null)
		{
			playerTarget = Map.instance.playerDestination.GetComponent<PlayerTarget>();
		}
		// Lines without a map are the defaults; this map's own lines override them.
		List<MstSpeech.Param> defSpeeches = MstSpeech.instance.list.FindAll(it => it.mapId == 0);
		List<MstSpeech.Param> ovrSpeeches = MstSpeech.instance.list.FindAll(it => it.mapId == Map.instance.mstMapId);
		Map.instance.SpeechInit(defSpeeches, ovrSpeeches);
		// Both speech lists go to the fairy as well as the Map, so the defaults and this map's
		// lines reach both speakers.
		if (leader != null && fairyPrefab != null)
		{
			GameObject go = (GameObject)Instantiate(fairyPrefab, leader.cachedTransform.position, leader.cachedTransform.rotation);
			fairy = go.GetComponent<FairyController>();
			fairy.Init(defSpeeches, ovrSpeeches);
		}
		CommandModeController.instance.Initialize(cards);

		// Closes the previous scene's loading screen once every unit and the UI are built, before
		// the opening camera plays.
		if (LoadingController.prevInstance != null)
		{
			LoadingController.prevInstance.EndLoading();
		}
		if (Map.instance.playOpeningMotion)
		{
			yield return StartCoroutine(CameraController.instance.PlayOpeningCamera(Map.instance.OpeningCamera));
		}
		// Movie maps skip the title and the start tap.
		StageInterfaceController.instance.GameStart(Map.instance.mapType != MapType.Movie);
		// Polled once per frame; the battle stays in the Initialize state until the start tap is
		// seen.
		while (!StageInterfaceController.instance.CheckStartTap())
		{
			yield return 0;
		}
		StageInterfaceController.instance.ActiveStartUI();
		if (BuffController.instance != null)
		{
			BuffController.instance.Init();
		}
		// Started without a yield, so Loading finishes here while the check loop keeps running on
		// its own.
		StartCoroutine(CheckClearCondition());
	}

	/// <summary>
	/// True only while InGame on a Normal map with an after-wipeout rule, when enemies remain but
	/// the side that has to reach the target already has. That side is the player for
	/// TouchdownAfterWipeout and an NPC for NPCTouchdownAfterWipeout.
	/// </summary>
	public bool needWipeout()
	{
		if (state == GameController.State.InGame)
		{
			if (Map.instance.mapType == MapType.Normal)
			{
				if (Map.instance.winningCondition == WinningCondition.TouchdownAfterWipeout)
				{
					if (!IsAllEnemyDead() && 0 < playerTarget.tryPlayer)
					{
						return true;
					}
				}
				else if (Map.instance.winningCondition == WinningCondition.NPCTouchdownAfterWipeout)
				{
					if (!IsAllEnemyDead() && 0 < playerTarget.tryNPC)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Time for which the NPC touchdown has been pending without a break; every call that does not
	/// reach the timing branch resets it to 0.
	/// </summary>
	float needNPCTouchdownTimer;

	/// <summary>
	/// Meant to be called every frame. It returns true once the player has reached the target, no
	/// NPC has yet, and this has held for more than 2 seconds of TimeProxy time across consecutive
	/// calls. At a steady delta of 0.02 s, the timer passes 2 on about the 101st call in a row.
	/// </summary>
	public bool needNPCTouchdown()
	{
		if (state == GameController.State.InGame)
		{
			if (Map.instance.mapType == MapType.Normal)
			{
				if (Map.instance.winningCondition == WinningCondition.NPCTouchdown)
				{
					// Two braceless ifs in a row: both conditions must hold before the timer
					// advances.
					if (0 < playerTarget.tryPlayer)
					if (playerTarget.tryNPC <= 0)
					{
						needNPCTouchdownTimer += TimeProxy.deltaTime;
						return 2f < needNPCTouchdownTimer;
					}
				}
				else if (Map.instance.winningCondition == WinningCondition.NPCTouchdownAfterWipeout)
				{
					if (IsAllEnemyDead())
					{
					if (0 < playerTarget.tryPlayer)
					if (playerTarget.tryNPC <= 0)
						{
							needNPCTouchdownTimer += TimeProxy.deltaTime;
							return 2f < needNPCTouchdownTimer;
						}
					}
				}
			}
		}
		// Any path that falls through here restarts the wait, so one frame outside the condition
		// starts the 2-second count again.
		needNPCTouchdownTimer = 0f;
		return false;
	}

	/// <summary>
	/// Writes the unit's live state back into the game info. Its entry is looked up by reference in
	/// each of the three entry arrays, and the state slot at the same index is marked active and
	/// gets the skill reserve flag and HP. The state lists are therefore assumed to run parallel to
	/// the entry arrays.
	/// </summary>
	void SaveUnitHP(UnitController uc)
	{
		if (Map.instance.gameInfo != null)
		{
			int ei = Array.FindIndex(Map.instance.gameInfo.frontUnits, it => it == uc.entryUnit);
			if (0 <= ei)
			{
				Map.instance.gameInfo.frontUnitStates[ei].active = true;
				Map.instance.gameInfo.frontUnitStates[ei].canReserveSkill = uc.GetCanReserveSkill();
				Map.instance.gameInfo.frontUnitStates[ei].hp = uc.hp;
			}
			ei = Array.FindIndex(Map.instance.gameInfo.summonUnits, it => it == uc.entryUnit);
			if (0 <= ei)
			{
				Map.instance.gameInfo.summonUnitStates[ei].active = true;
				Map.instance.gameInfo.summonUnitStates[ei].canReserveSkill = uc.GetCanReserveSkill();
				Map.instance.gameInfo.summonUnitStates[ei].hp = uc.hp;
			}
			ei = Array.FindIndex(Map.instance.gameInfo.friendUnits, it => it == uc.entryUnit);
			if (0 <= ei)
			{
				Map.instance.gameInfo.friendUnitStates[ei].active = true;
				Map.instance.gameInfo.friendUnitStates[ei].canReserveSkill = uc.GetCanReserveSkill();
				Map.instance.gameInfo.friendUnitStates[ei].hp = uc.hp;
			}
		}
	}

	/// <summary>
	/// The reverse of SaveUnitHP, applied right after creation in Loading. If an entry appeared in
	/// more than one array, the later lookup wins, with the friend slot last.
	/// </summary>
	void LoadUnitHP(UnitController uc)
	{
		if (Map.instance.gameInfo != null)
		{
			int ei = Array.FindIndex(Map.instance.gameInfo.frontUnits, it => it == uc.entryUnit);
			if (0 <= ei)
			{
				uc.SetCanReserveSkill(Map.instance.gameInfo.frontUnitStates[ei].canReserveSkill);
				uc.InitHP(Map.instance.gameInfo.frontUnitStates[ei].hp);
			}
			ei = Array.FindIndex(Map.instance.gameInfo.summonUnits, it => it == uc.entryUnit);
			if (0 <= ei)
			{
				// サモンユニットのリザーブ状態
				uc.SetCanReserveSkill(Map.instance.gameInfo.summonUnitStates[ei].canReserveSkill);
				uc.InitHP(Map.instance.gameInfo.summonUnitStates[ei].hp);
			}
			ei = Array.FindIndex(Map.instance.gameInfo.friendUnits, it => it == uc.entryUnit);
			if (0 <= ei)
			{
				// フレンドユニットのリザーブ状態
				uc.SetCanReserveSkill(Map.instance.gameInfo.friendUnitStates[ei].canReserveSkill);
				uc.InitHP(Map.instance.gameInfo.friendUnitStates[ei].hp);
			}
		}
	}

	// 初期化したヘルパー
	EntryUnit InitedHelper = null;

	/// <summary>
	/// Runs only on the first map of a stage and only while the previous loading screen is still
	/// around. The first friend-type entry is handed to that screen; later friends are ignored
	/// because InitedHelper is already set.
	/// </summary>
	void InitHelper(EntryUnit eu)
	{
		// ヘルパーを事前ロード
		if (StageLoader.mapOrder != 0)
		{
			return;
		}
		if (LoadingController.prevInstance == null)
		{
			return;
		}
		if (eu == null)
		{
			return;
		}
		if (eu.type != EntryUnit.ENTRYTYPE.FRIEND)
		{
			return;
		}

		// InitedHelper stays set for the rest of this controller's life, so LoadingMascot can
		// later match the created unit against it by reference.
		if (InitedHelper == null)
		{
			InitedHelper = eu;
			LoadingController.prevInstance.InitHelper(eu);
		}
	}

	// マスコットキャラ
	bool loadedMascot = false;
	
	/// <summary>
	/// Called for each unit right after creation in Loading. The unit built from the helper entry
	/// is passed to the loading screen, and the first unit with a moveSpeed of at least 0.5 becomes
	/// its display model.
	/// </summary>
	void LoadingMascot(UnitController model)
	{
		if (LoadingController.prevInstance == null
			|| model == null
			)
		{
			return;
		}

		if (InitedHelper != null && InitedHelper == model.entryUnit)
		{
			LoadingController.prevInstance.LoadHelper(model);
		}

		// Slow units are never used as the model, but a slow helper was already passed on above.
		if (model.mstUnit.moveSpeed < 0.5f)
		{
			return;
		}

		if (!loadedMascot)
		{
			loadedMascot = true;
			LoadingController.prevInstance.InitModel(model);
		}
	}
	
	/// <summary>
	/// Shader globals persist after this object goes away. Setting the threshold to float.MaxValue
	/// replaces the per-frame value that Update writes.
	/// </summary>
	void OnDisable()
	{
		Shader.SetGlobalFloat("_MaskThreshold", float.MaxValue);
	}
	
	/// <summary>
	/// Waits for the start effect, then enters InGame, logs the map start and checks the map type's
	/// end rules once per frame. When a rule fires, the loop yields to Victory or Defeat. Both end
	/// in an endless yield, so control never comes back to this loop.
	/// </summary>
	IEnumerator CheckClearCondition()
	{
		// スタート演出が終わるまで待つ.
		while (StageInterfaceController.instance.gameStartUI != null
			&& !StageInterfaceController.instance.gameStartUI.activeSelf)
		{
			yield return 0;
		}
		// Restores normal game speed before play begins.
		Time.timeScale = 1.0f;
		Destroy(StageInterfaceController.instance.gameTitleUI);
		StageInterfaceController.instance.gameTitleUI = null;

		// ドラッグ中に開始してしまったとき用の処置
		DragDropUnitIcon.s_NowDragging = false;
		DragDropUnitIcon.s_InGarbageBox = false;

		// From here on forcusUnit, needWipeout, needNPCTouchdown and IsAttackPhase start
		// answering.
		state = State.InGame;
		battleLog.Add(BattleEvent.MapStart(Map.instance.mstMapId));

		// The empty branch for a playing skill movie skips every check for that frame, including
		// Retire.
		while (true)
		{
			// スキル演出再生中は待つ.
			if (SkillMovieController.instance.Playing)
			{
			}
			else if (Retire)
			{
				// A retirement on a raid map is reported as a victory; Victory sees the living
				// boss and marks the result as a retreat.
				if (Map.instance.mapType == MapType.MultiRaid
					|| Map.instance.mapType == MapType.NormalRaid)
				{
					yield return StartCoroutine(Victory());
				}
				else 
				{
					yield return StartCoroutine(Defeat());
				}
			}
			else switch (Map.instance.mapType)
			{
				case MapType.Normal:
				// NPCTouchdown: an NPC reaching the target wins, and losing the leader or every
				// NPC loses. The win is tested first, so a touchdown in the same frame as the
				// leader's death counts as a win.
				if (Map.instance.winningCondition == WinningCondition.NPCTouchdown)
				{
					if (0 < playerTarget.tryNPC)
					{
						yield return StartCoroutine(Victory());
					}
					else if (leader.isDead || IsAllNPCDead())
					{
						yield return StartCoroutine(Defeat());
					}
				}
				else if (Map.instance.winningCondition == WinningCondition.TouchdownAfterWipeout)
				{
					// TouchdownAfterWipeout: the player must both wipe out the enemies and reach
					// the target; only the leader's death loses.
					if (IsAllEnemyDead() && 0 < playerTarget.tryPlayer)
					{
						yield return StartCoroutine(Victory());
					}
					else if (leader.isDead)
					{
						yield return StartCoroutine(Defeat());
					}
				}
				else if (Map.instance.winningCondition == WinningCondition.NPCTouchdownAfterWipeout)
				{
					if (IsAllEnemyDead() && 0 < playerTarget.tryNPC)
					{
						yield return StartCoroutine(Victory());
					}
					else if (leader.isDead || IsAllNPCDead())
					{
						yield return StartCoroutine(Defeat());
					}
				}
				else if (Map.instance.winningCondition == WinningCondition.Wipeout)
				{
					if (IsAllEnemyDead())
					{
						yield return StartCoroutine(Victory());
					}
					else if (leader.isDead)
					{
						yield return StartCoroutine(Defeat());
					}
				}
				else
				{
					// Default and Touchdown, plus any other condition not named above: a player
					// try wins and the leader's death loses.
					if (0 < playerTarget.tryPlayer)
					{
						yield return StartCoroutine(Victory());
					}
					else if (leader.isDead)
					{
						yield return StartCoroutine(Defeat());
					}
				}
				break;
			case MapType.LineDefense:
				// LineDefense wins once the Map's playerDestinationForLineDefense is null and
				// loses once enemyDestination is null. It also loses when command mode has no
				// units left to send and no active player unit is alive.
				if (Map.instance.playerDestinationForLineDefense == null)
				{
					yield return StartCoroutine(Victory());
				}
				else if (Map.instance.enemyDestination == null)
				{
					yield return StartCoroutine(Defeat());
				}
				else if (state == State.InGame
				    && CommandModeController.instance
				    && CommandModeController.instance.GetRemainPlayerUnit() == 0 && IsAllPlayerDead())
				{
					yield return StartCoroutine(Defeat());
				}
				break;
			case MapType.TowerDefense:
				if (IsAllEnemyDead())
				{
					yield return StartCoroutine(Victory());
				}
				else if (Map.instance.enemyDestination == null)
				{
					yield return StartCoroutine(Defeat());
				}
				break;
			case MapType.BattleRoyal:
				if (IsAllEnemyDead())
				{
					yield return StartCoroutine(Victory());
				}
				else if (leader.isDead)
				{
					yield return StartCoroutine(Defeat());
				}
				break;
			case MapType.Boss:
				// Boss with Wipeout needs the boss gone and every enemy dead. The break after
				// Victory leaves the switch so the loss test below is not reached; otherwise all
				// players dead or durability at 0 loses.
				if (Map.instance.winningCondition == WinningCondition.Wipeout)
				{
					if (boss == null || boss.isDead)
					{
						if (IsAllEnemyDead())
						{
							yield return StartCoroutine(Victory());
							break;
						}
					}
					if (IsAllPlayerDead()
						|| stageDurability <= 0)
					{
						yield return StartCoroutine(Defeat());
					}
				}
				else
				{
					if (boss == null || boss.isDead)
					{
						yield return StartCoroutine(Victory());
					}
					else if (IsAllPlayerDead()
							 || stageDurability <= 0)
					{
						yield return StartCoroutine(Defeat());
					}
				}
				break;
			case MapType.NormalRaid:
			case MapType.MultiRaid:
				// Raid maps always end in Victory, even when every player unit is down or
				// durability reaches 0; Victory then sets the retreat flag from the boss still
				// being alive.
				if (Map.instance.winningCondition == WinningCondition.Wipeout)
				{
					if (boss == null || boss.isDead)
					{
						if (IsAllEnemyDead())
						{
							yield return StartCoroutine(Victory());
						}
					}
					else if (IsAllPlayerDead()
						|| stageDurability <= 0)
					{
						yield return StartCoroutine(Victory());
					}
				}
				else
				{
					if (boss == null || boss.isDead)
					{
						yield return StartCoroutine(Victory());
					}
					else if (IsAllPlayerDead()
							 || stageDurability <= 0)
					{
						yield return StartCoroutine(Victory());
					}
				}
				break;
			case MapType.Movie:
				// Movie maps have no battle, so they end as a victory on the first check.
				yield return StartCoroutine(Victory());
				break;
			case MapType.TeamBattle:
				// TeamBattle also loses when the stage UI reports a time-out, checked only after
				// both wipe-outs.
				if (IsAllEnemyDead())
				{
					yield return StartCoroutine(Victory());
				}
				else if (IsAllPlayerDead())
				{
					yield return StartCoroutine(Defeat());
				}
				else if (IsTimeOut())
				{
					yield return StartCoroutine(Defeat());
				}
				break;
			}
			// One check per frame.
			yield return 0;
		}
	}

	/// <summary>
	/// 敵全滅
	/// </summary>
	public bool IsAllEnemyDead()
	{
		// Returns false until the Map reports that every enemy has been instantiated, so waves not
		// yet spawned keep the battle going. Units with enemyId 0 are skipped, so a list that is
		// empty or holds only such units counts as wiped out.
		if (!Map.instance.isAllEnemiesInstantiated)
		{
			return false;
		}
		foreach (var it in Map.instance.enemyUnits)
		{
			if (it.enemyId == 0) /* シーン初期配置ユニットは除外する必要がある */
			{
				continue;
			}
			if (!it.isDead)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Inactive units count as dead, so summon cards not yet played do not keep the battle alive;
	/// an empty list also returns true.
	/// </summary>
	bool IsAllPlayerDead()
	{
		foreach (var it in playerUnits)
		{
			if (it.gameObject.activeSelf && !it.isDead)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// An empty NPC list counts as all dead.
	/// </summary>
	bool IsAllNPCDead()
	{
		foreach (var it in Map.instance.npcUnits)
		{
			if (!it.isDead)
			{
				return false;
			}
		}
		return true;
	}
	
	bool IsTimeOut()
	{
		return StageInterfaceController.instance.IsTimeOut();
	}

	/// <summary>
	/// 生存している味方の割合
	/// </summary>
	public float PlayerRest()
	{
		// The denominator counts every unit in playerUnits, including hidden cards. For example, 3
		// active living units out of 5 gives 0.6. An empty list returns 0.
		int all = 0;
		int rest = 0;
		foreach (var it in playerUnits)
		{
			all++;
			if (it.gameObject.activeSelf && !it.isDead)
			{
				rest++;
			}
		}
		if (0 < all)
		{
			return (float)rest / (float)all;
		}
		return 0;
	}

	/// <summary>
	/// 味方の全体HPの割合
	/// </summary>
	public float PlayerHPRest()
	{
		// Only active units count. A dead active unit adds its maxHP but no HP; for example, two
		// active units with maxHP 100, one dead and one at 40, give 40 / 200 = 0.2. Mathf.Max
		// keeps the divisor at least 1, so with no active units the result is 0.
		int maxall = 0;
		int rest = 0;
		foreach (var it in playerUnits)
		{
			if (it.gameObject.activeSelf)
			{
				maxall += it.maxHP;
				if (!it.isDead)
				{
					rest += it.hp;
				}
			}
		}
		return rest / Mathf.Max((float)maxall, 1f);
	}

	/// <summary>
	/// 生存している敵兵の割合
	/// </summary>
	public float EnemyVangardRest(int id)
	{
		// Counts only enemies whose enemyId is below id, with id 0 excluded. For example, id 4
		// covers enemies 1 to 3. Inactive ones count in the total but not as alive, and 0 is
		// returned when none match.
		int all = 0;
		int rest = 0;
		foreach (var it in Map.instance.enemyUnits)
		{
			if (it.enemyId == 0) /* シーン初期配置ユニットは除外する必要がある */
			{
				continue;
			}
			if (it.enemyId < id)
			{
				all++;
				if (it.gameObject.activeSelf && !it.isDead)
				{
					rest++;
				}
			}
		}
		if (0 < all)
		{
			return (float)rest / (float)all;
		}
		return 0;
	}

	/// <summary>
	/// 停戦
	/// </summary>
	void CeaseFire()
	{
		// Stops every living enemy except enemyId 0, every living player unit (hidden cards
		// included) and every living NPC. Victory and Defeat call it before anything else.
		foreach (var it in Map.instance.enemyUnits)
		{
			if (it.enemyId == 0) /* シーン初期配置ユニットは除外する必要がある */
			{
				continue;
			}
			if (!it.isDead)
			{
				it.CeaseFire();
			}
		}
		foreach (var it in playerUnits)
		{
			if (!it.isDead)
			{
				it.CeaseFire();
			}
		}
		foreach (var it in Map.instance.npcUnits)
		{
			if (!it.isDead)
			{
				it.CeaseFire();
			}
		}
	}

	/// <summary>
	/// Prepares a game info for replaying this map after a continue. It builds the unit continue
	/// state and replaces the continue lists with the HP and id of each enemy source, the dead
	/// mimics and the captured treasures. It also copies the battle log and the current map order.
	/// Defeat runs it on a clone before the server call and on the live game info once the continue
	/// succeeds.
	/// </summary>
	void RevertBattleStateAtCurrentMap(GameInfo gameInfo)
	{
		gameInfo.BuildUnitContinueState();

		gameInfo.continueEnemyHPs.Clear();
		gameInfo.continueEnemyIDs.Clear();
		gameInfo.continueDeadMimics.Clear();
		gameInfo.continueCaptureTreasures.Clear();
		gameInfo.battleLog.Clear();
		gameInfo.battleLog.AddRange(battleLog);
		// The two lists are filled in step, so index i of continueEnemyHPs belongs to index i of
		// continueEnemyIDs.
		foreach (var it in Map.instance.enemyUnitSource)
		{
			gameInfo.continueEnemyHPs.Add(it.hp);
			gameInfo.continueEnemyIDs.Add(it.enemyId);
		}
		gameInfo.continueDeadMimics.AddRange(TreasureBoxController.instance.GetDeadMimics());
		gameInfo.continueCaptureTreasures.AddRange(TreasureBoxController.instance.GetCaptureTreasures());
		// マップ順番
		gameInfo.mapOrder = StageLoader.mapOrder;
	}

	/// <summary>
	/// Finalises this map into the game info. It saves HP for each unit that took the field (active
	/// or dead) and sets continueCoin. The dead enemies, mimics and treasures are appended to the
	/// running totals for the stage, and the continue lists are emptied.
	/// </summary>
	void CommitBattleStateAtCurrentMap()
	{
		foreach (var it in playerUnits)
		{
			// Hidden cards that were never played are not saved, so their state slot keeps its
			// earlier active flag and HP.
			if (it.gameObject.activeSelf || it.isDead)
			{
				SaveUnitHP(it);
			}
		}
		GameInfo gameInfo = Map.instance.gameInfo;
		if (gameInfo != null)
		{
			gameInfo.continueCoin = CoinController.instance.Coin;
			gameInfo.deadEnemies.AddRange(TreasureBoxController.instance.GetDeadEnemies());
			gameInfo.deadMimics.AddRange(TreasureBoxController.instance.GetDeadMimics());
			gameInfo.captureTreasures.AddRange(TreasureBoxController.instance.GetCaptureTreasures());
			// Clearing these means a later continue does not replay this finished map's enemy
			// state.
			gameInfo.continueEnemyHPs.Clear();
			gameInfo.continueEnemyIDs.Clear();
			gameInfo.continueDeadMimics.Clear();
			gameInfo.continueCaptureTreasures.Clear();
			gameInfo.battleLog.Clear();
			gameInfo.battleLog.AddRange(battleLog);
			// When the map has an enemy destination, its BreakableObject HP (if any) is added to
			// totalBaseHP and the stage's playerBaseHp to totalBaseMaxHP. This path reads mstStage
			// without a null check.
			if (Map.instance.enemyDestination != null)
			{
				BreakableObject bo = Map.instance.enemyDestination.GetComponent<BreakableObject>();
				if (bo != null)
				{
					gameInfo.totalBaseHP += bo.hp;
				}
				gameInfo.totalBaseMaxHP += Map.instance.mstStage.playerBaseHp;
			}
		}
	}

	/// <summary>
	/// Builds the server lists from the state slots marked active. Owned front and summon units
	/// become ParticipationUnit records with the boost removed from both HPs. Friend-type summons
	/// and loaded friend units contribute only their ids. It needs a non-null game info.
	/// </summary>
	void ListupParticipationUnits(out List<ParticipationUnit> participationUnits, out List<long> participationFirends)
	{
		participationUnits = new List<ParticipationUnit>();
		participationFirends = new List<long>();
		GameInfo gameInfo = Map.instance.gameInfo;
		// ユニットの出撃したユニットリスト
		for (int i = 0; i < gameInfo.frontUnitStates.Count; ++i)
		{
			if (gameInfo.frontUnitStates[i].active)
			{
				ParticipationUnit pu = new ParticipationUnit();
				pu.id = gameInfo.frontUnits[i].id;
				// For example, an entry hp of 1200 with a boostHp of 200 and a final HP of 150
				// gives begin_hp 1000 and finish_hp 0, because the finish is clamped at zero.
				pu.begin_hp = gameInfo.frontUnits[i].hp - gameInfo.frontUnits[i].boostHp;
				pu.finish_hp = Mathf.Max(0, gameInfo.frontUnitStates[i].hp - gameInfo.frontUnits[i].boostHp);
				participationUnits.Add(pu);
			}
		}
		// 召喚ユニットの出撃したユニットリスト
		for (int i = 0; i < gameInfo.summonUnitStates.Count; ++i)
		{
			if (gameInfo.summonUnitStates[i].active)
			{
				// A friend entry in the summon list is reported as a friend id, not as a unit
				// record.
				if (gameInfo.summonUnits[i].type == EntryUnit.ENTRYTYPE.FRIEND)
				{
					participationFirends.Add(gameInfo.summonUnits[i].id);
				}
				else
				{
					ParticipationUnit pu = new ParticipationUnit();
					pu.id = gameInfo.summonUnits[i].id;
					pu.begin_hp = gameInfo.summonUnits[i].hp - gameInfo.summonUnits[i].boostHp;
					pu.finish_hp = Mathf.Max(0, gameInfo.summonUnitStates[i].hp - gameInfo.summonUnits[i].boostHp);
					participationUnits.Add(pu);
				}
			}
		}
		// ロードしたフレンドユニットのリスト
		for (int i = 0; i < gameInfo.friendUnitStates.Count; ++i)
		{
			if (gameInfo.friendUnitStates[i].active)
			{
				participationFirends.Add(gameInfo.friendUnits[i].id);
			}
		}
	}

	/// <summary>
	/// 勝利
	/// </summary>
	IEnumerator Victory()
	{
		// Setting the state first stops the InGame-only queries right away; the map end is logged
		// before combat is stopped.
		state = State.Victory;
		battleLog.Add(BattleEvent.MapEnd(Map.instance.mstMapId));

		// Combat stops, then one short wait follows before the unit state is committed.
		CeaseFire();
		yield return new WaitForSeconds(0.01f);

		CommitBattleStateAtCurrentMap();

		bool skipClearCamera = false;
		GameInfo gameInfo = Map.instance.gameInfo;
		if (gameInfo != null)
		{
			// Counts the non-movie maps from the current map to the end of the stage. The clear
			// camera plays only when exactly one is left, meaning this is the last playable map,
			// and never on a Movie map. For example, with maps [battle, battle, movie]: at
			// mapOrder 1 the count is 1 and the camera plays; at mapOrder 0 the count is 2 and it
			// is skipped.
			int restMapCount = 0;
			for (int i = StageLoader.mapOrder; i < gameInfo.maps.Length; ++i)
			{
				MstMap.Param mstMap = MstMap.instance.Search(gameInfo.maps[i].mapId);
				if (mstMap.mapType != MapType.Movie)
				{
					restMapCount++;
				}
			}
			skipClearCamera = restMapCount != 1 || Map.instance.mapType == MapType.Movie;
		}


		// Touchdown-type Normal maps spawn a goal effect at the player destination and skip the
		// one-second wait below. Wipeout is not listed, so it keeps the wait.
		bool delayClearCamera = true;
		if (Map.instance.mapType == MapType.Normal)
		{
			switch (Map.instance.winningCondition)
			{
			case WinningCondition.Default:
			case WinningCondition.Touchdown:
			case WinningCondition.NPCTouchdown:
			case WinningCondition.TouchdownAfterWipeout:
			case WinningCondition.NPCTouchdownAfterWipeout:
				{
					GameObject go;
					if (skipClearCamera)
					{
						go = Instantiate(goalEffectSEPrefab);
					}
					else
					{
						go = Instantiate(goalEffectPrefab);
					}
					go.transform.localPosition = Map.instance.playerDestination.position;
					go.transform.localRotation = Map.instance.playerDestination.rotation;
					go.transform.localScale = Map.instance.playerDestination.localScale;
					delayClearCamera = false;
				}
				break;
			}
		}

		// A raid that ends with the boss still alive is a retreat: this covers Retire, all players
		// down or durability at 0. The clear camera is then never played.
		bool retreat = ((Map.instance.mapType == MapType.MultiRaid
						 || Map.instance.mapType == MapType.NormalRaid)
						&& boss != null
						&& !boss.isDead);
		if (!skipClearCamera)
		{
			SoundManager.PlayBGM(SoundManager.BGM_NULL);
		}
		// The third argument is true only when the camera is skipped on a map that is not a movie.
		StageInterfaceController.instance.GameEnd(true, !skipClearCamera, skipClearCamera && Map.instance.mapType != MapType.Movie, retreat);

		CommandModeController.instance.HideUnitStatusWindow();
		CommandModeController.instance.CloseUnitStatusWindow();

		// Takes manual control away from the leader so it no longer responds to player input after
		// the battle.
		if (leader != null && leader.isUserControlled)
		{
			leader.isUserControlled = false;
		}

		// Gives time before the camera when no goal effect was spawned above.
		if (delayClearCamera)
		{
			yield return StartCoroutine(JsonRpc.WaitForSecondsRealtime(1f));
		}

		if (!skipClearCamera)
		{
			// 終了ユニットのセット
			if (clearTriggerUnit == null)
			{
				// centerUnit may be a replacement chosen by distance, or a dead unit if nobody is
				// left.
				clearTriggerUnit = centerUnit; // 通常一番近いユニット
			}
			// Normal maps use the leader for player touchdowns; for NPC touchdowns they use the
			// NPC that reached the target, falling back to the leader. Movie maps use the leader.
			// Other map types keep the unit chosen above.
			switch (Map.instance.mapType)
			{
			case MapType.Normal:
				switch (Map.instance.winningCondition)
				{
				case WinningCondition.Default:
				case WinningCondition.Touchdown:
				case WinningCondition.TouchdownAfterWipeout:
					clearTriggerUnit = leader;
					break;
				case WinningCondition.NPCTouchdown:
				case WinningCondition.NPCTouchdownAfterWipeout:
					clearTriggerUnit = playerTarget.tryNPCUnit;
					if (clearTriggerUnit == null)
					{
						clearTriggerUnit = leader;
					}
					break;
				}
				break;
			case MapType.Movie:
				clearTriggerUnit = leader;
				break;
			}

			// The camera needs a living unit and no retreat; otherwise the map is treated as
			// skipped, which also shortens the pause below.
			if (clearTriggerUnit != null
					&& !clearTriggerUnit.isDead
					&& !retreat)
			{
				yield return StartCoroutine(CameraController.instance.PlayClearCamera(clearTriggerUnit));
				yield return StartCoroutine(CameraController.instance.PlayCelebrationCamera(clearTriggerUnit));
			}
			else
			{
				skipClearCamera = true;
			}
		}

		// Freezes game time. The pause below uses RealTime, so it still runs: 0.25 s when the
		// camera was skipped, 0.5 s otherwise.
		Time.timeScale = 0f;
		
		// ムービーマップでは待たない.
		if (Map.instance.mapType != MapType.Movie)
		{
			float endTime = RealTime.time + (skipClearCamera ? 0.25f : 0.5f);
			while (endTime > RealTime.time)
			{
				yield return 0;
			}
		}

		// Each MapFinish movie is loaded and started without waiting inside the loop; the loop
		// after it waits until no stage movie is playing.
		foreach (var movie in Map.instance.movies)
		{
			if (movie.triggerType == TriggerType.MapFinish)
			{
				UnityEngine.GameObject obj = null;
				yield return AssetBundleController.instance.LoadAsset(ResourceNames.StageMovie(movie.stageMovieId), false, o =>
				{
					obj = o as UnityEngine.GameObject;
					return null;
				}, null);
				if (obj != null)
				{
					var sm = obj.GetComponent<StageMovie>();
					if (sm != null)
					{
						StageMovieController.instance.Play(sm, 1f, false, true, true);
						StageInterfaceController.instance.IncDisableControlPanelCount();
					}
				}
			}
		}
		while (StageMovieController.instance.Playing)
		{
			yield return null;
		}
		// Waits for any scene fade to finish; the time scale is then set to 0 again before moving
		// on.
		while (SceneFade.instance.isFading)
        {
            yield return null;
        }
		Time.timeScale = 0f;

		if (gameInfo != null)
		{
			// While maps remain, mapOrder is advanced and the next map loads. For example, with
			// mapNum 3 and mapOrder 1, 2 < 3, so the map at index 2 loads. The endless yield holds
			// this coroutine until the scene changes, so nothing below runs for that map.
			if (StageLoader.mapOrder + 1 < Map.instance.mstStage.mapNum)
			{
				// 次のステージへ.
				StageLoader.mapOrder++;
				LoadingController.currentInstance.LoadMap(gameInfo.maps[StageLoader.mapOrder].mapId, false);
				while (true)
				{
					yield return 0;
				}
			}
			if (0 < gameInfo.continueCount)
			{
				//リレーのコンティニューをチェックする
				var idling = false;
				// Either callback sets idling, so the flow continues after a server error too.
				JsonRpc.instance.Tutorial(_ => { idling = true; }, _ => { idling = true; } );
				while (!idling)
				{
					yield return 0;
				}
			}
		}

		// ゲームBGM
		SoundManager.PlayBGM(SoundManager.BGM_RESULT);

		GameStateSave.DeleteState(); // クリアしたらステートを削除
		// The opening movies of a new player name the scene that follows them.
		if (!string.IsNullOrEmpty(StageLoader.movieCallback))
		{
			// The stored scene name is used once and then cleared, so later victories take the
			// normal route.
			SceneFade.instance.ChangeScene(StageLoader.movieCallback);
			StageLoader.movieCallback = null;
		}
		else if (!StageSelect.g_HomeMenu)
		{
			// Without the home-menu flag, the result is not reported to the server and the home
			// menu loads directly.
			SceneFade.instance.ChangeScene("HomeMenu");
		}
		else
		{
			// The stage id comes from the menu data, not from the game info; Defeat does the same.
			int stageId = MenuGameData.GetInstance().SelectStage;
			MstStage.Param mstStage = MstStage.instance.Search(stageId);
			// Only quest or raid battles report to the server. Anything else goes straight to the
			// result screen with no responses.
			if (gameInfo.questId != 0 || 0 < gameInfo.raidId)
			{
				// 自分のリスト
				List<ParticipationUnit> participationUnits;
				List<long> participationFirends;
				ListupParticipationUnits(out participationUnits, out participationFirends);
				// レイドバトルの表示
				int raid_mst_stage_id = gameInfo.raid_mst_stage_id;
				// The boss dialog is offered when a raid stage is attached. Declining it sends -1
				// to QuestFinish in place of the stage id.
				if (0 < raid_mst_stage_id)
				{
					StageInterfaceController.instance.OpenBossDialog(raid_mst_stage_id, gameInfo.raid_boss_lv);
					while (StageInterfaceController.instance.InBossDialog())
					{
						yield return 0;
					}
					if (!StageInterfaceController.instance.BossDialogResult())
					{
						raid_mst_stage_id = -1;
					}
				}
				// リザルト二行く前にAPI通信
				if (0 < gameInfo.raidId)
				{
					// Reports the raid boss HP at the start and at the end. The reward is
					// requested only when the boss ended at 0 HP or below. Any failure clears the
					// connecting indicator and returns to the Title scene.
					RaidStageResult raidresult = new RaidStageResult();
					raidresult.id = gameInfo.raidId;
					raidresult.begin_hp = gameInfo.raidStage.hp;
					raidresult.finish_hp = boss.hp;
					StageInterfaceController.instance.SetConnecting(true);
					Player.RaidFinish(true, gameInfo.deadEnemies.ToArray(), participationUnits.ToArray(), raidresult, gameInfo.questCode, gameInfo.continueCount, gameInfo.SerializeBattleLog(),  res =>
					{
						if (boss.hp <= 0)
						{
							Player.RaidReward(gameInfo.raidId, res2 =>
							{
								StageInterfaceController.instance.SetConnecting(false);
								StartCoroutine(VictoryResult(res, res2, null, null));
							}, error =>
							{
								StageInterfaceController.instance.SetConnecting(false);
								SceneFade.instance.ChangeScene("Title");
							});
						}
						else
						{
							StageInterfaceController.instance.SetConnecting(false);
							StartCoroutine(VictoryResult(res, null, null, null));
						}
					}, error =>
					{
						StageInterfaceController.instance.SetConnecting(false);
						SceneFade.instance.ChangeScene("Title");
					});
				}
				else
				{
					MstWorld.Param mstWorld = MstWorld.instance.Search(mstStage.worldId);
					// A missing world, or a Main, SpecialMission or EventWorld world, is reported
					// as a quest. The other branches dereference mstWorld, which is non-null by
					// then.
					if (mstWorld == null
						|| mstWorld.worldType == WorldType.Main
						|| mstWorld.worldType == WorldType.SpecialMission
						|| mstWorld.worldType == WorldType.EventWorld)
					{
						StageInterfaceController.instance.SetConnecting(true);
						Player.QuestFinish(true, gameInfo.deadEnemies.ToArray(), gameInfo.deadMimics.ToArray(), gameInfo.captureTreasures.ToArray(), participationUnits.ToArray(), raid_mst_stage_id, gameInfo.totalBaseMaxHP, gameInfo.totalBaseHP, gameInfo.questCode, gameInfo.continueCount, gameInfo.SerializeBattleLog(), (res) =>
						{
							// ここでストーリー中の解放を計算して格納・ストーリー内部にリレーレイドがあった場合を想定
							gameInfo.res_raid_stage_id = res.raid_stage_id;
							// After the quest report, the quest list is refreshed. The world id is
							// sent only for non-Main worlds, and 0 for Main.
							Player.GetQuestInfo(mstWorld.worldType, mstWorld.worldType != WorldType.Main ? mstStage.worldId : 0, qr =>
							{
								// ステージ解放予約.
								if (!gameInfo.questCleared)
								{
									// Only on the first clear of this stage, it looks for
									// uncleared quests in the same world that require it. Exactly
									// one match pushes that quest's stage id, negated, into the
									// stage history; none or several push nothing.
									Quest firstClearingQuest = null;
									int clearingCount = 0;
									foreach (var it in Player.quests)
									{
										MstStage.Param t = MstStage.instance.Search(it.mst_id);
										if (t == null)
										{
											Debug.LogError("mst_stages : not found ID (" + it.mst_id + ")");
											continue;
										}
										if (mstStage.worldId == t.worldId)
										{
											if (t.requireStage == stageId)
											{
												if (!it.cleared)
												{
													firstClearingQuest = it;
													clearingCount++;
												}
											}
										}
									}
									if (clearingCount == 1)
									{
										MstStage.Param t = MstStage.instance.Search(firstClearingQuest.mst_id);
										MenuGameData.GetInstance().PushStageHistory(t.worldId, -firstClearingQuest.mst_id);
									}
								}
								// When QuestFinish reports an unlocked raid stage, the raid info
								// is fetched before the result screen. The event id comes from the
								// MstEvent entry with the same raid event id, or stays 0 when none
								// matches.
								if (0 < gameInfo.res_raid_stage_id)
								{
									int eventid = 0;
									if (0 < mstStage.mstRaidEventId)
									{
										var data = MstEvent.instance.list.Find(it => it.mstRaidEventId == mstStage.mstRaidEventId);
										if (data != null)
										{
											eventid = data.id;
										}
									}
									// レイドバトルの呼び出しです。
									Player.GetRaidInfo(eventid, rr =>
									{
										StageInterfaceController.instance.SetConnecting(false);
										StartCoroutine(VictoryResult(null, null, res, null));
									}, error =>
									{
										StageInterfaceController.instance.SetConnecting(false);
										SceneFade.instance.ChangeScene("Title");
									});
								}
								else
								{
									// 通常の勝利へ.
									StageInterfaceController.instance.SetConnecting(false);
									StartCoroutine(VictoryResult(null, null, res, null));
								}
							}, error =>
							{
								StageInterfaceController.instance.SetConnecting(false);
								SceneFade.instance.ChangeScene("Title");
							});
						}, error =>
						{
							StageInterfaceController.instance.SetConnecting(false);
							SceneFade.instance.ChangeScene("Title");
						});
					}
					else if (mstWorld.worldType == WorldType.FriendBattle)
					{
						StageInterfaceController.instance.SetConnecting(true);
						// Friend battles report through their own call and pass the response as
						// the friend result.
						Player.FriendbattleFinish(true, gameInfo.deadEnemies.ToArray(), participationUnits.ToArray(), gameInfo.questCode, gameInfo.continueCount, gameInfo.SerializeBattleLog(), res =>
						{
							Player.GetQuestInfo(mstWorld.worldType, mstWorld.worldType != WorldType.Main ? mstStage.worldId : 0, qr =>
							{
								StageInterfaceController.instance.SetConnecting(false);
								StartCoroutine(VictoryResult(null, null, null, res));
							}, error =>
							{
								StageInterfaceController.instance.SetConnecting(false);
								SceneFade.instance.ChangeScene("Title");
							});
						}, error =>
						{
							StageInterfaceController.instance.SetConnecting(false);
							SceneFade.instance.ChangeScene("Title");
						});
					}
					else if (mstWorld.worldType == WorldType.VersusEvent)
					{
						StageInterfaceController.instance.SetConnecting(true);
						// Versus events go through VictoryResultEventbattle, which uses the
						// event-result screen.
						Player.EventbattleFinish(true, gameInfo.deadEnemies.ToArray(), participationUnits.ToArray(), gameInfo.questCode, gameInfo.continueCount, gameInfo.SerializeBattleLog(), res =>
						{
							Player.GetQuestInfo(mstWorld.worldType, mstWorld.worldType != WorldType.Main ? mstStage.worldId : 0, qr =>
							{
								StageInterfaceController.instance.SetConnecting(false);
								StartCoroutine(VictoryResultEventbattle(null, null, null, res));
							}, error =>
							{
								StageInterfaceController.instance.SetConnecting(false);
								SceneFade.instance.ChangeScene("Title");
							});
						}, error =>
						{
							StageInterfaceController.instance.SetConnecting(false);
							SceneFade.instance.ChangeScene("Title");
						});
					}
					else
					{
						StageInterfaceController.instance.SetConnecting(true);
						// Every remaining world type is reported as a matching battle.
						Player.MatchingbattleFinish(true, gameInfo.deadEnemies.ToArray(), participationUnits.ToArray(), gameInfo.questCode, gameInfo.continueCount, gameInfo.SerializeBattleLog(), res =>
						{
							Player.GetQuestInfo(mstWorld.worldType, mstWorld.worldType != WorldType.Main ? mstStage.worldId : 0, qr =>
							{
								StageInterfaceController.instance.SetConnecting(false);
								StartCoroutine(VictoryResultMatching(null, null, null, res));
							}, error =>
							{
								StageInterfaceController.instance.SetConnecting(false);
								SceneFade.instance.ChangeScene("Title");
							});
						}, error =>
						{
							StageInterfaceController.instance.SetConnecting(false);
							SceneFade.instance.ChangeScene("Title");
						});
					}
				}
			}
			else
			{
				StartCoroutine(VictoryResult(null, null, null, null));
			}
		}
		// Keeps this coroutine alive while the callbacks or a scene change take over.
		while (true)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// 勝利
	/// </summary>
	IEnumerator VictoryResultMatching(JsonRpc.RaidFinishRes rres, JsonRpc.RaidRewardRes wres, JsonRpc.QuestFinishRes qres, JsonRpc.MatchingbattleFinishRes mres)
	{
		// Copies the matching-battle response field by field into a friend-battle response, so the
		// friend-result screen can show it. This method has no yield, so the copy happens at the
		// call and mres must be non-null.
		JsonRpc.FriendbattleFinishRes fres = new JsonRpc.FriendbattleFinishRes();
		fres.res = mres.res;
		fres.errmsg = mres.errmsg;
		fres.user = mres.user;
		fres.rewards = mres.rewards;
		fres.units = mres.units;
		fres.exp = mres.exp;
		fres.last_activity = mres.last_activity;
		return VictoryResult(rres, wres, qres, fres);
	}

	IEnumerator VictoryResultEventbattle(JsonRpc.RaidFinishRes rres, JsonRpc.RaidRewardRes wres, JsonRpc.QuestFinishRes qres, JsonRpc.EventbattleFinishRes eres)
	{
		// Forwards only the event response, to the overload that takes one EventbattleFinishRes.
		return VictoryResult(eres);
	}

	IEnumerator VictoryResult(JsonRpc.RaidFinishRes rres, JsonRpc.RaidRewardRes wres, JsonRpc.QuestFinishRes qres, JsonRpc.FriendbattleFinishRes fres)
	{
		// Clears the previous map id and the auto-move button state before leaving the battle;
		// Defeat does the same.
		StageLoader._PreviousMapID = 0;
		StageLoader._AMB_State = AutoMoveButton.STATE.idle;
		//リザルト用にプレイヤーの情報を保存する
		List<ResultUnitData> ruds = new List<ResultUnitData>();
		// Builds one row per player unit, hidden cards included. A unit counts as having taken
		// part when it is active or dead, and its HPs are given without the boost, with the end HP
		// clamped at 0.
		foreach (var it in playerUnits)
		{
			ResultUnitData rud = new ResultUnitData();
			rud.type = it.entryUnit.type;
			rud.mst_id = it.mstUnit.id;
			rud.participation = it.gameObject.activeSelf || it.isDead;
			rud.startHP = it.entryUnit.hp - it.entryUnit.boostHp;
			rud.clearHP = Mathf.Max(0, it.hp - it.entryUnit.boostHp);
			ruds.Add(rud);
		}

		// The screen is chosen by which response is set: raid first, then friend, and otherwise
		// quest, which may itself be null.
		if( rres != null )
		{
			yield return StartCoroutine(StageInterfaceController.instance.VictoryResult(ruds, rres));
		}
		else if( fres != null )
		{
			yield return StartCoroutine(StageInterfaceController.instance.VictoryResult(ruds, fres));
		}
		else
		{
			yield return StartCoroutine(StageInterfaceController.instance.VictoryResult(ruds, qres));
		}
		// Stores the rows and every response on the static game info, so the StageResult scene can
		// read them after the scene change.
		if(StageLoader.gameInfo != null)
		{
			StageLoader.gameInfo.resultPlayerUnits = ruds;
			StageLoader.gameInfo.resultQuestFinishRes = qres;
			StageLoader.gameInfo.resultRaidFinishRes = rres;
			StageLoader.gameInfo.resultRaidRewardRes = wres;
			StageLoader.gameInfo.resultFriendbattleFinishRes = fres;
		}

		//リザルトランクアップ
		if( rres != null )
		{
			// The rank-up dialog compares the level and max active point stored on the game info
			// with the ones the server returned. It opens only for raid or quest responses, and it
			// expects StageLoader.gameInfo to be set.
			print("rres.user.max_active_point : " + rres.user.max_active_point);
			StageInterfaceController.instance.OpenRankUpDialog( StageLoader.gameInfo.PlayerUserLevel,
				StageLoader.gameInfo.PlayerUserMaxActivePoint,
				rres.user.level,
				rres.user.max_active_point);
		}
		else if( qres != null )
		{
			print("qres.user.max_active_point : " + qres.user.max_active_point);
			StageInterfaceController.instance.OpenRankUpDialog( StageLoader.gameInfo.PlayerUserLevel,
				StageLoader.gameInfo.PlayerUserMaxActivePoint,
				qres.user.level,
				qres.user.max_active_point);
		}
		// Waits for the dialog to close, if one was opened.
		while( StageInterfaceController.instance.InRankUpDialog() )
		{
			yield return 0;
		}
		// When the boss dialog is open, the wait for the next-result tap is skipped.
		if(!StageInterfaceController.instance.GetIsOpenBossDialog())
		{
			var waitsec = 0.1f;
			float sec = Time.realtimeSinceStartup + waitsec;
			while(!StageInterfaceController.instance.GetIsNextResult())
			{
				if(sec > Time.realtimeSinceStartup)
				{
					StageInterfaceController.instance.gameResultUI.SetTapWaitView(true);
				}
				yield return 0;
			}
			StageInterfaceController.instance.gameResultUI.SetTapWaitView(false);
		}
		
		Debug.LogWarning("NextScene");
		// Loads StageResult through the loading screen; the final yield only ends the coroutine.
		LoadingController.currentInstance.LoadingScene(Application.loadedLevelName, "StageResult", false);
		yield return 0;
	}

	/// <summary>
	/// 敗北
	/// </summary>
	IEnumerator Defeat()
	{
		// Reset first, as in VictoryResult. The save state is deleted right away when no continue
		// has been used yet; otherwise it is kept so the continue flow below can build on it.
		StageLoader._PreviousMapID = 0;
		StageLoader._AMB_State = AutoMoveButton.STATE.idle;
		if (Map.instance.gameInfo != null
			&& Map.instance.gameInfo.continueCount <= 0)
		{
			// コンティニュー不可の場合にステートを削除します.
			GameStateSave.DeleteState();
		}
		state = State.Defeat;
		battleLog.Add(BattleEvent.MapEnd(Map.instance.mstMapId));

		SoundManager.PlayBGM(SoundManager.BGM_LOSE);

		CeaseFire();
		yield return new WaitForSeconds(0.01f);

		// Unlike Victory, Defeat always shows the end screen with the camera flag set and never as
		// a retreat.
		StageInterfaceController.instance.GameEnd(false, true, false, false);

		CommandModeController.instance.HideUnitStatusWindow();
		CommandModeController.instance.CloseUnitStatusWindow();
		// Takes manual control away from the leader, as Victory does.
		if (leader != null && leader.isUserControlled)
		{
			leader.isUserControlled = false;
		}
		// ちょっと待ち.
		yield return new WaitForSeconds(5f);

		// Without the home-menu flag, the result is not reported to the server and the home menu
		// loads directly.
		if (!StageSelect.g_HomeMenu)
		{
			SceneFade.instance.ChangeScene("HomeMenu");
		}
		else
		{
			GameInfo gameInfo = Map.instance.gameInfo;
			int stageId = MenuGameData.GetInstance().SelectStage;

			// A test save runs first; a continue is offered only if it succeeded, the stage allows
			// continues and the player did not retire.
			GameStateSave.SaveTest();
			
			MstStage.Param mstStage = MstStage.instance.Search(stageId);
			if (mstStage.noContinue == 0 && GameStateSave.lastSaveSuccess && !Retire)
			{
				// The continue copy is prepared on a clone, with the map reverted, a Continue
				// event logged and the count raised by one, so the live game info stays unchanged
				// if the player declines.
				GameInfo continueGameInfo = gameInfo.Clone();
				RevertBattleStateAtCurrentMap(continueGameInfo);
				continueGameInfo.battleLog.Add(BattleEvent.Continue(Map.instance.mstMapId));
				continueGameInfo.continueCount++;
				// The hash of the prepared clone is sent with the continue request; SaveState
				// later writes a new value back into savehash.
				string savehash = GameStateSave.StageCode(continueGameInfo);
				// Shows the dialog again until the player declines or a continue goes through.
				while (true)
				{
					ContinueDialog dlg = ContinueDialog.CreateDialog();
					while (!dlg.IsFinished())
					{
						yield return 0;
					}
					// fwait stays true after a successful continue, so the loop keeps yielding
					// until the Continue scene replaces this one.
					bool fwait = true;
					if (dlg.GetResult())
					{
						Player.ContinueExecute(dlg.GetPrice(), mstStage.id, continueGameInfo.questCode, savehash, res =>
						{
							// Any status other than ShortVel counts as success. The clone is
							// saved, the live game info gets the same revert, Continue event and
							// count increase, and StageLoader is pointed at it before the Continue
							// scene loads.
							if( res.status != ContinueStatus.ShortVel )
							{
								//保存データを作る
								GameStateSave.SaveState(LoginController.authid, LoginController.melratorUserID, ServerAddress.MaintenanceID.ToString(), ServerAddress.ContinueID.ToString(), string.Empty, continueGameInfo, out savehash);
								RevertBattleStateAtCurrentMap(gameInfo); // ここで現在表示しているマップで発生しているイベントなどの状態を保存
								gameInfo.battleLog.Add(BattleEvent.Continue(Map.instance.mstMapId));
								gameInfo.continueCount++;

								// ロードできる状態にして戻る.
								StageLoader.mstStage = mstStage;
								StageLoader.mapOrder = gameInfo.mapOrder;
								StageLoader.gameInfo = gameInfo;
								Application.LoadLevel("Continue");
							}
							else
							{
								// ShortVel and server errors both bring the dialog back, so the
								// player can retry or decline.
								fwait = false;
							}
						}, error =>
						{
							fwait = false;
						});
					}
					else
					{
						break;
					}
					while (fwait)
					{
						yield return 0;
					}
				}
			}
			// Reached after the continue offer is declined or was never made: the save state is
			// dropped and the map is finalised for the report.
			GameStateSave.DeleteState();

			CommitBattleStateAtCurrentMap();
			gameInfo.battleLog.Clear();
			gameInfo.battleLog.AddRange(battleLog);

			// quest情報(この選ばれたステージ)
			long questId = 0;
			// Takes the id of the last quest whose stage id matches. When none matches, questId
			// stays 0 and the report is skipped.
			foreach (var it in Player.quests)
			{
				if (it.mst_id == stageId)
				{
					questId = it.id;
				}
			}

			if (questId != 0)
			{
				// 自分のリスト
				List<ParticipationUnit> participationUnits;
				List<long> participationFirends;
				ListupParticipationUnits(out participationUnits, out participationFirends);

				// リザルト二行く前にAPI通信
				MstWorld.Param mstWorld = MstWorld.instance.Search(mstStage.worldId);
				// The same routing as Victory, with the win flag false. Quest-type worlds then go
				// to the home menu, while friend, versus-event and matching battles still go to
				// their result screens.
				if (mstWorld == null
					|| mstWorld.worldType == WorldType.Main
					|| mstWorld.worldType == WorldType.SpecialMission
					|| mstWorld.worldType == WorldType.EventWorld)
				{
					// バトル終了（メイン）
					StageInterfaceController.instance.SetConnecting(true);
					Player.QuestFinish(false, gameInfo.deadEnemies.ToArray(), gameInfo.deadMimics.ToArray(), gameInfo.captureTreasures.ToArray(), participationUnits.ToArray(), -1, gameInfo.totalBaseMaxHP, gameInfo.totalBaseHP, gameInfo.questCode, gameInfo.continueCount, gameInfo.SerializeBattleLog(), (res) =>
					{
						Player.GetQuestInfo(mstWorld.worldType, mstWorld.worldType != WorldType.Main ? mstStage.worldId : 0, qr =>
						{
							StageInterfaceController.instance.SetConnecting(false);
							LoadingController.currentInstance.LoadingScene(Application.loadedLevelName, "HomeMenu", true);
							LoadingController.currentInstance.SetTipsDesignationInfo(0, StageLoader.gameInfo.stageId);
						}, error =>
						{
							StageInterfaceController.instance.SetConnecting(false);
							SceneFade.instance.ChangeScene("Title");
						});
					}, error =>
					{
						StageInterfaceController.instance.SetConnecting(false);
						SceneFade.instance.ChangeScene("Title");
					});
				}
				else if (mstWorld.worldType == WorldType.FriendBattle)
				{
					// バトル終了（フレンド）
					StageInterfaceController.instance.SetConnecting(true);
					Player.FriendbattleFinish(false, gameInfo.deadEnemies.ToArray(), participationUnits.ToArray(), gameInfo.questCode, gameInfo.continueCount, gameInfo.SerializeBattleLog(), (res) =>
					{
						Player.GetQuestInfo(mstWorld.worldType, mstWorld.worldType != WorldType.Main ? mstStage.worldId : 0, qr =>
						{
							StageInterfaceController.instance.SetConnecting(false);
							StartCoroutine(VictoryResult(null, null, null, res));
						}, error =>
						{
							StageInterfaceController.instance.SetConnecting(false);
							SceneFade.instance.ChangeScene("Title");
						});
					}, error =>
					{
						StageInterfaceController.instance.SetConnecting(false);
						SceneFade.instance.ChangeScene("Title");
					});
				}
				else if (mstWorld.worldType == WorldType.VersusEvent)
				{
					StageInterfaceController.instance.SetConnecting(true);
					Player.EventbattleFinish(false, gameInfo.deadEnemies.ToArray(), participationUnits.ToArray(), gameInfo.questCode, gameInfo.continueCount, gameInfo.SerializeBattleLog(), res =>
					{
						Player.GetQuestInfo(mstWorld.worldType, mstWorld.worldType != WorldType.Main ? mstStage.worldId : 0, qr =>
						{
							StageInterfaceController.instance.SetConnecting(false);
							StartCoroutine(VictoryResultEventbattle(null, null, null, res));
						}, error =>
						{
							StageInterfaceController.instance.SetConnecting(false);
							SceneFade.instance.ChangeScene("Title");
						});
					}, error =>
					{
						StageInterfaceController.instance.SetConnecting(false);
						SceneFade.instance.ChangeScene("Title");
					});
				}
				else
				{
					StageInterfaceController.instance.SetConnecting(true);
					Player.MatchingbattleFinish(false, gameInfo.deadEnemies.ToArray(), participationUnits.ToArray(), gameInfo.questCode, gameInfo.continueCount, gameInfo.SerializeBattleLog(), res =>
					{
						Player.GetQuestInfo(mstWorld.worldType, mstWorld.worldType != WorldType.Main ? mstStage.worldId : 0, qr =>
						{
							StageInterfaceController.instance.SetConnecting(false);
							StartCoroutine(VictoryResultMatching(null, null, null, res));
						}, error =>
						{
							StageInterfaceController.instance.SetConnecting(false);
							SceneFade.instance.ChangeScene("Title");
						});
					}, error =>
					{
						StageInterfaceController.instance.SetConnecting(false);
						SceneFade.instance.ChangeScene("Title");
					});
				}
				
			}
			else
			{
				// Without a quest, the game goes back to the home menu through the loading screen,
				// with tips for this stage.
				LoadingController.currentInstance.LoadingScene(Application.loadedLevelName, "HomeMenu", true);
				LoadingController.currentInstance.SetTipsDesignationInfo(0, StageLoader.gameInfo.stageId);
			}
		}
		// Holds the coroutine until the scene changes.
		while (true)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Returns the living, active unit whose pick box contains the finger and whose box centre is
	/// nearest to it on screen. Player units are checked before enemies, and only a strictly closer
	/// unit replaces the current pick, so ties keep the player unit. It returns null when nothing
	/// is hit.
	/// </summary>
	public UnitController PickUnit(Vector2 fingerPos)
	{
		float range = float.MaxValue;
		UnitController prevUnitController = null;
		// The world z under the finger; units beyond it are excluded in CheckPickUnit.
		float z = CameraController.instance.ScreenToWorld(fingerPos, 0f).z;
		float fingerLen;
		foreach (var it in playerUnits)
		{
			if (CheckPickUnit(it, fingerPos, z, out fingerLen))
			{
				if (fingerLen < range)
				{
					range = fingerLen;
					prevUnitController = it;
				}
			}
		}

		// NPC units are not included in the pick.
		foreach (var it in Map.instance.enemyUnits)
		{
			if (CheckPickUnit(it, fingerPos, z, out fingerLen))
			{
				if (fingerLen < range)
				{
					range = fingerLen;
					prevUnitController = it;
				}
			}
		}
		
		return prevUnitController;
	}

	/// <summary>
	/// Same as PickUnit but limited to player units.
	/// </summary>
	UnitController PickPlayerUnit(Vector2 fingerPos)
	{
		float range = float.MaxValue;
		UnitController prevUnitController = null;
		float z = CameraController.instance.ScreenToWorld(fingerPos, 0f).z;
		float fingerLen;
		foreach (var it in playerUnits)
		{
			if (CheckPickUnit(it, fingerPos, z, out fingerLen))
			{
				if (fingerLen < range)
				{
					range = fingerLen;
					prevUnitController = it;
				}
			}
		}
		return prevUnitController;
	}

	/// <summary>
	/// Builds a screen box from the unit's position and a point 2 × size / 100 world units above
	/// it. The box is as tall as the projected height and half as wide, centred on their midpoint.
	/// For example, a base at (100,100) and a top at (100,200) give a centre of (100,150), dimen 50
	/// and a box spanning x 75 to 125 and y 100 to 200. fingerLen is set even when the finger is
	/// outside the box.
	/// </summary>
	static bool CheckPickUnit(UnitController uc, Vector2 fingerPos, float z, out float fingerLen)
	{
		fingerLen = 0f;
		if (uc.isDead)
		{
			return false;
		}
		if (!uc.gameObject.activeSelf)
		{
			return false;
		}
		// Units farther along z than the finger's world point cannot be picked.
		if (uc.cachedTransform.position.z > z)
		{
			return false;
		}
		var headP = CameraController.instance.WorldToScreen(uc.cachedTransform.position);
		var lifeP = CameraController.instance.WorldToScreen(uc.cachedTransform.position + new Vector3(0f, 2f, 0f) * (float)uc.mstUnit.size * 0.01f);

		var centP = (lifeP + headP) * 0.5f;
		var dimen = (lifeP - centP).magnitude;
		var bounds = new Rect(centP.x - (dimen * 0.5f), centP.y - (dimen), dimen, dimen * 2f);
		fingerLen = (fingerPos - centP).magnitude;
		return bounds.Contains(fingerPos);
	}

	/// <summary>
	/// Searches the living player units, or the enemies when player is false, that pass the unit's
	/// directional Raycast. With LeaderOrBoss priority, the first hit that is the leader or boss is
	/// returned at once, even if a closer unit was seen. Otherwise the smallest r wins. range stays
	/// float.MaxValue when nothing is hit.
	/// </summary>
	public UnitController GetNearestUnit(Vector3 pos, float distance, Vector3 front, float maxAngle, bool player, TargetPriority priority, out float range)
	{
		UnitController nearestUnitController = null;
		range = float.MaxValue;
		var src = player ? playerUnits : (IEnumerable<UnitController>)Map.instance.enemyUnits;
		foreach (var it in src)
		{
			if (it.isDead)
			{
				continue;
			}
			float r;
			if (it.Raycast(pos, distance, front, maxAngle, out r))
			{
				if (priority == TargetPriority.LeaderOrBoss
					&& (leader == it || boss == it))
				{
					nearestUnitController = it;
					range = r;
					break;
				}
				else if (r < range)
				{
					nearestUnitController = it;
					range = r;
				 }
			}
		}
		return nearestUnitController;
	}

	/// <summary>
	/// Same search as the directional overload, using the Raycast without direction or angle
	/// limits.
	/// </summary>
	public UnitController GetNearestUnit(Vector3 pos, float distance, bool player, TargetPriority priority, out float range)
	{
		UnitController nearestUnitController = null;
		range = float.MaxValue;
		var src = player ? playerUnits : (IEnumerable<UnitController>)Map.instance.enemyUnits;
		foreach (var it in src)
		{
			if (it.isDead)
			{
				continue;
			}
			float r;
			if (it.Raycast(pos, distance, out r))
			{
				if (priority == TargetPriority.LeaderOrBoss
					&& (leader == it || boss == it))
				{
					nearestUnitController = it;
					range = r;
					break;
				}
				else if (r < range)
				{
					nearestUnitController = it;
					range = r;
				}
			}
		}
		return nearestUnitController;
	}

	/// <summary>
	/// Where is lazy, so the filter runs when the caller enumerates. Changing the underlying list
	/// during that enumeration makes the List enumerator throw.
	/// </summary>
	public IEnumerable<UnitController> GetUnits(bool player)
	{
		var src = player ? playerUnits : (IEnumerable<UnitController>)Map.instance.enemyUnits;
		return src.Where(u => !u.isDead && u.gameObject.activeInHierarchy);
	}

	/// <summary>
	/// Filters living units active in the hierarchy that are strictly closer than distance to pos;
	/// evaluated lazily like GetUnits.
	/// </summary>
	public IEnumerable<UnitController> GetNeighborUnits(Vector3 pos, float distance, bool player)
	{
		var src = player ? playerUnits : (IEnumerable<UnitController>)Map.instance.enemyUnits;
		return src.Where(u => !u.isDead && u.gameObject.activeInHierarchy && Vector3.Distance(u.cachedTransform.position, pos) < distance);
	}

	/// <summary>
	/// Keeps living, hierarchy-active units whose tags include the given tag.
	/// </summary>
	public IEnumerable<UnitController> GetTagUnits(UnitTag tag, bool player)
	{
		var src = player ? playerUnits : (IEnumerable<UnitController>)Map.instance.enemyUnits;
		return src.Where(u => !u.isDead && u.gameObject.activeInHierarchy && Array.Exists(u.tags, t => t == tag));
	}

	/// <summary>
	/// 味方の攻撃フェイズかどうか
	/// </summary>
	public bool IsAttackPhase()
	{
		// True while InGame if any living player or enemy unit has an attack target; NPC units are
		// not checked.
		if (state == State.InGame)
		{
			foreach (var it in playerUnits)
			{
				if (!it.isDead && it.attackTarget != null)
				{
					return true;
				}
			}
			foreach (var it in Map.instance.enemyUnits)
			{
				if (!it.isDead && it.attackTarget != null)
				{
					return true;
				}
			}
		}
		return false;
	}

	void Update()
	{
		// リーダーがいればそれを基準に、
		// いなければ出撃ラインを基準にマスクを更新する
		if (leader != null)
		{
			// Objects past the leader's z plus 2 are masked each frame; without a leader, the
			// map's drop line is used.
			Shader.SetGlobalFloat("_MaskThreshold", leader.cachedTransform.position.z + 2f);
		}
		else
		{
			Shader.SetGlobalFloat("_MaskThreshold", Map.instance.dropUnitThreshold);
		}
		// Passes the scaled game time to shaders every frame.
		Shader.SetGlobalFloat("_Frame", Time.time);
	}

	/// <summary>
	/// True when uc is a vanguard or summon with a title and another active, living vanguard or
	/// summon of the Normal unit type, also titled, has the same name. Units without a title, and
	/// other entry types, are never doppelgangers.
	/// </summary>
	public bool IsDoppelganger(UnitController uc)
	{
		if (string.IsNullOrEmpty(uc.mstUnit.title))
		{
			return false;
		}
		if (uc.entryUnit.type != EntryUnit.ENTRYTYPE.VANGUARD
			&& uc.entryUnit.type != EntryUnit.ENTRYTYPE.SUMMON)
		{
			return false;
		}
		for (int i = 0; i < playerUnits.Count; ++i)
		{
			UnitController t = playerUnits[i];
			if (t != uc && t.gameObject.activeSelf && !t.isDead)
			{
				if (t.entryUnit.type == EntryUnit.ENTRYTYPE.VANGUARD
					|| t.entryUnit.type == EntryUnit.ENTRYTYPE.SUMMON)
				{
					// Only the other unit must be of the Normal type; uc's own unit type is not
					// checked.
					if (t.mstUnit.type == UnitType.Normal
						&& !string.IsNullOrEmpty(t.mstUnit.title)
						&& t.mstUnit.name.CompareTo(uc.mstUnit.name) == 0)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Mirrors DropUnit's placement so a drop is checked at the same point it would land.
	/// </summary>
	public bool IsDroppable(Vector2 screenPos)
	{
		Vector3 pos = CameraController.instance.ScreenToWorld(screenPos, 0f);
		if (leader != null)
		{
			// With a leader, the drop point is clamped to at most 2 units ahead of the leader in z
			// and snapped to the nearest navmesh point within 10. For example, with the leader at
			// z 10 and the finger at z 15, z becomes 12 before snapping.
			if (leader.cachedTransform.position.z + 2f <= pos.z)
			{
				pos.z = leader.cachedTransform.position.z + 2f;
			}
			NavMeshHit navHit;
			if (NavMesh.SamplePosition(pos, out navHit, 10f, NavMesh.AllAreas))
			{
				pos = navHit.position;
			}
			return Map.instance.IsNavmeshPos(pos);
		}
		else if (Map.instance.mapType == MapType.LineDefense || Map.instance.mapType == MapType.TowerDefense)
		{
			// Line and tower defense without a leader test the drop at the map's drop line z.
			return Map.instance.IsNavmeshPos(new Vector3(pos.x, pos.y, Map.instance.dropUnitThreshold));
		}
		// Otherwise only the z coordinate matters: the point must lie before the drop line.
		return Map.instance.dropUnitThreshold > pos.z;
	}

	// Formation offsets around the centre unit, in the order units join the field.
	static readonly Vector3[] formations = new Vector3[]
	{ 
		Vector3.zero, new Vector3(1.5f, 0, 1.5f), new Vector3(-1.5f, 0, 1.5f), new Vector3(1.5f, 0, -1.5f), new Vector3(-1.5f, 0, -1.5f),
	};

	/// <summary>
	/// Places a card or returning unit at the screen point, using the same clamp and snap as
	/// IsDroppable, and faces it like the player spawn. It then sets its formation slot and puts it
	/// on the field.
	/// </summary>
	public void DropUnit(UnitController uc, Vector2 dropPos)
	{
		Vector3 pos = CameraController.instance.ScreenToWorld(dropPos, 0f);
		if (leader != null)
		{
			if (leader.cachedTransform.position.z + 2f <= pos.z)
			{
				pos.z = leader.cachedTransform.position.z + 2f;
			}
			NavMeshHit navHit;
			if (NavMesh.SamplePosition(pos, out navHit, 10f, NavMesh.AllAreas))
			{
				pos = navHit.position;
			}
		}
		else if (Map.instance.mapType == MapType.LineDefense || Map.instance.mapType == MapType.TowerDefense)
		{
			pos.z = Map.instance.dropUnitThreshold;
		}

		// ユニットの出現位置指定
		uc.cachedTransform.position = pos;
		uc.cachedTransform.rotation = Map.instance.playerPosition.rotation;
		// On LineDefense, the unit's target takes the drop x so it holds its lane; on other maps
		// the target is reset.
		if (Map.instance.mapType == MapType.LineDefense)
		{
			uc.L_diffence_Target = new Vector3(pos.x, uc.L_diffence_Target.y, uc.L_diffence_Target.z);
		}
		else
		{
			uc.L_diffence_Target = Vector3.zero;
		}
		Vector3[] f = formations;
		// A unit already in playerUnits keeps its original slot; a new one is appended and gets
		// the next index.
		int index = playerUnits.FindIndex(it => it == uc);
		if (index < 0)
		{
			index = playerUnits.Count;
			playerUnits.Add(uc);
		}
		// For example, index 7 gives 7 % 5 = 2, the (-1.5, 0, 1.5) offset.
		uc.formation = f[index % f.Length];
		uc.UnitSetActive();
		uc.DropToField();

		// バフ処理
		if (BuffController.instance != null)
		{
			BuffController.instance.OnEntry(uc);
		}
	}

	/// <summary>
	/// Returns the first enemy with this id, or null; id 0 can match scene-placed units.
	/// </summary>
	public UnitController GetEnemyUnit(int id)
	{
		return Map.instance.enemyUnits.Find(u => u.enemyId == id);
	}

	/// <summary>
	/// Only Normal and BattleRoyal maps allow skill reservation, and then only through a leader
	/// that allows it.
	/// </summary>
	public bool CanReserveSkill()
	{
		if (Map.instance.mapType == MapType.Normal
			|| Map.instance.mapType == MapType.BattleRoyal)
		{
			if (leader != null && leader.CanReserveSkill())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A withdrawal only notifies the buffs; unlike OnDead, it logs nothing and tells the UI
	/// nothing.
	/// </summary>
	public void OnWithdraw(UnitController uc)
	{
		if (BuffController.instance != null)
		{
			BuffController.instance.OnRetire(uc);
		}
	}

	/// <summary>
	/// Logs the retirement, removes the unit's buffs and updates the UI. An NPC is also remembered
	/// as the last one to die.
	/// </summary>
	public void OnDead(UnitController uc, bool popup)
	{
		battleLog.Add(BattleEvent.UnitRetire(uc));
		
		// バフ処理
		if (BuffController.instance != null)
		{
			BuffController.instance.OnRetire(uc);
		}
		
		StageInterfaceController.instance.DeadUnit(uc, popup);

		if (uc.isNpc)
		{
			lastDeadNPC = uc;
		}
	}

	public void OnBaseAttack(UnitController uc, int damage)
	{
		battleLog.Add(BattleEvent.AttackUnitToBase(uc, damage));
		// Durability never drops below 0: for example, 30 durability hit for 50 damage becomes 0.
		stageDurability = Mathf.Max(0, stageDurability - damage);
		StageInterfaceController.instance.OnBaseAttack();
	}

	/// <summary>
	/// Handles a timed enemy entry: it applies entry buffs and then the entry effect. Knock-back
	/// strength is 1, 3 or 9, and it pushes active living player units and living NPCs away from
	/// the newcomer. Flash only shows the shockwave. Both effects are skipped while a stage or
	/// skill movie plays, and dead units are ignored.
	/// </summary>
	public void OnEnemyEntryByTime(UnitController uc)
	{
		if (uc.isDead)
		{
			return;
		}
		if (BuffController.instance != null)
		{
			BuffController.instance.OnEntry(uc);
		}

		// Entry effects outside the three knock-back values leave kb at 0, so only Flash is
		// handled below.
		float kb = 0f;
		switch (uc.entryUnit.entryEffect)
		{
		case EntryEffect.KnockBack:   kb = 1f; break;
		case EntryEffect.KnockBackX3: kb = 3f; break;
		case EntryEffect.KnockBackX9: kb = 9f; break;
		}
		if (0 < kb)
		{
			if (!StageMovieController.instance.Playing
				&& !SkillMovieController.instance.Playing)
			{
				if (UnitParam.instance.entryShockwave != null)
				{
					Util.RootEffectInstantiate(UnitParam.instance.entryShockwave, uc.cachedTransform);
				}
				// Player units must also be active; NPCs only need to be alive.
				foreach (var it in playerUnits)
				{
					if (it.gameObject.activeSelf && !it.isDead)
					{
						it.RequestKnockBack(uc, kb);
					}
				}
				foreach (var it in Map.instance.npcUnits)
				{
					if (!it.isDead)
					{
						it.RequestKnockBack(uc, kb);
					}
				}
			}
		}
		else if (uc.entryUnit.entryEffect == EntryEffect.Flash)
		{
			if (!StageMovieController.instance.Playing
				&& !SkillMovieController.instance.Playing)
			{
				if (UnitParam.instance.entryShockwave != null)
				{
					Util.RootEffectInstantiate(UnitParam.instance.entryShockwave, uc.cachedTransform);
				}
			}
		}
	}

	/// <summary>
	/// 勝利
	/// </summary>
	IEnumerator VictoryResult(JsonRpc.EventbattleFinishRes res)
	{

		// The event-battle version of the result flow: the same unit rows and state resets, but
		// the result screen runs only for a non-null response. It shows the tap-wait view up
		// front, then waits at frame end for the rank-up dialog and the next-result tap before
		// loading StageResult.
		StageLoader._PreviousMapID = 0;
		StageLoader._AMB_State = AutoMoveButton.STATE.idle;
		//リザルト用にプレイヤーの情報を保存する
		List<ResultUnitData> ruds = new List<ResultUnitData>();
		foreach (var it in playerUnits)
		{
			ResultUnitData rud = new ResultUnitData();
			rud.type = it.entryUnit.type;
			rud.mst_id = it.mstUnit.id;
			rud.participation = it.gameObject.activeSelf || it.isDead;
			rud.startHP = it.entryUnit.hp - it.entryUnit.boostHp;
			rud.clearHP = Mathf.Max(0, it.hp - it.entryUnit.boostHp);
			ruds.Add(rud);
		}
		if( res != null )
		{
			yield return StartCoroutine(StageInterfaceController.instance.VictoryResult(ruds, res));
		}

		if(StageLoader.gameInfo != null)
		{
			StageLoader.gameInfo.resultPlayerUnits = ruds;
			StageLoader.gameInfo.resultEventBattleFinishRes = res;
		}
		StageInterfaceController.instance.gameResultUI.SetTapWaitView(true);
		while( StageInterfaceController.instance.InRankUpDialog() )
		{
			yield return new WaitForEndOfFrame();
		}
		while(!StageInterfaceController.instance.GetIsNextResult())
		{
			yield return new WaitForEndOfFrame();
		}
		
		Debug.LogWarning("NextScene");
		LoadingController.currentInstance.LoadingScene(Application.loadedLevelName, "StageResult", false);
		yield return 0;
	}
}
