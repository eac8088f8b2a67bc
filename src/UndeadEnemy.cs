/*
 * Builds a plain undead enemy that fights in the front column with slashing damage. The
 * constructor sets its per-level core stat gains and gives it a single strength-based claw attack,
 * which is also its attack of opportunity. Init then names the character and sets its starting HP
 * from its stats.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plain undead melee enemy that claws at the nearest target.
/// </summary>
public class UndeadEnemy : BaseEnemy
{
	public UndeadEnemy()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		// Unlike the Temptress, this enemy cannot bleed. Its other combat flags are the same.
		CanBleed = false;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.SLASHING;
		// Each stat gets a list of 13 values, each 0 or 1. CON's list alternates 1 and 0, so it
		// has a 1 in 7 of its 13 places.
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		WeaponAttack claw = new WeaponAttack("RottingClaw", this);
		// The claw scales off STR and deals slashing damage, in line with MainDamageType being
		// SLASHING.
		claw.InitWeaponAttack(DamageType.SLASHING, CharacterEnums.CharacterStats.STR, "Rotting Claw", string.Empty, WeaponDamageAmount.MID, 1f, FModEvents.Count);
		mSkills.Add(claw);
		// Also used for attacks of opportunity; Find returns null if it is absent.
		AttackOfOpportunitySkill = mSkills.Find(f => f.IdName == "RottingClaw");

		ClassName = "Undead";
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
		CharacterInfo.FirstName = "Undead";
		// This runs after base.Init, so CalculateBaseHp works from the stats as Init leaves them
		// and not from constructor defaults.
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}
}
