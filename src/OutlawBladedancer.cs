/*
 * Sets up a human outlaw melee enemy whose only skill, Twin Blades, is a dexterity-based slashing
 * attack that also answers attacks of opportunity. The constructor sets its traits, level-up
 * table, front-row place and sounds; Init gives it its display name and starting HP after the base
 * setup.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Outlaw melee enemy fighting with twin blades.
/// </summary>
public class OutlawBladedancer : BaseEnemy
{
	public OutlawBladedancer()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.SLASHING;
		// The HUMAN tag lets bounties on that group count this enemy when PartyManager.EnemyKilled
		// is called for it.
		GroupClassifications.Add(EnemyGroupClassification.HUMAN);
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		WeaponAttack blades = new WeaponAttack("TwinBlades", this);
		// This longer overload passes the SpinningWeapon sound where the Nullbeast attacks pass
		// FModEvents.Count, plus the extra arguments that follow.
		blades.InitWeaponAttack(DamageType.SLASHING, CharacterEnums.CharacterStats.DEX, "Twin Blades", string.Empty, WeaponDamageAmount.MID, 1f, FModEvents.SpinningWeapon, string.Empty, 1, "Attack0", null, null);
		mSkills.Add(blades);
		// Also used for attacks of opportunity; Find returns null if it is absent.
		AttackOfOpportunitySkill = mSkills.Find(f => f.IdName == "TwinBlades");

		ClassName = "OutlawBladedancer";
		ClassDescription = "<elementdark></elementdark>Human";
		PreferredCol = CombatPositionCol.FRONT;
		BlockDodgeSoundEffect = FModEvents.DodgeSound;
		DeathCry = FModEvents.OutlawDeath;
	}

	/// <summary>
	/// Basic weapon hits play GenericSwing, separate from the SpinningWeapon sound given to Twin
	/// Blades itself.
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
		CharacterInfo.FirstName = "Outlaw Bladedancer";
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}
}
