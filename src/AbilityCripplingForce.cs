/*
 * Deals a single-target Crushing melee hit on a neighbouring occupied cell. GetTargettableCells
 * limits aim to taken, attackable neighbours. DoSkill runs the base cast and schedules DoAnimation
 * after 0.1 seconds. DealDamage then applies damage with its own crit roll, followed by a
 * two-round Slow.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A blow to the legs: Crushing damage to an adjacent enemy, who is Slowed for 2 Rounds.
/// </summary>
public class AbilityCripplingForce : PlayerSkill
{
	public AbilityCripplingForce(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(4);
		IdName = "CripplingForce";
		Name = "Crippling Force";
		mResourceSkillIcon = "CripplingForce";
		Description = "Deals [dmg] Crushing damage and inflicts Slow for 2 Rounds.";
		mDefaultTargetEnemy = true;
		CanTargetEmptyCell = false;
		mDamageType = DamageType.CRUSHING;
		mDamageStrength = 1.1f;
		mFocusCost = BaseSkill.FocusCostAmount[2];
		mCooldownRounds = 0;
		mResourceSkillAnimation = "Attack1";
		StatXP = CharacterEnums.CharacterStats.STR;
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
		// If there is no stored target, or the hit is blocked or dodged, the skill ends with
		// neither damage nor Slow.
		if (mLastTarget == null || CheckForBlockOrDodge(mLastTarget.CharacterClass))
		{
			return;
		}
		BaseClass target = mLastTarget.CharacterClass;
		// The multiplier is 1.1 × attackStrength. For example, an attackStrength of 2 passes 2.2
		// into the STR-based formula.
		float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength * attackStrength, StatXP);
		bool didWeCrit = _CheckForCrit(mLastUser, target);
		if (didWeCrit)
		{
			dmgAmount = GetCritDamageAmount(dmgAmount);
		}
		target.TakeDamage(this, mDamageType, dmgAmount, mLastUser, didWeCrit);
		// Slow is added only after the damage, so a blocked or dodged blow never slows.
		target.AddDebuff(new DebuffSlow(target, mLastUser, 2));
	}

	public override List<Cell> GetTargettableCells(Unit unit)
	{
		// Only occupied neighbours that the grid marks as attackable can be aimed at, so the skill
		// cannot be cast at an empty cell.
		return unit.Cell.GetNeighbours().FindAll(c => c.IsTaken && CellGrid.IsAttackableCell(c));
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.GrapplerCripplingForce, mLastUser.StageObject.transform.position);
	}
}
