/*
 * Tracks passive-skill buffs for both sides. Init and OnEntry build a PassiveSkillBuffData for
 * each enabled passive skill, file it as a unit or field buff and queue it for a banner. CastBuff
 * then applies it to matching targets and records them in its affected list. Update shows one
 * banner per side every quarter second, counts buff lifetimes down, detaches expired buffs and
 * fires heal or poison ticks once per whole second. OnRetire detaches buffs when a caster or
 * target leaves, while SkillUse and CheckSkillUse keep a per-side record of used skill ids.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BuffController : MonoBehaviour
{
	/// <summary>
	/// Kept sorted ascending with no duplicates so BinarySearch works; SkillUse is the only writer.
	/// </summary>
	List<int> m_NormalSkillUseHistoryPlayer = new List<int>();
	List<int> m_NormalSkillUseHistoryEnemy = new List<int>();

	/// <summary>
	/// Buffs whose skill has unitSkill set; OnRetire drops these entirely when their caster
	/// retires, which it does not do for field buffs.
	/// </summary>
	List<PassiveSkillBuffData> m_UnitBuff = new List<PassiveSkillBuffData>();
	List<PassiveSkillBuffData> m_FieldBuff = new List<PassiveSkillBuffData>();

	/// <summary>
	/// Queues of buffs still waiting to show a banner; Update shows the head entry and removes it.
	/// </summary>
	List<PassiveSkillBuffData> m_PlayerBanner = new List<PassiveSkillBuffData>();
	List<PassiveSkillBuffData> m_EnemyBanner = new List<PassiveSkillBuffData>();

	/// <summary>
	/// One-item list reused by CastBuff for the Myself target, so CastBuffToUnitList can take it as
	/// an enumerable.
	/// </summary>
	List<UnitController> m_CasterList = new List<UnitController>();

	public Transform frontPanel;
	public GameObject m_PlayerBuffPopup;
	public GameObject m_EnemyBuffPopup;

	/// <summary>
	/// Slot passed to PassiveSkillBanner.Init; it cycles 0 to 9 and is reset to 0 after a quiet
	/// spell.
	/// </summary>
	int m_PlayerBannerIndex = 0;
	int m_EnemyBannerIndex = 0;
	float m_PlayerBannerT = 0f;
	float m_EnemyBannerT = 0f;

	/// <summary>
	/// Running count of one-second ticks passed to TickTackPassiveBuff; m_TickTack holds the
	/// leftover fraction of a second.
	/// </summary>
	int m_UpdateCount = 0;
	float m_TickTack = 0f;

	static public BuffController instance { get; private set; }

	void Awake()
	{
		instance = this;
	}

	public void SkillUse(int mst_skill_id, bool isEnemy)
	{
		List<int> list = isEnemy ? m_NormalSkillUseHistoryEnemy : m_NormalSkillUseHistoryPlayer;

		// BinarySearch returns the bitwise complement of the insertion point when the id is
		// absent, so inserting at ~index keeps the order. For example, {2,5} with id 3 gives -2,
		// and ~(-2) = 1 yields {2,3,5}; an id already present is left alone.
		int index = list.BinarySearch(mst_skill_id);
		if (index < 0)
		{
			list.Insert(~index, mst_skill_id);
		}
	}

	public bool CheckSkillUse(int mst_skill_id, bool isEnemy)
	{
		List<int> list = isEnemy ? m_NormalSkillUseHistoryEnemy : m_NormalSkillUseHistoryPlayer;

		int index = list.BinarySearch(mst_skill_id);
		return 0 <= index;
	}

	void CastBuffToUnit(PassiveSkillBuffData psbd, UnitController uc)
	{
		// A skill whose tagEffect1 is None applies to any unit; otherwise the unit must carry that
		// tag. Each accepted unit is appended to affected so the buff can be detached later.
		if (psbd.skill.tagEffect1 == UnitTag.None || Array.Exists(uc.tags, t => t == psbd.skill.tagEffect1))
		{
			uc.AttachPassiveSkillBuff(psbd);
			psbd.affected.Add(uc);
		}
	}

	void CastBuffToUnitList(PassiveSkillBuffData psbd, IEnumerable<UnitController> units, Transform boTr)
	{
		// Picks which units receive the buff. boTr is used only by Base, which targets the
		// BreakableObject on that transform instead of any unit.
		switch (psbd.skill.passiveSkillFilter)
		{
		case PassiveSkillFilter.All:
			foreach (var unit in units)
			{
				CastBuffToUnit(psbd, unit);
			}
			break;
		case PassiveSkillFilter.Base:
			if (boTr != null)
			{
				var bo = boTr.GetComponent<BreakableObject>();
				if (bo != null)
				{
					bo.AttachPassiveSkillBuff(psbd);
					psbd.affected.Add(bo);
				}
			}
			break;
		case PassiveSkillFilter.Plain:
			foreach (var unit in units)
			{
				// A positive filterCutoff is a minimum and a negative one a maximum of its
				// absolute value. Cutoff 3 accepts basePlain >= 3, cutoff -3 accepts basePlain <=
				// 3, and cutoff 0 accepts nobody. The same test repeats for each terrain case
				// below.
				if ((0 < psbd.skill.filterCutoff && psbd.skill.filterCutoff <= unit.basePlain) ||
					(psbd.skill.filterCutoff < 0 && unit.basePlain <= -psbd.skill.filterCutoff))
				{
					CastBuffToUnit(psbd, unit);
				}
			}
			break;
			
		case PassiveSkillFilter.Wasteland:
			foreach (var unit in units)
			{
				if ((0 < psbd.skill.filterCutoff && psbd.skill.filterCutoff <= unit.baseWasteland) ||
					(psbd.skill.filterCutoff < 0 && unit.baseWasteland <= -psbd.skill.filterCutoff))
				{
					CastBuffToUnit(psbd, unit);
				}
			}
			break;
		case PassiveSkillFilter.Desert:
			foreach (var unit in units)
			{
				if ((0 < psbd.skill.filterCutoff && psbd.skill.filterCutoff <= unit.baseDesert) ||
					(psbd.skill.filterCutoff < 0 && unit.baseDesert <= -psbd.skill.filterCutoff))
				{
					CastBuffToUnit(psbd, unit);
				}
			}
			break;
		case PassiveSkillFilter.Water:
			foreach (var unit in units)
			{
				if ((0 < psbd.skill.filterCutoff && psbd.skill.filterCutoff <= unit.baseWater) ||
					(psbd.skill.filterCutoff < 0 && unit.baseWater <= -psbd.skill.filterCutoff))
				{
					CastBuffToUnit(psbd, unit);
				}
			}
			break;
		case PassiveSkillFilter.Bush:
			foreach (var unit in units)
			{
				if ((0 < psbd.skill.filterCutoff && psbd.skill.filterCutoff <= unit.baseBush) ||
					(psbd.skill.filterCutoff < 0 && unit.baseBush <= -psbd.skill.filterCutoff))
				{
					CastBuffToUnit(psbd, unit);
				}
			}
			break;
		case PassiveSkillFilter.Air:
			foreach (var unit in units)
			{
				if ((0 < psbd.skill.filterCutoff && psbd.skill.filterCutoff <= unit.baseAir) ||
					(psbd.skill.filterCutoff < 0 && unit.baseAir <= -psbd.skill.filterCutoff))
				{
					CastBuffToUnit(psbd, unit);
				}
			}
			break;
		default:
			foreach (var unit in units)
			{
				// Any other filter value maps to a weapon type by offset: filter value 16 matches
				// weaponType 1, 17 matches 2, and so on. weaponType 0 never matches.
				if (0 < (int)unit.mstUnit.weaponType && (int)unit.mstUnit.weaponType - 1 == (int)psbd.skill.passiveSkillFilter - 16)
				{
					CastBuffToUnit(psbd, unit);
				}
			}
			break;
		}
	}

	void CastBuff(PassiveSkillBuffData psbd)
	{
		// All casts on both unit lists, each paired with the destination transform that a Base
		// filter would use.
		if (psbd.skill.passiveSkillTarget == PassiveSkillTarget.All)
		{
			CastBuffToUnitList(psbd, GameController.instance.GetUnits(true), Map.instance.enemyDestination);
			CastBuffToUnitList(psbd, GameController.instance.GetUnits(false), Map.instance.playerDestinationForLineDefense);
		}
		else if (psbd.skill.passiveSkillTarget == PassiveSkillTarget.Myself)
		{
			// A dead caster gets nothing; this check exists only for Myself.
			if (!psbd.caster.isDead)
			{
				m_CasterList.Clear();
				m_CasterList.Add(psbd.caster);
				CastBuffToUnitList(psbd, m_CasterList, null);
			}
		}
		else
		{
			// Friends targets the caster's own side and any other target value targets the
			// opposite side; the unit list and destination are then chosen from isTargetEnemy.
			bool isTargetEnemy = false;
			if (psbd.skill.passiveSkillTarget == PassiveSkillTarget.Friends)
			{
				isTargetEnemy = psbd.caster.isEnemy;
			}
			else
			{
				isTargetEnemy = !psbd.caster.isEnemy;
			}

			CastBuffToUnitList(psbd, GameController.instance.GetUnits(!isTargetEnemy), isTargetEnemy ? Map.instance.playerDestinationForLineDefense : Map.instance.enemyDestination);
		}
	}

	/// <summary>
	/// Builds buffs for every unit in both lists, then casts all unit buffs before all field buffs.
	/// Calling it twice would add a second copy of each buff.
	/// </summary>
	public void Init()
	{
		foreach (var unit in GameController.instance.GetUnits(true))
		{
			if (unit.entryUnit.enablePassiveSkill == null)
				continue;

			foreach (var passiveSkillId in unit.entryUnit.enablePassiveSkill)
			{
				var skill = MstPassiveSkill.instance.Search(passiveSkillId);
				if (skill != null)
				{
					PassiveSkillBuffData psbd = new PassiveSkillBuffData();
					psbd.skill = skill;
					psbd.caster = unit;
					psbd.lifetime = skill.effectiveTime;

					if (skill.unitSkill)
					{
						m_UnitBuff.Add(psbd);
					}
					else
					{
						m_FieldBuff.Add(psbd);
					}
					
					// The banner side comes from isEnemy, not from which list the unit was taken
					// from.
					if(unit.isEnemy)
					{
						m_EnemyBanner.Add(psbd);
					}
					else
					{
						m_PlayerBanner.Add(psbd);
					}
				}
			}
		}

		foreach (var unit in GameController.instance.GetUnits(false))
		{
			if (unit.entryUnit.enablePassiveSkill == null)
				continue;

			foreach (var passiveSkillId in unit.entryUnit.enablePassiveSkill)
			{
				var skill = MstPassiveSkill.instance.Search(passiveSkillId);
				if (skill != null)
				{
					PassiveSkillBuffData psbd = new PassiveSkillBuffData();
					psbd.skill = skill;
					psbd.caster = unit;
					psbd.lifetime = skill.effectiveTime;

					if (skill.unitSkill)
					{
						m_UnitBuff.Add(psbd);
					}
					else
					{
						m_FieldBuff.Add(psbd);
					}
					
					if(unit.isEnemy)
					{
						m_EnemyBanner.Add(psbd);
					}
					else
					{
						m_PlayerBanner.Add(psbd);
					}
				}
			}
		}

		foreach (var psbd in m_UnitBuff)
		{
			CastBuff(psbd);
		}

		foreach (var psbd in m_FieldBuff)
		{
			CastBuff(psbd);
		}
	}

	/// <summary>
	/// Builds buffs the same way as Init for one newly entered unit, but casts each one at once.
	/// Only units present now receive it, and buffs that already exist are not cast onto this unit.
	/// </summary>
	public void OnEntry(UnitController uc)
	{
		if (uc.entryUnit.enablePassiveSkill == null)
			 return;

		foreach (var passiveSkillId in uc.entryUnit.enablePassiveSkill)
		{
			var skill = MstPassiveSkill.instance.Search(passiveSkillId);
			if (skill != null)
			{
				PassiveSkillBuffData psbd = new PassiveSkillBuffData();
				psbd.skill = skill;
				psbd.caster = uc;
				psbd.lifetime = skill.effectiveTime;

				if (skill.unitSkill)
				{
					m_UnitBuff.Add(psbd);
				}
				else
				{
					m_FieldBuff.Add(psbd);
				}				

				if(uc.isEnemy)
				{
					m_EnemyBanner.Add(psbd);
				}
				else
				{
					m_PlayerBanner.Add(psbd);
				}

				CastBuff(psbd);
			}
		}
	}

	/// <summary>
	/// da may not be a UnitController, in which case uc is null.
	/// </summary>
	public void OnRetire(IDamageable da)
	{
		UnitController uc = da as UnitController;

		// castのUnitが撤退したらcasteに対する効果を削除
		for (int j = m_UnitBuff.Count - 1; 0 <= j; --j)
		{
			// Iterating backwards lets RemoveAt(j) drop a buff without skipping the next one.
			// Field buffs cast by the retiring unit are not removed here.
			var psbd = m_UnitBuff[j];
			if (psbd.caster == uc)
			{
				for (int i = 0; i < psbd.affected.Count; ++i)
				{
					psbd.affected[i].DetachPassiveSkillBuff(psbd);
				}

				m_UnitBuff.RemoveAt(j);
			}
		}

		// targetが撤退したらtargetの効果を削除
		for (int j = m_UnitBuff.Count - 1; 0 <= j; --j)
		{
			// The caster's own unit buffs are already gone, so only the remaining buffs are
			// scanned for da as a target.
			var psbd = m_UnitBuff[j];
			for (int i = psbd.affected.Count - 1; 0 <= i; --i)
			{
				if (psbd.affected[i] == da)
				{
					psbd.affected[i].DetachPassiveSkillBuff(psbd);
					psbd.affected.RemoveAt(i);
				}
			}
		}
		for (int j = m_FieldBuff.Count - 1; 0 <= j; --j)
		{
			var psbd = m_FieldBuff[j];
			for (int i = psbd.affected.Count - 1; 0 <= i; --i)
			{
				if (psbd.affected[i] == da)
				{
					psbd.affected[i].DetachPassiveSkillBuff(psbd);
					psbd.affected.RemoveAt(i);
				}
			}
		}
	}

	void Update()
	{
		// Capping the step at one second keeps a long frame from expiring buffs or firing many
		// ticks at once. Nothing below runs unless the game is InGame with no movie playing, so
		// all timers pause otherwise.
		float deltaTime = Mathf.Min(Time.deltaTime, 1f);

		if (GameController.instance == null || 
			GameController.instance.state != GameController.State.InGame || 
			StageMovieController.instance.Playing || SkillMovieController.instance.Playing)
			return;

		{
			// The banner timers grow by 4 per second, so a banner appears every 0.25 s while the
			// queue has entries. The timer keeps growing while the queue is empty, so the first
			// banner of a new batch appears immediately.
			m_PlayerBannerT += deltaTime * (1f/0.25f);
			m_EnemyBannerT += deltaTime * (1f/0.25f);

			if (0 < m_PlayerBanner.Count)
			{
				if(1f <= m_PlayerBannerT)
				{
					m_PlayerBannerT = 0f;
					var bannerObj = Instantiate(m_PlayerBuffPopup);
					bannerObj.transform.parent = frontPanel;
					var banner = bannerObj.GetComponent<PassiveSkillBanner>();
					banner.Init(m_PlayerBannerIndex, m_PlayerBanner[0]);
					
					m_PlayerBanner.RemoveAt(0);
					m_PlayerBannerIndex = (m_PlayerBannerIndex + 1) % 10 ;
				}
			}
			else
			{
				// With an empty queue the timer reaches 10 after 2.5 s, and the slot numbering
				// restarts at 0.
				if(10f <= m_PlayerBannerT)
				{
					m_PlayerBannerIndex = 0;
				}
			}
			if (0 < m_EnemyBanner.Count)
			{
				if(1f <= m_EnemyBannerT)
				{
					m_EnemyBannerT = 0f;
					var bannerObj = Instantiate(m_EnemyBuffPopup);
					bannerObj.transform.parent = frontPanel;
					var banner = bannerObj.GetComponent<PassiveSkillBanner>();
					banner.Init(m_EnemyBannerIndex, m_EnemyBanner[0]);
					
					m_EnemyBanner.RemoveAt(0);
					m_EnemyBannerIndex = (m_EnemyBannerIndex + 1) % 10 ;
				}
			}
			else
			{
				if(10f <= m_EnemyBannerT)
				{
					m_EnemyBannerIndex = 0;
				}
			}
		}
		
		for (int i = m_UnitBuff.Count - 1; 0 <= i; --i)
		{
			var psbd = m_UnitBuff[i];
			// A lifetime of zero or less means the buff never expires. Once the countdown crosses
			// zero, the buff is detached from every affected target and dropped.
			if (0 < psbd.lifetime)
			{
				psbd.lifetime -= deltaTime;
				if (psbd.lifetime <= 0f)
				{
					for (int j = 0; j < psbd.affected.Count; ++j)
					{
						psbd.affected[j].DetachPassiveSkillBuff(psbd);
					}
					m_UnitBuff.RemoveAt(i);
				}
			}
		}

		for (int i = m_FieldBuff.Count - 1; 0 <= i; --i)
		{
			var psbd = m_FieldBuff[i];
			if (0 < psbd.lifetime)
			{
				psbd.lifetime -= deltaTime;
				if (psbd.lifetime <= 0f)
				{
					for (int j = 0; j < psbd.affected.Count; ++j)
					{
						psbd.affected[j].DetachPassiveSkillBuff(psbd);
					}
					m_FieldBuff.RemoveAt(i);
				}
			}
		}

		m_TickTack += deltaTime;

		// m_TickTack is below 1 after the subtraction and deltaTime is capped at 1, so c is 0 or
		// 1. For example, 0.8 plus 0.4 gives c = 1 with 0.2 carried over.
		int c = Mathf.FloorToInt(m_TickTack);
		m_TickTack -= c;

		for (int i = 0; i < c; ++i)
		{
			m_UpdateCount += 1;
			int count = m_UpdateCount;

			for (int j = 0; j < m_UnitBuff.Count; ++j)
			{
				var psbd = m_UnitBuff[j];
				// Only Heal and Poison buffs are ticked; other types are skipped.
				if( psbd.skill.passiveSkillType == PassiveSkillType.Heal || 
					psbd.skill.passiveSkillType == PassiveSkillType.Poison)
				{
					for (int k = 0; k < psbd.affected.Count; ++k)
					{
						psbd.affected[k].TickTackPassiveBuff(psbd, count);
					}
				}
			}

			for (int j = 0; j < m_FieldBuff.Count; ++j)
			{
				var psbd = m_FieldBuff[j];
				if( psbd.skill.passiveSkillType == PassiveSkillType.Heal || 
					psbd.skill.passiveSkillType == PassiveSkillType.Poison)
				{
					for (int k = 0; k < psbd.affected.Count; ++k)
					{
						psbd.affected[k].TickTackPassiveBuff(psbd, count);
					}
				}			
			}			
		}
	}
}
