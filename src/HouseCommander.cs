/*
 * A front-column melee enemy with four house-commander abilities, of which Pulverize also serves
 * as its attack of opportunity. Each DoCombatAi call builds a list of desires: a self-buff whose
 * chance grows the longer it waits, a unit buff whose chance grows with the debuffed units in
 * reach, and a melee attack that is always added last. The TurnsTillWeCanHoldTheLine countdown is
 * the only state carried from one turn to the next.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HouseCommander : BaseEnemy
{
	/// <summary>
	/// DoCombatAi lowers this by one on each call. The self-buff roll happens only once it reaches
	/// zero or below, and choosing the buff resets it to 3.
	/// </summary>
	private int TurnsTillWeCanHoldTheLine = 2;

	public HouseCommander()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.CRUSHING;
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		mSkills.Add(new AbilityHouseCommanderPulverize(this));
		mSkills.Add(new AbilityHouseCommanderCripple(this));
		mSkills.Add(new AbilityHouseCommanderUnburden(this));
		mSkills.Add(new AbilityHouseCommanderHoldTheLine(this));
		// This matches the exact runtime type, so it finds the Pulverize instance added just
		// above.
		AttackOfOpportunitySkill = mSkills.Find(f => f.GetType() == typeof(AbilityHouseCommanderPulverize));

		ClassName = "HouseCommander";
		ClassDescription = "<elementdark></elementdark>Human";
		PreferredCol = CombatPositionCol.FRONT;
		BlockDodgeSoundEffect = FModEvents.DodgeSound;
		DeathCry = FModEvents.OutlawDeath;
	}

	protected override bool CanShowViolentDeath
	{
		get
		{
			return true;
		}
	}

	public override FModEvents BasicWeaponSfx
	{
		get
		{
			return  FModEvents.GenericSwing;
		}
	}

	public override void Init()
	{
		base.Init();
		CharacterInfo.FirstName = "House Commander";
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}

	private int CalculateNextBuff()
	{
		// The integer overload excludes its upper bound, so the result is 4 to 7.
		return UnityEngine.Random.Range(4,8);
	}

	public override int GetPreferredDistance(BaseSkill skill)
	{
			return 1;
	}

	public override List<AiCombatDesire> DoCombatAi()
	{
		List<AiCombatDesire> ai = new List<AiCombatDesire>();
		// buff self
		float percentChance = 0f;
		// The decrement comes before the test, so the first roll happens on the second call. Each
		// later miss pushes the counter further below zero.
		if (--TurnsTillWeCanHoldTheLine <= 0)
		{
			// Each turn past zero adds 6 to the chance: at -2 it is 12, or 42 at half HP or less.
			// The roll runs from 0 to 99 and passes when it is at most the chance, so even a
			// chance of 0 passes on a roll of 0.
			percentChance = TurnsTillWeCanHoldTheLine * -6f;
			if (GetCurStatPercent(CharacterEnums.CharacterSubStats.HP) <= 0.5f)
			{
				percentChance += 30f;
			}
			if (UnityEngine.Random.Range(0, 100) <= percentChance)
			{
				ai.Add(new AiCombatDesire(AiCombatDesireType.BuffSelf, SkillsByName.GetValue(string.Empty)));
				TurnsTillWeCanHoldTheLine = 3;
			}
		}

		// A percent chance: 35 per other debuffed unit in reach, so 3
		// units give 105, a certain buff.
		int buffUnitChance = 0;
		List<Cell> range = CombatEngineTIO.Instance.CellGrid.GetCellsInRange(StageObject.Cell, MovementPoints);
		foreach (var other in CombatEngineTIO.Instance.GetEnemies())
		{
			if (other != this && other.CurrentDebuffs.Count > 0)
			{
				if (range.Contains(other.StageObject.Cell))
				{
					buffUnitChance += 35;
				}
			}
		}
		// With one debuffed unit in reach, rolls 0 to 35 pass, which is 36 in 100.
		if (buffUnitChance > 0 && UnityEngine.Random.Range(0, 100) <= buffUnitChance)
		{
			ai.Add(new AiCombatDesire(AiCombatDesireType.BuffUnit, SkillsByName.GetValue(string.Empty)));
		}

		ai.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue(string.Empty)));

		return ai;
	}
}
