/*
 * Holds one owned unit and orders units by id. Its fields are written as a JSON object, with
 * weapon and cloths as equipment ids rather than nested objects. It has the same fields as
 * EvolutionUnit except rate.
 */
using System;
using LitJson;

[Serializable]
public class Unit : IComparable<Unit>
{
	public Int64 id;
	public Int32 mst_id;

	public Int32 level;
	public Int32 additional_level;
	public Int32          exp;
	public Int32           hp;
	public String last_hp_at;
	public Int32 tiredness;
	public Int32         protect;
	public String last_tiredness_at;
	public Int32 party_id;
	public String expedition_end_at;
	public Int64 weapon;
	public Int64[] cloths;

	#region IComparable<User>

	public int CompareTo(Unit other)
	{
		return JsonRpc.Compare( this.id, other.id );
	}

	#endregion

	#region Search address securer

	/// <summary>
	/// Shared probe object: SearchThunk overwrites only its id and returns it as an id-only key for
	/// CompareTo. The reference is valid until the next call.
	/// </summary>
	public static Unit gSearchThunk = new Unit();
	public static Unit SearchThunk( Int64 _id )
	{
		Unit.gSearchThunk.id = _id;
		return Unit.gSearchThunk;
	}
	#endregion


	/// <summary>
	/// Keys match the field names exactly, so JsonMapper can map this output back into a Unit.
	/// </summary>
	public void WriteObject( JsonWriter writer )
	{
		writer.WriteObjectStart();

		writer.WritePropertyName( "id" ); writer.Write( this.id );
		writer.WritePropertyName( "mst_id" ); writer.Write( this.mst_id );
		writer.WritePropertyName( "level" ); writer.Write( this.level );
		writer.WritePropertyName( "additional_level" ); writer.Write( this.additional_level );
		writer.WritePropertyName( "exp" ); writer.Write( this.exp );
		writer.WritePropertyName( "hp" ); writer.Write( this.hp );
		writer.WritePropertyName( "last_hp_at" ); writer.Write( this.last_hp_at );
		writer.WritePropertyName( "tiredness" ); writer.Write( this.tiredness );
		writer.WritePropertyName( "protect" ); writer.Write( this.protect );
		writer.WritePropertyName( "last_tiredness_at" ); writer.Write( this.last_tiredness_at );
		writer.WritePropertyName( "party_id" ); writer.Write( this.party_id );
		writer.WritePropertyName( "expedition_end_at" ); writer.Write( this.expedition_end_at );
		writer.WritePropertyName( "weapon" ); writer.Write( this.weapon );
		writer.WritePropertyName( "cloths" );
		writer.WriteArrayStart();
		// Null cloths are written as "[]"; ids {5, 9} become [5,9].
		if( this.cloths != null )
		{
			for( var i = 0; i < this.cloths.Length; i++ )
			{ writer.Write( this.cloths[ i ] ); }
		}
		writer.WriteArrayEnd();

		writer.WriteObjectEnd();
	}
}
