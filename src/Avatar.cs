// ============================================================================
// 装備.
// ============================================================================
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 装備情報.
/// </summary>
public class Avatar
{
	// 頭装備情報.
	public MstAvatar.Param head { get; private set; }
	// 頭装備強化レベル.
	public int headLevel { get; private set; }
	// 上半身装備情報.
	public MstAvatar.Param upper { get; private set; }
	// 上半身装備強化レベル.
	public int upperLevel { get; private set; }
	// 下半身装備情報.
	public MstAvatar.Param downer { get; private set; }
	// 下半身装備強化レベル.
	public int downerLevel { get; private set; }
	// 上下半身装備情報.
	public MstAvatar.Param whole { get; private set; }
	// 上下半身装備強化レベル.
	public int wholeLevel { get; private set; }

	//----------------------------------------------------------------------
	/// <summary>
	/// 装備を追加.
	/// </summary>
	/// <param name="avatarId">装備マスターデータID</param>
	/// <param name="level">強化レベル</param>
	/// <param name="avatarType">装備分類</param>
	/// <returns>置き換わった装備情報</returns>
	public MstAvatar.Param[] Add(int avatarId, int level, AvatarType avatarType)
	{
		// Passes the master entry whose id and type both match to the overload below, so the new
		// item's type decides which slot it fills.
		return Add(MstAvatar.instance.list.Find((m)=>{return m.avatarId == avatarId && m.avatarType == avatarType;}), level);
	}

	/// <summary>
	/// 装備を追加.
	/// </summary>
	/// <param name="addAvatar">装備情報</param>
	/// <param name="level">強化レベル</param>
	/// <returns>置き換わった装備情報</returns>
	public MstAvatar.Param[] Add(MstAvatar.Param addAvatar, int level)
	{
		// A null item returns null, not an empty array, and changes no slot, so callers must
		// handle both results.
		if(addAvatar == null) return null;
		// Collects every item this call takes off, so the caller gets all displaced equipment in
		// one array.
		List<MstAvatar.Param> replaceList = new List<MstAvatar.Param>();
		// Head is independent, but upper and downer can't coexist with whole. For example, with
		// whole W worn, adding upper U returns [W] and leaves downer empty. A type outside these
		// four cases changes nothing and returns an empty array.
		switch(addAvatar.avatarType)
		{
			case AvatarType.Head:
				if(head != null)  replaceList.Add(head);
				head = addAvatar;
				headLevel = level;
				break;
			case AvatarType.Upper:
				if(upper != null) replaceList.Add(upper);
				// Whole covers both halves, so equipping either half also takes off any whole item
				// and resets its level.
				if(whole != null) replaceList.Add(whole);
				upper = addAvatar;
				upperLevel = level;
				whole = null;
				wholeLevel = 0;
				break;
			case AvatarType.Downer:
				if(downer != null) replaceList.Add(downer);
				if(whole != null)  replaceList.Add(whole);
				downer = addAvatar;
				downerLevel = level;
				whole = null;
				wholeLevel = 0;
				break;
			case AvatarType.Whole:
				// Whole displaces upper, downer and any earlier whole, returned in that order, and
				// clears both half levels.
				if(upper != null)  replaceList.Add(upper);
				if(downer != null) replaceList.Add(downer);
				if(whole != null)  replaceList.Add(whole);
				upper = null;
				upperLevel = 0;
				downer = null;
				downerLevel = 0;
				whole = addAvatar;
				wholeLevel = level;
				break;
		}
		// An empty array means the item went into an empty slot.
		return replaceList.ToArray();
	}

	/// <summary>
	/// 装備を削除.
	/// </summary>
	/// <param name="removeAvatar">削除対象の装備情報</param>
	/// <returns>装備していた</returns>
	public bool Remove(MstAvatar.Param removeAvatar)
	{
		// Compares by reference and clears only the first slot that matches, checking head, upper,
		// downer, then whole; the slot's level field is left as it was.
		if(head == removeAvatar)
		{
			head = null;
		}
		else if(upper == removeAvatar)
		{
			upper = null;
		}
		else if(downer == removeAvatar)
		{
			downer = null;
		}
		else if(whole == removeAvatar)
		{
			whole = null;
		}
		else
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// 指定された装備情報を持っているか.
	/// </summary>
	/// <param name="avatar">装備情報</param>
	public bool Contains(MstAvatar.Param avatar)
	{
		// Reference comparison against each slot in turn; any one match is enough.
		if(head == avatar)   return true;
		if(upper == avatar)  return true;
		if(downer == avatar) return true;
		if(whole == avatar)  return true;
		return false;
	}

	/// <summary>
	/// 衣服の配列を返す.
	/// </summary>
	public MstAvatar.Param[] GetClothArray()
	{
		// Head is excluded. Because Add keeps whole apart from upper and downer, the result is
		// either up to two halves or a single whole item.
		List<MstAvatar.Param> list = new List<MstAvatar.Param>();
		if(upper  != null) list.Add(upper);
		if(downer != null) list.Add(downer);
		if(whole  != null) list.Add(whole);
		return list.ToArray();
	}

	/// <summary>
	/// 武器防具の属性の不一致、レアリティの不一致による補正を考慮した攻撃力を返す.
	/// </summary>
	/// <param name="mstUnit">装備するユニットの設定データ</param>
	public int GetAttack(MstUnit.Param mstUnit)
	{
		// Attack uses each item's flat attack value with no level scaling, unlike GetDefense. Each
		// slot is floored separately before summing.
		int attack = 0;
		
		if(head != null)
		{
			float val = head.attack;
			// 装備の属性不一致の場合、装備効果値を0.95倍.
			if(((int)ArmorType.None < (int)mstUnit.headArmor)
			&& ((int)ArmorType.None < (int)head.armorType)
			&& (mstUnit.headArmor != head.armorType))
			{
				// The type penalty applies only when both the unit's slot type and the item's type
				// are above None and differ. If both factors were 0.95, attack 100 would become
				// 90.25 and floor to 90.
				val *= UnitManager.AvatarAttackWeightPenalty;
			}
			// 装備のレアリティがユニットのレアリティを超えている場合、装備効果値を0.95倍.
			if(mstUnit.rarity < head.rarity) val *= UnitManager.AvatarAttackRarityPenalty;
			attack += Mathf.FloorToInt(val);
		}
		if(upper != null)
		{
			float val = upper.attack;
			if(((int)ArmorType.None < (int)mstUnit.upperArmor)
			&& ((int)ArmorType.None < (int)upper.armorType)
			&& (mstUnit.upperArmor != upper.armorType))
			{
				val *= UnitManager.AvatarAttackWeightPenalty;
			}
			if(mstUnit.rarity < upper.rarity)  val *= UnitManager.AvatarAttackRarityPenalty;
			attack += Mathf.FloorToInt(val);
		}
		if(downer != null)
		{
			float val = downer.attack;
			if(((int)ArmorType.None < (int)mstUnit.downerArmor)
			&& ((int)ArmorType.None < (int)downer.armorType)
			&& (mstUnit.downerArmor != downer.armorType))
			{
				val *= UnitManager.AvatarAttackWeightPenalty;
			}
			if(mstUnit.rarity < downer.rarity)  val *= UnitManager.AvatarAttackRarityPenalty;
			attack += Mathf.FloorToInt(val);
		}
		if(whole != null)
		{
			float val = whole.attack;
			// A whole item is penalised only when the unit has both upper and downer types set and
			// the item matches neither; matching either one avoids the penalty.
			if(((int)ArmorType.None < (int)mstUnit.upperArmor)
			&& ((int)ArmorType.None < (int)mstUnit.downerArmor)
			&& ((int)ArmorType.None < (int)whole.armorType)
			&& (mstUnit.upperArmor != whole.armorType)
			&& (mstUnit.downerArmor != whole.armorType))
			{
				val *= UnitManager.AvatarAttackWeightPenalty;
			}
			if(mstUnit.rarity < whole.rarity)  val *= UnitManager.AvatarAttackRarityPenalty;
			attack += Mathf.FloorToInt(val);
		}
		
		return attack;
	}

	/// <summary>
	/// 武器防具の属性の不一致、レアリティの不一致、装備強化レベルによる補正を考慮した防御力を返す.
	/// </summary>
	/// <param name="mstUnit">装備するユニットの設定データ</param>
	public int GetDefense(MstUnit.Param mstUnit)
	{
		int defense = 0;
		
		if(head != null)
		{
			// Needs a level entry for the item's rarity, because its maxLevel is read without a
			// check.
			MstEquipmentLevel.Param rarityParam = MstEquipmentLevel.instance.Search(head.rarity);
			// Defense moves from the item's base defense toward maxDefense as the slot level rises
			// toward the rarity's max level.
			float val = PlayerUtils.LerpByLevel(head.defense, head.maxDefense, headLevel, rarityParam.maxLevel, true);
			// 装備の属性不一致の場合、装備効果値を0.95倍.
			if(((int)ArmorType.None < (int)mstUnit.headArmor)
			&& ((int)ArmorType.None < (int)head.armorType)
			&& (mstUnit.headArmor != head.armorType))
			{
				val *= UnitManager.AvatarDefenceWeightPenalty;
			}
			// 装備のレアリティがユニットのレアリティを超えている場合、装備効果値を0.95倍.
			if(mstUnit.rarity < head.rarity) val *= UnitManager.AvatarDefenceRarityPenalty;
			// Each slot is floored on its own, so fractions from different slots never add up.
			defense += Mathf.FloorToInt(val);
		}
		if(upper != null)
		{
			MstEquipmentLevel.Param rarityParam = MstEquipmentLevel.instance.Search(upper.rarity);
			float val = PlayerUtils.LerpByLevel(upper.defense, upper.maxDefense, upperLevel, rarityParam.maxLevel, true);
			if(((int)ArmorType.None < (int)mstUnit.upperArmor)
			&& ((int)ArmorType.None < (int)upper.armorType)
			&& (mstUnit.upperArmor != upper.armorType))
			{
				val *= UnitManager.AvatarDefenceWeightPenalty;
			}
			if(mstUnit.rarity < upper.rarity)  val *= UnitManager.AvatarDefenceRarityPenalty;
			defense += Mathf.FloorToInt(val);
		}
		if(downer != null)
		{
			MstEquipmentLevel.Param rarityParam = MstEquipmentLevel.instance.Search(downer.rarity);
			float val = PlayerUtils.LerpByLevel(downer.defense, downer.maxDefense, downerLevel, rarityParam.maxLevel, true);
			if(((int)ArmorType.None < (int)mstUnit.downerArmor)
			&& ((int)ArmorType.None < (int)downer.armorType)
			&& (mstUnit.downerArmor != downer.armorType))
			{
				val *= UnitManager.AvatarDefenceWeightPenalty;
			}
			if(mstUnit.rarity < downer.rarity) val *= UnitManager.AvatarDefenceRarityPenalty;
			defense += Mathf.FloorToInt(val);
		}
		if(whole != null)
		{
			MstEquipmentLevel.Param rarityParam = MstEquipmentLevel.instance.Search(whole.rarity);
			float val = PlayerUtils.LerpByLevel(whole.defense, whole.maxDefense, wholeLevel, rarityParam.maxLevel, true);
			if(((int)ArmorType.None < (int)mstUnit.upperArmor)
			&& ((int)ArmorType.None < (int)mstUnit.downerArmor)
			&& ((int)ArmorType.None < (int)whole.armorType)
			&& (mstUnit.upperArmor != whole.armorType)
			&& (mstUnit.downerArmor != whole.armorType))
			{
				val *= UnitManager.AvatarDefenceWeightPenalty;
			}
			if(mstUnit.rarity < whole.rarity) val *= UnitManager.AvatarDefenceRarityPenalty;
			defense += Mathf.FloorToInt(val);
		}
		
		return defense;
	}
}
