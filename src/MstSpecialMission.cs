/*
 * Holds special mission records in a Unity ScriptableObject and decodes them from MessagePack
 * data. Registering Unpacker in the static constructor links the Param type to a custom reader
 * that fills each record one field at a time from a map. Decode returns the decoded records as an
 * array. Search looks one up by id through a binary search of list, which depends on list being
 * sorted by id. The most recently enabled asset becomes the shared instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class MstSpecialMission : ScriptableObject
{
    [Serializable]
    public class Param : System.IComparable<Param>
    {
        public Int32 id;
        
        public string name;

        public string details;

        public string endcredits;

        public string openBanner;

        public string closedBanner;

        public Int32 eventType;

        public Int32 mstWorldId;

        public Int32 mstRaidEventId;

        public Int32 valid;

        public string startAt;

        public string endAt;

        public string expiresAt;

        public string openSignUrl;

        public string closedSignUrl;
		/// <summary>
		/// A single static key object is shared by all Search calls; SearchThunk writes the wanted
		/// id into it and hands it to BinarySearch, so no new object is made per lookup.
		/// </summary>
		static public Param gSearchThunk = new Param ();
		public int CompareTo(Param other)
		{
			// Comparison uses only id: comparing id 10 with id 12 gives -2, so 10 comes first.
			// Other fields play no part in ordering or matching.
			return id - other.id;	
		}
		static public Param SearchThunk(Int32 _id)
		{
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
    }
    public List<Param> list = new List<Param>();

    /// <summary>
    /// Assigned in OnEnable, so it stays null until an asset of this type has been enabled.
    /// </summary>
    static public MstSpecialMission instance { get; private set; }
     
    static MstSpecialMission ()
    {
        MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), Unpacker);
    }

    public MstSpecialMission.Param Search(int id)
    {
	    // A negative index from BinarySearch means the id is absent, and the method returns null
	    // rather than throwing.
	    int i = list.BinarySearch(Param.SearchThunk(id));
	    return i < 0 ? null: list[i];
    }

    void OnEnable()
    {
        instance = this;
    }

    static public MstSpecialMission.Param[] Decode(byte[] data)
    {
        MsgPack.ObjectPacker unpacker = new MsgPack.ObjectPacker();
        return unpacker.Unpack<MstSpecialMission.Param[]>(data);
    }

	static private object Unpacker(MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader)
	{
		// Read advances to the next value, and it must be a map. End of data or any other value
		// type raises FormatException and stops the decode.
		if (reader.Read() == false || reader.IsMap() == false)
        {
            throw new FormatException();
        }
        Param rec = new Param();

        // Loops once per key/value pair in the map; each pass reads the key first, then the value
        // that belongs to it.
        for(uint fi = reader.Length; fi > 0; --fi)
        {
            string fieldName = MsgPack.ObjectPacker.ReadString(packer, reader);
            switch (fieldName)
            {
                case "id":
                    rec.id = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;
                
                case "name":
                    rec.name = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "details":
                    rec.details = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "endcredits":
                    rec.endcredits = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "openBanner":
                    rec.openBanner = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "closedBanner":
                    rec.closedBanner = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "eventType":
                    rec.eventType = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "mstWorldId":
                    rec.mstWorldId = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "mstRaidEventId":
                    rec.mstRaidEventId = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "valid":
                    rec.valid = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "startAt":
                    // startAt, endAt and expiresAt are kept as the raw strings from the data, with
                    // no parsing into times here.
                    rec.startAt = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "endAt":
                    rec.endAt = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "expiresAt":
                    rec.expiresAt = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "openSignUrl":
                    rec.openSignUrl = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "closedSignUrl":
                    rec.closedSignUrl = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;
                default:
                    // The value of an unknown key is consumed and discarded so the reader stays
                    // aligned with the next key.
                    MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;
            }
        }
        return rec;
    }
}
