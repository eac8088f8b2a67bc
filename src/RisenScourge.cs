/*
 * Builds the Risen Scourge enemy. The constructor sets its ranged role, its piercing damage type,
 * its stat growth lists and its one skill, Bone Seeker. Init names it and sets its starting HP
 * from CalculateBaseHp.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Risen thrower that hurls Bone Seekers from the back row.
/// </summary>
public class RisenScourge : BaseEnemy
{
	public RisenScourge()
	{
		mIsGoodGuy = false;
		Type = EnemyType.RANGED;
		CanBleed = false;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.PIERCING;
		DataSubCategory = "Risen/";
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		// Bone Seeker is its only skill, and unlike the Risen General no AttackOfOpportunitySkill
		// is set here.
		mSkills.Add(new AbilityRisenScourgeBoneSeeker(this));

		ClassName = "RisenScourge";
		ClassDescription = "<elementdark>Dark</elementdark> Undead";
		// The BACK row matches the RANGED type set above.
		PreferredCol = CombatPositionCol.BACK;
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
		// Called before the lines below, so the name and starting HP set there overwrite any that
		// base.Init sets.
		base.Init();
		CharacterInfo.FirstName = "Risen Scourge";
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}
}
