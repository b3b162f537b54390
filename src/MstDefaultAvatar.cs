/*
 * Holds default avatar master rows in a ScriptableObject. The static constructor registers
 * Unpacker with MsgPack.ObjectPacker, so Decode can turn a byte array into Param records. Unpacker
 * sets only the fields whose keys appear in each map. Search locates a row by id with a binary
 * search, so list must be sorted by ascending id. OnEnable makes the enabled asset reachable as
 * instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MstDefaultAvatar : ScriptableObject
{
	[Serializable]
	public class Param:IComparable<Param>
	{
		public int			id;	// ID
		public int			bestMuchAvatarId;	// 最小アバターID
		public int			bestMuchWeaponId;	// 最小武器ID
		/// <summary>
		/// The five slots head, upper, downer, innerUpper and innerDowner are plain ints taken from
		/// keys of the same names.
		/// </summary>
		public int			head;	// ヘッド
		public int			upper;	// アッパー
		public int			downer;	// ダウナー
		public int			innerUpper;	// インナーアッパー
		public int			innerDowner;	// インナーダウナー

		// 比較用デリゲート
		public int CompareTo( Param other )
		{
		    // With ids 8 and 12 this returns -4, placing 8 ahead of 12.
		    return id - other.id;
		}
		
		// 検索用デリゲート
		public static	Param gSearchThunk = new Param();
		public static Param SearchThunk(int _id)
		{
		    // The probe is shared. Its id changes on every call and it is the same object each
		    // time.
		    gSearchThunk.id = _id;
		    return gSearchThunk;
		}
	}

    // データリスト
	public List<Param> list = new List<Param>();

    // デフォルトコンストラクタ
	public MstDefaultAvatar()
    {
	}

	// staticコンストラクタ
	static MstDefaultAvatar()
	{
		// MsgPackでのデシリアライズ時に呼ばれるデリゲートを登録
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param),Unpacker);
	}
	
	// staticプロパティ
	public static MstDefaultAvatar instance { get; private set; }

	// 検索
	public Param Search(int id)
    {
		// With ids [1,4,6] a search for 4 returns index 1.
		int res = list.BinarySearch( Param.SearchThunk(id) );
		// A search for 5 in [1,4,6] returns -3, so the method yields null.
		return ( 0 > res )? null : list[res];
	}

	// 有効化時
	void OnEnable()
	{
		// Only the last enabled asset is held in instance.
		instance = this;
	}
	
	// デコード
	public static Param[] Decode(byte[] data)
	{
		// A new packer is made for each call.
		var packer = new MsgPack.ObjectPacker();
		// Each map in the array becomes one Param. A non-map element makes Unpacker throw
		// FormatException.
		return packer.Unpack<Param[]>(data);
	}

	// デシリアライズ時に呼ばれる関数
	private static object Unpacker( MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader )
	{
		// マップをよんでいないならフォーマットエラー
		if( !reader.Read() || !reader.IsMap() ) throw new FormatException();
		// Every field starts at 0, so a missing key reads as 0.
		var param = new Param();

		// フィールド数の取得
		uint fieldNum = reader.Length;

		// フィールド数分繰り返し
		for( uint fieldCount=0 ; fieldCount < fieldNum ; ++fieldCount )
		{
			// フィールド名をStringで取得
		    var field = MsgPack.ObjectPacker.ReadString(packer,reader);
			// Key matching is exact and case-sensitive, since it is a C# string switch.
			switch(field)
			{
				default:
					// 不明なフィールドでもとりあえずStringで取得しておく(これをしないと不正なフォーマットになる
					MsgPack.ObjectPacker.ReadString(packer,reader);
					break;
				case	"id":
					// id is the key that CompareTo and Search use.
					param.id = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"bestMuchAvatarId":
					param.bestMuchAvatarId = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"bestMuchWeaponId":
					param.bestMuchWeaponId = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"head":
					param.head = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"upper":
					param.upper = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"downer":
					param.downer = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"innerUpper":
					param.innerUpper = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"innerDowner":
					param.innerDowner = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
			}
		}
		return param;
	}
}
