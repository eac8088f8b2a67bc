/*
 * Deals a single-target melee hit on a neighbouring occupied cell. GetTargettableCells limits aim
 * to taken, attackable neighbours. DoSkill runs the base cast and schedules DoAnimation after 0.1
 * seconds. DealDamage then applies Holy damage with its own crit roll, followed by a one-round
 * Blind.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A strike wreathed in light: Holy damage to an adjacent enemy, who is Blinded for 1 Round.
/// </summary>
public class AbilityBlindingStrike : PlayerSkill
{
	public AbilityBlindingStrike(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(4);
		IdName = "BlindingStrike";
		Name = "Blinding Strike";
		mResourceSkillIcon = "BlindingStrike";
		Description = "Deals [dmg] Holy damage and inflicts Blind for 1 Round.";
		mDefaultTargetEnemy = true;
		CanTargetEmptyCell = false;
		mDamageType = DamageType.HOLY;
		mDamageStrength = 1.0f;
		mFocusCost = BaseSkill.FocusCostAmount[2];
		mCooldownRounds = 0;
		mResourceSkillAnimation = "Attack1";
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
		// If there is no stored target, or the hit is blocked or dodged, the skill ends with
		// neither damage nor Blind.
		if (mLastTarget == null || CheckForBlockOrDodge(mLastTarget.CharacterClass))
		{
			return;
		}
		BaseClass target = mLastTarget.CharacterClass;
		// The multiplier is the skill strength times the passed attack strength. For example, 1.0
		// × 0.5 feeds half the usual multiplier into the stat formula.
		float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength * attackStrength, StatXP);
		bool didWeCrit = _CheckForCrit(mLastUser, target);
		if (didWeCrit)
		{
			dmgAmount = GetCritDamageAmount(dmgAmount);
		}
		target.TakeDamage(this, mDamageType, dmgAmount, mLastUser, didWeCrit);
		// Blind is added only after damage lands, so a blocked or dodged strike never blinds.
		target.AddDebuff(new DebuffBlind(target, mLastUser, 1));
	}

	public override List<Cell> GetTargettableCells(Unit unit)
	{
		// Only occupied neighbours that the grid marks as attackable are offered, so an empty cell
		// next to the user can never be chosen.
		return unit.Cell.GetNeighbours().FindAll(c => c.IsTaken && CellGrid.IsAttackableCell(c));
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.GuardianBlindingStrike, mLastUser.StageObject.transform.position);
	}
}
