/*
 * Builds the plain Skeleton enemy: front-row melee, slashing, in the SKELETON group, with the
 * shared stat growth lists. Its one Rusty Blade also serves for attacks of opportunity, and Init
 * names it and sets its starting HP.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plain undead melee enemy with a single rusty blade.
/// </summary>
public class SkeletonEnemy : BaseEnemy
{
	public SkeletonEnemy()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = false;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.SLASHING;
		GroupClassifications.Add(EnemyGroupClassification.SKELETON);
		// Each of the six stat lists has 13 entries of 0 or 1; CON's entries alternate and add up
		// to 7.
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		// The lookup below searches for the IdName "RustyBlade", the same text as this id;
		// renaming only one of them can leave AttackOfOpportunitySkill null.
		WeaponAttack blade = new WeaponAttack("RustyBlade", this);
		// Takes the same seven-argument form as the Risen General's blade, but at MID_LOW damage
		// instead of MID.
		blade.InitWeaponAttack(DamageType.SLASHING, CharacterEnums.CharacterStats.STR, "Rusty Blade", string.Empty, WeaponDamageAmount.MID_LOW, 1f, FModEvents.Count);
		mSkills.Add(blade);
		// Also used for attacks of opportunity; Find returns null if it is absent.
		AttackOfOpportunitySkill = mSkills.Find(f => f.IdName == "RustyBlade");

		ClassName = "Skeleton";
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
		// base.Init runs first, and the name and starting HP below are set after it.
		base.Init();
		CharacterInfo.FirstName = "Skeleton";
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}
}
