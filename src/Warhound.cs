/*
 * Defines the warhound enemy. The constructor sets its side, melee role, bleeding, slashing damage
 * type, per-level stat values, its one attack, and its display and sound settings. Init then names
 * it and gives it its starting HP. The attack added to mSkills is looked up again to serve as the
 * attack of opportunity.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// War dog: a fast biting beast.
/// </summary>
public class Warhound : BaseEnemy
{
	public Warhound()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.SLASHING;
		DataSubCategory = "Beasts/";
		// Each stat gets 13 entries of 0 or 1. Summed, STR gives 9, CON and WIS 7, INT and CHA 6,
		// and DEX 5.
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		WeaponAttack bite = new WeaponAttack("Maul", this);
		// MID_LOW is the third of seven damage tiers.
		bite.InitWeaponAttack(DamageType.SLASHING, CharacterEnums.CharacterStats.STR, "Maul", string.Empty, WeaponDamageAmount.MID_LOW, 1f, FModEvents.Count);
		// This is added before the Find below runs, so the lookup can see it.
		mSkills.Add(bite);
		// Also used for attacks of opportunity; Find returns null if it is absent.
		AttackOfOpportunitySkill = mSkills.Find(f => f.IdName == "Maul");

		ClassName = "Warhound";
		ClassDescription = "<elementdark></elementdark>Beast";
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
		CharacterInfo.FirstName = "Warhound";
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}
}
