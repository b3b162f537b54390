/*
 * Holds the core stats of a unit, with no party, expedition or equipment fields. Records are
 * ordered by id and written as a flat nine-key JSON object.
 */
using System;
using LitJson;

[Serializable]
public class UnitBase : IComparable<UnitBase>
{
	public Int64 id;
	public Int32 mst_id;

	public Int32 level;
	public Int32 exp;
	public Int32 hp;
	public String last_hp_at;
	public Int32 tiredness;
	public Int32 protect;
	public String last_tiredness_at;

	#region IComparable<User>

	public int CompareTo(UnitBase other)
	{
		return JsonRpc.Compare( this.id, other.id );
	}

	#endregion

	#region Search address securer

	/// <summary>
	/// One shared instance: each SearchThunk call rewrites its id and hands it back as a comparison
	/// key that holds only that id.
	/// </summary>
	public static UnitBase gSearchThunk = new UnitBase();
	public static UnitBase SearchThunk( Int64 _id )
	{
		UnitBase.gSearchThunk.id = _id;
		return UnitBase.gSearchThunk;
	}
	#endregion


	/// <summary>
	/// Keys equal the field names, keeping the output readable back through JsonMapper.
	/// </summary>
	public void WriteObject( JsonWriter writer )
	{
		writer.WriteObjectStart();

		writer.WritePropertyName( "id" ); writer.Write( this.id );
		writer.WritePropertyName( "mst_id" ); writer.Write( this.mst_id );
		writer.WritePropertyName( "level" ); writer.Write( this.level );
		writer.WritePropertyName( "exp" ); writer.Write( this.exp );
		writer.WritePropertyName( "hp" ); writer.Write( this.hp );
		writer.WritePropertyName( "last_hp_at" ); writer.Write( this.last_hp_at );
		writer.WritePropertyName( "tiredness" ); writer.Write( this.tiredness );
		writer.WritePropertyName( "protect" ); writer.Write( this.protect );
		writer.WritePropertyName( "last_tiredness_at" ); writer.Write( this.last_tiredness_at );

		writer.WriteObjectEnd();
	}
}
