/*
 * Lightning ability that chains across adjacent enemies. After the base damage step, DealDamage
 * walks from the last target through neighbouring living enemies of the caster and strikes each
 * one once. GetNextTarget picks each next link, and the struck list stops the chain from doubling
 * back. Every link rolls block or dodge and crit on its own. DoSkill hands the animation to
 * SystemsManager with a short delay.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lightning strikes a target in range and arcs on to the enemies standing next to it, losing a
/// quarter of its strength with every jump.
/// </summary>
public class AbilityArcLightning : PlayerSkill
{
	private const int MAX_ARCS = 2;
	private const float ARC_FALLOFF = 0.25f;

	public AbilityArcLightning(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(4);
		IdName = "ArcLightning";
		Name = "Arc Lightning";
		mResourceSkillIcon = "ArcLightning";
		Description = "Deals [dmg] Lightning damage to the target, then arcs to up to 2 nearby enemies, dealing 25% less with each jump.";
		mDefaultTargetEnemy = true;
		CanTargetEmptyCell = false;
		mDamageType = DamageType.LIGHTNING;
		mDamageStrength = 1.0f;
		mFocusCost = BaseSkill.FocusCostAmount[3];
		mCooldownRounds = 0;
		mResourceSkillAnimation = "Attack3";
		StatXP = CharacterEnums.CharacterStats.INT;
		mRange = 3;
		DamageSource = SourceOfDamage.BOTH;
		mToolTipInfo.name = Name;
		mToolTipInfo.aoeDetails = "3";
		mToolTipInfo.range = "3";
		mToolTipInfo.castTimeInfo = "Instant";
		CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
		RequiresLineOfSight = LineOfSightType.LOS_REQUIRED;
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		if (mLastTarget == null)
		{
			return;
		}
		List<BaseClass> struck = new List<BaseClass>();
		BaseClass target = mLastTarget.CharacterClass;
		// Worked out once from the caster's stats; a crit raises only that one link's hit and does
		// not carry on to the next.
		float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength * attackStrength, StatXP);
		// At most MAX_ARCS + 1 strikes: the first target plus two jumps. The chain ends early when
		// GetNextTarget finds no one.
		for (int arc = 0; arc <= MAX_ARCS && target != null; arc++)
		{
			struck.Add(target);
			// mLastTarget moves along the chain, so after the loop it names the last unit struck.
			mLastTarget = target.StageObject.CharacterUnit;
			CastEffectOnTarget(target.StageObject.transform.position);
			if (!CheckForBlockOrDodge(target))
			{
				float hitDamage = dmgAmount;
				bool didWeCrit = _CheckForCrit(mLastUser, target);
				if (didWeCrit)
				{
					hitDamage = GetCritDamageAmount(hitDamage);
				}
				target.TakeDamage(this, mDamageType, hitDamage, mLastUser, didWeCrit);
			}
			// The falloff applies even after a block or dodge, so each link deals 75% of the one
			// before: 100, then 75, then 56.25.
			dmgAmount -= dmgAmount * ARC_FALLOFF;
			target = GetNextTarget(target, struck);
		}
	}

	/// <summary>
	/// A living enemy of the caster next to the last one struck that has not been struck yet.
	/// </summary>
	private BaseClass GetNextTarget(BaseClass from, List<BaseClass> struck)
	{
		List<Cell> neighbours = from.StageObject.Cell.GetNeighbours();
		// Neighbours are checked in the order GetNeighbours returns them, and the first one that
		// qualifies is chosen.
		for (int i = 0; i < neighbours.Count; i++)
		{
			Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(neighbours[i]);
			// Enemy means its IsGoodGuy differs from the caster's. Units already struck are
			// skipped, so a cluster of two cannot bounce back and forth.
			if (unit != null && unit.CharacterClass.IsAlive && unit.CharacterClass.IsGoodGuy != mLastUser.IsGoodGuy && !struck.Contains(unit.CharacterClass))
			{
				return unit.CharacterClass;
			}
		}
		return null;
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.StormcallerArcLightning, mLastUser.StageObject.transform.position);
	}
}
