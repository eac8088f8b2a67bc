/*
 * Defines a melee earth-damage beast enemy that either headbutts or casts Entangle, which slows
 * and restrains one target for two rounds while a spawned effect object marks that target's cell.
 * The class stores the entangled target and the effect object in fields so that a recast, the end
 * of the restrain, or the caster's death can clean them up. EntangleCallback fills both fields.
 * EntangledEnd runs when the restrain debuff finishes and releases the effect, and _OnDeath
 * releases both. DoCombatAi gives the combat AI a list of desires each turn.
 */
using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using Random = UnityEngine.Random;

public class DoeWealdere : BaseEnemy
{
	/// <summary>
	/// Unit currently slowed by Entangle; only one is tracked, so a new cast first strips the slow
	/// from the previous holder.
	/// </summary>
	private BaseClass targetOfSlow;
	/// <summary>
	/// Spawned entangle effect; it is sent the Exit animation trigger rather than being destroyed
	/// here.
	/// </summary>
	private GameObject EntangleObject;
	/// <summary>
	/// Cell the doe stood on when its latest turn began, refreshed by StartCombatTurn.
	/// </summary>
	private Cell CurCell;

	public DoeWealdere()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		Passives.Add(new CharacterPassiveDetails(CharacterPassiveEnum.HealingSpores, 0, 0));
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.EARTH;
		ResistKnockback = true;
		DataSubCategory = "Beasts/";

		// Each core stat gets a 13-entry list of 0 or 1 values for the level-up template;
		// MatureCharion uses the same six lists.
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float> { 1.0f, 1.0f, 0.0f, 1.0f, 1.0f, 0.0f, 1.0f, 1.0f, 0.0f, 1.0f, 1.0f, 0.0f, 1.0f };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float> { 0.0f, 1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 1.0f };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float> { 1.0f, 0.0f, 0.0f, 1.0f, 1.0f, 0.0f, 1.0f, 1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float> { 0.0f, 0.0f, 1.0f, 1.0f, 0.0f, 0.0f, 0.0f, 1.0f, 0.0f, 1.0f, 1.0f, 0.0f, 1.0f };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float> { 1.0f, 0.0f, 1.0f, 0.0f, 1.0f, 0.0f, 1.0f, 0.0f, 1.0f, 0.0f, 1.0f, 0.0f, 1.0f };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float> { 1.0f, 0.0f, 0.0f, 1.0f, 1.0f, 1.0f, 0.0f, 1.0f, 0.0f, 0.0f, 1.0f, 1.0f, 0.0f };

		var headbutt = new WeaponAttack("Headbutt", this);
		headbutt.InitWeaponAttack(DamageType.EARTH, CharacterEnums.CharacterStats.STR, "Headbutt", "",
			WeaponDamageAmount.MID, 1,
			FModEvents.Count);
		mSkills.Add(headbutt);

		// All of Entangle's effect comes from EntangleCallback, and the cooldown of 4 rounds
		// limits how often it can be recast.
		var entangle = new SimpleSkillWithCallback("WealdereEntangle", this);
		entangle.InitWeaponAttack(DamageType.NONE, CharacterEnums.CharacterStats.INT, "Entangle", "", 0,
			FModEvents.ArrowReleased, "", 2, "Attack1", EntangleCallback, SkillTypeClassification.SPELL_DMG);
		entangle.CooldownRounds = 4;
		entangle.CanWeCrit = false;
		mSkills.Add(entangle);

		ClassName = "DoeWealdere";
		ClassDescription = "<elementdark></elementdark>Wealdere";
		PreferredCol = CombatPositionCol.FRONT;
		BlockDodgeSoundEffect = FModEvents.DodgeSound;
		DeathCry = FModEvents.OutlawDeath;
	}

	public override FModEvents BasicWeaponSfx
	{
		get { return FModEvents.GenericSwing; }
	}

	private void EntangleCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		// The previous cast's effect is sent Exit first, so a recast does not leave the old effect
		// running beside the new one.
		if (EntangleObject != null)
		{
			EntangleObject.GetComponentInChildren<Animator>().SetTrigger("Exit");
		}

		if (targetOfSlow != null)
		{
			targetOfSlow.RemoveDebuffByType(ResistType.SLOW);
			targetOfSlow = null;
		}

		// Slow and restrain are both created with 2, but only the restrain carries EntangledEnd,
		// so its expiry is what retires the effect object.
		var slow = new DebuffSlow(target, caster, 2);
		target.AddDebuff(slow);

		var restrain = new DebuffRestrain(target, caster, 2);
		restrain.FinishedCallback = EntangledEnd;
		target.AddDebuff(restrain);

		targetOfSlow = target;
		// The effect spawns at the target's cell position rather than on the target, and this
		// overwrites the stored reference.
		EntangleObject = UnityEngine.Object.Instantiate(caster.StageObject.EffectPrefabs[2],
			target.StageObject.Cell.transform.position, Quaternion.identity);
	}

	/// <summary>
	/// Called when the restrain debuff finishes; the lastedTillEnd flag is not read, so both
	/// natural expiry and early removal clear the effect the same way.
	/// </summary>
	private void EntangledEnd(bool lastedTillEnd, DebuffBase debuff)
	{
		if (EntangleObject != null)
		{
			EntangleObject.GetComponentInChildren<Animator>().SetTrigger("Exit");
			EntangleObject = null;
		}
	}

	/// <summary>
	/// Strips the tracked slow and sends the effect its Exit trigger before base death handling
	/// runs.
	/// </summary>
	protected override void _OnDeath()
	{
		if (EntangleObject != null)
		{
			EntangleObject.GetComponentInChildren<Animator>().SetTrigger("Exit");
		}

		if (targetOfSlow != null)
		{
			targetOfSlow.RemoveDebuffByType(ResistType.SLOW);
			targetOfSlow = null;
		}

		base._OnDeath();
	}

	public override bool StartCombatTurn()
	{
		// Records the starting cell before the base turn logic runs.
		CurCell = StageObject.Cell;
		return base.StartCombatTurn();
	}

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
		var res = new List<ResistType> { ResistType.BLEED };
		return res;
	}

	public override void Init()
	{
		base.Init();
		CharacterInfo.FirstName = "Wealdere Doe";

		mSubStats[0].SetStartingValue(CalculateBaseHp());
	}

	public override List<AiCombatDesire> DoCombatAi()
	{
		var resultsToPick = new List<AiCombatDesire>();

		// Random.Range with int arguments excludes the upper bound, so it returns 0 to 99; values
		// 21 to 99 pass, so Entangle is offered on about 79% of turns, and Headbutt is offered on
		// every turn.
		if (UnityEngine.Random.Range(0, 100) > 20)
		{
			resultsToPick.Add(new AiCombatDesire(AiCombatDesireType.SpellAttack, Utility.GetValue<string, BaseSkill>(SkillsByName, "WealdereEntangle", null), 1f));
		}

		resultsToPick.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, Utility.GetValue<string, BaseSkill>(SkillsByName, "Headbutt", null), 1f));

		return resultsToPick;
	}
}
