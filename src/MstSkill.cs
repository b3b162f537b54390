/*
 * Keeps a table of skill records in a Unity ScriptableObject and builds those records from
 * MessagePack bytes. The static constructor registers Unpacker with MsgPack.ObjectPacker for the
 * Param type, and C# runs it before any static member such as Decode is used. Decode then asks a
 * fresh packer for a Param array. Search finds records in list by binary search on id, so whatever
 * fills list must keep it in ascending id order. OnEnable publishes the loaded asset through the
 * static instance property.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class MstSkill : ScriptableObject
{
    [Serializable]
    public class Param : System.IComparable<Param>
    {
        public Int32 id;
        
        public SkillType skillType;

        public SkillLimiterType skillLimiterType;

        public string param1;

        public string param2;

        public string param3;

        public string param4;

        public string param5;

        public string param6;

        public string param7;

        public string param8;

        public string param9;

        public string param10;

        public string skillName;

        public string description;
		/// <summary>
		/// One shared key object is reused by every search so that lookups don't allocate. Each
		/// SearchThunk call overwrites its id, so the returned object is only good as a search key
		/// and must never be stored in list.
		/// </summary>
		static public Param gSearchThunk = new Param ();
		/// <summary>
		/// Orders by id alone. For ids 7 and 3 it returns 4, so 7 sorts after 3; equal ids return
		/// 0, which BinarySearch treats as a match.
		/// </summary>
		public int CompareTo(Param other)
		{
			return id - other.id;	
		}
		static public Param SearchThunk(Int32 _id)
		{
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
    }
    public List<Param> list = new List<Param>();

    static public MstSkill instance { get; private set; }
     
    static MstSkill ()
    {
        MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), Unpacker);
    }

    public MstSkill.Param Search(int id)
    {
	    // BinarySearch returns a negative value when no entry has the id, and that becomes null
	    // here. If ids are duplicated, any one of the matching entries may be returned.
	    int i = list.BinarySearch(Param.SearchThunk(id));
	    return i < 0 ? null: list[i];
    }

    void OnEnable()
    {
        instance = this;
    }

    static public MstSkill.Param[] Decode(byte[] data)
    {
        MsgPack.ObjectPacker unpacker = new MsgPack.ObjectPacker();
        return unpacker.Unpack<MstSkill.Param[]>(data);
    }

	static private object Unpacker(MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader)
	{
		if (reader.Read() == false || reader.IsMap() == false)
        {
            throw new FormatException();
        }
        Param rec = new Param();

        // reader.Length is the number of key/value pairs in the map, and counting down consumes
        // exactly that many. A key missing from the data leaves its field at 0 or null, and a
        // repeated key lets the later value win.
        for(uint fi = reader.Length; fi > 0; --fi)
        {
            string fieldName = MsgPack.ObjectPacker.ReadString(packer, reader);
            switch (fieldName)
            {
                case "id":
                    rec.id = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;
                
                case "skillType":
                    rec.skillType = (SkillType)MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "skillLimiterType":
                    rec.skillLimiterType = (SkillLimiterType)MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "param1":
                    rec.param1 = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "param2":
                    rec.param2 = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "param3":
                    rec.param3 = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "param4":
                    rec.param4 = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "param5":
                    rec.param5 = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "param6":
                    rec.param6 = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "param7":
                    rec.param7 = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "param8":
                    rec.param8 = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "param9":
                    rec.param9 = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "param10":
                    rec.param10 = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "skillName":
                    rec.skillName = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "description":
                    rec.description = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;
                default:
                    // The value of an unrecognised key is still read, so that the next pass of the
                    // loop starts on a key instead of a leftover value.
                    MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;
            }
        }
        return rec;
    }
}
