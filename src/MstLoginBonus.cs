/*
 * Keeps Param rows pairing a RewardType, target id and amount with a TreasureBoxType and two
 * message strings, looked up by id through a binary search over list. Unpacker, registered with
 * ObjectPacker by the static constructor, fills one Param per MessagePack map for Decode. Search
 * needs list sorted ascending by id; instance points at the last enabled asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MstLoginBonus : ScriptableObject
{
    [Serializable]
    public class Param : IComparable<Param>
    {
        public int id;
        public RewardType typeId;
        public int targetId;
        public int amount;
        public TreasureBoxType treasureBoxType;
        public string beforeMessage;
        public string message;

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

    public static MstLoginBonus instance { get; private set; }

    static MstLoginBonus()
    {
        MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), new MsgPack.ObjectPacker.UnpackDelegate(Unpacker));
    }

    public Param Search(int id)
    {
        int index = list.BinarySearch(Param.SearchThunk(id));
        // A non-negative index means a hit; for ids [1, 2, 5], id 4 gives ~2 = -3 and so null.
        return (0 > index) ? null : list[index];
    }
    void OnEnable()
    {
        instance = this;
    }
    public static Param[] Decode (byte[] data)
    {
        var packer = new MsgPack.ObjectPacker();
        // A new ObjectPacker is made per call; the result is a separate array, not written into
        // list.
        return packer.Unpack<Param[]>(data);
    }
    static object Unpacker(MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader)
    {
        if (!reader.Read() || !reader.IsMap())
        {
            throw new FormatException();
        }
        var param = new Param();
        // A later duplicate key overwrites the earlier value, since each pair is applied in read
        // order.
        for (uint i = 0, count = reader.Length; i < count; i++)
        {
            string key = MsgPack.ObjectPacker.ReadString(packer, reader);
            switch (key)
            {
                case "id": param.id = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "typeId": param.typeId = (RewardType)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "targetId": param.targetId = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "amount": param.amount = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                // No range check: any int read becomes a TreasureBoxType value, defined or not.
                case "treasureBoxType": param.treasureBoxType = (TreasureBoxType)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "beforeMessage": param.beforeMessage = MsgPack.ObjectPacker.ReadString(packer, reader); break;
                case "message": param.message = MsgPack.ObjectPacker.ReadString(packer, reader); break;
                default: MsgPack.ObjectPacker.ReadString(packer, reader); break;
            }
        }
        return param;
    }
}
