/*
 * Builds a hostile human melee enemy in two steps. The constructor fixes its combat traits, six
 * level-up value lists and one slashing weapon attack. Init, called later, names the unit and sets
 * its starting HP.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Human melee enemy sent after the guild by a bounty.
/// </summary>
public class BountyHunterEnemy : BaseEnemy
{
	public BountyHunterEnemy()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.SLASHING;
		GroupClassifications.Add(EnemyGroupClassification.HUMAN);
		// Each of the six lists has thirteen entries, all 0 or 1. The same six lists appear in
		// every enemy class here, so changing one class's growth does not carry to the others.
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		// The id given here is the string the attack-of-opportunity lookup below searches for, so
		// the two must match exactly.
		WeaponAttack blade = new WeaponAttack("HuntersBlade", this);
		// The weapon scales off STR and deals MID slashing damage, in line with MainDamageType set
		// above.
		blade.InitWeaponAttack(DamageType.SLASHING, CharacterEnums.CharacterStats.STR, "Hunter's Blade", string.Empty, WeaponDamageAmount.MID, 1f, FModEvents.Count);
		mSkills.Add(blade);
		// Also used for attacks of opportunity; Find returns null if it is absent.
		AttackOfOpportunitySkill = mSkills.Find(f => f.IdName == "HuntersBlade");

		ClassName = "BountyHunter";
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
		CharacterInfo.FirstName = "Bounty Hunter";
		// Runs after base.Init, so this starting HP replaces any value base.Init set, and the
		// FirstName assignment above likewise has the last word on the shown name.
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}
}
