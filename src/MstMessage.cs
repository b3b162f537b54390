/*
 * Holds message records, each with an id, title and text, in a Unity asset and decodes them from
 * MessagePack maps through the registered Unpacker. Search does a binary search by id, so list
 * must be sorted ascending by id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MstMessage : ScriptableObject
{
	[Serializable]
	public class Param : IComparable<Param>
	{
		public int id;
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

	static MstMessage ()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), new MsgPack.ObjectPacker.UnpackDelegate(Unpacker));
	}
	
	public static MstMessage instance {get; private set;}

	public List<Param> list = new List<Param>();

	public Param Search(int id)
	{
		// A negative index from BinarySearch means no record has this id, and the method then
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
				case "title":
					result.title = MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
				case "message":
					result.message = MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
				default:
					// An unrecognised key's value is consumed as a string so the loop stays
					// aligned on key/value pairs.
					MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
			}
		}
		return result;
	}
};
