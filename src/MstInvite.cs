/*
 * Keeps a list of Param rows read from MessagePack data and looks one up by id through a binary
 * search. The static constructor hooks Unpacker into ObjectPacker for Param, Decode turns a byte
 * array into Param records, and OnEnable publishes the enabled asset as instance. Search only
 * finds rows when list is sorted ascending by id, and Decode does not sort or fill list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MstInvite : ScriptableObject
{
    [Serializable]
    public class Param : IComparable<Param>
    {
        public int id;
        public int inviteId;
        public RewardType typeId;
        public int targetId;
        public int amount;

        public int CompareTo(Param other)
        {
            // Sorts ascending by id: ids 3 and 7 give -4, so 3 comes first.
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

    public static MstInvite instance { get; private set; }

    static MstInvite()
    {
        MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), new MsgPack.ObjectPacker.UnpackDelegate(Unpacker));
    }

    public Param Search(int id)
    {
        int index = list.BinarySearch(Param.SearchThunk(id));
        // BinarySearch returns a negative complement on a miss: for ids [3, 7, 9], id 8 gives ~2 =
        // -3, so null is returned.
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
        var param = new Param();
        for (uint i = 0, count = reader.Length; i < count; i++)
        {
            string key = MsgPack.ObjectPacker.ReadString(packer, reader);
            switch (key)
            {
                case "id": param.id = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "inviteId": param.inviteId = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "typeId": param.typeId = (RewardType)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "targetId": param.targetId = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "amount": param.amount = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                // Values under unrecognised keys are read as strings and dropped so the next key
                // lines up.
                default: MsgPack.ObjectPacker.ReadString(packer, reader); break;
            }
        }
        return param;
    }
}
