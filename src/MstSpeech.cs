/*
 * Stores speech records in a Unity ScriptableObject and fills them from MessagePack bytes. The
 * static constructor hooks Unpacker into MsgPack.ObjectPacker for Param before Decode can run, and
 * Decode unpacks a whole Param array in one call. Unpacker maps each key of a record's map to a
 * field, reading ints, floats, an enum or strings as the field needs. Search needs list sorted by
 * ascending id, because it uses a binary search.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class MstSpeech : ScriptableObject
{
    [Serializable]
    public class Param : System.IComparable<Param>
    {
        public Int32 id;
        
        public Int32 stageId;

        public Int32 mapId;

        public SpeechTrigger speechTrigger;

        public Int32 targetId;

        public Int32 iconId;

        public float optionParam1;

        public float duration;

        public string messageA;

        public string messageB;

        public string messageC;

        public string voiceA;

        public string voiceB;

        public string voiceC;
		/// <summary>
		/// The same key instance serves every lookup and has its id rewritten each time, so it must
		/// never end up inside list.
		/// </summary>
		static public Param gSearchThunk = new Param ();
		public int CompareTo(Param other)
		{
			// Returns a negative, zero or positive difference of ids. For example, 4 versus 9
			// gives -5, placing 4 before 9.
			return id - other.id;	
		}
		static public Param SearchThunk(Int32 _id)
		{
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
    }
    public List<Param> list = new List<Param>();

    static public MstSpeech instance { get; private set; }
     
    static MstSpeech ()
    {
        MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), Unpacker);
    }

    public MstSpeech.Param Search(int id)
    {
	    // A negative result from BinarySearch means no match, and it is turned into null. A list
	    // out of id order can miss records that are present.
	    int i = list.BinarySearch(Param.SearchThunk(id));
	    return i < 0 ? null: list[i];
    }

    void OnEnable()
    {
        instance = this;
    }

    static public MstSpeech.Param[] Decode(byte[] data)
    {
        MsgPack.ObjectPacker unpacker = new MsgPack.ObjectPacker();
        return unpacker.Unpack<MstSpeech.Param[]>(data);
    }

	static private object Unpacker(MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader)
	{
		// Every record has to arrive as a map; anything else raises FormatException.
		if (reader.Read() == false || reader.IsMap() == false)
        {
            throw new FormatException();
        }
        Param rec = new Param();

        for(uint fi = reader.Length; fi > 0; --fi)
        {
            string fieldName = MsgPack.ObjectPacker.ReadString(packer, reader);
            switch (fieldName)
            {
                case "id":
                    rec.id = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;
                
                case "stageId":
                    rec.stageId = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "mapId":
                    rec.mapId = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "speechTrigger":
                    // The int is cast straight to SpeechTrigger, so numbers with no named member
                    // are still stored.
                    rec.speechTrigger = (SpeechTrigger)MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "targetId":
                    rec.targetId = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "iconId":
                    rec.iconId = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "optionParam1":
                    // optionParam1 and duration are the only float fields and use ReadFloat; the
                    // rest are read as int or string.
                    rec.optionParam1 = MsgPack.ObjectPacker.ReadFloat(packer, reader);
                    break;

                case "duration":
                    rec.duration = MsgPack.ObjectPacker.ReadFloat(packer, reader);
                    break;

                case "messageA":
                    rec.messageA = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "messageB":
                    rec.messageB = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "messageC":
                    rec.messageC = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "voiceA":
                    rec.voiceA = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "voiceB":
                    rec.voiceB = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "voiceC":
                    rec.voiceC = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;
                default:
                    // Reads and drops the value of an unknown key so the following key is read in
                    // order.
                    MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;
            }
        }
        return rec;
    }
}
