/*
 * Keeps evolution rows of integer fields, a description string and a valid flag in a
 * ScriptableObject, decoded from MessagePack through the Unpacker that the static constructor
 * registers. Search finds a row by binary search on its own id in list, which must already be
 * sorted by id; mstUnitId and the other fields are never searched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MstUnitEvolution : ScriptableObject
{
	[Serializable]
	public class Param : IComparable<Param>
	{
		public int      id;
		public int mstUnitId;
		public int newUnitId;
		public int newSpecialUnitId;
		public int mstItemId1;
		public int mstItemId2;
		public int mstItemId3;
		public int mstItemId4;
		public int mstItemId5;
		public int needPoint;
		public int specialEvolutionRate;
		public string description;
		public bool valid;

		/// <summary>
		/// Shared by every SearchThunk call; the id it carries is whatever the last call set.
		/// </summary>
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

	static MstUnitEvolution()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), Unpacker);
	}

	static public MstUnitEvolution instance { get; private set; }

	public List<Param> list = new List<Param>();
	public Param Search(int id)
	{
		// Returns null when no row has this id. When duplicate ids exist, which duplicate is
		// returned is unspecified.
		int index = list.BinarySearch(Param.SearchThunk(id));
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
		// A key missing from the map leaves its field at its default, so a row with no "valid" key
		// decodes with valid false.
		for (uint map_len = reader.Length, i = 0; i < map_len; ++i){
			var tmp_key = MsgPack.ObjectPacker.ReadString(packer, reader);
			switch(tmp_key){
			case "id": obj.id = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "mstUnitId": obj.mstUnitId = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "newUnitId": obj.newUnitId = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "newSpecialUnitId": obj.newSpecialUnitId = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "mstItemId1": obj.mstItemId1 = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "mstItemId2": obj.mstItemId2 = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "mstItemId3": obj.mstItemId3 = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "mstItemId4": obj.mstItemId4 = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "mstItemId5": obj.mstItemId5 = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "needPoint": obj.needPoint = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "specialEvolutionRate": obj.specialEvolutionRate = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "description": obj.description = MsgPack.ObjectPacker.ReadString(packer, reader); break;
			case "valid": obj.valid = MsgPack.ObjectPacker.ReadBool(packer, reader); break;
			// Unknown keys have their value read as a string and thrown away.
			default: MsgPack.ObjectPacker.ReadString(packer, reader); break;
			}
		}
		return obj;
	}
}
