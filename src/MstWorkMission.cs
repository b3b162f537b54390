/*
 * Holds work mission master records in a ScriptableObject asset. The static constructor registers
 * Unpacker with MsgPack.ObjectPacker before Decode first runs, so each map in the byte array
 * becomes one Param. OnEnable publishes the asset through instance. Search finds a record by id
 * with List.BinarySearch, which relies on list being sorted by ascending id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MstWorkMission : ScriptableObject
{
	public static MstWorkMission instance
	{
		get; private set;
	}

	public List<Param> list = new List<Param>();

	[Serializable]
	public class Param: IComparable<Param>
	{
		public int id;
		public string name;
		public int hp;
		public int plain;
		public int wasteland;
		public int desert;
		public int water;
		public int bush;
		public int air;
		/// <summary>
		/// Read as a plain int like the other fields. Nothing in this class resolves it to another
		/// record.
		/// </summary>
		public int mst_reward_group_id;
		public int exp;
		public int gold;

		/// <summary>
		/// Subtracting ids gives the ordering sign. For example, 10 against 4 gives 6, so 10 sorts
		/// after 4.
		/// </summary>
		public int CompareTo(Param other)
		{
			return id - other.id;
		}

		/// <summary>
		/// Single reusable probe. Each SearchThunk call rewrites its id before handing it back.
		/// </summary>
		public static Param gSearchThunk = new Param();

		public static Param SearchThunk(int _id)
		{
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
		
	}

	static MstWorkMission()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), new MsgPack.ObjectPacker.UnpackDelegate(Unpacker));
	}

	public Param Search(int id)
	{
		// If id 9 is missing from ids 2, 9 and 12, it is found at index 1. A missing id yields a
		// negative index and null.
		int index = list.BinarySearch(Param.SearchThunk(id));
		return (0 > index)
			? null
			: list[index];
	}

	void OnEnable()
	{
		instance = this;
	}

	public static Param[] Decode(byte[] data)
	{
		var packer = new MsgPack.ObjectPacker();
		return packer.Unpack<Param[]>(data);
	}

	static object Unpacker(MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader)
	{
		// A value that is not a map, or an empty reader, raises FormatException before any field
		// is set.
		if(!reader.Read() || !reader.IsMap())
		{
			throw(new FormatException());
		}
		var instance = new Param();
		var count    = reader.Length;
		// One iteration per key/value pair. Fields that never appear keep their default value.
		for(uint i = 0; i < count; ++i)
		{
			var key = MsgPack.ObjectPacker.ReadString(packer, reader);
			switch(key)
			{
			case    "id":
				instance.id = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "name":
				instance.name = MsgPack.ObjectPacker.ReadString(packer, reader);
				break;
			case    "hp":
				instance.hp = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "plain":
				instance.plain = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "wasteland":
				instance.wasteland = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "desert":
				instance.desert = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "water":
				instance.water = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "bush":
				instance.bush = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "air":
				instance.air = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "mst_reward_group_id":
				instance.mst_reward_group_id = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "exp":
				instance.exp = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "gold":
				instance.gold = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			default:
				// Reading the value keeps key/value pairs in step for the following iteration.
				MsgPack.ObjectPacker.ReadString(packer, reader); // ignore value
				break;
			}
		}
		return instance;
	}
}
