/*
 * Holds one owned weapon record and orders records by id. All six fields, including the owning
 * unit id, are written as one JSON object.
 */
using System;
using LitJson;

[Serializable]
public class Weapon : IComparable<Weapon>
{
	public Int64 id;
	public Int32 mst_id;

	public Int32 level;
	public Int32 exp;
	public Int64 unit_id;
	public Int32 protect;

	#region IComparable<User>

	public int CompareTo(Weapon other)
	{
		return JsonRpc.Compare( this.id, other.id );
	}

	#endregion

	#region Search address securer

	/// <summary>
	/// Single shared instance: SearchThunk sets only its id and returns it as an id-only key for
	/// CompareTo. The next call overwrites that id.
	/// </summary>
	public static Weapon gSearchThunk = new Weapon();
	public static Weapon SearchThunk( Int64 _id )
	{
		Weapon.gSearchThunk.id = _id;
		return Weapon.gSearchThunk;
	}
	#endregion


	/// <summary>
	/// Keys mirror the field names, so JsonMapper can turn this output back into a Weapon.
	/// </summary>
	public void WriteObject( JsonWriter writer )
	{
		writer.WriteObjectStart();

		writer.WritePropertyName( "id" ); writer.Write( this.id );
		writer.WritePropertyName( "mst_id" ); writer.Write( this.mst_id );
		writer.WritePropertyName( "level" ); writer.Write( this.level );
		writer.WritePropertyName( "exp" ); writer.Write( this.exp );
		writer.WritePropertyName( "unit_id" ); writer.Write( this.unit_id );
		writer.WritePropertyName( "protect" ); writer.Write( this.protect );

		writer.WriteObjectEnd();
	}
}
