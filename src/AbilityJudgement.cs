/*
 * Defines a melee Holy skill that strikes one occupied, attackable cell next to the caster. The
 * constructor sets its cost, cooldown, range and tooltip. DoSkill plays the swing sound and
 * schedules the animation 0.1 seconds later. After the base call, DealDamage rolls block or dodge,
 * computes a WIS-based amount, adds the Blinded bonus and then rolls for a crit.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Guardian passes judgement on an adjacent enemy: a heavy Holy blow that deals half again as
/// much to a Blinded target.
/// </summary>
public class AbilityJudgement : PlayerSkill
{
	private const float BLINDED_BONUS = 0.5f;

	public AbilityJudgement(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(2);
		IdName = "Judgement";
		Name = "Judgement";
		mResourceSkillIcon = "Judgement";
		Description = "Deals [dmg] Holy damage. Blinded targets take 50% more damage.";
		mDefaultTargetEnemy = true;
		CanTargetEmptyCell = false;
		mDamageType = DamageType.HOLY;
		mDamageStrength = 2.0f;
		mFocusCost = BaseSkill.FocusCostAmount[5];
		mCooldownRounds = 2;
		mResourceSkillAnimation = "Attack6";
		StatXP = CharacterEnums.CharacterStats.WIS;
		mRange = 1;
		mToolTipInfo.name = Name;
		mToolTipInfo.aoeDetails = "1";
		mToolTipInfo.range = "1";
		mToolTipInfo.castTimeInfo = "Instant";
		CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		// With no target, or when the target blocks or dodges, the method returns before any
		// damage or crit roll.
		if (mLastTarget == null || CheckForBlockOrDodge(mLastTarget.CharacterClass))
		{
			return;
		}
		BaseClass target = mLastTarget.CharacterClass;
		float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength * attackStrength, StatXP);
		if (target.HasDebuff(ResistType.BLIND))
		{
			// The bonus is added before the crit roll, so a crit scales the boosted value. For
			// example, 40 becomes 60 on a Blinded target, and GetCritDamageAmount then works on
			// 60.
			dmgAmount += dmgAmount * BLINDED_BONUS;
		}
		bool didWeCrit = _CheckForCrit(mLastUser, target);
		if (didWeCrit)
		{
			dmgAmount = GetCritDamageAmount(dmgAmount);
		}
		target.TakeDamage(this, mDamageType, dmgAmount, mLastUser, didWeCrit);
	}

	public override List<Cell> GetTargettableCells(Unit unit)
	{
		// Only neighbours of the caster's cell that hold a unit and pass CellGrid.IsAttackableCell
		// can be picked, which keeps the reach at one cell.
		return unit.Cell.GetNeighbours().FindAll(c => c.IsTaken && CellGrid.IsAttackableCell(c));
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		FModSounds.Instance.PlayOneShot(FModEvents.GuardianJudgementSwing, user.StageObject.transform.position);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.GuardianJudgement, mLastUser.StageObject.transform.position);
	}
}
