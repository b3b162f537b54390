/*
 * Holds webview master records (id, name, detailUrl) in a ScriptableObject. It uses the same
 * pattern: OnEnable publishes the asset as instance, a static constructor registers Unpacker for
 * Decode, and Search binary-searches list by id, so list must stay sorted ascending.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MstWebview : ScriptableObject
{
	public static MstWebview instance
	{
		get; private set;
	}

	public List<Param> list = new List<Param>();

	[Serializable]
	public class Param: IComparable<Param>
	{
		public int id;
		public string name;
		public string detailUrl;

		public int CompareTo(Param other)
		{
			return id - other.id;
		}

		/// <summary>
		/// Shared probe whose id is overwritten by every SearchThunk call.
		/// </summary>
		public static Param gSearchThunk = new Param();

		public static Param SearchThunk(int _id)
		{
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
		
	}

	static MstWebview()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), new MsgPack.ObjectPacker.UnpackDelegate(Unpacker));
	}

	public Param Search(int id)
	{
		// A negative BinarySearch result means no entry has this id, so null is returned.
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
		if(!reader.Read() || !reader.IsMap())
		{
			throw(new FormatException());
		}
		// Fields whose keys are absent stay at default values, so detailUrl can be null.
		var instance = new Param();
		var count    = reader.Length;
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
			case    "detailUrl":
				instance.detailUrl = MsgPack.ObjectPacker.ReadString(packer, reader);
				break;
			default:
				// Consumed only to keep the reader positioned on the next key.
				MsgPack.ObjectPacker.ReadString(packer, reader); // ignore value
				break;
			}
		}
		return instance;
	}
}
