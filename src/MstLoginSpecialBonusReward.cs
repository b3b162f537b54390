/*
 * Keeps Param rows of groupId, RewardType, targetId and amount, looked up by id with a binary
 * search over list. The static constructor registers Unpacker with ObjectPacker, and Decode then
 * maps each MessagePack map to one Param. OnEnable assigns instance; Search requires list sorted
 * ascending by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MstLoginSpecialBonusReward : ScriptableObject
{
    [Serializable]
    public class Param : IComparable<Param>
    {
        public int id;
        /// <summary>
        /// Not part of the ordering, so Search cannot find rows by groupId.
        /// </summary>
        public int groupId;
        public RewardType typeId;
        public int targetId;
        public int amount;

        public int CompareTo(Param other)
        {
            return id - other.id;
        }

        static public Param gSearchThunk = new Param();

        static public Param SearchThunk(int _id)
        {
            gSearchThunk.id = _id;
            return gSearchThunk;
        }
    }

    public List<Param> list = new List<Param>();

    public static MstLoginSpecialBonusReward instance { get; private set; }

    static MstLoginSpecialBonusReward()
    {
        MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), new MsgPack.ObjectPacker.UnpackDelegate(Unpacker));
    }

    public Param Search(int id)
    {
        int index = list.BinarySearch(Param.SearchThunk(id));
        // For ids [2, 4, 6], id 6 gives index 2 and that row; id 1 gives ~0 = -1 and null.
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
        if (!reader.Read() || !reader.IsMap())
        {
            throw new FormatException();
        }
        // Fields whose keys never appear keep their defaults: 0 for ints and the enum value 0 for
        // typeId.
        var param = new Param();
        for (uint i = 0, count = reader.Length; i < count; i++)
        {
            string key = MsgPack.ObjectPacker.ReadString(packer, reader);
            switch (key)
            {
                case "id": param.id = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "groupId": param.groupId = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                // Cast from int with no check that the value is a defined RewardType.
                case "typeId": param.typeId = (RewardType)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "targetId": param.targetId = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "amount": param.amount = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                default: MsgPack.ObjectPacker.ReadString(packer, reader); break;
            }
        }
        return param;
    }
}
