/*
 * Defines a melee fire enemy built around a countdown passive. It fights with Fire Claw, Blaze and
 * Heatwave, can Vent to reset the countdown, and detonates with Volatile once forced. DoCombatAi
 * builds the list of desires for a turn. FinalizeAbilitySelection then turns any BuffSelf pick
 * into Volatile or Vent, and swaps Heatwave for Fire Claw when there is no room for it. The
 * ForceVolatile flag, set from HandlePassiveCallback when the Volatile passive reports in, is the
 * state these three methods share. Volatile's hit callback damages every adjacent unit, and its
 * second callback deals 9999 damage to the caster.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharionBehemoth : BaseEnemy
{
	public CharionBehemoth()
	{
		this.mIsGoodGuy = false;
		this.Type = EnemyType.MELEE;
		this.CanBleed = true;
		// Volatile passive starting at 0 with a limit of 5. DoCombatAi treats TurnCount == TurnLimit -
		// 1 (here 4) as the last turn before the blast.
		this.Passives.Add(new CharacterPassiveDetails(CharacterPassiveEnum.Volatile, 0, 5));
		this.RemoveFromTurnOrderOnDeath = false;
		this.MainDamageType = ResistType.FIRE;
		this.ResistKnockback = true;
		// Each stat list has 13 entries of 0f or 1f, and the other stats below follow the same
		// shape.
		this.mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>
		{
			1f,
			1f,
			0f,
			1f,
			1f,
			0f,
			1f,
			1f,
			0f,
			1f,
			1f,
			0f,
			1f
		};
		this.mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>
		{
			0f,
			1f,
			0f,
			0f,
			1f,
			0f,
			0f,
			1f,
			0f,
			0f,
			1f,
			0f,
			1f
		};
		this.mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>
		{
			1f,
			0f,
			0f,
			1f,
			1f,
			0f,
			1f,
			1f,
			0f,
			0f,
			1f,
			0f,
			0f
		};
		this.mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>
		{
			0f,
			0f,
			1f,
			1f,
			0f,
			0f,
			0f,
			1f,
			0f,
			1f,
			1f,
			0f,
			1f
		};
		this.mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>
		{
			1f,
			0f,
			1f,
			0f,
			1f,
			0f,
			1f,
			0f,
			1f,
			0f,
			1f,
			0f,
			1f
		};
		this.mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>
		{
			1f,
			0f,
			0f,
			1f,
			1f,
			1f,
			0f,
			1f,
			0f,
			0f,
			1f,
			1f,
			0f
		};
		this.DataSubCategory = "Beasts/";
		// Fire Claw is the fallback melee attack: DoCombatAi always adds it last, and
		// FinalizeAbilitySelection switches a blocked Heatwave to it.
		WeaponAttack weaponAttack = new WeaponAttack("CharionBehemothFireClaw", this);
		weaponAttack.InitWeaponAttack(DamageType.FIRE, CharacterEnums.CharacterStats.STR, "Fire Claw", string.Empty, WeaponDamageAmount.MID, 1f, FModEvents.CharionFireClaw);
		this.mSkills.Add(weaponAttack);
		this.mSkills.Add(new AbilityCharionBlaze(this));
		// Volatile and Vent are both BUFF_SELF skills found by IdName in FinalizeAbilitySelection,
		// so these id strings must match the lookups there and in DoCombatAi.
		SimpleSkillWithCallback volatileSkill = new SimpleSkillWithCallback("CharionBehemothVolatile", this);
		volatileSkill.InitWeaponAttack(DamageType.FIRE, CharacterEnums.CharacterStats.INT, "Volatile", string.Empty, 0f, FModEvents.ArrowReleased, string.Empty, 1, "Attack4", new SimpleSkillWithCallback.OnHitCallback(this.VolatileCallback), SkillTypeClassification.BUFF_SELF);
		volatileSkill.PreventMovement = true;
		volatileSkill.CanWeCrit = false;
		// MiscCB carries the self-kill, while the on-hit callback above does the area damage.
		volatileSkill.MiscCB = new SimpleSkillWithCallback.OnHitCallback(this.VolatileExplodeOverCB);
		this.mSkills.Add(volatileSkill);
		SimpleSkillWithCallback ventSkill = new SimpleSkillWithCallback("CharionBehemothVent", this);
		ventSkill.InitWeaponAttack(DamageType.FIRE, CharacterEnums.CharacterStats.INT, "Vent", string.Empty, 0f, FModEvents.ArrowReleased, string.Empty, 1, "Attack1", new SimpleSkillWithCallback.OnHitCallback(this.VentCallback), SkillTypeClassification.BUFF_SELF);
		ventSkill.PreventMovement = true;
		ventSkill.CanWeCrit = false;
		this.mSkills.Add(ventSkill);
		this.mSkills.Add(new AbilityCharionHeatwave("CharionBehemothHeatWave", this));
		this.ClassName = "CharionBehemoth";
		this.ClassDescription = "<elementdark></elementdark>Charion";
		this.PreferredCol = CombatPositionCol.FRONT;
		this.BlockDodgeSoundEffect = FModEvents.DodgeSound;
		this.DeathCry = FModEvents.CharionDeath;
	}

	public override FModEvents BasicWeaponSfx
	{
		get
		{
			return FModEvents.GenericSwing;
		}
	}

	private void VentCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		// Setting TurnCount back to 0 restarts the Volatile countdown, so the TurnCount ==
		// TurnLimit - 1 check in DoCombatAi stops matching until the count climbs again. Find
		// relies on the passive added in the constructor still being in Passives.
		this.Passives.Find((CharacterPassiveDetails p) => p.Passive == CharacterPassiveEnum.Volatile).TurnCount = 0;
		using (List<Cell>.Enumerator enumerator = caster.StageObject.Cell.GetValidCellNeighbours().GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Cell cell = enumerator.Current;
				Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
				if (unit != null)
				{
					// Only neighbours for which HasDebuff(BURN) is true get a fresh 3-turn
					// DebuffBurn, and other adjacent units are passed over.
					if (unit.CharacterClass.HasDebuff(ResistType.BURN))
					{
						DebuffBurn debuffBurn = new DebuffBurn(unit.CharacterClass, this, 3);
						unit.CharacterClass.AddDebuff(debuffBurn);
					}
				}
			}
		}
	}

	private void VolatileCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		// No side check is made, so every unit on a valid neighbouring cell takes the blast,
		// allies included.
		using (List<Cell>.Enumerator enumerator = caster.StageObject.Cell.GetValidCellNeighbours().GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Cell cell = enumerator.Current;
				Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
				if (unit != null)
				{
					// Damage for each target scales from STR at multiplier 1 through the skill's
					// own GetDamageAmount.
					unit.CharacterClass.TakeDamage(s, DamageType.FIRE, s.GetDamageAmount(unit.CharacterClass, 1f, CharacterEnums.CharacterStats.STR), this, false);
				}
			}
		}
		// Flags a violent death; the caster's own lethal damage comes from MiscCB, not from here.
		this.ShowViolentDeath = true;
	}

	private void VolatileExplodeOverCB(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		// Deals 9999 flat damage of DamageType.NONE, and ignoresDefense is set on the object that
		// TakeDamage returns.
		caster.TakeDamage(null, DamageType.NONE, 9999f, this, false).ignoresDefense = true;
	}

	public override void HandlePassiveCallback(CharacterPassiveDetails passive)
	{
		base.HandlePassiveCallback(passive);
		// Only the Volatile passive latches ForceVolatile, and other passives get just the base
		// handling. Nothing in this class sets the flag back to false.
		if (passive.Passive != CharacterPassiveEnum.Volatile)
		{
			return;
		}
		this.ForceVolatile = true;
	}

	protected override List<ResistType> _GetClassResists()
	{
		List<ResistType> list = new List<ResistType>();
		list.Add(ResistType.FIRE);
		return list;
	}

	protected override List<ResistType> _GetClassVulnerabilities()
	{
		List<ResistType> list = new List<ResistType>();
		list.Add(ResistType.FROST);
		list.Add(ResistType.PIERCING);
		return list;
	}

	protected override List<ResistType> _GetClassImmunities()
	{
		List<ResistType> list = new List<ResistType>();
		list.Add(ResistType.BURN);
		return list;
	}

	public override void Init()
	{
		base.Init();
		this.CharacterInfo.FirstName = "Charion Behemoth";
		this.mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(this.CalculateBaseHp());
	}

	public override BaseSkill FinalizeAbilitySelection(BaseSkill skillToUse, AiCombatDesire aiActionChosen, List<BaseClass> potentialTargets)
	{
		// Any BuffSelf desire is rewritten here, whatever skill it carried: it becomes Volatile
		// while ForceVolatile is set, and Vent otherwise.
		if (aiActionChosen.Type == AiCombatDesireType.BuffSelf)
		{
			if (this.ForceVolatile)
			{
				skillToUse = this.mSkills.Find((BaseSkill s) => s.IdName == "CharionBehemothVolatile");
			}
			else
			{
				skillToUse = this.mSkills.Find((BaseSkill s) => s.IdName == "CharionBehemothVent");
			}
		}
		else if (skillToUse.IdName == "CharionBehemothHeatWave")
		{
			// Heatwave needs open ground. The code walks three steps RIGHT from our own cell,
			// stopping early on a null or non-combat hex, and requires the landing cell to be a
			// valid, untaken hex. Example: if the second step leaves the combat grid, the loop
			// breaks, the test fails and Fire Claw is used.
			Cell cell = this.StageObject.Cell;
			bool heatwaveHasRoom = false;
			for (int i = 0; i < 3; i++)
			{
				if (cell != null && cell.ValidHexInCombat)
				{
					cell = cell.GetCelInDirection(HexDirection.RIGHT);
				}
				else
				{
					break;
				}
			}
			if (cell != null && cell.ValidHexInCombat && !cell.IsTaken)
			{
				cell = this.StageObject.Cell;
				for (int j = 0; j < 3; j++)
				{
					if (cell != null && cell.ValidHexInCombat)
					{
						cell = cell.GetCelInDirection(HexDirection.RIGHT);
					}
					else
					{
						break;
					}
				}
				if (cell != null && cell.ValidHexInCombat && !cell.IsTaken)
				{
					heatwaveHasRoom = true;
				}
			}
			if (!heatwaveHasRoom)
			{
				skillToUse = this.mSkills.Find((BaseSkill s) => s.IdName == "CharionBehemothFireClaw");
			}
		}
		return skillToUse;
	}

	public override List<AiCombatDesire> DoCombatAi()
	{
		List<AiCombatDesire> list = new List<AiCombatDesire>();
		if (this.ForceVolatile)
		{
			// Once forced, Volatile is offered as a BuffSelf desire ahead of every other desire.
			list.Add(new AiCombatDesire(AiCombatDesireType.BuffSelf, this.SkillsByName.GetValue("CharionBehemothVolatile", null), 1f));
		}
		CharacterPassiveDetails characterPassiveDetails = this.Passives.Find((CharacterPassiveDetails p) => p.Passive == CharacterPassiveEnum.Volatile);
		if (characterPassiveDetails.TurnCount == characterPassiveDetails.TurnLimit - 1)
		{
			// Counts the living party members at hex distance 1.
			int adjacentHeroes = 0;
			using (List<BaseClass>.Enumerator enumerator = PartyManager.Instance.GetCurrentAliveParty().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					if (enumerator.Current.StageObject.Cell.GetDistance(this.StageObject.Cell) == 1)
					{
						adjacentHeroes++;
					}
				}
			}
			// Vent is offered only when the HP percent is below 0.1 per adjacent hero. Example:
			// with 3 adjacent heroes the bar is 0.3, so 0.25 qualifies and 0.35 does not. With no
			// adjacent heroes the bar is 0 and Vent is not offered.
			if (this.GetCurStatPercent(CharacterEnums.CharacterSubStats.HP) < 0.1f * (float)adjacentHeroes)
			{
				list.Add(new AiCombatDesire(AiCombatDesireType.BuffSelf, this.SkillsByName.GetValue("CharionBehemothVent", null), 1f));
			}
		}
		if (UnityEngine.Random.Range(0, 100) < 100)
		{
			list.Add(new AiCombatDesire(AiCombatDesireType.SpellAttack, this.SkillsByName.GetValue("Blaze", null), 1f));
		}
		// Range(0, 100) yields 0 to 99, so Heatwave is offered on about 25 of 100 calls, limited
		// to horizontal targets.
		if (UnityEngine.Random.Range(0, 100) < 25)
		{
			list.Add(new AiCombatDesire(AiCombatDesireType.RangeAttack, this.SkillsByName.GetValue("CharionBehemothHeatWave", null), 1f)
			{
				RequireHorizTarget = true
			});
		}
		// Fire Claw is always the last desire, so the list is never empty.
		list.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, this.SkillsByName.GetValue("CharionBehemothFireClaw", null), 1f));
		return list;
	}

	/// <summary>
	/// Latched true by HandlePassiveCallback, and read by DoCombatAi and FinalizeAbilitySelection.
	/// </summary>
	private bool ForceVolatile;
}
