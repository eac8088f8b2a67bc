/*
 * Builds a demon enemy that fights in the front column with dark damage. The constructor sets its
 * per-level core stat gains and gives it a single charisma-based weapon attack, which is also its
 * attack of opportunity. Init then names the character and sets its starting HP from its stats.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Demon that lashes at its targets with dark magic.
/// </summary>
public class Temptress : BaseEnemy
{
	public Temptress()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.DARK;
		// Each stat gets a list of 13 values, each 0 or 1. STR's list has a 1 in 9 of its 13
		// places. The lists match UndeadEnemy's, so the two grow alike.
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		WeaponAttack lash = new WeaponAttack("ShadowLash", this);
		// The lash scales off CHA and deals dark damage, in line with MainDamageType being DARK.
		lash.InitWeaponAttack(DamageType.DARK, CharacterEnums.CharacterStats.CHA, "Shadow Lash", string.Empty, WeaponDamageAmount.MID, 1f, FModEvents.Count);
		mSkills.Add(lash);
		// Also used for attacks of opportunity; Find returns null if it is absent.
		AttackOfOpportunitySkill = mSkills.Find(f => f.IdName == "ShadowLash");

		ClassName = "Temptress";
		ClassDescription = "<elementdark></elementdark>Demon";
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
		CharacterInfo.FirstName = "Temptress";
		// This runs after base.Init, so CalculateBaseHp works from the stats as Init leaves them
		// and not from constructor defaults.
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}
}
