/*
 * Holds equipment level master rows in a ScriptableObject. Decode turns MsgPack bytes into Param
 * records through the Unpacker that the static constructor registers. Search finds a row by id
 * with a binary search over list, which must be sorted ascending by id. OnEnable publishes the
 * asset as instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MstEquipmentLevel : ScriptableObject
{
	[Serializable]
	public class Param:IComparable<Param>
	{
		public int			id;	// ID
		public int			rarity;	// レアリティ
		public int			maxLevel;	// 最大レベル
		public int			limitBreak;	// 限界突破回数
		/// <summary>
		/// baseExp and coefficient are stored as read. This class does not combine them.
		/// </summary>
		public int			baseExp;	// 基準EXP
		public int			coefficient;	// 係数
		public int			addAdditionalLevel;	// 限界突破時の追加最大レベル

		// 比較用デリゲート
		public int CompareTo( Param other )
		{
		    // Ids 9 and 3 give 6, so the row with id 3 sorts first.
		    return id - other.id;
		}
		
		// 検索用デリゲート
		public static	Param gSearchThunk = new Param();
		public static Param SearchThunk(int _id)
		{
		    // Each call reuses the one static probe and resets its id.
		    gSearchThunk.id = _id;
		    return gSearchThunk;
		}
	}

    // データリスト
	public List<Param> list = new List<Param>();

    // デフォルトコンストラクタ
	public MstEquipmentLevel()
    {
	}

	// staticコンストラクタ
	static MstEquipmentLevel()
	{
		// MsgPackでのデシリアライズ時に呼ばれるデリゲートを登録
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param),Unpacker);
	}
	
	// staticプロパティ
	public static MstEquipmentLevel instance { get; private set; }

	// 検索
	public Param Search(int id)
    {
		// With ids [1,2,3] a search for 3 returns index 2. A search for 4 returns -4, which
		// becomes null below.
		int res = list.BinarySearch( Param.SearchThunk(id) );
		// A negative index means no row has the id.
		return ( 0 > res )? null : list[res];
	}

	// 有効化時
	void OnEnable()
	{
		// The last asset enabled is the one held in instance.
		instance = this;
	}
	
	// デコード
	public static Param[] Decode(byte[] data)
	{
		var packer = new MsgPack.ObjectPacker();
		// Calling this static method runs the static constructor first, so Unpacker is registered
		// before use.
		return packer.Unpack<Param[]>(data);
	}

	// デシリアライズ時に呼ばれる関数
	private static object Unpacker( MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader )
	{
		// マップをよんでいないならフォーマットエラー
		if( !reader.Read() || !reader.IsMap() ) throw new FormatException();
		// Keys missing from the map leave their field at 0.
		var param = new Param();

		// フィールド数の取得
		uint fieldNum = reader.Length;

		// フィールド数分繰り返し
		for( uint fieldCount=0 ; fieldCount < fieldNum ; ++fieldCount )
		{
			// フィールド名をStringで取得
		    var field = MsgPack.ObjectPacker.ReadString(packer,reader);
			switch(field)
			{
				default:
					// 不明なフィールドでもとりあえずStringで取得しておく(これをしないと不正なフォーマットになる
					MsgPack.ObjectPacker.ReadString(packer,reader);
					break;
				case	"id":
					param.id = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"rarity":
					param.rarity = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"maxLevel":
					param.maxLevel = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"limitBreak":
					param.limitBreak = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"baseExp":
					param.baseExp = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"coefficient":
					param.coefficient = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"addAdditionalLevel":
					param.addAdditionalLevel = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
			}
		}
		return param;
	}
}
