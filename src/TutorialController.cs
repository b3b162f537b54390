/*
 * Runs a data-driven tutorial. EventFire looks up a record by trigger name in the LcMstTutorial
 * asset. For each item it evaluates the condition string against persisted tutorial flags and live
 * game state; the string is parsed once by ParseSyntax and ParseTree into CommandTree expressions
 * and cached on the item. If the condition holds it executes the item's function: setting flags or
 * progress, playing preloaded sounds, masking the screen, showing popups, or locking every
 * collider except one tagged button. Button locking takes three steps: PushColliderState snapshots
 * every collider's enabled state into m_Colliders, an Inactive* method disables all but the target
 * and hooks it, and PopColliderState restores the snapshot and clears it. Tutorial flags live in a
 * static dictionary that is loaded lazily from SPlayerPrefs as JSON and saved on change, and
 * ProgressPost sends local progress to the server until the posted value catches up.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using LitJson;

/// <summary>
/// Awake publishes the component as instance, so only the most recently awakened controller is
/// reachable through it.
/// </summary>
public class TutorialController : MonoBehaviour
{
	/// <summary>
	/// Master data whose records, looked up by trigger name, hold the items EventFire runs; Start
	/// also walks every record to preload sounds.
	/// </summary>
	[SerializeField]
	LcMstTutorial				m_TutorialData = null;
	/// <summary>
	/// Cursor prefab instantiated by the non-popup protect methods, one per matching object.
	/// </summary>
	[SerializeField]
	GameObject					m_TutorialCursorPrefb = null;
	/// <summary>
	/// Plain popup prefab for TutorialPopup items; m_TutorialPopupTPrefb below serves
	/// TutorialPopupT items.
	/// </summary>
	[SerializeField]
	GameObject					m_TutorialPopupPrefb = null;
	/// <summary>
	/// Popup-with-cursor prefab used when bottomAncher is true; the T variant below is used when it
	/// is false.
	/// </summary>
	[SerializeField]
	GameObject					m_TutorialPopupWithCursorPrefb = null;
	[SerializeField]
	GameObject					m_TutorialPopupTPrefb = null;
	[SerializeField]
	GameObject					m_TutorialPopupTWithCursorPrefb = null;
	/// <summary>
	/// Single screen mask created by ScreenMask and destroyed by PushColliderState and the popup
	/// functions; null while none is shown.
	/// </summary>
	GameObject					m_ScreenMask = null;
	/// <summary>
	/// Collider snapshot keyed by GameObject instance ID; each ObjectItem keeps the enabled state
	/// that PopColliderState restores. A non-empty map means buttons are locked.
	/// </summary>
	Dictionary<int, ObjectItem>	m_Colliders = new Dictionary<int, ObjectItem>();
	/// <summary>
	/// Scratch list of keys whose GameObject was destroyed, collected first and removed after the
	/// loop because a Dictionary cannot change while it is enumerated.
	/// </summary>
	List<int>					m_Remover = new List<int>();
	/// <summary>
	/// True while a TutorialClear request is outstanding, so ProgressPost has at most one request
	/// in flight.
	/// </summary>
	bool						m_InPosting = false;
	/// <summary>
	/// Value read by the LocalValue condition key; only EventFire writes it, and only after all
	/// items of an event have run.
	/// </summary>
	int							m_LocalValue = 0;
	/// <summary>
	/// Preloaded sound players keyed by the item's param1, built in Start and played by PlaySE
	/// items.
	/// </summary>
	Dictionary<string, EventSEAudio>	m_SEs = new Dictionary<string, EventSEAudio>();
	/// <summary>
	/// Voice players keyed by the bare param1, built in Start and played by PlayVoice items.
	/// </summary>
	Dictionary<string, EventVoiceAudio>	m_Voices = new Dictionary<string, EventVoiceAudio>();
	/// <summary>
	/// Parallel lists: index i across the three lists is one queued callback (target object name,
	/// method, parameter).
	/// </summary>
	List<string>				m_CallbackTarget = new List<string>();
	List<string>				m_CallbackMethod = new List<string>();
	List<string>				m_CallbackParam = new List<string>();

	public static TutorialController	instance { get; private set; }
	/// <summary>
	/// True from the first PushColliderState that records a collider until PopColliderState clears
	/// the snapshot.
	/// </summary>
	public bool							inButtonLock { get { return 0 < m_Colliders.Count; } }

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Creates one child GameObject per distinct param1 among PlaySE and PlayVoice items, so
	/// EventFire can play sounds without loading them when it fires. Empty names are skipped, and a
	/// name repeated across records creates only one player.
	/// </summary>
	void Start()
	{
		foreach (LcMstTutorial.Record R in m_TutorialData.list)
		{
			foreach (LcMstTutorial.Item I in R.items)
			{
				if (I.function.CompareTo("PlaySE") == 0 && !string.IsNullOrEmpty(I.param1) && !m_SEs.ContainsKey(I.param1))
				{
					GameObject GO = new GameObject(I.param1);
					GO.transform.parent = transform;
					GO.transform.localPosition = Vector3.zero;
					GO.transform.localRotation = Quaternion.identity;
					GO.transform.localScale = Vector3.one;
					SEAudioClip Clip = GO.AddComponent<SEAudioClip>();
					Clip.m_ClipName = I.param1;
					Clip.PreLoad();
					EventSEAudio eventSe = GO.AddComponent<EventSEAudio>();
					eventSe.treeD = false;
					m_SEs.Add(I.param1, eventSe);
				}

				if (I.function.CompareTo("PlayVoice") == 0 && !string.IsNullOrEmpty(I.param1) && !m_Voices.ContainsKey(I.param1))
				{
					GameObject GO = new GameObject(I.param1);
					GO.transform.parent = transform;
					GO.transform.localPosition = Vector3.zero;
					GO.transform.localRotation = Quaternion.identity;
					GO.transform.localScale = Vector3.one;
					VoiceAudioClip Clip = GO.AddComponent<VoiceAudioClip>();
					// The clip name gets a Voice_ prefix, but the dictionary key stays the bare
					// param1 that EventFire looks up.
					Clip.m_ClipName = "Voice_" + I.param1;
					Clip.PreLoad();
					EventVoiceAudio eventVoice = GO.AddComponent<EventVoiceAudio>();
					eventVoice.treeD = false;
					m_Voices.Add(I.param1, eventVoice);
				}
			}
		}
	}

	/// <summary>
	/// Sends the local TutorialProgress when it is ahead of the last acknowledged
	/// PostedTutorialProgress. Nothing is sent while offline, without JsonRpc.instance, or while a
	/// request is pending. A failed request only clears the busy flag, and the next EventFire,
	/// which calls this method first, tries again.
	/// </summary>
	public void ProgressPost()
	{
		if (m_InPosting)
		{
			return;
		}

		int postedProgress = SPlayerPrefs.GetInt("PostedTutorialProgress", 0);
		int nextProgress = SPlayerPrefs.GetInt("TutorialProgress", 0);
		if (postedProgress < nextProgress && JsonRpc.instance != null && !Player.offline)
		{
			m_InPosting = true;
			// nextProgress is captured here, so the acknowledged value stored on success is the
			// one that was sent, even if SetProgress raises TutorialProgress meanwhile.
			JsonRpc.instance.TutorialClear(nextProgress, (JsonRpc.TutorialClearRes res) =>
			{
				if (res.res == 0)
				{
					SPlayerPrefs.SetInt("PostedTutorialProgress", nextProgress);
					SPlayerPrefs.Save();
					m_InPosting = false;
					// Re-entering picks up progress that rose while the request was in flight. For
					// example, with 3 sent and local now 5, 5 is posted next; the chain stops once
					// posted equals local.
					ProgressPost();
				}
				else
				{
					m_InPosting = false;
				}
			}, (string error) =>
			{
				m_InPosting = false;
			});
		}
	}

	/// <summary>
	/// Parsed condition expression. AND and OR nodes use lhs and rhs; comparison leaves use the key
	/// and value strings and leave both children null.
	/// </summary>
	public class CommandTree
	{
		public enum OPERATOR
		{
			OR,
			AND,
			EQUAL,
			NOTEQUAL,
			GREATER,
			GREATEREQUAL,
			LESS,
			LESSEQUAL,
		}
    
		public OPERATOR op;
		public CommandTree lhs;
		public CommandTree rhs;
		public string key = string.Empty;
		public string value = string.Empty;
	}
	
	/// <summary>
	/// Splits at the first occurrence of the loosest operator present and recurses on both halves.
	/// The tiers, loosest first, are &amp;&amp;&amp;, |||, &amp;&amp;, ||, &amp; and |, then the
	/// comparisons. Within a tier AND is tried before OR, so OR binds tighter. For example,
	/// a=1||b=2&amp;&amp;c&gt;=3 splits at &amp;&amp; into OR(a=1, b=2) and GREATEREQUAL(c, 3).
	/// </summary>
	static CommandTree ParseTree(string cmd)
	{
		int idx = cmd.IndexOf("&&&");
		if (0 <= idx)
		{
			CommandTree tr = new CommandTree();
			tr.op = CommandTree.OPERATOR.AND;
			tr.lhs = ParseTree(cmd.Substring(0, idx));
			tr.rhs = ParseTree(cmd.Substring(idx + 3));
			return tr;
		}
		
		idx = cmd.IndexOf("|||");
		if (0 <= idx)
		{
			CommandTree tr = new CommandTree();
			tr.op = CommandTree.OPERATOR.OR;
			tr.lhs = ParseTree(cmd.Substring(0, idx));
			tr.rhs = ParseTree(cmd.Substring(idx + 3));
			return tr;
		}
		
		idx = cmd.IndexOf("&&");
		if (0 <= idx)
		{
			CommandTree tr = new CommandTree();
			tr.op = CommandTree.OPERATOR.AND;
			tr.lhs = ParseTree(cmd.Substring(0, idx));
			tr.rhs = ParseTree(cmd.Substring(idx + 2));
			return tr;
		}
		
		idx = cmd.IndexOf("||");
		if (0 <= idx)
		{
			CommandTree tr = new CommandTree();
			tr.op = CommandTree.OPERATOR.OR;
			tr.lhs = ParseTree(cmd.Substring(0, idx));
			tr.rhs = ParseTree(cmd.Substring(idx + 2));
			return tr;
		}
		
		idx = cmd.IndexOf("&");
		if (0 <= idx)
		{
			CommandTree tr = new CommandTree();
			tr.op = CommandTree.OPERATOR.AND;
			tr.lhs = ParseTree(cmd.Substring(0, idx));
			tr.rhs = ParseTree(cmd.Substring(idx + 1));
			return tr;
		}
		
		idx = cmd.IndexOf("|");
		if (0 <= idx)
		{
			CommandTree tr = new CommandTree();
			tr.op = CommandTree.OPERATOR.OR;
			tr.lhs = ParseTree(cmd.Substring(0, idx));
			tr.rhs = ParseTree(cmd.Substring(idx + 1));
			return tr;
		}
		
		// Two-character comparisons are tested before one-character ones, so x<=3 becomes
		// LESSEQUAL rather than LESS with value =3.
		idx = cmd.IndexOf("<=");
		if (0 <= idx)
		{
			CommandTree tr = new CommandTree();
			tr.op = CommandTree.OPERATOR.LESSEQUAL;
			tr.key = cmd.Substring(0, idx).Trim();
			tr.value = cmd.Substring(idx + 2).Trim();
			return tr;
		}
		
		idx = cmd.IndexOf(">=");
		if (0 <= idx)
		{
			CommandTree tr = new CommandTree();
			tr.op = CommandTree.OPERATOR.GREATEREQUAL;
			tr.key = cmd.Substring(0, idx).Trim();
			tr.value = cmd.Substring(idx + 2).Trim();
			return tr;
		}
		
		idx = cmd.IndexOf("!=");
		if (0 <= idx)
		{
			CommandTree tr = new CommandTree();
			tr.op = CommandTree.OPERATOR.NOTEQUAL;
			tr.key = cmd.Substring(0, idx).Trim();
			tr.value = cmd.Substring(idx + 2).Trim();
			return tr;
		}
		
		idx = cmd.IndexOf("<");
		if (0 <= idx)
		{
			CommandTree tr = new CommandTree();
			tr.op = CommandTree.OPERATOR.LESS;
			tr.key = cmd.Substring(0, idx).Trim();
			tr.value = cmd.Substring(idx + 1).Trim();
			return tr;
		}
		
		idx = cmd.IndexOf(">");
		if (0 <= idx)
		{
			CommandTree tr = new CommandTree();
			tr.op = CommandTree.OPERATOR.GREATER;
			tr.key = cmd.Substring(0, idx).Trim();
			tr.value = cmd.Substring(idx + 1).Trim();
			return tr;
		}

		idx = cmd.IndexOf("=");
		if (0 <= idx)
		{
			CommandTree tr = new CommandTree();
			tr.op = CommandTree.OPERATOR.EQUAL;
			tr.key = cmd.Substring(0, idx).Trim();
			tr.value = cmd.Substring(idx + 1).Trim();
			return tr;
		}
		
		// With no operator at all, the whole trimmed text becomes the key of an EQUAL leaf, and
		// value stays empty.
		CommandTree tr1 = new CommandTree();
		tr1.op = CommandTree.OPERATOR.EQUAL;
		tr1.key = cmd.Trim();
		return tr1;
	}
	
	/// <summary>
	/// One parsed command. Action names the evaluator (TriggerCondition reads Flag and Condition),
	/// and Tree holds its expression.
	/// </summary>
	public class ActionCommand
	{
		public string Action = string.Empty;
		public CommandTree Tree;
	}
	
	/// <summary>
	/// Splits at the first colon into action and condition; Flag: intro=2 gives Action Flag and an
	/// EQUAL leaf with key intro and value 2. Without a colon the condition is empty, which
	/// ParseTree turns into an EQUAL leaf with an empty key.
	/// </summary>
	static ActionCommand ParseCommand(string cmd)
	{
		int idx = cmd.IndexOf(':');
		string act;
		string con;
		if (0 <= idx)
		{
			act = cmd.Substring(0, idx).Trim();
			con = cmd.Substring(idx + 1).TrimStart(' ', '\t', '\n', '\r');
		}
		else
		{
			act = cmd.Trim();
			con = string.Empty;
		}

		ActionCommand ac = new ActionCommand();
		ac.Action = act;
		ac.Tree = ParseTree(con);
		return ac;
	}

	/// <summary>
	/// Commands are separated by semicolons and parsed independently. An empty string still yields
	/// one command with an empty Action, which TriggerCondition ignores, so an item with no
	/// condition always fires.
	/// </summary>
	public static ActionCommand[] ParseSyntax(string cmd)
	{
		string[] cmds = cmd.Split(';');
		List<ActionCommand> commands = new List<ActionCommand>();
		foreach (string s in cmds)
		{
			commands.Add(ParseCommand(s));
		}
		return commands.ToArray();
	}
	
	/// <summary>
	/// Evaluates a tree against the persisted tutorial flags: each leaf compares
	/// GetTutorialFlag(key), which is 0 for an unknown key, with the integer in value. OR and AND
	/// short-circuit, so once the left side decides a node, the right subtree is not evaluated.
	/// </summary>
	bool TriggerFlagCondition(CommandTree tr)
	{
		if (tr.op == CommandTree.OPERATOR.EQUAL ||
			tr.op == CommandTree.OPERATOR.NOTEQUAL ||
			tr.op == CommandTree.OPERATOR.GREATER ||
			tr.op == CommandTree.OPERATOR.GREATEREQUAL ||
			tr.op == CommandTree.OPERATOR.LESS ||
			tr.op == CommandTree.OPERATOR.LESSEQUAL)
		{
			int v1 = GetTutorialFlag(tr.key);
			// int.Parse throws on a non-numeric value, and the exception propagates out of
			// EventFire.
			int v2 = int.Parse(tr.value);
			if (tr.op == CommandTree.OPERATOR.EQUAL)
			{
				return v1 == v2;
			}
			else if (tr.op == CommandTree.OPERATOR.NOTEQUAL)
			{
				return v1 != v2;
			}
			else if (tr.op == CommandTree.OPERATOR.GREATER)
			{
				return v1 > v2;
			}
			else if (tr.op == CommandTree.OPERATOR.GREATEREQUAL)
			{
				return v1 >= v2;
			}
			else if (tr.op == CommandTree.OPERATOR.LESS)
			{
				return v1 < v2;
			}
			else if (tr.op == CommandTree.OPERATOR.LESSEQUAL)
			{
				return v1 <= v2;
			}
		}
		else if (tr.op == CommandTree.OPERATOR.OR)
		{
			return TriggerFlagCondition(tr.lhs) || TriggerFlagCondition(tr.rhs);
		}
		else if (tr.op == CommandTree.OPERATOR.AND)
		{
			return TriggerFlagCondition(tr.lhs) && TriggerFlagCondition(tr.rhs);
		}
		
		return false;
	}
	
	/// <summary>
	/// Same shape as TriggerFlagCondition, but the left operand comes from live state chosen by
	/// key: LocalValue, QuestCleared&lt;id&gt;, MissionCount, MissionCleared&lt;id&gt;, SelectStage
	/// or LeaderHP. Any other key sets both operands to 0, so EQUAL, GREATEREQUAL and LESSEQUAL
	/// hold and the other comparisons fail.
	/// </summary>
	bool TriggerConditionCondition(CommandTree tr)
	{
		if (tr.op == CommandTree.OPERATOR.EQUAL ||
			tr.op == CommandTree.OPERATOR.NOTEQUAL ||
			tr.op == CommandTree.OPERATOR.GREATER ||
			tr.op == CommandTree.OPERATOR.GREATEREQUAL ||
			tr.op == CommandTree.OPERATOR.LESS ||
			tr.op == CommandTree.OPERATOR.LESSEQUAL)
		{
			int v1, v2;
			if (tr.key.CompareTo("LocalValue") == 0)
			{
				v1 = m_LocalValue;
				v2 = int.Parse(tr.value);
			}
			else if (tr.key.StartsWith("QuestCleared"))
			{
				v1 = 0;
				int id;
				// Substring(12) skips the 12 letters of QuestCleared, so QuestCleared105 looks up
				// quest 105. A non-numeric suffix becomes id 0, and a quest missing from the list
				// reads as 0.
				if (!int.TryParse(tr.key.Substring(12), out id))
				{
					id = 0;
				}
				if (!Player.offline)
				{
					foreach (Quest Q in Player.quests)
					{
						if (id == Q.mst_id)
						{
							v1 = Q.cleared ? 1 : 0;
							break;
						}
					}
				}
				else
				{
					// While offline, every QuestCleared check reads as cleared.
					v1 = 1;
				}
				v2 = int.Parse(tr.value);
			}
			else if (tr.key.StartsWith("MissionCount"))
			{
				// Any key starting with MissionCount compares the number of entries in the
				// player's mission list.
				v1 = Player.missions.Count;
				v2 = int.Parse(tr.value);
			}
			else if (tr.key.StartsWith("MissionCleared"))
			{
				v1 = 0;
				int id;
				// Substring(14) skips the 14 letters of MissionCleared; a mission reads as 1 only
				// when its clear state is Success.
				if (!int.TryParse(tr.key.Substring(14), out id))
				{
					id = 0;
				}
				foreach (MissionList ML in Player.missions)
				{
					if (id == ML.mid)
					{
						v1 = ML.clear == (int)libMission.Mission.Clear.Success ? 1 : 0;
						break;
					}
				}
				v2 = int.Parse(tr.value);
			}
			else if (tr.key.CompareTo("SelectStage") == 0)
			{
				v1 = MenuGameData.GetInstance().SelectStage;
				v2 = int.Parse(tr.value);
			}
			else if (tr.key.StartsWith("LeaderHP"))
			{
				// LeaderHP reads as 100 unless the selected stage's main map has one of the listed
				// types and a leader unit is found in the team history.
				v1 = 100;
				v2 = int.Parse(tr.value);
				int stageId = MenuGameData.GetInstance().SelectStage;
				MstStage.Param stage = MstStage.instance.Search(stageId);
				MstMap.Param map = stage != null ? GameInfo.StageMainMap(stage) : null;
				if (map != null && (map.mapType == MapType.Normal || map.mapType == MapType.BattleRoyal || map.mapType == MapType.Boss || map.mapType == MapType.Movie || map.mapType == MapType.NormalRaid || map.mapType == MapType.MultiRaid))
				{
					int maxPlayerUnit = MstStageManager.GetMaxPlayerUnit(stage);
					int maxFriendUnit = MstStageManager.GetMaxFriendUnit(stage);
					int teamType = MstStageManager.GetTeamType(stage);
					if (MenuGameData.GetInstance().TeamHistoris.ContainsKey(teamType))
					{
						// A stored index outside the records list falls back to record 0.
						int idx = MenuGameData.GetInstance().TeamHistoris[teamType].index;
						if (idx < 0 || MenuGameData.GetInstance().TeamHistoris[teamType].records.Count <= idx)
						{
							idx = 0;
						}
						Unit leaderUnit = null;
						// The leader is the first slot, among the first maxPlayerUnit slots, that
						// resolves to an owned unit.
						for (int i = 0; i < maxPlayerUnit; ++i)
						{
							leaderUnit = Player.SearchUnit(MenuGameData.GetInstance().TeamHistoris[teamType].records[idx].units[i]);
							if (leaderUnit != null)
							{
								int maxHp = 1, maxLevel, limitBreakLevel, clippedLevel;
								// The third out parameter receives the level-scaled max HP into maxHp.
								// maxHp starts at 1 only because it is declared first.
								PlayerUtils.UnitLevelCorrelatedParameters(leaderUnit.mst_id, leaderUnit.level, true, out maxLevel, out limitBreakLevel, out maxHp, out clippedLevel);
								// Integer percentage of max HP; for example, 37 HP of 120 gives
								// 3700 / 120 = 30.
								v1 = Player.UnitHP(leaderUnit, maxHp) * 100 / maxHp;
								break;
							}
						}
					}
				}
			}
			else
			{
				v1 = 0;
				v2 = 0;
			}
			
			if (tr.op == CommandTree.OPERATOR.EQUAL)
			{
				return v1 == v2;
			}
			else if (tr.op == CommandTree.OPERATOR.NOTEQUAL)
			{
				return v1 != v2;
			}
			else if (tr.op == CommandTree.OPERATOR.GREATER)
			{
				return v1 > v2;
			}
			else if (tr.op == CommandTree.OPERATOR.GREATEREQUAL)
			{
				return v1 >= v2;
			}
			else if (tr.op == CommandTree.OPERATOR.LESS)
			{
				return v1 < v2;
			}
			else if (tr.op == CommandTree.OPERATOR.LESSEQUAL)
			{
				return v1 <= v2;
			}
		}
		else if (tr.op == CommandTree.OPERATOR.OR)
		{
			return TriggerConditionCondition(tr.lhs) || TriggerConditionCondition(tr.rhs);
		}
		else if (tr.op == CommandTree.OPERATOR.AND)
		{
			return TriggerConditionCondition(tr.lhs) && TriggerConditionCondition(tr.rhs);
		}
		
		return false;
	}
	
	/// <summary>
	/// Combines the Flag and Condition commands with AND, and a missing kind counts as true. When
	/// one kind appears twice, the later result replaces the earlier. Other action names are
	/// skipped.
	/// </summary>
	bool TriggerCondition(ActionCommand[] acs)
	{
		bool bFlag = true;
		bool bCondition = true;
		
		for (int i = 0; i < acs.Length; ++i)
		{
			if (acs[i].Action.CompareTo("Flag") == 0)
			{
				bFlag = TriggerFlagCondition(acs[i].Tree);
			}
			
			if (acs[i].Action.CompareTo("Condition") == 0)
			{
				bCondition = TriggerConditionCondition(acs[i].Tree);
			}
		}
		
		return bFlag && bCondition;
	}
	
	/// <summary>
	/// Coroutine for WaitDownload items. It waits two frames, then every frame until
	/// AssetBundleController reports no downloads, then one more frame, and only then sends the
	/// callback. The callback goes out here rather than through EventFire's queue, so it arrives
	/// frames after the event finished.
	/// </summary>
	IEnumerator WaitDownload(string callbackTarget, string callbackMethod, string callbackParam)
	{
		for (int i = 0; i < 2; ++i)
		{
			yield return null;
		}
		while (0 < AssetBundleController.instance.downloadCount)
		{
			yield return null;
		}
		
		yield return null;
		
		// An empty target means no callback, and a target name not found in the scene is skipped
		// silently.
		if (callbackTarget.CompareTo(string.Empty) != 0)
		{
			GameObject go = GameObject.Find(callbackTarget);
			if (go != null)
			{
				go.SendMessage(callbackMethod, callbackParam, SendMessageOptions.DontRequireReceiver);
			}
		}
		yield break;
	}

	/// <summary>
	/// Queues a callback for the end of EventFire; the three lists must grow together to stay
	/// index-aligned.
	/// </summary>
	void PushCallBack(string target, string method, string param)
	{
		m_CallbackTarget.Add(target);
		m_CallbackMethod.Add(method);
		m_CallbackParam.Add(param);
	}
	
	/// <summary>
	/// Runs, in order, every item of the record named trigger whose condition holds; an unknown
	/// trigger does nothing beyond the progress post. Protect, popup and WaitDownload functions
	/// hand their callback to what they create instead of queuing it, and OpenWebview uses no
	/// callback.
	/// </summary>
	public void EventFire(string trigger)
	{
		// Called first, so a post that failed earlier is retried on every event.
		ProgressPost();

		LcMstTutorial.Record R = m_TutorialData.SearchByName(trigger);
		if (R == null)
		{
			return;
		}

		// SetLocalValue writes this copy, so LocalValue conditions inside the same event still see
		// the old value. For example, with LocalValue at 0, SetLocalValue 5 followed by an item
		// needing LocalValue=5 skips that item now, and the item matches on the next event.
		int localValueTmp = m_LocalValue;
		
		//後から登録
		m_CallbackTarget.Clear();
		m_CallbackMethod.Clear();
		m_CallbackParam.Clear();

		foreach (LcMstTutorial.Item I in R.items)
		{
			ActionCommand[] acs = I.cache as ActionCommand[];
			if (acs == null)
			{
				acs = ParseSyntax(I.condition);
				I.cache = acs;
			}
			
			// 登録は後にする。
			if (TriggerCondition(acs))
			{
				Debug.Log("TutorialFunc:" + I.condition + ":" + I.function);
				
				if (I.function.CompareTo("Null") == 0)
				{
					PushCallBack(I.callbackTarget, I.callbackMethod, I.callbackParam);
				}
				else if (I.function.CompareTo("Stop") == 0)
				{
					// Stop ends the item loop. Later items are skipped, but callbacks already
					// queued are still sent and LocalValue is still applied.
					break;
				}
				else if (I.function.CompareTo("ScriptDisable") == 0)
				{
					GameObject go = GameObject.Find(I.param1);
					if (go != null)
					{
						// param2 is a component type name resolved with GetComponent(string); if
						// it does not resolve to a Behaviour, nothing is disabled.
						Behaviour bhvr = go.GetComponent(I.param2) as Behaviour;
						if (bhvr != null)
						{
							bhvr.enabled = false;
						}
					}
					
					PushCallBack(I.callbackTarget, I.callbackMethod, I.callbackParam);
				}
				else if (I.function.CompareTo("SetLocalValue") == 0)
				{
					localValueTmp = int.Parse(I.param1);
					
					PushCallBack(I.callbackTarget, I.callbackMethod, I.callbackParam);
				}
				else if (I.function.CompareTo("SetFlag") == 0)
				{
					// Flags change immediately, so later items of the same event already see the
					// new value, unlike LocalValue.
					SetTutorialFlag(I.param1, int.Parse(I.param2));

					PushCallBack(I.callbackTarget, I.callbackMethod, I.callbackParam);
				}
				else if (I.function.CompareTo("SetProgress") == 0)
				{
					// Saved locally first; ProgressPost then sends it if it is ahead of the posted
					// value and no request is pending.
					SPlayerPrefs.SetInt("TutorialProgress", int.Parse(I.param1));
					SPlayerPrefs.Save();

					ProgressPost();

					PushCallBack(I.callbackTarget, I.callbackMethod, I.callbackParam);
				}
				else if (I.function.CompareTo("PlaySE") == 0)
				{
					if (m_SEs.ContainsKey(I.param1))
					{
						m_SEs[I.param1].RequestPlaySE();
					}
					
					PushCallBack(I.callbackTarget, I.callbackMethod, I.callbackParam);
				}
				else if (I.function.CompareTo("PlayVoice") == 0)
				{
					if (m_Voices.ContainsKey(I.param1))
					{
						m_Voices[I.param1].RequestPlayVoice();
					}

					PushCallBack(I.callbackTarget, I.callbackMethod, I.callbackParam);
				}
				else if (I.function.CompareTo("ScreenMask") == 0)
				{
					ScreenMask();
					
					PushCallBack(I.callbackTarget, I.callbackMethod, I.callbackParam);
				}
				else if (I.function.CompareTo("ButtonProtect") == 0)
				{
					// Each protect variant snapshots colliders first, so the Inactive* call works
					// on a current m_Colliders and PopColliderState can restore it.
					PushColliderState();
					InactiveCollider(I.param1, I.param2, I.callbackTarget, I.callbackMethod, I.callbackParam);
				}
				else if (I.function.CompareTo("StageButtonProtect") == 0)
				{
					PushColliderState();
					int number;
					if (!int.TryParse(I.param1, out number))
					{
						number = 0;
					}
					// A non-numeric stage node number becomes 0.
					InactiveStageCollider(number, I.param2, I.callbackTarget, I.callbackMethod, I.callbackParam);
				}
				else if (I.function.CompareTo("ButtonProtectWithPopup") == 0)
				{
					PushColliderState();
					// In the popup variants, param2 is the target tag or node and param1 the
					// message; param3 is the option, param4 the Y offset and param5 the continue
					// mode.
					InactiveColliderWithPopup(I.param2, true, I.param1, I.param3, I.param4, I.param5, I.callbackTarget, I.callbackMethod, I.callbackParam);
				}
				else if (I.function.CompareTo("ButtonProtectWithPopupT") == 0)
				{
					PushColliderState();
					InactiveColliderWithPopup(I.param2, false, I.param1, I.param3, I.param4, I.param5, I.callbackTarget, I.callbackMethod, I.callbackParam);
				}
				else if (I.function.CompareTo("StageButtonProtectWithPopup") == 0)
				{
					PushColliderState();
					int number;
					if (!int.TryParse(I.param2, out number))
					{
						number = 0;
					}
					InactiveStageColliderWithPopup(number, true, I.param1, I.param3, I.param4, I.param5, I.callbackTarget, I.callbackMethod, I.callbackParam);
				}
				else if (I.function.CompareTo("StageButtonProtectWithPopupT") == 0)
				{
					PushColliderState();
					int number;
					if (!int.TryParse(I.param2, out number))
					{
						number = 0;
					}
					InactiveStageColliderWithPopup(number, false, I.param1, I.param3, I.param4, I.param5, I.callbackTarget, I.callbackMethod, I.callbackParam);
				}
				else if (I.function.CompareTo("WaitDownload") == 0)
				{
					StartCoroutine(WaitDownload(I.callbackTarget, I.callbackMethod, I.callbackParam));
				}
				else if (I.function.CompareTo("TutorialPopup") == 0)
				{
					// Any screen mask still shown is removed before the popup appears.
					if (m_ScreenMask != null)
					{
						GameObject.Destroy(m_ScreenMask);
						m_ScreenMask = null;
					}
					
					GameObject instance = GameObject.Instantiate(m_TutorialPopupPrefb);
					
					int offsetY;
					if (!int.TryParse(I.param2, out offsetY))
					{
						offsetY = 0;
					}
					TutorialPopupDlg dlg = instance.GetComponent<TutorialPopupDlg>();
					// param1 is split on <p> into pages with empty pieces dropped, so Hi<p><p>Tap
					// gives two pages. param2 is both the Y offset and the skip switch: any value
					// other than NoSkip passes true.
					dlg.Execute(I.param1.Split(new string[] { "<p>" }, System.StringSplitOptions.RemoveEmptyEntries), I.callbackTarget, I.callbackMethod, I.callbackParam, offsetY, string.Compare(I.param2, "NoSkip") != 0);
				}
				else if (I.function.CompareTo("TutorialPopupT") == 0)
				{
					if (m_ScreenMask != null)
					{
						GameObject.Destroy(m_ScreenMask);
						m_ScreenMask = null;
					}
	
					GameObject instance = GameObject.Instantiate(m_TutorialPopupTPrefb);
					
					int offsetY;
					if (!int.TryParse(I.param2, out offsetY))
					{
						offsetY = 0;
					}
					TutorialPopupDlg dlg = instance.GetComponent<TutorialPopupDlg>();
					dlg.Execute(I.param1.Split(new string[] { "<p>" }, System.StringSplitOptions.RemoveEmptyEntries), I.callbackTarget, I.callbackMethod, I.callbackParam, offsetY, string.Compare(I.param2, "NoSkip") != 0);
				}
				else if (I.function.CompareTo("OpenWebview") == 0)
				{
					// WebView オープン
					WebViewManager.Instance.OpenBrowser(gameObject, I.param1, I.param2, WebViewPanel.FooterType.Default);
				}
			}
		}
		
		//ローカルVarの行き渡る時間を延長するため
		m_LocalValue = localValueTmp;

		// Queued callbacks are sent only after every item has run, so receivers see all the flags,
		// progress and locks set by this event. They are sent from copies, since a callback may
		// fire another event that clears and refills the lists.
		string[] callbackTarget = m_CallbackTarget.ToArray();
		string[] callbackMethod = m_CallbackMethod.ToArray();
		string[] callbackParam = m_CallbackParam.ToArray();
		for (int i = 0; i < callbackTarget.Length; ++i)
		{
			// Empty target names are skipped and missing objects ignored; DontRequireReceiver
			// keeps a missing method from raising an error.
			if (callbackTarget[i].CompareTo(string.Empty) != 0)
			{
				GameObject go = GameObject.Find(callbackTarget[i]);
				if (go != null)
				{
					go.SendMessage(callbackMethod[i], callbackParam[i], SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	void OnEndWebViewClose()
	{
	}

	/// <summary>
	/// Public entry that fires the record named TutorialController/EventReflection; a queued
	/// callback can reach it by method name through SendMessage.
	/// </summary>
	public void EventReflection()
	{
		EventFire("TutorialController/EventReflection");
	}

	/// <summary>
	/// Creates the mask from Resources once; calls while a mask exists do nothing.
	/// </summary>
	public void ScreenMask()
	{
		if (m_ScreenMask == null)
		{
			m_ScreenMask = GameObject.Instantiate((GameObject)Resources.Load ("Prefabs/ScreenMask"));
		}
	}
	
	/// <summary>
	/// Snapshot entry: the GameObject and its collider's enabled state at capture, 1 for enabled
	/// and 0 for disabled.
	/// </summary>
	class ObjectItem
	{
		public GameObject				gameObject;
		public int						param;

		public ObjectItem(GameObject go, int p)
		{
			gameObject = go;
			param = p;
		}
	}

	/// <summary>
	/// Captures every collider's enabled state into m_Colliders and drops entries whose object was
	/// destroyed. FindObjectsOfType returns only active objects, so each one's children are also
	/// walked with includeInactive true to catch colliders that are currently hidden. An entry
	/// already present has its recorded state overwritten with the current one.
	/// </summary>
	public void PushColliderState()
	{
		// ひと休み用のちらつき防止
		if (m_ScreenMask != null)
		{
			GameObject.Destroy(m_ScreenMask);
			m_ScreenMask = null;
		}
		
		m_Remover.Clear();
		foreach (KeyValuePair<int, ObjectItem> kvp in m_Colliders)
		{
			if (kvp.Value.gameObject == null)
			{
				m_Remover.Add(kvp.Key);
			}
		}
		
		foreach (int key in m_Remover)
		{
			m_Colliders.Remove(key);
		}
		
		foreach (Transform child in FindObjectsOfType<Transform>())
		{
			int instanceId = child.gameObject.GetInstanceID();
			if (child.gameObject.GetComponent<Collider>() != null)
			{
				if (!m_Colliders.ContainsKey(instanceId))
				{
					m_Colliders.Add(instanceId, new ObjectItem(child.gameObject, child.gameObject.GetComponent<Collider>().enabled ? 1 : 0));
				}
				else
				{
					m_Colliders[instanceId].param = child.gameObject.GetComponent<Collider>().enabled ? 1 : 0;
				}
			}
			
			Transform[]	childs = child.gameObject.GetComponentsInChildren<Transform>(true);
			foreach (Transform cchild in childs)		// 非表示コリジョンも
			{
				instanceId = cchild.gameObject.GetInstanceID();
				if (cchild.gameObject.GetComponent<Collider>() != null)
				{
					if (!m_Colliders.ContainsKey(instanceId))
					{
						m_Colliders.Add(instanceId, new ObjectItem(cchild.gameObject, cchild.gameObject.GetComponent<Collider>().enabled ? 1 : 0));
					}
					else
					{
						m_Colliders[instanceId].param = cchild.gameObject.GetComponent<Collider>().enabled ? 1 : 0;
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds colliders that appeared since the snapshot, recording their current state and then
	/// disabling them, so objects spawned during a lock stay locked until PopColliderState restores
	/// them. Only objects returned by FindObjectsOfType are scanned, not their inactive children.
	/// </summary>
	public void UpdateInactiveCollider(TutorialButtonHook sender)
	{
		m_Remover.Clear();
		foreach (KeyValuePair<int, ObjectItem> kvp in m_Colliders)
		{
			if (kvp.Value.gameObject == null)
			{
				m_Remover.Add(kvp.Key);
			}
		}
		
		foreach (int key in m_Remover)
		{
			m_Colliders.Remove(key);
		}
		
		foreach (Transform child in FindObjectsOfType<Transform>())
		{
			int instanceId = child.gameObject.GetInstanceID();

			if (child.gameObject.GetComponent<Collider>() != null && !m_Colliders.ContainsKey(instanceId))
			{
				m_Colliders.Add(instanceId, new ObjectItem(child.gameObject, child.gameObject.GetComponent<Collider>().enabled ? 1 : 0));
				child.gameObject.GetComponent<Collider>().enabled = false;
			}
		}
	}

	/// <summary>
	/// Ends a lock: it removes every TutorialButtonHook on recorded objects except sender, restores
	/// each surviving collider to its recorded state, and empties the snapshot, which turns
	/// inButtonLock false.
	/// </summary>
	public void PopColliderState(TutorialButtonHook sender)
	{
		foreach (KeyValuePair<int, ObjectItem> kvp in m_Colliders)
		{
			if (kvp.Value.gameObject == null)
			{
				continue;
			}
			
			TutorialButtonHook[] hooks = kvp.Value.gameObject.GetComponents<TutorialButtonHook>();
			foreach (TutorialButtonHook hook in hooks)
			{
				if (hook != sender)
				{
					Destroy(hook);
				}
			}
			
			if (kvp.Value.gameObject.GetComponent<Collider>() == null)
			{
				continue;
			}
			
			kvp.Value.gameObject.GetComponent<Collider>().enabled = 0 != kvp.Value.param;
		}
		
		m_Colliders.Clear();
	}

	/// <summary>
	/// Keeps enabled only colliders whose TutorialTag ID equals without, and disables every other
	/// recorded collider. Each kept object gets one cursor plus one TutorialButtonHook per UIButton
	/// carrying the callback, and a continueDialog of Continue passes true to the hook. The method
	/// reads only m_Colliders, so PushColliderState must run first.
	/// </summary>
	public void InactiveCollider(string without, string continueDialog, string callbackTarget, string callbackMethod, string callbackParam)
	{
		foreach (KeyValuePair<int, ObjectItem> kvp in m_Colliders)
		{
			if (kvp.Value.gameObject == null || kvp.Value.gameObject.GetComponent<Collider>() == null)
			{
				continue;
			}
			
			TutorialTag tag = kvp.Value.gameObject.GetComponent<TutorialTag>();
			if (tag != null && tag.ID.CompareTo(without) == 0)
			{
				GameObject go = GameObject.Instantiate(m_TutorialCursorPrefb);
				TutorialCursor cursor = go.GetComponent<TutorialCursor>();
				UIButton[] buttons = kvp.Value.gameObject.GetComponents<UIButton>();
				foreach (UIButton btn in buttons)
				{
					TutorialButtonHook hook = kvp.Value.gameObject.AddComponent<TutorialButtonHook>();
					hook.AttachEventDelegate(btn, 0 == continueDialog.CompareTo("Continue"), callbackTarget, callbackMethod, callbackParam);
					cursor.Execute(hook);
				}
			}
			else
			{
				kvp.Value.gameObject.GetComponent<Collider>().enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Like InactiveCollider, but the kept object gets a popup with a cursor. bottomAncher picks
	/// the prefab, message is split on &lt;p&gt; into pages, a non-numeric offsetY becomes 0, and
	/// an option of SkipTransition passes true.
	/// </summary>
	public void InactiveColliderWithPopup(string without, bool bottomAncher, string message, string option, string offsetY, string continueDialog, string callbackTarget, string callbackMethod, string callbackParam)
	{
		foreach (KeyValuePair<int, ObjectItem> kvp in m_Colliders)
		{
			if (kvp.Value.gameObject == null || kvp.Value.gameObject.GetComponent<Collider>() == null)
			{
				continue;
			}
			
			TutorialTag tag = kvp.Value.gameObject.GetComponent<TutorialTag>();
			if (tag != null && tag.ID.CompareTo(without) == 0)
			{
				GameObject popup;
				if (bottomAncher)
				{
					popup = GameObject.Instantiate(m_TutorialPopupWithCursorPrefb);
				}
				else
				{
					popup = GameObject.Instantiate(m_TutorialPopupTWithCursorPrefb);
				}
				
				int	offset_y;
				if (!int.TryParse(offsetY, out offset_y))
				{
					offset_y = 0;
				}

				TutorialPopupDlgWithCursor dlg = popup.GetComponent<TutorialPopupDlgWithCursor>();
				UIButton[] buttons = kvp.Value.gameObject.GetComponents<UIButton>();
				foreach (UIButton btn in buttons)
				{
					TutorialButtonHook hook = kvp.Value.gameObject.AddComponent<TutorialButtonHook>();
					hook.AttachEventDelegate(btn, 0 == continueDialog.CompareTo("Continue"), callbackTarget, callbackMethod, callbackParam);
					dlg.Execute(hook, message.Split(new string[] { "<p>" }, System.StringSplitOptions.RemoveEmptyEntries), offset_y, 0 == option.CompareTo("SkipTransition"));
				}
			}
			else
			{
				kvp.Value.gameObject.GetComponent<Collider>().enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Stage-map form of InactiveCollider: a collider is kept when its object is active and the
	/// nearest StageGraphNode in its parent chain has Id equal to without. Colliders on inactive
	/// objects get no node and are disabled.
	/// </summary>
	public void InactiveStageCollider(int without, string continueDialog, string callbackTarget, string callbackMethod, string callbackParam)
	{
		foreach (KeyValuePair<int, ObjectItem> kvp in m_Colliders)
		{
			if (kvp.Value.gameObject == null || kvp.Value.gameObject.GetComponent<Collider>() == null)
			{
				continue;
			}
			
			StageGraphNode node = null;
			if (kvp.Value.gameObject.activeSelf)
			{
				node = kvp.Value.gameObject.GetComponentInParent<StageGraphNode>();
			}
			if (node != null && node.Id == without)
			{
				GameObject go = GameObject.Instantiate(m_TutorialCursorPrefb);
				TutorialCursor cursor = go.GetComponent<TutorialCursor>();
				UIButton[] buttons = kvp.Value.gameObject.GetComponents<UIButton>();
				foreach (UIButton btn in buttons)
				{
					TutorialButtonHook hook = kvp.Value.gameObject.AddComponent<TutorialButtonHook>();
					hook.AttachEventDelegate(btn, 0 == continueDialog.CompareTo("Continue"), callbackTarget, callbackMethod, callbackParam);
					cursor.Execute(hook);
				}
			}
			else
			{
				kvp.Value.gameObject.GetComponent<Collider>().enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Popup form of InactiveStageCollider, using the same prefab, page, offset and option rules as
	/// InactiveColliderWithPopup.
	/// </summary>
	public void InactiveStageColliderWithPopup(int without, bool bottomAncher, string message, string option, string offsetY, string continueDialog, string callbackTarget, string callbackMethod, string callbackParam)
	{
		foreach (KeyValuePair<int, ObjectItem> kvp in m_Colliders)
		{
			if (kvp.Value.gameObject == null || kvp.Value.gameObject.GetComponent<Collider>() == null)
			{
				continue;
			}
			
			StageGraphNode node = null;
			if (kvp.Value.gameObject.activeSelf)
			{
				node = kvp.Value.gameObject.GetComponentInParent<StageGraphNode>();
			}
			if (node != null && node.Id == without)
			{
				if (kvp.Value.gameObject.activeSelf)//Gutsの時Ruinsが非アクティブ状態でコライダーが拾われたときにポップ出ないように
				{
					GameObject popup;
					if (bottomAncher)
					{
						popup = GameObject.Instantiate(m_TutorialPopupWithCursorPrefb);
					}
					else
					{
						popup = GameObject.Instantiate(m_TutorialPopupTWithCursorPrefb);
					}
					
					int	offset_y;
					if (!int.TryParse(offsetY, out offset_y))
					{
						offset_y = 0;
					}
					
					TutorialPopupDlgWithCursor dlg = popup.GetComponent<TutorialPopupDlgWithCursor>();
					UIButton[] buttons = kvp.Value.gameObject.GetComponents<UIButton>();
					foreach (UIButton btn in buttons)
					{
						TutorialButtonHook hook = kvp.Value.gameObject.AddComponent<TutorialButtonHook>();
						hook.AttachEventDelegate(btn, 0 == continueDialog.CompareTo("Continue"), callbackTarget, callbackMethod, callbackParam);
						dlg.Execute(hook, message.Split(new string[] { "<p>" }, System.StringSplitOptions.RemoveEmptyEntries), offset_y, 0 == option.CompareTo("SkipTransition"));
					}
				}
			}
			else
			{
				kvp.Value.gameObject.GetComponent<Collider>().enabled = false;
			}
		}
	}

	/// <summary>
	/// Writes the whole flag dictionary as a JSON array of Key/Value objects, so intro set to 2
	/// becomes [{"Key":"intro","Value":2}], and saves SPlayerPrefs immediately.
	/// </summary>
	static void SavePlayerPrefs()
	{
		StringBuilder jsnStringBuilder = new StringBuilder();
		JsonWriter jswtr = new JsonWriter(jsnStringBuilder);
		jswtr.WriteArrayStart();

		foreach (var kvp in m_TutorialFlag)
		{
			jswtr.WriteObjectStart();
			jswtr.WritePropertyName("Key");
			jswtr.Write(kvp.Key);
			jswtr.WritePropertyName("Value");
			jswtr.Write(kvp.Value);
			jswtr.WriteObjectEnd();
		}

		jswtr.WriteArrayEnd();

		SPlayerPrefs.SetString("TutorialFlag", jsnStringBuilder.ToString());
		SPlayerPrefs.Save();
	}

	/// <summary>
	/// Rebuilds the flag dictionary from the saved JSON and leaves it empty when nothing is saved.
	/// A parse or cast error, or a duplicate Key that Add rejects, is logged and keeps the entries
	/// added before it.
	/// </summary>
	static void LoadPlayerPrefs()
	{
		m_TutorialFlag.Clear();
		if (SPlayerPrefs.HasKey("TutorialFlag"))
		{
			try
			{
				var lst = JsonMapper.ToObject(SPlayerPrefs.GetString("TutorialFlag", String.Empty));
				for (int j = 0; j < lst.Count; ++j)
				{
					m_TutorialFlag.Add((string)lst[j]["Key"], (int)lst[j]["Value"]);
				}
			}
			catch (Exception e)
			{
				Debug.Log("ExceptionTrap: " + e.ToString());
			}
		}
	}

	/// <summary>
	/// Loads the flags on first use and returns the stored value, or 0 for an id never set. The
	/// dictionary is static, so every controller instance shares it.
	/// </summary>
	public static int GetTutorialFlag(string id)
	{
		if (m_TutorialFlag == null)
		{
			// 初回だけはplayerprefsからロードする
			m_TutorialFlag = new Dictionary<string, int>();
			LoadPlayerPrefs();
		}

		int val = 0;
		if (m_TutorialFlag.TryGetValue(id, out val))
		{
			return val;
		}
		return 0;
	}

	/// <summary>
	/// Saves only when the value changes, and reads through GetTutorialFlag so the dictionary is
	/// loaded before the write. Setting an unset id to 0 writes nothing, because it already reads
	/// as 0.
	/// </summary>
	public static void SetTutorialFlag(string id, int val)
	{
		
		if (GetTutorialFlag(id) != val)
		{
			m_TutorialFlag[id] = val;
			// playerprefsへ保存する
			SavePlayerPrefs();
		}
	}

	/// <summary>
	/// Null until the first GetTutorialFlag call; the save and load helpers are reached only
	/// through that call or SetTutorialFlag, after the dictionary exists.
	/// </summary>
	static Dictionary<string, int>	m_TutorialFlag = null;
}
