/*
 * Defines a smaller fire melee enemy with the same Volatile countdown as the Behemoth but only
 * three skills: Fire Claw, Vent and Volatile. DoCombatAi offers Volatile once
 * HandlePassiveCallback has latched ForceVolatile. It offers Vent on the turn before the countdown
 * limit when the HP test passes, and it always offers Fire Claw. FinalizeAbilitySelection maps any
 * BuffSelf pick to Volatile or Vent by that same flag. Vent resets the countdown and burns
 * neighbours, while Volatile damages every adjacent unit and then, through MiscCB, deals 9999
 * damage to the caster.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharionBroodling : BaseEnemy
{
	public CharionBroodling()
	{
		this.mIsGoodGuy = false;
		this.Type = EnemyType.MELEE;
		this.CanBleed = true;
		// The Volatile passive counts from 0 toward a limit of 5, and DoCombatAi acts on TurnCount
		// 4, the last turn before the limit.
		this.Passives.Add(new CharacterPassiveDetails(CharacterPassiveEnum.Volatile, 0, 5));
		this.RemoveFromTurnOrderOnDeath = false;
		this.MainDamageType = ResistType.FIRE;
		this.ResistKnockback = true;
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
		WeaponAttack weaponAttack = new WeaponAttack("CharionBroodlingFireClaw", this);
		weaponAttack.InitWeaponAttack(DamageType.FIRE, CharacterEnums.CharacterStats.STR, "Fire Claw", string.Empty, WeaponDamageAmount.MID, 1f, FModEvents.Count);
		this.mSkills.Add(weaponAttack);
		// The ids CharionBroodlingVolatile and CharionBroodlingVent must match the Find and
		// GetValue lookups in FinalizeAbilitySelection and DoCombatAi.
		SimpleSkillWithCallback volatileSkill = new SimpleSkillWithCallback("CharionBroodlingVolatile", this);
		volatileSkill.InitWeaponAttack(DamageType.FIRE, CharacterEnums.CharacterStats.INT, "Volatile", string.Empty, 0f, FModEvents.ArrowReleased, string.Empty, 1, "Attack4", new SimpleSkillWithCallback.OnHitCallback(this.VolatileCallback), SkillTypeClassification.BUFF_SELF);
		volatileSkill.PreventMovement = true;
		volatileSkill.CanWeCrit = false;
		// The self-kill lives in MiscCB, kept apart from the area damage in the on-hit callback.
		volatileSkill.MiscCB = new SimpleSkillWithCallback.OnHitCallback(this.VolatileExplodeOverCB);
		this.mSkills.Add(volatileSkill);
		SimpleSkillWithCallback ventSkill = new SimpleSkillWithCallback("CharionBroodlingVent", this);
		ventSkill.InitWeaponAttack(DamageType.FIRE, CharacterEnums.CharacterStats.INT, "Vent", string.Empty, 0f, FModEvents.ArrowReleased, string.Empty, 1, "Attack1", new SimpleSkillWithCallback.OnHitCallback(this.VentCallback), SkillTypeClassification.BUFF_SELF);
		ventSkill.PreventMovement = true;
		ventSkill.CanWeCrit = false;
		this.mSkills.Add(ventSkill);
		this.ClassName = "CharionBroodling";
		this.ClassDescription = "<elementdark></elementdark>Charion";
		this.PreferredCol = CombatPositionCol.FRONT;
		this.BlockDodgeSoundEffect = FModEvents.DodgeSound;
		this.DeathCry = FModEvents.OutlawDeath;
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
		// Restarting TurnCount at 0 pushes the turn-4 Vent check in DoCombatAi back by a full
		// cycle.
		this.Passives.Find((CharacterPassiveDetails p) => p.Passive == CharacterPassiveEnum.Volatile).TurnCount = 0;
		using (List<Cell>.Enumerator enumerator = caster.StageObject.Cell.GetValidCellNeighbours().GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Cell cell = enumerator.Current;
				Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
				if (unit != null)
				{
					// Only units that HasDebuff(BURN) reports as burning get a new 3-turn
					// DebuffBurn.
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
		// Hits every unit on a valid neighbouring cell regardless of side, scaling from STR at
		// multiplier 1.
		using (List<Cell>.Enumerator enumerator = caster.StageObject.Cell.GetValidCellNeighbours().GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Cell cell = enumerator.Current;
				Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
				if (unit != null)
				{
					unit.CharacterClass.TakeDamage(s, DamageType.FIRE, s.GetDamageAmount(unit.CharacterClass, 1f, CharacterEnums.CharacterStats.STR), this, false);
				}
			}
		}
		this.ShowViolentDeath = true;
	}

	private void VolatileExplodeOverCB(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		// Deals a flat 9999 NONE damage to the caster, with ignoresDefense set on the returned
		// result.
		caster.TakeDamage(null, DamageType.NONE, 9999f, this, false).ignoresDefense = true;
	}

	public override void HandlePassiveCallback(CharacterPassiveDetails passive)
	{
		base.HandlePassiveCallback(passive);
		// Other passives get only the base handling. Volatile latches ForceVolatile, and nothing
		// in this class clears it.
		if (passive.Passive != CharacterPassiveEnum.Volatile)
		{
			return;
		}
		this.ForceVolatile = true;
	}

	protected override List<ResistType> _GetClassResists()
	{
		List<ResistType> list = new List<ResistType>();
		// Unlike the Behemoth, the Broodling also resists SLASHING.
		list.Add(ResistType.SLASHING);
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
		this.CharacterInfo.FirstName = "Charion Broodling";
		this.mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(this.CalculateBaseHp());
	}

	public override BaseSkill FinalizeAbilitySelection(BaseSkill skillToUse, AiCombatDesire aiActionChosen, List<BaseClass> potentialTargets)
	{
		// Every BuffSelf pick is replaced by Volatile or Vent according to ForceVolatile, and
		// other picks pass through unchanged.
		if (aiActionChosen.Type == AiCombatDesireType.BuffSelf)
		{
			if (this.ForceVolatile)
			{
				skillToUse = this.mSkills.Find((BaseSkill s) => s.IdName == "CharionBroodlingVolatile");
			}
			else
			{
				skillToUse = this.mSkills.Find((BaseSkill s) => s.IdName == "CharionBroodlingVent");
			}
		}
		return skillToUse;
	}

	public override List<AiCombatDesire> DoCombatAi()
	{
		List<AiCombatDesire> list = new List<AiCombatDesire>();
		if (this.ForceVolatile)
		{
			list.Add(new AiCombatDesire(AiCombatDesireType.BuffSelf, this.SkillsByName.GetValue("CharionBroodlingVolatile", null), 1f));
		}
		CharacterPassiveDetails characterPassiveDetails = this.Passives.Find((CharacterPassiveDetails p) => p.Passive == CharacterPassiveEnum.Volatile);
		if (characterPassiveDetails.TurnCount == characterPassiveDetails.TurnLimit - 1)
		{
			// Counts the living party members at hex distance 1 from this unit.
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
			// Here Vent needs the HP percent to be above 0.25 per adjacent hero. Example: 2
			// adjacent heroes set a bar of 0.5, so 0.6 qualifies. With none adjacent the bar is 0,
			// and any positive HP qualifies.
			if (this.GetCurStatPercent(CharacterEnums.CharacterSubStats.HP) > 0.25f * (float)adjacentHeroes)
			{
				list.Add(new AiCombatDesire(AiCombatDesireType.BuffSelf, this.SkillsByName.GetValue("CharionBroodlingVent", null), 1f));
			}
		}
		// Fire Claw is always last, so the list is never empty.
		list.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, this.SkillsByName.GetValue("CharionBroodlingFireClaw", null), 1f));
		return list;
	}

	/// <summary>
	/// Latched by HandlePassiveCallback, and read by DoCombatAi and FinalizeAbilitySelection.
	/// </summary>
	private bool ForceVolatile;
}
