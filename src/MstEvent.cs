/*
 * Holds event rows decoded from MessagePack and found by id. Calling the static Decode first runs
 * the static constructor, which registers Unpacker for Param, so each map in the packed array is
 * read into a Param by key. Search binary-searches list with one shared probe row, so list must be
 * sorted by ascending id. OnEnable makes the latest enabled asset the static instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MsgPack;

public class MstEvent : ScriptableObject
{
	[Serializable]
	public class Param : IComparable<Param>
	{
		//ユニークID
		public int id;
		public string name;
		public string details;
		public string endcredits;
		//開催中バナー
		public string openBanner;
		//閉じてるの
		public string closedBanner;
		//報酬受け取りバナー
		public string rewardBanner;
		//0：無印  1：高難易度云々の追加
		public int eventType;
		//この設定がなかった場合はWorld１扱い
		public int mstWorldId;
		//対象のレイドイベントマスタ
		public int mstRaidEventId;
		//公開中のイベントかどうか
		public int valid;
		/// <summary>
		/// startAt, endAt and expiresAt stay as raw strings, and nothing here parses them.
		/// </summary>
		public string startAt;
		public string endAt;
		//終了後から隠すまでの時間
		public string expiresAt;
		//緊急告知URL
		public string openSignUrl;
		//緊急告知URL
		public string closedSignUrl;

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
	
	public List<Param> list = new List<Param>();

	/// <summary>
	/// Set only in OnEnable, so it stays null until an asset is enabled and then points to the last
	/// one enabled.
	/// </summary>
	public static MstEvent instance { get; private set; }

	public Param Search(int id)
	{
		// With duplicate ids, BinarySearch may return any one of them.
		var i = this.list.BinarySearch(Param.SearchThunk(id));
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

	static MstEvent()
	{
		ObjectPacker.AddUnpackDelegate(typeof(Param), Unpacker);
	}

	static private object Unpacker(ObjectPacker packer, MsgPackReader reader)
	{
		// Each row must be a MessagePack map, and any other value throws FormatException.
		if (!reader.Read() || !reader.IsMap())
			throw new System.FormatException();

		var result = new Param();
		// Length is taken once, as the entry count, before the loop reads each key and its value.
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
			case "details": result.details = ObjectPacker.ReadString(packer, reader);
				break;
			case "endcredits": result.endcredits = ObjectPacker.ReadString(packer, reader);
				break;
			case "openBanner": result.openBanner = ObjectPacker.ReadString(packer, reader);
				break;
			case "closedBanner": result.closedBanner = ObjectPacker.ReadString(packer, reader);
				break;
			case "rewardBanner": result.rewardBanner = ObjectPacker.ReadString(packer, reader);
				break;
			case "eventType": result.eventType = ObjectPacker.ReadInt(packer, reader);
				break;
			case "mstWorldId": result.mstWorldId = ObjectPacker.ReadInt(packer, reader);
				break;
			case "mstRaidEventId": result.mstRaidEventId = ObjectPacker.ReadInt(packer, reader);
				break;
			case "valid": result.valid = ObjectPacker.ReadInt(packer, reader);
				break;
			case "startAt": result.startAt = ObjectPacker.ReadString(packer, reader);
				break;
			case "endAt": result.endAt = ObjectPacker.ReadString(packer, reader);
				break;
			case "expiresAt": result.expiresAt = ObjectPacker.ReadString(packer, reader);
				break;
			case "openSignUrl": result.openSignUrl = ObjectPacker.ReadString(packer, reader);
				break;
			case "closedSignUrl": result.closedSignUrl = ObjectPacker.ReadString(packer, reader);
				break;
			// The value under an unknown key is read as a string and dropped. Keys absent from the
			// map leave their field at 0 or null.
			default:
				ObjectPacker.ReadString(packer, reader);
				break;
			}
		}
		
		return result;
	}
}
