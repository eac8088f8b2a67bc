/*
 * Defines an ally-targeted Holy spell that grants an Overshield instead of dealing damage. Both
 * the tooltip and the real shield size come from GetHealAmount with the caster's WIS. DealDamage
 * removes any Overshield the target already had before adding the new one.
 */
using UnityEngine;

/// <summary>
/// Shields an ally with holy light: an Overshield that absorbs damage until it breaks.
/// </summary>
public class AbilitySafeguard : PlayerSkill
{
	public AbilitySafeguard(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(3);
		IdName = "Safeguard";
		Name = "Safeguard";
		mResourceSkillIcon = "Safeguard";
		Description = "Grants an ally an Overshield that absorbs [heal] damage.";
		mDefaultTargetEnemy = false;
		ForUseOnAlly = true;
		CanTargetAlly = true;
		CanTargetSelf = true;
		CanWeCrit = false;
		mDamageType = DamageType.HOLY;
		mDamageStrength = 1.5f;
		mFocusCost = BaseSkill.FocusCostAmount[3];
		mCooldownRounds = 1;
		mResourceSkillAnimation = "Attack4";
		StatXP = CharacterEnums.CharacterStats.WIS;
		mRange = 3;
		mToolTipInfo.name = Name;
		mToolTipInfo.aoeDetails = "1";
		mToolTipInfo.range = "3";
		mToolTipInfo.castTimeInfo = "Instant";
		CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;
		RequiresLineOfSight = LineOfSightType.LOS_NOT_REQUIRED;
	}

	public override string GetTooltipDamage()
	{
		// The skill deals no damage, so the tooltip shows text instead of a number.
		return "N/A";
	}

	/// <summary>
	/// The shield's size, scaled like a heal.
	/// </summary>
	public override string GetToolTipHealAmount()
	{
		// This uses strength 1.5 without attackStrength, so the shown figure matches the cast
		// shield only when attackStrength is 1.
		return Mathf.Round(GetHealAmount(mLastUser, mDamageStrength, StatXP)).ToString();
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		if (mLastTarget == null)
		{
			return;
		}
		BaseClass ally = mLastTarget.CharacterClass;
		// The shield is rounded to a whole number: a heal amount of 47.6 gives a 48-point shield.
		float shield = Mathf.Round(GetHealAmount(mLastUser, mDamageStrength * attackStrength, StatXP));
		// A new shield replaces the old one instead of stacking on it.
		ally.RemoveBuffByType(ResistType.OVERSHIELD);
		// The buff goes on the ally, with the caster passed as its source.
		ally.AddBuff(new BuffOvershield(ally, mLastUser, 9999, shield));
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.GuardianSafeguard, mLastUser.StageObject.transform.position);
	}
}
