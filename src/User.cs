/*
 * Holds the player's own account record and orders records by id. Every field is written as one
 * flat JSON object in declaration order. Unlike Friend it nests no objects: the leader and fairy
 * units are referred to by 64-bit ids.
 */
using System;
using LitJson;

[Serializable]
public class User : IComparable< User >
{
	public Int64   id;
	public String  name;

	public Int32        level;
	public Int32          exp;

	public Int32          vel;
	public Int32          zec;
	public Int32 respect_point;

	public Int32 active_point;
	public String last_active_point_at;
	public Int32 max_active_point;
	public Int64       leader_unit_id;
	public Int64       fairy_unit_id;
	public Int32        additional_unit;
	public Int32   additional_equipment;

	public Int32      coeficent_default_zec;
	public Int32      coeficent_setting_zec;
	public Int32    active_point_recovery_vel;
	public String   update_mission_cleared_at;
	public Single    unit_hp_recover_interval;
	public Int32  active_point_recover_interval;
	public String                    comment;
	public String                entry_words;
	public String                skill_words;
	public String                 help_words;
	public String                death_words;
	public Int32 past_ranking;
	public String                logged_in_at;


	#region IComparable<User>

	/// <summary>
	/// Orders by id alone, so two records with the same id compare equal whatever their other
	/// fields hold.
	/// </summary>
	public int CompareTo(User other)
	{
		return JsonRpc.Compare( this.id, other.id );
	}

	#endregion



	#region Search address securer

	/// <summary>
	/// Shared id-only probe. Each SearchThunk call overwrites the id left by the previous call, so
	/// the returned reference works as a key only until the next call.
	/// </summary>
	public static User gSearchThunk = new User();
	public static User SearchThunk( Int64 _id )
	{
		User.gSearchThunk.id = _id;
		return User.gSearchThunk;
	}
	#endregion



	/// <summary>
	/// Keys are spelled exactly as the fields, including coeficent_default_zec and
	/// coeficent_setting_zec, so JsonMapper.ToObject&lt;User&gt; can map the output back field for
	/// field. Renaming a field without changing its key breaks that round trip.
	/// </summary>
	public void WriteObject( JsonWriter writer )
	{
		writer.WriteObjectStart();

		writer.WritePropertyName( "id" ); writer.Write( this.id );
		writer.WritePropertyName( "name" ); writer.Write( this.name );
		writer.WritePropertyName( "level" ); writer.Write( this.level );
		writer.WritePropertyName( "exp" ); writer.Write( this.exp );
		writer.WritePropertyName( "vel" ); writer.Write( this.vel );
		writer.WritePropertyName( "zec" ); writer.Write( this.zec );
		writer.WritePropertyName( "respect_point" ); writer.Write( this.respect_point );
		writer.WritePropertyName( "active_point" ); writer.Write( this.active_point );
		writer.WritePropertyName( "last_active_point_at" ); writer.Write( this.last_active_point_at );
		writer.WritePropertyName( "max_active_point" ); writer.Write( this.max_active_point );
		writer.WritePropertyName( "leader_unit_id" ); writer.Write( this.leader_unit_id );
		writer.WritePropertyName( "fairy_unit_id" ); writer.Write( this.fairy_unit_id );
		writer.WritePropertyName( "additional_unit" ); writer.Write( this.additional_unit );
		writer.WritePropertyName( "additional_equipment" ); writer.Write( this.additional_equipment );
		writer.WritePropertyName( "coeficent_default_zec" ); writer.Write( this.coeficent_default_zec );
		writer.WritePropertyName( "coeficent_setting_zec" ); writer.Write( this.coeficent_setting_zec );
		writer.WritePropertyName( "active_point_recovery_vel" ); writer.Write( this.active_point_recovery_vel );
		writer.WritePropertyName( "update_mission_cleared_at" ); writer.Write( this.update_mission_cleared_at );
		writer.WritePropertyName( "unit_hp_recover_interval" ); writer.Write( this.unit_hp_recover_interval );
		writer.WritePropertyName( "active_point_recover_interval" ); writer.Write( this.active_point_recover_interval );
		writer.WritePropertyName( "comment" ); writer.Write( this.comment );
		writer.WritePropertyName( "entry_words" ); writer.Write( this.entry_words );
		writer.WritePropertyName( "skill_words" ); writer.Write( this.skill_words );
		writer.WritePropertyName( "help_words" ); writer.Write( this.help_words );
		writer.WritePropertyName( "death_words" ); writer.Write( this.death_words );
		writer.WritePropertyName( "past_ranking" ); writer.Write( this.past_ranking );
		writer.WritePropertyName( "logged_in_at" ); writer.Write( this.logged_in_at );

		writer.WriteObjectEnd();
	}
}
