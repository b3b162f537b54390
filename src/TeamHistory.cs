/*
 * Stores team records that each hold unit and friend IDs, plus an index, and writes them out as a
 * LitJson object. In the output, each record's two arrays are padded with zeros or cut short to
 * unitCount and friendCount entries.
 */
using System.Collections.Generic;
using UnityEngine;

//
// Team history
//

public class TeamHistoryRecord
{
	public List<long> units = new List<long>();
	public List<long> friends = new List<long>();
}

public class TeamHistory
{
	public int index;
	public List<TeamHistoryRecord> records = new List<TeamHistoryRecord>();

	public void WriteObject(LitJson.JsonWriter writer, int unitCount, int friendCount)
	{
		writer.WriteObjectStart();
		{
			writer.WritePropertyName("index"); writer.Write(index);
			writer.WritePropertyName("records");
			writer.WriteArrayStart();
			{
				for (int i=0; i<records.Count; ++i)
				{
					writer.WriteObjectStart();
					{
						writer.WritePropertyName("units");
						writer.WriteArrayStart();
						{
							int u=0;
							// Writes at most unitCount stored IDs and then zeros. For example,
							// unitCount 5 with 3 units writes three IDs and two zeros, while 7
							// units writes only the first five.
							for (int c=Mathf.Min(unitCount, records[i].units.Count); u<c; ++u) writer.Write(records[i].units[u]);
							for (int c=unitCount; u<c; ++u) writer.Write(0L);
						}
						writer.WriteArrayEnd();
						writer.WritePropertyName("friends");
						writer.WriteArrayStart();
						{
							int f=0;
							// Pads or cuts the friend IDs to friendCount in the same way, with 0
							// filling the empty slots.
							for (int c=Mathf.Min(friendCount, records[i].friends.Count); f<c; ++f) writer.Write(records[i].friends[f]);
							for (int c=friendCount; f<c; ++f) writer.Write(0L);
						}
						writer.WriteArrayEnd();
					}
					writer.WriteObjectEnd();
				}
			}
			writer.WriteArrayEnd();
		}
		writer.WriteObjectEnd();
	}
}
