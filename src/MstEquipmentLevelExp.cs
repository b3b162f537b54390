/*
 * Holds equipment level experience master rows in a ScriptableObject. The static constructor
 * registers Unpacker for Param, and Decode uses it to turn MsgPack bytes into records. Search
 * finds a row by id with a binary search, so list must be sorted by id. OnEnable makes the enabled
 * asset available as instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MstEquipmentLevelExp : ScriptableObject
{
	[Serializable]
	public class Param:IComparable<Param>
	{
		public int			id;	// ID
		public int			level;	// 武具レベル
		/// <summary>
		/// All three values are ints read directly from their keys, with no limit applied.
		/// </summary>
		public int			exp;	// 累積経験値
		public int			decreaseCost;	// 売却時に返ってくるEXP量

		// 比較用デリゲート
		public int CompareTo( Param other )
		{
		    // Ids 4 and 6 give -2, putting 4 first.
		    return id - other.id;
		}
		
		// 検索用デリゲート
		public static	Param gSearchThunk = new Param();
		public static Param SearchThunk(int _id)
		{
		    // The single static probe is shared across all calls.
		    gSearchThunk.id = _id;
		    return gSearchThunk;
		}
	}

    // データリスト
	public List<Param> list = new List<Param>();

    // デフォルトコンストラクタ
	public MstEquipmentLevelExp()
    {
	}

	// staticコンストラクタ
	static MstEquipmentLevelExp()
	{
		// MsgPackでのデシリアライズ時に呼ばれるデリゲートを登録
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param),Unpacker);
	}
	
	// staticプロパティ
	public static MstEquipmentLevelExp instance { get; private set; }

	// 検索
	public Param Search(int id)
    {
		// With ids [10,20] a search for 20 returns index 1, and a search for 15 returns -2.
		int res = list.BinarySearch( Param.SearchThunk(id) );
		// A miss returns null.
		return ( 0 > res )? null : list[res];
	}

	// 有効化時
	void OnEnable()
	{
		// A later enabled asset replaces instance.
		instance = this;
	}
	
	// デコード
	public static Param[] Decode(byte[] data)
	{
		var packer = new MsgPack.ObjectPacker();
		return packer.Unpack<Param[]>(data);
	}

	// デシリアライズ時に呼ばれる関数
	private static object Unpacker( MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader )
	{
		// マップをよんでいないならフォーマットエラー
		if( !reader.Read() || !reader.IsMap() ) throw new FormatException();
		// A missing key leaves its field at 0.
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
				case	"level":
					param.level = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"exp":
					param.exp = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"decreaseCost":
					param.decreaseCost = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
			}
		}
		return param;
	}
}
