/*
 * Decodes MessagePack maps into rows of per-terrain integers, rewards and a required stage, read
 * by key, and finds rows by id. Decode creates a fresh ObjectPacker on each call. The Param
 * delegate it needs is registered in the static constructor, which runs before Decode's body.
 * Search binary-searches list with a shared probe, so list must first be sorted by ascending id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MsgPack;

public class MstExpedition : ScriptableObject
{
	[Serializable]
	public class Param : IComparable<Param>
	{
		//ユニークID
		public int id;
		public string name;
		/// <summary>
		/// Kept as a string, and no parsing happens here.
		/// </summary>
		public string time;
		public string description;
		public int totalHp;
		//平地
		public int plain;
		//荒地
		public int wasteland;
		//砂漠
		public int desert;
		//水上
		public int water;
		//茂み
		public int bush;
		//宙
		public int air;
		public int mstExpeditionRewardGroupId;
		public int exp;
		//gold報酬
		public int gold;
		//挑戦可能なステージ
		public int requireStage;

		public static Param gSearchThunk = new Param();
		public int CompareTo(Param other)
		{
			return this.id - other.id;
		}
		public static Param SearchThunk(int _id)
		{
			// Search passes this probe to BinarySearch, which compares list rows against it by id
			// only.
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
	}
	
	public List<Param> list = new List<Param>();

	public static MstExpedition instance { get; private set; }

	public Param Search(int id)
	{
		var i = this.list.BinarySearch(Param.SearchThunk(id));
		// In a list with ids 4 and 6, searching for 5 returns the complement of 1, which is -2, so
		// the result is null.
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

	static MstExpedition()
	{
		ObjectPacker.AddUnpackDelegate(typeof(Param), Unpacker);
	}

	static private object Unpacker(ObjectPacker packer, MsgPackReader reader)
	{
		// Read advances to the row's value, and either a false result or a non-map throws
		// FormatException.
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
			case "name": result.name = ObjectPacker.ReadString(packer, reader);
				break;
			case "time": result.time = ObjectPacker.ReadString(packer, reader);
				break;
			case "description": result.description = ObjectPacker.ReadString(packer, reader);
				break;
			case "totalHp": result.totalHp = ObjectPacker.ReadInt(packer, reader);
				break;
			case "plain": result.plain = ObjectPacker.ReadInt(packer, reader);
				break;
			case "wasteland": result.wasteland = ObjectPacker.ReadInt(packer, reader);
				break;
			case "desert": result.desert = ObjectPacker.ReadInt(packer, reader);
				break;
			case "water": result.water = ObjectPacker.ReadInt(packer, reader);
				break;
			case "bush": result.bush = ObjectPacker.ReadInt(packer, reader);
				break;
			case "air": result.air = ObjectPacker.ReadInt(packer, reader);
				break;
			case "mstExpeditionRewardGroupId": result.mstExpeditionRewardGroupId = ObjectPacker.ReadInt(packer, reader);
				break;
			case "exp": result.exp = ObjectPacker.ReadInt(packer, reader);
				break;
			case "gold": result.gold = ObjectPacker.ReadInt(packer, reader);
				break;
			case "requireStage": result.requireStage = ObjectPacker.ReadInt(packer, reader);
				break;
			// A value under an unknown key is read as a string and discarded.
			default:
				ObjectPacker.ReadString(packer, reader);
				break;
			}
		}
		
		return result;
	}
}
