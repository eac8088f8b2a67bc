/*
 * Builds a hostile forest-beast melee enemy that deals earth damage. The constructor adds the
 * HealingSpores passive, growth lists and one earth weapon attack, and Init names it and sets
 * starting HP. Three overrides give the class its own resist, vulnerability and immunity lists.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Forest beast that charges with its antlers; its spores heal itself and its neighbours.
/// </summary>
public class BuckWealdere : BaseEnemy
{
	public BuckWealdere()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		// This is the only enemy class here that adds a passive, and the only one that sets a
		// DataSubCategory or overrides the resist lists.
		Passives.Add(new CharacterPassiveDetails(CharacterPassiveEnum.HealingSpores, 0, 0));
		RemoveFromTurnOrderOnDeath = false;
		// MainDamageType EARTH matches the damage type of AntlerCharge below, and EARTH also
		// appears in its own resist list.
		MainDamageType = ResistType.EARTH;
		ResistKnockback = true;
		DataSubCategory = "Beasts/";
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		WeaponAttack charge = new WeaponAttack("AntlerCharge", this);
		// MID_HIGH places this attack between the MID and HIGH amounts the brightmane attacks use.
		charge.InitWeaponAttack(DamageType.EARTH, CharacterEnums.CharacterStats.STR, "Antler Charge", string.Empty, WeaponDamageAmount.MID_HIGH, 1f, FModEvents.Count);
		mSkills.Add(charge);
		// Also used for attacks of opportunity; Find returns null if it is absent.
		AttackOfOpportunitySkill = mSkills.Find(f => f.IdName == "AntlerCharge");

		ClassName = "BuckWealdere";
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
		// The shown name "Wealdere Buck" differs in word order from ClassName, which stays
		// "BuckWealdere".
		CharacterInfo.FirstName = "Wealdere Buck";
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}

	/// <summary>
	/// A new list is built on every call, so a caller that changes the returned list does not
	/// affect later results.
	/// </summary>
	protected override List<ResistType> _GetClassResists()
	{
		var res = new List<ResistType> { ResistType.EARTH, ResistType.HOLY, ResistType.CRUSHING };
		return res;
	}

	protected override List<ResistType> _GetClassVulnerabilities()
	{
		var res = new List<ResistType> { ResistType.FIRE, ResistType.DARK };
		return res;
	}

	protected override List<ResistType> _GetClassImmunities()
	{
		// Immunities are kept as a third list, apart from resists and vulnerabilities.
		var res = new List<ResistType> { ResistType.BLEED };
		return res;
	}
}
