/*
 * Holds emotion master rows in a ScriptableObject. Decode unpacks MsgPack bytes into Param records
 * through Unpacker, which the static constructor registers for Param. Search finds a row by id
 * using BinarySearch, so list must be in ascending id order. OnEnable sets instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MstEmotion : ScriptableObject
{
	[Serializable]
	public class Param:IComparable<Param>
	{
		public int			id;	// ID
		public EmotionUsageType	emotionUsageType;	// エモーション項目
		public int			motionId;	// モーションID

		// 比較用デリゲート
		public int CompareTo( Param other )
		{
		    // This id difference gives the ascending order that Search depends on.
		    return id - other.id;
		}
		
		// 検索用デリゲート
		public static	Param gSearchThunk = new Param();
		public static Param SearchThunk(int _id)
		{
		    // The one static probe is overwritten on each call.
		    gSearchThunk.id = _id;
		    return gSearchThunk;
		}
	}

    // データリスト
	public List<Param> list = new List<Param>();

    // デフォルトコンストラクタ
	public MstEmotion()
    {
	}

	// staticコンストラクタ
	static MstEmotion()
	{
		// MsgPackでのデシリアライズ時に呼ばれるデリゲートを登録
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param),Unpacker);
	}
	
	// staticプロパティ
	public static MstEmotion instance { get; private set; }

	// 検索
	public Param Search(int id)
    {
		// With ids [2,5] a search for 5 gives index 1, and a search for 3 gives -2.
		int res = list.BinarySearch( Param.SearchThunk(id) );
		// A negative result becomes null.
		return ( 0 > res )? null : list[res];
	}

	// 有効化時
	void OnEnable()
	{
		// A later enabled asset overwrites instance.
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
		// Fields not present in the map stay 0.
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
				case	"emotionUsageType":
					// The int is cast to EmotionUsageType without a range check.
					param.emotionUsageType = (EmotionUsageType)MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"motionId":
					param.motionId = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
			}
		}
		return param;
	}
}
