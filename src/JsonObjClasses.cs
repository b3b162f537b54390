/*
 * Models JSON records exchanged with a server: friend and profile data, quest progress, treasure
 * and mimic drops, rewards, gacha entries, presents, items, bulletin posts, raid and mission data,
 * and login bonuses. Each class keeps public fields and a WriteObject method that emits one JSON
 * object through a LitJson JsonWriter, writing a property name and then its value, with keys
 * written as string literals. Nested objects are written by calling their own WriteObject, arrays
 * are wrapped in array start and end calls, and absent nested values become JSON null. The classes
 * with an id that implement IComparable order by id alone through JsonRpc.Compare. Each of those
 * classes also keeps one static gSearchThunk instance that SearchThunk rewrites in place, so all
 * callers share that object.
 */
using System;
using LitJson;

#pragma warning disable 414, 1591

/** 友情コード情報 */
[System.Serializable]
public class FriendSelf : IComparable<FriendSelf>
{
	/// <summary>
	/// Comparison key for CompareTo, and the only field SearchThunk changes on the shared instance.
	/// </summary>
	public long id;
	public string name;
	public string comment;
	public int level;
	public int exp;
	public int active_point;
	/// <summary>
	/// Nested object written through FriendUnit's own WriteObject, or as JSON null when it is not
	/// set.
	/// </summary>
	public FriendUnit leader_unit;
	public string entry_words;
	public string skill_words;
	public string help_words;
	public string death_words;
	public int past_ranking;
	public int friend_count;
	public int friend_max;
	/// <summary>
	/// Kept as a raw string and written back unchanged; this class neither parses it nor checks its
	/// format.
	/// </summary>
	public string logged_in_at;
	public string code;
	public int quest_normal;
	public int quest_hard;
	public int quest_veryhard;
	public int mission;
	public int collection_unit;
	public int event_ranking;
	/**
	 * 空のデータ.
	 */
	public FriendSelf()
	{
	}
	/** ゲット */
	public static FriendSelf gSearchThunk = new FriendSelf();
	/** 比較 */
	public int CompareTo( FriendSelf other )
	{
		// Ordering rests on id alone, because no other field is passed to the comparison, so two
		// records that differ only in name or level sort by id.
		return JsonRpc.Compare( id, other.id );
	}
	/** idで取得 */
	public static FriendSelf SearchThunk(long _id)
	{
		// Mutates the one static instance shared by every caller instead of allocating a new one.
		// Example: var a = SearchThunk(42); SearchThunk(7); now a.id reads 7, because a and the
		// second result are the same object, so a result must be used before the next call.
		gSearchThunk.id = _id;
		return gSearchThunk;
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		// Opens the JSON object; each WritePropertyName below must be followed by exactly one
		// value before the next name, and WriteObjectEnd closes the object, so a new field needs
		// both calls added together.
		writer.WriteObjectStart();
		writer.WritePropertyName("id");
		writer.Write( id );
		writer.WritePropertyName("name");
		writer.Write( name );
		writer.WritePropertyName("comment");
		writer.Write( comment );
		writer.WritePropertyName("level");
		writer.Write( level );
		writer.WritePropertyName("exp");
		writer.Write( exp );
		writer.WritePropertyName("active_point");
		writer.Write( active_point );
		writer.WritePropertyName("leader_unit");
		// A null reference cannot call WriteObject, so the else branch writes JSON null; either
		// way the property name written just before gets its one value, e.g. "leader_unit":null.
		if (leader_unit != null)
		{
			leader_unit.WriteObject(writer);
		}else{
			// Casting null to string picks the string overload, which LitJson emits as the literal
			// null.
			writer.Write((string)null);
		}
		writer.WritePropertyName("entry_words");
		writer.Write( entry_words );
		writer.WritePropertyName("skill_words");
		writer.Write( skill_words );
		writer.WritePropertyName("help_words");
		writer.Write( help_words );
		writer.WritePropertyName("death_words");
		writer.Write( death_words );
		writer.WritePropertyName("past_ranking");
		writer.Write( past_ranking );
		writer.WritePropertyName("friend_count");
		writer.Write( friend_count );
		writer.WritePropertyName("friend_max");
		writer.Write( friend_max );
		writer.WritePropertyName("logged_in_at");
		writer.Write( logged_in_at );
		writer.WritePropertyName("code");
		writer.Write( code );
		writer.WritePropertyName("quest_normal");
		writer.Write( quest_normal );
		writer.WritePropertyName("quest_hard");
		writer.Write( quest_hard );
		writer.WritePropertyName("quest_veryhard");
		writer.Write( quest_veryhard );
		writer.WritePropertyName("mission");
		writer.Write( mission );
		writer.WritePropertyName("collection_unit");
		writer.Write( collection_unit );
		writer.WritePropertyName("event_ranking");
		writer.Write( event_ranking );
		writer.WriteObjectEnd();
	}
}

/** クエストの進捗 */
[System.Serializable]
public class Quest : IComparable<Quest>
{
	/// <summary>
	/// Comparison key; SearchThunk changes only this field on the shared gSearchThunk.
	/// </summary>
	public long id;
	public int mst_id;
	public int event_flag;
	/// <summary>
	/// The three difficulty states are written by calling their WriteObject directly, so each needs
	/// a value when a Quest is serialized.
	/// </summary>
	public StageStatus normal_status;
	public StageStatus hard_status;
	public StageStatus veryhard_status;
	public bool cleared;
	public int stage_signal;
	public string last_start_at;
	public string restart_at;
	/**
	 * 空のデータ.
	 */
	public Quest()
	{
	}
	/** ゲット */
	public static Quest gSearchThunk = new Quest();
	/** 比較 */
	public int CompareTo( Quest other )
	{
		// Same id-only ordering as the other comparable records in this file, here on a long key.
		return JsonRpc.Compare( id, other.id );
	}
	/** idで取得 */
	public static Quest SearchThunk(long _id)
	{
		// Overwrites the shared instance's id; every reference returned earlier by this method
		// sees the new value.
		gSearchThunk.id = _id;
		return gSearchThunk;
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("id");
		writer.Write( id );
		writer.WritePropertyName("mst_id");
		writer.Write( mst_id );
		writer.WritePropertyName("event_flag");
		writer.Write( event_flag );
		writer.WritePropertyName("normal_status");
		// No null branch here, unlike leader_unit in FriendSelf, so normal_status, hard_status and
		// veryhard_status must be assigned before writing.
		normal_status.WriteObject(writer);
		writer.WritePropertyName("hard_status");
		hard_status.WriteObject(writer);
		writer.WritePropertyName("veryhard_status");
		veryhard_status.WriteObject(writer);
		writer.WritePropertyName("cleared");
		writer.Write( cleared );
		writer.WritePropertyName("stage_signal");
		writer.Write( stage_signal );
		writer.WritePropertyName("last_start_at");
		// Timestamp strings pass through unchanged; a null string reaches the string overload and
		// is written as JSON null.
		writer.Write( last_start_at );
		writer.WritePropertyName("restart_at");
		writer.Write( restart_at );
		writer.WriteObjectEnd();
	}
}

/** ミミック情報 */
[System.Serializable]
public class Mimic : IComparable<Mimic>
{
	public int id;			//!< ユニットの一意のID
	/// <summary>
	/// With id and level this makes up the whole record; Treasure embeds one of these as its mimic
	/// field.
	/// </summary>
	public int unit_id;
	public int level;
	/**
	 * 空のデータ.
	 */
	public Mimic()
	{
	}
	/** ゲット */
	public static Mimic gSearchThunk = new Mimic();
	/** 比較 */
	public int CompareTo( Mimic other )
	{
		// Compares the int id; Mimic and Treasure are the only comparable classes here keyed by
		// int rather than long.
		return JsonRpc.Compare( id, other.id );
	}
	/** idで取得 */
	public static Mimic SearchThunk(int _id)
	{
		// Takes an int to match the field; the shared-instance rule from the other SearchThunk
		// methods applies.
		gSearchThunk.id = _id;
		return gSearchThunk;
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		// Produces a flat three-property object such as {"id":3,"unit_id":10,"level":5}.
		writer.WriteObjectStart();
		writer.WritePropertyName("id");
		writer.Write( id );
		writer.WritePropertyName("unit_id");
		writer.Write( unit_id );
		writer.WritePropertyName("level");
		writer.Write( level );
		writer.WriteObjectEnd();
	}
}

/** 宝表情報 */
[System.Serializable]
public class Treasure : IComparable<Treasure>
{
	public int id;
	public int mapmst_id;			//!< マップマスタID
	public int reward_id;
	public int group_id;
	public int rarity;
	public bool is_mimic;			//!< ミミックだったかのフラグ
	public Mimic mimic;			//!< ミミック
	/**
	 * 空のデータ.
	 */
	public Treasure()
	{
	}
	/** ゲット */
	public static Treasure gSearchThunk = new Treasure();
	/** 比較 */
	public int CompareTo( Treasure other )
	{
		// Orders by the int id only; rarity and group_id play no part.
		return JsonRpc.Compare( id, other.id );
	}
	/** idで取得 */
	public static Treasure SearchThunk(int _id)
	{
		// Returns the shared instance with only id changed; its other fields, including mimic, are
		// left untouched.
		gSearchThunk.id = _id;
		return gSearchThunk;
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("id");
		writer.Write( id );
		writer.WritePropertyName("mapmst_id");
		writer.Write( mapmst_id );
		writer.WritePropertyName("reward_id");
		writer.Write( reward_id );
		writer.WritePropertyName("group_id");
		writer.Write( group_id );
		writer.WritePropertyName("rarity");
		writer.Write( rarity );
		writer.WritePropertyName("is_mimic");
		writer.Write( is_mimic );
		writer.WritePropertyName("mimic");
		// is_mimic and mimic are written independently, so the output can pair either flag value
		// with "mimic":null when no Mimic object is set.
		if (mimic != null)
		{
			mimic.WriteObject(writer);
		}else{
			writer.Write((string)null);
		}
		writer.WriteObjectEnd();
	}
}

/** 報酬情報 */
[System.Serializable]
public class Reward
{
	/// <summary>
	/// RewardType is written through its own WriteObject rather than as a plain number, so its JSON
	/// form is whatever that type emits.
	/// </summary>
	public RewardType type;
	public int mst_id;			//!< 報酬を受け取った際にこのマスタースキームのデータが生成される
	public int amount;			//!< 入手数
	public int treasure;			//!<  0: なし 1: 宝確定 2: ミミック確定
	/**
	 * 空のデータ.
	 */
	public Reward()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("type");
		// Called without a null check, so type must hold a value when a Reward is written.
		type.WriteObject(writer);
		writer.WritePropertyName("mst_id");
		writer.Write( mst_id );
		writer.WritePropertyName("amount");
		writer.Write( amount );
		writer.WritePropertyName("treasure");
		writer.Write( treasure );
		writer.WriteObjectEnd();
	}
}

/** 報酬一覧 */
[System.Serializable]
public class Rewardlist
{
	public int gold;
	public int vel;
	public int respect;
	/// <summary>
	/// Array fields here always serialize as JSON arrays: a null array becomes [] and a null
	/// element becomes null.
	/// </summary>
	public Itemlist[] items;
	public Unit[] units;
	/// <summary>
	/// One object, unlike items, units and presents, so it is written as an object or JSON null
	/// rather than an array.
	/// </summary>
	public Equipment equipments;
	public Present[] presents;			//!< プレゼント
	/**
	 * 空のデータ.
	 */
	public Rewardlist()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("gold");
		writer.Write( gold );
		writer.WritePropertyName("vel");
		writer.Write( vel );
		writer.WritePropertyName("respect");
		writer.Write( respect );
		writer.WritePropertyName("items");
		// The brackets are written outside the null check, so a null items field gives "items":[]
		// rather than null. Example: items = {a, null} gives [ a's object, null ].
		writer.WriteArrayStart();
		// Keeps Length from being read on a null array; the surrounding brackets still produce an
		// empty array.
		if(items!=null){
			for (int i=0;i<items.Length;i++)
			{	
				// Each slot produces exactly one entry, so the JSON array stays index-aligned with
				// the C# array even where a slot is null.
				if (items[i] != null){
					items[i].WriteObject(writer);
				}else{
					writer.Write((string)null);
				}
			}	
		}
		writer.WriteArrayEnd();
		writer.WritePropertyName("units");
		// Same pattern as items: brackets always written, null elements kept as null entries.
		writer.WriteArrayStart();
		if(units!=null){
			for (int i=0;i<units.Length;i++)
			{	
				if (units[i] != null){
					units[i].WriteObject(writer);
				}else{
					writer.Write((string)null);
				}
			}	
		}
		writer.WriteArrayEnd();
		writer.WritePropertyName("equipments");
		// As an object field, null here becomes JSON null, unlike the array fields, which become
		// empty arrays.
		if (equipments != null)
		{
			equipments.WriteObject(writer);
		}else{
			writer.Write((string)null);
		}
		writer.WritePropertyName("presents");
		// Each non-null Present writes its full object, including its nested type_id.
		writer.WriteArrayStart();
		if(presents!=null){
			for (int i=0;i<presents.Length;i++)
			{	
				if (presents[i] != null){
					presents[i].WriteObject(writer);
				}else{
					writer.Write((string)null);
				}
			}	
		}
		writer.WriteArrayEnd();
		writer.WriteObjectEnd();
	}
}

/** ガチャ情報 */
[System.Serializable]
public class Gachalist
{
	public int id;
	public int group_id;			//!< ガチャを識別するID
	public string name;
	/// <summary>
	/// gacha_type and use_type are typed values written through their own WriteObject with no null
	/// check, so both need a value before writing.
	/// </summary>
	public GachaUseGachaType gacha_type;
	public GachaUseItemType use_type;
	public int use_item_id;			//!< ユニットイベントガチャ(1)の時use_type=2,use_item_id=0
	public int use_count;
	public int number_of_times;			//!<  引回数
	public int gauge_valid;
	public string start_at;
	public string end_at;
	public string img_url;
	public string detail_url;
	public string rate_url;
	public string banner_url;
	public int banner_visible;			//!< バナー表示フラグ
	/// <summary>
	/// The JSON key is the literal "discription", matching this field's spelling.
	/// </summary>
	public string discription;			//!< ガチャ説明文
	/// <summary>
	/// gauge_max, gauge_now and gauge_valid are stored and written as plain ints; no relation
	/// between them is checked here.
	/// </summary>
	public int gauge_max;
	public int gauge_now;
	/**
	 * 空のデータ.
	 */
	public Gachalist()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		// Writes the properties in field order; keys are string literals, so renaming a field does
		// not change its JSON key unless the literal changes with it.
		writer.WriteObjectStart();
		writer.WritePropertyName("id");
		writer.Write( id );
		writer.WritePropertyName("group_id");
		writer.Write( group_id );
		writer.WritePropertyName("name");
		writer.Write( name );
		writer.WritePropertyName("gacha_type");
		gacha_type.WriteObject(writer);
		writer.WritePropertyName("use_type");
		use_type.WriteObject(writer);
		writer.WritePropertyName("use_item_id");
		writer.Write( use_item_id );
		writer.WritePropertyName("use_count");
		writer.Write( use_count );
		writer.WritePropertyName("number_of_times");
		writer.Write( number_of_times );
		writer.WritePropertyName("gauge_valid");
		writer.Write( gauge_valid );
		writer.WritePropertyName("start_at");
		writer.Write( start_at );
		writer.WritePropertyName("end_at");
		writer.Write( end_at );
		writer.WritePropertyName("img_url");
		writer.Write( img_url );
		writer.WritePropertyName("detail_url");
		writer.Write( detail_url );
		writer.WritePropertyName("rate_url");
		writer.Write( rate_url );
		writer.WritePropertyName("banner_url");
		writer.Write( banner_url );
		writer.WritePropertyName("banner_visible");
		writer.Write( banner_visible );
		writer.WritePropertyName("discription");
		writer.Write( discription );
		writer.WritePropertyName("gauge_max");
		writer.Write( gauge_max );
		writer.WritePropertyName("gauge_now");
		writer.Write( gauge_now );
		writer.WriteObjectEnd();
	}
}

/** ガシャ結果 */
[System.Serializable]
public class Gacharesult
{
	public int rare;
	/// <summary>
	/// type_id and gacha_type are typed values written through their own WriteObject; the other
	/// fields are plain numbers and one string.
	/// </summary>
	public RewardType type_id;
	public int target_id;
	public string name;
	public GachaResultType gacha_type;
	public int amount;
	public int event_flag;
	/**
	 * 空のデータ.
	 */
	public Gacharesult()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("rare");
		writer.Write( rare );
		writer.WritePropertyName("type_id");
		// No null branch, so type_id must hold a value; the same holds for gacha_type below.
		type_id.WriteObject(writer);
		writer.WritePropertyName("target_id");
		writer.Write( target_id );
		writer.WritePropertyName("name");
		writer.Write( name );
		writer.WritePropertyName("gacha_type");
		gacha_type.WriteObject(writer);
		writer.WritePropertyName("amount");
		writer.Write( amount );
		writer.WritePropertyName("event_flag");
		writer.Write( event_flag );
		writer.WriteObjectEnd();
	}
}

/** ガチャボーナス */
[System.Serializable]
public class Gachabonus
{
	/// <summary>
	/// Same fields as Gacharesult without rare and gacha_type, and serialized the same way.
	/// </summary>
	public RewardType type_id;
	public int target_id;
	public string name;
	public int amount;
	public int event_flag;
	/**
	 * 空のデータ.
	 */
	public Gachabonus()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("type_id");
		// type_id is written by RewardType's own writer, without a null check.
		type_id.WriteObject(writer);
		writer.WritePropertyName("target_id");
		writer.Write( target_id );
		writer.WritePropertyName("name");
		writer.Write( name );
		writer.WritePropertyName("amount");
		writer.Write( amount );
		writer.WritePropertyName("event_flag");
		writer.Write( event_flag );
		writer.WriteObjectEnd();
	}
}

/** プレゼント */
[System.Serializable]
public class Present : IComparable<Present>
{
	public long id;			//!<  プレゼントを一意に判別するID
	public int target_id;			//!<  報酬アイテムIDまたはユニットIDやJSON内で定義されているドメインID
	public RewardType type_id;			//!<  報酬タイプ(ガチャと揃える)
	public int amount;			//!<  報酬量
	public string title;			//!<  プレゼントタイトル
	public string body;			//!<  プレゼント本文
	public string name;			//!<  画像で変えられない場合の報酬名
	public string end_at;
	public string date;
	/**
	 * 空のデータ.
	 */
	public Present()
	{
	}
	/** ゲット */
	public static Present gSearchThunk = new Present();
	/** 比較 */
	public int CompareTo( Present other )
	{
		// Orders by the long id alone; title, body and dates do not affect it.
		return JsonRpc.Compare( id, other.id );
	}
	/** idで取得 */
	public static Present SearchThunk(long _id)
	{
		// Shares one instance across callers, like the other SearchThunk methods.
		gSearchThunk.id = _id;
		return gSearchThunk;
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("id");
		writer.Write( id );
		writer.WritePropertyName("target_id");
		writer.Write( target_id );
		writer.WritePropertyName("type_id");
		// Emitted by RewardType's writer, the same way Reward and Gacharesult emit theirs, with no
		// null check.
		type_id.WriteObject(writer);
		writer.WritePropertyName("amount");
		writer.Write( amount );
		writer.WritePropertyName("title");
		writer.Write( title );
		writer.WritePropertyName("body");
		writer.Write( body );
		writer.WritePropertyName("name");
		writer.Write( name );
		writer.WritePropertyName("end_at");
		writer.Write( end_at );
		writer.WritePropertyName("date");
		writer.Write( date );
		writer.WriteObjectEnd();
	}
}

/** アイテム情報 */
[System.Serializable]
public class Itemlist : IComparable<Itemlist>
{
	public long id;			//!< 持っているアイテムを一意に判別するID
	/// <summary>
	/// Rewardlist.items holds these, and Rewardlist.WriteObject writes each non-null one through
	/// this method.
	/// </summary>
	public int mst_item_id;
	public int amount;
	/**
	 * 空のデータ.
	 */
	public Itemlist()
	{
	}
	/** ゲット */
	public static Itemlist gSearchThunk = new Itemlist();
	/** 比較 */
	public int CompareTo( Itemlist other )
	{
		// Orders by the owned-item id; mst_item_id and amount are ignored.
		return JsonRpc.Compare( id, other.id );
	}
	/** idで取得 */
	public static Itemlist SearchThunk(long _id)
	{
		// Reuses the shared instance; only id is changed.
		gSearchThunk.id = _id;
		return gSearchThunk;
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("id");
		writer.Write( id );
		writer.WritePropertyName("mst_item_id");
		writer.Write( mst_item_id );
		writer.WritePropertyName("amount");
		writer.Write( amount );
		writer.WriteObjectEnd();
	}
}

/** アイテム販売用リクエスト */
[System.Serializable]
public class UseItemlist
{
	/// <summary>
	/// Same item fields as Itemlist without the owned-item id, so the class has no ordering or
	/// SearchThunk.
	/// </summary>
	public int mst_item_id;
	public int amount;
	/**
	 * 空のデータ.
	 */
	public UseItemlist()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("mst_item_id");
		writer.Write( mst_item_id );
		writer.WritePropertyName("amount");
		writer.Write( amount );
		writer.WriteObjectEnd();
	}
}

/** ユーザユニット参加状態 */
[System.Serializable]
public class ParticipationUnit : IComparable<ParticipationUnit>
{
	/// <summary>
	/// Comparison key; begin_hp and finish_hp do not affect ordering.
	/// </summary>
	public long id;
	public int begin_hp;			//!< 戦闘開始時HP
	public int finish_hp;			//!< 戦闘終了時HP
	/**
	 * 空のデータ.
	 */
	public ParticipationUnit()
	{
	}
	/** ゲット */
	public static ParticipationUnit gSearchThunk = new ParticipationUnit();
	/** 比較 */
	public int CompareTo( ParticipationUnit other )
	{
		// Id-only ordering on the long key.
		return JsonRpc.Compare( id, other.id );
	}
	/** idで取得 */
	public static ParticipationUnit SearchThunk(long _id)
	{
		// Shared-instance lookup key with only id set.
		gSearchThunk.id = _id;
		return gSearchThunk;
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("id");
		writer.Write( id );
		writer.WritePropertyName("begin_hp");
		writer.Write( begin_hp );
		writer.WritePropertyName("finish_hp");
		writer.Write( finish_hp );
		writer.WriteObjectEnd();
	}
}

/** ユニット図鑑情報 */
[System.Serializable]
public class UnitCollection
{
	public int mst_unit_id;
	public CollectionType category;			//!< カテゴリ
	/// <summary>
	/// The three max values are written as given; no ordering among them is enforced here.
	/// </summary>
	public int lv_max;
	public int lv_limit_break_max;
	public int limit_break_max;
	/**
	 * 空のデータ.
	 */
	public UnitCollection()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("mst_unit_id");
		writer.Write( mst_unit_id );
		writer.WritePropertyName("category");
		// category is written through CollectionType's own WriteObject without a null check.
		category.WriteObject(writer);
		writer.WritePropertyName("lv_max");
		writer.Write( lv_max );
		writer.WritePropertyName("lv_limit_break_max");
		writer.Write( lv_limit_break_max );
		writer.WritePropertyName("limit_break_max");
		writer.Write( limit_break_max );
		writer.WriteObjectEnd();
	}
}

/** チーム編成情報 */
[System.Serializable]
public class Protect
{
	public long id;			//!<  親userId クエストやパーティ参加時クエストbody,partyBodyにて
	/// <summary>
	/// Plain int written as a number; no range is enforced here.
	/// </summary>
	public int protect;
	/**
	 * 空のデータ.
	 */
	public Protect()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("id");
		writer.Write( id );
		writer.WritePropertyName("protect");
		writer.Write( protect );
		writer.WriteObjectEnd();
	}
}

/** エラー文リスト */
[System.Serializable]
public class ErrorWord
{
	public int id;			//!<  エラーをidで取得でき、トーストに表示する
	/// <summary>
	/// Written as a JSON string, or as JSON null when unset.
	/// </summary>
	public string word;
	/**
	 * 空のデータ.
	 */
	public ErrorWord()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("id");
		writer.Write( id );
		writer.WritePropertyName("word");
		writer.Write( word );
		writer.WriteObjectEnd();
	}
}

/** 持っている武器・防具*/
[System.Serializable]
public class Equipmenttem
{
	public int id;			//!< プレイヤーが持っている武器・防具を一意に判別するID
	public int type;			//!<  0:防具・1:武器
	public int target_id;
	public int level;
	public int exp;
	/**
	 * 空のデータ.
	 */
	public Equipmenttem()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("id");
		writer.Write( id );
		writer.WritePropertyName("type");
		// Written as a raw int, not through a typed writer, so values outside 0 and 1 pass through
		// unchanged.
		writer.Write( type );
		writer.WritePropertyName("target_id");
		writer.Write( target_id );
		writer.WritePropertyName("level");
		writer.Write( level );
		writer.WritePropertyName("exp");
		writer.Write( exp );
		writer.WriteObjectEnd();
	}
}

/** BBS投稿用 */
[System.Serializable]
public class Bbs
{
	public long uid;			//!< 投稿者のuid
	public string name;			//!< 投稿者のユーザー名
	public long leader_user_unit;			//!< リーダーユニットの片 user_unit.idが取得できる
	public string text;			//!< BBSに投稿したテキスト
	public int write_type;			//!< 投稿場所(エリアとスレッド別)
	public string created_at;			//!< 登録日時
	/**
	 * 空のデータ.
	 */
	public Bbs()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("uid");
		writer.Write( uid );
		writer.WritePropertyName("name");
		writer.Write( name );
		writer.WritePropertyName("leader_user_unit");
		// Written as the long id number, not as a nested unit object.
		writer.Write( leader_user_unit );
		writer.WritePropertyName("text");
		writer.Write( text );
		writer.WritePropertyName("write_type");
		writer.Write( write_type );
		writer.WritePropertyName("created_at");
		writer.Write( created_at );
		writer.WriteObjectEnd();
	}
}

/** BBS一覧用 */
[System.Serializable]
public class BbsData
{
	public Bbs[] list;			//!< BBS一覧
	public string request_time;			//!< サーバー時間
	public int max_list;			//!< 表示可能な件数
	/**
	 * 空のデータ.
	 */
	public BbsData()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("list");
		// Follows the Rewardlist array rule: a null list gives [], and a null entry gives one null
		// element.
		writer.WriteArrayStart();
		if(list!=null){
			for (int i=0;i<list.Length;i++)
			{	
				if (list[i] != null){
					list[i].WriteObject(writer);
				}else{
					writer.Write((string)null);
				}
			}	
		}
		writer.WriteArrayEnd();
		writer.WritePropertyName("request_time");
		// request_time is passed through as the raw string.
		writer.Write( request_time );
		writer.WritePropertyName("max_list");
		writer.Write( max_list );
		writer.WriteObjectEnd();
	}
}

/** 装備 */
[System.Serializable]
public class BattleEnemyCloth
{
	/// <summary>
	/// Same two fields as BattleEnemyWeapon; the two types are kept separate but written
	/// identically.
	/// </summary>
	public int mst_id;
	public int level;
	/**
	 * 空のデータ.
	 */
	public BattleEnemyCloth()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("mst_id");
		writer.Write( mst_id );
		writer.WritePropertyName("level");
		writer.Write( level );
		writer.WriteObjectEnd();
	}
}

/** 装備 */
[System.Serializable]
public class BattleEnemyWeapon
{
	public int mst_id;
	public int level;
	/**
	 * 空のデータ.
	 */
	public BattleEnemyWeapon()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("mst_id");
		writer.Write( mst_id );
		writer.WritePropertyName("level");
		writer.Write( level );
		writer.WriteObjectEnd();
	}
}

/** ゲスト */
[System.Serializable]
public class TeamBattleEnemy
{
	public long id;			//!< ゲストの一意のID
	public int mst_id;
	public int level;
	public int hp;
	/// <summary>
	/// Written as an object or JSON null, while cloths below is always written as an array.
	/// </summary>
	public BattleEnemyWeapon weapon;
	public BattleEnemyCloth[] cloths;
	/**
	 * 空のデータ.
	 */
	public TeamBattleEnemy()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("id");
		writer.Write( id );
		writer.WritePropertyName("mst_id");
		writer.Write( mst_id );
		writer.WritePropertyName("level");
		writer.Write( level );
		writer.WritePropertyName("hp");
		writer.Write( hp );
		writer.WritePropertyName("weapon");
		if (weapon != null)
		{
			weapon.WriteObject(writer);
		}else{
			writer.Write((string)null);
		}
		writer.WritePropertyName("cloths");
		// cloths = null gives "cloths":[], whereas weapon = null gives "weapon":null, so the two
		// absent cases look different in the JSON.
		writer.WriteArrayStart();
		if(cloths!=null){
			for (int i=0;i<cloths.Length;i++)
			{	
				if (cloths[i] != null){
					cloths[i].WriteObject(writer);
				}else{
					writer.Write((string)null);
				}
			}	
		}
		writer.WriteArrayEnd();
		writer.WriteObjectEnd();
	}
}

/** ミッションリスト情報 */
[System.Serializable]
public class MissionList
{
	/// <summary>
	/// Every field is written as a plain number or a string; nothing here is nested.
	/// </summary>
	public int mid;
	public int progress;
	public int clear;
	public string end_at;
	public int event_type;			//!< イベントの有無
	public int rank;			//!< ミッションランク
	public int new_flag;
	/**
	 * 空のデータ.
	 */
	public MissionList()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("mid");
		writer.Write( mid );
		writer.WritePropertyName("progress");
		writer.Write( progress );
		writer.WritePropertyName("clear");
		writer.Write( clear );
		writer.WritePropertyName("end_at");
		writer.Write( end_at );
		writer.WritePropertyName("event_type");
		writer.Write( event_type );
		writer.WritePropertyName("rank");
		writer.Write( rank );
		writer.WritePropertyName("new_flag");
		writer.Write( new_flag );
		writer.WriteObjectEnd();
	}
}

/** ミッション報酬情報 */
[System.Serializable]
public class MissionReward
{
	/// <summary>
	/// Same fields as Reward without treasure, and type is again written by RewardType's own
	/// writer.
	/// </summary>
	public RewardType type;
	public int mst_id;			//!< 報酬を受け取った際にこのマスタースキームのデータが生成される
	public int amount;			//!< 入手数
	/**
	 * 空のデータ.
	 */
	public MissionReward()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("type");
		type.WriteObject(writer);
		writer.WritePropertyName("mst_id");
		writer.Write( mst_id );
		writer.WritePropertyName("amount");
		writer.Write( amount );
		writer.WriteObjectEnd();
	}
}

/** シリアルアイテム情報 */
[System.Serializable]
public class SerialItem
{
	public string name;
	/// <summary>
	/// The name is written as a JSON string and amount as a number, with nothing nested.
	/// </summary>
	public int amount;
	/**
	 * 空のデータ.
	 */
	public SerialItem()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("name");
		writer.Write( name );
		writer.WritePropertyName("amount");
		writer.Write( amount );
		writer.WriteObjectEnd();
	}
}

/** 招待報酬アイテム情報 */
[System.Serializable]
public class InviteItem
{
	public string name;
	/// <summary>
	/// A plain int written as a number, unlike the RewardType type_id fields in Present and
	/// Gacharesult.
	/// </summary>
	public int type_id;
	public int target_id;
	public int amount;
	/**
	 * 空のデータ.
	 */
	public InviteItem()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("name");
		writer.Write( name );
		writer.WritePropertyName("type_id");
		writer.Write( type_id );
		writer.WritePropertyName("target_id");
		writer.Write( target_id );
		writer.WritePropertyName("amount");
		writer.Write( amount );
		writer.WriteObjectEnd();
	}
}

/** 発見ボスステージ情報 */
[System.Serializable]
public class RaidStage
{
	/// <summary>
	/// Holds a long id, but the class does not implement IComparable and has no SearchThunk.
	/// </summary>
	public long id;
	public int mst_stage_id;			//!< ステージID
	public int mst_unit_id;			//!< ボスユニットID
	public int hp;
	public int lv;
	public long found_user_id;
	public string found_user_name;
	public string restart_at;
	public string end_at;
	public int request;			//!< クエストページに発見者がいて入室を促すようなメッセージの送信状態（1:未送信 2:送信済み）
	/**
	 * 空のデータ.
	 */
	public RaidStage()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("id");
		writer.Write( id );
		writer.WritePropertyName("mst_stage_id");
		writer.Write( mst_stage_id );
		writer.WritePropertyName("mst_unit_id");
		writer.Write( mst_unit_id );
		writer.WritePropertyName("hp");
		writer.Write( hp );
		writer.WritePropertyName("lv");
		writer.Write( lv );
		writer.WritePropertyName("found_user_id");
		// found_user_id and found_user_name are written side by side; this class checks no
		// consistency between them.
		writer.Write( found_user_id );
		writer.WritePropertyName("found_user_name");
		writer.Write( found_user_name );
		writer.WritePropertyName("restart_at");
		writer.Write( restart_at );
		writer.WritePropertyName("end_at");
		writer.Write( end_at );
		writer.WritePropertyName("request");
		writer.Write( request );
		writer.WriteObjectEnd();
	}
}

/** ボス討伐報酬情報のボスに参加したユーザーの情報 */
[System.Serializable]
public class RaidHelpUser
{
	public string name;			//!< 助太刀したユーザーのユーザー名
	public int damage;			//!< 助太刀したユーザーがボスに与えたダメージ
	public string entry_words;			//!< 登場セリフ
	public string skill_words;			//!< 必殺技セリフ
	public string help_words;			//!< 連撃セリフ
	public string death_words;			//!< 退場セリフ
	public FriendUnit leader_unit;			//!< リーダーユニット(インターフェースにユニット情報が必要です)
	/**
	 * 空のデータ.
	 */
	public RaidHelpUser()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("name");
		writer.Write( name );
		writer.WritePropertyName("damage");
		writer.Write( damage );
		writer.WritePropertyName("entry_words");
		writer.Write( entry_words );
		writer.WritePropertyName("skill_words");
		writer.Write( skill_words );
		writer.WritePropertyName("help_words");
		writer.Write( help_words );
		writer.WritePropertyName("death_words");
		writer.Write( death_words );
		writer.WritePropertyName("leader_unit");
		// Same null handling as FriendSelf.leader_unit: the object when set, JSON null otherwise.
		if (leader_unit != null)
		{
			leader_unit.WriteObject(writer);
		}else{
			writer.Write((string)null);
		}
		writer.WriteObjectEnd();
	}
}

/** ボス討伐報酬情報のボスに参加したユーザー名とダメージの情報 */
[System.Serializable]
public class RaidHelpUserSimple
{
	public string name;			//!< 助太刀したユーザーのユーザー名
	public int damage;			//!< 助太刀したユーザーがボスに与えたダメージ
	/**
	 * 空のデータ.
	 */
	public RaidHelpUserSimple()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		// Writes only the two fields it shares with RaidHelpUser.
		writer.WriteObjectStart();
		writer.WritePropertyName("name");
		writer.Write( name );
		writer.WritePropertyName("damage");
		writer.Write( damage );
		writer.WriteObjectEnd();
	}
}

/** 遠征情報 */
[System.Serializable]
public class Expedition : IComparable<Expedition>
{
	public long id;			//!< 受けた遠征を一意に判定するID
	public int mst_id;			//!< 受けた遠征のID
	public bool cleared;
	public string end_at;			//!< 遠征受けた遠征終了日時
	/**
	 * 空のデータ.
	 */
	public Expedition()
	{
	}
	/** ゲット */
	public static Expedition gSearchThunk = new Expedition();
	/** 比較 */
	public int CompareTo( Expedition other )
	{
		// Orders by the long id; mst_id and cleared are ignored.
		return JsonRpc.Compare( id, other.id );
	}
	/** idで取得 */
	public static Expedition SearchThunk(long _id)
	{
		// Returns the shared instance with only id rewritten.
		gSearchThunk.id = _id;
		return gSearchThunk;
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("id");
		writer.Write( id );
		writer.WritePropertyName("mst_id");
		writer.Write( mst_id );
		writer.WritePropertyName("cleared");
		writer.Write( cleared );
		writer.WritePropertyName("end_at");
		writer.Write( end_at );
		writer.WriteObjectEnd();
	}
}

/** ボスバトル情報 */
[System.Serializable]
public class RaidStageResult : IComparable<RaidStageResult>
{
	/// <summary>
	/// Same fields and methods as ParticipationUnit, with a separate shared gSearchThunk of its own
	/// type.
	/// </summary>
	public long id;
	public int begin_hp;			//!< 戦闘開始時HP
	public int finish_hp;			//!< 戦闘終了時HP
	/**
	 * 空のデータ.
	 */
	public RaidStageResult()
	{
	}
	/** ゲット */
	public static RaidStageResult gSearchThunk = new RaidStageResult();
	/** 比較 */
	public int CompareTo( RaidStageResult other )
	{
		return JsonRpc.Compare( id, other.id );
	}
	/** idで取得 */
	public static RaidStageResult SearchThunk(long _id)
	{
		gSearchThunk.id = _id;
		return gSearchThunk;
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("id");
		writer.Write( id );
		writer.WritePropertyName("begin_hp");
		writer.Write( begin_hp );
		writer.WritePropertyName("finish_hp");
		writer.Write( finish_hp );
		writer.WriteObjectEnd();
	}
}

/** イベントランキング */
[System.Serializable]
public class EventRanking
{
	/// <summary>
	/// Stored as given; nothing here derives rank from event_point.
	/// </summary>
	public int rank;
	public long user_id;
	public string name;
	/// <summary>
	/// Only the leader's master unit id, not a nested unit object as in Profile.
	/// </summary>
	public int leader_mst_unit_id;
	public int event_point;
	/**
	 * 空のデータ.
	 */
	public EventRanking()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("rank");
		writer.Write( rank );
		writer.WritePropertyName("user_id");
		writer.Write( user_id );
		writer.WritePropertyName("name");
		writer.Write( name );
		writer.WritePropertyName("leader_mst_unit_id");
		writer.Write( leader_mst_unit_id );
		writer.WritePropertyName("event_point");
		writer.Write( event_point );
		writer.WriteObjectEnd();
	}
}

/** プロフィール */
[System.Serializable]
public class Profile : IComparable<Profile>
{
	/// <summary>
	/// Shares most fields with FriendSelf, adds is_friend and drops code and the progress counters;
	/// leader_unit uses the same null handling.
	/// </summary>
	public long id;
	public string name;
	public string comment;
	public int level;
	public int exp;
	public int active_point;
	public FriendUnit leader_unit;
	public string entry_words;
	public string skill_words;
	public string help_words;
	public string death_words;
	public int past_ranking;
	public int friend_count;
	public int friend_max;
	public bool is_friend;
	public string logged_in_at;
	/**
	 * 空のデータ.
	 */
	public Profile()
	{
	}
	/** ゲット */
	public static Profile gSearchThunk = new Profile();
	/** 比較 */
	public int CompareTo( Profile other )
	{
		// Id-only ordering, as in FriendSelf.
		return JsonRpc.Compare( id, other.id );
	}
	/** idで取得 */
	public static Profile SearchThunk(long _id)
	{
		// Rewrites id on the one shared Profile instance.
		gSearchThunk.id = _id;
		return gSearchThunk;
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("id");
		writer.Write( id );
		writer.WritePropertyName("name");
		writer.Write( name );
		writer.WritePropertyName("comment");
		writer.Write( comment );
		writer.WritePropertyName("level");
		writer.Write( level );
		writer.WritePropertyName("exp");
		writer.Write( exp );
		writer.WritePropertyName("active_point");
		writer.Write( active_point );
		writer.WritePropertyName("leader_unit");
		// Writes the nested unit, or JSON null when none is set.
		if (leader_unit != null)
		{
			leader_unit.WriteObject(writer);
		}else{
			writer.Write((string)null);
		}
		writer.WritePropertyName("entry_words");
		writer.Write( entry_words );
		writer.WritePropertyName("skill_words");
		writer.Write( skill_words );
		writer.WritePropertyName("help_words");
		writer.Write( help_words );
		writer.WritePropertyName("death_words");
		writer.Write( death_words );
		writer.WritePropertyName("past_ranking");
		writer.Write( past_ranking );
		writer.WritePropertyName("friend_count");
		writer.Write( friend_count );
		writer.WritePropertyName("friend_max");
		writer.Write( friend_max );
		writer.WritePropertyName("is_friend");
		writer.Write( is_friend );
		writer.WritePropertyName("logged_in_at");
		writer.Write( logged_in_at );
		writer.WriteObjectEnd();
	}
}

/** ログインボーナス */
[System.Serializable]
public class LoginBonus
{
	/// <summary>
	/// daily_bonus is a single item, while special_bonus holds an array of the same type.
	/// </summary>
	public LoginBonusItem daily_bonus;
	public LoginBonusItem[] special_bonus;
	/**
	 * 空のデータ.
	 */
	public LoginBonus()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("daily_bonus");
		// A null daily_bonus writes JSON null, while a null special_bonus below writes [] instead.
		if (daily_bonus != null)
		{
			daily_bonus.WriteObject(writer);
		}else{
			writer.Write((string)null);
		}
		writer.WritePropertyName("special_bonus");
		// Null entries in special_bonus are kept as null elements so positions match the array.
		writer.WriteArrayStart();
		if(special_bonus!=null){
			for (int i=0;i<special_bonus.Length;i++)
			{	
				if (special_bonus[i] != null){
					special_bonus[i].WriteObject(writer);
				}else{
					writer.Write((string)null);
				}
			}	
		}
		writer.WriteArrayEnd();
		writer.WriteObjectEnd();
	}
}

/** ログインボーナス項目 */
[System.Serializable]
public class LoginBonusItem
{
	/// <summary>
	/// Two ints written as a flat object, e.g. {"id":1,"day":3}.
	/// </summary>
	public int id;
	public int day;
	/**
	 * 空のデータ.
	 */
	public LoginBonusItem()
	{
	}
	/** JSON書き出し */
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("id");
		writer.Write( id );
		writer.WritePropertyName("day");
		writer.Write( day );
		writer.WriteObjectEnd();
	}
}

#pragma warning restore 414, 1591
