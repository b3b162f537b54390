/*
 * Builds and queues JSON-RPC request packets for game-server calls, one public method per remote
 * method. Each method forms the method name by appending a fixed path to DomainName and creates
 * the packet type that matches the call, carrying the success and error callbacks. It then writes
 * the arguments as named properties on packet.writer between BeginParams and EndParams, passes the
 * packet to MessageQueueing and returns it to the caller. Properties appear in the request in the
 * order they are written. A null array argument leaves its property out entirely, while a null
 * element inside an array of objects is written as JSON null so positions are kept.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour
{
	/// <summary>
	/// Sends present/receive with page and sort always present and three optional filter arrays. An
	/// array is written only when non-null, so null omits the key while an empty array sends [].
	/// For example, ids {5, 9}, page 2, category null and rarity empty produce ids [5,9], page 2,
	/// sort, then rarity [] with no category key at all.
	/// </summary>
	public JsonRpcPacket PresentReceive(long[] ids, int page, PresentSort sort, PresentCategory[] category, PresentRarity[] rarity, OnPresentReceive onSuccess, OnErrorCallback onError)
	{
		// DomainName is a prefix shared by every call in this file; only the path suffix after it
		// differs per method.
		string method = DomainName + "present/receive";
		// The packet holds onSuccess and onError, so the caller's callbacks travel with it into
		// the queue; every method here passes the same two flags, true and false.
		var packet = new JsonRpc.PresentReceivePacket(method, true, false, onSuccess, onError);

		// All parameter writes in each method happen after BeginParams and before EndParams;
		// adding a property outside that pair would place it outside the parameter block this
		// pairing frames.
		packet.BeginParams();
		if (ids != null)
		{
			packet.writer.WritePropertyName("ids");
			packet.writer.WriteArrayStart();
			// Elements are longs, so no null check is needed; they are sent in the caller's array
			// order, duplicates included.
			for (int i = 0; i < ids.Length; ++i)
				packet.writer.Write(ids[i]);
			packet.writer.WriteArrayEnd();
		}
		packet.writer.WritePropertyName("page");
		packet.writer.Write(page);
		packet.writer.WritePropertyName("sort");
		// Enum values go through EnumExtentions.WriteObject instead of writer.Write, so their form
		// in the request is decided there, not here.
		EnumExtentions.WriteObject(sort, packet.writer);
		if (category != null)
		{
			packet.writer.WritePropertyName("category");
			packet.writer.WriteArrayStart();
			// Each category is written in the caller's order; a repeated category is sent as many
			// times as it appears.
			for (int i = 0; i < category.Length; ++i)
				EnumExtentions.WriteObject(category[i], packet.writer);
			packet.writer.WriteArrayEnd();
		}
		if (rarity != null)
		{
			packet.writer.WritePropertyName("rarity");
			packet.writer.WriteArrayStart();
			// Same pattern as category: a null rarity array drops the key, while an empty one
			// sends an empty JSON array.
			for (int i = 0; i < rarity.Length; ++i)
				EnumExtentions.WriteObject(rarity[i], packet.writer);
			packet.writer.WriteArrayEnd();
		}
		// No property is written after this point, so all filters must be added above it.
		packet.EndParams();

		// Queueing happens only after EndParams, once every property has been written; the same
		// packet is then returned, so the caller holds a reference to the request that was queued.
		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Calls item, which takes no arguments besides the callbacks.
	/// </summary>
	public JsonRpcPacket Item(OnItem onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "item";
		var packet = new JsonRpc.ItemPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		// With no real arguments, the parameter block still gets one member, `_` set to 0, instead
		// of being left empty; every argument-less call below repeats these two writes.
		packet.writer.WritePropertyName("_");
		packet.writer.Write(0);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Same shape as Item; only the path master/download and the packet type differ.
	/// </summary>
	public JsonRpcPacket MasterDownload(OnMasterDownload onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "master/download";
		var packet = new JsonRpc.MasterDownloadPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("_");
		packet.writer.Write(0);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Same placeholder-only body as MasterDownload, sent to master/startup.
	/// </summary>
	public JsonRpcPacket MasterStartup(OnMasterStartup onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "master/startup";
		var packet = new JsonRpc.MasterStartupPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("_");
		packet.writer.Write(0);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Sends base_id, three optional lists and the fusion type to fusion_unit/check. With all three
	/// lists null, the body holds just base_id and type.
	/// </summary>
	public JsonRpcPacket Fusion_unitCheck(long base_id, long[] fusion_ids, long[] equipment_ids, UseItemlist[] item_ids, UnitFusionType type, OnFusion_unitCheck onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "fusion_unit/check";
		var packet = new JsonRpc.Fusion_unitCheckPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		// base_id is written unconditionally and always first, ahead of any optional list.
		packet.writer.WritePropertyName("base_id");
		packet.writer.Write(base_id);
		if (fusion_ids != null)
		{
			packet.writer.WritePropertyName("fusion_ids");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < fusion_ids.Length; ++i)
				packet.writer.Write(fusion_ids[i]);
			packet.writer.WriteArrayEnd();
		}
		// equipment_ids follows the same omit-when-null rule as fusion_ids, independently of it,
		// so either list can be present alone.
		if (equipment_ids != null)
		{
			packet.writer.WritePropertyName("equipment_ids");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < equipment_ids.Length; ++i)
				packet.writer.Write(equipment_ids[i]);
			packet.writer.WriteArrayEnd();
		}
		// item_ids holds objects: each non-null element serializes itself through WriteObject on
		// the shared writer. For example, {a, null, b} becomes a three-entry array whose middle
		// entry is null, so indexes still line up with the caller's array.
		if (item_ids != null)
		{
			packet.writer.WritePropertyName("item_ids");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < item_ids.Length; ++i)
			{
				if (item_ids[i] != null)
				{
					item_ids[i].WriteObject(packet.writer);
				}
				else
				{
					packet.writer.Write(null);
				}
			}
			packet.writer.WriteArrayEnd();
		}
		// type is written last, after whichever optional lists were present.
		packet.writer.WritePropertyName("type");
		EnumExtentions.WriteObject(type, packet.writer);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Writes exactly the same parameter set as Fusion_unitCheck, sending it to fusion_unit/start
	/// instead; when changing either parameter list, keep both in step, since the two bodies are
	/// built line for line alike.
	/// </summary>
	public JsonRpcPacket Fusion_unitStart(long base_id, long[] fusion_ids, long[] equipment_ids, UseItemlist[] item_ids, UnitFusionType type, OnFusion_unitStart onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "fusion_unit/start";
		var packet = new JsonRpc.Fusion_unitStartPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("base_id");
		packet.writer.Write(base_id);
		if (fusion_ids != null)
		{
			packet.writer.WritePropertyName("fusion_ids");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < fusion_ids.Length; ++i)
				packet.writer.Write(fusion_ids[i]);
			packet.writer.WriteArrayEnd();
		}
		if (equipment_ids != null)
		{
			packet.writer.WritePropertyName("equipment_ids");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < equipment_ids.Length; ++i)
				packet.writer.Write(equipment_ids[i]);
			packet.writer.WriteArrayEnd();
		}
		if (item_ids != null)
		{
			packet.writer.WritePropertyName("item_ids");
			packet.writer.WriteArrayStart();
			// As in the check call, a null entry is written as JSON null instead of being skipped,
			// which preserves the array's length.
			for (int i = 0; i < item_ids.Length; ++i)
			{
				if (item_ids[i] != null)
				{
					item_ids[i].WriteObject(packet.writer);
				}
				else
				{
					packet.writer.Write(null);
				}
			}
			packet.writer.WriteArrayEnd();
		}
		packet.writer.WritePropertyName("type");
		EnumExtentions.WriteObject(type, packet.writer);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Placeholder-only request to fusion_unit/evolution; no unit or item arguments are sent.
	/// </summary>
	public JsonRpcPacket Fusion_unitEvolution(OnFusion_unitEvolution onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "fusion_unit/evolution";
		var packet = new JsonRpc.Fusion_unitEvolutionPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("_");
		packet.writer.Write(0);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Equipment fusion sends only base_id and the optional fusion_ids list; unlike unit fusion
	/// there are no equipment, item or type properties.
	/// </summary>
	public JsonRpcPacket Fusion_equipmentCheck(long base_id, long[] fusion_ids, OnFusion_equipmentCheck onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "fusion_equipment/check";
		var packet = new JsonRpc.Fusion_equipmentCheckPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("base_id");
		packet.writer.Write(base_id);
		if (fusion_ids != null)
		{
			packet.writer.WritePropertyName("fusion_ids");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < fusion_ids.Length; ++i)
				packet.writer.Write(fusion_ids[i]);
			packet.writer.WriteArrayEnd();
		}
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Same two parameters as Fusion_equipmentCheck, sent to fusion_equipment/start.
	/// </summary>
	public JsonRpcPacket Fusion_equipmentStart(long base_id, long[] fusion_ids, OnFusion_equipmentStart onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "fusion_equipment/start";
		var packet = new JsonRpc.Fusion_equipmentStartPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("base_id");
		packet.writer.Write(base_id);
		if (fusion_ids != null)
		{
			packet.writer.WritePropertyName("fusion_ids");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < fusion_ids.Length; ++i)
				packet.writer.Write(fusion_ids[i]);
			packet.writer.WriteArrayEnd();
		}
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Placeholder-only request to collection/unit.
	/// </summary>
	public JsonRpcPacket CollectionUnit(OnCollectionUnit onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "collection/unit";
		var packet = new JsonRpc.CollectionUnitPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("_");
		packet.writer.Write(0);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Sends view_uid and request_time, both written unconditionally; request_time is a string
	/// passed through as given, so its format is set entirely by the caller.
	/// </summary>
	public JsonRpcPacket Bbs(long view_uid, string request_time, OnBbs onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "bbs";
		var packet = new JsonRpc.BbsPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("view_uid");
		packet.writer.Write(view_uid);
		packet.writer.WritePropertyName("request_time");
		packet.writer.Write(request_time);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Writes target_uid, text and request_time in that order; text goes to writer.Write unaltered,
	/// so any escaping is left to the writer.
	/// </summary>
	public JsonRpcPacket BbsWrite(long target_uid, string text, string request_time, OnBbsWrite onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "bbs/write";
		var packet = new JsonRpc.BbsWritePacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("target_uid");
		packet.writer.Write(target_uid);
		packet.writer.WritePropertyName("text");
		packet.writer.Write(text);
		packet.writer.WritePropertyName("request_time");
		packet.writer.Write(request_time);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// unit_ids is the only parameter here; if it is null, EndParams follows BeginParams with no
	/// property written, unlike the argument-less calls, which add `_`.
	/// </summary>
	public JsonRpcPacket FriendbattleEntry(long[] unit_ids, OnFriendbattleEntry onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "friendbattle/entry";
		var packet = new JsonRpc.FriendbattleEntryPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		if (unit_ids != null)
		{
			packet.writer.WritePropertyName("unit_ids");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < unit_ids.Length; ++i)
				packet.writer.Write(unit_ids[i]);
			packet.writer.WriteArrayEnd();
		}
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// unit_ids is optional while target_user_id and stage_id are always written;
	/// MatchingbattleStart and EventbattleStart build the same three properties in the same order.
	/// </summary>
	public JsonRpcPacket FriendbattleStart(long[] unit_ids, long target_user_id, long stage_id, OnFriendbattleStart onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "friendbattle/start";
		var packet = new JsonRpc.FriendbattleStartPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		if (unit_ids != null)
		{
			packet.writer.WritePropertyName("unit_ids");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < unit_ids.Length; ++i)
				packet.writer.Write(unit_ids[i]);
			packet.writer.WriteArrayEnd();
		}
		packet.writer.WritePropertyName("target_user_id");
		packet.writer.Write(target_user_id);
		packet.writer.WritePropertyName("stage_id");
		packet.writer.Write(stage_id);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Reports a finished friend battle. cleared, quest_code, continue_count and option are always
	/// written, enemy_ids and units only when non-null. MatchingbattleFinish and EventcaptureFinish
	/// build the identical body, and RaidFinish adds a raid property between units and quest_code.
	/// </summary>
	public JsonRpcPacket FriendbattleFinish(int cleared, int[] enemy_ids, ParticipationUnit[] units, int quest_code, int continue_count, string option, OnFriendbattleFinish onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "friendbattle/finish";
		var packet = new JsonRpc.FriendbattleFinishPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("cleared");
		packet.writer.Write(cleared);
		// enemy_ids are ints rather than objects, so elements are written directly with no null
		// handling.
		if (enemy_ids != null)
		{
			packet.writer.WritePropertyName("enemy_ids");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < enemy_ids.Length; ++i)
				packet.writer.Write(enemy_ids[i]);
			packet.writer.WriteArrayEnd();
		}
		if (units != null)
		{
			packet.writer.WritePropertyName("units");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < units.Length; ++i)
			{
				// A null unit entry becomes JSON null so each position in units still matches the
				// caller's array.
				if (units[i] != null)
				{
					units[i].WriteObject(packet.writer);
				}
				else
				{
					packet.writer.Write(null);
				}
			}
			packet.writer.WriteArrayEnd();
		}
		// These three trailing values are written even when zero or empty, so the server always
		// receives them.
		packet.writer.WritePropertyName("quest_code");
		packet.writer.Write(quest_code);
		packet.writer.WritePropertyName("continue_count");
		packet.writer.Write(continue_count);
		packet.writer.WritePropertyName("option");
		packet.writer.Write(option);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Placeholder-only request to matchingbattle.
	/// </summary>
	public JsonRpcPacket Matchingbattle(OnMatchingbattle onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "matchingbattle";
		var packet = new JsonRpc.MatchingbattlePacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("_");
		packet.writer.Write(0);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Identical body to FriendbattleStart; only the path and packet type differ.
	/// </summary>
	public JsonRpcPacket MatchingbattleStart(long[] unit_ids, long target_user_id, long stage_id, OnMatchingbattleStart onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "matchingbattle/start";
		var packet = new JsonRpc.MatchingbattleStartPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		if (unit_ids != null)
		{
			packet.writer.WritePropertyName("unit_ids");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < unit_ids.Length; ++i)
				packet.writer.Write(unit_ids[i]);
			packet.writer.WriteArrayEnd();
		}
		packet.writer.WritePropertyName("target_user_id");
		packet.writer.Write(target_user_id);
		packet.writer.WritePropertyName("stage_id");
		packet.writer.Write(stage_id);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Same body as FriendbattleFinish, sent to matchingbattle/finish.
	/// </summary>
	public JsonRpcPacket MatchingbattleFinish(int cleared, int[] enemy_ids, ParticipationUnit[] units, int quest_code, int continue_count, string option, OnMatchingbattleFinish onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "matchingbattle/finish";
		var packet = new JsonRpc.MatchingbattleFinishPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("cleared");
		packet.writer.Write(cleared);
		if (enemy_ids != null)
		{
			packet.writer.WritePropertyName("enemy_ids");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < enemy_ids.Length; ++i)
				packet.writer.Write(enemy_ids[i]);
			packet.writer.WriteArrayEnd();
		}
		if (units != null)
		{
			packet.writer.WritePropertyName("units");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < units.Length; ++i)
			{
				// Null units are kept as null entries, matching the other finish calls.
				if (units[i] != null)
				{
					units[i].WriteObject(packet.writer);
				}
				else
				{
					packet.writer.Write(null);
				}
			}
			packet.writer.WriteArrayEnd();
		}
		packet.writer.WritePropertyName("quest_code");
		packet.writer.Write(quest_code);
		packet.writer.WritePropertyName("continue_count");
		packet.writer.Write(continue_count);
		packet.writer.WritePropertyName("option");
		packet.writer.Write(option);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Placeholder-only request to matchingbattle/debug.
	/// </summary>
	public JsonRpcPacket MatchingbattleDebug(OnMatchingbattleDebug onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "matchingbattle/debug";
		var packet = new JsonRpc.MatchingbattleDebugPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("_");
		packet.writer.Write(0);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Sends one enum property, use, written through EnumExtentions like the other enum values
	/// here.
	/// </summary>
	public JsonRpcPacket MatchingbattleReset(CurrencyType use, OnMatchingbattleReset onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "matchingbattle/reset";
		var packet = new JsonRpc.MatchingbattleResetPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("use");
		EnumExtentions.WriteObject(use, packet.writer);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Placeholder-only request to mission.
	/// </summary>
	public JsonRpcPacket Mission(OnMission onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "mission";
		var packet = new JsonRpc.MissionPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("_");
		packet.writer.Write(0);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Sends only mid, a long, to mission/clear.
	/// </summary>
	public JsonRpcPacket MissionClear(long mid, OnMissionClear onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "mission/clear";
		var packet = new JsonRpc.MissionClearPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("mid");
		packet.writer.Write(mid);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Placeholder-only request to tutorial.
	/// </summary>
	public JsonRpcPacket Tutorial(OnTutorial onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "tutorial";
		var packet = new JsonRpc.TutorialPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("_");
		packet.writer.Write(0);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// progress is an int written as given; no range check is made here, so negative or
	/// out-of-order values go to the server unchanged.
	/// </summary>
	public JsonRpcPacket TutorialClear(int progress, OnTutorialClear onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "tutorial/clear";
		var packet = new JsonRpc.TutorialClearPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("progress");
		packet.writer.Write(progress);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// The serial string is sent unchanged under the key serial; no trimming or validation happens
	/// before it is written.
	/// </summary>
	public JsonRpcPacket Serial(string serial, OnSerial onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "serial";
		var packet = new JsonRpc.SerialPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("serial");
		packet.writer.Write(serial);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Sends only event_id; RaidStatus sends the same single property to raid/status.
	/// </summary>
	public JsonRpcPacket Raid(int event_id, OnRaid onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "raid";
		var packet = new JsonRpc.RaidPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("event_id");
		packet.writer.Write(event_id);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Same parameter as Raid; only the path and packet type differ.
	/// </summary>
	public JsonRpcPacket RaidStatus(int event_id, OnRaidStatus onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "raid/status";
		var packet = new JsonRpc.RaidStatusPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("event_id");
		packet.writer.Write(event_id);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// raid_stage_id and mst_item_id are always written, even when zero, while unit_ids and
	/// friend_data are each optional and omitted when null.
	/// </summary>
	public JsonRpcPacket RaidStart(long raid_stage_id, long[] unit_ids, Friend[] friend_data, int mst_item_id, OnRaidStart onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "raid/start";
		var packet = new JsonRpc.RaidStartPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("raid_stage_id");
		packet.writer.Write(raid_stage_id);
		if (unit_ids != null)
		{
			packet.writer.WritePropertyName("unit_ids");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < unit_ids.Length; ++i)
				packet.writer.Write(unit_ids[i]);
			packet.writer.WriteArrayEnd();
		}
		if (friend_data != null)
		{
			packet.writer.WritePropertyName("friend_data");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < friend_data.Length; ++i)
			{
				// Each non-null entry in friend_data serializes itself, and a null entry becomes
				// JSON null, keeping positions aligned with the caller's array.
				if (friend_data[i] != null)
				{
					friend_data[i].WriteObject(packet.writer);
				}
				else
				{
					packet.writer.Write(null);
				}
			}
			packet.writer.WriteArrayEnd();
		}
		packet.writer.WritePropertyName("mst_item_id");
		packet.writer.Write(mst_item_id);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Same body as the other finish calls, plus a raid result written between units and
	/// quest_code.
	/// </summary>
	public JsonRpcPacket RaidFinish(int cleared, int[] enemy_ids, ParticipationUnit[] units, RaidStageResult raid, int quest_code, int continue_count, string option, OnRaidFinish onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "raid/finish";
		var packet = new JsonRpc.RaidFinishPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("cleared");
		packet.writer.Write(cleared);
		if (enemy_ids != null)
		{
			packet.writer.WritePropertyName("enemy_ids");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < enemy_ids.Length; ++i)
				packet.writer.Write(enemy_ids[i]);
			packet.writer.WriteArrayEnd();
		}
		if (units != null)
		{
			packet.writer.WritePropertyName("units");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < units.Length; ++i)
			{
				if (units[i] != null)
				{
					units[i].WriteObject(packet.writer);
				}
				else
				{
					packet.writer.Write(null);
				}
			}
			packet.writer.WriteArrayEnd();
		}
		// Unlike the arrays, raid's key is always written: a null raid sends raid: null instead of
		// omitting the property.
		packet.writer.WritePropertyName("raid");
		if (raid != null)
		{
			raid.WriteObject(packet.writer);
		}
		else
		{
			packet.writer.Write(null);
		}
		packet.writer.WritePropertyName("quest_code");
		packet.writer.Write(quest_code);
		packet.writer.WritePropertyName("continue_count");
		packet.writer.Write(continue_count);
		packet.writer.WritePropertyName("option");
		packet.writer.Write(option);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Sends only raid_stage_id; RaidRequest writes the identical single property to raid/request.
	/// </summary>
	public JsonRpcPacket RaidReward(long raid_stage_id, OnRaidReward onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "raid/reward";
		var packet = new JsonRpc.RaidRewardPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("raid_stage_id");
		packet.writer.Write(raid_stage_id);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Same single raid_stage_id property as RaidReward, sent to a different path.
	/// </summary>
	public JsonRpcPacket RaidRequest(long raid_stage_id, OnRaidRequest onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "raid/request";
		var packet = new JsonRpc.RaidRequestPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("raid_stage_id");
		packet.writer.Write(raid_stage_id);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Writes the use enum first, then raid_stage_id.
	/// </summary>
	public JsonRpcPacket RaidTimecrunch(CurrencyType use, long raid_stage_id, OnRaidTimecrunch onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "raid/timecrunch";
		var packet = new JsonRpc.RaidTimecrunchPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("use");
		EnumExtentions.WriteObject(use, packet.writer);
		packet.writer.WritePropertyName("raid_stage_id");
		packet.writer.Write(raid_stage_id);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Sends only event_id to eventcapture.
	/// </summary>
	public JsonRpcPacket Eventcapture(int event_id, OnEventcapture onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "eventcapture";
		var packet = new JsonRpc.EventcapturePacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("event_id");
		packet.writer.Write(event_id);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// stage_id comes first here, ahead of the optional unit_ids, which is the reverse of the
	/// battle start calls, where unit_ids leads.
	/// </summary>
	public JsonRpcPacket EventcaptureStart(long stage_id, long[] unit_ids, OnEventcaptureStart onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "eventcapture/start";
		var packet = new JsonRpc.EventcaptureStartPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("stage_id");
		packet.writer.Write(stage_id);
		if (unit_ids != null)
		{
			packet.writer.WritePropertyName("unit_ids");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < unit_ids.Length; ++i)
				packet.writer.Write(unit_ids[i]);
			packet.writer.WriteArrayEnd();
		}
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Same body as FriendbattleFinish, sent to eventcapture/finish.
	/// </summary>
	public JsonRpcPacket EventcaptureFinish(int cleared, int[] enemy_ids, ParticipationUnit[] units, int quest_code, int continue_count, string option, OnEventcaptureFinish onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "eventcapture/finish";
		var packet = new JsonRpc.EventcaptureFinishPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("cleared");
		packet.writer.Write(cleared);
		if (enemy_ids != null)
		{
			packet.writer.WritePropertyName("enemy_ids");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < enemy_ids.Length; ++i)
				packet.writer.Write(enemy_ids[i]);
			packet.writer.WriteArrayEnd();
		}
		if (units != null)
		{
			packet.writer.WritePropertyName("units");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < units.Length; ++i)
			{
				// A null unit is written as JSON null, like the other finish calls.
				if (units[i] != null)
				{
					units[i].WriteObject(packet.writer);
				}
				else
				{
					packet.writer.Write(null);
				}
			}
			packet.writer.WriteArrayEnd();
		}
		packet.writer.WritePropertyName("quest_code");
		packet.writer.Write(quest_code);
		packet.writer.WritePropertyName("continue_count");
		packet.writer.Write(continue_count);
		packet.writer.WritePropertyName("option");
		packet.writer.Write(option);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Sends event_id and stage_id, both unconditionally; EventcaptureGiveup writes the same pair.
	/// </summary>
	public JsonRpcPacket EventcaptureStatus(int event_id, long stage_id, OnEventcaptureStatus onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "eventcapture/status";
		var packet = new JsonRpc.EventcaptureStatusPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("event_id");
		packet.writer.Write(event_id);
		packet.writer.WritePropertyName("stage_id");
		packet.writer.Write(stage_id);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Same two properties as EventcaptureStatus, sent to eventcapture/giveup.
	/// </summary>
	public JsonRpcPacket EventcaptureGiveup(int event_id, long stage_id, OnEventcaptureGiveup onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "eventcapture/giveup";
		var packet = new JsonRpc.EventcaptureGiveupPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("event_id");
		packet.writer.Write(event_id);
		packet.writer.WritePropertyName("stage_id");
		packet.writer.Write(stage_id);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Sends only event_id to eventbattle.
	/// </summary>
	public JsonRpcPacket Eventbattle(int event_id, OnEventbattle onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "eventbattle";
		var packet = new JsonRpc.EventbattlePacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		packet.writer.WritePropertyName("event_id");
		packet.writer.Write(event_id);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}

	/// <summary>
	/// Same three properties in the same order as FriendbattleStart and MatchingbattleStart, sent
	/// to eventbattle/start.
	/// </summary>
	public JsonRpcPacket EventbattleStart(long[] unit_ids, long target_user_id, long stage_id, OnEventbattleStart onSuccess, OnErrorCallback onError)
	{
		string method = DomainName + "eventbattle/start";
		var packet = new JsonRpc.EventbattleStartPacket(method, true, false, onSuccess, onError);

		packet.BeginParams();
		if (unit_ids != null)
		{
			packet.writer.WritePropertyName("unit_ids");
			packet.writer.WriteArrayStart();
			for (int i = 0; i < unit_ids.Length; ++i)
				packet.writer.Write(unit_ids[i]);
			packet.writer.WriteArrayEnd();
		}
		packet.writer.WritePropertyName("target_user_id");
		packet.writer.Write(target_user_id);
		packet.writer.WritePropertyName("stage_id");
		packet.writer.Write(stage_id);
		packet.EndParams();

		MessageQueueing(packet);
		return packet;
	}
}//class
