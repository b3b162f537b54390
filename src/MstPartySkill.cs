/*
 * Holds party skill records, each with an id, a maximum level, a title and a message, in a Unity
 * asset. It decodes them from MessagePack maps through the unpacker registered in the static
 * constructor. Search returns the record with a given id by binary search over list, which must be
 * sorted ascending by id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MstPartySkill : ScriptableObject
{
	[Serializable]
	public class Param : IComparable<Param>
	{
		public int id;
		public int maxlevel;
		public string title;
		public string message;
		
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

	static MstPartySkill ()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), new MsgPack.ObjectPacker.UnpackDelegate(Unpacker));
	}
	
	public static MstPartySkill instance {get; private set;}

	public List<Param> list = new List<Param>();

	public Param Search(int id)
	{
		// BinarySearch returns a negative index when the id is missing, and that case returns
		// null.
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
				// The key is matched exactly, so only "maxlevel" in lower case fills this field.
				case "maxlevel":
					result.maxlevel = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "title":
					result.title = MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
				case "message":
					result.message = MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
				default:
					// A value under an unrecognised key is read as a string and thrown away.
					MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
			}
		}
		return result;
	}
};
