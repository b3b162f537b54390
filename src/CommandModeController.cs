/*
 * Runs the player's unit card deck during a battle. Initialize shuffles a copy of the units into a
 * wait queue, and FillCard deals from its front into a hand of at most MAX_ICON cards; dropping,
 * trashing or auto-summoning a card removes it and refills the hand. Auto-summon works in two
 * steps: AutoDrop pays for a random card and marks its index, then Update lifts that card and
 * summons it. The class also switches between command and game UI with fades, pausing time when
 * stopTime is set, and shows unit status windows. Other code reaches it through the static
 * instance set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommandModeController : MonoBehaviour
{
	/// <summary>
	/// Hand size: FillCard deals until the hand holds this many cards or the queue runs out.
	/// </summary>
	public const int MAX_ICON = 5;

	[SerializeField]
	private GameObject unitsListRoot;

	[SerializeField]
	private GameObject _GameModeUI;

	[SerializeField]
	private GameObject _CommandModeUI;

	[SerializeField]
	private TweenColor tweenColor;

	[SerializeField]
	private GameObject dropUnitIcon;

	[SerializeField]
	private GameObject background;

	[SerializeField]
	private GameObject unitEnter;

	[SerializeField]
	private GameObject returnButton;

	[SerializeField]
	private GameObject unitStatusWindowRoot;

	[SerializeField]
	private Camera unitStatusWindowCamera;

	[SerializeField]
	private int unitStatusWindowCameraDepthS;

	/// <summary>
	/// Camera depth for the modal status dialog; the hover preview uses
	/// unitStatusWindowCameraDepthS.
	/// </summary>
	[SerializeField]
	private int unitStatusWindowCameraDepthD = 84;

	[SerializeField]
	private UnitStatusWindow unitStatusWindow;

	[SerializeField]
	private UnitStatusWindow friendUnitStatusWindow;

	[SerializeField]
	private UnitPanelModelPreviewer unitStatusModelViewer;

	[SerializeField]
	private GameObject unitStatusWindowBack;

	[SerializeField]
	private GameObject _CommandStrategyButton;

	[SerializeField]
	private GameObject _CommandAutoButton;

	[SerializeField]
	private GameObject _CommandAutoSummons_On;

	[SerializeField]
	private GameObject _CommandAutoSummons_Off;

	[SerializeField]
	private GameObject _CommandAutoSummons_Base;

	[SerializeField]
	private UILabel dropUnitCounter;

	[SerializeField]
	private AutoMoveButton _AMB;

	/// <summary>
	/// Index in castIcon of a card AutoDrop has already paid for and Update will summon; -1 means
	/// no card is pending.
	/// </summary>
	public int _TargetIndex = -1;

	/// <summary>
	/// Undealt units; FillCard takes from index 0.
	/// </summary>
	private List<UnitController> waitUnits = new List<UnitController>();

	/// <summary>
	/// Cards in hand; a card's list index sets its resting x of index * -100.
	/// </summary>
	private List<DragDropUnitIcon> castIcon = new List<DragDropUnitIcon>();

	/// <summary>
	/// Upward lift of the pending card, from 0 to 75; reaching 75 triggers its summon.
	/// </summary>
	public float _TargetDelta;

	/// <summary>
	/// Seconds since the last auto-drop attempt.
	/// </summary>
	private float _fDropInterval;

	/// <summary>
	/// True while the modal dialog is open; it makes Show and Hide do nothing until
	/// CloseUnitStatusWindow.
	/// </summary>
	private bool dialogUnitStatus;

	public static CommandModeController instance { get; private set; }

	public bool isCommandOnlyMode { get; private set; }

	public bool isCommandMode { get; private set; }

	public bool isSkillMode { get; private set; }

	public bool stopTime { get; set; }

	public bool _bAutoSummon { get; private set; }

	public bool _dialogUnitStatus
	{
		get
		{
			return dialogUnitStatus;
		}
	}

	/// <summary>
	/// Counts queued units and cards in hand, so a card still in hand counts as remaining.
	/// </summary>
	public int GetRemainPlayerUnit()
	{
		return waitUnits.Count + castIcon.Count;
	}

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Hides every status window part and starts in command UI with a fade-in.
	/// </summary>
	private void Start()
	{
		unitStatusWindowRoot.SetActive(false);
		unitStatusWindowBack.SetActive(false);
		unitStatusWindow.gameObject.SetActive(false);
		friendUnitStatusWindow.gameObject.SetActive(false);
		unitStatusModelViewer.gameObject.SetActive(false);
		unitEnter.SetActive(false);
		OnChangeCommandMode();
	}

	private void FillCard(bool startup)
	{
		// Refills the hand to MAX_ICON cards from the front of the queue and stops early once the
		// queue is empty.
		while (castIcon.Count < MAX_ICON)
		{
			if (waitUnits.Count <= 0)
			{
				break;
			}
			UnitController data = waitUnits[0];
			waitUnits.RemoveAt(0);
			GameObject iconObject = Util.Instantiate(dropUnitIcon, unitsListRoot.transform);
			DragDropUnitIcon icon = iconObject.GetComponent<DragDropUnitIcon>();
			icon.Initialize(data);
			int count = castIcon.Count;
			castIcon.Add(icon);
			// New cards start at -1000, off to the left, and Update slides them to rest. At
			// startup each is spaced a further 200 left, so the third card (count 2) starts at
			// -1400 and the cards trail in.
			icon.gameObject.transform.localPosition = new Vector3(count * (startup ? (-200) : 0) - 1000, 0f, 0f);
		}
		dropUnitCounter.text = (castIcon.Count + waitUnits.Count).ToString();
	}

	public void Initialize(List<UnitController> units)
	{
		// Works on a new list so removals never touch the caller's list.
		waitUnits = new List<UnitController>(units);
		castIcon = new List<DragDropUnitIcon>();
		for (int i = 0; i < waitUnits.Count; i++)
		{
			// Each position is swapped with a random position in the whole list; Random.Range on
			// ints excludes the upper bound.
			int index = Random.Range(0, waitUnits.Count);
			UnitController swapped = waitUnits[index];
			waitUnits[index] = waitUnits[i];
			waitUnits[i] = swapped;
		}
		FillCard(true);
		_bAutoSummon = GameOptionManager.GetGameOption()._AutoTapUse;
		UpdateAutoSummonIcon();
	}

	/// <summary>
	/// Restores normal speed, since command mode or the dialog may have left timeScale at 0.
	/// </summary>
	private void OnDisable()
	{
		Time.timeScale = 1f;
	}

	public void OnCommandButtonClicked()
	{
		SetCommandMode(true);
	}

	public void OnGameModeButtonClicked()
	{
		SetCommandMode(false);
	}

	public void SetCommandOnlyMode(bool mode)
	{
		isCommandOnlyMode = mode;
		returnButton.SetActive(!mode);
	}

	/// <summary>
	/// Runs by name when the game UI fade-out finishes; it swaps panels and fades the command UI in
	/// over 0.15 s.
	/// </summary>
	private void OnChangeCommandMode()
	{
		print("OnChangeCommandMode");
		_GameModeUI.SetActive(false);
		_CommandModeUI.SetActive(true);
		_CommandModeUI.GetComponent<UIPanel>().alpha = 0f;
		TweenAlpha.Begin(_CommandModeUI, 0.15f, 1f);
	}

	/// <summary>
	/// Runs by name when the command UI fade-out finishes; it fades the game UI in over 0.15 s.
	/// </summary>
	private void OnChangeGameMode()
	{
		print("OnChangeStrategyMode");
		_CommandModeUI.SetActive(false);
		_GameModeUI.SetActive(true);
		_GameModeUI.GetComponent<UIPanel>().alpha = 0f;
		TweenAlpha.Begin(_GameModeUI, 0.15f, 1f);
	}

	public void UpdateAutoSummonIcon()
	{
		// The auto-summon toggle shows only on LineDefense and TowerDefense maps, and only when
		// ConditionFor_IsView allows it.
		if (ConditionFor_IsView() && null != Map.instance && (Map.instance.mapType == MapType.LineDefense || Map.instance.mapType == MapType.TowerDefense))
		{
			_CommandAutoSummons_Base.SetActive(true);
			_CommandAutoSummons_On.SetActive(_bAutoSummon);
			_CommandAutoSummons_Off.SetActive(!_bAutoSummon);
		}
		else
		{
			_CommandAutoSummons_Base.SetActive(false);
			_CommandAutoSummons_On.SetActive(false);
			_CommandAutoSummons_Off.SetActive(false);
		}
	}

	public void ToggleAutoSummon()
	{
		// While any hand card is pressed or dragged, the toggle switches auto-summon off instead
		// of flipping it.
		bool touching = false;
		foreach (DragDropUnitIcon item in castIcon)
		{
			if (item.nowPress || item.nowDragging)
			{
				touching = true;
				break;
			}
		}
		if (touching)
		{
			_bAutoSummon = false;
		}
		else
		{
			_bAutoSummon = !_bAutoSummon;
		}
	}

	public void SetCommandMode(bool mode)
	{
		isCommandMode = mode;
		if (isCommandMode)
		{
			print("isCommandMode");
			_GameModeUI.SetActive(true);
			_GameModeUI.GetComponent<UIPanel>().alpha = 1f;
			// The outgoing panel fades over 0.1 s, then the named callback swaps in the command
			// UI.
			TweenAlpha tweenAlpha = TweenAlpha.Begin(_GameModeUI, 0.1f, 0f);
			tweenAlpha.eventReceiver = base.gameObject;
			tweenAlpha.callWhenFinished = "OnChangeCommandMode";
			unitsListRoot.gameObject.SetActive(true);
			if (stopTime)
			{
				// Pausing here is undone by the false branch, by OnDisable, or by DropUnit in
				// stopTime mode.
				Time.timeScale = 0f;
				background.SetActive(true);
			}
			else
			{
				background.SetActive(false);
			}
			foreach (GameObject navmeshCollision in Map.instance.navmeshCollisions)
			{
				// Each navmesh collision object gets a color tween that copies the serialized
				// template's settings.
				TweenColor tweenColor = TweenColor.Begin(navmeshCollision, this.tweenColor.duration, this.tweenColor.to);
				tweenColor.animationCurve = this.tweenColor.animationCurve;
				tweenColor.style = this.tweenColor.style;
				tweenColor.from = this.tweenColor.from;
				tweenColor.delay = this.tweenColor.delay;
			}
			return;
		}
		print("not isCommandMode");
		_CommandModeUI.SetActive(true);
		_CommandModeUI.GetComponent<UIPanel>().alpha = 1f;
		TweenAlpha tweenAlpha2 = TweenAlpha.Begin(_CommandModeUI, 0.1f, 0f);
		tweenAlpha2.eventReceiver = base.gameObject;
		tweenAlpha2.callWhenFinished = "OnChangeGameMode";
		Time.timeScale = 1f;
		if (!(Map.instance == null))
		{
			foreach (GameObject navmeshCollision in Map.instance.navmeshCollisions)
			{
				TweenColor collisionTween = navmeshCollision.GetComponent<TweenColor>();
				if (!(collisionTween == null))
				{
					// Disabling the tweens stops the command-mode tint from running outside
					// command mode.
					collisionTween.enabled = false;
				}
			}
		}
	}

	public void SetCommandButtonActive(bool f)
	{
		_CommandStrategyButton.SetActive(f);
		_CommandAutoButton.SetActive(!f);
	}

	// The pending auto-summon target follows the hand when the card at its index, or one before it, is taken out.
	private void OnHandCardRemoved(int index)
	{
		if (index == _TargetIndex)
		{
			_TargetIndex = -1;
			_TargetDelta = 0f;
		}
		else if (index < _TargetIndex)
		{
			// A removal before the pending card shifts it down: target 3 with card 1 removed
			// becomes target 2.
			_TargetIndex--;
		}
	}

	public void TrashUnit(DragDropUnitIcon icon)
	{
		// The index must be read before removal so OnHandCardRemoved can move the pending target.
		int index = castIcon.IndexOf(icon);
		castIcon.RemoveAt(index);
		OnHandCardRemoved(index);
		Object.Destroy(icon.gameObject);
		FillCard(false);
	}

	public void AutoDrop()
	{
		// Only pays and marks a card here; Update summons it after lifting it. If the coin is
		// short or the doppelganger check fails, nothing is marked until the next interval.
		if (_bAutoSummon && GameController.instance.state == GameController.State.InGame && 0 < castIcon.Count)
		{
			int index = Random.Range(0, castIcon.Count);
			if (!(CoinController.instance.Coin < castIcon[index].unit.cost) && !GameController.instance.IsDoppelganger(castIcon[index].unit))
			{
				CoinController.instance.ConsumeCoin(castIcon[index].unit.cost);
				_TargetIndex = index;
			}
		}
	}

	public void DropUnit(DragDropUnitIcon icon)
	{
		UnitEnter.instance.Fire(icon.unit);
		if (stopTime)
		{
			_GameModeUI.SetActive(false);
			_CommandModeUI.SetActive(false);
			// -2049 is ~(1 << 11), so the AND takes layer 11 out of the main camera's culling
			// mask.
			Camera.main.cullingMask &= -2049;
			if (Map.instance != null)
			{
				foreach (GameObject navmeshCollision in Map.instance.navmeshCollisions)
				{
					TweenColor collisionTween = navmeshCollision.GetComponent<TweenColor>();
					if (!(collisionTween == null))
					{
						collisionTween.enabled = false;
					}
				}
			}
			SetCommandMode(false);
		}
		int index = castIcon.IndexOf(icon);
		castIcon.RemoveAt(index);
		OnHandCardRemoved(index);
		Object.Destroy(icon.gameObject);
		FillCard(false);
	}

	public void DialogUnitStatusWindow(UnitController uc)
	{
		// The modal dialog uses the higher camera depth, shows the backing panel and model viewer,
		// and pauses time.
		unitStatusWindowCamera.depth = unitStatusWindowCameraDepthD;
		unitStatusWindowRoot.SetActive(true);
		unitStatusWindowBack.SetActive(true);
		// Friend units use their own window; the true argument marks the dialog variant.
		if (uc.entryUnit.type != EntryUnit.ENTRYTYPE.FRIEND)
		{
			unitStatusWindow.gameObject.SetActive(true);
			unitStatusWindow.Initialize(uc, true);
		}
		else
		{
			friendUnitStatusWindow.gameObject.SetActive(true);
			friendUnitStatusWindow.Initialize(uc, true);
		}
		unitStatusModelViewer.Initialize(uc);
		Time.timeScale = 0f;
		dialogUnitStatus = true;
	}

	public void ShowUnitStatusWindow(UnitController uc)
	{
		// A hover preview uses the lower depth, no backing panel or model viewer, and no pause. It
		// is ignored while the dialog is open.
		if (!dialogUnitStatus)
		{
			unitStatusWindowCamera.depth = unitStatusWindowCameraDepthS;
			unitStatusWindowRoot.SetActive(true);
			if (uc.entryUnit.type != EntryUnit.ENTRYTYPE.FRIEND)
			{
				unitStatusWindow.gameObject.SetActive(true);
				unitStatusWindow.Initialize(uc, false);
			}
			else
			{
				friendUnitStatusWindow.gameObject.SetActive(true);
				friendUnitStatusWindow.Initialize(uc, false);
			}
		}
	}

	public void HideUnitStatusWindow()
	{
		// Ignored while the dialog is open, so the end of a hover can't close the modal window.
		if (!dialogUnitStatus)
		{
			unitStatusWindowRoot.SetActive(false);
			unitStatusWindow.gameObject.SetActive(false);
			friendUnitStatusWindow.gameObject.SetActive(false);
			unitStatusModelViewer.gameObject.SetActive(false);
			unitStatusModelViewer.Close();
		}
	}

	/// <summary>
	/// The only method that clears dialogUnitStatus and restores time after DialogUnitStatusWindow.
	/// </summary>
	public void CloseUnitStatusWindow()
	{
		unitStatusWindowCamera.depth = unitStatusWindowCameraDepthS;
		unitStatusWindowRoot.SetActive(false);
		unitStatusWindowBack.SetActive(false);
		unitStatusWindow.gameObject.SetActive(false);
		friendUnitStatusWindow.gameObject.SetActive(false);
		unitStatusModelViewer.gameObject.SetActive(false);
		unitStatusModelViewer.Close();
		Time.timeScale = 1f;
		dialogUnitStatus = false;
	}

	private void Update()
	{
		// On a replay of the previous map, the auto-move button's state is copied each frame to
		// StageLoader.
		if (null != _AMB && Map.instance.gameInfoMap != null && GameController.instance.state == GameController.State.InGame && StageLoader._PreviousMapID == Map.instance.gameInfoMap.mapId)
		{
			StageLoader._AMB_State = _AMB._state;
		}
		switch (Map.instance.mapType)
		{
		case MapType.LineDefense:
		case MapType.TowerDefense:
			if (GameController.instance.state != GameController.State.InGame)
			{
				// Outside InGame, auto-summon is reset from the saved option each frame.
				_bAutoSummon = GameOptionManager.GetGameOption()._AutoTapUse;
			}
			if (GameController.instance.state == GameController.State.InGame && instance._bAutoSummon)
			{
				// The threshold is drawn again each frame, so attempts fall between 2 and 2.5
				// seconds apart.
				if (2f + Random.Range(0f, 0.5f) < _fDropInterval)
				{
					instance.AutoDrop();
					_fDropInterval = 0f;
				}
				else
				{
					_fDropInterval += Time.deltaTime;
				}
			}
			if (ConditionFor_IsView())
			{
				foreach (DragDropUnitIcon item in castIcon)
				{
					if (item.nowPress || item.nowDragging)
					{
						// Touching any hand card switches auto-summon off; the player must switch
						// it on again.
						_bAutoSummon = false;
					}
				}
			}
			else
			{
				_bAutoSummon = false;
			}
			break;
		default:
			_bAutoSummon = false;
			break;
		}
		UpdateAutoSummonIcon();
		if (GameController.instance.state == GameController.State.Victory || GameController.instance.state == GameController.State.Defeat)
		{
			// At victory or defeat every hand card is cancelled and destroyed, which ends the
			// movement and summon steps below.
			for (int i = 0; i < castIcon.Count; i++)
			{
				castIcon[i].GameCancel();
				Object.Destroy(castIcon[i].gameObject);
			}
			castIcon.Clear();
		}
		if (GameController.instance.state != GameController.State.InGame)
		{
			return;
		}
		for (int j = 0; j < castIcon.Count; j++)
		{
			if (!castIcon[j].nowDragging)
			{
				Vector3 localPosition = castIcon[j].gameObject.transform.localPosition;
				Vector3 restPosition = new Vector3(j * -100, 0f, 0f);
				Vector3 gap = restPosition - localPosition;
				float magnitude = gap.magnitude;
				if (magnitude < 1f)
				{
					castIcon[j].gameObject.transform.localPosition = new Vector3(j * -100, 0f, 0f);
					continue;
				}
				Vector3 normalized = gap.normalized;
				// Speed is magnitude / (100 + magnitude) * 3000 units a second, capped at the gap
				// so a card never overshoots. A gap of 100 moves at 1500 units a second; a gap of
				// 900 moves at 2700.
				float step = Mathf.Min(magnitude / (100f + magnitude) * Time.deltaTime * 3000f, magnitude);
				castIcon[j].gameObject.transform.localPosition = localPosition + normalized * step;
			}
		}
		if (0 > _TargetIndex)
		{
			return;
		}
		// The summon runs on the frame after the lift reaches 75. At 200 units a second this takes
		// about 0.375 s.
		if (75f <= _TargetDelta)
		{
			Vector2 maxScreenPosition = CameraController.instance.WorldToScreen(Map.instance._x_Max);
			Vector2 minScreenPosition = CameraController.instance.WorldToScreen(Map.instance._x_Min);
			// The summon lands at a random screen x between the map's min and max bounds projected
			// to screen, with y 0.
			GameController.instance.DropUnit(castIcon[_TargetIndex].unit, new Vector2(Random.Range(minScreenPosition.x, maxScreenPosition.x), 0f));
			Object.Destroy(castIcon[_TargetIndex].gameObject);
			// Clearing the pending index directly below means OnHandCardRemoved isn't needed for
			// this removal.
			castIcon.RemoveAt(_TargetIndex);
			FillCard(false);
			_TargetDelta = 0f;
			_TargetIndex = -1;
			return;
		}
		_TargetDelta += Time.deltaTime * 200f;
		if (75f <= _TargetDelta)
		{
			_TargetDelta = 75f;
		}
		castIcon[_TargetIndex].gameObject.transform.localPosition = new Vector3(castIcon[_TargetIndex].gameObject.transform.localPosition.x, _TargetDelta, castIcon[_TargetIndex].gameObject.transform.localPosition.z);
	}

	public int GetUnitCount()
	{
		// Reads the count back from the counter label; a missing or empty label counts as 0.
		if (dropUnitCounter == null)
		{
			return 0;
		}
		string text = dropUnitCounter.text;
		if (string.IsNullOrEmpty(text))
		{
			return 0;
		}
		return int.Parse(text);
	}

	/// <summary>
	/// Decides whether auto-summon may be shown and used. With no game info, or in an event or
	/// special world, it always allows it. An uncleared normal-difficulty stage blocks it unless
	/// its map is a raid or team battle. It also blocks when the current map marks hard or very
	/// hard cleared but the player's matching quest record does not.
	/// </summary>
	public bool ConditionFor_IsView()
	{
		if (StageLoader.gameInfo != null)
		{
			if (IsEventWorld(StageLoader.gameInfo.stageId))
			{
				return true;
			}
			if (StageLoader.gameInfo.questNormalStatus != StageStatus.Cleard && StageLoader.gameInfo.difficulty == StageDifficulty.Normal)
			{
				MstMap.Param map = MstMap.instance.Search(MstStage.instance.Search(StageLoader.gameInfo.stageId).mapId);
				switch (map.mapType)
				{
				case MapType.NormalRaid:
				case MapType.MultiRaid:
				case MapType.TeamBattle:
					break;
				default:
					return false;
				}
			}
			if (Map.instance != null)
			{
				GameInfo gameInfo = Map.instance.gameInfo;
				if (gameInfo != null)
				{
					foreach (Quest quest in Player.quests)
					{
						if (quest.id == gameInfo.questId)
						{
							if (gameInfo.questHardStatus == StageStatus.Cleard && quest.hard_status != StageStatus.Cleard)
							{
								return false;
							}
							if (gameInfo.questVeryHardStatus == StageStatus.Cleard && quest.veryhard_status != StageStatus.Cleard)
							{
								return false;
							}
							break;
						}
					}
				}
			}
		}
		return true;
	}

	private bool IsEventWorld(int stageID)
	{
		MstStage.Param stage = MstStage.instance.Search(stageID);
		MstWorld.Param world = MstWorld.instance.Search(stage.worldId);
		// A stage whose world isn't found counts as not an event world.
		if (world == null)
		{
			return false;
		}
		switch (world.worldType)
		{
		case WorldType.SpecialMission:
		case WorldType.EventWorld:
			return true;
		default:
			return false;
		}
	}
}
