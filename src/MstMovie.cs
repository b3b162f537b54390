/*
 * Holds movie records in a Unity asset and decodes them from MessagePack maps. Each record has an
 * id plus stage, map, target, trigger and option values. The static constructor registers Unpacker
 * before Decode builds Param arrays. Search finds a record by id through a binary search, which
 * only works when list is sorted ascending by id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MstMovie : ScriptableObject
{
	[Serializable]
	public class Param : IComparable<Param>
	{
		public int id;
		public int stageId;
		public int mapId;
		public int stageMovieId;
		public TriggerType triggerType;
		public int targetId;
		public float optionParam1;
		
		/// <summary>
		/// Sorts by id, so a record with id 2 comes before one with id 11 because 2 - 11 is
		/// negative.
		/// </summary>
		public int CompareTo(Param other)
		{
			return id - other.id;
		}

		public static Param gSearchThunk = new Param();

		public static Param SearchThunk(int _id)
		{
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
	}

	static MstMovie ()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), new MsgPack.ObjectPacker.UnpackDelegate(Unpacker));
	}
	
	public static MstMovie instance {get; private set;}

	public List<Param> list = new List<Param>();

	public Param Search(int id)
	{
		// The shared probe carries the wanted id, and a negative index means no match, which
		// returns null.
		int index = list.BinarySearch(Param.SearchThunk(id));
		return (0 > index) ? null : list[index];
	}

	void OnEnable ()
	{
		instance = this;
	}

	public static Param[] Decode (byte[] data)
	{
		var packer = new MsgPack.ObjectPacker();
		return packer.Unpack<Param[]>(data);
	}

	static object Unpacker (MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader)
	{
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
				case "stageId":
					result.stageId = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "mapId":
					result.mapId = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "stageMovieId":
					result.stageMovieId = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "triggerType":
					// triggerType is an integer in the data and is cast directly to TriggerType.
					result.triggerType = (TriggerType)MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "targetId":
					result.targetId = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "optionParam1":
					// optionParam1 is the only field read as a float.
					result.optionParam1 = MsgPack.ObjectPacker.ReadFloat(packer, reader);
					break;
				default:
					// Unknown keys have their value read as a string and skipped.
					MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
			}
		}
		return result;
	}
};
