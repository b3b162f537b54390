/*
 * Computes equipment stats, sale prices, suitability checks and tag text for weapons and costumes
 * from master data rows reached through the MstWeapon, MstAvatar, MstUnit, MstDefaultAvatar and
 * MstEquipmentLevel(Exp) singletons. Every member is static and keeps no state, so each call looks
 * rows up by ID and derives its result from them alone. The unit-aware overloads build on the
 * plain ones. GetWeaponCost(Unit, Weapon) and GetAvatarCost(Unit, Cloth, int[]) decide when a
 * price is zero or halved, and otherwise defer to the ID-and-level price methods.
 * GetAvatarDefense(int, int, int) scales the raw level-based defense by the rarity and suitability
 * penalties from UnitManager. The tag helpers collect the five tag and tag-effect slots of a row,
 * and GetTagText merges duplicates before formatting them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 装備によるステータス補正
/// </summary>
public class EquipmentManager
{
	//-----------------------------------------------
	// ●public関数

	/// <summary>武器の攻撃力を計算</summary>
	static public int GetWeaponAttack(MstWeapon.Param mstWeapon, int weaponLevel)
	{
		// A null row or rarity 0 returns 0 before any level lookup, so MstEquipmentLevel is never
		// searched with rarity 0.
		if(mstWeapon == null || mstWeapon.rarity == 0) return 0; //レアリティが0で素材武器扱いとして攻撃力取得無し
		// Base attack, max attack, the level and the limitBreak of the weapon's rarity row go to
		// PlayerUtils.LerpByLevel. The Search result is dereferenced directly, so each nonzero
		// rarity a weapon uses needs an MstEquipmentLevel row.
		return PlayerUtils.LerpByLevel(mstWeapon.attack, mstWeapon.maxAttack, weaponLevel, MstEquipmentLevel.instance.Search(mstWeapon.rarity).limitBreak, true);
	}

	/// <summary>武器の守備力を計算</summary>
	static public int GetWeaponDefense(MstWeapon.Param mstWeapon, int weaponLevel)
	{
		// Weapon defense is the flat master value; weaponLevel does not affect it, and a null row
		// gives 0.
		if(mstWeapon == null) return 0;
		return mstWeapon.defense;
	}

	/// <summary>武器の攻速を計算</summary>
	static public int GetWeaponAttackSpeed(MstWeapon.Param mstWeapon, int weaponLevel)
	{
		// Half the attack speed is fixed and the other half grows with level in steps of
		// attackSpeed / 2 / limitBreak, using integer division before the multiply. Example:
		// attackSpeed 100, limitBreak 10 and level 5 give 50 + (50 / 10) * 5 = 75, and level 10
		// gives 100. mstWeapon is read without a check, so it must be non-null.
		return (mstWeapon.attackSpeed / 2) + (mstWeapon.attackSpeed / 2 / MstEquipmentLevel.instance.Search(mstWeapon.rarity).limitBreak * weaponLevel);
	}
	/// <summary>
	/// 武器の売却額(補正後)
	/// </summary>
	static public int GetWeaponCost(int weaponMstID, int level)
	{
		// Both the weapon row and the level row must exist; if either is missing the price is 0.
		MstWeapon.Param mstWeapon = MstWeapon.instance.Search(weaponMstID);
		MstEquipmentLevelExp.Param mstEquipmentLevelExp = MstEquipmentLevelExp.instance.Search(level);
		if (mstWeapon == null || mstEquipmentLevelExp == null)
		{
			return 0;
		}

		//0がついているかどうか
		if (mstWeapon.cost == 0)
		{
			return 0;
		}


		// The sale price starts at the master cost and is reduced by the level row's decreaseCost,
		// read as a percentage.
		float fCost = mstWeapon.cost;
		//0がついているかどうか
		if (mstEquipmentLevelExp.decreaseCost == 0)
		{
			fCost = mstWeapon.cost;
		}
		else
		{
			// Example: cost 1000 with decreaseCost 30 gives 1000 × 0.70 = 700, while decreaseCost
			// 100 gives 0.
			float fPercent = (100 - mstEquipmentLevelExp.decreaseCost) / 100f;

			fCost *= fPercent;
		}

		//1以下だったら
		if (fCost <= 1f)
		{
			// Any nonzero master cost sells for at least 1, so a reduction to 0 or to a fraction
			// (cost 1 with decreaseCost 50 gives 0.5) still returns 1.
			return 1;
		}

		// The cast truncates, so 333 × 0.7 = 233.1 returns 233.
		return (int)(fCost);
	}

	/// <summary>
	/// 衣装の攻撃力を取得
	/// </summary>
	static public int GetAvatarAttack(MstAvatar.Param mstAvatar, int avatarLevel)
	{
		// Costume attack is the flat master value; avatarLevel is not used.
		if(mstAvatar == null) return 0;
		return mstAvatar.attack;
	}

	/// <summary>防具の守備力を計算</summary>
	static public int GetAvatarDefense(MstAvatar.Param mstAvatar, int avatarLevel)
	{
		// Mirrors GetWeaponAttack for defense: rarity 0 returns 0, otherwise LerpByLevel runs
		// between defense and maxDefense using the rarity's limitBreak.
		if(mstAvatar == null || mstAvatar.rarity == 0) return 0; //レアリティが0で素材武器扱いとして守備力取得無し
		return PlayerUtils.LerpByLevel(mstAvatar.defense, mstAvatar.maxDefense, avatarLevel, MstEquipmentLevel.instance.Search(mstAvatar.rarity).limitBreak, true);
	}


	/// <summary>
	/// 衣装の売却額
	/// </summary>
	static public int GetAvatarCost(int clothMstID, int level)
	{
		// Same pricing as GetWeaponCost(int, int) but reads the cost from MstAvatar. It returns 0
		// when a row is missing or cost is 0, and otherwise the cost reduced by decreaseCost
		// percent with a floor of 1.
		MstAvatar.Param mstAvatar = MstAvatar.instance.Search(clothMstID);
		MstEquipmentLevelExp.Param mstEquipmentLevelExp = MstEquipmentLevelExp.instance.Search(level);
		if (mstAvatar == null || mstEquipmentLevelExp == null)
		{
			return 0;
		}

		//0がついているかどうか
		if (mstAvatar.cost == 0)
		{
			return 0;
		}

		float fCost = mstAvatar.cost;
		//0がついているかどうか
		if (mstEquipmentLevelExp.decreaseCost == 0)
		{
			fCost = mstAvatar.cost;
		}
		else
		{
			float fPercent = (100 - mstEquipmentLevelExp.decreaseCost) / 100f;

			fCost *= fPercent;
		}

		//1以下だったら
		if (fCost <= 1f)
		{
			return 1;
		}

		return (int)(fCost);
	}

	/// <summary>武器属性情報の文字列取得</summary>
	static public string GetAttributeText(Weapon weapon, bool isSlash = false)
	{
		//武器が無いなら空文字を返す
		if (weapon == null)
		{
			return string.Empty;
		}

		// The row is used without a null check, so weapon.mst_id must exist in MstWeapon.
		MstWeapon.Param param = MstWeapon.instance.Search(weapon.mst_id);

		//タグ取得
		List<string> tagList = new List<string>();
		// Each of the five tag slots is added only when it is not UnitTag.none, which keeps slot
		// order.
		if (param.tag1 != UnitTag.none)
		{
			tagList.Add(MstUnitManager.GetUnitTag(param.tag1));
		}
		if (param.tag2 != UnitTag.none)
		{
			tagList.Add(MstUnitManager.GetUnitTag(param.tag2));
		}
		if (param.tag3 != UnitTag.none)
		{
			tagList.Add(MstUnitManager.GetUnitTag(param.tag3));
		}
		if (param.tag4 != UnitTag.none)
		{
			tagList.Add(MstUnitManager.GetUnitTag(param.tag4));
		}
		if (param.tag5 != UnitTag.none)
		{
			tagList.Add(MstUnitManager.GetUnitTag(param.tag5));
		}

		//カンマ付与
		string returnTagString = string.Empty;
		// commaCnt counts the entries written so far, so the separator goes between entries and
		// not after the last one: tags A, B and C give "A / B / C".
		int commaCnt = 1;
		foreach (string str in tagList)
		{
			returnTagString += str;
			if (commaCnt < (tagList.Count))
			{
				returnTagString += " / ";
			}
			commaCnt++;
		}
		// The same list is cleared and reused for the effect texts.
		tagList.Clear();

		//タグ効果取得
		if (param.tagEffect1 != UnitTag.none)
		{
			// Each effect's text is built by MstUnitManager.GetTagEffectText from the effect tag
			// and its matching tagEffectP value.
			tagList.Add(MstUnitManager.GetTagEffectText(param.tagEffect1, param.tagEffectP1));
		}
		if (param.tagEffect2 != UnitTag.none)
		{
			tagList.Add(MstUnitManager.GetTagEffectText(param.tagEffect2, param.tagEffectP2));
		}
		if (param.tagEffect3 != UnitTag.none)
		{
			tagList.Add(MstUnitManager.GetTagEffectText(param.tagEffect3, param.tagEffectP3));
		}
		if (param.tagEffect4 != UnitTag.none)
		{
			tagList.Add(MstUnitManager.GetTagEffectText(param.tagEffect4, param.tagEffectP4));
		}
		if (param.tagEffect5 != UnitTag.none)
		{
			tagList.Add(MstUnitManager.GetTagEffectText(param.tagEffect5, param.tagEffectP5));
		}

		//改行を付与
		string tagEffectString = string.Empty;
		// The result is the tag line, a blank line, then the effects: tags A and B with one effect
		// X give "A / B\n\nX". With no tags only the effect text is returned, and with neither the
		// result is empty.
		commaCnt = 1;
		foreach (string str in tagList)
		{
			tagEffectString += str;
			if (commaCnt < (tagList.Count))
			{
				// Effects are separated by line breaks, or by " / " when isSlash is true.
				tagEffectString += isSlash ? " / " : "\n";
			}
			commaCnt++;
		}

		//存在しているタグを返す
		return (!string.IsNullOrEmpty(returnTagString) ? returnTagString + "\n\n" : string.Empty) + (tagEffectString);
	}
	/// <summary>衣装属性情報の文字列取得</summary>
	static public string GetAttributeText(Cloth avatar, bool isSlash = false)
	{
		//衣装が無いなら空文字を返す
		if (avatar == null)
		{
			return string.Empty;
		}

		// Formats the same way as the weapon overload but reads tags and effects from the
		// MstAvatar row, which must exist for avatar.mst_id.
		MstAvatar.Param param = MstAvatar.instance.Search(avatar.mst_id);

		//タグ取得
		List<string> tagList = new List<string>();
		if (param.tag1 != UnitTag.none)
		{
			tagList.Add(MstUnitManager.GetUnitTag(param.tag1));
		}
		if (param.tag2 != UnitTag.none)
		{
			tagList.Add(MstUnitManager.GetUnitTag(param.tag2));
		}
		if (param.tag3 != UnitTag.none)
		{
			tagList.Add(MstUnitManager.GetUnitTag(param.tag3));
		}
		if (param.tag4 != UnitTag.none)
		{
			tagList.Add(MstUnitManager.GetUnitTag(param.tag4));
		}
		if (param.tag5 != UnitTag.none)
		{
			tagList.Add(MstUnitManager.GetUnitTag(param.tag5));
		}

		//カンマ付与
		string returnTagString = string.Empty;
		int commaCnt = 1;
		foreach (string str in tagList)
		{
			returnTagString += str;
			if (commaCnt < (tagList.Count))
			{
				returnTagString += " / ";
			}
			commaCnt++;
		}
		tagList.Clear();

		//タグ効果取得
		if (param.tagEffect1 != UnitTag.none)
		{
			tagList.Add(MstUnitManager.GetTagEffectText(param.tagEffect1, param.tagEffectP1));
		}
		if (param.tagEffect2 != UnitTag.none)
		{
			tagList.Add(MstUnitManager.GetTagEffectText(param.tagEffect2, param.tagEffectP2));
		}
		if (param.tagEffect3 != UnitTag.none)
		{
			tagList.Add(MstUnitManager.GetTagEffectText(param.tagEffect3, param.tagEffectP3));
		}
		if (param.tagEffect4 != UnitTag.none)
		{
			tagList.Add(MstUnitManager.GetTagEffectText(param.tagEffect4, param.tagEffectP4));
		}
		if (param.tagEffect5 != UnitTag.none)
		{
			tagList.Add(MstUnitManager.GetTagEffectText(param.tagEffect5, param.tagEffectP5));
		}

		//改行を付与
		string tagEffectString = string.Empty;
		commaCnt = 1;
		foreach (string str in tagList)
		{
			tagEffectString += str;
			if (commaCnt < (tagList.Count))
			{
				tagEffectString += isSlash ? " / " : "\n";
			}
			commaCnt++;
		}

		//存在しているタグを返す
		return (!string.IsNullOrEmpty(returnTagString) ? returnTagString + "\n\n" : string.Empty) + (tagEffectString);
	}

	/// <summary>適正装備かどうかを判断　@return 	[ true = 適正 / false = 不適正 ]</summary>
	static public bool CheckProperEquipment(int _unitMstID, int _targetAvatarMstID)
	{

		// Both rows are looked up first; a missing one logs an error and returns false.
		MstUnit.Param						unitParam						= MstUnit.instance.Search(_unitMstID);
		MstAvatar.Param						check01AvaterParam				= MstAvatar.instance.Search(_targetAvatarMstID);
		if(unitParam == null)
		{
			Debug.LogError("データに無いIDが指定されている:UnitMasterID[ " + _unitMstID +" ]");
			return false;
		}
		if(check01AvaterParam == null)
		{
			Debug.LogError("データに無いIDが指定されている:AvaterMasterID[ " + _targetAvatarMstID +" ]");
			return false;
		}

		// 「固定」の場合、どんな装備でも対応しているので、ここでチェック終了
		if (check01AvaterParam.armorType == ArmorType.Fixed)
		{
			// An avatar whose own armorType is Fixed fits every unit in any slot.
			return true;
		}

		// 各装備種別ごとの条件
		switch (check01AvaterParam.avatarType)
		{
			case AvatarType.Upper:
				// For a single slot, the unit's armor type there must be Fixed, which accepts any
				// type, or must equal the avatar's armor type.
				if (unitParam.upperArmor == ArmorType.Fixed || unitParam.upperArmor == check01AvaterParam.armorType)
				{
					return true;
				}
				break;
			case AvatarType.Downer:
				if (unitParam.downerArmor == ArmorType.Fixed || unitParam.downerArmor == check01AvaterParam.armorType)
				{
					return true;
				}
				break;
			case AvatarType.Whole:
				// A whole-body avatar covers both upper and lower slots, so both must be Fixed or
				// both must equal the avatar's type. One Fixed slot and one matching slot returns
				// false.
				if ((unitParam.downerArmor == ArmorType.Fixed && unitParam.upperArmor == ArmorType.Fixed) || (unitParam.downerArmor == check01AvaterParam.armorType && unitParam.upperArmor == check01AvaterParam.armorType))
				{
					return true;
				}
				break;
			case AvatarType.Head:
				if (unitParam.headArmor == ArmorType.Fixed || unitParam.headArmor == check01AvaterParam.armorType)
				{
					return true;
				}
				break;
			// Any other avatarType falls through to false.
			default:
				break;
		}

		return false;
	}

	/// <summary>初期装備かどうかを判断</summary>
	static public bool CheckDefaultAvatar(int _unitMstID, int _avatarMstID)
	{
		// A missing avatar row, or no default-avatar row for the unit, means the item is not a
		// default item.
		MstAvatar.Param avatar = MstAvatar.instance.Search(_avatarMstID);
		if (avatar == null)
		{
			return false;
		}
		MstDefaultAvatar.Param defaultAvatar = MstDefaultAvatar.instance.Search(_unitMstID);
		if (defaultAvatar == null)
		{
			return false;
		}
		// An item counts as default when it shares a nonzero bestMuchAvatarId with the unit's
		// default set. The nonzero check stops two rows that both hold 0 from matching.
		if (avatar.bestMuchAvatarId != 0 && avatar.bestMuchAvatarId == defaultAvatar.bestMuchAvatarId)
		{
			return true;
		}
		// Otherwise the avatar ID must be exactly one of the unit's default head, upper or lower
		// IDs.
		if (defaultAvatar.head == _avatarMstID)
		{
			return true;
		}
		if (defaultAvatar.upper == _avatarMstID)
		{
			return true;
		}
		if (defaultAvatar.downer == _avatarMstID)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Gives the weapon's sale price for this unit: 0 for the unit's own master weapon or for a
	/// weapon sharing the default set's nonzero bestMuchWeaponId, and -1 when the weapon row is
	/// missing. Any other weapon gets GetWeaponCost(mst_id, level). The unit row is dereferenced
	/// unchecked, so unit.mst_id must exist.
	/// </summary>
	static public int GetWeaponCost(Unit unit, Weapon weapon)
	{
		MstUnit.Param unitMst = MstUnit.instance.Search(unit.mst_id);
		if (unitMst.weapon == weapon.mst_id)
		{
			return 0;
		}

		MstWeapon.Param targetParam = MstWeapon.instance.Search(weapon.mst_id);
		if (targetParam == null)
		{
			Debug.LogError("データに無いIDが指定されている:WeaponID[ " + weapon.mst_id +" ]");
			return -1;
		}
		MstDefaultAvatar.Param defaultAvater = MstDefaultAvatar.instance.Search(unitMst.id);
		if (defaultAvater == null)
		{
			return GetWeaponCost(weapon.mst_id, weapon.level);
		}
		// A default set with bestMuchWeaponId 0 has no matching group, so the comparison below is
		// skipped and 0 never matches 0.
		if (defaultAvater.bestMuchWeaponId == 0)
		{
			return GetWeaponCost(weapon.mst_id, weapon.level);
		}
		if(targetParam.bestMuchWeaponId == defaultAvater.bestMuchWeaponId)
		{
			return 0;
		}

		return GetWeaponCost(weapon.mst_id, weapon.level);
	}

	/// <summary>装備可能アイテムの値段を取得</summary>
	static public int GetAvatarCost(Unit unit, Cloth cloth, int[] _equipAvatarMstID)
	{
		// Returns -1 with an error log when the costume row is missing, before any other check.
		MstAvatar.Param targetAvatarParam = MstAvatar.instance.Search(cloth.mst_id);
		if(targetAvatarParam == null)
		{
			Debug.LogError("データに無いIDが指定されている:AvaterID[ " + cloth.mst_id +" ]");
			return -1;
		}

		// 初期装備品の場合は売却価格が0になる
		if (CheckDefaultAvatar(unit.mst_id, cloth.mst_id))
		{
			// The default-item rule takes priority over the series rule.
			return 0;
		}

		//シリーズが無い装備だったら
		if (targetAvatarParam.seriesId == 0)
		{
			// seriesId 0 means no series, so the full price applies without scanning the equipped
			// list.
			return GetAvatarCost(cloth.mst_id, cloth.level);
		}

		//装備中の同シリーズを探索
		foreach (int equippedMstID in _equipAvatarMstID)
		{
			//自分は検索しない
			if (equippedMstID == cloth.mst_id)
			{
				// Entries with the same master ID as the item being priced are skipped, so the
				// item never pairs with itself.
				continue;
			}

			MstAvatar.Param equippedParam = MstAvatar.instance.Search(equippedMstID);
			if (equippedParam == null)
			{
				continue;
			}
			if (targetAvatarParam.seriesId == equippedParam.seriesId)
			{
				// When another equipped item shares the series, the price is halved with integer
				// division: a full price of 701 returns 350.
				return GetAvatarCost(cloth.mst_id, cloth.level) / 2;
			}
		}

		// No other equipped item shares the series, so the full price is returned.
		return GetAvatarCost(cloth.mst_id, cloth.level);
	}

	/// <summary>防具の合計守備力を取得</summary>
	static public int GetAvatarDefense(int unitMstID, int avatarMstID, int avatarLevel)
	{
		// Returns -1 with a log line when either master row is missing.
		MstUnit.Param unitParam			= MstUnit.instance.Search(unitMstID);
		MstAvatar.Param avatarParam		= MstAvatar.instance.Search(avatarMstID);
		
		if (unitParam == null)
		{
			Debug.Log("マスターデータ情報がない:UnitMasterID[ " + unitMstID +" ]");
			return -1;
		}
		if (avatarParam == null)
		{
			Debug.Log("マスターデータ情報がない:AvaterMasterID[ " + avatarMstID +" ]");
			return -1;
		}

		// Starts from the raw level-based defense and applies up to two multiplicative penalties,
		// flooring once at the end. Example: raw 100 with both penalties at 0.5 gives 100 × 0.5 ×
		// 0.5 = 25 for a lower-rarity unit wearing an unsuitable item.
		float fCalcDefense = GetAvatarDefense(avatarParam, avatarLevel);

		// レアリティが異なる場合は補正
		if(unitParam.rarity < avatarParam.rarity)
		{
			// The rarity penalty applies only when the unit's rarity is strictly lower than the
			// avatar's.
			fCalcDefense *= UnitManager.AvatarDefenceRarityPenalty;
		}

		// 適正装備なら
		if(CheckProperEquipment(unitMstID, avatarMstID))
		{
			return UnityEngine.Mathf.FloorToInt(fCalcDefense);
		}

		// The weight penalty applies only when CheckProperEquipment reports the item as
		// unsuitable.
		return UnityEngine.Mathf.FloorToInt(fCalcDefense * UnitManager.AvatarDefenceWeightPenalty);
	}

	/// <summary>アバターの守備力が下がっているかどうかの判定を取得を取得 [ true = 守備力減少中 / false = 適正状態 ]</summary>
	static public bool CheckAvatarDefenseDown(int unitMstID, int avatarMstID, int avatarLevel)
	{
		MstAvatar.Param		avaterParam		= MstAvatar.instance.Search(avatarMstID);
		// Compares the raw defense with the penalized total. Any difference, including -1 from a
		// missing unit row, reports the defense as reduced.
		int					def				= GetAvatarDefense(avaterParam, avatarLevel);
		if(GetAvatarDefense(unitMstID, avatarMstID, avatarLevel) != def)
		{
			return true;
		}
		return false;
	}

	/// <summary>装備中の他の衣装に同じシリーズがあるかどうかを判断 [ true = 同シリーズあり / false = なし ]</summary>
	static public bool CheckAvatarSeriesId(int _targetAvatarMstID, int[] _equipAvatarMstID)
	{
		// Uses the same series scan as GetAvatarCost(Unit, Cloth, int[]) and returns true at the
		// first other equipped item with the same nonzero seriesId. A missing row or seriesId 0
		// logs and returns false.
		MstAvatar.Param				targetParam						= MstAvatar.instance.Search(_targetAvatarMstID);
		if(targetParam == null)
		{
			Debug.LogError("_targetAvatarMstID[ " + _targetAvatarMstID + " ]に該当するアバター情報がありません");
			return false;
		}
		if(targetParam.seriesId == 0)
		{
			Debug.LogWarning("_targetAvatarMstID[ " + _targetAvatarMstID + " ]にシリーズIDは指定されていません");
			return false;
		}

		foreach (int equippedMstID in _equipAvatarMstID)
		{
			//自分は検索しない
			if (equippedMstID == _targetAvatarMstID)
			{
				continue;
			}

			MstAvatar.Param equippedParam = MstAvatar.instance.Search(equippedMstID);
			if (equippedParam == null)
			{
				continue;
			}
			if (targetParam.seriesId == equippedParam.seriesId)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>レアリティと適正を比較して守備率を算出</summary>
	static public int GetAvatarDefensePercent(int _unitMstID, int _targetAvatarMstID)
	{
		MstUnit.Param				unitParam						= MstUnit.instance.Search(_unitMstID);
		MstAvatar.Param				avatarParam						= MstAvatar.instance.Search(_targetAvatarMstID);
		if (unitParam == null)
		{
			Debug.Log("マスターデータ情報がない:UnitMasterID[ " + _unitMstID +" ]");
			return -1;
		}
		if (avatarParam == null)
		{
			Debug.Log("マスターデータ情報がない:AvaterMasterID[ " + _targetAvatarMstID +" ]");
			return -1;
		}

		// Applies the same penalties as GetAvatarDefense(int, int, int) to 100, so the result
		// reads as a percentage of raw defense.
		float fPercent = 100f;

		// レアリティが異なる場合は補正
		if(unitParam.rarity < avatarParam.rarity)
		{
			fPercent *= UnitManager.AvatarDefenceRarityPenalty;
		}

		// 適正装備なら
		if(CheckProperEquipment(_unitMstID, _targetAvatarMstID))
		{
			return UnityEngine.Mathf.FloorToInt(fPercent);
		}

		return UnityEngine.Mathf.FloorToInt(fPercent * UnitManager.AvatarDefenceWeightPenalty);
	}

	/// <summary>レアリティを比較して攻撃率を算出</summary>
	static public int GetWeaponPercent(int _unitMstID, int _weaponMstID)
	{
		int							percent							= 100;
		// Only the weapon row is checked; the unit row is dereferenced directly, so _unitMstID
		// must exist.
		MstUnit.Param				unitParam						= MstUnit.instance.Search(_unitMstID);
		MstWeapon.Param				weaponParam						= MstWeapon.instance.Search(_weaponMstID);
		if(weaponParam == null)
		{
			Debug.LogError("データに無いIDが指定されている:WeaponID[ " + _weaponMstID +" ]");
			return -1;
		}

		// レアリティが異なる場合は補正
		if (unitParam.rarity < weaponParam.rarity)
		{
			// Weapons have only a rarity penalty. The value stays 100 unless the unit's rarity is
			// lower, in which case it becomes floor(100 × WeaponAttackRarityPenalty).
			percent			= UnityEngine.Mathf.FloorToInt(percent * UnitManager.WeaponAttackRarityPenalty);
		}

		return percent;
	}

	/// <summary>レアリティが異なるかどうかをチェック</summary>
	static public bool CheckWeaponAtkDown(int _unitMstID, int _weaponMstID)
	{
		MstUnit.Param				unitParam						= MstUnit.instance.Search(_unitMstID);
		MstWeapon.Param				weaponParam						= MstWeapon.instance.Search(_weaponMstID);
		if(weaponParam == null)
		{
			Debug.LogError("データに無いIDが指定されている:WeaponID[ " + _weaponMstID +" ]");
			return false;
		}

		// Uses the same condition as GetWeaponPercent, so this is true exactly when that method
		// applies its penalty.
		if (unitParam.rarity < weaponParam.rarity)
		{
			return true;
		}

		return false;
	}

	/// <summary>武器のタグリストの取得</summary>
	public static UnitTag[] GetTagListWeapon(int mstID)
	{
		// Returns an empty array for an unknown ID, and otherwise five entries in slot order,
		// UnitTag.none slots included.
		MstWeapon.Param mstData = MstWeapon.instance.Search(mstID);
		List<UnitTag> retList = new List<UnitTag>();
		if (mstData == null)
		{
			return retList.ToArray();
		}
		retList.Add(mstData.tag1);
		retList.Add(mstData.tag2);
		retList.Add(mstData.tag3);
		retList.Add(mstData.tag4);
		retList.Add(mstData.tag5);
		return retList.ToArray();
	}

	/// <summary>衣装のタグリストの取得</summary>
	public static UnitTag[] GetTagListCloth(int mstID)
	{
		// Same as GetTagListWeapon but reads the MstAvatar row.
		MstAvatar.Param mstData = MstAvatar.instance.Search(mstID);
		List<UnitTag> retList = new List<UnitTag>();
		if (mstData == null)
		{
			return retList.ToArray();
		}
		retList.Add(mstData.tag1);
		retList.Add(mstData.tag2);
		retList.Add(mstData.tag3);
		retList.Add(mstData.tag4);
		retList.Add(mstData.tag5);
		return retList.ToArray();
	}

	/// <summary>武器のタグ効果リストの取得</summary>
	public static TagEffectData[] GetTagEffectListWeapon(int mstID)
	{
		// Returns an empty array for an unknown ID, and otherwise five entries, each pairing a
		// slot's effect tag with its tagEffectP value, none slots included.
		MstWeapon.Param mstData = MstWeapon.instance.Search(mstID);
		List<TagEffectData> retList = new List<TagEffectData>();
		if (mstData == null)
		{
			return retList.ToArray();
		}
		TagEffectData data1 = new TagEffectData();
		data1.nTag = mstData.tagEffect1;
		data1.pNum = mstData.tagEffectP1;
		retList.Add(data1);
		TagEffectData data2 = new TagEffectData();
		data2.nTag = mstData.tagEffect2;
		data2.pNum = mstData.tagEffectP2;
		retList.Add(data2);
		TagEffectData data3 = new TagEffectData();
		data3.nTag = mstData.tagEffect3;
		data3.pNum = mstData.tagEffectP3;
		retList.Add(data3);
		TagEffectData data4 = new TagEffectData();
		data4.nTag = mstData.tagEffect4;
		data4.pNum = mstData.tagEffectP4;
		retList.Add(data4);
		TagEffectData data5 = new TagEffectData();
		data5.nTag = mstData.tagEffect5;
		data5.pNum = mstData.tagEffectP5;
		retList.Add(data5);
		return retList.ToArray();
	}

	/// <summary>衣装のタグ効果リストの取得</summary>
	public static TagEffectData[] GetTagEffectListCloth(int mstID)
	{
		// Same as GetTagEffectListWeapon but reads the MstAvatar row.
		MstAvatar.Param mstData = MstAvatar.instance.Search(mstID);
		List<TagEffectData> retList = new List<TagEffectData>();
		if (mstData == null)
		{
			return retList.ToArray();
		}
		TagEffectData data1 = new TagEffectData();
		data1.nTag = mstData.tagEffect1;
		data1.pNum = mstData.tagEffectP1;
		retList.Add(data1);
		TagEffectData data2 = new TagEffectData();
		data2.nTag = mstData.tagEffect2;
		data2.pNum = mstData.tagEffectP2;
		retList.Add(data2);
		TagEffectData data3 = new TagEffectData();
		data3.nTag = mstData.tagEffect3;
		data3.pNum = mstData.tagEffectP3;
		retList.Add(data3);
		TagEffectData data4 = new TagEffectData();
		data4.nTag = mstData.tagEffect4;
		data4.pNum = mstData.tagEffectP4;
		retList.Add(data4);
		TagEffectData data5 = new TagEffectData();
		data5.nTag = mstData.tagEffect5;
		data5.pNum = mstData.tagEffectP5;
		retList.Add(data5);
		return retList.ToArray();
	}

	/// <summary>タグの配列から重複したタグを削除する</summary>
	static private UnitTag[] TagListArrangement(UnitTag[] taglist)
	{
		// Keeps the first occurrence of each tag in input order, so [a, b, a, none, none] becomes
		// [a, b, none]. A null input gives an empty array.
		List<UnitTag> newList = new List<UnitTag>();

		if (taglist == null)
		{
			return newList.ToArray();
		}
		foreach (UnitTag nowTag in taglist)
		{
			bool insert = true;
			foreach (UnitTag newTag in newList)
			{
				if (newTag == nowTag)
				{
					insert = false;
				}
			}
			if (insert)
			{
				newList.Add(nowTag);
			}
		}

		return newList.ToArray();
	}

	/// <summary>タグ効果の配列をまとめる</summary>
	static private TagEffectData[] TagEffectArrangement(TagEffectData[] tagEffectList)
	{
		// Effects with the same tag merge into one entry whose pNum is the sum, in first-seen
		// order: (a,10), (b,5), (a,20) becomes (a,30), (b,5). The sum is added to the object
		// already held in newList, which is the element from the input array.
		List<TagEffectData> newList = new List<TagEffectData>();

		foreach (TagEffectData nowTagEffect in tagEffectList)
		{
			bool insert = true;
			foreach (TagEffectData newTagEffect in newList)
			{
				if (newTagEffect.nTag == nowTagEffect.nTag)
				{
					newTagEffect.pNum += nowTagEffect.pNum;
					insert = false;
				}
			}
			if (insert)
			{
				newList.Add(nowTagEffect);
			}
		}

		return newList.ToArray();
	}

	/// <summary>タグ名文字列を取得</summary>
	static public string GetTagText(UnitTag[] tagList, TagEffectData[] tagEffectList, bool oneLine=false, int nextLineNum=0)
	{
		string insertString = string.Empty;

		//タグリストをまとめる
		UnitTag[] _tagList = TagListArrangement(tagList);
		//タグ効果をまとめる
		TagEffectData[] _tagEffectList = TagEffectArrangement(tagEffectList);

		// The one-line form reads only the first merged tag and first merged effect, so both
		// arrays need at least one element. The five-slot arrays from the list methods meet this.
		if (oneLine)
		{
			//タグの取得
			string tagName = MstUnitManager.GetUnitTag(_tagList[0]);

			//タグ効果の取得
			string tagEffectName = MstUnitManager.GetTagEffectText(_tagEffectList[0].nTag, _tagEffectList[0].pNum);

			//両方あるならtagNameに他を足す
			if (!string.IsNullOrEmpty(tagName) && !string.IsNullOrEmpty(tagEffectName))
			{
				// When both texts are present, the tag name is followed by "  他"; otherwise
				// whichever text is nonempty is returned.
				return tagName + "  他";
			}
			else if (string.IsNullOrEmpty(tagName))
			{
				return tagEffectName;
			}
			else
			{
				return tagName;
			}
		}
		else
		{
			//タグ文字列を作成
			foreach (UnitTag _tag in _tagList)
			{
				//タグNONEは省く
				if (_tag == UnitTag.none)
				{
					// Tags are listed first, then effects, and each loop skips UnitTag.none and
					// empty texts.
					continue;
				}

					//タグの取得
					string tagName = MstUnitManager.GetUnitTag(_tag);
					if (!string.IsNullOrEmpty(tagName))
					{
						if (!string.IsNullOrEmpty(insertString))
						{
							// Between entries one line break is written plus nextLineNum more, so
							// nextLineNum 1 gives "A\n\nB". Nothing is written before the first
							// entry.
							insertString += "\n";
							for (int i = 0; i < nextLineNum; i ++)
							{
								insertString += "\n";
							}
						}

						insertString += tagName;
					}
			}

			//タグ効果文字列を作成
			foreach (TagEffectData _tagEffect in _tagEffectList)
			{
				//タグNONEは省く
				if (_tagEffect.nTag == UnitTag.none)
				{
					continue;
				}

				//タグ効果の取得
				string tagEffectName = MstUnitManager.GetTagEffectText(_tagEffect.nTag, _tagEffect.pNum);
				if (!string.IsNullOrEmpty(tagEffectName))
				{
					// Effect lines use the same separator rule and continue straight after the
					// last tag line.
					if (!string.IsNullOrEmpty(insertString))
					{
						insertString += "\n";
						for (int i = 0; i < nextLineNum; i++)
						{
							insertString += "\n";
						}
					}

					insertString += tagEffectName;
				}
			}
		}


		return insertString;
	}
}
