/*
 * Builds a hostile beast melee enemy with one mid-damage slashing pounce. The constructor sets its
 * traits, growth lists and skill, and Init, run afterwards, names the unit and gives it starting
 * HP.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grown brightmane that pounces on its prey.
/// </summary>
public class BrightmaneHunter : BaseEnemy
{
	public BrightmaneHunter()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.SLASHING;
		// These six lists match the cub's and the king's value for value. Only the attack
		// strength, and for the king some extra flags, separate the three brightmanes.
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		// The id "Pounce" is what the attack-of-opportunity lookup matches on.
		WeaponAttack pounce = new WeaponAttack("Pounce", this);
		// The final FModEvents.Count argument is the same one the cub and the bounty hunter pass,
		// unlike the king's HeavyImpact call.
		pounce.InitWeaponAttack(DamageType.SLASHING, CharacterEnums.CharacterStats.STR, "Pounce", string.Empty, WeaponDamageAmount.MID, 1f, FModEvents.Count);
		mSkills.Add(pounce);
		// Also used for attacks of opportunity; Find returns null if it is absent.
		AttackOfOpportunitySkill = mSkills.Find(f => f.IdName == "Pounce");

		ClassName = "BrightmaneHunter";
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
		// Assigned after base.Init, so neither the name nor the HP starting value is left to
		// base.Init.
		CharacterInfo.FirstName = "Brightmane Hunter";
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}
}
