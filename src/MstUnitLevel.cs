/*
 * Keeps rows of integer level settings in a ScriptableObject. It uses the same steps as the other
 * tables here: the static constructor registers Unpacker, Decode unpacks a Param array, and Search
 * binary-searches list by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Level caps per rarity. A row's id is its rarity, so callers search by rarity.
/// </summary>
public class MstUnitLevel : ScriptableObject
{
	[Serializable]
	public class Param : IComparable<Param>
	{
		/// <summary>
		/// id and rarity are read from separate keys, and Search compares only id. A row is found
		/// by rarity only when the data gives it an id equal to its rarity.
		/// </summary>
		public int      id;
		public int rarity;
		public int maxLevel;
		public int limitBreak;
		public int baseExp;
		public int coefficient;
		public int addAdditionalLevel;

		public static Param gSearchThunk = new Param();
		public int CompareTo(Param other)
		{
			return this.id - other.id;
		}
		static public Param SearchThunk(int _id)
		{
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
	}

	static MstUnitLevel()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), Unpacker);
	}

	static public MstUnitLevel instance { get; private set; }

	public List<Param> list = new List<Param>();
	public Param Search(int id)
	{
		// list must be sorted ascending by id, or BinarySearch may miss a row that exists.
		int index = list.BinarySearch(Param.SearchThunk(id));
		return 0 > index ? null : list[index];
	}

	void OnEnable()
	{
		// The last MstUnitLevel asset Unity enables becomes instance.
		instance = this;
	}

	static public Param[] Decode(byte[] data)
	{
		var packer = new MsgPack.ObjectPacker();
		return packer.Unpack<Param[]>(data);
	}
	static object Unpacker(MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader)
	{
		if (false == reader.Read() || false == reader.IsMap())
			throw new FormatException();

		var obj = new Param();
		// Fields whose key is absent stay 0.
		for (uint map_len = reader.Length, i = 0; i < map_len; ++i){
			var tmp_key = MsgPack.ObjectPacker.ReadString(packer, reader);
			switch(tmp_key){
			case "id": obj.id = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "rarity": obj.rarity = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "maxLevel": obj.maxLevel = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "limitBreak": obj.limitBreak = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "baseExp": obj.baseExp = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "coefficient": obj.coefficient = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "addAdditionalLevel": obj.addAdditionalLevel = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			default: MsgPack.ObjectPacker.ReadString(packer, reader); break;
			}
		}
		return obj;
	}
}
