/*
 * Holds mission records in a Unity asset and decodes them from MessagePack. Each map is read key
 * by key into a Param, and enum-typed fields are cast from integers. The static constructor
 * registers the unpacker before the first Decode. OnEnable exposes the asset through instance, and
 * Search looks a record up by id with a binary search, which requires list sorted by ascending id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MstMission : ScriptableObject
{
	[Serializable]
	public class Param : IComparable<Param>
	{
		public int id;
		public SelectPlatform platform;
		public string title;
		public string name;
		public string text;
		public string rewardText;
		public string detailUrl;
		public int requireStage;
		public int stock;
		public MissionType category;
		public MissionEventType eventType;
		public int rank;
		public int param1;
		public int param2;
		public int param3;
		public int param4;
		public int param5;
		public int threshold;
		public int rewardid;
		public string startAt;
		public string endAt;
		public int timeLimit;
		public int pushFlag;
		public string pushText;
		
		/// <summary>
		/// A negative, zero or positive result places this record before, level with or after other
		/// by id.
		/// </summary>
		public int CompareTo(Param other)
		{
			return id - other.id;
		}

		public static Param gSearchThunk = new Param();

		/// <summary>
		/// Writes into the shared probe, which is then passed straight to BinarySearch in Search.
		/// </summary>
		public static Param SearchThunk(int _id)
		{
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
	}

	static MstMission ()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), new MsgPack.ObjectPacker.UnpackDelegate(Unpacker));
	}
	
	public static MstMission instance {get; private set;}

	public List<Param> list = new List<Param>();

	public Param Search(int id)
	{
		// For list ids 10, 20 and 30, searching 20 returns list[1], while searching 25 gets a
		// negative index and returns null.
		int index = list.BinarySearch(Param.SearchThunk(id));
		return (0 > index) ? null : list[index];
	}

	void OnEnable ()
	{
		// Whichever asset is enabled last replaces the previous instance.
		instance = this;
	}

	public static Param[] Decode (byte[] data)
	{
		var packer = new MsgPack.ObjectPacker();
		// The static constructor has already run by the time this static method executes, so each
		// Param element goes through Unpacker.
		return packer.Unpack<Param[]>(data);
	}

	static object Unpacker (MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader)
	{
		// Read advances to the next value, and it must be a map, or FormatException is thrown.
		if (!reader.Read() || !reader.IsMap())
		{
			throw new FormatException();
		}

		Param result = new Param();
		for (var len = reader.Length; 0 < len; len--)
		{
			var key = MsgPack.ObjectPacker.ReadString(packer, reader);
			switch (key)
			{
				case "id":
					result.id = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "platform":
					// platform, category and eventType are each stored as integers and cast
					// directly to their enum types.
					result.platform = (SelectPlatform)MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "title":
					result.title = MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
				case "name":
					result.name = MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
				case "text":
					result.text = MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
				case "rewardText":
					result.rewardText = MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
				case "detailUrl":
					result.detailUrl = MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
				case "requireStage":
					result.requireStage = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "stock":
					result.stock = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "category":
					result.category = (MissionType)MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "eventType":
					result.eventType = (MissionEventType)MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "rank":
					result.rank = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "param1":
					result.param1 = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "param2":
					result.param2 = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "param3":
					result.param3 = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "param4":
					result.param4 = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "param5":
					result.param5 = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "threshold":
					result.threshold = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				// The key is matched case-sensitively, so only "rewardid" in lower case fills this
				// field.
				case "rewardid":
					result.rewardid = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "startAt":
					result.startAt = MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
				case "endAt":
					result.endAt = MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
				case "timeLimit":
					result.timeLimit = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "pushFlag":
					result.pushFlag = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "pushText":
					result.pushText = MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
				default:
					// The value of any other key is read as a string and discarded.
					MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
			}
		}
		return result;
	}
};
