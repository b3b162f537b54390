/*
 * Keeps per-id AI behaviour rows in a ScriptableObject, using the same pattern as MstUnit. The
 * static constructor registers Unpacker for Param, Decode returns the unpacked rows without
 * storing them, and Search binary-searches list. OnEnable publishes the asset as instance, and
 * Search is only reliable once list holds rows sorted ascending by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MstUnitAi : ScriptableObject
{
	[Serializable]
	public class Param : IComparable<Param>
	{
		public int      id;
		public bool randomWalk;
		public float minRange;
		public float moveLength;
		public float stopTime;
		public float notMoveTime;
		public float notAttackTime;
		public float escapeLength;
		public float crossSpeed;
		public float crossLength;
		public bool ignoreEnemy;
		public TargetPriority targetPriority;
		public float rollingAi;
		public bool ignoreSkillTarget;
		public float skillProb;
		public HateType hateType1;
		public float hateThreshold1;
		public HateType hateType2;
		public float hateThreshold2;
		public HateAction hateAction;
		/// <summary>
		/// A single probe shared by all searches; each SearchThunk call overwrites its id before
		/// handing it back.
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

	static MstUnitAi()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), Unpacker);
	}

	static public MstUnitAi instance { get; private set; }

	public List<Param> list = new List<Param>();
	public Param Search(int id)
	{
		// A negative index means no row has this id. With ids [2, 5], Search(3) gets ~1 = -2 and
		// returns null.
		int index = list.BinarySearch(Param.SearchThunk(id));
		return 0 > index ? null : list[index];
	}

	void OnEnable()
	{
		// The most recently enabled MstUnitAi asset becomes instance; before any is enabled it
		// stays null.
		instance = this;
	}

	static public Param[] Decode(byte[] data)
	{
		var packer = new MsgPack.ObjectPacker();
		return packer.Unpack<Param[]>(data);
	}
	static object Unpacker(MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader)
	{
		// Throws FormatException unless the next value is a map, so a malformed row stops the
		// whole Decode.
		if (false == reader.Read() || false == reader.IsMap())
			throw new FormatException();

		var obj = new Param();
		for (uint map_len = reader.Length, i = 0; i < map_len; ++i){
			var tmp_key = MsgPack.ObjectPacker.ReadString(packer, reader);
			switch(tmp_key){
			case "id": obj.id = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			// randomWalk, ignoreEnemy and ignoreSkillTarget are read as booleans and stay false
			// when their key is absent.
			case "randomWalk": obj.randomWalk = MsgPack.ObjectPacker.ReadBool(packer, reader); break;
			case "minRange": obj.minRange = MsgPack.ObjectPacker.ReadFloat(packer, reader); break;
			case "moveLength": obj.moveLength = MsgPack.ObjectPacker.ReadFloat(packer, reader); break;
			case "stopTime": obj.stopTime = MsgPack.ObjectPacker.ReadFloat(packer, reader); break;
			case "notMoveTime": obj.notMoveTime = MsgPack.ObjectPacker.ReadFloat(packer, reader); break;
			case "notAttackTime": obj.notAttackTime = MsgPack.ObjectPacker.ReadFloat(packer, reader); break;
			case "escapeLength": obj.escapeLength = MsgPack.ObjectPacker.ReadFloat(packer, reader); break;
			case "crossSpeed": obj.crossSpeed = MsgPack.ObjectPacker.ReadFloat(packer, reader); break;
			case "crossLength": obj.crossLength = MsgPack.ObjectPacker.ReadFloat(packer, reader); break;
			case "ignoreEnemy": obj.ignoreEnemy = MsgPack.ObjectPacker.ReadBool(packer, reader); break;
			// The int is cast to the enum unchecked, so a number with no named member is still
			// stored.
			case "targetPriority": obj.targetPriority = (TargetPriority)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "rollingAi": obj.rollingAi = MsgPack.ObjectPacker.ReadFloat(packer, reader); break;
			case "ignoreSkillTarget": obj.ignoreSkillTarget = MsgPack.ObjectPacker.ReadBool(packer, reader); break;
			case "skillProb": obj.skillProb = MsgPack.ObjectPacker.ReadFloat(packer, reader); break;
			case "hateType1": obj.hateType1 = (HateType)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "hateThreshold1": obj.hateThreshold1 = MsgPack.ObjectPacker.ReadFloat(packer, reader); break;
			case "hateType2": obj.hateType2 = (HateType)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "hateThreshold2": obj.hateThreshold2 = MsgPack.ObjectPacker.ReadFloat(packer, reader); break;
			case "hateAction": obj.hateAction = (HateAction)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			// The value of an unknown key is consumed as a string, so the reader stays aligned on
			// the following key.
			default: MsgPack.ObjectPacker.ReadString(packer, reader); break;
			}
		}
		return obj;
	}
}
