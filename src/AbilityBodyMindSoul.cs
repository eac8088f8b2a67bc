/*
 * Restores the caster's health, focus and spirit in one action, with a three-round cooldown. The
 * heal comes from the CON-based heal formula and is shown rounded in the tooltip. DealDamage
 * applies the heal rounded to an integer, adds fixed focus and spirit, and then refreshes the
 * user's stats display.
 */
using UnityEngine;

/// <summary>
/// The Pugilist centres himself: body, mind and soul are restored (health, focus and spirit).
/// </summary>
public class AbilityBodyMindSoul : PlayerSkill
{
	/// <summary>
	/// Flat amounts added on every use, independent of attack strength or stats.
	/// </summary>
	private const int FOCUS_RESTORED = 2;
	private const int SPIRIT_RESTORED = 10;

	public AbilityBodyMindSoul(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(2);
		IdName = "BodyMindSoul";
		Name = "Body, Mind, Soul";
		mResourceSkillIcon = "BodyMindSoul";
		Description = "Restores [heal] health, 2 focus and 10 spirit.";
		mDefaultTargetEnemy = false;
		ForUseOnAlly = true;
		CanTargetSelf = true;
		CanWeCrit = false;
		mDamageType = DamageType.SPIRIT;
		mDamageStrength = 1.0f;
		mFocusCost = BaseSkill.FocusCostAmount[0];
		mCooldownRounds = 3;
		mResourceSkillAnimation = "Attack4";
		StatXP = CharacterEnums.CharacterStats.CON;
		mRange = 0;
		mToolTipInfo.name = Name;
		mToolTipInfo.aoeDetails = "1";
		mToolTipInfo.range = "0";
		mToolTipInfo.castTimeInfo = "Instant";
		CurrentSkillTypeClassification = SkillTypeClassification.BUFF_SELF;
		RequiresLineOfSight = LineOfSightType.LOS_NOT_REQUIRED;
	}

	public override string GetTooltipDamage()
	{
		return "N/A";
	}

	public override string GetToolTipHealAmount()
	{
		// The tooltip uses strength 1.0 without attackStrength, so it shows the unscaled heal. The
		// real heal differs whenever attackStrength is not 1.
		return Mathf.Round(GetHealAmount(mLastUser, mDamageStrength, StatXP)).ToString();
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		// The caster always heals themself, whichever cell was chosen. For example, a computed
		// heal of 12.6 rounds to 13.
		mLastUser.CastHeal(mLastUser, Mathf.RoundToInt(GetHealAmount(mLastUser, mDamageStrength * attackStrength, StatXP)));
		mLastUser.ModifyFocus(FOCUS_RESTORED);
		mLastUser.ModifySpirit(SPIRIT_RESTORED);
		// The stats display is refreshed last, so it shows the new health, focus and spirit
		// together.
		CombatEngineTIO.Instance.UpdatePlayerStatsUI(mLastUser);
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.GrapplerBodyMindSoul, mLastUser.StageObject.transform.position);
	}
}
