/*
 * Holds rows as Param records in list, with Search finding a row by id through a binary search
 * that assumes ascending id order. Decode unpacks a byte array into a fresh Param array, using the
 * Unpacker that the static constructor hooks into ObjectPacker, and leaves list untouched.
 * OnEnable stores the enabled asset in instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MstItem : ScriptableObject
{
    [Serializable]
    public class Param : IComparable<Param>
    {
        public int id;
        public int rarity;
        public ItemType type;
        public ItemSubType subType;
        public string name;
        public string text;
        public int param;
        public int param2;
        public int param3;
        public int param4;
        public int sellFlag;
        public int sellPrice;
        public int dropEffect;
        public int maxPossession;

        public int CompareTo(Param other)
        {
            return id - other.id;
        }

        /// <summary>
        /// One probe object is shared by every SearchThunk call; each call overwrites its id, so
        /// the returned reference holds that id only until the next call.
        /// </summary>
        static public Param gSearchThunk = new Param();

        static public Param SearchThunk(int _id)
        {
            gSearchThunk.id = _id;
            return gSearchThunk;
        }
    }

    public List<Param> list = new List<Param>();

    public static MstItem instance { get; private set; }

    static MstItem()
    {
        // Runs before any static member such as Decode is first used, so the delegate is in place
        // before unpacking starts.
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
        // Each record must begin with a map; any other token, or a failed Read, aborts with
        // FormatException.
        if (!reader.Read() || !reader.IsMap())
        {
            throw new FormatException();
        }
        var param = new Param();
        // Each pass consumes one key and then its value, so the loop treats reader.Length as the
        // count of pairs; an empty map returns a Param with every field at its default.
        for (uint i = 0, count = reader.Length; i < count; i++)
        {
            string key = MsgPack.ObjectPacker.ReadString(packer, reader);
            switch (key)
            {
                case "id": param.id = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "rarity": param.rarity = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                // The int is cast straight to the enum, so an undefined number is kept as is.
                case "type": param.type = (ItemType)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "subType": param.subType = (ItemSubType)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "name": param.name = MsgPack.ObjectPacker.ReadString(packer, reader); break;
                case "text": param.text = MsgPack.ObjectPacker.ReadString(packer, reader); break;
                case "param": param.param = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "param2": param.param2 = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "param3": param.param3 = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "param4": param.param4 = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "sellFlag": param.sellFlag = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "sellPrice": param.sellPrice = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "dropEffect": param.dropEffect = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "maxPossession": param.maxPossession = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                default: MsgPack.ObjectPacker.ReadString(packer, reader); break;
            }
        }
        return param;
    }
}
