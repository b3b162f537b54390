/*
 * Holds avatar master rows in a ScriptableObject and builds them from MsgPack data. The static
 * constructor registers Unpacker for Param, and the static Decode triggers that constructor before
 * it calls Unpack<Param[]>. Unpacker fills one Param per map by matching each key to a field.
 * Search then looks rows up by id with a binary search, so list must stay sorted by ascending id.
 * OnEnable exposes whichever asset was enabled last through instance, and callers use that
 * instance to reach list and Search.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MstAvatar : ScriptableObject
{
	[Serializable]
	public class Param:IComparable<Param>
	{
		public int			id;	// ID
		public int			avatarId;	// アバターID
		public int			seriesId;	// シリーズID
		/// <summary>
		/// Stored as read from the key "bestMuchAvatarId". Nothing here checks it against other
		/// rows.
		/// </summary>
		public int			bestMuchAvatarId;	// 最小アバターID
		public int			rarity;	// レアリティ
		public string		name;	// 名称
		public AvatarType	avatarType;	// アバタータイプ
		public ArmorType	armorType;	// 防具タイプ
		public GenderType	genderType;	// 性別タイプ
		public int			cost;	// コスト
		public int			defense;	// 防御
		public int			maxDefense;	// 最大防御
		public int			attack;	// 打撃力
		public int			meleeResist;	// 近距離耐性
		public int			rangeResist;	// 遠距離耐性
		public int			areaResist;	// 範囲攻撃耐性
		/// <summary>
		/// The five tag slots are filled separately from the "tag1" to "tag5" keys. A slot whose
		/// key is absent keeps the enum's zero value.
		/// </summary>
		public UnitTag		tag1;	// タグ1
		public UnitTag		tag2;	// タグ2
		public UnitTag		tag3;	// タグ3
		public UnitTag		tag4;	// タグ4
		public UnitTag		tag5;	// タグ5
		/// <summary>
		/// Each tagEffectN pairs with tagEffectPN of the same number. The two come from separate
		/// keys, so one can be present without the other.
		/// </summary>
		public UnitTag		tagEffect1;	// タグ1効果
		public int			tagEffectP1;	// タグ1効果値%
		public UnitTag		tagEffect2;	// タグ2効果
		public int			tagEffectP2;	// タグ2効果値%
		public UnitTag		tagEffect3;	// タグ3効果
		public int			tagEffectP3;	// タグ3効果値%
		public UnitTag		tagEffect4;	// タグ4効果
		public int			tagEffectP4;	// タグ4効果値%
		public UnitTag		tagEffect5;	// タグ5効果
		public int			tagEffectP5;	// タグ5効果値%
		/// <summary>
		/// The six terrain values, plain through air, are each read as plain ints from their own
		/// key, and no range is enforced here.
		/// </summary>
		public int			plain;	// 平野適正値%
		public int			wasteland;	// 荒野適正値%
		public int			desert;	// 砂漠適正値%
		public int			water;	// 水上適正値%
		public int			bush;	// 草原適正値%
		public int			air;	// 空中適正値%
		public int			sellingPrice;	// 売却時Gold
		/// <summary>
		/// Kept as an int. Unpacker copies any value through without limiting it to 1 or 0.
		/// </summary>
		public int			collection;	// 図鑑(1:表示,0:非表示)
		public int			dropEffect;	// 着地時エフェクト(1:する,0:しない)

		// 比較用デリゲート
		public int CompareTo( Param other )
		{
		    // Returns a negative value when this id is lower. For ids 10 and 4 it returns 6, which
		    // places 4 first in the order BinarySearch expects.
		    return id - other.id;
		}
		
		// 検索用デリゲート
		public static	Param gSearchThunk = new Param();
		public static Param SearchThunk(int _id)
		{
		    // The same static object is reused as the probe for every search, and its id is
		    // replaced on each call.
		    gSearchThunk.id = _id;
		    return gSearchThunk;
		}
	}

    // データリスト
	public List<Param> list = new List<Param>();

    // デフォルトコンストラクタ
	public MstAvatar()
    {
	}

	// staticコンストラクタ
	static MstAvatar()
	{
		// MsgPackでのデシリアライズ時に呼ばれるデリゲートを登録
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param),Unpacker);
	}
	
	// staticプロパティ
	public static MstAvatar instance { get; private set; }

	// 検索
	public Param Search(int id)
    {
		// BinarySearch compares the probe against rows through CompareTo. It gives the index of a
		// match, or a negative complement when no row has this id.
		int res = list.BinarySearch( Param.SearchThunk(id) );
		// A negative result means no row has this id, and the caller gets null. For example, with
		// ids [2,4] a search for 3 gives -2.
		return ( 0 > res )? null : list[res];
	}

	// 有効化時
	void OnEnable()
	{
		// Unity calls this when the asset is enabled, so instance is unset until then.
		instance = this;
	}
	
	// デコード
	public static Param[] Decode(byte[] data)
	{
		var packer = new MsgPack.ObjectPacker();
		// The array comes straight from the packer. It is not sorted or stored into list here.
		return packer.Unpack<Param[]>(data);
	}

	// デシリアライズ時に呼ばれる関数
	private static object Unpacker( MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader )
	{
		// マップをよんでいないならフォーマットエラー
		if( !reader.Read() || !reader.IsMap() ) throw new FormatException();
		// A fresh Param is made for every map, so rows share no state.
		var param = new Param();

		// フィールド数の取得
		uint fieldNum = reader.Length;

		// フィールド数分繰り返し
		for( uint fieldCount=0 ; fieldCount < fieldNum ; ++fieldCount )
		{
			// フィールド名をStringで取得
		    var field = MsgPack.ObjectPacker.ReadString(packer,reader);
			// Fields are assigned in whatever order the keys arrive, and a repeated key overwrites
			// the earlier value.
			switch(field)
			{
				// The value of an unrecognised key is still consumed, so the next iteration starts
				// at a key.
				default:
					// 不明なフィールドでもとりあえずStringで取得しておく(これをしないと不正なフォーマットになる
					MsgPack.ObjectPacker.ReadString(packer,reader);
					break;
				case	"id":
					param.id = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"avatarId":
					param.avatarId = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"seriesId":
					param.seriesId = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"bestMuchAvatarId":
					param.bestMuchAvatarId = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"rarity":
					param.rarity = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"name":
					// name is the only string field. It is read with ReadString where the others
					// use ReadInt.
					param.name = MsgPack.ObjectPacker.ReadString(packer,reader);
					break;
				case	"avatarType":
					// The avatarType, armorType and genderType values are cast from int without
					// checking that the enum defines them.
					param.avatarType = (AvatarType)MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"armorType":
					param.armorType = (ArmorType)MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"genderType":
					param.genderType = (GenderType)MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"cost":
					param.cost = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"defense":
					param.defense = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"maxDefense":
					param.maxDefense = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"attack":
					param.attack = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"meleeResist":
					param.meleeResist = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"rangeResist":
					param.rangeResist = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"areaResist":
					param.areaResist = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"tag1":
					// The tag values are cast to UnitTag directly, so any int the data holds is
					// kept.
					param.tag1 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"tag2":
					param.tag2 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"tag3":
					param.tag3 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"tag4":
					param.tag4 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"tag5":
					param.tag5 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"tagEffect1":
					param.tagEffect1 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"tagEffectP1":
					// The tagEffectP values are stored as whole numbers, as given in the data.
					param.tagEffectP1 = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"tagEffect2":
					param.tagEffect2 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"tagEffectP2":
					param.tagEffectP2 = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"tagEffect3":
					param.tagEffect3 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"tagEffectP3":
					param.tagEffectP3 = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"tagEffect4":
					param.tagEffect4 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"tagEffectP4":
					param.tagEffectP4 = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"tagEffect5":
					param.tagEffect5 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"tagEffectP5":
					param.tagEffectP5 = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"plain":
					param.plain = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"wasteland":
					param.wasteland = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"desert":
					param.desert = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"water":
					param.water = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"bush":
					param.bush = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"air":
					param.air = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"sellingPrice":
					param.sellingPrice = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"collection":
					// collection and dropEffect are read as ints and kept unchanged.
					param.collection = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
				case	"dropEffect":
					param.dropEffect = MsgPack.ObjectPacker.ReadInt(packer,reader);
					break;
			}
		}
		// The loop runs exactly as many times as the map header's Length. An empty map yields a
		// Param with every field at its default.
		return param;
	}
}
