/*
 * Pairs a unit id with the ids of its equipment and writes both as one JSON object.
 */
using System;
using LitJson;

[Serializable]
public class EquipmentList
{
	public Int64 unit_id;

	public Int64[] equipment_ids;



	public void WriteObject( JsonWriter writer )
	{
		writer.WriteObjectStart();

		writer.WritePropertyName( "unit_id" ); writer.Write( this.unit_id );
		writer.WritePropertyName( "equipment_ids" );
		writer.WriteArrayStart();
		// A null id array is written as an empty array.
		if( this.equipment_ids != null )
		{
			for( var i = 0; i < this.equipment_ids.Length; i++ )
			{ writer.Write( this.equipment_ids[ i ] ); }
		}
		writer.WriteArrayEnd();

		writer.WriteObjectEnd();
	}
}
