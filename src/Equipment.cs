/*
 * Groups cloths and weapons and writes them as a JSON object with two arrays. Each element's own
 * WriteObject produces its entry.
 */
using System;
using LitJson;

[Serializable]
public class Equipment
{
	public Cloth[] cloths;

	public Weapon[] weapons;


	public void WriteObject( JsonWriter writer )
	{
		writer.WriteObjectStart();

		writer.WritePropertyName( "cloths" );
		writer.WriteArrayStart();
		// A null array still yields "[]", so both keys always appear in the output.
		if( this.cloths != null )
		{
			for( var i = 0; i < this.cloths.Length; i++ )
			{
				// A null slot becomes JSON null, so later elements keep their original index.
				if( this.cloths[ i ] != null )
				{ this.cloths[ i ].WriteObject( writer ); }
				else
				{ writer.Write( (String)null ); }
			}
		}
		writer.WriteArrayEnd();
		writer.WritePropertyName( "weapons" );
		writer.WriteArrayStart();
		if( this.weapons != null )
		{
			for( var i = 0; i < this.weapons.Length; i++ )
			{
				if( this.weapons[ i ] != null )
				{ this.weapons[ i ].WriteObject( writer ); }
				else
				{ writer.Write( (String)null ); }
			}
		}
		writer.WriteArrayEnd();

		writer.WriteObjectEnd();
	}
}
