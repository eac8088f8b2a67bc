/*
 * Builds the Risen General enemy. The constructor sets its side, its melee role, its slashing
 * damage type, its stat growth lists and its two skills. Init, a separate call, names it and sets
 * its starting HP from CalculateBaseHp.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Risen commander: strikes with its blade and strikes Terror into one target within two
/// cells.
/// </summary>
public class RisenGeneral : BaseEnemy
{
	public RisenGeneral()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = false;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.SLASHING;
		DataSubCategory = "Risen/";
		// Each stat gets a 13-entry list of 0s and 1s; STR's entries add up to 9 and DEX's to 5.
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		// The lookup below searches for the IdName "GravewroughtBlade", the same text as this
		// first argument; changing only one of them can leave AttackOfOpportunitySkill null.
		WeaponAttack blade = new WeaponAttack("GravewroughtBlade", this);
		blade.InitWeaponAttack(DamageType.SLASHING, CharacterEnums.CharacterStats.STR, "Gravewrought Blade", string.Empty, WeaponDamageAmount.MID, 1f, FModEvents.Count);
		mSkills.Add(blade);
		mSkills.Add(new AbilityRisenGeneralTerror(this));
		// Also used for attacks of opportunity; Find returns null if it is absent.
		AttackOfOpportunitySkill = mSkills.Find(f => f.IdName == "GravewroughtBlade");

		ClassName = "RisenGeneral";
		ClassDescription = "<elementdark>Dark</elementdark> Undead";
		// FRONT goes with the MELEE type set above, as BACK goes with RANGED for the Scourge.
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
		// base.Init runs first, so the name and starting HP below are written after anything it
		// sets.
		base.Init();
		CharacterInfo.FirstName = "Risen General";
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}
}
