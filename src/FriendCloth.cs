/*
 * Holds a cloth's master id, level and experience, with no owner or own id, written as a three-key
 * JSON object.
 */
using System;
using LitJson;

[Serializable]
public class FriendCloth
{
	public Int32 mst_id;

	public Int32 level;

	public Int32 exp;



	public void WriteObject( JsonWriter writer )
	{
		writer.WriteObjectStart();

		writer.WritePropertyName( "mst_id" ); writer.Write( this.mst_id );
		writer.WritePropertyName( "level" ); writer.Write( this.level );
		writer.WritePropertyName( "exp" ); writer.Write( this.exp );

		writer.WriteObjectEnd();
	}
}
