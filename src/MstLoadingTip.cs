/*
 * Stores Param rows and resolves one by id with List.BinarySearch, returning null when no row
 * matches. A static constructor registers Unpacker with ObjectPacker for Param so Decode can build
 * records from MessagePack maps. OnEnable makes the most recently enabled asset the shared
 * instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MstLoadingTip : ScriptableObject
{
    [Serializable]
    public class Param : IComparable<Param>
    {
        public int id;
        public string text;
        public int mstUnitId;
        public int category;
        public int priority;
        public int stageId;

        public int CompareTo(Param other)
        {
            // Negative, zero or positive as this id is below, equal to or above the other; list
            // must follow this order for Search to work.
            return id - other.id;
        }

        static public Param gSearchThunk = new Param();

        static public Param SearchThunk(int _id)
        {
            // Writes into the single static probe rather than allocating a new Param per lookup.
            gSearchThunk.id = _id;
            return gSearchThunk;
        }
    }

    public List<Param> list = new List<Param>();

    public static MstLoadingTip instance { get; private set; }

    static MstLoadingTip()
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
        // Each enabled asset replaces the previous one in instance.
        instance = this;
    }
    public static Param[] Decode (byte[] data)
    {
        var packer = new MsgPack.ObjectPacker();
        return packer.Unpack<Param[]>(data);
    }
    static object Unpacker(MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader)
    {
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
                // Text fields are read with ReadString; a key absent from the map leaves the field
                // null.
                case "text": param.text = MsgPack.ObjectPacker.ReadString(packer, reader); break;
                case "mstUnitId": param.mstUnitId = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "category": param.category = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "priority": param.priority = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "stageId": param.stageId = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                default: MsgPack.ObjectPacker.ReadString(packer, reader); break;
            }
        }
        return param;
    }
}
