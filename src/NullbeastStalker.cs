/*
 * Sets up a melee Nullbeast that fights at the front with a single slashing attack, Rend, which
 * scales from dexterity and also serves as its attack of opportunity. The constructor fixes its
 * combat traits and level-up table, and Init, after the base setup, names it and sets its starting
 * HP from CalculateBaseHp.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Nullbeast that stalks and rends a single target.
/// </summary>
public class NullbeastStalker : BaseEnemy
{
	public NullbeastStalker()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.SLASHING;
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		WeaponAttack rend = new WeaponAttack("Rend", this);
		// Unlike the strength-based Null Tear of NullbeastPrime, Rend takes DEX as its scaling
		// stat.
		rend.InitWeaponAttack(DamageType.SLASHING, CharacterEnums.CharacterStats.DEX, "Rend", string.Empty, WeaponDamageAmount.MID, 1f, FModEvents.Count);
		mSkills.Add(rend);
		// Also used for attacks of opportunity; Find returns null if it is absent.
		AttackOfOpportunitySkill = mSkills.Find(f => f.IdName == "Rend");

		ClassName = "NullbeastStalker";
		ClassDescription = "<elementdark></elementdark>Nullbeast";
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
		CharacterInfo.FirstName = "Nullbeast Stalker";
		// Placed after base.Init so the base setup runs first and this HP value is the last Init
		// writes.
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}
}
