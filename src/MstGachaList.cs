/*
 * Decodes the gacha list table from MessagePack and finds an entry by id. Each packed map becomes
 * a Param whose fields are filled by key: series ids, cost settings, schedule strings, banner URLs
 * and gauge limits. The static constructor registers Unpacker with ObjectPacker before Decode
 * runs. Search relies on list being sorted by ascending id, and OnEnable exposes the enabled asset
 * as instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MsgPack;

public class MstGachaList : ScriptableObject
{
	[Serializable]
	public class Param : IComparable<Param>
	{
		//ユニークID
		public int id;
		//並び順
		public int sort;
		//積み上がるゲージのマスタ
		public int mstGachaGaugeId;
		public string name;
		//このガチャが扱うガチャシリーズマスタ（＝対象ガチャのくじ番、種類によって抽選対象となるキャラと数が変わる）
		public int mstGachaSeriesId;
		//・extraの時　特定の確率で別の当りを狙う為の設定
		//・normalの時　確定枠の除外設定
		public int subMstGachaSeriesId;
		//0：通常ガチャ（レアくじ設定あり） ；1：プレミアム ；2：キャラ確定くじガチャ ；3：体験用 ;4 :イベント
		public int gachaType;
		//ガチャ表示出し分けフラグ
		public int visibilityRate;
		//消費タイプ{0:オセロカード} {1:アイテム} {2:カーヴァ} {10:無料}
		public int useType;
		//アイテム消費の際の対象アイテムID
		public int targetMstItemId;
		//急ぎ度低、消費アイテム数変動型ガチャ用、今回は使用しない
		public int useCount;
		//何連が可能か{1:１連のみ} {10:１連と１０連}
		public int numberOfTimes;
		//レアキャラの上限数{1：レアが出たら終了 ２：０には近づく}
		public int specialCountMax;
		//対象となるレアキャラの中身
		public int specialMstGachaSeriesId;
		//特殊ガチャ頻度上昇の効果　USer.rareFlg
		public int rareFlg;
		//特殊ガチャ頻度上昇の際　対象となる特殊ガチャ排出単位
		public int rareMstGachaSeriesId;
		//前提ガチャ設定
		public int requireGachaId;
		//起動時に最優先表示されるガチャの設定
		public int priorityGachaId;
		//一日一回ガチャ
		public int dailyFlg;
		//初回のみ
		public int firstLimitTime;
		//初回ボーナス
		public int firstFlg;
		public string startAt;
		public string endAt;
		//リスト画像のURL
		public string imgUrl;
		public string detailUrl;
		//バナー画像のURL
		public string bannerUrl;
		//バナー表示対象ガチャ0：非表示1：表示
		public int bannerVisible;
		//詳細テキスト
		public string discription;
		//ゲージの有無
		public int gaugeValid;
		//確定枠のガチャシリーズ番号
		public int gaugeMstGachaSeriesId;
		//ゲージ増加値の最小値
		public int gaugePresentPointMin;
		//ゲージ増加値の最大値
		public int gaugePresentPointMax;
		//ゲージの最大値
		public int gaugePointMax;
		//ボーナのキャラマスタ
		public int mstGachaBonusId;
		//非表示の場合-1
		public int valid;

		public static Param gSearchThunk = new Param();
		public int CompareTo(Param other)
		{
			// Subtracting ids gives the order: 10 against 2 gives 8, so id 10 sorts after id 2.
			return this.id - other.id;
		}
		public static Param SearchThunk(int _id)
		{
			// Each call rewrites the shared probe's id, so a probe held from an earlier call
			// changes too.
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
	}
	
	/// <summary>
	/// Must stay sorted by ascending id for Search, and nothing here sorts it.
	/// </summary>
	public List<Param> list = new List<Param>();

	/// <summary>
	/// Holds the asset most recently enabled, and is null until one is.
	/// </summary>
	public static MstGachaList instance { get; private set; }

	public Param Search(int id)
	{
		var i = this.list.BinarySearch(Param.SearchThunk(id));
		// A found index returns that row, and a negative one, meaning no match, returns null.
		return (0 > i)? null : list[i];
	}

	private void OnEnable()
	{
		instance = this;
	}

	public static Param[] Decode(byte[] data)
	{
		// A new packer is made for each call, and the Param delegate is already registered by the
		// static constructor.
		var packer = new ObjectPacker();
		return packer.Unpack<Param[]>(data);
	}

	static MstGachaList()
	{
		// Registering here ties Param to Unpacker, so arrays of Param decode through it.
		ObjectPacker.AddUnpackDelegate(typeof(Param), Unpacker);
	}

	static private object Unpacker(ObjectPacker packer, MsgPackReader reader)
	{
		// The row must begin with a map, or else FormatException stops the decode.
		if (!reader.Read() || !reader.IsMap())
			throw new System.FormatException();

		var result = new Param();
		// Length is the map's entry count, and each pass reads one key and then its value.
		var length = reader.Length;
		for (uint i = 0; i < length; ++i)
		{
			var key = ObjectPacker.ReadString(packer, reader);
			switch (key)
			{
			case "id": result.id = ObjectPacker.ReadInt(packer, reader);
				break;
			case "sort": result.sort = ObjectPacker.ReadInt(packer, reader);
				break;
			case "mstGachaGaugeId": result.mstGachaGaugeId = ObjectPacker.ReadInt(packer, reader);
				break;
			case "name": result.name = ObjectPacker.ReadString(packer, reader);
				break;
			case "mstGachaSeriesId": result.mstGachaSeriesId = ObjectPacker.ReadInt(packer, reader);
				break;
			case "subMstGachaSeriesId": result.subMstGachaSeriesId = ObjectPacker.ReadInt(packer, reader);
				break;
			// gachaType and the other coded numbers are copied as raw ints, with no range check.
			case "gachaType": result.gachaType = ObjectPacker.ReadInt(packer, reader);
				break;
			case "visibilityRate": result.visibilityRate = ObjectPacker.ReadInt(packer, reader);
				break;
			case "useType": result.useType = ObjectPacker.ReadInt(packer, reader);
				break;
			case "targetMstItemId": result.targetMstItemId = ObjectPacker.ReadInt(packer, reader);
				break;
			case "useCount": result.useCount = ObjectPacker.ReadInt(packer, reader);
				break;
			case "numberOfTimes": result.numberOfTimes = ObjectPacker.ReadInt(packer, reader);
				break;
			case "specialCountMax": result.specialCountMax = ObjectPacker.ReadInt(packer, reader);
				break;
			case "specialMstGachaSeriesId": result.specialMstGachaSeriesId = ObjectPacker.ReadInt(packer, reader);
				break;
			case "rareFlg": result.rareFlg = ObjectPacker.ReadInt(packer, reader);
				break;
			case "rareMstGachaSeriesId": result.rareMstGachaSeriesId = ObjectPacker.ReadInt(packer, reader);
				break;
			case "requireGachaId": result.requireGachaId = ObjectPacker.ReadInt(packer, reader);
				break;
			case "priorityGachaId": result.priorityGachaId = ObjectPacker.ReadInt(packer, reader);
				break;
			case "dailyFlg": result.dailyFlg = ObjectPacker.ReadInt(packer, reader);
				break;
			case "firstLimitTime": result.firstLimitTime = ObjectPacker.ReadInt(packer, reader);
				break;
			case "firstFlg": result.firstFlg = ObjectPacker.ReadInt(packer, reader);
				break;
			// The times and URLs below are read as strings, exactly as sent.
			case "startAt": result.startAt = ObjectPacker.ReadString(packer, reader);
				break;
			case "endAt": result.endAt = ObjectPacker.ReadString(packer, reader);
				break;
			case "imgUrl": result.imgUrl = ObjectPacker.ReadString(packer, reader);
				break;
			case "detailUrl": result.detailUrl = ObjectPacker.ReadString(packer, reader);
				break;
			case "bannerUrl": result.bannerUrl = ObjectPacker.ReadString(packer, reader);
				break;
			case "bannerVisible": result.bannerVisible = ObjectPacker.ReadInt(packer, reader);
				break;
			case "discription": result.discription = ObjectPacker.ReadString(packer, reader);
				break;
			case "gaugeValid": result.gaugeValid = ObjectPacker.ReadInt(packer, reader);
				break;
			case "gaugeMstGachaSeriesId": result.gaugeMstGachaSeriesId = ObjectPacker.ReadInt(packer, reader);
				break;
			case "gaugePresentPointMin": result.gaugePresentPointMin = ObjectPacker.ReadInt(packer, reader);
				break;
			case "gaugePresentPointMax": result.gaugePresentPointMax = ObjectPacker.ReadInt(packer, reader);
				break;
			case "gaugePointMax": result.gaugePointMax = ObjectPacker.ReadInt(packer, reader);
				break;
			case "mstGachaBonusId": result.mstGachaBonusId = ObjectPacker.ReadInt(packer, reader);
				break;
			case "valid": result.valid = ObjectPacker.ReadInt(packer, reader);
				break;
			// The value under an unrecognized key is read with ReadString and discarded.
			default:
				ObjectPacker.ReadString(packer, reader);
				break;
			}
		}
		
		// Keys missing from the map leave their fields at 0 or null, so a missing valid stays 0
		// rather than -1.
		return result;
	}
}
