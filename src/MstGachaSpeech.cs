/*
 * Decodes MessagePack maps into rows that pair a scene, a draw count, a rare range and optional
 * unit, whole and head ids with a voice id and text, and finds rows by id. The static constructor
 * registers Unpacker before Decode unpacks, and Search needs list sorted by ascending id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MsgPack;

public class MstGachaSpeech : ScriptableObject
{
	[Serializable]
	public class Param : IComparable<Param>
	{
		//ユニークID
		public int id;
		public int scene;
		//現状の引いた回数
		public int numberOfTimes;
		/// <summary>
		/// rareMin and rareMax are stored as sent, and nothing here checks that min does not exceed
		/// max.
		/// </summary>
		public int rareMin;
		public int rareMax;
		//指定キャラの発言であれば対象のキャラをいれる:指定なしは－１
		public int mstUnitId;
		//指定キャラの発言であれば対象の着せ替えをいれる:指定なしは－１
		public int mstWholeId;
		//指定キャラの発言であれば対象の髪型をいれる:指定なしは－１
		public int mstHeadId;
		//発生させる音声のId
		public string voiceId;
		//セリフ
		public string text;

		public static Param gSearchThunk = new Param();
		public int CompareTo(Param other)
		{
			return this.id - other.id;
		}
		public static Param SearchThunk(int _id)
		{
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
	}
	/// <summary>
	/// Must be sorted by ascending id, as the binary search in Search requires.
	/// </summary>
	public List<Param> list = new List<Param>();

	public static MstGachaSpeech instance { get; private set; }
	public Param Search(int id)
	{
		var i = this.list.BinarySearch(Param.SearchThunk(id));
		return (0 > i)? null : list[i];
	}

	/// <summary>
	/// Whichever asset is enabled last becomes instance.
	/// </summary>
	void OnEnable()
	{
		instance = this;
	}

	public static Param[] Decode(byte[] data)
	{
		var packer = new ObjectPacker();
		return packer.Unpack<Param[]>(data);
	}

	static MstGachaSpeech()
	{
		ObjectPacker.AddUnpackDelegate(typeof(Param), Unpacker);
	}

	static private object Unpacker(ObjectPacker packer, MsgPackReader reader)
	{
		if (!reader.Read() || !reader.IsMap())
			throw new System.FormatException();

		var result = new Param();
		var length = reader.Length;
		// Each of the length entries is a key followed by its value.
		for (uint i = 0; i < length; ++i)
		{
			var key = ObjectPacker.ReadString(packer, reader);
			switch (key)
			{
			case "id": result.id = ObjectPacker.ReadInt(packer, reader);
				break;
			case "scene": result.scene = ObjectPacker.ReadInt(packer, reader);
				break;
			case "numberOfTimes": result.numberOfTimes = ObjectPacker.ReadInt(packer, reader);
				break;
			case "rareMin": result.rareMin = ObjectPacker.ReadInt(packer, reader);
				break;
			case "rareMax": result.rareMax = ObjectPacker.ReadInt(packer, reader);
				break;
			// A missing mstUnitId, mstWholeId or mstHeadId stays 0, not the -1 that the field
			// comments use for no target.
			case "mstUnitId": result.mstUnitId = ObjectPacker.ReadInt(packer, reader);
				break;
			case "mstWholeId": result.mstWholeId = ObjectPacker.ReadInt(packer, reader);
				break;
			case "mstHeadId": result.mstHeadId = ObjectPacker.ReadInt(packer, reader);
				break;
			case "voiceId": result.voiceId = ObjectPacker.ReadString(packer, reader);
				break;
			case "text": result.text = ObjectPacker.ReadString(packer, reader);
				break;
			default:
				ObjectPacker.ReadString(packer, reader);
				break;
			}
		}
		
		return result;
	}
}
