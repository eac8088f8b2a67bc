/*
 * Defines a melee beast enemy with a Claw weapon attack and a frost-breath ability. The
 * constructor sets its side, role, bleeding, damage type, data folder and per-level stat gains,
 * then builds its skill list. After the base call, Init sets its display name and its starting HP
 * from CalculateBaseHp.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Frost wolf: claws, and breathes frost over the cells in front of it.
/// </summary>
public class AdultHoarwulf : BaseEnemy
{
	public AdultHoarwulf()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.SLASHING;
		DataSubCategory = "Beasts/";
		// Each stat gets thirteen per-level values. STR has a 1 at nine of them, so it rises on
		// most levels, while DEX has a 1 at only five.
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		WeaponAttack claw = new WeaponAttack("Claw", this);
		// Slashing damage is scaled by STR, using the MID weapon damage amount and a multiplier of
		// 1.
		claw.InitWeaponAttack(DamageType.SLASHING, CharacterEnums.CharacterStats.STR, "Claw", string.Empty, WeaponDamageAmount.MID, 1f, FModEvents.Count);
		mSkills.Add(claw);
		// Frost breath is added after Claw, so Claw is the first entry in mSkills.
		mSkills.Add(new AbilityHoarwulfFrostBreath(this));
		// Also used for attacks of opportunity; Find returns null if it is absent.
		AttackOfOpportunitySkill = mSkills.Find(f => f.IdName == "Claw");

		ClassName = "AdultHoarwulf";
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
		CharacterInfo.FirstName = "Adult Hoarwulf";
		// This runs after base.Init(). The HP starting value is reset from CalculateBaseHp on
		// every Init.
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}
}
