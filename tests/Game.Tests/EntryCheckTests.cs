using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class EntryCheckTests
{
	// Units: 101 a male 3-star sword, 102 a female 4-star bow. Stage 1 carries the limit under test.
	static void Stage(StageLimitType limit, int requireUnit = 0)
	{
		RuleHarness.Units(RuleHarness.U(101, WeaponType.Sword), RuleHarness.U(102, WeaponType.Bow, rarity: 4, gender: GenderType.Female));
		MstStage stages = ScriptableObject.CreateInstance<MstStage>();
		stages.list.Add(new MstStage.Param { id = 1, limit = limit, requireUnit = requireUnit });
	}

	// IsStageEntryCheck's codes drive the unit icons' "can't sortie" marks: 0 allowed, 1 unknown, 2 unit, 3 gender, 4 attack type, 5 other, 6 leader weapon.
	[Theory]
	[InlineData(StageLimitType.None, 0, 1, 102, -1, 0)]
	[InlineData(StageLimitType.None, 0, 9, 102, -1, 1)]
	[InlineData(StageLimitType.Female, 101, 1, 102, -1, 2)]
	[InlineData(StageLimitType.Female, 0, 1, 101, -1, 3)]
	[InlineData(StageLimitType.Melee, 0, 1, 102, -1, 4)]
	[InlineData(StageLimitType.Ranged, 0, 1, 102, 0, 4)]
	[InlineData(StageLimitType.Under3Star, 0, 1, 102, -1, 5)]
	[InlineData(StageLimitType.ChiefWeaponSword, 0, 1, 102, -1, 6)]
	[InlineData(StageLimitType.WeaponBow, 0, 1, 102, -1, 0)]
	public void EntryCheckNamesTheLimitThatFails(StageLimitType limit, int requireUnit, int stage, int unit, int weapon, int expected)
	{
		Stage(limit, requireUnit);
		Assert.Equal(expected, UnitManager.IsStageEntryCheck(stage, unit, weapon));
	}

	// Party slots: at most 5 in all, the friends cut to what the player's slots leave.
	[Theory]
	[InlineData(3, 2, 2)]
	[InlineData(4, 3, 1)]
	[InlineData(7, 1, 0)]
	public void FriendSlotsNeverPushThePartyPastFive(int player, int friend, int expected)
	{
		MstStage.Param stage = new MstStage.Param { maxPlayerUnit = player, maxFriendUnit = friend };
		Assert.Equal(expected, MstStageManager.GetMaxFriendUnit(stage));
	}

	// A unit's party cost: its own cost, plus equipment except its own weapon; pieces of one series are discounted together.
	[Theory]
	[InlineData(301, new int[0], 10)]
	[InlineData(302, new int[0], 18)]
	[InlineData(0, new[] { 401, 404 }, 26)]
	[InlineData(0, new[] { 401, 402 }, 20)]
	[InlineData(0, new[] { 401, 402, 403 }, 19)]
	public void PartyCostCountsEquipmentByTheRules(int weapon, int[] cloths, int expected)
	{
		MstUnit.Param unit = RuleHarness.U(101, WeaponType.Sword);
		unit.cost = 10;
		unit.weapon = 301;
		RuleHarness.Units(unit);
		ScriptableObject.CreateInstance<MstDefaultAvatar>();
		ScriptableObject.CreateInstance<MstEquipmentLevelExp>().list.Add(new MstEquipmentLevelExp.Param { id = 1 });
		ScriptableObject.CreateInstance<MstWeapon>().list.AddRange(new[] { new MstWeapon.Param { id = 301, cost = 20 }, new MstWeapon.Param { id = 302, cost = 8 } });
		ScriptableObject.CreateInstance<MstAvatar>().list.AddRange(new[] { 401, 402, 403, 404 }.Select(id => new MstAvatar.Param { id = id, cost = id == 404 ? 6 : 10, seriesId = id == 404 ? 0 : 5 }));
		List<int> levels = cloths.Select(c => 1).ToList();
		Assert.Equal(expected, UnitManager.GetCost(101, weapon, 1, cloths.ToList(), levels));
	}
}
