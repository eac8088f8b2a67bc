using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Outlaw that vanishes from the board and comes back beside a hated hero, where its next
/// Puncture reveals it and makes the target bleed.
/// </summary>
public class OutlawBackstabber : BaseEnemy
{
	public OutlawBackstabber()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.PIERCING;
		GroupClassifications.Add(EnemyGroupClassification.HUMAN);
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		mSkills.Add(new AbilityBackstabberPuncture(this));
		mSkills.Add(new AbilityBackstabberVanish(this));
		// Also used for attacks of opportunity; Find returns null if it is absent.
		AttackOfOpportunitySkill = mSkills.Find(f => f.IdName == "Puncture");

		ClassName = "OutlawBackstabber";
		ClassDescription = "<elementdark></elementdark>Human";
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
		CharacterInfo.FirstName = "Outlaw Backstabber";
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}

	/// <summary>
	/// True from the moment Vanish is used until ShowHim puts the backstabber back on its cell.
	/// </summary>
	public bool HasVanished { get; private set; }

	public override void DoAbility(string idName, Cell cell, bool costsSpirit, float attackStrength)
	{
		base.DoAbility(idName, cell, costsSpirit, attackStrength);
		if (idName == "Vanish")
		{
			HasVanished = true;
		}
	}

	/// <summary>
	/// Brings the hidden backstabber back into view on the cell it now holds.
	/// </summary>
	public void ShowHim()
	{
		HasVanished = false;
		if (StageObject.Cell != null)
		{
			StageObject.transform.position = StageObject.Cell.transform.position;
		}
	}

	/// <summary>
	/// While hidden it has no target: it waits for Vanish to bring it back beside a hero.
	/// </summary>
	public override List<AiCombatDesire> DoCombatAi()
	{
		List<AiCombatDesire> ai = new List<AiCombatDesire>();
		if (!HasVanished && UnityEngine.Random.Range(0, 100) < 30)
		{
			ai.Add(new AiCombatDesire(AiCombatDesireType.BuffSelf, SkillsByName.GetValue("Vanish"), 1f));
		}
		ai.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Puncture"), 1f));
		return ai;
	}
}
