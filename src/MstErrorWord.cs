/*
 * Decodes MessagePack bytes into rows keyed by id and finds a row by binary search. The static
 * constructor registers Unpacker, Decode turns bytes into a Param array, and Search looks in list,
 * which must be sorted by ascending id. OnEnable publishes the asset as instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MsgPack;

public class MstErrorWord : ScriptableObject
{
	[Serializable]
	public class Param : IComparable<Param>
	{
		//ユニークID
		public int id;
		public string word;
		public int retry;

		public static Param gSearchThunk = new Param();
		public int CompareTo(Param other)
		{
			// Ids 3 and 7 give -4, so row 3 sorts first.
			return this.id - other.id;
		}
		public static Param SearchThunk(int _id)
		{
			// All calls share one object, so each probe holds only the id from the latest call.
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
	}
	
	public List<Param> list = new List<Param>();

	public static MstErrorWord instance { get; private set; }

	public Param Search(int id)
	{
		var i = this.list.BinarySearch(Param.SearchThunk(id));
		// A negative index means no row has that id, which gives null.
		return (0 > i)? null : list[i];
	}

	private void OnEnable()
	{
		instance = this;
	}

	public static Param[] Decode(byte[] data)
	{
		var packer = new ObjectPacker();
		return packer.Unpack<Param[]>(data);
	}

	static MstErrorWord()
	{
		ObjectPacker.AddUnpackDelegate(typeof(Param), Unpacker);
	}

	static private object Unpacker(ObjectPacker packer, MsgPackReader reader)
	{
		if (!reader.Read() || !reader.IsMap())
			throw new System.FormatException();

		var result = new Param();
		var length = reader.Length;
		for (uint i = 0; i < length; ++i)
		{
			var key = ObjectPacker.ReadString(packer, reader);
			switch (key)
			{
			case "id": result.id = ObjectPacker.ReadInt(packer, reader);
				break;
			case "word": result.word = ObjectPacker.ReadString(packer, reader);
				break;
			case "retry": result.retry = ObjectPacker.ReadInt(packer, reader);
				break;
			default:
				ObjectPacker.ReadString(packer, reader);
				break;
			}
		}
		
		return result;
	}
}
