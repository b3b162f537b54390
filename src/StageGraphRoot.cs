/*
 * Runs the stage-select map. Init walks every StageGraphNode under this object, shows only the
 * nodes the player has a quest for, sets up their buttons and picks a cursor node. Later node
 * clicks reach OnButtonClick and are passed to the owner as a StageSelectEvent. ResetButton hides
 * every node and clears the cursor, so calling it before Init keeps old nodes from showing.
 */
using System;
using UnityEngine;

/// <summary>
/// ステージ選択マップの根。子の StageGraphNode のボタンを並べ、押されたノードを持ち主へ伝える。
/// </summary>
public class StageGraphRoot : MonoBehaviour
{
	/// <summary>スクロールできる範囲</summary>
	[SerializeField] private UIWidget m_ScrollArea = null;

	private GameObject m_Owner;
	private StageGraphNode m_Cursor;

	/// <summary>
	/// 開放済みのステージ（クエストのあるもの）だけ表示し、ボタンの見た目を設定する。
	/// カーソルは未クリアで id の最も大きいステージ、なければ開放済みで最も大きいステージ。
	/// world があればそのワールドのステージに限る。
	/// </summary>
	public void Init(GameObject owner, UIPanel scrollRoot, WorldItem world, int eventId)
	{
		m_Owner = owner;
		// Cleared first so a second Init never keeps the cursor from an earlier call.
		m_Cursor = null;
		StageGraphNode lastOpen = null;
		// Passing true includes inactive nodes; without it, nodes hidden by ResetButton or an
		// earlier Init would never be checked again.
		foreach (StageGraphNode node in GetComponentsInChildren<StageGraphNode>(true))
		{
			MstStage.Param stage = MstStage.instance.Search(node.Id);
			// A node whose id has no master stage, or whose stage belongs to another world, counts
			// as having no quest and is hidden; when world is null, stages from every world count.
			Quest quest = (stage == null || (world != null && stage.worldId != world.mst_id)) ? null
				: Array.Find(Player.quests, q => q.mst_id == node.Id);
			node.gameObject.SetActive(quest != null);
			if (quest == null)
			{
				continue;
			}
			MstMap.Param map = GameInfo.StageMainMap(stage);
			// Only normal_status decides whether a stage is cleared; hard and very-hard progress
			// only change the difficulty marks.
			bool cleared = quest.normal_status == StageStatus.Cleard;
			foreach (StageGraphButton button in node.GetComponentsInChildren<StageGraphButton>(true))
			{
				button.Initialize(stage.name, stage.chapter);
				// A stage whose main map is missing is drawn as MapType.Normal.
				button.ChangeButtonFace(true, map != null ? map.mapType : MapType.Normal, quest.stage_signal);
				button.ChangeClearFlag(cleared);
				button.ChangeDifficultyFlag(quest.normal_status, quest.hard_status, quest.veryhard_status);
			}
			// lastOpen tracks the largest id among shown nodes, and m_Cursor the largest among
			// uncleared ones. For example, shown ids 3, 5 and 8 with only 8 cleared put the cursor
			// on 5.
			if (lastOpen == null || lastOpen.Id < node.Id)
			{
				lastOpen = node;
			}
			if (!cleared && (m_Cursor == null || m_Cursor.Id < node.Id))
			{
				m_Cursor = node;
			}
		}
		// If every shown stage is cleared, the cursor falls back to the largest id; if no node is
		// shown, the cursor stays null.
		if (m_Cursor == null)
		{
			m_Cursor = lastOpen;
		}
	}

	public StageGraphNode CursorNode()
	{
		return m_Cursor;
	}

	public UIWidget ScrollArea()
	{
		return m_ScrollArea;
	}

	/// <summary>Init までノードをすべて隠しておく</summary>
	public void ResetButton()
	{
		m_Cursor = null;
		foreach (StageGraphNode node in GetComponentsInChildren<StageGraphNode>(true))
		{
			node.gameObject.SetActive(false);
		}
	}

	/// <summary>ノードから届くクリック。持ち主へ OnStageButtonClick(StageSelectEvent) を送る</summary>
	void OnButtonClick(StageGraphNode node)
	{
		if (m_Owner == null)
		{
			return;
		}
		StageSelectEvent e = new StageSelectEvent();
		e.root = this;
		e.node = node;
		// With DontRequireReceiver, an owner that has no handler drops the click without logging
		// an error.
		m_Owner.SendMessage("OnStageButtonClick", e, SendMessageOptions.DontRequireReceiver);
	}
}
