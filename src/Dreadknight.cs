/*
 * Defines an undead melee enemy that deals Dark damage and cannot bleed. The constructor sets its
 * combat traits, its per-level core stat values and two STR-based weapon attacks, the first also
 * serving for attacks of opportunity. Init then names it and sets its starting HP from the base
 * calculation.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Armoured knight whose Corrupting Touch is its first skill (the combat tutorial keeps only
/// that one) and who cleaves with a greatsword.
/// </summary>
public class Dreadknight : BaseEnemy
{
	/// <summary>
	/// All fixed traits and skills are set here; Init adds only the first name and the starting HP
	/// to what base.Init does.
	/// </summary>
	public Dreadknight()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = false;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.DARK;
		ResistKnockback = true;
		// Each of the six lists holds 13 values of 0 or 1. STR's repeats 1,1,0, so its 13 entries
		// sum to 9.
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		WeaponAttack touch = new WeaponAttack("CorruptingTouch", this);
		touch.InitWeaponAttack(DamageType.DARK, CharacterEnums.CharacterStats.STR, "Corrupting Touch", string.Empty, WeaponDamageAmount.MID, 1f, FModEvents.Count);
		mSkills.Add(touch);
		WeaponAttack cleave = new WeaponAttack("DreadCleave", this);
		cleave.InitWeaponAttack(DamageType.SLASHING, CharacterEnums.CharacterStats.STR, "Dread Cleave", string.Empty, WeaponDamageAmount.MID_HIGH, 1f, FModEvents.HeavyImpact, string.Empty, 1, "Attack0", null, null);
		mSkills.Add(cleave);
		// Also used for attacks of opportunity; Find returns null if it is absent.
		AttackOfOpportunitySkill = mSkills.Find(f => f.IdName == "CorruptingTouch");

		ClassName = "Dreadknight";
		ClassDescription = "<elementdark>Dark</elementdark> Undead";
		PreferredCol = CombatPositionCol.FRONT;
		BlockDodgeSoundEffect = FModEvents.DodgeSound;
		DeathCry = FModEvents.OutlawDeath;
	}

	/// <summary>
	/// This enemy has one fixed basic weapon sound, the generic swing, whatever skill it is using.
	/// </summary>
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
		CharacterInfo.FirstName = "Dreadknight";
		// Comes after base.Init, so this starting HP is the last value written to the HP sub stat
		// during Init.
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}
}
