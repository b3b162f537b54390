/*
 * Static helpers that read the player's owned units, weapons and cloths from Player and combine
 * them with master tables (MstUnit, MstWeapon, MstAvatar, MstUnitLevel and others) to filter unit
 * lists and derive numbers: attack, defense, HP, level, cost, terrain and resist values, map
 * suitability, event ability matches, passive skill rates and stage entry checks. Most stats come
 * in pairs: the overload taking a Unit resolves its weapon and cloth instance IDs through
 * Player.SearchWeapon and Player.SearchCloth, then calls the overload taking master IDs, which
 * does the table lookups and the arithmetic. The class keeps no state of its own; every call reads
 * the current Player data and the master singletons, so both must be loaded before any method is
 * used.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitManager
{
	/*
	 * 攻撃力のレア度による攻撃減衰係数
	 * 
	 * 武器
	 */
	public const float WeaponAttackRarityPenalty		= 0.95f;

	/*
	 * 防御力のレア度による攻撃減衰係数
	 */
	public const float WeaponDefenceRarityPenalty	= 0.95f;

	/*
	 * 攻撃力の重量による減衰係数
	 * 
	 * アバター
	 */
	public const float AvatarAttackWeightPenalty		= 0.95f;

	/*
	 * 攻撃力のレア度による攻撃減衰係数
	 */
	public const float AvatarAttackRarityPenalty		= 0.95f;

	/*
	 * 防御力の重量による減衰係数
	 */
	public const float AvatarDefenceWeightPenalty	= 0.95f;

	/*
	 * 防御力のレア度による攻撃減衰係数
	 */
	public const float AvatarDefenceRarityPenalty	= 0.95f;

	#region パーティユニット情報取得
	/*
	 * パーティユニット取得(各パーティ毎に並んだ順序とは異なる)
	 * 
	 * @param	なし
	 * 
	 * @return	パーティに編成されたユニット群
	 */
	public static List<Unit> GetPartyUnits()
	{
		// Party membership is read from party_id alone: every unit with a positive party_id is
		// collected in Player.units order, so units of all parties are mixed in one list, and a
		// null or empty Player.units gives an empty list rather than null.
		List<Unit> unitList = new List<Unit>();
		if (null != Player.units &&
			0 < Player.units.Length)
		{
			foreach (var unit in Player.units)
			{
				if (0 < unit.party_id)
				{
					unitList.Add(unit);
				}
			}
		}

		return unitList;
	}

	/*
	 * お気に入りに入っているキャラの取得
	 * 
	 * @param	なし
	 * 
	 * @return	Favoriteの入っているユニットリスト(妖精は除く)
	 */
	public static List<Unit> GetFavoriteUnits()
	{
		// Collects units with a positive protect value, leaving out those whose master type is
		// Fairy; a null or empty Player.units gives an empty list.
		List<Unit> unitList = new List<Unit>();
		if (null != Player.units &&
			0 < Player.units.Length)
		{
			foreach (var unit in Player.units)
			{
				// The master row is read without a null check, so every owned unit's mst_id is
				// expected to exist in MstUnit.
				MstUnit.Param mstUnit = MstUnit.instance.Search (unit.mst_id);
				if (0 < unit.protect && UnitType.Fairy != mstUnit.type)
				{
					unitList.Add(unit);
				}
			}
		}

		return unitList;
	}
	#endregion


	#region 限界突破用素材ユニットID取得
	/*
	 * 限界突破に使用可能であるユニットのIDを取得する
	 * 
	 * @param	対象のパラーメータ
	 * 
	 * @return	選択可能であるユニットIDのリスト
	 */
	public static List<long> GetLimitBreakMaterialUnitIDs(Unit self)
	{
		// Builds a whitelist of master IDs: the target's own master ID first, then the master ID
		// of each owned Material-type unit that shares the target's rarity and has a
		// MstUnitSpecialExp row of type 2. The same master ID can be added several times when
		// several owned units share it; the overload below only tests membership, so repeats do
		// not change the result.
		List<long> materialMstUnits = new List<long>();
		materialMstUnits.Add(self.mst_id);

		MstUnit.Param selfMstUnit = MstUnit.instance.Search(self.mst_id);

		// Player.units must be non-null when this loop runs.
		foreach(var unit in Player.units)
		{
			MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);

			//素材ユニットでない場合は抜ける
			if (UnitType.Material != mstUnit.type)
			{
				continue;
			}

			//レア度が異なる場合は抜ける
			if (selfMstUnit != null && mstUnit.rarity != selfMstUnit.rarity)
			{
				continue;
			}

			//特殊進化ルートと一致しない場合は抜ける
			foreach(var mstUnitSpecialExp in MstUnitSpecialExp.instance.list)
			{
				if(mstUnitSpecialExp == null)
				{
					continue;
				}
				
				// Type 2 rows mark the special evolution route; the break stops at the first
				// matching row, so each owned unit adds its master ID at most once.
				if(mstUnit.id == mstUnitSpecialExp.mstUnitId && mstUnitSpecialExp.type == 2) //Type=2が特殊進化
				{
					materialMstUnits.Add(mstUnit.id);
					break;
				}
			}
		}
		
		// The target's own instance ID is excluded, so it cannot be picked as its own material,
		// while other owned copies with the same master ID still can.
		return GetLimitBreakMaterialUnitIDs(materialMstUnits.ToArray(), new long[]{self.id});
	}
	#endregion
	
	#region 限界突破用マスタユニットID取得
	
	/*
	 *	選択マスタユニットIDから対象でないIDは取り除いた限界突破できるようなプレイヤーのユニットIDを取得
	 * 
	 * @param	選択候補のマスタユニットID
	 * @param	除外したいユニットID
	 * 
	 * @return	選択候補のプレイヤーユニットID
	 */
	public static List<long> GetLimitBreakMaterialUnitIDs(long[] enableMstIDs = null, long[] excludeUnitIDs = null)
	{
		// Keeps owned units whose master ID is in enableMstIDs (all units when it is null), whose
		// instance ID is not in excludeUnitIDs (none excluded when null), and whose master type is
		// not Fairy; a unit with no master row is kept. Example: enableMstIDs {10, 25} and
		// excludeUnitIDs {7}: unit 7 with master 10 is dropped, unit 8 with master 25 is kept,
		// unit 9 with master 30 is dropped.
		List<long> materialUnits = new List<long>();
		foreach(var unit in Player.units)
		{
			MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);
			// The master ID is widened to long to match the element type of enableMstIDs before
			// Array.IndexOf searches it; a negative index means not found.
			if(enableMstIDs != null && 0 > System.Array.IndexOf(enableMstIDs, (long)unit.mst_id))
			{
				continue;
			}
			else if (excludeUnitIDs == null || 0 > System.Array.IndexOf(excludeUnitIDs, unit.id))
			{
				// The fairy filter is applied last, after both ID filters have passed.
				if(mstUnit == null || UnitType.Fairy != mstUnit.type)
				{
					materialUnits.Add(unit.id);
				}
			}
		}
		return materialUnits;
	}
	#endregion
	
	#region メダル変換可能なユニットIDを取得
	/*
	 * メダル変換可能なユニットをリストで返す
	 * 
	 * @param	優先順位をつけたいリスト
	 * 
	 * @return	変換可能なユニットのリスト
	 */
	public static List<Unit> GetDispenseBuildupImpossibleUnits(List<Unit> orderUnits = null)
	{
		// Returns units that are neither Fairy nor Material and are not yet fully limit broken, in
		// the order of orderUnits when given, otherwise of Player.units. The result is empty
		// whenever Player.units is null or empty, even if orderUnits has entries.
		List<Unit> unitList = new List<Unit>();
		if(null != Player.units &&
			0 < Player.units.Length)
		{
			//引数に指定がある場合は指定されたリストを、ない場合はプレイヤーデータのリストを元にする
			var targetUnits = orderUnits == null ? new List<Unit>(Player.units) : orderUnits;

			//存在するユニットを調べる
			foreach(var unit in targetUnits)
			{
				// Both master rows are read without null checks; the level row is looked up by the
				// unit's rarity, not by the unit itself.
				var mstUnit = MstUnit.instance.Search(unit.mst_id);
				var mstLevel = MstUnitLevel.instance.Search(mstUnit.rarity);

				// 出稼ぎの場合は除外
				if (UnitType.Fairy == mstUnit.type)
				{
					continue;
				}

				// 素材の場合は除外
				if (UnitType.Material == mstUnit.type)
				{
					continue;
				}

				// 限界突破済みだった場合は除外
				if (mstLevel.maxLevel + unit.additional_level >= mstLevel.limitBreak &&
					unit.level >= mstLevel.limitBreak)
				{
					// A unit counts as fully limit broken when its rarity maxLevel plus
					// additional_level reaches limitBreak and its current level is at least
					// limitBreak. Example: maxLevel 99, limitBreak 120, additional_level 21 and
					// level 120 give 120 >= 120 and 120 >= 120, so the unit is skipped; at level
					// 119 it would be kept.
					continue;
				}

				unitList.Add(unit);
			}
		}

		return unitList;
	}
	#endregion
	
	#region 回復対象になるユニットを抽出
	/*
	 * 回復対象になるユニットを抽出して、リストにして返す
	 * 
	 * @param	ユニットIDのリスト
	 * 
	 * @return	ユニットの情報を持ったUnitクラスのリスト
	 */
	public static List<Unit> GetRecoveryTargetUnits(List<long> unitIDs)
	{
		// IDs with no matching owned unit are dropped without error, and a repeated ID adds the
		// same unit again; the list order follows unitIDs.
		List<Unit> unitList = new List<Unit>();
		foreach (long unitID in unitIDs)
		{
			Unit unit = Player.SearchUnit(unitID);
			if (null != unit)
			{
				// The level, limit break and clipped level outputs are required by the call
				// signature but not read afterwards.
				int maxHP, clippedLevel, limitBreakLevel, maxLevel;
				// Only the third out value, the max HP, is used here.
				// This matches GetMaxHp, which returns the third out value.
				PlayerUtils.UnitLevelCorrelatedParameters(unit.mst_id, unit.level, true,
				                                          out maxLevel, out limitBreakLevel,
				                                          out maxHP, out clippedLevel);
				
				// Player.UnitHP gives the current HP for the computed cap; a unit is a recovery
				// target only when it is below that cap, so a fully healed unit is left out.
				int nHP = Player.UnitHP(unit, maxHP);
				if (nHP < maxHP)
				{
					unitList.Add(unit);
				}
			}
		}

		return unitList;
	}
	#endregion
	
	#region マスターを参照しユニットのステータスを算出する
	/*
	 * ユニットの素の攻撃力を算出する
	 * 
	 * @param	mst_unit_id	対象ユニットのマスタID
	 * @param	unit_level	対象ユニットのレベル
	 * 
	 * @return ユニットの素の攻撃力
	 */
	public static int GetBaseAttack(int mst_unit_id, int unit_level)
	{
		// Returns 0 for an unknown master ID; otherwise interpolates between the unit's attack and
		// maxAttack by level through PlayerUtils.LerpByLevel, using the limitBreak of the unit's
		// rarity row as the top level.
		int attack = 0;

		MstUnit.Param mstUnit = MstUnit.instance.Search(mst_unit_id);
		if ( null == mstUnit )
		{
			return attack;
		}

		
		MstUnitLevel.Param mstUnitLevel = MstUnitLevel.instance.Search(mstUnit.rarity);
		attack = PlayerUtils.LerpByLevel(mstUnit.attack, mstUnit.maxAttack, unit_level, mstUnitLevel.limitBreak, true);

		return attack;
	}

	/*
	 * ユニットのステータスを算出します
	 * 
	 * (現在武器は1つなので未対応)
	 * 
	 * @param	mst_unit_id	対象ユニットのマスタID
	 * @param	unit_level	対象ユニットのレベル
	 * @param	mst_weapon_id	装備武器のマスタID
	 * @param	weapon_level	装備武器のレベル
	 * @param	clothes	装備アバター群
	 * 
	 * @return	ユニットの総攻撃力
	 */
	public static int GetAttack(int mst_unit_id, int unit_level, int mst_weapon_id, int weapon_level, List<Cloth> clothes)
	{
		// The total is base attack, plus the floored weapon attack, plus the avatar attack that
		// Avatar.GetAttack derives from the default inner items and the equipped cloths; each part
		// is added as an int.
		int attack = GetBaseAttack(mst_unit_id, unit_level);
		
		// The unit master row is needed both for the rarity comparison against the weapon and by
		// Avatar.GetAttack at the end.
		MstUnit.Param mstUnit = MstUnit.instance.Search(mst_unit_id);
		MstWeapon.Param mstWeapon = MstWeapon.instance.Search(mst_weapon_id);
		if (mstWeapon != null)
		{
			MstEquipmentLevel.Param mstEquipmentLevel = MstEquipmentLevel.instance.Search(mstWeapon.rarity);
			// Weapon attack is interpolated by weapon level against the limitBreak of the weapon
			// rarity's MstEquipmentLevel row, the same way unit attack is.
			float weaponAttack = PlayerUtils.LerpByLevel(mstWeapon.attack, mstWeapon.maxAttack, weapon_level, mstEquipmentLevel.limitBreak, true);

			// A weapon rarer than the unit is scaled by WeaponAttackRarityPenalty before flooring.
			// Example: weapon attack 57 on a lower rarity unit gives 57 × 0.95 = 54.15, so 54 is
			// added.
			if (mstUnit.rarity < mstWeapon.rarity)
			{
				// (武器攻撃力) × 95% (小数点以下切り捨て）
				weaponAttack *= UnitManager.WeaponAttackRarityPenalty;
			}

			attack += Mathf.FloorToInt(weaponAttack);
		}
		
		// A fresh Avatar collects the default inner upper and lower items at level 1, then each
		// non-null equipped cloth at its own level, before its attack is read.
		Avatar avatar = new Avatar();
		
		// アバターのデフォルト
		MstDefaultAvatar.Param mstDefaultAvatar = MstDefaultAvatar.instance.Search(mst_unit_id);
		if(mstDefaultAvatar != null)
		{
			avatar.Add(mstDefaultAvatar.innerUpper, 1, AvatarType.Upper);
			avatar.Add(mstDefaultAvatar.innerDowner, 1, AvatarType.Downer);
		}
		
		//ユニットの装備品
		foreach (Cloth cloth in clothes)
		{
			// Null entries are skipped; the Unit overload passes whatever Player.SearchCloth
			// returns, so an unresolved cloth can arrive here as null.
			if (cloth != null)
			{
				MstAvatar.Param mstAvatar = MstAvatar.instance.Search(cloth.mst_id);
				avatar.Add(mstAvatar, cloth.level);
			}
		}
		
		attack += avatar.GetAttack(mstUnit);
		
		return attack;
	}

	/*
	 * ユニットのステータスを算出(overload)
	 * 
	 * (現在武器は1つなので未対応)
	 * 
	 * @param	unit	計算結果を反映させたいユニット
	 * 
	 */
	public static int GetAttack(Unit unit)
	{
		// A null unit gives 0; a weapon ID that finds no owned weapon is passed on as master ID 0
		// and level 0.
		if(unit == null)
		{
			return 0;
		}
		
		//武器の情報取得
		Weapon playerWeapon = Player.SearchWeapon( (int)unit.weapon );
		int mstWeaponID = (playerWeapon != null) ? playerWeapon.mst_id : 0;
		int mstWeaponLevel = (playerWeapon != null) ? playerWeapon.level : 0;

		//アバターの情報取得
		List<Cloth> clothList = new List<Cloth>();
		if(null != unit.cloths)
		{
			foreach(long cloth_id in unit.cloths)
			{
				// Cloth IDs are narrowed from long to int for Player.SearchCloth, and the cloth
				// list keeps the unit's cloth order.
				int clothID = (int)cloth_id;
				Cloth cloth = Player.SearchCloth(clothID);
				clothList.Add(cloth);
			}
		}

		return GetAttack(unit.mst_id, unit.level, mstWeaponID, mstWeaponLevel, clothList);
	}

	/*
	 * ユニットのステータスを算出
	 * 
	 * @param	mst_unit_id	対象ユニットのマスタID
	 * @param	mst_weapon_id	装備武器のマスタID
	 * @param	clothes	装備アバター群
	 * 
	 * @return	ユニットの総防御力
	 */
	public static int GetDefense(int mst_unit_id, int mst_weapon_id, List<Cloth> clothes)
	{
		// Weapon defense is the flat master value with no level interpolation, so this method
		// takes neither unit nor weapon level; only the rarity penalty and the avatar total from
		// Avatar.GetDefense are applied.
		int defense = 0;
		
		MstUnit.Param mstUnit = MstUnit.instance.Search(mst_unit_id);
		MstWeapon.Param mstWeapon = MstWeapon.instance.Search(mst_weapon_id);
		if (mstWeapon != null)
		{
			float weaponDefense = mstWeapon.defense;

			// Example: weapon defense 30 on a unit of lower rarity gives 30 × 0.95 = 28.5, floored
			// to 28.
			if (mstUnit.rarity < mstWeapon.rarity)
			{
				// (装備防御力) × 95% (小数点以下切り捨て）
				weaponDefense *= UnitManager.WeaponDefenceRarityPenalty;
			}

			defense += Mathf.FloorToInt(weaponDefense);
		}

		// The avatar is built exactly as in GetAttack, default inner items at level 1 first, then
		// each non-null equipped cloth.
		Avatar avatar = new Avatar();

		// アバターのデフォルト
		MstDefaultAvatar.Param mstDefaultAvatar = MstDefaultAvatar.instance.Search(mst_unit_id);
		if(mstDefaultAvatar != null)
		{
			avatar.Add(mstDefaultAvatar.innerUpper, 1, AvatarType.Upper);
			avatar.Add(mstDefaultAvatar.innerDowner, 1, AvatarType.Downer);
		}

		// ユニットの装備品
		foreach (Cloth cloth in clothes)
		{
			if (cloth != null)
			{
				MstAvatar.Param mstAvatar = MstAvatar.instance.Search(cloth.mst_id);
				avatar.Add(mstAvatar, cloth.level);
			}
		}

		defense += avatar.GetDefense(mstUnit);

		return defense;
	}

	/*
	 * ユニットのステータスを算出(overload)
	 * 
	 * @param	unit	計算結果を反映させたいユニット
	 * 
	 */
	public static int GetDefense(Unit unit)
	{
		if(unit == null)
		{
			return 0;
		}
		
		//武器の情報取得
		Weapon playerWeapon = Player.SearchWeapon( (int)unit.weapon );
		// Only the weapon master ID is needed, since defense does not depend on weapon level.
		int mstWeaponID = (playerWeapon != null) ? playerWeapon.mst_id : 0;
		
		//アバターの情報取得
		List<Cloth> clothList = new List<Cloth>();
		if(null != unit.cloths)
		{
			foreach(long cloth_id in unit.cloths)
			{
				int clothID = (int)cloth_id;
				Cloth cloth = Player.SearchCloth(clothID);
				clothList.Add(cloth);
			}
		}

		return GetDefense(unit.mst_id, mstWeaponID, clothList);
	}

	/*
	 * 最大HPの算出(overload)
	 * 
	 * @param	mst_unit_id	マスターユニットのID
	 * @param	unit_level	ユニットのレベル
	 * 
	 */
	public static int GetMaxHp(int mst_unit_id, int unit_level)
	{
		// Returns only the third out value of PlayerUtils.UnitLevelCorrelatedParameters; the same
		// true flag is passed as in GetRecoveryTargetUnits, so both derive the same HP cap for a
		// unit.
		int maxLevel;
		int limitBreakLevel;
		int clippedLevel;
		int maxHp;
		PlayerUtils.UnitLevelCorrelatedParameters(mst_unit_id, unit_level, true,
			                                          out maxLevel, out limitBreakLevel,
			                                          out maxHp, out clippedLevel);
		
		return maxHp;
	}
	
	/*
	 * ユニットの総HPを算出(overload)
	 * 
	 * @param	unit	計算結果を反映させたいユニット
	 * 
	 */
	public static int GetHp(Unit unit)
	{
		// Current HP comes from Player.UnitHP given the level-based cap; unit must be non-null.
		int maxHp = GetMaxHp(unit.mst_id, unit.level);
		return Player.UnitHP(unit, maxHp);
	}

	/*
	 * ユニットの最大上限を取得
	 * 
	 * @param	unit_rarity		ユニットのレアリティ
	 * 
	 */
	public static int GetMaxLevel(int unit_rarity)
	{
		// Returns the level cap of the rarity row without any per-unit additional levels; the row
		// must exist.
		MstUnitLevel.Param unitLevelMaster = MstUnitLevel.instance.Search(unit_rarity);
		return unitLevelMaster.maxLevel;
	}

	/*
	 * ユニットの最大上限を取得(overload)
	 * 
	 * @param	unit	ユニットのインスタンス
	 * 
	 */
	public static int GetMaxLevel(Unit unit)
	{
		MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);

		// Adds the unit's additional_level to its rarity cap. Example: a rarity cap of 80 and
		// additional_level 5 give 85.
		return UnitManager.GetMaxLevel(mstUnit.rarity) + unit.additional_level;
	}

	/*
	 * Exp量とLvで現レベルを何パーセントまで到達したかを算出する
	 * 
	 * @param	exp		ユニットが保持するトータルExp数
	 * @param	level	ユニットの現在のレベル
	 * 
	 */
	public static int GetSurplusExpPercent(int exp, int level)
	{
		// Progress through the current level is the exp past this level's threshold divided by the
		// width of the level, scaled to 100 and truncated toward zero. Example: thresholds 1000
		// and 1500 with 1240 exp give 240 / 500 × 100 = 48. Rows for both level and level + 1 must
		// exist.
		float cur_lv_min_exp = MstUnitLevelExp.instance.Search(level).exp; // 現在レベル到達に必要な最小Exp
		float next_lv_min_exp = MstUnitLevelExp.instance.Search(level + 1).exp; // 次のレベル到達に必要な最小Exp
		return (int)(((exp - cur_lv_min_exp) / (next_lv_min_exp - cur_lv_min_exp)) * 100);
	}

	/*
	 * Exp量から該当のLvを返す
	 * 
	 * @param	exp		ユニットが保持するトータルExp数
	 * 
	 */
	public static int GetLevelFromExp(int total_exp)
	{
		// Starts at level 1, so an empty table or an exp below every threshold yields 1.
		int cur_lv = 1;

		if(MstUnitLevelExp.instance.list.Count > 0)
		{
			// Each row whose threshold is met overwrites cur_lv, so the result is the level of the
			// last met row in list order, which is the highest level when the list rises by exp.
			// Example: rows (1, 0), (2, 100), (3, 250) with 180 exp give 2.
			foreach (var mst_lv_exp in MstUnitLevelExp.instance.list)
			{
				if (total_exp >= mst_lv_exp.exp)
				{
					cur_lv = mst_lv_exp.level;
				}
			}
		}

		return cur_lv;
	}

	/*
	 * アバターのコスト取得
	 * 
	 * @param	mstAvatar	アバターの静的データ
	 * @param	avatarLevel	アバターのレベル
	 */
	private static int SumAvatarCost(MstAvatar.Param mstAvatar, int pair_count, int avatarLevel)
	{
		// Cost is the level cost from EquipmentManager.GetAvatarCost, reduced only for items in a
		// series (non-zero seriesId): 30% of it when pair_count is 3 or more, 50% when it is 2,
		// full cost otherwise. Example: cost 25 with pair_count 2 gives floor(12.5) = 12; with 3
		// it gives floor(7.5) = 7.
		int avatarCost = EquipmentManager.GetAvatarCost(mstAvatar.id, avatarLevel);

		if(0 != mstAvatar.seriesId)
		{
			if(3 <= pair_count)
			{
				return Mathf.FloorToInt(avatarCost * 0.3f);
			}
			else if(2 <= pair_count)
			{
				return Mathf.FloorToInt(avatarCost * 0.5f);
			}
		}

		return avatarCost;
	}

	/*
	 * コスト計算
	 * 
	 * @param	mst_unit_id 固有ユニット変換に使用するマスターユニットID
	 * @param	mst_weapon_id 固有ユニット変換に使用するマスター武器ID
	 * @param	weaponLevel 固有ユニット変換に使用する武器レベル
	 * @param	cloth_mst_ids 固有ユニット変換に使用するアバターのマスターIDのリスト
	 * @param	clothsLevel 固有ユニット変換に使用するアバターのレベルリスト
	 */
	private static int GetEquipmentCost(MstUnit.Param mstUnit, MstDefaultAvatar.Param mstDefaultAvatar, int mst_weapon_id, int weaponLevel, List<int> cloth_mst_ids, List<int> clothsLevel)
	{
		// Sums weapon and cloth costs, leaving out the unit's own default weapon, a weapon whose
		// non-zero bestMuchWeaponId matches the default avatar's, any cloth that is the default
		// head, upper or downer item, and any cloth whose non-zero bestMuchAvatarId matches the
		// default avatar's. cloth_mst_ids and clothsLevel are read together by index, so they need
		// the same length.
		int cost = 0;
		MstWeapon.Param mstWeapon = MstWeapon.instance.Search(mst_weapon_id);
		if(mstWeapon != null)
		{
			// ユニットのデフォルト装備か、専用武器のペア装備の場合コストには含めない
			if (mstUnit == null ||
			    mstUnit.weapon != mst_weapon_id)
			{
				// Reached only when the weapon is not the unit's default weapon; this test then
				// leaves out a weapon paired with the default avatar.
				if (mstWeapon.bestMuchWeaponId == 0 ||
				    mstDefaultAvatar == null ||
				    mstWeapon.bestMuchWeaponId != mstDefaultAvatar.bestMuchWeaponId)
				{
					cost += EquipmentManager.GetWeaponCost(mst_weapon_id, weaponLevel);
				}
			}
		}

		int len = cloth_mst_ids.Count;
		for(int i = 0;i < len;i++)
		{
			int mst_cloth_id = cloth_mst_ids[i];
			int mstClothLv = clothsLevel[i];
			MstAvatar.Param mstAvatar = MstAvatar.instance.Search(mst_cloth_id);

			// pair_count counts every entry with the same seriesId, including this item itself, so
			// a lone series item has count 1 and pays full cost. Example: three items of one
			// series each count 3 and each pay 30%. Items with seriesId 0 also count one another,
			// but SumAvatarCost ignores the count for them.
			int pair_count = 0;
			foreach (int id in cloth_mst_ids)
			{
				MstAvatar.Param pair_mstAvatar = MstAvatar.instance.Search(id);
				if (mstAvatar != null && pair_mstAvatar != null &&
				    mstAvatar.seriesId == pair_mstAvatar.seriesId)
				{
					pair_count++;
				}
			}

			// An unknown cloth master ID adds no cost; its own count stays 0 because the loop
			// above requires mstAvatar to be non-null.
			if(mstAvatar == null)
			{
				continue;
			}

			// ユニットのデフォルト装備か、専用武器のペア装備の場合コストには含めない
			if (mstDefaultAvatar != null &&
			    (mstDefaultAvatar.head == mst_cloth_id ||
			     mstDefaultAvatar.upper == mst_cloth_id ||
			     mstDefaultAvatar.downer == mst_cloth_id ||
			     (mstAvatar.bestMuchAvatarId != 0 &&
			      mstAvatar.bestMuchAvatarId == mstDefaultAvatar.bestMuchAvatarId)))
			{

			}
			else
			{
				// Every cloth that is not a default or paired item is charged through
				// SumAvatarCost with its series count and its own level from clothsLevel.
				cost += SumAvatarCost(mstAvatar, pair_count, mstClothLv);
			}
		}

		return cost;
	}

	/*
	 * コスト計算(overload)
	 * 
	 * @param	mst_unit_id 固有ユニット変換に使用するマスターユニットID
	 * @param	mst_weapon_id 固有ユニット変換に使用するマスター武器ID
	 * @param	weaponLevel 固有ユニット変換に使用する武器レベル
	 * @param	cloth_mst_ids 固有ユニット変換に使用するアバターのマスターID
	 * @param	clothsLevel 固有ユニット変換に使用するアバターのレベル
	 */
	private static int GetEquipmentCost(MstUnit.Param mstUnit, MstDefaultAvatar.Param mstDefaultAvatar, int mst_weapon_id, int weaponLevel, int[] cloth_mst_ids, int[] clothsLevel)
	{
		// Applies the same rules as the List overload; here an unknown cloth row is skipped before
		// its series count is taken, and the two arrays must have equal length.
		int cost = 0;
		MstWeapon.Param mstWeapon = MstWeapon.instance.Search(mst_weapon_id);
		if(mstWeapon != null)
		{
			// ユニットのデフォルト装備か、専用武器のペア装備の場合コストには含めない
			if (mstUnit == null ||
			    mstUnit.weapon != mst_weapon_id)
			{
				if (mstWeapon.bestMuchWeaponId == 0 ||
				    mstDefaultAvatar == null ||
				    mstWeapon.bestMuchWeaponId != mstDefaultAvatar.bestMuchWeaponId)
				{
					cost += EquipmentManager.GetWeaponCost(mst_weapon_id, weaponLevel);
				}
			}
		}

		int len = cloth_mst_ids.Length;
		for(int i = 0;i < len;i++)
		{
			int mst_cloth_id = cloth_mst_ids[i];
			int mstClothLv = clothsLevel[i];
			MstAvatar.Param mstAvatar = MstAvatar.instance.Search(mst_cloth_id);

			if(mstAvatar == null)
			{
				continue;
			}

			int pair_count = 0;
			foreach (int id in cloth_mst_ids)
			{
				MstAvatar.Param pair_mstAvatar = MstAvatar.instance.Search(id);
				if (pair_mstAvatar != null &&
				    mstAvatar.seriesId == pair_mstAvatar.seriesId)
				{
					pair_count++;
				}
			}

			// ユニットのデフォルト装備か、専用武器のペア装備の場合コストには含めない
			if (mstDefaultAvatar != null &&
			    (mstDefaultAvatar.head == mst_cloth_id ||
			     mstDefaultAvatar.upper == mst_cloth_id ||
			     mstDefaultAvatar.downer == mst_cloth_id ||
			     (mstAvatar.bestMuchAvatarId != 0 &&
			      mstAvatar.bestMuchAvatarId == mstDefaultAvatar.bestMuchAvatarId)))
			{
				
			}
			else
			{
				cost += SumAvatarCost(mstAvatar, pair_count, mstClothLv);
			}
		}

		return cost;
	}

	/*
	 * 総コスト計算
	 * 
	 * @param	mst_unit_id 固有ユニット変換に使用するマスターユニットID
	 * @param	mst_weapon_id 固有ユニット変換に使用するマスター武器ID
	 * @param	weaponLevel 固有ユニット変換に使用する武器レベル
	 * @param	cloth_mst_ids 固有ユニット変換に使用するアバターのマスターIDのリスト
	 * @param	clothsLevel 固有ユニット変換に使用するアバターのレベルリスト
	 */
	public static int GetCost(int mst_unit_id, int mst_weapon_id, int weaponLevel, List<int> cloth_mst_ids, List<int> clothsLevel)
	{
		// Total cost is the unit's own master cost (0 when the master ID is unknown) plus the
		// equipment cost; the master and default avatar rows found here decide which equipment is
		// free.
		int cost = 0;
		MstUnit.Param mstUnit = MstUnit.instance.Search(mst_unit_id);
		MstDefaultAvatar.Param mstDefAvatar = MstDefaultAvatar.instance.Search(mst_unit_id);
		if(mstUnit != null)
		{
			cost += mstUnit.cost;
		}

		// A null master or default avatar row is passed on as is; GetEquipmentCost then charges
		// the weapon and cloths without the default-item exemptions.
		cost += GetEquipmentCost(mstUnit, mstDefAvatar, mst_weapon_id, weaponLevel, cloth_mst_ids, clothsLevel);

		return cost;
	}

	/*
	 * 総コスト計算(overload)
	 * 
	 * @param	mst_unit_id 固有ユニット変換に使用するマスターユニットID
	 * @param	mst_weapon_id 固有ユニット変換に使用するマスター武器ID
	 * @param	weaponLevel 固有ユニット変換に使用する武器レベル
	 * @param	cloth_mst_ids 固有ユニット変換に使用するアバターのマスターID
	 * @param	clothsLevel 固有ユニット変換に使用するアバターのレベル
	 */
	public static int GetCost(int mst_unit_id, int mst_weapon_id, int weaponLevel, int[] cloth_mst_ids, int[] clothsLevel)
	{
		// Same total as the List overload, for callers holding IDs and levels in arrays.
		int cost = 0;
		MstUnit.Param mstUnit = MstUnit.instance.Search(mst_unit_id);
		MstDefaultAvatar.Param mstDefAvatar = MstDefaultAvatar.instance.Search(mst_unit_id);
		if(mstUnit != null)
		{
			cost += mstUnit.cost;
		}

		cost += GetEquipmentCost(mstUnit, mstDefAvatar, mst_weapon_id, weaponLevel, cloth_mst_ids, clothsLevel);

		return cost;
	}

	/*
	 * 総コスト計算(overload)
	 * 
	 * @param	mst_unit_id 固有ユニット変換に使用するマスターユニットID
	 * @param	mst_weapon_id 固有ユニット変換に使用するマスター武器ID
	 * @param	weaponLevel 固有ユニット変換に使用する武器レベル
	 * @param	clothes 固有ユニット変換に使用するアバター
	 * @param	clothsLevel 固有ユニット変換に使用するアバターのレベルリスト
	 */
	public static int GetCost(int mst_unit_id, int mst_weapon_id, int weaponLevel, List<Cloth> clothes, List<int> clothsLevel)
	{
		// Splits the cloths into parallel master ID and level lists, taking each level from the
		// Cloth itself; every entry of clothes must be non-null.
		List<int> cloth_mst_ids = new List<int>();
		List<int> lvs = new List<int>();
		foreach(Cloth cloth in clothes)
		{
			cloth_mst_ids.Add(cloth.mst_id);
			lvs.Add(cloth.level);
		}

		return GetCost(mst_unit_id, mst_weapon_id, weaponLevel, cloth_mst_ids, lvs);
	}

	/*
	 * ユニットのコストを計算する
	 * 
	 * @param	unit 計算に使うユニットのインスタンス
	 */
	public static int GetCost(Unit unit)
	{
		// A null unit costs 0, and a weapon that finds no owned weapon becomes master ID 0 and
		// level 0.
		if(unit == null)
		{
			return 0;
		}

		Weapon playerWeapon = Player.SearchWeapon( (int)unit.weapon );
		int mst_weapon_id = ( playerWeapon != null ) ? playerWeapon.mst_id : 0;
		int lv = (playerWeapon != null) ? playerWeapon.level : 0;
		
		List<Cloth> clothes = new List<Cloth>();
		List<int> lvs = new List<int>();
		
		if(null != unit.cloths)
		{
			foreach(long cloth_id in unit.cloths)
			{
				int clothID = (int)cloth_id;
				// Every cloth ID must resolve through Player.SearchCloth, since its level is read
				// right away.
				Cloth cloth = Player.SearchCloth(clothID);
				clothes.Add(cloth);
				lvs.Add(cloth.level);
			}
		}

		return GetCost(unit.mst_id, mst_weapon_id , lv , clothes, lvs);
	}
	#endregion


	#region ユニットの各種パラメータ
	/*
	 * マスターからユニットの静的データを取得する
	 */
	public static MstUnit.Param GetMasterUnitFromMstUnitID(int mst_unit_id)
	{
		// Falls back to a new default MstUnit.Param for an unknown ID, so the resist and terrain
		// getters can read fields without a null check; their base values then come from that
		// default instance.
		return MstUnit.instance.Search(mst_unit_id) == null ? new MstUnit.Param() : MstUnit.instance.Search(mst_unit_id);
	}

	/*
	 * アバターの装備情報を取得
	 */
	private static List<long> GetMstAvatarIDsFromPlayerClothID(System.Int64[] cloth_ids)
	{
		// Maps owned cloth instance IDs to their master avatar IDs in the same order; a null array
		// gives an empty list, and each ID must resolve to an owned cloth.
		List<long> list = new List<long>();
		if(cloth_ids != null)
		{
			foreach(long cloth_id in cloth_ids)
			{
				int clothID = (int)cloth_id;
				Cloth cloth = Player.SearchCloth(clothID);
				list.Add( cloth.mst_id );
			}
		}

		return list;
	}

	/*
	 * 近接耐性を取得する
	 * 
	 * @parame	mst_unit_id	抵抗を戦闘側のIDから取得(マスタから検索)
	 * @parame	mst_avatar_ids	抵抗を防御側の装備のIDから取得(マスタから検索)
	 */
	public static int GetMeleeResist(int mst_unit_id, List<long> mst_avatar_ids)
	{
		// Sums the unit's base meleeResist and that of every listed avatar; each avatar ID must
		// exist in MstAvatar, and the weapon adds nothing to resists.
		int meleeResist = GetMasterUnitFromMstUnitID(mst_unit_id).meleeResist;

		// The foreach variable's int type converts each long ID explicitly before the lookup.
		foreach(int mstAvatarID in mst_avatar_ids)
		{
			meleeResist += MstAvatar.instance.Search(mstAvatarID).meleeResist;
		}

		return meleeResist;
	}

	/*
	 * 近接耐性を取得する(オーバーロード)
	 * 
	 * @parame	unit	対象ユニットの個体データ
	 * @parame	mstAvatarIDs	抵抗を防御側の装備のIDから取得(マスタから検索)
	 */
	public static int GetMeleeResist(Unit unit)
	{
		// A null unit gives 0; resists are read from the unit and its cloths only, never from the
		// equipped weapon.
		if(unit == null)
		{
			return 0;
		}

		return UnitManager.GetMeleeResist(unit.mst_id, UnitManager.GetMstAvatarIDsFromPlayerClothID(unit.cloths));
	}

	/*
	 * 遠隔耐性を取得する
	 * 
	 * @parame	mst_unit_id	抵抗を戦闘側のIDから取得(マスタから検索)
	 * @parame	mst_avatar_ids	抵抗を防御側の装備のIDから取得(マスタから検索)
	 */
	public static int GetRangeResist(int mst_unit_id, List<long> mst_avatar_ids)
	{
		// Sums base rangeResist and each listed avatar's rangeResist, as GetMeleeResist does for
		// melee.
		int rangeResist = GetMasterUnitFromMstUnitID(mst_unit_id).rangeResist;
		
		foreach(int mstAvatarID in mst_avatar_ids)
		{
			rangeResist += MstAvatar.instance.Search(mstAvatarID).rangeResist;
		}
		
		return rangeResist;
	}

	/*
	 * 遠隔耐性を取得する(オーバーロード)
	 * 
	 * @parame	unit	対象ユニットの個体データ
	 * @parame	mstAvatarIDs	抵抗を防御側の装備のIDから取得(マスタから検索)
	 */
	public static int GetRangeResist(Unit unit)
	{
		// A null unit gives 0; otherwise the unit's cloths are turned into master avatar IDs and
		// summed.
		if(unit == null)
		{
			return 0;
		}

		return UnitManager.GetRangeResist(unit.mst_id, UnitManager.GetMstAvatarIDsFromPlayerClothID(unit.cloths));
	}

	/*
	 * 範囲耐性を取得する
	 * 
	 * @parame	mst_unit_id	抵抗をユニットのIDから取得(マスタから検索)
	 * @parame	mst_avatar_ids	抵抗を防御側の装備のIDから取得(マスタから検索)
	 */
	public static int GetAreaResist(int mst_unit_id, List<long> mst_avatar_ids)
	{
		// Sums base areaResist and each listed avatar's areaResist, as the other resist getters
		// do.
		int areaResist = GetMasterUnitFromMstUnitID(mst_unit_id).areaResist;
		
		foreach(int mstAvatarID in mst_avatar_ids)
		{
			areaResist += MstAvatar.instance.Search(mstAvatarID).areaResist;
		}
		
		return areaResist;
	}

	/*
	 * 範囲耐性を取得する(オーバーロード)
	 * 
	 * @parame	unit	対象ユニットの個体データ
	 * @parame	mstAvatarIDs	抵抗を防御側の装備のIDから取得(マスタから検索)
	 */
	public static int GetAreaResist(Unit unit)
	{
		// A null unit gives 0; otherwise the unit's cloths are turned into master avatar IDs and
		// summed.
		if(unit == null)
		{
			return 0;
		}

		return UnitManager.GetAreaResist(unit.mst_id, UnitManager.GetMstAvatarIDsFromPlayerClothID(unit.cloths));
	}

	/*
	 * 平原適正値を取得する
	 * 
	 * @parame	mst_unit_id	適正値をユニットのIDから取得(マスタから検索)
	 * @parame	mst_weapon_id	適正値を武器のIDから取得(マスタから検索)
	 * @parame	mst_avatar_ids	抵抗を防御側の装備のIDから取得(マスタから検索)
	 */
	public static int GetPlain(int mst_unit_id, int mst_weapon_id, List<long> mst_avatar_ids)
	{
		// The terrain value is the unit base, plus the weapon's value when mst_weapon_id is
		// positive, plus every listed avatar's value. Example: unit 60, weapon 10 and two avatars
		// of 5 each give 80. A positive weapon ID must exist in MstWeapon.
		int plain = GetMasterUnitFromMstUnitID(mst_unit_id).plain;

		if(0 < mst_weapon_id)
		{
			plain += MstWeapon.instance.Search(mst_weapon_id).plain;
		}

		foreach(int mstAvatarID in mst_avatar_ids)
		{
			plain += MstAvatar.instance.Search(mstAvatarID).plain;
		}
		
		return plain;
	}

	/*
	 * 平原適正値を取得する(オーバーロード)
	 * 
	 * @parame	unit	対象ユニットの個体データ
	 */
	public static int GetPlain(Unit unit)
	{
		if(unit == null)
		{
			return 0;
		}

		// A weapon that finds no owned weapon passes master ID 0, which skips the weapon term.
		Weapon playerWeapon = Player.SearchWeapon( (int)unit.weapon );
		int mst_weapon_id = ( playerWeapon != null ) ? playerWeapon.mst_id : 0;
		
		return UnitManager.GetPlain(unit.mst_id, mst_weapon_id, UnitManager.GetMstAvatarIDsFromPlayerClothID(unit.cloths));
	}

	/*
	 * 荒野適正値を取得する
	 * 
	 * @parame	mst_unit_id	適正値をユニットのIDから取得(マスタから検索)
	 * @parame	mst_weapon_id	適正値を武器のIDから取得(マスタから検索)
	 * @parame	mst_avatar_ids	抵抗を防御側の装備のIDから取得(マスタから検索)
	 */
	public static int GetWasteland(int mst_unit_id, int mst_weapon_id, List<long> mst_avatar_ids)
	{
		// Sums the wasteland value the same way GetPlain sums plain: unit base, weapon when its ID
		// is positive, then each avatar.
		int wasteland = GetMasterUnitFromMstUnitID(mst_unit_id).wasteland;

		if(0 < mst_weapon_id)
		{
			wasteland += MstWeapon.instance.Search(mst_weapon_id).wasteland;
		}

		foreach(int mstAvatarID in mst_avatar_ids)
		{
			wasteland += MstAvatar.instance.Search(mstAvatarID).wasteland;
		}
		
		return wasteland;
	}

	//荒野適正値を取得する(オーバーロード)
	public static int GetWasteland(Unit unit)
	{
		if(unit == null)
		{
			return 0;
		}

		// A weapon that finds no owned weapon passes master ID 0, which skips the weapon term.
		Weapon playerWeapon = Player.SearchWeapon( (int)unit.weapon );
		int mst_weapon_id = ( playerWeapon != null ) ? playerWeapon.mst_id : 0;
		
		return UnitManager.GetWasteland(unit.mst_id, mst_weapon_id, UnitManager.GetMstAvatarIDsFromPlayerClothID(unit.cloths));
	}

	//砂漠適正値を取得する
	public static int GetDesert(int mst_unit_id, int mst_weapon_id, List<long> mst_avatar_ids)
	{
		// Sums the desert value from the unit base, the weapon when its ID is positive, and each
		// listed avatar.
		int desert = GetMasterUnitFromMstUnitID(mst_unit_id).desert;
		
		if(0 < mst_weapon_id)
		{
			desert += MstWeapon.instance.Search(mst_weapon_id).desert;
		}
		
		foreach(int mstAvatarID in mst_avatar_ids)
		{
			desert += MstAvatar.instance.Search(mstAvatarID).desert;
		}
		
		return desert;
	}

	/*
	 * 砂漠適正値を取得する(オーバーロード)
	 * 
	 * @parame	unit	対象ユニットの個体データ
	 * @parame	mstAvatarIDs	抵抗を防御側の装備のIDから取得(マスタから検索)
	 */
	public static int GetDesert(Unit unit)
	{
		if(unit == null)
		{
			return 0;
		}

		// A weapon that finds no owned weapon passes master ID 0, which skips the weapon term.
		Weapon playerWeapon = Player.SearchWeapon( (int)unit.weapon );
		int mst_weapon_id = ( playerWeapon != null ) ? playerWeapon.mst_id : 0;
		
		return UnitManager.GetDesert(unit.mst_id, mst_weapon_id, UnitManager.GetMstAvatarIDsFromPlayerClothID(unit.cloths));
	}

	/*
	 * 水適正値を取得する
	 * 
	 * @parame	mst_unit_id	適正値をユニットのIDから取得(マスタから検索)
	 * @parame	mst_weapon_id	適正値を武器のIDから取得(マスタから検索)
	 * @parame	mst_avatar_ids	抵抗を防御側の装備のIDから取得(マスタから検索)
	 */
	public static int GetWater(int mst_unit_id, int mst_weapon_id, List<long> mst_avatar_ids)
	{
		// Sums the water value from the unit base, the weapon when its ID is positive, and each
		// listed avatar.
		int water = GetMasterUnitFromMstUnitID(mst_unit_id).water;
		
		if(0 < mst_weapon_id)
		{
			water += MstWeapon.instance.Search(mst_weapon_id).water;
		}
		
		foreach(int mstAvatarID in mst_avatar_ids)
		{
			water += MstAvatar.instance.Search(mstAvatarID).water;
		}
		
		return water;
	}

	/*
	 * 水適正値を取得する(オーバーロード)
	 * 
	 * @parame	unit	対象ユニットの個体データ
	 * @parame	mstAvatarIDs	抵抗を防御側の装備のIDから取得(マスタから検索)
	 */
	public static int GetWater(Unit unit)
	{
		if(unit == null)
		{
			return 0;
		}

		// A weapon that finds no owned weapon passes master ID 0, which skips the weapon term.
		Weapon playerWeapon = Player.SearchWeapon( (int)unit.weapon );
		int mst_weapon_id = ( playerWeapon != null ) ? playerWeapon.mst_id : 0;
		
		return UnitManager.GetWater(unit.mst_id, mst_weapon_id, UnitManager.GetMstAvatarIDsFromPlayerClothID(unit.cloths));
	}
	
	/*
	 * 茂み適正値を取得する
	 * 
	 * @parame	mst_unit_id	適正値をユニットのIDから取得(マスタから検索)
	 * @parame	mst_weapon_id	適正値を武器のIDから取得(マスタから検索)
	 * @parame	mst_avatar_ids	抵抗を防御側の装備のIDから取得(マスタから検索)
	 */
	public static int GetBush(int mst_unit_id, int mst_weapon_id, List<long> mst_avatar_ids)
	{
		// Sums the bush value from the unit base, the weapon when its ID is positive, and each
		// listed avatar.
		int bush = GetMasterUnitFromMstUnitID(mst_unit_id).bush;

		if(0 < mst_weapon_id)
		{
			bush += MstWeapon.instance.Search(mst_weapon_id).bush;
		}

		foreach(int mstAvatarID in mst_avatar_ids)
		{
			bush += MstAvatar.instance.Search(mstAvatarID).bush;
		}
		
		return bush;
	}

	/*
	 * 茂み適正値を取得する(オーバーロード)
	 * 
	 * @parame	unit	対象ユニットの個体データ
	 * @parame	mstAvatarIDs	抵抗を防御側の装備のIDから取得(マスタから検索)
	 */
	public static int GetBush(Unit unit)
	{
		if(unit == null)
		{
			return 0;
		}

		// A weapon that finds no owned weapon passes master ID 0, which skips the weapon term.
		Weapon playerWeapon = Player.SearchWeapon( (int)unit.weapon );
		int mst_weapon_id = ( playerWeapon != null ) ? playerWeapon.mst_id : 0;
		
		return UnitManager.GetBush(unit.mst_id, mst_weapon_id, UnitManager.GetMstAvatarIDsFromPlayerClothID(unit.cloths));
	}

	/*
	 * 空（上空）適正値を取得する
	 * 
	 * @parame	mst_unit_id	適正値をユニットのIDから取得(マスタから検索)
	 * @parame	mst_weapon_id	適正値を武器のIDから取得(マスタから検索)
	 * @parame	mst_avatar_ids	抵抗を防御側の装備のIDから取得(マスタから検索)
	 */
	public static int GetAir(int mst_unit_id, int mst_weapon_id, List<long> mst_avatar_ids)
	{
		// Sums the air value from the unit base, the weapon when its ID is positive, and each
		// listed avatar.
		int air = GetMasterUnitFromMstUnitID(mst_unit_id).air;

		if(0 < mst_weapon_id)
		{
			air += MstWeapon.instance.Search(mst_weapon_id).air;
		}

		foreach(int mstAvatarID in mst_avatar_ids)
		{
			air += MstAvatar.instance.Search(mstAvatarID).air;
		}
		
		return air;
	}

	/*
	 * 空（上空）適正値を取得する(オーバーロード)
	 * 
	 * @parame	unit	対象ユニットの個体データ
	 * @parame	mstAvatarIDs	抵抗を防御側の装備のIDから取得(マスタから検索)
	 */
	public static int GetAir(Unit unit)
	{
		if(unit == null)
		{
			return 0;
		}

		// A weapon that finds no owned weapon passes master ID 0, which skips the weapon term.
		Weapon playerWeapon = Player.SearchWeapon( (int)unit.weapon );
		int mst_weapon_id = ( playerWeapon != null ) ? playerWeapon.mst_id : 0;
		
		return UnitManager.GetAir(unit.mst_id, mst_weapon_id, UnitManager.GetMstAvatarIDsFromPlayerClothID(unit.cloths));
	}
	#endregion


	#region 適正値関係
	/*
	 * ステージでユニットの適正値を取得
	 * 
	 * @parame	unit	計算に使うユニット
	 * @parame	_stageId	計算を行うステージのマスターID
	 */

	public static int GetUnit_MapReasonable( Unit _unit, int _stageID )
	{
		// Averages the unit's terrain totals over every terrain flagged on the stage's map: for
		// each set flag it adds the unit base, each owned cloth's value and the weapon's value,
		// then divides by the number of flags with integer division. Returns -1 for an unknown
		// unit master and 100 when the map flags no terrain.
		MstStage.Param stage = MstStage.instance.Search(_stageID);
		MstUnit.Param mst = MstUnit.instance.Search(_unit.mst_id);
		if ( mst == null )
		{
			return -1;
		}
		// Stage and map rows are used without null checks, so the stage ID must exist and point at
		// an existing map.
		MstMap.Param map =  MstMap.instance.Search(stage.mapId);

		int reasonableValue = 0;
		int reasonableCount = 0;
		if(map.plainFlag > 0)
		{
			reasonableCount++;
			reasonableValue += mst.plain;
			// Cloth IDs that find no owned cloth are skipped; unit.cloths itself must be non-null.
			foreach (long cloth in _unit.cloths)
			{
				var playerCloth = Player.SearchCloth(cloth);
				if(playerCloth == null)
				{
					continue;
				}
				var mstCloth = MstAvatar.instance.Search(playerCloth.mst_id);
				reasonableValue += mstCloth.plain;
			}
			// A weapon ID that finds no owned weapon adds nothing for this terrain.
			var playerWeapon = Player.SearchWeapon(_unit.weapon);
			if(playerWeapon != null)
			{
				var mstWeapon = MstWeapon.instance.Search(playerWeapon.mst_id);
				reasonableValue += mstWeapon.plain;
			}
		}

		// Each further flag repeats the same unit, cloth and weapon sum for its own terrain field,
		// into the same running total.
		if(map.wastelandFlag > 0)
		{
			reasonableCount++;
			reasonableValue += mst.wasteland;
			foreach (long cloth in _unit.cloths)
			{
				var playerCloth = Player.SearchCloth(cloth);
				if(playerCloth == null)
				{
					continue;
				}
				var mstCloth = MstAvatar.instance.Search(playerCloth.mst_id);
				reasonableValue += mstCloth.wasteland;
			}
			var playerWeapon = Player.SearchWeapon(_unit.weapon);
			if(playerWeapon != null)
			{
				var mstWeapon = MstWeapon.instance.Search(playerWeapon.mst_id);
				reasonableValue += mstWeapon.wasteland;
			}
		}

		if(map.desertFlag > 0)
		{
			reasonableCount++;
			reasonableValue += mst.desert;
			foreach (long cloth in _unit.cloths)
			{
				var playerCloth = Player.SearchCloth(cloth);
				if(playerCloth == null)
				{
					continue;
				}
				var mstCloth = MstAvatar.instance.Search(playerCloth.mst_id);
				reasonableValue += mstCloth.desert;
			}
			var playerWeapon = Player.SearchWeapon(_unit.weapon);
			if(playerWeapon != null)
			{
				var mstWeapon = MstWeapon.instance.Search(playerWeapon.mst_id);
				reasonableValue += mstWeapon.desert;
			}
		}
		
		if(map.waterFlag > 0)
		{
			reasonableCount++;
			reasonableValue += mst.water;
			foreach (long cloth in _unit.cloths)
			{
				var playerCloth = Player.SearchCloth(cloth);
				if(playerCloth == null)
				{
					continue;
				}
				var mstCloth = MstAvatar.instance.Search(playerCloth.mst_id);
				reasonableValue += mstCloth.water;
			}
			var playerWeapon = Player.SearchWeapon(_unit.weapon);
			if(playerWeapon != null)
			{
				var mstWeapon = MstWeapon.instance.Search(playerWeapon.mst_id);
				reasonableValue += mstWeapon.water;
			}
		}

		if(map.bushFlag > 0)
		{
			reasonableCount++;
			reasonableValue += mst.bush;
			foreach (long cloth in _unit.cloths)
			{
				var playerCloth = Player.SearchCloth(cloth);
				if(playerCloth == null)
				{
					continue;
				}
				var mstCloth = MstAvatar.instance.Search(playerCloth.mst_id);
				reasonableValue += mstCloth.bush;
			}
			var playerWeapon = Player.SearchWeapon(_unit.weapon);
			if(playerWeapon != null)
			{
				var mstWeapon = MstWeapon.instance.Search(playerWeapon.mst_id);
				reasonableValue += mstWeapon.bush;
			}
		}

		if(map.airFlag > 0)
		{
			reasonableCount++;
			reasonableValue += mst.air;
			foreach (long cloth in _unit.cloths)
			{
				var playerCloth = Player.SearchCloth(cloth);
				if(playerCloth == null)
				{
					continue;
				}
				var mstCloth = MstAvatar.instance.Search(playerCloth.mst_id);
				reasonableValue += mstCloth.air;
			}
			var playerWeapon = Player.SearchWeapon(_unit.weapon);
			if(playerWeapon != null)
			{
				var mstWeapon = MstWeapon.instance.Search(playerWeapon.mst_id);
				reasonableValue += mstWeapon.air;
			}
		}
		// A map with no flags would make the division below divide by zero, so 100 is returned
		// instead.
		if ( reasonableCount == 0 )
		{
			return 100;
		}
		// Example: a map with plain and water flags, a plain total of 90 and a water total of 75,
		// gives 165 / 2 = 82.
		reasonableValue = reasonableValue / reasonableCount;

		return reasonableValue;
	}

	/*
	 * フレンドをステージでユニットの適正値を取得
	 * 
	 * @parame	friend	計算に使うユニット
	 * @parame	_stageId	計算を行うステージのマスターID
	 */
	public static int GetFriendUnit_MapReasonable( Friend _friend, int _stageID )
	{
		// Same averaging as GetUnit_MapReasonable, but reads the friend's leader_unit directly:
		// its cloths already hold master IDs, so no Player lookup is made, and the weapon is
		// checked for null both as an instance and as a master row.
		MstStage.Param stage = MstStage.instance.Search(_stageID);
		MstUnit.Param mst = MstUnit.instance.Search(_friend.leader_unit.mst_id);
		if ( mst == null )
		{
			return -1;
		}
		MstMap.Param map =  MstMap.instance.Search(stage.mapId);
		
		int reasonableValue = 0;
		int reasonableCount = 0;
		if(map.plainFlag > 0)
		{
			reasonableCount++;
			reasonableValue += mst.plain;
			// Each friend cloth master ID must exist in MstAvatar, and leader_unit.cloths must be
			// non-null.
			foreach (FriendCloth cloth in _friend.leader_unit.cloths)
			{
				var mstCloth = MstAvatar.instance.Search(cloth.mst_id);
				reasonableValue += mstCloth.plain;
			}
			if ( _friend.leader_unit.weapon != null )
			{
				var mstWeapon = MstWeapon.instance.Search(_friend.leader_unit.weapon.mst_id);
				if ( mstWeapon != null )
				{
					reasonableValue += mstWeapon.plain;
				}
			}
		}
		
		if(map.wastelandFlag > 0)
		{
			reasonableCount++;
			reasonableValue += mst.wasteland;
			foreach (FriendCloth cloth in _friend.leader_unit.cloths)
			{
				var mstCloth = MstAvatar.instance.Search(cloth.mst_id);
				reasonableValue += mstCloth.wasteland;
			}
			if ( _friend.leader_unit.weapon != null )
			{
				var mstWeapon = MstWeapon.instance.Search(_friend.leader_unit.weapon.mst_id);
				if ( mstWeapon != null )
				{
					reasonableValue += mstWeapon.wasteland;
				}
			}
		}
		
		if(map.desertFlag > 0)
		{
			reasonableCount++;
			reasonableValue += mst.desert;
			foreach (FriendCloth cloth in _friend.leader_unit.cloths)
			{
				var mstCloth = MstAvatar.instance.Search(cloth.mst_id);
				reasonableValue += mstCloth.desert;
			}
			if ( _friend.leader_unit.weapon != null )
			{
				var mstWeapon = MstWeapon.instance.Search(_friend.leader_unit.weapon.mst_id);
				if ( mstWeapon != null )
				{
					reasonableValue += mstWeapon.desert;
				}
			}
		}
		
		if(map.waterFlag > 0)
		{
			reasonableCount++;
			reasonableValue += mst.water;
			foreach (FriendCloth cloth in _friend.leader_unit.cloths)
			{
				var mstCloth = MstAvatar.instance.Search(cloth.mst_id);
				reasonableValue += mstCloth.water;
			}
			if ( _friend.leader_unit.weapon != null )
			{
				var mstWeapon = MstWeapon.instance.Search(_friend.leader_unit.weapon.mst_id);
				if ( mstWeapon != null )
				{
					reasonableValue += mstWeapon.water;
				}
			}
		}
		
		if(map.bushFlag > 0)
		{
			reasonableCount++;
			reasonableValue += mst.bush;
			foreach (FriendCloth cloth in _friend.leader_unit.cloths)
			{
				var mstCloth = MstAvatar.instance.Search(cloth.mst_id);
				reasonableValue += mstCloth.bush;
			}
			if ( _friend.leader_unit.weapon != null )
			{
				var mstWeapon = MstWeapon.instance.Search(_friend.leader_unit.weapon.mst_id);
				if ( mstWeapon != null )
				{
					reasonableValue += mstWeapon.bush;
				}
			}
		}
		
		if(map.airFlag > 0)
		{
			reasonableCount++;
			reasonableValue += mst.air;
			foreach (FriendCloth cloth in _friend.leader_unit.cloths)
			{
				var mstCloth = MstAvatar.instance.Search(cloth.mst_id);
				reasonableValue += mstCloth.air;
			}
			if ( _friend.leader_unit.weapon != null )
			{
				var mstWeapon = MstWeapon.instance.Search(_friend.leader_unit.weapon.mst_id);
				if ( mstWeapon != null )
				{
					reasonableValue += mstWeapon.air;
				}
			}
		}
		
		// A map with no flags returns 100, as for the player's own units.
		if ( reasonableCount == 0 )
		{
			return 100;
		}
		reasonableValue = reasonableValue / reasonableCount;
		
		return reasonableValue;
	}

	/*
	 * ユニットの適正値より適正結果を取得する
	 * 
	 * @parame	reasonableValue	ユニットの適正値
	 */
	public static int Get_MapReasonableResult( int _reasonableValue )
	{
		// Maps a suitability value to a category: a negative value, such as the -1 for an unknown
		// unit, gives 0; 80 and above gives 1; 50 to 79 gives 2; 0 to 49 gives -1. The 100
		// returned for a map with no flags falls in the first band.
		int good = 80;		// 良い、基準値
		int bad = 50;		// 悪い、基準値

		// 条件無し
		if ( _reasonableValue < 0 )
		{
			return 0;
		}
		// 良い
		else if ( _reasonableValue >= good )
		{
			return 1;
		}
		// 悪い
		else if ( _reasonableValue >= bad )
		{
			return 2;
		}

		// 不利
		return -1;
	}
	#endregion

	#region ユニットのゲームステータス
	/*
	 *	ユニットが主人公ユニットか判別する
	 *	
	 * @param	unit	判別したいユニット
	 * 
	 */
	public static bool IsLeaderUnit(Unit unit)
	{
		// A unit is the leader only when its instance ID equals Player.user.leader_unit_id; unit
		// must be non-null.
		long leaderUnit = Player.user.leader_unit_id;

		if(leaderUnit == unit.id)
		{
			return true;
		}

		return false;
	}
	#endregion


	#region EventType関係
	/*
	 *	mst_idが引数で渡されたEventAbilityTypeのEventになっているかを取得する
	 *	
	 * @param	EventAbilityType	判別したいイベントのタイプ
	 * @param	mstID	判別したいEnemyのmst_id
	 * 
	 */
	public static bool IsEventAbilityCheck(EventAbilityType abilityType, int mstID)
	{
		// Returns the result of the check across all event worlds unchanged.
		if(UnitManager.IsEventAbilityCheckBase(abilityType, mstID))
		{
			return true;
		}
		
		return false;
	}

	/*
	 *	StageIDからワールドタイプを取得後にmst_idが引数で渡されたEventAbilityTypeのEventになっているかを取得する
	 *	
	 * @param	EventAbilityType	判別したいイベントのタイプ
	 * @param	mstID	判別したいEnemyのmst_id
	 * @param	ステージがどのワールドかを判別するために渡す
	 * 
	 */
	public static bool IsEventAbilityCheck(EventAbilityType abilityType, int mstID, int stageID)
	{
		// Returns the result of the stage-specific check unchanged.
		if(UnitManager.IsEventAbilityCheckBase(abilityType, mstID, stageID))
		{
			return true;
		}
		
		return false;
	}

	/*
	 * EventAbilityTypeがWorld内で開催中のイベントとマッチングするかどうか
	 * 
	 * @param	abilityType	EventAbilityの種類
	 * @param	mst_id	検索するターゲットのmst_id
	 * @return	bool	開催中なら true
	 */

	public static bool IsEventAbilityCheckBase(EventAbilityType abilityType, int mst_id)
	{
		// Searches every EventWorld or VersusEvent world for an event running now that has an
		// MstEventAbility row of the given type whose mstEventId is that event and whose targetId
		// is mst_id, returning true at the first match and false when none is found.
		foreach(var worldData in MstWorld.instance.list)
		{
			switch(worldData.worldType)
			{
				case WorldType.EventWorld:
				case WorldType.VersusEvent:
					break;
				default:
					continue;
			}

			// The current UTC time is taken once per event world and used for all of that world's
			// events.
			var now = System.DateTimeOffset.UtcNow;

			foreach (var eventData in MstEvent.instance.list)
			{
				if(eventData.mstWorldId != worldData.id)
				{
					continue;
				}
				// An event is treated as running when ServerTimeSpan from startAt to now is
				// positive and from endAt to now is negative.
				if(0 < PlayerUtils.ServerTimeSpan(eventData.startAt, now) && PlayerUtils.ServerTimeSpan(eventData.endAt, now) < 0) // 開催中
				{
					//イベント情報から見つかったEventAbilityを探す
					foreach (var abilityData in MstEventAbility.instance.list)
					{
						if(abilityData.type != abilityType)
						{
							continue;
						}
						else if (abilityData.mstEventId == eventData.id && abilityData.targetId == mst_id)
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/*
	 * EventAbilityTypeがWorld内で開催中のイベントとマッチングするかどうか
	 * 
	 * @param	abilityType	EventAbilityの種類
	 * @param	mst_id	検索するターゲットのmst_id
	 * @return	bool	開催中なら true
	 */

	public static bool IsEventAbilityCheckBase(EventAbilityType abilityType, int mst_id, int stageID)
	{
		// Resolves the stage's world; when the stage's world ID has no MstWorld row it falls back
		// to the world of the event selected in MenuGameData, and when the row exists it must be
		// EventWorld or VersusEvent. It then looks for a running event of that one world with a
		// matching ability row, as the overload above does.
		MstWorld.Param targetWorld = null;

		var targetStage = MstStage.instance.Search(stageID);
		if(targetStage == null)
		{
			// An unknown stage logs a warning and gives false.
			Debug.LogWarning("該当ステージが存在しません：StageID="+stageID);
			return false;
		}
		Debug.Log("対象ステージ：name="+targetStage.name);
		
		targetWorld = MstWorld.instance.Search(targetStage.worldId);
		if(targetWorld == null)
		{
			//IDが対象ではない
			foreach (var eventData in MstEvent.instance.list)
			{
				Debug.Log("selectID=" + MenuGameData.GetInstance().SelectEvent);
				// The world found through the selected event is used without the world type check
				// applied in the else branch.
				if(eventData.id == MenuGameData.GetInstance().SelectEvent)
				{
					targetWorld = MstWorld.instance.Search(eventData.mstWorldId);
					break;
				}
			}
		}
		else
		{
			Debug.Log("ワールドタイプ:"+targetWorld.worldType);
			switch(targetWorld.worldType)
			{
				case WorldType.EventWorld:
				case WorldType.VersusEvent:
					break;
				default:
					return false;
			}
		}
		
		// targetWorld is still null here when no event matches SelectEvent or that event's world
		// row is missing.
		if(targetWorld == null)
		{
			Debug.Log("ワールド情報の取得に失敗:StageID="+stageID);
			return false;
		}

		foreach (var eventData in MstEvent.instance.list)
		{
			if(eventData.mstWorldId != targetWorld.id)
			{
				continue;
			}
			var now = System.DateTimeOffset.UtcNow;
			if(0 < PlayerUtils.ServerTimeSpan(eventData.startAt, now) && PlayerUtils.ServerTimeSpan(eventData.endAt, now) < 0) // 開催中
			{
				Debug.Log ("開催中のイベント:EventID="+eventData.id);
				//イベント情報から見つかったEventAbilityを探す
				foreach (var abilityData in MstEventAbility.instance.list)
				{
					if(abilityData.type != abilityType)
					{
						continue;
					}
					else if (abilityData.mstEventId == eventData.id && abilityData.targetId == mst_id)
					{
						return true;
					}
				}
			}
		}
		return false;
	}
	#endregion

	#region パッシブスキル関連
	/*
	 * パッシブスキルの発動確率を取得する
	 * 
	 * @param	unit	ユニットのマスターデータ
	 * @param	unitLevel	ユニットのレベル
	 * @param	pSkill_ID	パッシブスキルのマスターID
	 * 
	 * @retrun	スキル発動率
	 */
	public static int GetPassiveSkill_TriggerPercentage(MstUnit.Param unit, int unitLevel,  int pSkill_ID)
	{
		// Returns 0 when the skill, the unit or its rarity level row is missing.
		var mstPassiveSkill = MstPassiveSkill.instance.Search(pSkill_ID);
		var levelParam = (unit != null) ? MstUnitLevel.instance.Search(unit.rarity) : null;

		if(mstPassiveSkill == null || unit == null || levelParam == null)
		{
			return 0;
		}

		int percentage_rate = 0;

		// パッシブスキル発動確率はLv99に最大値が来て、Lv99を超えた時は上記の補正された意味で99しかないので、
		// 99〜120*の間で計算する必要がある。
		// * 素材ユニットの限界突破、限界突破不可Lv等は省いて考える。
		if (unitLevel <= levelParam.maxLevel)
		{
			// Up to maxLevel the rate runs from lv1OpRate to lvMaxOpRate over levels 1 to
			// maxLevel.
			percentage_rate = PlayerUtils.LerpByLevel(mstPassiveSkill.lv1OpRate, mstPassiveSkill.lvMaxOpRate, unitLevel, levelParam.maxLevel, true);
		}
		else
		{
			// Above maxLevel a second segment starts at lvMaxOpRate: the level is shifted so that
			// maxLevel becomes 1, over a span of limitBreak − maxLevel + 1 levels. Example:
			// maxLevel 99, limitBreak 120 and level 110 give position 110 − 98 = 12 of 22 toward
			// limBreakOpRate.
			percentage_rate = PlayerUtils.LerpByLevel(mstPassiveSkill.lvMaxOpRate, mstPassiveSkill.limBreakOpRate, unitLevel - (levelParam.maxLevel - 1), levelParam.limitBreak - levelParam.maxLevel + 1, true);
		}
		
		return percentage_rate;
	}
	#endregion

	#region ユニットのステージ制限
	/// <summary>IsStageEntryCheck の戻り値 (0～6)</summary>
	public enum StageEntryCheckResult
	{
		/// <summary>
		/// Members take the default values 0 to 6 in the order listed.
		/// </summary>
		Error,
		Possible,
		CantUnit,
		CantSex,
		CantAttackType,
		CantItemGroup,
		MaxID,
	}

	/*
	 * ユニットがステージに出撃可能か判定する
	 * 
	 * @parame	stageID	ステージ
	 * @parame	unitMstID	ユニットのMST_ID
	 * @parame	unitEquipWeaponMstID	装備武器のMST_ID
	 * 
	 * @return	出撃可能なら0、それ以外は不可の理由
	 */
	public static int IsStageEntryCheck(int stageID, int unitMstID, int unitEquipWeaponMstID = -1)
	{
		// Returns 0 when the unit may enter, 1 when the unit or stage master row is missing, 2
		// when the stage requires a different unit, 3 for a failed sex limit, 4 for a failed
		// attack type limit, 6 for a failed chief weapon limit and 5 for any other failed limit.
		MstUnit.Param targetEntryUnit = MstUnit.instance.Search(unitMstID);
		MstStage.Param targetEntryStage = MstStage.instance.Search(stageID);

		if (targetEntryUnit == null)
		{
			Debug.LogWarning ("該当するユニット情報がありません:ID="+unitMstID);
			return 1;
		}
		if (targetEntryStage == null)
		{
			Debug.LogWarning ("該当するステージ情報がありません:ID="+stageID);
			return 1;
		}

		// A required unit takes precedence: when requireUnit is positive the limit field is not
		// examined at all.
		if (targetEntryStage.requireUnit > 0)
		{
			// 出撃指定ユニット
			if (targetEntryStage.requireUnit != targetEntryUnit.id)
			{
				return 2;
			}
		} 
		else if (targetEntryStage.limit != StageLimitType.None)
		{
			//素手（武器なしのクラスか）をチェック
			bool isEquipWeapon = (unitEquipWeaponMstID == 0) ? true : false;

			// 条件付き出撃
			switch (targetEntryStage.limit)
			{
				// isEquipWeapon is true only when the weapon master ID is 0, and the default of -1
				// gives false. GameInfo.StageRegulationCheck decides whether the limit is met;
				// this switch only picks which number to report when it is not.
				case StageLimitType.None:
					// 条件なし
					break;
				case StageLimitType.Female:		// 女性ユニット
				case StageLimitType.Male:		// 男性ユニット
					if(GameInfo.StageRegulationCheck(targetEntryStage, targetEntryUnit, isEquipWeapon) ==false)
						return 3;
					break;
				case StageLimitType.Melee:		// 近接ユニット
				case StageLimitType.Ranged:		// 遠隔ユニット
				case StageLimitType.Area:		// 範囲ユニット
					if(GameInfo.StageRegulationCheck(targetEntryStage, targetEntryUnit, isEquipWeapon) ==false)
						return 4;
					break;
				case StageLimitType.ChiefWeaponSword:
				case StageLimitType.ChiefWeaponKnife:
				case StageLimitType.ChiefWeaponClub:
				case StageLimitType.ChiefWeaponBow:
				case StageLimitType.ChiefWeaponWand:
				case StageLimitType.ChiefWeaponGun:
				case StageLimitType.ChiefWeaponSpear:
				case StageLimitType.ChiefWeaponLargeSword:
				case StageLimitType.ChiefWeaponLongBow:
				case StageLimitType.ChiefWeaponHand:
					if(GameInfo.StageRegulationCheck(targetEntryStage, targetEntryUnit, isEquipWeapon) ==false)
						return 6;
					break;
				default:
					if(GameInfo.StageRegulationCheck(targetEntryStage, targetEntryUnit, isEquipWeapon) ==false)
						return 5;
					break;
			}
		}

		return 0;
	}

	#endregion

}
