/*
 * Defines a melee Fire skill that hits an adjacent enemy and spreads Burn around it. DealDamage
 * rolls block or dodge on the target. On a hit, it applies INT-based damage with a possible crit
 * and a three-round Burn. It then burns every living unit on the cells next to the targeted cell
 * except the caster, and plays the spread sound if any caught fire.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets an adjacent enemy ablaze; the fire then spreads, setting every unit standing next to the
/// target Burning as well.
/// </summary>
public class AbilityWildfire : PlayerSkill
{
	private const int BURN_ROUNDS = 3;

	public AbilityWildfire(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(3);
		IdName = "Wildfire";
		Name = "Wildfire";
		mResourceSkillIcon = "Wildfire";
		Description = "Deals [dmg] Fire damage and inflicts Burn for 3 Rounds. The fire spreads, inflicting Burn on every unit adjacent to the target.";
		mDefaultTargetEnemy = true;
		CanTargetEmptyCell = false;
		mDamageType = DamageType.FIRE;
		mDamageStrength = 0.8f;
		mFocusCost = BaseSkill.FocusCostAmount[3];
		mCooldownRounds = 1;
		mResourceSkillAnimation = "Attack2";
		StatXP = CharacterEnums.CharacterStats.INT;
		mRange = 1;
		mToolTipInfo.name = Name;
		mToolTipInfo.aoeDetails = "7";
		mToolTipInfo.range = "1";
		mToolTipInfo.hexPreviewAnim = "AllAdjacent";
		mToolTipInfo.castTimeInfo = "Instant";
		CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		// A blocked or dodged attack ends the whole skill, so no Burn lands on the target or its
		// neighbours.
		if (mLastTarget == null || CheckForBlockOrDodge(mLastTarget.CharacterClass))
		{
			return;
		}
		BaseClass target = mLastTarget.CharacterClass;
		float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength * attackStrength, StatXP);
		bool didWeCrit = _CheckForCrit(mLastUser, target);
		if (didWeCrit)
		{
			dmgAmount = GetCritDamageAmount(dmgAmount);
		}
		target.TakeDamage(this, mDamageType, dmgAmount, mLastUser, didWeCrit);
		// The Burn is added after the hit without checking whether the target is still alive,
		// unlike the neighbours below.
		target.AddDebuff(new DebuffBurn(target, mLastUser, BURN_ROUNDS));

		// The spread catches friend and foe alike, but never the caster.
		bool spread = false;
		// These are the neighbours of the targeted cell, not of the caster. With a range of 1, the
		// caster stands among them and is skipped by the check below.
		List<Cell> neighbours = mLastCellTargetted.GetNeighbours();
		for (int i = 0; i < neighbours.Count; i++)
		{
			Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(neighbours[i]);
			// There is no side check, so allies next to the target burn too. With one ally and two
			// enemies around the target, three Burns are added.
			if (unit != null && unit.CharacterClass != mLastUser && unit.CharacterClass.IsAlive)
			{
				unit.CharacterClass.AddDebuff(new DebuffBurn(unit.CharacterClass, mLastUser, BURN_ROUNDS));
				spread = true;
			}
		}
		if (spread)
		{
			FModSounds.Instance.PlayOneShot(FModEvents.PyrolancerWildfireSpread, mLastUser.StageObject.transform.position);
		}
	}

	public override List<Cell> GetTargettableCells(Unit unit)
	{
		// Only occupied neighbours that CellGrid.IsAttackableCell accepts can be picked, matching
		// mRange of 1.
		return unit.Cell.GetNeighbours().FindAll(c => c.IsTaken && CellGrid.IsAttackableCell(c));
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.PyrolancerWildfire, mLastUser.StageObject.transform.position);
	}
}
