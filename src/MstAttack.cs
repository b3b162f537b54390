/*
 * Holds attack master rows in a ScriptableObject. Decode turns a MsgPack byte array into Param
 * records, using the Unpacker that the static constructor registers for Param. Because Decode is
 * static, calling it runs that constructor first, so the delegate is in place before unpacking.
 * Search finds a row by id with List.BinarySearch, so list must be kept in ascending id order.
 * OnEnable publishes the enabled asset through instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MstAttack : ScriptableObject
{
	[Serializable]
	public class Param:IComparable<Param>
	{
		public int			id;	// ID
		public HitType		hitType;	// 命中タイプ
		public AttackType	attackType;	// 攻撃タイプ
		public int			attack;	// 攻撃力
		public int			knockback;	// ノックバック
		public int			knockbackZDir;	// ノックバックのZ方向
		public int			knockbackMove;	// ノックバック移動量
		public int			critical;	// クリティカル率
		public float		wait;	// 待機時間
		public int			angle;	// アングル

		// 比較用デリゲート
		public int CompareTo( Param other )
		{
		    // The sign gives ascending id order. For ids 3 and 7 this returns -4, so 3 sorts
		    // first, and BinarySearch relies on that order.
		    return id - other.id;
		}
		
		// 検索用デリゲート
		public static	Param gSearchThunk = new Param();
		public static Param SearchThunk(int _id)
		{
		    // Each call overwrites the id of one shared probe object and returns that same object,
		    // so a probe holds its id only until the next call.
		    gSearchThunk.id = _id;
		    return gSearchThunk;
		}
	}

    // データリスト
	public List<Param> list = new List<Param>();

    // デフォルトコンストラクタ
	public MstAttack()
    {
	}

	// staticコンストラクタ
	static MstAttack()
	{
		// MsgPackでのデシリアライズ時に呼ばれるデリゲートを登録
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param),Unpacker);
	}
	
	// staticプロパティ
	public static MstAttack instance { get; private set; }

	// 検索
	public Param Search(int id)
    {
		// With ids [1,3,5], a search for 5 returns index 2. A search for 4 returns the bitwise
		// complement -3, which the next line turns into null.
		int res = list.BinarySearch( Param.SearchThunk(id) );
		return ( 0 > res )? null : list[res];
	}

	// 有効化時
	void OnEnable()
	{
		// The asset enabled most recently becomes instance, replacing any earlier one.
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
		// A key missing from the map leaves its field at the default, for example 0 for id.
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
				case	"hitType":
					// The int is cast to the enum without a range check.
					param.hitType = (HitType)MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"attackType":
					param.attackType = (AttackType)MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"attack":
					param.attack = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"knockback":
					param.knockback = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"knockbackZDir":
					param.knockbackZDir = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"knockbackMove":
					param.knockbackMove = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"critical":
					param.critical = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"wait":
					param.wait = MsgPack.ObjectPacker.ReadFloat(packer,reader);
					break;
				case	"angle":
					param.angle = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
			}
		}
		return param;
	}
}
