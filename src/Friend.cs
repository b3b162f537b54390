/*
 * Holds another player's public profile with an optional nested leader unit and orders profiles by
 * id. It writes all fields as one JSON object. The leader unit is written inside this object by
 * FriendUnit.WriteObject, so that unit's weapon and cloths end up nested two levels down.
 */
using System;
using LitJson;

[Serializable]
public class Friend : IComparable<Friend>
{
	public Int64        id;
	public String      name;
	public String   comment;

	public Int32       level;
	public Int32         exp;
	public Int32 active_point;
	public FriendUnit leader_unit;
	public String entry_words;
	public String skill_words;
	public String help_words;
	public String death_words;
	public Int32 past_ranking;
	public Int32 friend_count;
	public Int32 friend_max;
	public String logged_in_at;
	public String          code;

	#region IComparable<User>

	public int CompareTo(Friend other)
	{
		return JsonRpc.Compare( this.id, other.id );
	}

	#endregion

	#region Search address securer

	/// <summary>
	/// Shared search key: SearchThunk changes only its id, so CompareTo sees just the requested id.
	/// Each call replaces the id set by the call before.
	/// </summary>
	public static Friend gSearchThunk = new Friend();
	public static Friend SearchThunk( Int64 _id )
	{
		Friend.gSearchThunk.id = _id;
		return Friend.gSearchThunk;
	}
	#endregion


	public void WriteObject( JsonWriter writer )
	{
		writer.WriteObjectStart();

		writer.WritePropertyName( "id" ); writer.Write( this.id );
		writer.WritePropertyName( "name" ); writer.Write( this.name );
		writer.WritePropertyName( "comment" ); writer.Write( this.comment );
		writer.WritePropertyName( "level" ); writer.Write( this.level );
		writer.WritePropertyName( "exp" ); writer.Write( this.exp );
		writer.WritePropertyName( "active_point" ); writer.Write( this.active_point );
		// Without a leader unit the key is still emitted, with a JSON null value, so every Friend
		// object carries the same set of keys.
		writer.WritePropertyName( "leader_unit" ); if( this.leader_unit != null ) { this.leader_unit.WriteObject( writer ); } else { writer.Write( (String)null ); }
		writer.WritePropertyName( "entry_words" ); writer.Write( this.entry_words );
		writer.WritePropertyName( "skill_words" ); writer.Write( this.skill_words );
		writer.WritePropertyName( "help_words" ); writer.Write( this.help_words );
		writer.WritePropertyName( "death_words" ); writer.Write( this.death_words );
		writer.WritePropertyName( "past_ranking" ); writer.Write( this.past_ranking );
		writer.WritePropertyName( "friend_count" ); writer.Write( this.friend_count );
		writer.WritePropertyName( "friend_max" ); writer.Write( this.friend_max );
		writer.WritePropertyName( "logged_in_at" ); writer.Write( this.logged_in_at );
		writer.WritePropertyName( "code" ); writer.Write( this.code );

		writer.WriteObjectEnd();
	}
}
