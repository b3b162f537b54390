/*
 * Holds world master records in a ScriptableObject asset. The static constructor registers
 * Unpacker so Decode can turn each MessagePack map into a Param. OnEnable publishes the asset as
 * instance. Search does a binary search on id, which only finds records while list stays sorted in
 * ascending id order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MstWorld : ScriptableObject
{
	public static MstWorld instance
	{
		get; private set;
	}

	public List<Param> list = new List<Param>();

	[Serializable]
	public class Param: IComparable<Param>
	{
		public int id;
		public string name;
		public WorldType worldType;
		public int backgroundModel;
		public int bgmId;
		/// <summary>
		/// startAt and endAt are kept as the raw strings read from the data. Nothing in this class
		/// parses them into times.
		/// </summary>
		public string startAt;
		public string endAt;
		public int version;
		public int valid;
		public int priority;

		public int CompareTo(Param other)
		{
			return id - other.id;
		}

		/// <summary>
		/// Shared probe object. SearchThunk overwrites its id on every call.
		/// </summary>
		public static Param gSearchThunk = new Param();

		public static Param SearchThunk(int _id)
		{
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
		
	}

	static MstWorld()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), new MsgPack.ObjectPacker.UnpackDelegate(Unpacker));
	}

	public Param Search(int id)
	{
		// A negative result from BinarySearch means the id is absent, and Search returns null.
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
		var instance = new Param();
		// Length counts pairs, not array elements. Each pair is a key string followed by its
		// value.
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
			case    "worldType":
				// The int is cast directly, so a number with no named WorldType member is kept as
				// it is.
				instance.worldType = (WorldType)MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "backgroundModel":
				instance.backgroundModel = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "bgmId":
				instance.bgmId = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "startAt":
				instance.startAt = MsgPack.ObjectPacker.ReadString(packer, reader);
				break;
			case    "endAt":
				instance.endAt = MsgPack.ObjectPacker.ReadString(packer, reader);
				break;
			case    "version":
				instance.version = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "valid":
				instance.valid = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "priority":
				instance.priority = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			default:
				MsgPack.ObjectPacker.ReadString(packer, reader); // ignore value
				break;
			}
		}
		return instance;
	}
}
