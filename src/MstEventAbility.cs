/*
 * Decodes MessagePack maps into rows that tie an event id, a type and a target id to a point
 * bonus, and finds rows by id. The static constructor registers Unpacker before Decode runs, and
 * Search needs list sorted by ascending id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MsgPack;

public class MstEventAbility : ScriptableObject
{
	[Serializable]
	public class Param : IComparable<Param>
	{
		//ユニークID
		public int id;
		public int mstEventId;
		//1：属性(0～？), 2: ステージのタイプ(1,2,3)
		public EventAbilityType type;
		//対象となるタイプのID
		public int targetId;
		public int pointBonus;


		public static Param gSearchThunk = new Param();
		public int CompareTo(Param other)
		{
			// Negative when this id is lower, zero when the ids are equal.
			return this.id - other.id;
		}
		public static Param SearchThunk(int _id)
		{
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
	}
	
	public List<Param> list = new List<Param>();

	public static MstEventAbility instance { get; private set; }

	public Param Search(int id)
	{
		var i = this.list.BinarySearch(Param.SearchThunk(id));
		return (0 > i)? null : list[i];
	}

	private void OnEnable()
	{
		// Each enabled asset replaces the previous one as instance.
		instance = this;
	}

	public static Param[] Decode(byte[] data)
	{
		var packer = new ObjectPacker();
		return packer.Unpack<Param[]>(data);
	}

	static MstEventAbility()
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
			case "mstEventId": result.mstEventId = ObjectPacker.ReadInt(packer, reader);
				break;
			// The int is cast without a range check, so a value with no named EventAbilityType
			// member is kept as its raw number.
			case "type": result.type = (EventAbilityType)ObjectPacker.ReadInt(packer, reader);
				break;
			case "targetId": result.targetId = ObjectPacker.ReadInt(packer, reader);
				break;
			case "pointBonus": result.pointBonus = ObjectPacker.ReadInt(packer, reader);
				break;
			default:
				ObjectPacker.ReadString(packer, reader);
				break;
			}
		}
		
		return result;
	}
}
