/*
 * Holds one passive-skill effect: its data row, the caster, a lifetime value and a list of the
 * targets it has affected.
 */
using UnityEngine;
using System.Collections.Generic;

public class PassiveSkillBuffData
{
	public MstPassiveSkill.Param skill;
	public UnitController caster;
	public float lifetime;
	public List<IDamageable> affected = new List<IDamageable>();
}
