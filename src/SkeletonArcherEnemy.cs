/*
 * Builds the Skeleton Archer enemy: ranged and piercing, tagged with the SKELETON group and
 * growing its stats by the same lists as the other skeletons. It shoots Bone Arrow, and Init names
 * it and sets its starting HP.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Undead archer that shoots from the back row.
/// </summary>
public class SkeletonArcherEnemy : BaseEnemy
{
	public SkeletonArcherEnemy()
	{
		mIsGoodGuy = false;
		Type = EnemyType.RANGED;
		CanBleed = false;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.PIERCING;
		// SkeletonEnemy and SkeletonBruteEnemy share the SKELETON classification, while the Risen
		// enemies set a "Risen/" DataSubCategory instead.
		GroupClassifications.Add(EnemyGroupClassification.SKELETON);
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		// The arrow shot is named "Bone Arrow" and deals MID_LOW damage; no attack-of-opportunity
		// skill is set for this enemy.
		mSkills.Add(new AbilityArrowShot("Bone Arrow", WeaponDamageAmount.MID_LOW, this));

		ClassName = "SkeletonArcher";
		ClassDescription = "<elementdark>Dark</elementdark> Undead";
		PreferredCol = CombatPositionCol.BACK;
		BlockDodgeSoundEffect = FModEvents.DodgeSound;
		DeathCry = FModEvents.OutlawDeath;
	}

	public override FModEvents BasicWeaponSfx
	{
		get
		{
			// Returns the arrow-release sound rather than the GenericSwing that the melee
			// skeletons return.
			return FModEvents.ArrowReleased;
		}
	}

	public override void Init()
	{
		base.Init();
		CharacterInfo.FirstName = "Skeleton Archer";
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}
}
