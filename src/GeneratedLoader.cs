/*
 * Plain serializable data records, each of which writes itself as one JSON object through a
 * LitJson JsonWriter, with keys in the same order as its fields. Nested records are written by
 * calling their own WriteObject, arrays become JSON arrays, and enum values go through the
 * EnumExtentions helper at the end. MatchingBattleList, BannerList and CaptureStage also order
 * themselves by id alone. Their SearchThunk method returns one shared static instance with only
 * its id set, so it can stand for any record with that id in a comparison. Because that instance
 * is shared, each SearchThunk call overwrites the id seen by every earlier caller.
 */
using UnityEngine;

[System.Serializable]
public class NoticeBoardMessage
{
	public int category;
	public string text;
	public string start_at;
	public string end_at;
	public BoardPlace place;
	public BoardDecoration decoration;


	/// <summary>
	/// Writes a single object with keys in field order, so the output matches the declared layout.
	/// The start_at and end_at strings are written exactly as stored, with no date parsing or
	/// formatting.
	/// </summary>
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();

		writer.WritePropertyName("category");
		writer.Write( category );

		writer.WritePropertyName("text");
		writer.Write( text );

		writer.WritePropertyName("start_at");
		writer.Write( start_at );

		writer.WritePropertyName("end_at");
		writer.Write( end_at );

		writer.WritePropertyName("place");
		// place and decoration are written with no null branch, unlike leader_unit in
		// MatchingBattleList. If either type is an enum, the EnumExtentions method below applies
		// and writes its integer value.
		place.WriteObject(writer);

		writer.WritePropertyName("decoration");
		decoration.WriteObject(writer);

		writer.WriteObjectEnd();
	}

}

[System.Serializable]
public class AccountList
{
	public long user_id;
	public string name;
	public string logged_in_at;
	public string aid;
	public string skey;


	/// <summary>
	/// All five fields are written as they stand, skey included. A null string field goes to the
	/// same Write(string) overload that other records in this file use to emit a JSON null.
	/// </summary>
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();

		writer.WritePropertyName("user_id");
		writer.Write( user_id );

		writer.WritePropertyName("name");
		writer.Write( name );

		writer.WritePropertyName("logged_in_at");
		writer.Write( logged_in_at );

		writer.WritePropertyName("aid");
		writer.Write( aid );

		writer.WritePropertyName("skey");
		writer.Write( skey );

		writer.WriteObjectEnd();
	}

}

[System.Serializable]
public class ProductList
{
	public string item_code;
	public string title;
	public int price;
	public string start_at;
	public string end_at;
	public string body;
	public string img_url;
	public int vel;
	public int free_vel;


	/// <summary>
	/// price, vel and free_vel are ints and come out as JSON numbers, while every other field is a
	/// string.
	/// </summary>
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();

		writer.WritePropertyName("item_code");
		writer.Write( item_code );

		writer.WritePropertyName("title");
		writer.Write( title );

		writer.WritePropertyName("price");
		writer.Write( price );

		writer.WritePropertyName("start_at");
		writer.Write( start_at );

		writer.WritePropertyName("end_at");
		writer.Write( end_at );

		writer.WritePropertyName("body");
		writer.Write( body );

		writer.WritePropertyName("img_url");
		writer.Write( img_url );

		writer.WritePropertyName("vel");
		writer.Write( vel );

		writer.WritePropertyName("free_vel");
		writer.Write( free_vel );

		writer.WriteObjectEnd();
	}

}

[System.Serializable]
public class MatchingBattleList : System.IComparable<MatchingBattleList>
{
	public long id;
	public string name;
	public int npc;
	public string comment;
	public int level;
	public int leader_mst_unit_id;
	public int result;
	public string logged_in_at;
	public int exp;
	public FriendUnit leader_unit;
	public int friend_count;
	public int friend_max;
	public int past_ranking;

	public MatchingBattleList()
	{
	}

	/// <summary>
	/// This one instance is shared by every SearchThunk caller. Only its id is ever set, and every
	/// other field keeps its default value.
	/// </summary>
	public static MatchingBattleList gSearchThunk=new MatchingBattleList();

	/// <summary>
	/// Ordering depends on id alone, so two records with the same id compare as equal even if every
	/// other field differs.
	/// </summary>
	public int CompareTo( MatchingBattleList other )
	{
		return JsonRpc.Compare(id, other.id);
	}

	/// <summary>
	/// Example: SearchThunk(42) sets the shared instance's id to 42 and returns it. A later
	/// SearchThunk(7) changes that same object to 7, so a reference kept from the first call now
	/// reads 7. Use the result right away and do not store it.
	/// </summary>
	public static MatchingBattleList SearchThunk(long _id)
	{
		gSearchThunk.id = _id;
		return gSearchThunk;
	}


	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();

		writer.WritePropertyName("id");
		writer.Write( id );

		writer.WritePropertyName("name");
		writer.Write( name );

		writer.WritePropertyName("npc");
		writer.Write( npc );

		writer.WritePropertyName("comment");
		writer.Write( comment );

		writer.WritePropertyName("level");
		writer.Write( level );

		writer.WritePropertyName("leader_mst_unit_id");
		writer.Write( leader_mst_unit_id );

		writer.WritePropertyName("result");
		writer.Write( result );

		writer.WritePropertyName("logged_in_at");
		writer.Write( logged_in_at );

		writer.WritePropertyName("exp");
		writer.Write( exp );

		writer.WritePropertyName("leader_unit");
		// A missing leader unit is written as a JSON null under the leader_unit key. This keeps
		// the key present instead of leaving it out.
		if( leader_unit != null ) {
			leader_unit.WriteObject(writer);
		}else{
			writer.Write((string)null);
		}

		writer.WritePropertyName("friend_count");
		writer.Write( friend_count );

		writer.WritePropertyName("friend_max");
		writer.Write( friend_max );

		writer.WritePropertyName("past_ranking");
		writer.Write( past_ranking );

		writer.WriteObjectEnd();
	}

}

[System.Serializable]
public class BannerList : System.IComparable<BannerList>
{
	public int id;
	public string name;
	public int group;
	public int mst_world_id;
	public string img_url;
	public string detail_url;
	public int type_url;
	public string start_at;
	public string end_at;

	public BannerList()
	{
	}

	/// <summary>
	/// This follows the same shared-instance pattern as MatchingBattleList, but keyed by an int id
	/// instead of a long.
	/// </summary>
	public static BannerList gSearchThunk=new BannerList();

	public int CompareTo( BannerList other )
	{
		return JsonRpc.Compare(id, other.id);
	}

	public static BannerList SearchThunk(int _id)
	{
		gSearchThunk.id = _id;
		return gSearchThunk;
	}


	/// <summary>
	/// Writes the banner's nine fields in declared order. The two URL fields and the two time
	/// fields are plain strings written unchanged.
	/// </summary>
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();

		writer.WritePropertyName("id");
		writer.Write( id );

		writer.WritePropertyName("name");
		writer.Write( name );

		writer.WritePropertyName("group");
		writer.Write( group );

		writer.WritePropertyName("mst_world_id");
		writer.Write( mst_world_id );

		writer.WritePropertyName("img_url");
		writer.Write( img_url );

		writer.WritePropertyName("detail_url");
		writer.Write( detail_url );

		writer.WritePropertyName("type_url");
		writer.Write( type_url );

		writer.WritePropertyName("start_at");
		writer.Write( start_at );

		writer.WritePropertyName("end_at");
		writer.Write( end_at );

		writer.WriteObjectEnd();
	}

}

[System.Serializable]
public class BattleStatus
{
	public int win;
	public int lose;
	public int keep_win;


	/// <summary>
	/// Writes the three counters as JSON numbers in declared order.
	/// </summary>
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();

		writer.WritePropertyName("win");
		writer.Write( win );

		writer.WritePropertyName("lose");
		writer.Write( lose );

		writer.WritePropertyName("keep_win");
		writer.Write( keep_win );

		writer.WriteObjectEnd();
	}

}

[System.Serializable]
public class PartySkill
{
	public int growth;
	public int bargain;
	public int leader;
	public int capacity;
	public int action;


	/// <summary>
	/// Writes the five int fields as JSON numbers in declared order.
	/// </summary>
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();

		writer.WritePropertyName("growth");
		writer.Write( growth );

		writer.WritePropertyName("bargain");
		writer.Write( bargain );

		writer.WritePropertyName("leader");
		writer.Write( leader );

		writer.WritePropertyName("capacity");
		writer.Write( capacity );

		writer.WritePropertyName("action");
		writer.Write( action );

		writer.WriteObjectEnd();
	}

}

[System.Serializable]
public class EventRewardList
{
	public RewardType type;
	public int mst_id;
	public int amount;
	public int point;
	public int achieved;


	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();

		writer.WritePropertyName("type");
		// type is written by its own WriteObject. If RewardType is an enum, this resolves to the
		// EnumExtentions method, and the value comes out as a number rather than a name.
		type.WriteObject(writer);

		writer.WritePropertyName("mst_id");
		writer.Write( mst_id );

		writer.WritePropertyName("amount");
		writer.Write( amount );

		writer.WritePropertyName("point");
		writer.Write( point );

		writer.WritePropertyName("achieved");
		writer.Write( achieved );

		writer.WriteObjectEnd();
	}

}

[System.Serializable]
public class ExchangeShopList
{
	public int id;
	public int exchange_type;
	public int exchange_mst_id;
	public int exchange_amount;
	public int need_mst_item_id;
	public int need_amount;
	public int set_num;
	public int max_set_num;
	public string title;
	public string text;
	public int event_flag;
	public string start_at;
	public string end_at;


	/// <summary>
	/// Writes all thirteen fields in declared order. The ints become JSON numbers, and title, text
	/// and the two time strings are written as stored.
	/// </summary>
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();

		writer.WritePropertyName("id");
		writer.Write( id );

		writer.WritePropertyName("exchange_type");
		writer.Write( exchange_type );

		writer.WritePropertyName("exchange_mst_id");
		writer.Write( exchange_mst_id );

		writer.WritePropertyName("exchange_amount");
		writer.Write( exchange_amount );

		writer.WritePropertyName("need_mst_item_id");
		writer.Write( need_mst_item_id );

		writer.WritePropertyName("need_amount");
		writer.Write( need_amount );

		writer.WritePropertyName("set_num");
		writer.Write( set_num );

		writer.WritePropertyName("max_set_num");
		writer.Write( max_set_num );

		writer.WritePropertyName("title");
		writer.Write( title );

		writer.WritePropertyName("text");
		writer.Write( text );

		writer.WritePropertyName("event_flag");
		writer.Write( event_flag );

		writer.WritePropertyName("start_at");
		writer.Write( start_at );

		writer.WritePropertyName("end_at");
		writer.Write( end_at );

		writer.WriteObjectEnd();
	}

}

[System.Serializable]
public class AutoWorkRewardlist
{
	public string requestname;
	public int runcount;
	public int exp;
	public int gold;
	public Reward[] rewards;


	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();

		writer.WritePropertyName("requestname");
		writer.Write( requestname );

		writer.WritePropertyName("runcount");
		writer.Write( runcount );

		writer.WritePropertyName("exp");
		writer.Write( exp );

		writer.WritePropertyName("gold");
		writer.Write( gold );

		writer.WritePropertyName("rewards");
		// The array brackets are written whether or not rewards is set. For example, a null
		// rewards field produces "rewards":[] rather than "rewards":null.
		writer.WriteArrayStart();
		if( rewards != null ) {
		for(int i0=0;i0<rewards.Length;i0++){
			// A null slot inside the array is written as a JSON null. This keeps the output's
			// element count equal to rewards.Length, so a three-slot array with a null middle slot
			// gives three entries.
			if( rewards[i0] != null ) {
				rewards[i0].WriteObject(writer);
			}else{
				writer.Write((string)null);
			}
		}
		}
		writer.WriteArrayEnd();

		writer.WriteObjectEnd();
	}

}

[System.Serializable]
public class CaptureStage : System.IComparable<CaptureStage>
{
	public long id;
	public int mst_id;
	public int event_flag;
	public StageStatus normal_status;
	public StageStatus hard_status;
	public StageStatus veryhard_status;
	public bool cleared;
	public int stage_signal;
	public string last_start_at;
	public string restart_at;
	public string stage_name;
	public int challenge;
	public int rate;
	public int capture;

	public CaptureStage()
	{
	}

	/// <summary>
	/// This is the same shared search instance as in the other comparable records, keyed by a long
	/// id. Calls to SearchThunk overwrite its id for all holders.
	/// </summary>
	public static CaptureStage gSearchThunk=new CaptureStage();

	public int CompareTo( CaptureStage other )
	{
		return JsonRpc.Compare(id, other.id);
	}

	public static CaptureStage SearchThunk(long _id)
	{
		gSearchThunk.id = _id;
		return gSearchThunk;
	}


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
		// The three difficulty statuses are each written by their own WriteObject with no null
		// branch. Each call adds one nested value under its key.
		normal_status.WriteObject(writer);

		writer.WritePropertyName("hard_status");
		hard_status.WriteObject(writer);

		writer.WritePropertyName("veryhard_status");
		veryhard_status.WriteObject(writer);

		writer.WritePropertyName("cleared");
		// cleared is a bool and is written as JSON true or false, not as a number.
		writer.Write( cleared );

		writer.WritePropertyName("stage_signal");
		writer.Write( stage_signal );

		writer.WritePropertyName("last_start_at");
		writer.Write( last_start_at );

		writer.WritePropertyName("restart_at");
		writer.Write( restart_at );

		writer.WritePropertyName("stage_name");
		writer.Write( stage_name );

		writer.WritePropertyName("challenge");
		writer.Write( challenge );

		writer.WritePropertyName("rate");
		writer.Write( rate );

		writer.WritePropertyName("capture");
		writer.Write( capture );

		writer.WriteObjectEnd();
	}

}

[System.Serializable]
public class ActiveLevel
{
	public int fusion_avater_level;
	public int fusion_unit_evolution_level;
	public int auto_work_level;


	/// <summary>
	/// Writes the three level values as JSON numbers in declared order.
	/// </summary>
	public void WriteObject(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();

		writer.WritePropertyName("fusion_avater_level");
		writer.Write( fusion_avater_level );

		writer.WritePropertyName("fusion_unit_evolution_level");
		writer.Write( fusion_unit_evolution_level );

		writer.WritePropertyName("auto_work_level");
		writer.Write( auto_work_level );

		writer.WriteObjectEnd();
	}

}

/// <summary>
/// Lets any enum value be written by calling WriteObject on it, in the same style as the record
/// classes. Enums therefore need no class of their own.
/// </summary>
internal static class EnumExtentions
{
	public static void WriteObject(
			this System.Enum e,
			LitJson.JsonWriter writer
		)
	{
		// The enum is written as its integer value, not its name. Convert.ToInt32 throws an
		// OverflowException if the enum's underlying value does not fit in an int.
		writer.Write(System.Convert.ToInt32(e));
	}
}
