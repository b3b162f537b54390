/*
 * Holds passive skill records in a Unity asset and decodes them from MessagePack maps. Names and
 * descriptions are read as strings, numeric settings as ints or floats, and target, filter, tag
 * and type as integers cast to enums. The static constructor registers Unpacker so Decode can
 * build Param arrays. OnEnable exposes the asset through instance. Search looks records up by id
 * with a binary search, which needs list ascending by id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MstPassiveSkill : ScriptableObject
{
	[Serializable]
	public class Param : IComparable<Param>
	{
		public int id;
		public string name;
		public string shortDescription;
		public string longDescription;
		public bool unitSkill;
		public float effectiveTime;
		public PassiveSkillTarget passiveSkillTarget;
		public PassiveSkillFilter passiveSkillFilter;
		public int filterCutoff;
		public UnitTag tagEffect1;
		public PassiveSkillType passiveSkillType;
		public float coefficient;
		public float constant;
		public int lv1OpRate;
		public int lvMaxOpRate;
		public int limBreakOpRate;
		public int effectId;
		
		/// <summary>
		/// Orders by ascending id, so id 30 against id 12 gives 18 and sorts after.
		/// </summary>
		public int CompareTo(Param other)
		{
			return id - other.id;
		}

		/// <summary>
		/// A single probe shared by every lookup, whose id is overwritten on each SearchThunk call.
		/// </summary>
		public static Param gSearchThunk = new Param();

		public static Param SearchThunk(int _id)
		{
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
	}

	/// <summary>
	/// Runs before any static member is first used, so the unpack delegate is in place before
	/// Decode unpacks Param values.
	/// </summary>
	static MstPassiveSkill ()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), new MsgPack.ObjectPacker.UnpackDelegate(Unpacker));
	}
	
	public static MstPassiveSkill instance {get; private set;}

	public List<Param> list = new List<Param>();

	public Param Search(int id)
	{
		int index = list.BinarySearch(Param.SearchThunk(id));
		// A non-negative index is a hit. A negative index means no record has this id, and null is
		// returned.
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
		// Each record must start with a MessagePack map, or FormatException is thrown.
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
				case "name":
					result.name = MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
				case "shortDescription":
					result.shortDescription = MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
				case "longDescription":
					result.longDescription = MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
				case "unitSkill":
					result.unitSkill = MsgPack.ObjectPacker.ReadBool(packer, reader);
					break;
				case "effectiveTime":
					result.effectiveTime = MsgPack.ObjectPacker.ReadFloat(packer, reader);
					break;
				case "passiveSkillTarget":
					// The four enum fields passiveSkillTarget, passiveSkillFilter, tagEffect1 and
					// passiveSkillType are each cast directly from the integer that was read.
					result.passiveSkillTarget = (PassiveSkillTarget)MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "passiveSkillFilter":
					result.passiveSkillFilter = (PassiveSkillFilter)MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "filterCutoff":
					result.filterCutoff = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "tagEffect1":
					result.tagEffect1 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "passiveSkillType":
					result.passiveSkillType = (PassiveSkillType)MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "coefficient":
					result.coefficient = MsgPack.ObjectPacker.ReadFloat(packer, reader);
					break;
				case "constant":
					result.constant = MsgPack.ObjectPacker.ReadFloat(packer, reader);
					break;
				case "lv1OpRate":
					result.lv1OpRate = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "lvMaxOpRate":
					result.lvMaxOpRate = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "limBreakOpRate":
					result.limBreakOpRate = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				case "effectId":
					result.effectId = MsgPack.ObjectPacker.ReadInt(packer, reader);
					break;
				default:
					// The value of an unknown key is read as a string and dropped before the next
					// key is read.
					MsgPack.ObjectPacker.ReadString(packer, reader);
					break;
			}
		}
		return result;
	}
};
