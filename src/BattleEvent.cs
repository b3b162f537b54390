/*
 * Records battle log entries as small value structs and writes them out as JSON objects through
 * LitJson. Each entry holds a type code, a real-time timestamp and three numeric parameters.
 * Static factory methods build each kind of entry, picking the type code from the sides of the
 * units or objects involved. In the parameters, iparam0 carries a map ID or damage, lparam0 a unit
 * entry ID or a timestamp in tenths of a second, and lparam1 a target unit ID. WriteObject emits
 * the five stored fields in a fixed order.
 */
using System;
using UnityEngine;
using LitJson;

/// <summary>
/// 戦況ログ
/// </summary>
public struct BattleEvent {
    /// <summary>ログの種類。攻撃は攻撃側ごとに対象の数だけ続き番号を空ける</summary>
    public enum Type {
        MAP_START,
        MAP_END,
        RETIRE_PLAYER_UNIT,
        RETIRE_NPC_UNIT,
        RETIRE_ENEMY_UNIT,
        RETIRE_BREAKABLE_OBJECT,
        RETIRE_ENEMY_BREAKABLE_OBJECT,
        ATTACK_UNIT_TO_BASE,
        ATTACK_PLAYER_UNIT_TO_UNIT,                                              // +0 プレイヤー, +1 NPC, +2 敵
        /// <summary>
        /// With ATTACK_PLAYER_UNIT_TO_UNIT at 8, the unit-to-unit bases are 8, 11 and 14 and the
        /// breakable-object bases are 17, 19 and 21, which leaves CONTINUE at 23. Codes are stored
        /// as plain ints, so inserting a member earlier shifts every value written to the log.
        /// </summary>
        ATTACK_NPC_UNIT_TO_UNIT = ATTACK_PLAYER_UNIT_TO_UNIT + 3,
        ATTACK_ENEMY_UNIT_TO_UNIT = ATTACK_NPC_UNIT_TO_UNIT + 3,
        ATTACK_PLAYER_UNIT_TO_BREAKABLE_OBJECT = ATTACK_ENEMY_UNIT_TO_UNIT + 3,  // +0 味方, +1 敵
        ATTACK_NPC_UNIT_TO_BREAKABLE_OBJECT = ATTACK_PLAYER_UNIT_TO_BREAKABLE_OBJECT + 2,
        ATTACK_ENEMY_UNIT_TO_BREAKABLE_OBJECT = ATTACK_NPC_UNIT_TO_BREAKABLE_OBJECT + 2,
        CONTINUE = ATTACK_ENEMY_UNIT_TO_BREAKABLE_OBJECT + 2,
    }

    /// <summary>
    /// Seconds since application start, taken when the entry is built, unaffected by the game time
    /// scale.
    /// </summary>
    public float time;
    public int type;
    public int iparam0;
    public long lparam0;
    public long lparam1;

    public BattleEvent(int _type, Vector3 _pos, int _iparam0, long _lparam0, long _lparam1) {
        time = Time.realtimeSinceStartup;
        type = _type;
        iparam0 = _iparam0;
        lparam0 = _lparam0;
        lparam1 = _lparam1;
    }

    public static BattleEvent MapStart(int mapID) {
        // lparam0 gets the same clock in tenths of a second, rounded to an int, so 12.34 s becomes
        // 123.
        return new BattleEvent((int)Type.MAP_START, Vector3.zero, mapID, Mathf.RoundToInt(Time.realtimeSinceStartup * 10), 0);
    }

    public static BattleEvent MapEnd(int mapID) {
        return new BattleEvent((int)Type.MAP_END, Vector3.zero, mapID, Mathf.RoundToInt(Time.realtimeSinceStartup * 10), 0);
    }

    public static BattleEvent UnitRetire(UnitController fromU) {
        switch (fromU.side) {
            case UnitController.Side.Player:
                return new BattleEvent((int)Type.RETIRE_PLAYER_UNIT, fromU.cachedTransform.position, 0, fromU.entryUnit.id, 0);
            case UnitController.Side.Npc:
                return new BattleEvent((int)Type.RETIRE_NPC_UNIT, fromU.cachedTransform.position, 0, fromU.entryUnit.id, 0);
            default:
                return new BattleEvent((int)Type.RETIRE_ENEMY_UNIT, fromU.cachedTransform.position, 0, fromU.entryUnit.id, 0);
        }
    }

    public static BattleEvent BreakableObjectRetire(BreakableObject fromB) {
        if (fromB.isEnemy)
            return new BattleEvent((int)Type.RETIRE_ENEMY_BREAKABLE_OBJECT, fromB.cachedTransform.position, 0, 0, 0);
        else
            return new BattleEvent((int)Type.RETIRE_BREAKABLE_OBJECT, fromB.cachedTransform.position, 0, 0, 0);
    }

    public static BattleEvent AttackUnitToBase(UnitController fromU, int damage) {
        return new BattleEvent((int)Type.ATTACK_UNIT_TO_BASE, fromU.cachedTransform.position, damage, fromU.entryUnit.id, 0);
    }

    public static BattleEvent AttackUnitToUnit(UnitController fromU, UnitController toU, int damage) {
        // The code is the attacker's base plus the target's offset: an NPC hitting an enemy gives
        // 11 + 2 = 13, and a player hitting an NPC gives 8 + 1 = 9.
        int t = 0;
        switch (fromU.side) {
            case UnitController.Side.Player: t = (int)Type.ATTACK_PLAYER_UNIT_TO_UNIT; break;
            case UnitController.Side.Npc: t = (int)Type.ATTACK_NPC_UNIT_TO_UNIT; break;
            case UnitController.Side.Enemy: t = (int)Type.ATTACK_ENEMY_UNIT_TO_UNIT; break;
        }
        switch (toU.side) {
            case UnitController.Side.Player: break;
            case UnitController.Side.Npc: t += 1; break;
            case UnitController.Side.Enemy: t += 2; break;
        }
        // lparam0 holds the attacker's entry ID and lparam1 the target's, so both units can be
        // identified from the log.
        return new BattleEvent(t, fromU.cachedTransform.position, damage, fromU.entryUnit.id, toU.entryUnit.id);
    }

    public static BattleEvent AttackUnitToBreakableObject(UnitController fromU, BreakableObject toB, int damage) {
        int t = 0;
        switch (fromU.side) {
            case UnitController.Side.Player: t = (int)Type.ATTACK_PLAYER_UNIT_TO_BREAKABLE_OBJECT; break;
            case UnitController.Side.Npc: t = (int)Type.ATTACK_NPC_UNIT_TO_BREAKABLE_OBJECT; break;
            case UnitController.Side.Enemy: t = (int)Type.ATTACK_ENEMY_UNIT_TO_BREAKABLE_OBJECT; break;
        }
        // Each attacker has only two offsets here: +1 for an enemy object and +0 otherwise, so an
        // enemy unit striking an enemy object logs 21 + 1 = 22. No object identifier is recorded.
        if (toB.isEnemy)
            t += 1;
        return new BattleEvent(t, fromU.cachedTransform.position, damage, fromU.entryUnit.id, 0);
    }

    public static BattleEvent Continue(int mapID) {
        return new BattleEvent((int)Type.CONTINUE, Vector3.zero, mapID, Mathf.RoundToInt(Time.realtimeSinceStartup * 10), 0);
    }



    public void WriteObject(JsonWriter writer) {
        writer.WriteObjectStart();
        // time is widened to double for the writer, and the order of these properties fixes the
        // key order in the output.
        writer.WritePropertyName("time"); writer.Write((double)this.time);
        writer.WritePropertyName("type"); writer.Write(this.type);
        writer.WritePropertyName("iparam0"); writer.Write(this.iparam0);
        writer.WritePropertyName("lparam0"); writer.Write(this.lparam0);
        writer.WritePropertyName("lparam1"); writer.Write(this.lparam1);
        writer.WriteObjectEnd();
    }
}
