/*
 * Holds Param rows whose startAt and endAt stay as raw strings, plus a banner string, valid flag
 * and description, indexed by id for binary search. The static constructor hooks Unpacker into
 * ObjectPacker so Decode can turn MessagePack maps into these rows. OnEnable publishes the asset
 * through instance, and Search expects list sorted ascending by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MstLoginSpecialBonus : ScriptableObject
{
    [Serializable]
    public class Param : IComparable<Param>
    {
        public int id;
        /// <summary>
        /// Kept exactly as read; nothing here parses it into a date.
        /// </summary>
        public string startAt;
        public string endAt;
        public string bannerUrl;
        public int valid;
        public string description;

        public int CompareTo(Param other)
        {
            return id - other.id;
        }

        static public Param gSearchThunk = new Param();

        static public Param SearchThunk(int _id)
        {
            // Only id is set on the probe, since CompareTo reads no other field.
            gSearchThunk.id = _id;
            return gSearchThunk;
        }
    }

    public List<Param> list = new List<Param>();

    public static MstLoginSpecialBonus instance { get; private set; }

    static MstLoginSpecialBonus()
    {
        MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), new MsgPack.ObjectPacker.UnpackDelegate(Unpacker));
    }

    public Param Search(int id)
    {
        int index = list.BinarySearch(Param.SearchThunk(id));
        return (0 > index) ? null : list[index];
    }
    void OnEnable()
    {
        instance = this;
    }
    public static Param[] Decode (byte[] data)
    {
        var packer = new MsgPack.ObjectPacker();
        return packer.Unpack<Param[]>(data);
    }
    static object Unpacker(MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader)
    {
        // Read advances to the record's first token; a non-map token throws FormatException before
        // any Param is made.
        if (!reader.Read() || !reader.IsMap())
        {
            throw new FormatException();
        }
        var param = new Param();
        for (uint i = 0, count = reader.Length; i < count; i++)
        {
            string key = MsgPack.ObjectPacker.ReadString(packer, reader);
            switch (key)
            {
                case "id": param.id = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "startAt": param.startAt = MsgPack.ObjectPacker.ReadString(packer, reader); break;
                case "endAt": param.endAt = MsgPack.ObjectPacker.ReadString(packer, reader); break;
                case "bannerUrl": param.bannerUrl = MsgPack.ObjectPacker.ReadString(packer, reader); break;
                // Stored as the raw int; no value is checked here.
                case "valid": param.valid = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "description": param.description = MsgPack.ObjectPacker.ReadString(packer, reader); break;
                default: MsgPack.ObjectPacker.ReadString(packer, reader); break;
            }
        }
        return param;
    }
}
