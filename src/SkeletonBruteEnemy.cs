/*
 * Builds the Skeleton Brute enemy: a front-row melee skeleton that deals crushing damage with a
 * Bone Club and resists knockback, using the shared skeleton stat growth lists. Init names it and
 * sets its starting HP.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Heavy undead melee enemy with a crushing club.
/// </summary>
public class SkeletonBruteEnemy : BaseEnemy
{
	public SkeletonBruteEnemy()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = false;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.CRUSHING;
		// Unlike the other skeletons, it sets ResistKnockback.
		ResistKnockback = true;
		GroupClassifications.Add(EnemyGroupClassification.SKELETON);
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		// The lookup below searches for the IdName "BoneClub", the same text as this id; renaming
		// only one of them can leave AttackOfOpportunitySkill null.
		WeaponAttack club = new WeaponAttack("BoneClub", this);
		// Uses the longer argument form with HeavyImpact as the sound, then an empty string, 1,
		// "Attack0" and two nulls, where the Skeleton's blade passes seven arguments; damage is
		// MID_HIGH.
		club.InitWeaponAttack(DamageType.CRUSHING, CharacterEnums.CharacterStats.STR, "Bone Club", string.Empty, WeaponDamageAmount.MID_HIGH, 1f, FModEvents.HeavyImpact, string.Empty, 1, "Attack0", null, null);
		mSkills.Add(club);
		// Also used for attacks of opportunity; Find returns null if it is absent.
		AttackOfOpportunitySkill = mSkills.Find(f => f.IdName == "BoneClub");

		ClassName = "SkeletonBrute";
		ClassDescription = "<elementdark>Dark</elementdark> Undead";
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
		CharacterInfo.FirstName = "Skeleton Brute";
		// Starting HP comes from CalculateBaseHp, computed after base.Init has run.
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}
}
