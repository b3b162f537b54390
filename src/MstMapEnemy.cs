/*
 * Keeps map enemy records in a Unity asset and decodes them from MessagePack bytes. Param is one
 * record, ordered by id. The static constructor registers Unpacker with the packer, so Decode can
 * build Param arrays field by field. OnEnable publishes the asset through the static instance.
 * Search finds a record by binary search over list, which must already be in ascending id order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class MstMapEnemy : ScriptableObject
{
	[Serializable]
	public class Param : IComparable<Param>
	{
		public int id;
		public int mapId;
		public int unitId;
		public int level;
		public int groupId;
		public int expRate;
		public int position;
		public float positionOffsetZ;
		public bool boss;
		public int crystal;
		public TimePivot timePivot;
		public float pivotThreshold;
		public int pivotOption;
		public float waitTime;
		public EntryEffect entryEffect;
		public float approach;
		public string bluster;
		public float blusterTime;
		public string partingShot;
		public float partingShotTime;
		
		/// <summary>
		/// Orders records by ascending id through the sign of the difference. For example, id 5
		/// against id 9 gives -4, so 5 sorts first.
		/// </summary>
		public int CompareTo(Param other)
		{
			return id - other.id;
		}

		/// <summary>
		/// One shared probe is reused by SearchThunk, so a lookup creates no new Param, and each
		/// call overwrites its id.
		/// </summary>
		public static Param gSearchThunk = new Param();

		public static Param SearchThunk(int _id)
		{
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
	}

	/// <summary>
	/// This runs before the class is first used, including the first Decode call, so Unpacker is
	/// already registered when the first Param is unpacked.
	/// </summary>
	static MstMapEnemy ()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), new MsgPack.ObjectPacker.UnpackDelegate(Unpacker));
	}
	
	public static MstMapEnemy instance {get; private set;}

	public List<Param> list = new List<Param>();

	/// <summary>
	/// Returns null when the id is absent. With ids 3, 7 and 12 in list, 7 yields list[1], while 8
	/// gives a negative index and so null.
	/// </summary>
	public Param Search(int id)
	{
		int index = list.BinarySearch(Param.SearchThunk(id));
		return (0 > index) ? null : list[index];
	}

	void OnEnable ()
	{
		// The most recently enabled asset becomes the one reached through instance.
		instance = this;
	}

	public static Param[] Decode (byte[] data)
	{
		var packer = new MsgPack.ObjectPacker();
		// Returns a new array and leaves list and instance untouched.
		return packer.Unpack<Param[]>(data);
	}

	static object Unpacker (MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader)
	{
		// Each record must be a MessagePack map, and anything else ends decoding with
		// FormatException.
		if (!reader.Read() || !reader.IsMap())
		{
			throw new FormatException();
		}

		Param result = new Param();
		// reader.Length counts key/value pairs, and each pair is read as a string key followed by
		// a typed value.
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
				case "groupId":
					result.groupId = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "expRate":
					result.expRate = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "position":
					result.position = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "positionOffsetZ":
					result.positionOffsetZ = MsgPack.ObjectPacker.ReadFloat(packer, reader);
					break;
				case "boss":
					result.boss = MsgPack.ObjectPacker.ReadBool(packer, reader);
					break;
				case "crystal":
					result.crystal = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "timePivot":
					// Enum fields arrive as plain integers and are cast straight to the enum type.
					result.timePivot = (TimePivot)MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "pivotThreshold":
					result.pivotThreshold = MsgPack.ObjectPacker.ReadFloat(packer, reader);
					break;
				case "pivotOption":
					result.pivotOption = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "waitTime":
					result.waitTime = MsgPack.ObjectPacker.ReadFloat(packer, reader);
					break;
				case "entryEffect":
					result.entryEffect = (EntryEffect)MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "approach":
					result.approach = MsgPack.ObjectPacker.ReadFloat(packer, reader);
					break;
				case "bluster":
					result.bluster = MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
				case "blusterTime":
					result.blusterTime = MsgPack.ObjectPacker.ReadFloat(packer, reader);
					break;
				case "partingShot":
					result.partingShot = MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
				case "partingShotTime":
					result.partingShotTime = MsgPack.ObjectPacker.ReadFloat(packer, reader);
					break;
				default:
					// The value of an unknown key is read as a string and dropped, so the reader
					// moves on to the next key.
					MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
			}
		}
		return result;
	}
};
