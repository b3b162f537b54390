/*
 * Chooses which owned weapon or avatar piece a unit should auto-equip, and writes a chosen set
 * back onto the items. Each selector walks a candidate list built by MenuGameData and filters out
 * entries that are unusable or held elsewhere. It scores the rest from master data:
 * level-interpolated attack or defense, reduced by rarity and armor-type penalty factors from
 * UnitManager, plus terrain scores in the AutoEquipParam overloads. A piece named by the unit's
 * default data wins outright. In the mode-aware overloads a series match comes next, and otherwise
 * the top score wins, with ties kept by the earlier item. Results are item instance IDs, 0 meaning
 * none, and EquipmentAttachUnit stores them as unit_id on the owned items.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All members are static and read shared singletons (Player, MenuGameData and the Mst tables), so
/// each result depends on their contents at call time.
/// </summary>
public class UnitEquipmentManager {
    /// <summary>
    /// Selector without a mode: returns the owned weapon of the unit's weapon type with the highest
    /// floored, level-scaled attack. Only weapons with a unit_id below 0 or equal to this unit are
    /// considered, so a unit_id of 0 fails both tests. Returns 0 when nothing qualifies.
    /// </summary>
    public static  long AutoSelectWeapon( Unit unit ) {
        MstUnit.Param param = MstUnit.instance.Search( unit.mst_id );
        // The weapon list is built from the unit's weapon type, while the avatar lists below are
        // built from the unit instance ID.
        List<EquipmentListItem> equip_list = MenuGameData.GetInstance().CreateWeaponEquipmentList( param.weaponType );
        // 最も性能の良い武器
        long best_id = 0;
        // Holds the floored score of best_id. The best_id == 0 test below lets the first eligible
        // weapon win even with a score of 0.
        int best_value = 0;
        foreach( EquipmentListItem equip_item in equip_list ) {
            if( equip_item.weaponID <= 0 ) continue;
            Weapon wp = Player.SearchWeapon( equip_item.weaponID );
            if( wp != null ) {
                // 装備可能な武器に絞る
                if( wp.unit_id < 0 || wp.unit_id == unit.id ) {
                    // 同じ武器を持ってた
                    if( wp.mst_id == param.weapon ) {
                        // A weapon whose master ID is the unit's own master weapon stops the scan
                        // and wins, even over better weapons already scored.
                        best_id = wp.id;
                        break;
                    }
                    MstWeapon.Param wpParam = MstWeapon.instance.Search( wp == null ? 0 : wp.mst_id );
                    if (wpParam != null) {
                        MstEquipmentLevel.Param lvParam = MstEquipmentLevel.instance.Search( wpParam.rarity );
                        // Interpolates between base attack and maxAttack for the weapon's level,
                        // using the limit-break value looked up by the weapon's rarity, not its
                        // level.
                        float value = PlayerUtils.LerpByLevel( wpParam.attack, wpParam.maxAttack, wp.level, lvParam.limitBreak,true );
                        // 違う武器を持たせる場合は少し下方修正する
                        if( param.rarity < wpParam.rarity ) {
                            // Applies only when the weapon's rarity exceeds the unit's. For
                            // example, a raw 150 becomes 150 * f, where f is the UnitManager
                            // factor, and only the floor of that is compared.
                            value *= UnitManager.WeaponAttackRarityPenalty;
                        }
                        
                        // Comparison uses floored values and a strict greater-than, so equal
                        // floors keep the earlier weapon in list order. For example, 120.9 and
                        // 120.2 both floor to 120 and do not displace each other.
                        if (best_id == 0 || Mathf.FloorToInt(value) > best_value) {
                            best_id = wp.id;
                            best_value = Mathf.FloorToInt(value);
                        }
                    }
                }
            }
        }
        // Stays 0 when the list was empty or every entry was filtered out.
        return best_id;
    }

    /// <summary>
    /// Head selector without a mode: needs a default-avatar row for the unit's master ID, else
    /// returns 0. Candidates must be Head avatars that are not ArmorType.Fixed and are held by no
    /// unit (negative unit_id) or by this one. The unit's default head stops the loop and wins;
    /// otherwise the highest floored defense score wins.
    /// </summary>
    public static  long AutoSelectHead( Unit unit ) {
        MstUnit.Param param = MstUnit.instance.Search( unit.mst_id );
        MstDefaultAvatar.Param defaultParam = MstDefaultAvatar.instance.Search( unit.mst_id );
        if( defaultParam == null ) return 0;
        
        long best_id = 0;
        int best_value = 0;
        // Head, upper and downer lists are requested by unit instance ID, not by master ID.
        List<EquipmentListItem> equip_list = MenuGameData.GetInstance().CreateHeadEquipmentList( unit.id );
        foreach( EquipmentListItem equip_item in equip_list ) {
            if( equip_item.clothID <= 0 ) continue;
            Cloth cloth = Player.SearchCloth( equip_item.clothID );
            if( cloth != null ) {
                MstAvatar.Param avParam = MstAvatar.instance.Search( cloth.mst_id );
                // Fixed armor pieces are never auto-picked in these selectors, whatever slot they
                // belong to.
                if (avParam.armorType == ArmorType.Fixed)
                {
                    continue;
                }
                
                if( avParam.avatarType == AvatarType.Head ) {
                    if( cloth.unit_id < 0 || cloth.unit_id == unit.id ) {
                        // The level table row is keyed by the avatar's rarity.
                        MstEquipmentLevel.Param lvParam = MstEquipmentLevel.instance.Search( avParam.rarity );

                        // 同じアバターが装着されてる場合
                        if( cloth.mst_id == defaultParam.head ) {
                            best_id = cloth.id;
                            break;
                        }
                        
                        float value = PlayerUtils.LerpByLevel( avParam.defense, avParam.maxDefense, cloth.level, lvParam.limitBreak,true );

                        // The weight penalty needs both armor types to have an integer value above
                        // 1 and to differ. For example, unit 2 against avatar 3 is penalized; 2
                        // against 2, or 1 against 3, is not.
                        if( 1 < (int)param.headArmor && 1 < (int)avParam.armorType && param.headArmor != avParam.armorType ) {
                            value *= UnitManager.AvatarDefenceWeightPenalty;
                        }
                        // 違うアバターを持たせる場合は少し下方修正する
                        if (param.rarity < avParam.rarity)
                        {
                            value *= UnitManager.AvatarDefenceRarityPenalty;
                        }
                        
                        // Same tie rule as the weapon selector: strictly greater floored values
                        // only, so the first eligible piece is kept on ties.
                        if (best_id == 0 || Mathf.FloorToInt(value) > best_value) {
                            best_id = cloth.id;
                            best_value = Mathf.FloorToInt(value);
                        }
                    }
                }
            }
        }
        return best_id;
    }

    /// <summary>
    /// Same flow as the head selector over the upper list, but Whole avatars also qualify and
    /// defaultParam.upper is the outright winner. Any other avatar type is skipped before the
    /// ownership test.
    /// </summary>
    public static  long AutoSelectUpper( Unit unit ) {
        MstUnit.Param param = MstUnit.instance.Search( unit.mst_id );
        MstDefaultAvatar.Param defaultParam = MstDefaultAvatar.instance.Search( unit.mst_id );
        if( defaultParam == null ) return 0;
        
        long best_id = 0;
        int best_value = 0;
        {
            List<EquipmentListItem> equip_list = MenuGameData.GetInstance().CreateUpperEquipmentList( unit.id );
            
            foreach( EquipmentListItem equip_item in equip_list ) {
                if( equip_item.clothID <= 0 ) continue;
                Cloth cloth = Player.SearchCloth( equip_item.clothID );
                if( cloth != null ) {
                    MstAvatar.Param avParam = MstAvatar.instance.Search( cloth.mst_id );
                    if (avParam.armorType == ArmorType.Fixed)
                    {
                        continue;
                    }
                    // Whole pieces compete here with unmodified scores, unlike the halved totals
                    // GetDetailParam gives them.
                    if (avParam.avatarType != AvatarType.Upper
                        && avParam.avatarType != AvatarType.Whole)
                    {
                        continue;
                    }

                    if (cloth.unit_id < 0 || cloth.unit_id == unit.id)
                    {
                        MstEquipmentLevel.Param lvParam =
                            MstEquipmentLevel.instance.Search(avParam.rarity);

                        // 同じアバターが装着されてる場合
                        if (cloth.mst_id == defaultParam.upper)
                        {
                            best_id = cloth.id;
                            break;
                        }
                        
                        float value = PlayerUtils.LerpByLevel(avParam.defense, avParam.maxDefense,cloth.level, lvParam.limitBreak,true);

                        // Uses the unit's upperArmor for the weight comparison.
                        if (1 < (int)param.upperArmor && 1 < (int)avParam.armorType && param.upperArmor != avParam.armorType)
                        {
                            value *= UnitManager.AvatarDefenceWeightPenalty;
                        }
                        // 違うアバターを持たせる場合は少し下方修正する
                        if (param.rarity < avParam.rarity)
                        {
                            value *= UnitManager.AvatarDefenceRarityPenalty;
                        }

                        if (best_id == 0 || Mathf.FloorToInt(value) > best_value)
                        {
                            best_id = cloth.id;
                            best_value = Mathf.FloorToInt(value);
                        }
                    }
                }
            }
            
        }
        return best_id;
    }

    /// <summary>
    /// Lower-body selector without a mode: same rules as the head version, with Downer avatars,
    /// downerArmor for the weight penalty and defaultParam.downer as the outright winner. Whole
    /// avatars are not accepted here.
    /// </summary>
    public static long AutoSelectDowner(Unit unit)
    {
        MstUnit.Param param = MstUnit.instance.Search(unit.mst_id);
        MstDefaultAvatar.Param defaultParam = MstDefaultAvatar.instance.Search(unit.mst_id);
        if (defaultParam == null) return 0;
        
        long best_id = 0;
        int best_value = 0;
        List<EquipmentListItem> equip_list = MenuGameData.GetInstance().CreateDownerEquipmentList(unit.id);
        foreach (EquipmentListItem equip_item in equip_list)
        {
            if (equip_item.clothID <= 0) continue;
            Cloth cloth = Player.SearchCloth(equip_item.clothID);
            if (cloth != null)
            {
                MstAvatar.Param avParam = MstAvatar.instance.Search(cloth.mst_id);
                if (avParam.armorType == ArmorType.Fixed)
                {
                    continue;
                }

                // Only exact Downer pieces pass; anything else falls through without a score.
                if (avParam.avatarType == AvatarType.Downer)
                {
                    if (cloth.unit_id < 0 || cloth.unit_id == unit.id)
                    {
                        MstEquipmentLevel.Param lvParam = MstEquipmentLevel.instance.Search(avParam.rarity);

                        // 同じアバターが装着されてる場合
                        if (cloth.mst_id == defaultParam.downer)
                        {
                            best_id = cloth.id;
                            break;
                        }

                        float value = PlayerUtils.LerpByLevel(avParam.defense, avParam.maxDefense, cloth.level,lvParam.limitBreak,true);

                        if (1 < (int)param.downerArmor && 1 < (int)avParam.armorType && param.downerArmor != avParam.armorType)
                        {
                            value *= UnitManager.AvatarDefenceWeightPenalty;
                        }
                        // 違うアバターを持たせる場合は少し下方修正する
                        if (param.rarity < avParam.rarity)
                        {
                            value *= UnitManager.AvatarDefenceRarityPenalty;
                        }

                        if (best_id == 0 || Mathf.FloorToInt(value) > best_value)
                        {
                            best_id = cloth.id;
                            best_value = Mathf.FloorToInt(value);
                        }
                    }
                }
            }
        }
        return best_id;
    }

    /// <summary>
    /// Mode-aware weapon selector. NoEquip returns 0 before any lookup. In None and Fit modes
    /// CheckMatchEquip can end the scan on the unit's master weapon or record a series match; in
    /// terrain and Strongest modes every eligible weapon is scored. Priority of the result: master
    /// weapon, then the last series match seen, then 0 for Fit, then the best score.
    /// </summary>
    public static long AutoSelectWeapon( Unit unit, AutoEquipParam _autoParam )
    {
        // なし
        if (_autoParam == AutoEquipParam.NoEquip) return 0;

        MstUnit.Param unitMst = MstUnit.instance.Search(unit.mst_id);
        // Weapon candidates come from the unit's weapon type, so every entry already fits the
        // unit's weapon category.
        List<EquipmentListItem> equipList = MenuGameData.GetInstance().CreateWeaponEquipmentList( unitMst.weaponType );

        int bestValue = 0;
        long bestId = 0;
        // Overwritten by each later match, so the last matching weapon in list order is the one
        // returned.
        long matchingId = 0;
        
        foreach (EquipmentListItem equipItem in equipList)
        {
            // 異なる装備付けられている場合は付けられない設定
            if(!CheckEnabledWeapon(unit,equipItem) ) continue;

            Weapon weapon = Player.SearchWeapon(equipItem.weaponID);
            MstWeapon.Param mstWeapon = MstWeapon.instance.Search( weapon == null ? 0 : weapon.mst_id );
            
            // A match (case 1) uses continue, so it is remembered in matchingId but never scored.
            switch (CheckMatchEquip(unitMst, weapon, _autoParam))
            {
                case 0:
                    // Returns at once and skips both the matching and the best-score fallbacks.
                    return weapon.id;
                case 1:
                    matchingId = weapon.id;
                    continue;
                case -1:
                    break;
                default:
                    break;
            }
            
            // Terrain score for the chosen mode; None, Fit and Strongest give 0 here.
            var value = GetWeaponParam(mstWeapon, _autoParam);
            
            MstEquipmentLevel.Param lvParam = MstEquipmentLevel.instance.Search( mstWeapon.rarity );
            float lvValue = PlayerUtils.LerpByLevel( mstWeapon.attack, mstWeapon.maxAttack, weapon.level, lvParam.limitBreak,true );

            // 違う装備を持たせる場合は少し下方修正する（シリーズ無視：スキルで補正可能）
            if( unitMst.rarity < mstWeapon.rarity ) {
                lvValue *= UnitManager.WeaponAttackRarityPenalty;
            }

            // Outside None mode the level value counts one fifth, and Strongest replaces the
            // terrain score with half the six-terrain sum. For example, a terrain sum of 210 and
            // lvValue 120 give 105 + 24 = 129; in Desert mode with a desert score of 30 the total
            // is 30 + 24 = 54.
            if (_autoParam != AutoEquipParam.None)
            {
                lvValue /= 5;
                if (_autoParam == AutoEquipParam.Strongest)
                {
                    value = GetEquipmentParamAverage(mstWeapon, null);
                    value /= 2;
                }
            }

            value += Mathf.FloorToInt(lvValue);
            
            // A strict less-than keeps the earlier weapon on equal totals, and the bestId == 0
            // test takes the first eligible weapon even with a total of 0.
            if (bestId == 0 || bestValue < value) {
                bestId = weapon.id;
                bestValue = value;
            }
        }
        
        // 相性が合う場合は優先する
        if (matchingId > 0)
            return matchingId;

        // デフォルト装着と相性判定を無視する場合は、０
        if (_autoParam == AutoEquipParam.Fit)
            return 0;
        
        return bestId;
    }

    /// <summary>
    /// Mode-aware head selector with the weapon overload's priority order. CheckMatchEquip runs
    /// before the gender filter, so a default or matching head is taken even when _isGenderLimit
    /// would reject it. Armor-type and rarity penalties scale only the level value, not the terrain
    /// score.
    /// </summary>
    public static long AutoSelectHead( Unit unit, AutoEquipParam _autoParam, bool _isGenderLimit = false )
    {
        // なし
        if (_autoParam == AutoEquipParam.NoEquip) return 0;

        Debug.Log("AutoSelectHead() AutoEquipParam="+_autoParam);

        MstUnit.Param unitMst = MstUnit.instance.Search(unit.mst_id);
        long bestId = 0;
        int bestValue = 0;
        List<EquipmentListItem> equipList = MenuGameData.GetInstance().CreateHeadEquipmentList( unit.id );
        long matchingId = 0;
        foreach( EquipmentListItem equipItem in equipList )
        {
            // 異なる装備付けられている場合は付けられない設定
            if(!CheckEnabledAvatar(unit, equipItem, AvatarType.Head) ) continue;
            
            // cloth is non-null here because CheckEnabledAvatar already rejected IDs with no owned
            // cloth.
            Cloth cloth = Player.SearchCloth( equipItem.clothID );
            
            // Returns 0 when the piece's master ID equals the unit's default head, upper or downer
            // ID, not only the head one.
            switch (CheckMatchEquip(unitMst,cloth, _autoParam))
            {
                case 0:
                    return cloth.id;
                case 1:
                    matchingId = cloth.id;
                    continue;
                case -1:
                    break;
                default:
                    break;
            }
            
            // 頭部
            MstAvatar.Param avatarMst = MstAvatar.instance.Search( cloth.mst_id );
                
            // 性別で装備出来ない
            if (!CheckGenderType(_isGenderLimit, unitMst, avatarMst))
                continue;
            
            MstEquipmentLevel.Param lvParam = MstEquipmentLevel.instance.Search( avatarMst.rarity );
            // Level-interpolated defense between defense and maxDefense, with the limit-break
            // value looked up by rarity.
            float value = PlayerUtils.LerpByLevel( avatarMst.defense, avatarMst.maxDefense, cloth.level, lvParam.limitBreak,true );

            var intValue = GetAvatarParam( avatarMst, _autoParam);
            
            // Same weight rule as above: both armor types above 1 and different.
            if( 1 < (int)unitMst.headArmor && 1 < (int)avatarMst.armorType && unitMst.headArmor != avatarMst.armorType ) {
                value *= UnitManager.AvatarDefenceWeightPenalty;
            }
            // 違うアバターを持たせる場合は少し下方修正する
            if( unitMst.rarity < avatarMst.rarity ) {
                value *= UnitManager.AvatarDefenceRarityPenalty;
            }

            // 基本値のポイントに比べて、プラス値は小さくする
            if (_autoParam != AutoEquipParam.None)
            {
                value /= 5;
                if (_autoParam == AutoEquipParam.Strongest)
                {
                    intValue = GetEquipmentParamAverage(null, avatarMst);
                    intValue /= 2;
                }
            }

            // Flooring happens after the penalties and the fifth scaling, e.g. 120 * f / 5 is
            // floored once.
            intValue += Mathf.FloorToInt(value);
            
            if (bestId == 0 || bestValue < intValue) {
                bestId = cloth.id;
                bestValue = intValue;
            }
        }
        
        // 相性が合う場合は優先する
        if (matchingId > 0)
            return matchingId;
        
        // デフォルト装着と相性判定を無視する場合は、０
        if (_autoParam == AutoEquipParam.Fit)
            return 0;
        
        return bestId;
    }
    
    /// <summary>
    /// Mode-aware upper selector. Whole avatars join the candidates only in None, Fit and Strongest
    /// modes; terrain modes consider Upper pieces alone. In Strongest mode a Whole piece's level
    /// part is halved and reduced by 1 after the fifth scaling.
    /// </summary>
    public static long AutoSelectUpper( Unit unit, AutoEquipParam _autoParam, bool _isGenderLimit = false )
    {
        // なし
        if (_autoParam == AutoEquipParam.NoEquip) return 0;

        MstUnit.Param unitMst = MstUnit.instance.Search(unit.mst_id);
        MstDefaultAvatar.Param defaultMst = MstDefaultAvatar.instance.Search(unit.mst_id);

        long bestId = 0;
        int bestValue = 0;
        List<EquipmentListItem> equipList = MenuGameData.GetInstance().CreateUpperEquipmentList( unit.id );
        
        long matchingId = 0;
        foreach( EquipmentListItem equipItem in equipList )
        {
            // 異なる装備付けられている場合は付けられない設定
            if(!CheckEnabledAvatar(unit, equipItem, AvatarType.Upper) )
            {
                // CheckEnabledAvatar fails both for a wrong type and for a blocked item, so the
                // Whole retry admits only Whole avatars that pass the same ownership rule.
                switch (_autoParam)
                {
                    case AutoEquipParam.None:
                    case AutoEquipParam.Fit:
                    case AutoEquipParam.Strongest:
                        // 異なる装備付けられている場合は、体半分として候補に含める設定
                        if (!CheckEnabledAvatar(unit, equipItem, AvatarType.Whole)) continue;
                        break;
                    default:
                        continue;
                    }
            }

            Cloth cloth = Player.SearchCloth( equipItem.clothID );
            
            switch (CheckMatchEquip(unitMst,cloth, _autoParam))
            {
                case 0:
                    return cloth.id;
                case 1:
                    matchingId = cloth.id;
                    continue;
                case -1:
                    break;
                default:
                    break;
            }

            // 上半身
            MstAvatar.Param avatarMst = MstAvatar.instance.Search( cloth.mst_id );
            
            // 性別で装備出来ない
            if (!CheckGenderType(_isGenderLimit, unitMst, avatarMst))
                continue;
            
            // 値取得
            int value = 0;
            value = GetAvatarParam( avatarMst, _autoParam);
            
            MstEquipmentLevel.Param lvParam = MstEquipmentLevel.instance.Search( avatarMst.rarity );
            float lvValue = PlayerUtils.LerpByLevel( avatarMst.defense, avatarMst.maxDefense,cloth.level, lvParam.limitBreak,true );

            if( 1 < (int)unitMst.upperArmor && 1 < (int)avatarMst.armorType && unitMst.upperArmor != avatarMst.armorType ) {
                lvValue *= UnitManager.AvatarDefenceWeightPenalty;
            }
            // 違うアバターを持たせる場合は少し下方修正する
            if( unitMst.rarity < avatarMst.rarity ) {
                lvValue *= UnitManager.AvatarDefenceRarityPenalty;
            }

            // 基本値のポイントに比べて、プラス値は小さくする
            if (_autoParam != AutoEquipParam.None)
            {
                lvValue /= 5;
                if (_autoParam == AutoEquipParam.Strongest)
                {
                    value = GetEquipmentParamAverage(null, avatarMst);
                    value /= 2;
                    
                    // 上半身＋下半身装備アバターの場合はポイントダウン
                    // 推奨装備のみの場合は不利になる
                    if (avatarMst.avatarType == AvatarType.Whole)
                    {
                        // For example, lvValue 120 becomes 24 after the fifth, then 12, then 11. A
                        // Whole piece with a terrain sum of 210 therefore scores 105 + 11 = 116,
                        // against 129 for an otherwise equal Upper piece.
                        lvValue /= 2;
                        lvValue -= 1;
                    }
                }
            }

            // Flooring happens here, after any Whole reduction, so a 10.5 reduces to 10.
            value += Mathf.FloorToInt(lvValue);
            
            if (bestId == 0 || bestValue < value) {
                bestId = cloth.id;
                bestValue = value;
            }
        }
        
        // 相性が合う場合は優先する
        if (matchingId > 0)
            return matchingId;
        
        // デフォルト装着と相性判定を無視する場合は、０
        if (_autoParam == AutoEquipParam.Fit)
            return 0;
        
        return bestId;
    }

    /// <summary>
    /// Mode-aware lower-body selector: same as the head overload but over the downer list and using
    /// downerArmor. Whole avatars never qualify, because CheckEnabledAvatar rejects any type other
    /// than Downer.
    /// </summary>
    public static long AutoSelectDowner( Unit unit, AutoEquipParam _autoParam, bool _isGenderLimit = false )
    {
        // なし
        if (_autoParam == AutoEquipParam.NoEquip) return 0;

        MstUnit.Param unitMst = MstUnit.instance.Search(unit.mst_id);
        MstDefaultAvatar.Param defaultMst = MstDefaultAvatar.instance.Search(unit.mst_id);
        
        long bestId = 0;
        int bestValue = 0;
        List<EquipmentListItem> equipList = MenuGameData.GetInstance().CreateDownerEquipmentList( unit.id );

        long matchingId = 0;
        foreach( EquipmentListItem equipItem in equipList )
        {
            // 異なる装備付けられている場合は付けられない設定
            if(!CheckEnabledAvatar(unit, equipItem, AvatarType.Downer) ) continue;
            
            Cloth cloth = Player.SearchCloth( equipItem.clothID );
            
            // As in the other overloads, default and series matches are decided before the gender
            // check.
            switch (CheckMatchEquip(unitMst,cloth, _autoParam))
            {
                case 0:
                    return cloth.id;
                case 1:
                    matchingId = cloth.id;
                    continue;
                case -1:
                    break;
                default:
                    break;
            }

            // 下半身
            MstAvatar.Param avatarMst = MstAvatar.instance.Search( cloth.mst_id );
            
            // 性別で装備出来ない
            if (!CheckGenderType(_isGenderLimit, unitMst, avatarMst))
                continue;
            
            // 値取得
            int value = 0;
            value = GetAvatarParam( avatarMst, _autoParam);
            
            MstEquipmentLevel.Param lvParam = MstEquipmentLevel.instance.Search( avatarMst.rarity );
            float lvValue = PlayerUtils.LerpByLevel( avatarMst.defense, avatarMst.maxDefense,cloth.level, lvParam.limitBreak,true );

            // The downer comparison uses the unit's downerArmor field.
            if( 1 < (int)unitMst.downerArmor && 1 < (int)avatarMst.armorType && unitMst.downerArmor != avatarMst.armorType ) {
                lvValue *= UnitManager.AvatarDefenceWeightPenalty;
            }
            // 違うアバターを持たせる場合は少し下方修正する
            if( unitMst.rarity < avatarMst.rarity ) {
                lvValue *= UnitManager.AvatarDefenceRarityPenalty;
            }

            // 基本値のポイントに比べて、プラス値は小さくする
            if (_autoParam != AutoEquipParam.None)
            {
                lvValue /= 5;
                if (_autoParam == AutoEquipParam.Strongest)
                {
                    value = GetEquipmentParamAverage(null, avatarMst);
                    value /= 2;
                }
            }

            value += Mathf.FloorToInt(lvValue);
            
            if (bestId == 0 || bestValue < value)
            {
                bestId = cloth.id;
                bestValue = value;
            }
        }
        
        // 相性が合う場合は優先する
        if (matchingId > 0)
            return matchingId;
        
        // デフォルト装着と相性判定を無視する場合は、０
        if (_autoParam == AutoEquipParam.Fit)
            return 0;
        
        return bestId;
    }

    /// <summary>
    /// Maps a terrain mode to the weapon's matching master score. Every other mode, including None,
    /// Fit, Strongest and NoEquip, falls through to 0.
    /// </summary>
    private static int GetWeaponParam(MstWeapon.Param _mstWeaponParam,AutoEquipParam _equipParam)
    {
        switch (_equipParam)
        {
            case AutoEquipParam.Plain: return _mstWeaponParam.plain;
            case AutoEquipParam.WasteLand: return _mstWeaponParam.wasteland;
            case AutoEquipParam.Desert: return _mstWeaponParam.desert;
            case AutoEquipParam.Water: return _mstWeaponParam.water;
            case AutoEquipParam.Bush: return _mstWeaponParam.bush;
            case AutoEquipParam.Air: return _mstWeaponParam.air;
        }

        return 0;
    }
    
    /// <summary>
    /// Avatar counterpart of GetWeaponParam with the same mapping, and 0 for every non-terrain
    /// mode.
    /// </summary>
    private static int GetAvatarParam(MstAvatar.Param _mstAvatarParam, AutoEquipParam _equipParam)
    {
        switch (_equipParam)
        {
            case AutoEquipParam.Plain: return _mstAvatarParam.plain;
            case AutoEquipParam.WasteLand: return _mstAvatarParam.wasteland;
            case AutoEquipParam.Desert: return _mstAvatarParam.desert;
            case AutoEquipParam.Water: return _mstAvatarParam.water;
            case AutoEquipParam.Bush: return _mstAvatarParam.bush;
            case AutoEquipParam.Air: return _mstAvatarParam.air;
        }

        return 0;
    }

    /// <summary>
    /// Decides whether a weapon list entry is a candidate. Non-positive IDs and weapons the player
    /// does not own are rejected, and a weapon already on this unit passes at once. A weapon on
    /// another unit (unit_id above 0) is rejected only while GetEquipTargetSelect is true.
    /// Otherwise, and for unequipped weapons, it passes if its master row exists.
    /// </summary>
    private static bool CheckEnabledWeapon(Unit _unit, EquipmentListItem _equipListItem)
    {
        if (_equipListItem.weaponID <= 0) return false;
        Weapon weapon = Player.SearchWeapon(_equipListItem.weaponID);
        if (weapon == null) return false;

        // 装備選択画面のアバター可変設定に合わせる＝選択済みの武器のユニットが対象装備アバターなら選択可能
        if (weapon.unit_id == _unit.id)
        {
            // 装備済みユニットのIDが一致していれば、選択可能に設定
            return true;
        }
        // NG ：すでに装備が付けられている場合は、対象外（同じシリーズのデフォルト武器は入れ替え可能）
        else if (weapon.unit_id > 0)
        {
            // The flag is read from MenuGameData on every call, so changing it between calls
            // changes which held weapons are eligible.
            bool isEquipChanged = MenuGameData.GetInstance().GetEquipTargetSelect();
            if (isEquipChanged) return false;
        }

        MstWeapon.Param mstWeapon = MstWeapon.instance.Search( weapon == null ? 0 : weapon.mst_id );
        if (mstWeapon==null) return false;

        return true;
    }
    
    /// <summary>
    /// 装備可能かどうか
    /// </summary>
    /// <returns>true:装備可能、false:装備中</returns>
    private static bool CheckEnabledAvatar(Unit _unit, EquipmentListItem _equipListItem,AvatarType _avatarType)
    {
        // 武器のみ、未装備
        Cloth cloth = Player.SearchCloth( _equipListItem.clothID );
        // Non-positive cloth IDs and IDs with no owned cloth are rejected.
        if (_equipListItem.clothID <= 0) return false;
        if (cloth == null) return false;
        // The type must match exactly, so asking for Upper never admits a Whole piece; callers
        // retry with Whole for that.
        MstAvatar.Param mstAvatar = MstAvatar.instance.Search(cloth.mst_id);
        
        // 違う場所に装備されてるのは判定に含めない
        if (mstAvatar.avatarType != _avatarType) return false;
        
        // 装備選択画面のアバター可変設定に合わせる＝選択済みのアバターのユニットが対象装備アバターなら選択可能
        if (cloth.unit_id == _unit.id)
        {
            // 装備済みユニットのIDが一致していれば、選択可能に設定
            Debug.Log("本人が装備している:id="+cloth.id+" name=" + mstAvatar.name);
        }
        // NG ：すでに装備が付けられている場合は、対象外（同じシリーズのデフォルト武器は入れ替え可能）
        else if (cloth.unit_id > 0)
        {
            // A piece on another unit is excluded only while GetEquipTargetSelect is true. The
            // self-held branch above only logs and then falls through to true.
            bool isEquipChanged = MenuGameData.GetInstance().GetEquipTargetSelect();
            Debug.Log("他のユニットが装備している:id="+cloth.id+" :"+isEquipChanged+" name=" + mstAvatar.name);

            // 対象装備だけを選択から除外したい場合はfalse
            if (isEquipChanged) return false;
        }

        return true;
    }
    
    // 装備代表値
    private static int GetEquipmentParamAverage(MstWeapon.Param weapon, MstAvatar.Param avatar)
    {
        // Sums the six terrain scores without dividing; callers halve the result. For example, 10
        // + 20 + 30 + 40 + 50 + 60 gives 210. The weapon wins when both arguments are given, and 0
        // comes back when both are null.
        int value = 0;
        if (weapon != null)
        {
            value = GetWeaponParam(weapon, AutoEquipParam.Plain);
            value += GetWeaponParam(weapon, AutoEquipParam.WasteLand);
            value += GetWeaponParam(weapon, AutoEquipParam.Desert);
            value += GetWeaponParam(weapon, AutoEquipParam.Water);
            value += GetWeaponParam(weapon, AutoEquipParam.Bush);
            value += GetWeaponParam(weapon, AutoEquipParam.Air);
        }
        else if(avatar != null)
        {
            value = GetAvatarParam(avatar, AutoEquipParam.Plain);
            value += GetAvatarParam(avatar, AutoEquipParam.WasteLand);
            value += GetAvatarParam(avatar, AutoEquipParam.Desert);
            value += GetAvatarParam(avatar, AutoEquipParam.Water);
            value += GetAvatarParam(avatar, AutoEquipParam.Bush);
            value += GetAvatarParam(avatar, AutoEquipParam.Air);
        }
        return value;
    }

    /// <summary>
    /// Without the limit every avatar passes. With it, Neutral avatars always pass and the rest
    /// need the unit's genderType exactly.
    /// </summary>
    private static bool CheckGenderType(bool genderLimit, MstUnit.Param unit, MstAvatar.Param avatar)
    {
        if (genderLimit)
        {
            if(avatar.genderType == GenderType.Neutral)
                return true;
            if(unit.genderType != avatar.genderType)
                return false;    
        }
        
        return true;
    }
    
    /// <summary>
    /// デフォルトアバター、装備優先設定に該当する場合は優先
    /// </summary>
    /// <returns>-1:未判定, 0:デフォルトアバター, 1:マッチングアバター</returns>
    private static int CheckMatchEquip(MstUnit.Param unit, Cloth cloth, AutoEquipParam _autoParam)
    {
        // Only None and Fit modes look for default or matching pieces; every other mode returns -1
        // at once. The default row is searched by the unit master's id. Default checks come first,
        // so a piece that is both a default and in the same series returns 0. A series match needs
        // a positive bestMuchAvatarId on the default row equal to the avatar's own.
        switch (_autoParam)
        {
            case AutoEquipParam.None:
            case AutoEquipParam.Fit:
                break;
            default:
                return -1;
        }

        // 該当アバターのマスター情報
        MstAvatar.Param mstAvatar = MstAvatar.instance.Search(cloth.mst_id);
            
        // スキルで装備制限していない限り除外
        if (mstAvatar == null)
        {
            Debug.LogError("アバターのマスター情報が無い:ID="+cloth.mst_id);
            return -1;
        }
       
        // デフォルトアバター確認
        MstDefaultAvatar.Param defaultAvatar = MstDefaultAvatar.instance.Search(unit.id);
        // With no default row the result is -1, so the piece is scored normally.
        if (defaultAvatar != null)
        {
           // デフォルトアバター：装備でもデフォルトなら優先する
           if (cloth.mst_id == defaultAvatar.head)
           {
               Debug.LogWarning("デフォルトアバター(Head):name="+mstAvatar.name);
               return 0;
           }
           
           if (cloth.mst_id == defaultAvatar.upper)
           {
               Debug.LogWarning("デフォルトアバター(upper):name="+mstAvatar.name);
               return 0;
           }
           
           if (cloth.mst_id == defaultAvatar.downer)
           {
               Debug.LogWarning("デフォルトアバター(downer):name="+mstAvatar.name);
               return 0;
           }
           
           // 所属シリーズがスキルアバターに指定されている場合
           if (defaultAvatar.bestMuchAvatarId > 0 && defaultAvatar.bestMuchAvatarId == mstAvatar.bestMuchAvatarId)
           {
               Debug.LogWarning("マッチングアバター:name="+mstAvatar.name);
               return 1;
           }
        }
        return -1;
    }

    /// <summary>
    /// Weapon counterpart: returns 0 when the weapon's master ID equals the unit master's weapon
    /// field, 1 when its bestMuchWeaponId is positive and equal to the default row's, and otherwise
    /// -1.
    /// </summary>
    private static int CheckMatchEquip(MstUnit.Param mstUnit, Weapon weapon, AutoEquipParam _autoParam)
    {
        switch (_autoParam)
        {
            case AutoEquipParam.None:
            case AutoEquipParam.Fit:
                break;
            default:
                return -1;
        }

        // 該当アバターのマスター情報
        MstWeapon.Param mstWeapon = MstWeapon.instance.Search(weapon.mst_id);
            
        // スキルで装備制限していない限り除外
        if (mstWeapon == null)
        {
            Debug.LogError("アバターのマスター情報が無い:ID="+weapon.mst_id);
            return -1;
        }
       
        // デフォルトアバター確認
        MstDefaultAvatar.Param defaultAvatar = MstDefaultAvatar.instance.Search(mstUnit.id);
        // A missing default row returns -1 before either test, so even the unit's master weapon is
        // not singled out without one.
        if (defaultAvatar == null) return -1;
        
        if (weapon.mst_id == mstUnit.weapon)
        {
            Debug.LogWarning("デフォルトアバター(weapon):name="+mstWeapon.name);
            return 0;
        } 
        // マッチする武器であれば優先する
        else if(defaultAvatar.bestMuchWeaponId > 0 && mstWeapon.bestMuchWeaponId == defaultAvatar.bestMuchWeaponId)
        {
            Debug.LogWarning("マッチングアバター(weapon):name="+mstWeapon.name);
            return 1;
        }
        
        return -1;
    }

    /// <summary>
    /// Max has the value 5, one past Downer.
    /// </summary>
    public enum AutoEquipLocation {
        None,       // 検索無し
        Weapon,     // 武器のみ
        Head,       // アバター：頭部
        Upper,      // アバター：上半身
        Downer,     // アバター：下半身

        Max,
    }

    /// <summary>
    /// Selectors treat these modes in groups. None and Fit honor default and series matches. Plain
    /// through Air score by that terrain plus one fifth of the level value. Strongest scores by
    /// half the terrain sum plus the same fifth. NoEquip makes every selector return 0 before
    /// scanning, and Fit returns 0 when no default or match is found.
    /// </summary>
    public enum AutoEquipParam
    {
        None,
        Plain,      // 平均的な能力
        WasteLand,  // 荒野ステージ有利
        Desert,     // 砂漠ステージ有利
        Water,      // 水上ステージ有利
        Bush,       // 密林ステージ有利
        Air,        // 空中ステージ有利
        NoEquip,    // 装備しない
        Fit,        // デフォルト装着と相性判定を無視する
        Strongest,  // 性能最強アバター
        
        Max,
    }

    /// <summary>
    /// Looks up the unit and the four pieces by instance ID and logs each name, or a not-owned
    /// message. If the unit exists, it then sets unit_id on every piece that was found. IDs that
    /// resolve to no item are skipped, leaving that slot untouched.
    /// </summary>
    public static void EquipmentAttachUnit(long unitID, long weaponID, long headID, long upperID, long downerID)
    {
        Unit unit = Player.SearchUnit(unitID);
        Weapon wp = Player.SearchWeapon(weaponID);
        Cloth head = Player.SearchCloth(headID);
        Cloth upper = Player.SearchCloth(upperID);
        Cloth downer = Player.SearchCloth(downerID);
        Debug.LogWarning("装備関連付け：");

        if (unit != null)
        {
            MstUnit.Param pm = MstUnit.instance.Search( unit.mst_id );
            if (pm != null)
            {
                Debug.LogWarning("unit=" + pm.name);
            }
        }
        else
        {
            Debug.LogWarning("unit=対象IDを所持していない ID=" + unitID);
        }
        
        if (wp != null)
        {
            MstWeapon.Param pm = MstWeapon.instance.Search( wp.mst_id );
            if (pm != null)
            {
                Debug.LogWarning("weapon=" + pm.name);
            }
        }
        else
        {
            Debug.LogWarning("weapon=対象IDを所持していない ID=" + weaponID);
        }

        if (head != null)
        {
            MstAvatar.Param pm = MstAvatar.instance.Search( head.mst_id );
            if (pm != null)
            {
                Debug.LogWarning("head=" + pm.name);
            }
        }
        else
        {
            Debug.LogWarning("head=対象IDを所持していない ID=" + headID);
        }

        if (upper != null)
        {
        MstAvatar.Param pm = MstAvatar.instance.Search( upper.mst_id );
            if (pm != null)
            {
                Debug.LogWarning("upper=" + pm.name);
            }
        }
        else
        {
            Debug.LogWarning("upper=対象IDを所持していない ID=" + upperID);
        }

        if (downer != null)
        {
            MstAvatar.Param pm = MstAvatar.instance.Search( downer.mst_id );
            if (pm != null)
            {
                Debug.LogWarning("downer=" + pm.name);
            }
        }
        else
        {
            Debug.LogWarning("downer=対象IDを所持していない ID=" + downerID);
        }


        // The logging above runs even when the unit is missing; this return keeps an unowned
        // unit's ID from being written onto any item.
        if (unit == null) return;

        // The assignment overwrites whatever unit_id the item held, so an item moves from its
        // previous unit to this one.
        if( wp != null ) {
            wp.unit_id = unitID;
        }
        if( head != null ) {
            head.unit_id = unitID;
        }
        if( upper != null ) {
            upper.unit_id = unitID;
        }
        if( downer != null ) {
            downer.unit_id = unitID;
        }
    }

    /// <summary>
    /// Generic avatar selector for Head, Upper or Downer, chosen by avatarType. Unlike the per-slot
    /// overloads, it checks gender before CheckMatchEquip, so a default piece rejected by the limit
    /// is skipped, and it scores through GetDetailParam. Results follow the same priority: default
    /// piece, last series match, 0 in Fit mode, then best score.
    /// </summary>
    public static long AutoSelectAvatar( Unit unit, AutoEquipParam autoParam, AvatarType avatarType, bool isGenderLimit = false )
    {
        Debug.Log("AutoSelectAvatar() AutoEquipParam="+autoParam);

        // なし
        if (autoParam == AutoEquipParam.NoEquip) return 0;

        List<EquipmentListItem> equipList = null;
        switch (avatarType)
        {
            case AvatarType.Head:
                equipList = MenuGameData.GetInstance().CreateHeadEquipmentList( unit.id );
                break;
            case AvatarType.Upper:
                equipList = MenuGameData.GetInstance().CreateUpperEquipmentList( unit.id );
                break;
            case AvatarType.Downer:
                equipList = MenuGameData.GetInstance().CreateDownerEquipmentList( unit.id );
                break;
        }

        long bestId = 0;
        int bestValue = 0;
        long matchingId = 0;
        MstUnit.Param unitMst = MstUnit.instance.Search(unit.mst_id);
        foreach( EquipmentListItem equipItem in equipList )
        {
            // 装着できない装備は除外
            if (!IsAvatarEnabled(avatarType, unit, equipItem)) continue;

            Cloth cloth = Player.SearchCloth( equipItem.clothID );
            MstAvatar.Param avatarMst = MstAvatar.instance.Search( cloth.mst_id );

            // 性別で装備出来ない
            if (!CheckGenderType(isGenderLimit, unitMst, avatarMst))
                continue;

            // Codes as in the other overloads: 0 returns at once, and 1 records the piece without
            // scoring it.
            switch (CheckMatchEquip(unitMst, cloth, autoParam))
            {
                case 0:
                    return cloth.id;
                case 1:
                    matchingId = cloth.id;
                    continue;
                case -1:
                    break;
            }

            // The score is recomputed from master IDs and the cloth level, so it does not depend
            // on the loop's own state.
            int value = GetDetailParam(unit.mst_id, cloth.mst_id, cloth.level, autoParam);

            if (bestId == 0 || bestValue < value)
            {
                bestId = cloth.id;
                bestValue = value;
            }
        }

        // 相性が合う場合は優先する
        if (matchingId > 0)
            return matchingId;

        // デフォルト装着と相性判定を無視する場合は、０
        if (autoParam == AutoEquipParam.Fit)
            return 0;

        return bestId;
    }

    /// <summary>
    /// Scores one avatar for a unit: level-interpolated defense with weight and rarity penalties,
    /// plus the mode's terrain score. Returns 0 when either master row is missing. The weight
    /// comparison uses the unit's headArmor whatever slot is being filled. For example, in
    /// Strongest mode a terrain sum of 210 and lvValue 120 give 105 + 24 = 129.
    /// </summary>
    private static int GetDetailParam(int mstUnitID, int mstAvatarID, int level, AutoEquipParam autoParam)
    {
        MstUnit.Param unitMst = MstUnit.instance.Search(mstUnitID);
        MstAvatar.Param avatarMst = MstAvatar.instance.Search(mstAvatarID);
        if (unitMst == null || avatarMst == null) return 0;

        MstEquipmentLevel.Param lvParam = MstEquipmentLevel.instance.Search( avatarMst.rarity );
        float lvValue = PlayerUtils.LerpByLevel( avatarMst.defense, avatarMst.maxDefense, level, lvParam.limitBreak, true );

        int value = GetAvatarParam(avatarMst, autoParam);

        if( 1 < (int)unitMst.headArmor && 1 < (int)avatarMst.armorType && unitMst.headArmor != avatarMst.armorType ) {
            lvValue *= UnitManager.AvatarDefenceWeightPenalty;
        }
        // 違うアバターを持たせる場合は少し下方修正する
        if( unitMst.rarity < avatarMst.rarity ) {
            lvValue *= UnitManager.AvatarDefenceRarityPenalty;
        }

        // 基本値のポイントに比べて、プラス値は小さくする
        switch (autoParam)
        {
            // In None mode the full level value counts and the terrain score is 0.
            case AutoEquipParam.None:
                break;
            case AutoEquipParam.Strongest:
                lvValue /= 5;
                value = GetEquipmentParamAverage(null, avatarMst);
                value /= 2;
                break;
            default:
                lvValue /= 5;
                break;
        }

        value += Mathf.FloorToInt(lvValue);

        // 上半身＋下半身装備アバターの場合はポイントダウン
        if (avatarMst.avatarType == AvatarType.Whole)
        {
            // Whole pieces have their total halved by integer division, so 129 becomes 64.
            value /= 2;
        }

        return value;
    }

    /// <summary>
    /// Wraps CheckEnabledAvatar for the slot, and Upper also accepts Whole pieces. Any other
    /// avatarType skips all checks and returns true.
    /// </summary>
    private static bool IsAvatarEnabled(AvatarType avatarType, Unit unit, EquipmentListItem equipListItem)
    {
        switch (avatarType)
        {
            case AvatarType.Head:
                if (!CheckEnabledAvatar(unit, equipListItem, avatarType)) return false;
                break;
            case AvatarType.Upper:
                // 上半身＋下半身装備アバターも候補に含める
                if (!CheckEnabledAvatar(unit, equipListItem, avatarType)
                    && !CheckEnabledAvatar(unit, equipListItem, AvatarType.Whole)) return false;
                break;
            case AvatarType.Downer:
                if (!CheckEnabledAvatar(unit, equipListItem, avatarType)) return false;
                break;
        }

        return true;
    }
}
