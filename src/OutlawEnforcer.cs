/*
 * Sets up a front-row human outlaw that deals crushing damage through a single ability, Repel,
 * which is also its attack of opportunity. The constructor fixes its traits, level-up table and
 * sounds; Init runs the base setup first, then names it and sets its starting HP from
 * CalculateBaseHp.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Outlaw bruiser whose Repel alternates a pushing hit and a heavy hit.
/// </summary>
public class OutlawEnforcer : BaseEnemy
{
	public OutlawEnforcer()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		RemoveFromTurnOrderOnDeath = false;
		// Its main damage type is CRUSHING, unlike the slashing or piercing of the other outlaws
		// here.
		MainDamageType = ResistType.CRUSHING;
		// Tagged HUMAN like the other outlaws, so human-group bounties count its kills.
		GroupClassifications.Add(EnemyGroupClassification.HUMAN);
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		// Repel is the only skill added, and the Find below relies on that ability's IdName being
		// "Repel".
		mSkills.Add(new AbilityEnforcerRepel(this));
		// Also used for attacks of opportunity; Find returns null if it is absent.
		AttackOfOpportunitySkill = mSkills.Find(f => f.IdName == "Repel");

		ClassName = "OutlawEnforcer";
		ClassDescription = "<elementdark></elementdark>Human";
		PreferredCol = CombatPositionCol.FRONT;
		BlockDodgeSoundEffect = FModEvents.DodgeSound;
		DeathCry = FModEvents.OutlawDeath;
	}

	public override FModEvents BasicWeaponSfx
	{
		get
		{
			return FModEvents.GenericSwing;
		}
	}

	public override void Init()
	{
		base.Init();
		CharacterInfo.FirstName = "Outlaw Enforcer";
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}
}
