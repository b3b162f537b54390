/*
 * Keeps rows that pair a level with an exp amount, decoded from MessagePack and found by id
 * through a binary search on list, in the same way as the other tables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MstUnitLevelExp : ScriptableObject
{
	[Serializable]
	public class Param : IComparable<Param>
	{
		/// <summary>
		/// id is separate from level, and Search looks up only id, so a level's row is found only
		/// if its id is known.
		/// </summary>
		public int      id;
		public int level;
		public int exp;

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

	static MstUnitLevelExp()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), Unpacker);
	}

	static public MstUnitLevelExp instance { get; private set; }

	public List<Param> list = new List<Param>();
	public Param Search(int id)
	{
		int index = list.BinarySearch(Param.SearchThunk(id));
		// A negative BinarySearch result means no row matched, and null is returned.
		return 0 > index ? null : list[index];
	}

	void OnEnable()
	{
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
		for (uint map_len = reader.Length, i = 0; i < map_len; ++i){
			var tmp_key = MsgPack.ObjectPacker.ReadString(packer, reader);
			switch(tmp_key){
			case "id": obj.id = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "level": obj.level = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "exp": obj.exp = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			// A value under an unknown key is read as a string and dropped.
			default: MsgPack.ObjectPacker.ReadString(packer, reader); break;
			}
		}
		return obj;
	}
}
