/*
 * Holds Param rows carrying a map model, MapType, six int flags and a WinningCondition, each found
 * by id through a binary search over list. A static constructor hooks Unpacker into ObjectPacker
 * so Decode can rebuild rows from MessagePack maps; Decode returns a new array and leaves list
 * alone. OnEnable publishes the asset as instance, and Search needs list sorted by ascending id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MstMap : ScriptableObject
{
    [Serializable]
    public class Param : IComparable<Param>
    {
        public int id;
        public int mapModel;
        public MapType mapType;
        /// <summary>
        /// The flags are plain ints as read; nothing here limits them to 0 or 1.
        /// </summary>
        public int plainFlag;
        public int wastelandFlag;
        public int desertFlag;
        public int waterFlag;
        public int bushFlag;
        public int airFlag;
        public WinningCondition winningCondition;

        public int CompareTo(Param other)
        {
            // The sign of id - other.id sets the order: ids 8 and 5 give 3, so 8 follows 5.
            return id - other.id;
        }

        static public Param gSearchThunk = new Param();

        static public Param SearchThunk(int _id)
        {
            // Mutates the one static probe; the same object is returned on every call.
            gSearchThunk.id = _id;
            return gSearchThunk;
        }
    }

    public List<Param> list = new List<Param>();

    public static MstMap instance { get; private set; }

    static MstMap()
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
        // Stops with FormatException unless Read succeeds and the token is a map, so no Param is
        // built for such input.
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
                case "mapModel": param.mapModel = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "mapType": param.mapType = (MapType)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "plainFlag": param.plainFlag = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "wastelandFlag": param.wastelandFlag = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "desertFlag": param.desertFlag = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "waterFlag": param.waterFlag = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "bushFlag": param.bushFlag = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "airFlag": param.airFlag = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                // Any int becomes a WinningCondition, including values the enum does not define.
                case "winningCondition": param.winningCondition = (WinningCondition)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                default: MsgPack.ObjectPacker.ReadString(packer, reader); break;
            }
        }
        return param;
    }
}
