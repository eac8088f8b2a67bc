/*
 * Sets up a human outlaw archer that fights from the back row with one skill, a mid-damage Longbow
 * Shot built from AbilityArrowShot. The constructor sets its ranged type, piercing damage,
 * level-up table and sounds, and Init names it and sets its starting HP after the base setup.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Outlaw archer that shoots from the back row.
/// </summary>
public class OutlawMarksman : BaseEnemy
{
	public OutlawMarksman()
	{
		mIsGoodGuy = false;
		Type = EnemyType.RANGED;
		CanBleed = true;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.PIERCING;
		GroupClassifications.Add(EnemyGroupClassification.HUMAN);
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		// Unlike the melee outlaws, no skill is assigned to AttackOfOpportunitySkill here, so it
		// keeps whatever the base class holds.
		mSkills.Add(new AbilityArrowShot("Longbow Shot", WeaponDamageAmount.MID, this));

		ClassName = "OutlawMarksman";
		ClassDescription = "<elementdark></elementdark>Human";
		PreferredCol = CombatPositionCol.BACK;
		BlockDodgeSoundEffect = FModEvents.DodgeSound;
		DeathCry = FModEvents.OutlawDeath;
	}

	public override FModEvents BasicWeaponSfx
	{
		get
		{
			// Its basic weapon sound is the arrow release, matching its ranged role.
			return FModEvents.ArrowReleased;
		}
	}

	public override void Init()
	{
		base.Init();
		CharacterInfo.FirstName = "Outlaw Marksman";
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}
}
