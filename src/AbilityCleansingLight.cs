/*
 * Heals an ally within two cells after clearing their conditions. The tooltip heal is computed
 * from WIS at base strength. DealDamage needs a stored target: it clears that target's conditions,
 * heals them by the rounded amount and refreshes their stats display.
 */
using UnityEngine;

/// <summary>
/// Bathes an ally in light: every debuff on them is cleansed and they are healed.
/// </summary>
public class AbilityCleansingLight : PlayerSkill
{
	public AbilityCleansingLight(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(3);
		IdName = "CleansingLight";
		Name = "Cleansing Light";
		mResourceSkillIcon = "CleansingLight";
		Description = "Removes all negative effects from an ally and restores [heal] health.";
		mDefaultTargetEnemy = false;
		ForUseOnAlly = true;
		CanTargetAlly = true;
		CanTargetSelf = true;
		CanWeCrit = false;
		mDamageType = DamageType.HOLY;
		mDamageStrength = 1.0f;
		mFocusCost = BaseSkill.FocusCostAmount[2];
		mCooldownRounds = 1;
		mResourceSkillAnimation = "Attack2";
		StatXP = CharacterEnums.CharacterStats.WIS;
		mRange = 2;
		mToolTipInfo.name = Name;
		mToolTipInfo.aoeDetails = "1";
		mToolTipInfo.range = "2";
		mToolTipInfo.castTimeInfo = "Instant";
		CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;
		RequiresLineOfSight = LineOfSightType.LOS_NOT_REQUIRED;
	}

	public override string GetTooltipDamage()
	{
		return "N/A";
	}

	public override string GetToolTipHealAmount()
	{
		return Mathf.Round(GetHealAmount(mLastUser, mDamageStrength, StatXP)).ToString();
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		// Without a stored target, neither the cleanse nor the heal happens.
		if (mLastTarget == null)
		{
			return;
		}
		BaseClass ally = mLastTarget.CharacterClass;
		// Conditions are cleared before the heal. The two flag arguments select which kinds
		// ClearConditions removes, as that method defines them.
		ally.ClearConditions(false, true);
		// The caster is the source of the heal and the ally receives it. The multiplier is
		// mDamageStrength × attackStrength, rounded to an integer after the formula.
		mLastUser.CastHeal(ally, Mathf.RoundToInt(GetHealAmount(mLastUser, mDamageStrength * attackStrength, StatXP)));
		CombatEngineTIO.Instance.UpdatePlayerStatsUI(ally);
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.GuardianCleansingLight, mLastUser.StageObject.transform.position);
	}
}
