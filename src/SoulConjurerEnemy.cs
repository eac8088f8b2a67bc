using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Caster that reaves souls from its targets, storing a fragment each time, and spends a
/// fragment to raise a skeleton.
/// </summary>
public class SoulConjurerEnemy : SoulFragmentUser
{
	public SoulConjurerEnemy()
	{
		mIsGoodGuy = false;
		Type = EnemyType.RANGED;
		CanBleed = true;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.DARK;
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		mSkills.Add(new AbilitySoulConjurerAbsorb(this, 3));
		mSkills.Add(new AbilitySummonSkeleton(this, new EnemyIds[] { EnemyIds.Skeleton, EnemyIds.SkeletonArcher }, 1, OnRaisedTheDead));
		NumAllowedSummons = 2;

		ClassName = "SoulConjurer";
		ClassDescription = "<elementdark></elementdark>Human";
		PreferredCol = CombatPositionCol.BACK;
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
		CharacterInfo.FirstName = "Soul Conjurer";
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}

	/// <summary>
	/// Raising the dead costs one soul fragment, which Soul Reave gains, so it is only wanted while
	/// fragments are stored and summons are allowed.
	/// </summary>
	public override List<AiCombatDesire> DoCombatAi()
	{
		List<AiCombatDesire> ai = new List<AiCombatDesire>();
		if (NumFragments > 0 && CanWeSummonUnits)
		{
			ai.Add(new AiCombatDesire(AiCombatDesireType.SummonUnit, SkillsByName.GetValue("Raise the Dead"), 1f));
		}
		ai.Add(new AiCombatDesire(AiCombatDesireType.SpellAttack, SkillsByName.GetValue("Soul Reave"), 1f));
		return ai;
	}

	private void OnRaisedTheDead()
	{
		UseFragment(1);
	}
}
