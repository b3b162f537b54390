/*
 * Holds a unit as shown on another player's profile, with weapon and cloths as nested objects
 * instead of ids. Units are ordered by id and written to JSON recursively through FriendWeapon and
 * FriendCloth.
 */
using System;
using LitJson;

[Serializable]
public class FriendUnit : IComparable<FriendUnit>
{
	public Int64      id;
	public Int32  mst_id;

	public Int32 level;
	public Int32 exp;
	public Int32  hp;
	public String last_hp_at;
	public Int32 tiredness;
	public String last_tiredness_at;
	public FriendWeapon weapon;
	public FriendCloth[] cloths;

	#region IComparable<User>

	public int CompareTo(FriendUnit other)
	{
		return JsonRpc.Compare( this.id, other.id );
	}

	#endregion

	#region Search address securer

	/// <summary>
	/// Shared id-only probe: each SearchThunk call overwrites this one object's id and returns it
	/// for comparison.
	/// </summary>
	public static FriendUnit gSearchThunk = new FriendUnit();
	public static FriendUnit SearchThunk( Int64 _id )
	{
		FriendUnit.gSearchThunk.id = _id;
		return FriendUnit.gSearchThunk;
	}
	#endregion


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
		writer.WritePropertyName( "last_tiredness_at" ); writer.Write( this.last_tiredness_at );
		// A missing weapon is written as a null value under the "weapon" key.
		writer.WritePropertyName( "weapon" ); if( this.weapon != null ) { this.weapon.WriteObject( writer ); } else { writer.Write( (String)null ); }
		writer.WritePropertyName( "cloths" );
		writer.WriteArrayStart();
		// A null array becomes "[]", and a null element becomes a null entry at its index.
		if( this.cloths != null )
		{
			for( var i = 0; i < this.cloths.Length; i++ )
			{
				if( this.cloths[ i ] != null )
				{ this.cloths[ i ].WriteObject( writer ); }
				else
				{ writer.Write( (String)null ); }
			}
		}
		writer.WriteArrayEnd();

		writer.WriteObjectEnd();
	}
}
