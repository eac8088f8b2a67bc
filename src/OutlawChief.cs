/*
 * Sets up the outlaw leader as a front-row human melee enemy with four abilities, Mark And Cleave,
 * Stagger, Leaping Strike and No Quarter, each built around this instance. Mark And Cleave is
 * looked up by its id to answer attacks of opportunity, so that ability's IdName must match the
 * string. The constructor fixes stats and sounds; Init names it and sets starting HP.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Outlaw leader: leaps onto distant targets, staggers and cleaves those next to it, and
/// can steel itself with No Quarter.
/// </summary>
public class OutlawChief : BaseEnemy
{
	public OutlawChief()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.SLASHING;
		// Tagged HUMAN so bounties on human enemies count its kill through
		// PartyManager.EnemyKilled.
		GroupClassifications.Add(EnemyGroupClassification.HUMAN);
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		mSkills.Add(new AbilityChiefMarkAndCleave(this));
		mSkills.Add(new AbilityChiefStagger(this));
		mSkills.Add(new AbilityChiefLeapingStrike(this));
		mSkills.Add(new AbilityChiefNoQuarter(this));
		// Also used for attacks of opportunity; Find returns null if it is absent.
		AttackOfOpportunitySkill = mSkills.Find(f => f.IdName == "Mark And Cleave");

		ClassName = "OutlawChief";
		ClassDescription = "<elementdark></elementdark>Human";
		PreferredCol = CombatPositionCol.FRONT;
		BlockDodgeSoundEffect = FModEvents.DodgeSound;
		DeathCry = FModEvents.OutlawDeath;
	}

	public override FModEvents BasicWeaponSfx
	{
		get
		{
			// The only enemy here whose basic weapon sound is HitByAxe rather than GenericSwing or
			// ArrowReleased.
			return FModEvents.HitByAxe;
		}
	}

	public override void Init()
	{
		base.Init();
		CharacterInfo.FirstName = "Outlaw Chief";
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}
}
