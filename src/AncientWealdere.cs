/*
 * Defines a melee beast enemy that fights with a Gore attack and carries the HealingSpores
 * passive. BaseEnemy ticks that passive at the start of each of this enemy's turns. The class also
 * resists knockback and sets its resists, vulnerabilities and immunities through the three
 * _GetClass overrides. Init, after the base call, sets its display name and its starting HP from
 * CalculateBaseHp.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Oldest forest beast: heals itself and its neighbours with spores and gores with its
/// antlers.
/// </summary>
public class AncientWealdere : BaseEnemy
{
	public AncientWealdere()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		// BaseEnemy ticks this passive each turn. When its TurnCount reaches its TurnLimit, it
		// heals this enemy and every living enemy within one cell by max HP / 20, at least 1. For
		// example, 300 max HP heals 15.
		Passives.Add(new CharacterPassiveDetails(CharacterPassiveEnum.HealingSpores, 0, 0));
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.EARTH;
		ResistKnockback = true;
		DataSubCategory = "Beasts/";
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		WeaponAttack gore = new WeaponAttack("Gore", this);
		// Earth damage matches MainDamageType and uses the HIGH weapon damage amount, scaled by
		// STR.
		gore.InitWeaponAttack(DamageType.EARTH, CharacterEnums.CharacterStats.STR, "Gore", string.Empty, WeaponDamageAmount.HIGH, 1f, FModEvents.Count);
		mSkills.Add(gore);
		// Also used for attacks of opportunity; Find returns null if it is absent.
		AttackOfOpportunitySkill = mSkills.Find(f => f.IdName == "Gore");

		ClassName = "AncientWealdere";
		ClassDescription = "<elementdark></elementdark>Wealdere";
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
		CharacterInfo.FirstName = "Ancient Wealdere";
		// HP's starting value is set after base.Init() and is recomputed from CalculateBaseHp on
		// every Init.
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}

	protected override List<ResistType> _GetClassResists()
	{
		// A new list is built on each call, so a caller that changes it does not change later
		// results.
		var res = new List<ResistType> { ResistType.EARTH, ResistType.HOLY, ResistType.CRUSHING };
		return res;
	}

	protected override List<ResistType> _GetClassVulnerabilities()
	{
		// Fire and Dark are listed as vulnerabilities, while Earth, Holy and Crushing above are
		// resists.
		var res = new List<ResistType> { ResistType.FIRE, ResistType.DARK };
		return res;
	}

	protected override List<ResistType> _GetClassImmunities()
	{
		var res = new List<ResistType> { ResistType.BLEED };
		return res;
	}
}
