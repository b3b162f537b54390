/*
 * Holds stage records in a Unity ScriptableObject and builds them from MessagePack bytes. The
 * static constructor registers Unpacker with MsgPack.ObjectPacker for the Param type, and it runs
 * before Decode or any other static member is first used. Decode unpacks a Param array with a new
 * packer. Unpacker reads one map per stage and assigns each known key to the field of the same
 * name. Search finds a stage by id with a binary search over list, so list must stay in ascending
 * id order. OnEnable sets the static instance to the asset being enabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class MstStage : ScriptableObject
{
    /// <summary>noContinue の値: 0 でコンティニュー可、1 でリトライのみ</summary>
    public static class NoContinueMode
    {
        public const int OFF = 0;
        public const int RETRY = 1;
    }

    [Serializable]
    public class Param : System.IComparable<Param>
    {
        public Int32 id;
        
        public string chapter;

        public string name;

        public string description;

        public Int32 worldId;

        public Int32 worldDifficulty;

        public Int32 mapId;

        public Int32 mapNum;

        public Int32 bgmId;

        public Int32 bonusMapId;

        public Int32 difficulty;

        /// <summary>
        /// leastCost, levelOffset, expOffset and firstMstRewardGroupId each come as three parallel
        /// ints: a plain field plus hard and veryHard variants. Each one is filled only from the
        /// key with its exact name.
        /// </summary>
        public Int32 leastCost;

        public Int32 hardLeastCost;

        public Int32 veryHardLeastCost;

        public Int32 cost;

        public Int32 wait;

        public Int32 levelOffset;

        public Int32 hardLevelOffset;

        public Int32 veryHardLevelOffset;

        public Int32 expOffset;

        public Int32 hardExpOffset;

        public Int32 veryHardExpOffset;

        public Int32 baseEnduranceTime;

        public Int32 requireStage;

        public Int32 worldReset;

        public Int32 requireUnit;

        public Int32 requireItem;

        public Int32 requireItemNum;

        public Int32 maxPlayerUnit;

        public Int32 maxFriendUnit;

        public Int32 mstRaidEventId;

        public Int32 mstRaidStageGroupId;

        public Int32 raidRate;

        public Int32 mimicId;

        public Int32 mimicLevel;

        public Int32 firstMstRewardGroupId;

        public Int32 hardFirstMstRewardGroupId;

        public Int32 veryHardFirstMstRewardGroupId;

        /// <summary>
        /// Filled by casting an int from the data to StageLimitType, with no range check.
        /// </summary>
        public StageLimitType limit;

        public Int32 initialCrystal;

        public Int32 maxCrystal;

        /// <summary>
        /// The only float field in a stage record; it is read with ReadFloat, while the other
        /// numeric fields use ReadInt.
        /// </summary>
        public float incrementalCrystal;

        public Int32 playerBaseHp;

        public Int32 enemyBaseHp;

        public Int32 baseSkillDamageCut;

        public string fairyTalk;

        /// <summary>
        /// Stored as a plain int. The decoder keeps whatever number arrives, whether or not it
        /// matches a NoContinueMode constant.
        /// </summary>
        public Int32 noContinue;

        public Int32 stageSignal;
		/// <summary>
		/// A shared key object: SearchThunk overwrites its id on every call, so it must not be kept
		/// or put into list.
		/// </summary>
		static public Param gSearchThunk = new Param ();
		public int CompareTo(Param other)
		{
			// Compares only by id. For example, stage 30 against stage 25 returns 5, so 30 sorts
			// after 25; equal ids return 0.
			return id - other.id;	
		}
		static public Param SearchThunk(Int32 _id)
		{
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
    }
    public List<Param> list = new List<Param>();

    /// <summary>
    /// Set in OnEnable and null before any asset of this type is enabled; if several are enabled,
    /// the last one wins.
    /// </summary>
    static public MstStage instance { get; private set; }
     
    static MstStage ()
    {
        MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), Unpacker);
    }

    public MstStage.Param Search(int id)
    {
	    // BinarySearch returns a negative index when the id is absent, and the method maps that to
	    // null. With duplicate ids, any one of the matches may come back.
	    int i = list.BinarySearch(Param.SearchThunk(id));
	    return i < 0 ? null: list[i];
    }

    void OnEnable()
    {
        instance = this;
    }

    static public MstStage.Param[] Decode(byte[] data)
    {
        MsgPack.ObjectPacker unpacker = new MsgPack.ObjectPacker();
        // A new ObjectPacker is made on every call, so no packer state carries over between
        // decodes.
        return unpacker.Unpack<MstStage.Param[]>(data);
    }

	static private object Unpacker(MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader)
	{
		// Read moves to the next value, and it must be a map. Otherwise, or when the data runs
		// out, FormatException is thrown.
		if (reader.Read() == false || reader.IsMap() == false)
        {
            throw new FormatException();
        }
        Param rec = new Param();

        // reader.Length gives the number of key/value pairs, and the loop consumes exactly that
        // many. Fields whose keys are absent stay at 0 or null, and a repeated key keeps its last
        // value.
        for(uint fi = reader.Length; fi > 0; --fi)
        {
            // Each pass reads the key string first, and the switch then reads the value that
            // follows it with the reader suited to that field.
            string fieldName = MsgPack.ObjectPacker.ReadString(packer, reader);
            switch (fieldName)
            {
                case "id":
                    rec.id = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;
                
                case "chapter":
                    rec.chapter = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "name":
                    rec.name = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "description":
                    rec.description = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "worldId":
                    rec.worldId = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "worldDifficulty":
                    rec.worldDifficulty = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "mapId":
                    rec.mapId = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "mapNum":
                    rec.mapNum = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "bgmId":
                    rec.bgmId = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "bonusMapId":
                    rec.bonusMapId = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "difficulty":
                    rec.difficulty = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "leastCost":
                    rec.leastCost = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "hardLeastCost":
                    rec.hardLeastCost = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "veryHardLeastCost":
                    rec.veryHardLeastCost = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "cost":
                    rec.cost = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "wait":
                    rec.wait = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "levelOffset":
                    rec.levelOffset = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "hardLevelOffset":
                    rec.hardLevelOffset = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "veryHardLevelOffset":
                    rec.veryHardLevelOffset = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "expOffset":
                    rec.expOffset = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "hardExpOffset":
                    rec.hardExpOffset = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "veryHardExpOffset":
                    rec.veryHardExpOffset = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "baseEnduranceTime":
                    rec.baseEnduranceTime = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "requireStage":
                    rec.requireStage = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "worldReset":
                    rec.worldReset = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "requireUnit":
                    rec.requireUnit = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "requireItem":
                    rec.requireItem = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "requireItemNum":
                    rec.requireItemNum = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "maxPlayerUnit":
                    rec.maxPlayerUnit = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "maxFriendUnit":
                    rec.maxFriendUnit = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "mstRaidEventId":
                    rec.mstRaidEventId = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "mstRaidStageGroupId":
                    rec.mstRaidStageGroupId = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "raidRate":
                    rec.raidRate = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "mimicId":
                    rec.mimicId = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "mimicLevel":
                    rec.mimicLevel = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "firstMstRewardGroupId":
                    rec.firstMstRewardGroupId = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "hardFirstMstRewardGroupId":
                    rec.hardFirstMstRewardGroupId = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "veryHardFirstMstRewardGroupId":
                    rec.veryHardFirstMstRewardGroupId = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "limit":
                    rec.limit = (StageLimitType)MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "initialCrystal":
                    rec.initialCrystal = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "maxCrystal":
                    rec.maxCrystal = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "incrementalCrystal":
                    // ReadFloat is used here because incrementalCrystal is declared as float.
                    rec.incrementalCrystal = MsgPack.ObjectPacker.ReadFloat(packer, reader);
                    break;

                case "playerBaseHp":
                    rec.playerBaseHp = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "enemyBaseHp":
                    rec.enemyBaseHp = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "baseSkillDamageCut":
                    rec.baseSkillDamageCut = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "fairyTalk":
                    rec.fairyTalk = MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;

                case "noContinue":
                    rec.noContinue = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;

                case "stageSignal":
                    rec.stageSignal = MsgPack.ObjectPacker.ReadInt(packer, reader);
                    break;
                default:
                    // An unrecognised key still has its value read, so the next pass reads a key
                    // instead of a stray value.
                    MsgPack.ObjectPacker.ReadString(packer, reader);
                    break;
            }
        }
        return rec;
    }
}
