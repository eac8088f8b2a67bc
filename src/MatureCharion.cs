/*
 * Defines a fire beast enemy whose Volatile passive, once it fires, commits the beast to a
 * self-destructing blast. Before that, the AI chooses between Fire Claw and Blaze, and a BuffSelf
 * choice resolves to Vent. Vent resets the Volatile passive's turn count and reapplies burn to
 * adjacent units that are already burning. When HandlePassiveCallback sees the Volatile passive,
 * it sets ForceVolatile. From then on, DoCombatAi offers only the Volatile skill, and
 * FinalizeAbilitySelection maps BuffSelf to it. Volatile damages every unit in the neighbouring
 * cells, and then its MiscCB deals 9999 damage to the caster.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class MatureCharion : BaseEnemy
{
	/// <summary>
	/// Set by HandlePassiveCallback when the Volatile passive fires; nothing in this class clears
	/// it, so every later turn is steered to the Volatile skill.
	/// </summary>
	private bool ForceVolatile;

	public MatureCharion()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		Passives.Add(new CharacterPassiveDetails(CharacterPassiveEnum.Volatile, 0, 5));
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.FIRE;
		ResistKnockback = true;

		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float> { 1.0f, 1.0f, 0.0f, 1.0f, 1.0f, 0.0f, 1.0f, 1.0f, 0.0f, 1.0f, 1.0f, 0.0f, 1.0f };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float> { 0.0f, 1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 1.0f };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float> { 1.0f, 0.0f, 0.0f, 1.0f, 1.0f, 0.0f, 1.0f, 1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float> { 0.0f, 0.0f, 1.0f, 1.0f, 0.0f, 0.0f, 0.0f, 1.0f, 0.0f, 1.0f, 1.0f, 0.0f, 1.0f };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float> { 1.0f, 0.0f, 1.0f, 0.0f, 1.0f, 0.0f, 1.0f, 0.0f, 1.0f, 0.0f, 1.0f, 0.0f, 1.0f };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float> { 1.0f, 0.0f, 0.0f, 1.0f, 1.0f, 1.0f, 0.0f, 1.0f, 0.0f, 0.0f, 1.0f, 1.0f, 0.0f };

		DataSubCategory = "Beasts/";

		var strike = new WeaponAttack("MatureCharionFireClaw", this);
		strike.InitWeaponAttack(DamageType.FIRE, CharacterEnums.CharacterStats.STR, "Fire Claw", "",
			WeaponDamageAmount.MID, 1,
			FModEvents.CharionFireClaw);
		mSkills.Add(strike);

		mSkills.Add(new AbilityCharionBlaze(this));

		// Volatile uses two callbacks: VolatileCallback performs the blast, and MiscCB
		// (VolatileExplodeOverCB) deals the damage that kills the caster.
		var volatile1 = new SimpleSkillWithCallback("MatureCharionVolatile", this);
		volatile1.InitWeaponAttack(DamageType.FIRE, CharacterEnums.CharacterStats.INT, "Volatile", "",
			0, FModEvents.PyrolancerBlazingLance, "", 1, "Attack4", VolatileCallback, SkillTypeClassification.BUFF_SELF);
		volatile1.PreventMovement = true;
		volatile1.CanWeCrit = false;
		volatile1.MiscCB = VolatileExplodeOverCB;
		mSkills.Add(volatile1);

		var vent1 = new SimpleSkillWithCallback("MatureCharionVent", this);
		vent1.InitWeaponAttack(DamageType.FIRE, CharacterEnums.CharacterStats.INT, "Vent", "",
			0, FModEvents.PyrolancerBlazingLance, "", 1, "Attack1", VentCallback, SkillTypeClassification.BUFF_SELF);
		vent1.PreventMovement = true;
		vent1.CanWeCrit = false;
		mSkills.Add(vent1);

		ClassName = "MatureCharion";
		ClassDescription = "<elementdark></elementdark>Charion";
		PreferredCol = CombatPositionCol.FRONT;
		BlockDodgeSoundEffect = FModEvents.DodgeSound;
		DeathCry = FModEvents.CharionDeath;
	}

	public override FModEvents BasicWeaponSfx
	{
		get { return FModEvents.GenericSwing; }
	}

	/// <summary>
	/// Setting the passive's TurnCount back to 0 is how Vent holds off Volatile; only neighbours
	/// that already carry BURN get a new DebuffBurn created with 3, and unburnt neighbours are left
	/// alone.
	/// </summary>
	private void VentCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		//Remove volatile:
		var volInfo = Passives.Find(p => p.Passive == CharacterPassiveEnum.Volatile);
		volInfo.TurnCount = 0;

		var Neighbours = caster.StageObject.Cell.GetValidCellNeighbours();
		for (int i = 0; i < Neighbours.Count; i++)
		{
			var cell = Neighbours[i];
			var unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
			if (unit != null && unit.CharacterClass.HasDebuff(ResistType.BURN))
			{
				var burn = new DebuffBurn(unit.CharacterClass, this, 3);
				unit.CharacterClass.AddDebuff(burn);
			}
		}
	}

	/// <summary>
	/// Damage is computed separately for each neighbouring unit from STR with a multiplier of 1.0;
	/// ShowViolentDeath is set in preparation for the self-kill in VolatileExplodeOverCB.
	/// </summary>
	private void VolatileCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		var Neighbours = caster.StageObject.Cell.GetValidCellNeighbours();
		for (int i = 0; i < Neighbours.Count; i++)
		{
			var cell = Neighbours[i];
			var unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
			if (unit != null)
			{
				unit.CharacterClass.TakeDamage(s, DamageType.FIRE, s.GetDamageAmount(unit.CharacterClass, 1.0f, CharacterEnums.CharacterStats.STR), this, false);
			}
		}

		ShowViolentDeath = true;
	}

	/// <summary>
	/// Deals 9999 damage to the caster with no source skill, then flags the returned damage result
	/// with ignoresDefense.
	/// </summary>
	private void VolatileExplodeOverCB(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		var rip = caster.TakeDamage(null, DamageType.NONE, 9999, this, false);
		rip.ignoresDefense = true;
	}

	/// <summary>
	/// The base handler runs first; here only the Volatile passive changes any state.
	/// </summary>
	public override void HandlePassiveCallback(CharacterPassiveDetails passive)
	{
		base.HandlePassiveCallback(passive);
		switch (passive.Passive)
		{
			case CharacterPassiveEnum.Volatile:
			{
				ForceVolatile = true;
				break;
			}
		}
	}

	protected override List<ResistType> _GetClassResists()
	{
		var res = new List<ResistType> { ResistType.SLASHING, ResistType.FIRE };
		return res;
	}

	protected override List<ResistType> _GetClassVulnerabilities()
	{
		var res = new List<ResistType> { ResistType.FROST, ResistType.PIERCING };
		return res;
	}

	protected override List<ResistType> _GetClassImmunities()
	{
		var res = new List<ResistType> { ResistType.BURN };
		return res;
	}

	public override void Init()
	{
		base.Init();
		CharacterInfo.FirstName = "Mature Charion";

		mSubStats[0].SetStartingValue(CalculateBaseHp());
	}

	/// <summary>
	/// Only BuffSelf choices are overridden: ForceVolatile selects the Volatile skill, otherwise
	/// Vent is selected; any other desire keeps the skill already picked.
	/// </summary>
	public override BaseSkill FinalizeAbilitySelection(BaseSkill skillToUse, AiCombatDesire aiActionChosen,
		List<BaseClass> potentialTargets)
	{
		if (aiActionChosen.Type == AiCombatDesireType.BuffSelf)
		{
			if (ForceVolatile)
			{
				skillToUse = mSkills.Find(s => s.IdName == "MatureCharionVolatile");
			}
			else
			{
				skillToUse = mSkills.Find(s => s.IdName == "MatureCharionVent");
			}
		}

		return skillToUse;
	}

	public override List<AiCombatDesire> DoCombatAi()
	{
		var resultsToPick = new List<AiCombatDesire>();

		// Once forced, Volatile is the only desire and the method returns early, so no attack is
		// offered.
		if (ForceVolatile)
		{
			resultsToPick.Add(new AiCombatDesire(AiCombatDesireType.BuffSelf, Utility.GetValue<string, BaseSkill>(SkillsByName, "MatureCharionVolatile", null), 1f));
			return resultsToPick;
		}

		// Random.Range(0, 100) yields 0 to 99, so values 0 to 34 give Blaze a 35% chance of being
		// offered alongside Fire Claw.
		if (UnityEngine.Random.Range(0, 100) < 35)
		{
			resultsToPick.Add(new AiCombatDesire(AiCombatDesireType.SpellAttack, Utility.GetValue<string, BaseSkill>(SkillsByName, "Blaze", null), 1f));
		}

		resultsToPick.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, Utility.GetValue<string, BaseSkill>(SkillsByName, "MatureCharionFireClaw", null), 1f));

		return resultsToPick;
	}
}
