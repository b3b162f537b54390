/*
 * Holds the data for one battle: which stage, quest or raid it is, the chosen units and friends,
 * the enemy layout of each map, the state used to resume a battle, and references to the server's
 * results. BuildGameInfo, or BuildMovieInfo for a single fixed unit, reads Player and the master
 * tables to fill the unit arrays and the maps. BuildUnitState or BuildUnitContinueState then turns
 * those arrays into per-unit state lists, so one of them must run after a build. WriteObject
 * writes the whole object as JSON, and Clone copies it by reading that JSON back.
 * SerializeBattleLog packs the event log into compressed Base64 text.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using System.IO;
using Ionic.Zlib;
using LitJson;

public class GameInfo {
    /// <summary>
    /// WriteObject never writes this flag, so the JSON copy in Clone loses it and Clone sets it
    /// again by hand.
    /// </summary>
    public bool continued;                //戦闘から受け取ったかどうかを確認するために使用

    //バトル関連
    public int continueCount;             // リトライ回数
    public int questCode;                  //クエストコード
    public int mapOrder;                  //マップ表示順 (1,2, 3 ....)
    public long targetId;                 //討伐対象のId
    public long raidId;                   //レイドのID
    public int stageId;                    //ステージID
    public long questId;                  //クエストID
    public bool questCleared;       //クリアしたかどうか
    public StageStatus questNormalStatus;     //ノーマル難易度のステータス
    public StageStatus questHardStatus;       //ハード難易度のステータス
    public StageStatus questVeryHardStatus;   //ベリーハード難易度のステータス
    public StageDifficulty difficulty;    //バトルする難易度

    public PartySkill partySkill;          //発動するパーティスキル
    public string updateMissionClearedAt;    //ミッションクリア日時
    /// <summary>
    /// BuildGameInfo makes each id here into a FRONT entry through Player.SearchUnit, and it leaves
    /// these ids out of the summon list.
    /// </summary>
    public long[] units = new long[0];    //参加させるユニットのID
    public Friend[] friends = new Friend[0];      //参加させる応援キャラクター情報
    /// <summary>
    /// WriteObject does not write this value, so Clone copies it by hand.
    /// </summary>
    public long res_raid_stage_id;        // レイドステージのID
    public int raid_mst_stage_id;         // 戦闘可能ステージID
    public int raid_boss_lv;              // 戦闘可能ステージボスレベル
    public RaidStage raidStage;      // レイドマスターデータ
    /// <summary>
    /// Used only for TeamBattle maps in BuildGameInfo, where each element becomes one enemy of that
    /// map's single group, in array order.
    /// </summary>
    public TeamBattleEnemy[] vsenemies = new TeamBattleEnemy[0];
    /// <summary>
    /// BuildGameInfo and BuildMovieInfo link a treasure to a group by matching mapmst_id to the map
    /// master id and group_id to the group id.
    /// </summary>
    public Treasure[] treasures = new Treasure[0];

    public RaidHelpUser[] helpUsers = new RaidHelpUser[0]; // レイド救援者リスト

    public int raid_item_mst_id;               // アイテムレイドで使用するアイテムマスタID
    public int item_damage;                    // アイテムレイドで使用するダメージ量

    public int raid_event_id;             // 合同レイドイベントシステムのID

    #region バトルに参加するユニット情報
    /// <summary>
    /// Stays null until a Build method runs. WriteObject writes null as an empty array, but
    /// BuildUnitState loops over these arrays with no null check, so a build must come first.
    /// </summary>
    public EntryUnit[] frontUnits;        //前衛ユニット
    public EntryUnit[] summonUnits;       //召喚ユニット
    public EntryUnit[] friendUnits;       //応援キャラクター
    #endregion

    /// <summary>
    /// Both counts are made again by BuildGameInfo. They count only units that pass
    /// StageRegulationCheck and whose master is missing or is not a Fairy. BuildMovieInfo leaves
    /// both at 0.
    /// </summary>
    public int currentPartyCount;         //パーティに編成されているユニット数
    public int currentUnitCount;          //所持ユニット数

#region バトルで使用するマップ情報
    /// <summary>
    /// One entry for each map of the stage, movie maps included, with mapId equal to the stage's
    /// first mapId plus the index.
    /// </summary>
    public Map[] maps;                    //交戦ステージ
#endregion

    public int PlayerUserLevel;           // バトル開始時のユーザーレベル
    public int PlayerUserExp;             // バトル開始時のユーザーEXP
    public int PlayerUserMaxActivePoint;  // バトル開始時の最大AP

    #region 継続戦闘用データ
    /// <summary>
    /// Each list runs parallel to its EntryUnit array: element i holds the state of frontUnits[i],
    /// summonUnits[i] or friendUnits[i].
    /// </summary>
    public List<UnitState> frontUnitStates = new List<UnitState>();
    public List<UnitState> summonUnitStates = new List<UnitState>();
    public List<UnitState> friendUnitStates = new List<UnitState>();
    public List<int> deadEnemies = new List<int>();                     //倒した敵
    public List<int> deadMimics = new List<int>();                      //倒したミミック
    public List<int> captureTreasures = new List<int>();                //採取したお宝

    public List<int> continueEnemyIDs = new List<int>();                //継続用：継続バトル開始時に戦闘マップの敵ID
    public List<int> continueEnemyHPs = new List<int>();                //継続用：継続バトル開始時に戦闘マップの敵HP
    public List<int> continueDeadMimics = new List<int>();              //継続用：継続バトル開始時に戦闘マップの倒したミミック
    public List<int> continueCaptureTreasures = new List<int>();        //継続用：継続バトル開始時に戦闘マップのお宝採取状態

    public int totalBaseHP;               // バトル開始時のベースHP
    public int totalBaseMaxHP;            // バトル開始時のベース最大HP
    public int continueCoin;              // バトル開始時の継続コイン


#endregion

#region リザルトで使用する各種データ
    public List<BattleEvent> battleLog = new List<BattleEvent>();
    /// <summary>
    /// Not part of the JSON. Clone shares this reference rather than copying it.
    /// </summary>
    public List<ResultUnitData> resultPlayerUnits = null;                           //サーバー計算の終了時に参加ユニットのステータス

    /// <summary>
    /// None of these response references are written by WriteObject. Clone hands the same objects
    /// to the copy, so a change seen through one is seen through both.
    /// </summary>
    public JsonRpc.QuestFinishRes resultQuestFinishRes = null;                      //クエストの計算をサーバ送信時の結果リスト
    public JsonRpc.RaidFinishRes resultRaidFinishRes = null;                        //レイドの計算をサーバ送信時の結果リスト
    public JsonRpc.RaidRewardRes resultRaidRewardRes = null;                        //レイド報酬計算をサーバ送信時の結果リスト
    public JsonRpc.FriendbattleFinishRes resultFriendbattleFinishRes = null;        //フレンド交流戦の計算をサーバ送信時の結果リスト
    public JsonRpc.EventbattleFinishRes resultEventBattleFinishRes = null;          // イベント交流戦の計算をサーバ送信時の結果リスト

#endregion

    /// <summary>
    /// One enemy group on a map. treasureId stays -1 and mimicUnit stays null unless a matching
    /// Treasure is found while the map is built.
    /// </summary>
    public class Group {
        public int groupId;                   //戦闘グループID
        public EntryUnit[] enemyUnits;        //戦闘グループ内の相手のユニット
        public EntryUnit mimicUnit = null;    //お宝がミミックの場合の情報
        public int treasureId;                //戦闘グループを通過で取得できるお宝のID

        /// <summary>
        /// Writes groupId, then treasureId, then enemyUnits (null is written as an empty array),
        /// then mimicUnit (null is written as a JSON null).
        /// </summary>
        public void WriteObject(JsonWriter writer) {
            writer.WriteObjectStart();
            writer.WritePropertyName("groupId");
            writer.Write(groupId);
            writer.WritePropertyName("treasureId");
            writer.Write(treasureId);

            //enemyUnits
            writer.WritePropertyName("enemyUnits");
            writer.WriteArrayStart();
            if (enemyUnits != null)
            {
                for (int i = 0; i < enemyUnits.Length; i++)
                {
                    enemyUnits[i].WriteObject(writer);
                }
            }
            writer.WriteArrayEnd();

            //mimicUnit
            writer.WritePropertyName("mimicUnit");
            if (mimicUnit != null)
            {
                mimicUnit.WriteObject(writer);
            }
            else
            {
                // The cast picks the string overload of Write, which writes a JSON null value.
                writer.Write((string)null);
            }
            writer.WriteObjectEnd();
        }
    }

    /// <summary>
    /// One map of the stage as it is used in battle. The Build methods fill it in and WriteObject
    /// writes it out.
    /// </summary>
    public class Map {
        public int mapId;                     //マップマスタのId
        /// <summary>
        /// Holds the highest enemy groupId found on the map. It stays 0 on defense, battle royal
        /// and TeamBattle maps, because those skip the scan.
        /// </summary>
        public int groupMax;                    //このマップの最大グループID
        public Group[] groups;                  //戦闘があるグループの情報
        public EntryUnit[] npcUnits;                    //このマップに出現するのNPCリスト

        /// <summary>
        /// Writes mapId, groupMax, then groups and npcUnits as arrays. A null array is written as
        /// an empty one.
        /// </summary>
        public void WriteObject(JsonWriter writer) {
            writer.WriteObjectStart();
            writer.WritePropertyName("mapId");
            writer.Write(mapId);
            writer.WritePropertyName("groupMax");
            writer.Write(groupMax);
            writer.WritePropertyName("groups");
            writer.WriteArrayStart();
            if (groups != null)
            {
                for (int i = 0; i < groups.Length; i++)
                {
                    groups[i].WriteObject(writer);
                }
            }
            writer.WriteArrayEnd();
            writer.WritePropertyName("npcUnits");
            writer.WriteArrayStart();
            if (npcUnits != null)
            {
                for (int i = 0; i < npcUnits.Length; i++)
                {
                    npcUnits[i].WriteObject(writer);
                }
            }
            writer.WriteArrayEnd();
            writer.WriteObjectEnd();
        }
    }

    //ユニットの状態
    public class UnitState {
        /// <summary>
        /// The Build methods always set active to false and canReserveSkill to true. Only hp
        /// differs between them.
        /// </summary>
        public bool active;
        public bool canReserveSkill;
        public int hp;

        /// <summary>
        /// Writes the three fields in a fixed order under their own field names, so JsonMapper can
        /// read them back into a UnitState in Clone.
        /// </summary>
        public void WriteObject(JsonWriter writer) {
            writer.WriteObjectStart();
            writer.WritePropertyName("active");
            writer.Write(active);
            writer.WritePropertyName("canReserveSkill");
            writer.Write(canReserveSkill);
            writer.WritePropertyName("hp");
            writer.Write(hp);
            writer.WriteObjectEnd();
        }

        /// <summary>
        /// A public parameterless constructor, which JsonMapper needs in order to create UnitState
        /// items when Clone reads the JSON back.
        /// </summary>
        public UnitState() {
        }
    }

    /// <summary>
    /// JsonMapper.ToObject in Clone builds the copy through this parameterless constructor.
    /// </summary>
    public GameInfo() {
    }

    //ステージのマップのうち、ムービー以外の最後のマップを取得する
    static public MstMap.Param StageMainMap(MstStage.Param mstStage) {
        // Walks the stage's maps from the last index down to the first and stops at the first map
        // that is not a Movie. For example, with mapId 100 and mapNum 3, if 102 is a Movie and 101
        // is Normal, the result is 101. If every map is a Movie, the result is the map at index 0.
        // If mstStage is null or mapNum is 0, the result is null.
        MstMap.Param mstMap = null;

        if (mstStage != null)
        {
            for (int i = mstStage.mapNum - 1; 0 <= i; --i)
            {
                mstMap = MstMap.instance.Search(mstStage.mapId + i);

                if (mstMap.mapType != MapType.Movie)
                {
                    break;
                }
            }
        }

        return mstMap;
    }

    //ユニットがステージの編成制限に沿っているか確認する
    static public bool StageRegulationCheck(MstStage.Param mstStage, MstUnit.Param mstUnit, bool hand) {

        // A missing unit master passes the check (true) after a log line, so the unit is not
        // filtered out.
        if (mstUnit == null)
        {
            Debug.Log("StageRegulationCheck:ユニット情報がない");
            return true;
        }
        // The hand flag means the unit is unarmed (callers pass weapon == 0). Each Chief and
        // non-Chief pair of limits is checked the same way here.
        switch (mstStage.limit)
        {
            case StageLimitType.Female:
                return mstUnit.genderType == GenderType.Female;

            case StageLimitType.Male:
                return mstUnit.genderType == GenderType.Male;

            case StageLimitType.Melee:
                // Melee lets unarmed units pass whatever their weaponType is, and it also accepts
                // these five weapon types.
                return (hand == true) ||
                       (mstUnit.weaponType == WeaponType.Sword) ||
                       (mstUnit.weaponType == WeaponType.Knife) ||
                       (mstUnit.weaponType == WeaponType.Club) ||
                       (mstUnit.weaponType == WeaponType.Spear) ||
                       (mstUnit.weaponType == WeaponType.LargeSword);

            case StageLimitType.Ranged:
                // Ranged, Area and every single-weapon limit below reject unarmed units even if
                // the master weaponType would match.
                return (hand == false) &&
                       ((mstUnit.weaponType == WeaponType.Bow) ||
                        (mstUnit.weaponType == WeaponType.Gun) ||
                        (mstUnit.weaponType == WeaponType.LongBow));

            case StageLimitType.Area:
                return (hand == false) &&
                       (mstUnit.weaponType == WeaponType.Wand);

            case StageLimitType.Under3Star:
                // The bounds include their limit: a 3-star unit passes both Under3Star and
                // Under4Star, and a 4-star unit passes only Under4Star.
                return mstUnit.rarity <= 3;

            case StageLimitType.Under4Star:
                return mstUnit.rarity <= 4;

            case StageLimitType.Under50Cost:
                // A cost of exactly 50 passes and 51 fails.
                return mstUnit.cost <= 50;

            case StageLimitType.ChiefWeaponBow:
            case StageLimitType.WeaponBow:
                return (hand == false) && (mstUnit.weaponType == WeaponType.Bow);

            case StageLimitType.ChiefWeaponClub:
            case StageLimitType.WeaponClub:
                return (hand == false) && (mstUnit.weaponType == WeaponType.Club);

            case StageLimitType.ChiefWeaponGun:
            case StageLimitType.WeaponGun:
                return (hand == false) && (mstUnit.weaponType == WeaponType.Gun);

            case StageLimitType.ChiefWeaponHand:
            case StageLimitType.WeaponHand:
                return hand == true;

            case StageLimitType.ChiefWeaponKnife:
            case StageLimitType.WeaponKnife:
                return (hand == false) && (mstUnit.weaponType == WeaponType.Knife);

            case StageLimitType.ChiefWeaponLargeSword:
            case StageLimitType.WeaponLargeSword:
                return (hand == false) && (mstUnit.weaponType == WeaponType.LargeSword);

            case StageLimitType.ChiefWeaponLongBow:
            case StageLimitType.WeaponLongBow:
                return (hand == false) && (mstUnit.weaponType == WeaponType.LongBow);

            case StageLimitType.ChiefWeaponSpear:
            case StageLimitType.WeaponSpear:
                return (hand == false) && (mstUnit.weaponType == WeaponType.Spear);

            case StageLimitType.ChiefWeaponSword:
            case StageLimitType.WeaponSword:
                return (hand == false) && (mstUnit.weaponType == WeaponType.Sword);

            case StageLimitType.ChiefWeaponWand:
            case StageLimitType.WeaponWand:
                return (hand == false) && (mstUnit.weaponType == WeaponType.Wand);

            default:
                // Any limit type not listed here, including no limit, puts no restriction on the
                // unit.
                return true;
        }
    }

    #region バトルのデータを構築する

    //プレイヤーの所持ユニットからバトル情報を構築する
    public void BuildGameInfo() {
        // Copies the user's level, exp and max AP as they are at build time, so later changes to
        // Player do not change what the battle shows.
        this.PlayerUserLevel = Player.user.level;
        this.PlayerUserExp = Player.user.exp;
        this.PlayerUserMaxActivePoint = Player.user.max_active_point;

        // The type of the stage's main map, meaning the last map that is not a movie, decides how
        // units are split into front, summon and friend entries.
        MstStage.Param mstStage = MstStage.instance.Search(this.stageId);
        MstMap.Param mstMap = StageMainMap(mstStage);
        List<EntryUnit> lentries = new List<EntryUnit>();

        //参加ユニットへ設定するスキル構築
        this.currentPartyCount = 0;
        this.currentUnitCount = 0;
        int lv  = 0;

        // Only the party leader's entry gets the party skill's leader value as its level argument.
        // All other entries get 0, and without a party skill the leader also gets 0.
        if( this.partySkill != null ) {
            lv = this.partySkill.leader;
        }

        // バトルマップ
        if (mstMap.mapType == MapType.Normal || 
            mstMap.mapType == MapType.BattleRoyal || 
            mstMap.mapType == MapType.Boss || 
            mstMap.mapType == MapType.Movie || 
            mstMap.mapType == MapType.NormalRaid || 
            mstMap.mapType == MapType.MultiRaid ||
            mstMap.mapType == MapType.TeamBattle ) {
            // 前衛ユニットの一時保存構築
            lentries.Clear();
            // For these main map types, each id in units becomes a FRONT entry, in the order of
            // the units array.
            foreach(var unit_id in this.units) {
                if(Player.user.leader_unit_id == unit_id) {
                    lentries.Add(new EntryUnit(Player.SearchUnit(unit_id), lv, EntryUnit.ENTRYTYPE.FRONT));
                }
                else { 
                    lentries.Add(new EntryUnit(Player.SearchUnit(unit_id), 0, EntryUnit.ENTRYTYPE.FRONT));
                }
            }
            this.frontUnits = lentries.ToArray();

            // フレンドの一時保存構築
            lentries.Clear();
            // Each friend becomes its own entry in friendUnits, in the order of the friends array.
            foreach(var friend in this.friends) {
                lentries.Add(new EntryUnit(friend));
            }
            this.friendUnits = lentries.ToArray();

            // Goes through every owned unit. A unit that fails the stage limit is skipped
            // completely: it is not a summon and is not counted.
            lentries.Clear();
            foreach(Unit unit in Player.units) {
                if(StageRegulationCheck(mstStage, MstUnit.instance.Search(unit.mst_id), unit.weapon == 0) == false) {
                    continue;
                }
                //パーティに編成されていて前衛に選ばれていない召喚ユニット
                if( unit.party_id != 0 && Array.Exists(this.units, l => l == unit.id ) == false) {
                    // Only party members that are not already in units reach this point, and among
                    // them only Summon-type masters become SUMMON entries. Normal party members
                    // are left out of this list.
                    MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);
                    if(mstUnit != null && mstUnit.type == UnitType.Summon) {
                        lentries.Add(new EntryUnit(unit, 0, EntryUnit.ENTRYTYPE.SUMMON));
                    }
                }
                // Counting happens whether or not the unit became an entry. For example, with 10
                // owned units, 2 fairies, 1 unit failing the limit and 4 other party members, the
                // unit count is 7 and the party count is 4.
                MstUnit.Param mstUnitParmId = MstUnit.instance.Search(unit.mst_id);

                //妖精以外を数える
                if( mstUnitParmId == null || mstUnitParmId.type != UnitType.Fairy ) {

                    if(unit.party_id != 0) {
                        ++this.currentPartyCount;
                    }
                    ++this.currentUnitCount;
                }
            }
            this.summonUnits = lentries.ToArray();
        }
        else {
            // 通常以外は直接選択した前衛は選択しない
            this.frontUnits = new EntryUnit[0];
            // For every other main map type there are no front or friend entries. All party
            // members go into summonUnits, and the friends are added after them.
            this.friendUnits = new EntryUnit[0];

            lentries.Clear();
            // Uses the same stage limit filter as the other branch. Here the leader's SUMMON entry
            // gets the party skill value.
            foreach(Unit unit in Player.units) {
                if(StageRegulationCheck(mstStage, MstUnit.instance.Search(unit.mst_id), unit.weapon == 0) == false) {
                    continue;
                }
                if(unit.party_id != 0) {
                    MstUnit.Param mstUnitParmId = MstUnit.instance.Search(unit.mst_id);
                    if (mstUnitParmId != null) {
                        // Party members of type Normal and Summon both become SUMMON entries.
                        // Other types, and units with no master, are only counted.
                        if (mstUnitParmId.type == UnitType.Normal || mstUnitParmId.type == UnitType.Summon) {
                            if (Player.user.leader_unit_id == unit.id) {
                                lentries.Add(new EntryUnit(unit, lv, EntryUnit.ENTRYTYPE.SUMMON));
                            }
                            else {
                                lentries.Add(new EntryUnit(unit, 0, EntryUnit.ENTRYTYPE.SUMMON));
                            }
                        }
                    }
                }

                // Counts units the same way as the other branch: Fairies are left out, and units
                // with a missing master are counted.
                MstUnit.Param mstUnitParmId2 = MstUnit.instance.Search(unit.mst_id);
                if (mstUnitParmId2 == null || mstUnitParmId2.type != UnitType.Fairy)
                {
                    if (unit.party_id != 0) {
                        ++this.currentPartyCount;
                    }
                    ++this.currentUnitCount;
                }
            }
            // Friend entries are added last, so in summonUnits the player's own units come first
            // and the friends follow.
            foreach(Friend friend in this.friends) {
                lentries.Add(new EntryUnit(friend));
            }

            // 参加ユニットデータ構築
            this.summonUnits = lentries.ToArray();
        }

        #region バトルに使用するマップ情報

        // Picks the enemy level offset for the chosen difficulty. Any difficulty other than Normal
        // or Hard uses the VeryHard offset. Only enemies read from the map enemy table receive
        // this offset; NPC and TeamBattle entries do not.
        int offset;
        switch (this.difficulty) {
        case StageDifficulty.Normal:
            offset = mstStage.levelOffset;
            break;
        case StageDifficulty.Hard:
            offset = mstStage.hardLevelOffset;
            break;
        default:
            offset = mstStage.veryHardLevelOffset;
            break;
        }

        // ステージの各マップ情報を構築する
        this.maps = new Map[mstStage.mapNum];
        // Builds every map of the stage by index, movie maps included. Each map's own master type
        // decides how its enemies are grouped.
        for( int i=0; i< this.maps.Length; ++i ) {
            this.maps[i] = new Map();
            this.maps[i].mapId = mstStage.mapId + i;

            // The lambda below reads m_mstMap.id, so the enemy filter depends on this lookup
            // finding the map.
            MstMap.Param m_mstMap = MstMap.instance.Search(this.maps[i].mapId);

            // データ構築
            List<MstMapEnemy.Param> enemyList   = MstMapEnemy.instance.list.FindAll( m => m.mapId == m_mstMap.id );
            List<Group> lGroup = new List<Group>();
            int groupMax = 0;

            // On these map types, all of the map's enemies go into one group 0 with no treasure,
            // whatever groupId each enemy has, and groupMax stays 0.
            if(m_mstMap.mapType == MapType.LineDefense || m_mstMap.mapType == MapType.TowerDefense || m_mstMap.mapType == MapType.BattleRoyal) {
                // ライン防衛はグループあっても無くても1グループとして扱う
                var group               = new Group();
                group.groupId           = 0;
                group.treasureId        = -1;

                group.mimicUnit         = null;
                lGroup.Add( group );

                group.enemyUnits        = new EntryUnit[ enemyList.Count ];
                for( int j=0; j< group.enemyUnits.Length; ++j ) {
                    group.enemyUnits[j] = new EntryUnit(enemyList[j], offset);
                }
            }
            else if (m_mstMap.mapType == MapType.TeamBattle) {
                // 対人戦
                var group = new Group();
                // A TeamBattle map ignores its enemy table and fills its single group from
                // vsenemies. The array index is passed as the third argument.
                group.groupId = 0;
                group.treasureId = -1;
                group.mimicUnit = null;
                lGroup.Add(group);

                group.enemyUnits = new EntryUnit[vsenemies.Length];
                for (int j = 0; j < group.enemyUnits.Length; ++j)
                {
                    group.enemyUnits[j] = new EntryUnit(vsenemies[j], 0, j );
                }
            }
            else {
                // 敵の最大グループIDを調べる
                foreach(var mapEnemy in enemyList) {
                    // Finds the highest groupId so the loop below can go over each id from 0 up to
                    // that value.
                    groupMax = Mathf.Max(groupMax, mapEnemy.groupId);
                }

                // Ids with no enemies get no Group, so the group ids can have gaps. For example,
                // enemies in groups 0 and 2 give two Group objects with ids 0 and 2, and groupMax
                // is 2.
                for(int j=0; j <= groupMax; ++j ) {
                    List<MstMapEnemy.Param> _enemyList = enemyList.FindAll(m => m.groupId == j);
                    if(0 < _enemyList.Count) {
                        var group           = new Group();
                        group.groupId       = j;
                        group.treasureId    = -1;

                        group.mimicUnit     = null;
                        lGroup.Add( group );

                        group.enemyUnits    = new EntryUnit[_enemyList.Count];
                        for( int k=0; k< group.enemyUnits.Length; ++k ) {
                            // Each enemy in the group is built from its master row with the
                            // difficulty offset.
                            group.enemyUnits[k] = new EntryUnit(_enemyList[k], offset);
                        }

                        // お宝参照して、ミミックかお宝かの存在確認を行い格納
                        Treasure mapTreasure = Array.Find(this.treasures, m => m.mapmst_id == m_mstMap.id && m.group_id == j);
                        if (mapTreasure != null) {
                            // A treasure that is a mimic adds a MIMIC entry built from the mimic's
                            // id, unit id and level. A plain treasure only sets treasureId.
                            group.treasureId = mapTreasure.id;

                            if (mapTreasure.is_mimic) {
                                group.mimicUnit = new EntryUnit(EntryUnit.ENTRYTYPE.MIMIC, mapTreasure.mimic.id, mapTreasure.mimic.unit_id, mapTreasure.mimic.level);
                            }
                        }
                    }
                }
            }


            //npc
            List<MstNpc.Param> npcList = MstNpc.instance.list.FindAll(it => it.mapId == this.maps[i].mapId);
            // Every map type gets its NPCs, taken from the NPC table entries whose mapId matches
            // this map. Each one becomes an NPC entry with its own id, unit and level.
            this.maps[i].npcUnits = new EntryUnit[npcList.Count];
            for (int j = 0; j < this.maps[i].npcUnits.Length; j++) {
                this.maps[i].npcUnits[j] = new EntryUnit(EntryUnit.ENTRYTYPE.NPC, npcList[j].id, npcList[j].unitId, npcList[j].level);
            }

            // Stored after the groups are built. On single-group maps it keeps its starting value
            // of 0.
            this.maps[i].groupMax = groupMax;
            this.maps[i].groups = lGroup.ToArray();
        }
        #endregion
    }

    //指定ユニットのみでバトル情報を構築する
    public void BuildMovieInfo(int unit_mst_id) {
        // Uses fixed values for the user level, exp and max AP instead of reading Player.user. No
        // party skill value is applied, and both unit counts stay 0.
        this.PlayerUserLevel = 1;
        this.PlayerUserExp = 0;
        this.PlayerUserMaxActivePoint = 1;

        MstStage.Param mstStage = MstStage.instance.Search(this.stageId);
        MstMap.Param mstMap = StageMainMap(mstStage);
        List<EntryUnit> lentries = new List<EntryUnit>();

        this.currentPartyCount = 0;
        this.currentUnitCount = 0;

        // バトルマップ
        if (mstMap.mapType == MapType.Normal || 
            mstMap.mapType == MapType.BattleRoyal || 
            mstMap.mapType == MapType.Boss || 
            mstMap.mapType == MapType.Movie || 
            mstMap.mapType == MapType.NormalRaid || 
            mstMap.mapType == MapType.MultiRaid ||
            mstMap.mapType == MapType.TeamBattle ) {

            // 前衛ユニットの一時保存構築
            lentries.Clear();
            MstUnit.Param mstUnit = MstUnit.instance.Search(unit_mst_id);
            // A single FRONT entry for the given master unit, at level 1. Its weapon is the
            // master's default weapon at level 1.
            EntryUnit entryUnit = new EntryUnit(EntryUnit.ENTRYTYPE.FRONT, 1, unit_mst_id, 1);
            entryUnit.weapon_mst_id = mstUnit.weapon;
            entryUnit.weaponLevel = 1;

            // 装備の情報
            List<int> cloths_mst_id = new List<int>();
            List<int> clothsLevel = new List<int>();

            // Each slot of the default avatar (head, upper, downer) is added only if its id is
            // positive, at level 1. The two lists are added to together so they stay parallel.
            MstDefaultAvatar.Param dummy = MstDefaultAvatar.instance.Search(unit_mst_id);
            if (dummy != null && 0 < dummy.head) {
                cloths_mst_id.Add(dummy.head);
                clothsLevel.Add( 1 );
            }
            if (dummy != null && 0 < dummy.upper) {
                cloths_mst_id.Add(dummy.upper);
                clothsLevel.Add(1);
            }
            if (dummy != null && 0 < dummy.downer) {
                cloths_mst_id.Add(dummy.downer);
                clothsLevel.Add(1);
            }

            entryUnit.cloths_mst_id = cloths_mst_id.ToArray();
            entryUnit.clothsLevel = clothsLevel.ToArray();

            lentries.Add(entryUnit);
            this.frontUnits = lentries.ToArray();

            // フレンドの一時保存構築
            lentries.Clear();
            foreach (Friend friend in this.friends) {
                lentries.Add(new EntryUnit(friend));
            }
            this.friendUnits = lentries.ToArray();
            // summonUnits is set to an empty array in this branch.
            lentries.Clear();
            this.summonUnits = lentries.ToArray();
        }
        else {
            // 通常以外は前衛を選択せず、フレンドを召喚ユニットとして扱う
            this.frontUnits = new EntryUnit[0];
            // For other main map types there are no front or friend entries, and the friends
            // become the only summon entries.
            this.friendUnits = new EntryUnit[0];

            lentries.Clear();
            foreach(Friend friend in this.friends) {
                lentries.Add(new EntryUnit(friend));
            }
            // 参加ユニットデータ構築
            this.summonUnits = lentries.ToArray();
        }

        #region バトルに使用するマップ情報

        // Chooses the difficulty offset the same way BuildGameInfo does.
        int offset;
        switch (this.difficulty) {
        case StageDifficulty.Normal:
            offset = mstStage.levelOffset;
            break;
        case StageDifficulty.Hard:
            offset = mstStage.hardLevelOffset;
            break;
        default:
            offset = mstStage.veryHardLevelOffset;
            break;
        }

        // ステージの各マップ情報を構築する
        this.maps = new Map[mstStage.mapNum];
        // Builds the maps the same way BuildGameInfo does, except that there is no TeamBattle
        // case. A TeamBattle map here is grouped from its enemy table like a normal map.
        for (int i = 0; i < this.maps.Length; ++i) {
            this.maps[i] = new Map();
            this.maps[i].mapId = mstStage.mapId + i;

            MstMap.Param m_mstMap = MstMap.instance.Search(this.maps[i].mapId);

            // データ構築
            List<MstMapEnemy.Param> enemyList = MstMapEnemy.instance.list.FindAll(m => m.mapId == m_mstMap.id);
            List<Group> lGroup = new List<Group>();
            int groupMax = 0;

            // Defense and battle royal maps put all enemies into one group 0 and keep groupMax at
            // 0.
            if (m_mstMap.mapType == MapType.LineDefense || m_mstMap.mapType == MapType.TowerDefense || m_mstMap.mapType == MapType.BattleRoyal) {
                // ライン防衛はグループあっても無くても1グループとして扱う
                var group = new Group();
                group.groupId = 0;
                group.treasureId = -1;

                group.mimicUnit = null;
                lGroup.Add(group);

                group.enemyUnits = new EntryUnit[enemyList.Count];
                for (int j = 0; j < group.enemyUnits.Length; ++j) {
                    group.enemyUnits[j] = new EntryUnit(enemyList[j], offset);
                }
            }
            else {
                // 敵の最大グループIDを調べる
                foreach (var mapEnemy in enemyList) {
                    groupMax = Mathf.Max(groupMax, mapEnemy.groupId);
                }

                // Goes over group ids from 0 up to groupMax inclusive and skips ids with no
                // enemies, the same as in BuildGameInfo.
                for (int j = 0; j <= groupMax; ++j) {
                    List<MstMapEnemy.Param> _enemyList = enemyList.FindAll(m => m.groupId == j);
                    if (0 < _enemyList.Count) {
                        var group = new Group();
                        group.groupId = j;
                        group.treasureId = -1;

                        group.mimicUnit = null;
                        lGroup.Add(group);

                        group.enemyUnits = new EntryUnit[_enemyList.Count];
                        for (int k = 0; k < group.enemyUnits.Length; ++k) {
                            group.enemyUnits[k] = new EntryUnit(_enemyList[k], offset);
                        }

                        // お宝参照して、ミミックかお宝かの存在確認を行い格納
                        Treasure mapTreasure = Array.Find(this.treasures, m => m.mapmst_id == m_mstMap.id && m.group_id == j);
                        if (mapTreasure != null) {
                            group.treasureId = mapTreasure.id;

                            if (mapTreasure.is_mimic) {
                                group.mimicUnit = new EntryUnit(EntryUnit.ENTRYTYPE.MIMIC, mapTreasure.mimic.id, mapTreasure.mimic.unit_id, mapTreasure.mimic.level);
                            }
                        }
                    }
                }
            }


            //npc
            List<MstNpc.Param> npcList = MstNpc.instance.list.FindAll(it => it.mapId == this.maps[i].mapId);
            // NPCs are attached for every map type, the same as in BuildGameInfo.
            this.maps[i].npcUnits = new EntryUnit[npcList.Count];
            for (int j = 0; j < this.maps[i].npcUnits.Length; j++) {
                this.maps[i].npcUnits[j] = new EntryUnit(EntryUnit.ENTRYTYPE.NPC, npcList[j].id, npcList[j].unitId, npcList[j].level);
            }

            this.maps[i].groupMax = groupMax;
            this.maps[i].groups = lGroup.ToArray();
        }
        #endregion

    }

    //各ユニットの現在HPでステートを構築する
    public void BuildUnitState() {
        // Clearing first means a second call replaces the old entries instead of adding to them,
        // which keeps each list the same length as its EntryUnit array.
        this.frontUnitStates.Clear();
        this.summonUnitStates.Clear();
        this.friendUnitStates.Clear();

        foreach(EntryUnit unit in this.frontUnits) {
            UnitState unitState     = new UnitState();
            unitState.active        = false;
            unitState.canReserveSkill = true;
            // Starts each unit at its current hp. BuildUnitContinueState uses maxHp instead.
            unitState.hp            = unit.hp;
            this.frontUnitStates.Add(unitState);
        }
        foreach(EntryUnit unit in this.summonUnits) {
            UnitState unitState     = new UnitState();
            unitState.active        = false;
            unitState.canReserveSkill = true;
            unitState.hp            = unit.hp;
            this.summonUnitStates.Add(unitState);
        }
        foreach(EntryUnit unit in this.friendUnits) {
            UnitState unitState     = new UnitState();
            unitState.active        = false;
            unitState.canReserveSkill = true;
            unitState.hp            = unit.hp;
            this.friendUnitStates.Add(unitState);
        }
    }

    //各ユニットの最大HPでステートを構築する
    public void BuildUnitContinueState() {
        this.frontUnitStates.Clear();
        this.summonUnitStates.Clear();
        this.friendUnitStates.Clear();

        foreach(EntryUnit unit in this.frontUnits) {
            UnitState unitState = new UnitState();
            unitState.active = false;
            unitState.canReserveSkill = true;
            // Uses the full maxHp, so every unit starts at full health no matter what its current
            // hp is.
            unitState.hp = unit.maxHp;
            this.frontUnitStates.Add(unitState);
        }
        foreach(EntryUnit unit in this.summonUnits) {
            UnitState unitState = new UnitState();
            unitState.active = false;
            unitState.canReserveSkill = true;
            unitState.hp = unit.maxHp;
            this.summonUnitStates.Add(unitState);
        }
        foreach(EntryUnit unit in this.friendUnits) {
            UnitState unitState = new UnitState();
            unitState.active = false;
            unitState.canReserveSkill = true;
            unitState.hp = unit.maxHp;
            this.friendUnitStates.Add(unitState);
        }
    }

#endregion

    /// <summary>
    /// バトルログをバイナリ化して圧縮し、Base64文字列にする
    /// </summary>
    /// <returns></returns>
    public string SerializeBattleLog() {
        // The binary layout is one int with the value 1, followed by four fields for each event,
        // in the order type, iparam0, lparam0, lparam1. BinaryWriter writes them little-endian.
        try {
            byte[] compressed = null;

            using (var battleLogData = new MemoryStream())
            {
                using (var writer = new BinaryWriter(battleLogData)) {
                    writer.Write(1);
                    for (int i = 0; i < this.battleLog.Count; ++i) {
                        writer.Write(this.battleLog[i].type);
                        writer.Write(this.battleLog[i].iparam0);
                        writer.Write(this.battleLog[i].lparam0);
                        writer.Write(this.battleLog[i].lparam1);
                    }
                }
                // The BinaryWriter is disposed before this line, which flushes it.
                // MemoryStream.ToArray still works after the stream is closed.
                compressed = DeflateStream.CompressBuffer(battleLogData.ToArray());
            }

            // Base64 turns the deflate output into plain text.
            return System.Convert.ToBase64String(compressed);
        }
        catch(Exception ex) {
            // If anything fails, the error is logged and the empty string is returned, so callers
            // get no exception.
            Debug.LogException(ex);

            return string.Empty;
        }
    }

    #region JSONへの書き出し

    /// <summary>
    /// Each property name is the same as the field name, so JsonMapper in Clone can match each one
    /// back to its field. continued, res_raid_stage_id, resultPlayerUnits and the result responses
    /// are not written.
    /// </summary>
    public void WriteObject(JsonWriter writer) {
        writer.WriteObjectStart();

        writer.WritePropertyName("targetId");
        writer.Write(this.targetId);
        writer.WritePropertyName("raidId");
        writer.Write(this.raidId);
        writer.WritePropertyName("stageId");
        writer.Write(this.stageId);
        writer.WritePropertyName("questId");
        writer.Write(this.questId);
        writer.WritePropertyName("questCleared");
        writer.Write(this.questCleared);
        writer.WritePropertyName("questNormalStatus");
        // The three status values and difficulty write themselves through their own WriteObject
        // methods.
        this.questNormalStatus.WriteObject(writer);
        writer.WritePropertyName("questHardStatus");
        this.questHardStatus.WriteObject(writer);
        writer.WritePropertyName("questVeryHardStatus");
        this.questVeryHardStatus.WriteObject(writer);
        writer.WritePropertyName("difficulty");
        this.difficulty.WriteObject(writer);
        // 参加ユニット
        writer.WritePropertyName("units");
        writer.WriteArrayStart();
        // Null arrays and lists are written as empty JSON arrays, so the copy made by Clone gets
        // empty collections instead of null.
        if( this.units != null ) {
            for( int i=0; i< this.units.Length; ++i ) {
                writer.Write(this.units[i]);
            }
        }
        writer.WriteArrayEnd();
        writer.WritePropertyName("friends");
        writer.WriteArrayStart();
        if( this.friends != null ) {
            for( int i=0; i< this.friends.Length; ++i ) {
                this.friends[i].WriteObject(writer);
            }
        }
        writer.WriteArrayEnd();
        writer.WritePropertyName("vsenemies");
        writer.WriteArrayStart();
        if (this.vsenemies != null) {
            for (int i = 0; i < this.vsenemies.Length; ++i) {
                this.vsenemies[i].WriteObject(writer);
            }
        }
        writer.WriteArrayEnd();
        writer.WritePropertyName("treasures");
        writer.WriteArrayStart();
        if (this.treasures != null) {
            for (int i = 0; i < this.treasures.Length; ++i) {
                this.treasures[i].WriteObject(writer);
            }
        }
        writer.WriteArrayEnd();
        // パーティスキル
        if( this.partySkill != null ) {
            writer.WritePropertyName("partySkill");
            this.partySkill.WriteObject(writer);
        }
        // ミッション
        writer.WritePropertyName("updateMissionClearedAt");
        writer.Write(this.updateMissionClearedAt);
        // レイド用データ
        writer.WritePropertyName("raid_mst_stage_id");
        writer.Write(this.raid_mst_stage_id);
        writer.WritePropertyName("raid_boss_lv");
        writer.Write(this.raid_boss_lv);
        // レイドマスターデータ
        if(this.raidStage != null) {
            writer.WritePropertyName("raidStage");
            this.raidStage.WriteObject(writer);
        }
        writer.WritePropertyName("helpUsers");
        writer.WriteArrayStart();
        if (this.helpUsers != null)
        {
            for (int i = 0; i < this.helpUsers.Length; ++i)
            {
                this.helpUsers[i].WriteObject(writer);
            }
        }
        writer.WriteArrayEnd();
        writer.WritePropertyName("raid_item_mst_id");
        writer.Write(this.raid_item_mst_id);
        writer.WritePropertyName("item_damage");
        writer.Write(this.item_damage);

        // 大型レイドイベントシステム
        writer.WritePropertyName("raid_event_id");
        writer.Write(this.raid_event_id);

        // Writes the counts set by the last build, so a copy keeps them without running a build
        // again.
        writer.WritePropertyName("currentPartyCount");
        writer.Write(this.currentPartyCount);
        writer.WritePropertyName("currentUnitCount");
        writer.Write(this.currentUnitCount);

        // 参加区分別のユニットデータ
        writer.WritePropertyName("frontUnits");
        writer.WriteArrayStart();
        if(this.frontUnits != null) {
            for(int i=0; i < this.frontUnits.Length; ++i) {
                this.frontUnits[i].WriteObject(writer);
            }
        }
        writer.WriteArrayEnd();
        writer.WritePropertyName("summonUnits");
        writer.WriteArrayStart();
        if(this.summonUnits != null) {
            for(int i=0; i < this.summonUnits.Length; ++i) {
                this.summonUnits[i].WriteObject(writer);
            }
        }
        writer.WriteArrayEnd();
        writer.WritePropertyName("friendUnits");
        writer.WriteArrayStart();
        if(this.friendUnits != null) {
            for(int i=0; i < this.friendUnits.Length; ++i) {
                this.friendUnits[i].WriteObject(writer);
            }
        }
        writer.WriteArrayEnd();

        // バトル用データ
        writer.WritePropertyName("maps");
        writer.WriteArrayStart();
        if( this.maps != null ) {
            for( int i=0; i < this.maps.Length; ++i ) {
                this.maps[i].WriteObject(writer);
            }
        }
        writer.WriteArrayEnd();

        // 表示用のユーザーレベル
        writer.WritePropertyName("PlayerUserLevel");
        writer.Write(this.PlayerUserLevel);
        writer.WritePropertyName("PlayerUserExp");
        writer.Write(this.PlayerUserExp);
        writer.WritePropertyName("PlayerUserMaxActivePoint");
        writer.Write(this.PlayerUserMaxActivePoint);

        // 各ユニットのステータスデータ
        writer.WritePropertyName("frontUnitStates");
        writer.WriteArrayStart();
        if(this.frontUnitStates != null) {
            for(int i=0; i<this.frontUnitStates.Count; ++i) {
                this.frontUnitStates[i].WriteObject(writer);
            }
        }
        writer.WriteArrayEnd();
        writer.WritePropertyName("summonUnitStates");
        writer.WriteArrayStart();
        if(this.summonUnitStates != null) {
            for(int i=0; i<this.summonUnitStates.Count; ++i) {
                this.summonUnitStates[i].WriteObject(writer);
            }
        }
        writer.WriteArrayEnd();
        writer.WritePropertyName("friendUnitStates");
        writer.WriteArrayStart();
        if(this.friendUnitStates != null) {
            for(int i=0; i<this.friendUnitStates.Count; ++i) {
                this.friendUnitStates[i].WriteObject(writer);
            }
        }
        writer.WriteArrayEnd();
        
        writer.WritePropertyName("deadEnemies");
        writer.WriteArrayStart();
        if (this.deadEnemies != null)
        {
            for (int i=0; i<this.deadEnemies.Count; ++i)
            {
                writer.Write(this.deadEnemies[i]);
            }
        }
        writer.WriteArrayEnd();

        writer.WritePropertyName("deadMimics");
        writer.WriteArrayStart();
        if (this.deadMimics != null)
        {
            for (int i=0; i<this.deadMimics.Count; ++i)
            {
                writer.Write(this.deadMimics[i]);
            }
        }
        writer.WriteArrayEnd();

        writer.WritePropertyName("captureTreasures");
        writer.WriteArrayStart();
        if (this.captureTreasures != null)
        {
            for (int i = 0; i < this.captureTreasures.Count; ++i)
            {
                writer.Write(this.captureTreasures[i]);
            }
        }
        writer.WriteArrayEnd();

        // 継続バトル中断時に戦闘中の敵･ミミック･お宝情報
        writer.WritePropertyName("continueEnemyIDs");
        writer.WriteArrayStart();
        if(this.continueEnemyIDs != null) {
            for(int i=0; i<this.continueEnemyIDs.Count; ++i) {
                writer.Write(this.continueEnemyIDs[i]);
            }
        }
        writer.WriteArrayEnd();

        writer.WritePropertyName("continueEnemyHPs");
        writer.WriteArrayStart();
        if (this.continueEnemyHPs != null) {
            for (int i = 0; i < this.continueEnemyHPs.Count; ++i) {
                writer.Write(this.continueEnemyHPs[i]);
            }
        }
        writer.WriteArrayEnd();

        writer.WritePropertyName("continueDeadMimics");
        writer.WriteArrayStart();
        if (this.continueDeadMimics != null) {
            for (int i = 0; i < this.continueDeadMimics.Count; ++i) {
                writer.Write(this.continueDeadMimics[i]);
            }
        }
        writer.WriteArrayEnd();

        writer.WritePropertyName("continueCaptureTreasures");
        writer.WriteArrayStart();
        if (this.continueCaptureTreasures != null) {
            for (int i = 0; i < this.continueCaptureTreasures.Count; ++i) {
                writer.Write(this.continueCaptureTreasures[i]);
            }
        }
        writer.WriteArrayEnd();

        // Here battleLog is written as JSON objects. SerializeBattleLog instead packs it into
        // compressed binary text.
        writer.WritePropertyName("battleLog");
        writer.WriteArrayStart();
        if (this.battleLog != null) {
            for (int i = 0; i < this.battleLog.Count; ++i) {
                this.battleLog[i].WriteObject(writer);
            }
        }
        writer.WriteArrayEnd();

        // リトライ回数
        writer.WritePropertyName("continueCount");
        writer.Write(this.continueCount);
        // クエストコード
        writer.WritePropertyName("questCode");
        writer.Write(this.questCode);
        // マップの表示順
        writer.WritePropertyName("mapOrder");
        writer.Write(this.mapOrder);
        // ベースHP
        writer.WritePropertyName("totalBaseHP");
        writer.Write(this.totalBaseHP);
        writer.WritePropertyName("totalBaseMaxHP");
        writer.Write(this.totalBaseMaxHP);
        // 継続コイン
        writer.WritePropertyName("continueCoin");
        writer.Write(this.continueCoin);

        writer.WriteObjectEnd();
    }

    // JSONを経由して複製し、JSONに含まれないデータは参照をコピーする
    public GameInfo Clone() {
        GameInfo ret = null;

        try {
            // Writes this object to a string first, then reads it back as a new GameInfo. This
            // gives a separate copy of every field that WriteObject writes.
            var BuilderLog = new StringBuilder();

            WriteObject(new JsonWriter(BuilderLog));

            ret = JsonMapper.ToObject<GameInfo>(BuilderLog.ToString());
            // These fields are not in the JSON. They are copied by reference, so the copy and the
            // original share the same result objects.
            ret.continued = this.continued;

            ret.res_raid_stage_id = this.res_raid_stage_id;
            ret.resultPlayerUnits = this.resultPlayerUnits;
            
            ret.resultQuestFinishRes          = this.resultQuestFinishRes;
            ret.resultRaidFinishRes           = this.resultRaidFinishRes;
            ret.resultRaidRewardRes           = this.resultRaidRewardRes;
            ret.resultFriendbattleFinishRes   = this.resultFriendbattleFinishRes;
            ret.resultEventBattleFinishRes    = this.resultEventBattleFinishRes;
        }
        catch(Exception e) {
            // If writing or reading the JSON throws, ret is still null. The error is logged and
            // the caller receives null.
            Debug.LogException(e);
        }

        return ret;
    }
#endregion
}
