/*
 * Holds NPC placement records (map, unit, level and position) in a Unity asset and decodes them
 * from MessagePack maps through the registered Unpacker. OnEnable exposes the asset as instance.
 * Search locates a record by id with a binary search and returns null when none matches, so list
 * must be ascending by id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MstNpc : ScriptableObject
{
	[Serializable]
	public class Param : IComparable<Param>
	{
		public int id;
		public int mapId;
		public int unitId;
		public int level;
		public int position;
		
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

	static MstNpc ()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), new MsgPack.ObjectPacker.UnpackDelegate(Unpacker));
	}
	
	public static MstNpc instance {get; private set;}

	public List<Param> list = new List<Param>();

	public Param Search(int id)
	{
		// For ids 4, 8 and 15, asking for 15 returns list[2], while asking for 5 returns null.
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
		// The loop runs once per key/value pair in the map, and an empty map yields a Param with
		// every field at 0.
		for (var len = reader.Length; 0 < len; len--)
		{
			var key = MsgPack.ObjectPacker.ReadString(packer, reader);
			switch (key)
			{
				case "id":
					result.id = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "mapId":
					result.mapId = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "unitId":
					result.unitId = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "level":
					result.level = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "position":
					result.position = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				default:
					// Any other key's value is read as a string so the next key is read correctly.
					MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
			}
		}
		return result;
	}
};
