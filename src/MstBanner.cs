/*
 * Holds banner master rows in a ScriptableObject. Decode unpacks a MsgPack byte array into Param
 * records through the Unpacker registered in the static constructor. Search finds a row by id with
 * a binary search over list, which must be sorted by ascending id. OnEnable sets instance to the
 * enabled asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MstBanner : ScriptableObject
{
	[Serializable]
	public class Param:IComparable<Param>
	{
		public int			id;	// ID
		public string		name;	// バナー名称
		public string		detailUrl;	// 遷移先URL
		public string		bannerUrl;	// バナー画像URL
		/// <summary>
		/// Kept as an int exactly as read. Nothing here checks that it is 1 or 0.
		/// </summary>
		public int			valid;	// 有効(1:有効,0:無効)
		/// <summary>
		/// startAt and endAt stay as strings and are not parsed in this class.
		/// </summary>
		public string		startAt;	// 表示開始日
		public string		endAt;	// 表示終了日

		// 比較用デリゲート
		public int CompareTo( Param other )
		{
		    // Ids 5 and 2 give 3, so the row with id 2 sorts before the row with id 5.
		    return id - other.id;
		}
		
		// 検索用デリゲート
		public static	Param gSearchThunk = new Param();
		public static Param SearchThunk(int _id)
		{
		    // Each search reuses this single static probe and overwrites its id.
		    gSearchThunk.id = _id;
		    return gSearchThunk;
		}
	}

    // データリスト
	public List<Param> list = new List<Param>();

    // デフォルトコンストラクタ
	public MstBanner()
    {
	}

	// staticコンストラクタ
	static MstBanner()
	{
		// MsgPackでのデシリアライズ時に呼ばれるデリゲートを登録
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param),Unpacker);
	}
	
	// staticプロパティ
	public static MstBanner instance { get; private set; }

	// 検索
	public Param Search(int id)
    {
		int res = list.BinarySearch( Param.SearchThunk(id) );
		// Any negative index from BinarySearch means no match, so null is returned. With ids [1,2]
		// a search for 9 gives -3.
		return ( 0 > res )? null : list[res];
	}

	// 有効化時
	void OnEnable()
	{
		// Enabling another MstBanner asset replaces this reference.
		instance = this;
	}
	
	// デコード
	public static Param[] Decode(byte[] data)
	{
		var packer = new MsgPack.ObjectPacker();
		// Decode is static, so calling it first runs the static constructor, which registers
		// Unpacker for Param.
		return packer.Unpack<Param[]>(data);
	}

	// デシリアライズ時に呼ばれる関数
	private static object Unpacker( MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader )
	{
		// マップをよんでいないならフォーマットエラー
		if( !reader.Read() || !reader.IsMap() ) throw new FormatException();
		// Strings stay null when their key is absent from the map.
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
				case	"name":
					// The name, detailUrl, bannerUrl, startAt and endAt keys are all read as
					// strings.
					param.name = MsgPack.ObjectPacker.ReadString(packer,reader);
					break;
				case	"detailUrl":
					param.detailUrl = MsgPack.ObjectPacker.ReadString(packer,reader);
					break;
				case	"bannerUrl":
					param.bannerUrl = MsgPack.ObjectPacker.ReadString(packer,reader);
					break;
				case	"valid":
					param.valid = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"startAt":
					param.startAt = MsgPack.ObjectPacker.ReadString(packer,reader);
					break;
				case	"endAt":
					param.endAt = MsgPack.ObjectPacker.ReadString(packer,reader);
					break;
			}
		}
		return param;
	}
}
