/*
 * Stores Param rows keyed by id, each also carrying mstLoginSpecialId, loginBonusNum,
 * rewardGroupId, a TreasureBoxType, two strings and pickup. Decode unpacks MessagePack bytes
 * through the Unpacker that the static constructor registers with ObjectPacker, yielding one Param
 * per map. Search binary-searches list and needs it sorted ascending by id; OnEnable sets
 * instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MstLoginSpecialBonusList : ScriptableObject
{
    [Serializable]
    public class Param : IComparable<Param>
    {
        public int id;
        public int mstLoginSpecialId;
        public int loginBonusNum;
        public int rewardGroupId;
        public TreasureBoxType treasureBoxType;
        public string message;
        public string imgUrl;
        public int pickup;

        public int CompareTo(Param other)
        {
            // Ascending by id, e.g. 10 against 4 gives 6, so 10 sorts after 4.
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

    public static MstLoginSpecialBonusList instance { get; private set; }

    static MstLoginSpecialBonusList()
    {
        MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), new MsgPack.ObjectPacker.UnpackDelegate(Unpacker));
    }

    public Param Search(int id)
    {
        int index = list.BinarySearch(Param.SearchThunk(id));
        // The probe from SearchThunk is compared with list rows; a miss (negative index) returns
        // null.
        return (0 > index) ? null : list[index];
    }
    void OnEnable()
    {
        // instance tracks whichever asset Unity enabled most recently.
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
        // count is taken once from reader.Length before any key is read; each pass reads one key,
        // then the matching value.
        for (uint i = 0, count = reader.Length; i < count; i++)
        {
            string key = MsgPack.ObjectPacker.ReadString(packer, reader);
            switch (key)
            {
                case "id": param.id = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "mstLoginSpecialId": param.mstLoginSpecialId = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "loginBonusNum": param.loginBonusNum = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "rewardGroupId": param.rewardGroupId = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "treasureBoxType": param.treasureBoxType = (TreasureBoxType)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                case "message": param.message = MsgPack.ObjectPacker.ReadString(packer, reader); break;
                case "imgUrl": param.imgUrl = MsgPack.ObjectPacker.ReadString(packer, reader); break;
                case "pickup": param.pickup = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
                // An unknown key's value is consumed with ReadString so the reader stays aligned
                // with the next key.
                default: MsgPack.ObjectPacker.ReadString(packer, reader); break;
            }
        }
        return param;
    }
}
