/*
 * Defines a self-buff that raises the caster's Fire damage for a few rounds. DoSkill schedules the
 * animation 0.1 seconds later. After the base call, DealDamage adds a DamageBooster to the caster
 * and deals no damage itself.
 */
using UnityEngine;

/// <summary>
/// The Pyrolancer stokes his flames: his Fire damage is increased for the next 3 Rounds.
/// </summary>
public class AbilityPyromania : PlayerSkill
{
	private const float FIRE_DAMAGE_BOOST = 0.25f;
	private const int ROUNDS_TO_LAST = 3;

	public AbilityPyromania(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(3);
		IdName = "Pyromania";
		Name = "Pyromania";
		mResourceSkillIcon = "Pyromania";
		Description = "Increases Fire damage dealt by 25% for 3 Rounds.";
		mDefaultTargetEnemy = false;
		ForUseOnAlly = true;
		CanTargetSelf = true;
		CanWeCrit = false;
		mDamageType = DamageType.FIRE;
		// Strength is zero because the skill only buffs, and DealDamage never computes a damage
		// amount.
		mDamageStrength = 0f;
		mFocusCost = BaseSkill.FocusCostAmount[2];
		mCooldownRounds = 3;
		mResourceSkillAnimation = "Attack3";
		StatXP = CharacterEnums.CharacterStats.INT;
		mRange = 0;
		mToolTipInfo.name = Name;
		mToolTipInfo.aoeDetails = "1";
		mToolTipInfo.range = "0";
		mToolTipInfo.castTimeInfo = "Instant";
		CurrentSkillTypeClassification = SkillTypeClassification.BUFF_SELF;
		RequiresLineOfSight = LineOfSightType.LOS_NOT_REQUIRED;
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		// mLastUser is passed both as holder and as source, so the boost lands on the caster
		// whatever cell was chosen. It carries FIRE_DAMAGE_BOOST of 0.25 for ROUNDS_TO_LAST of 3
		// rounds.
		DamageBooster booster = new DamageBooster(mLastUser, mLastUser, ROUNDS_TO_LAST, FIRE_DAMAGE_BOOST, DamageType.FIRE, string.Empty);
		mLastUser.AddBuff(booster);
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.PyrolancerPyromania, mLastUser.StageObject.transform.position);
	}
}
