/*
 * Self-buff meant for one use per battle. DealDamage gives the caster a BuffBattleInstinct lasting
 * ROUNDS_TO_LAST rounds. For a Grappler it also sets BattleInstinctActivated and shows the
 * Instinct effect object. CheckForValidTargets then reports no valid targets while that flag stays
 * set. Users that are not Grapplers get the buff without the flag, so nothing here limits their
 * uses.
 */
using UnityEngine;

/// <summary>
/// The Pugilist's battle instinct awakens: Attack Power, Evasion and Defense rise by 50% for 3
/// Rounds. It can be awakened once per battle.
/// </summary>
public class AbilityBattleInstinct : PlayerSkill
{
	private const int ROUNDS_TO_LAST = 3;

	public AbilityBattleInstinct(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(1);
		IdName = "BattleInstinct";
		Name = "Battle Instinct";
		mResourceSkillIcon = "BattleInstinct";
		Description = "Increases Attack Power, Evasion and Defense by 50% for 3 Rounds. Once per battle.";
		mDefaultTargetEnemy = false;
		ForUseOnAlly = true;
		CanTargetSelf = true;
		CanWeCrit = false;
		mDamageType = DamageType.NONE;
		mDamageStrength = 0f;
		mFocusCost = BaseSkill.FocusCostAmount[3];
		mCooldownRounds = 0;
		mResourceSkillAnimation = "Attack6";
		StatXP = CharacterEnums.CharacterStats.STR;
		mRange = 0;
		mToolTipInfo.name = Name;
		mToolTipInfo.aoeDetails = "1";
		mToolTipInfo.range = "0";
		mToolTipInfo.castTimeInfo = "Instant";
		CurrentSkillTypeClassification = SkillTypeClassification.BUFF_SELF;
		RequiresLineOfSight = LineOfSightType.LOS_NOT_REQUIRED;
	}

	/// <summary>
	/// Spent for the battle once the instinct has awakened.
	/// </summary>
	public override bool CheckForValidTargets(BaseClass user)
	{
		Grappler grappler = user as Grappler;
		if (grappler != null && grappler.BattleInstinctActivated)
		{
			return false;
		}
		// A Grappler whose flag is still clear, or any other class, falls through to the usual
		// targeting check.
		return base.CheckForValidTargets(user);
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		// The caster is both the source and the holder of the buff.
		mLastUser.AddBuff(new BuffBattleInstinct(mLastUser, mLastUser, ROUNDS_TO_LAST));
		Grappler grappler = mLastUser as Grappler;
		if (grappler != null)
		{
			grappler.BattleInstinctActivated = true;
			grappler.StageObject.CharacterObject.transform.Find("Instinct").gameObject.SetActive(true);
		}
		// Refreshes the caster's shown stats so the raised values appear at once.
		CombatEngineTIO.Instance.UpdatePlayerStatsUI(mLastUser);
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.GrapplerBattleInstinct, mLastUser.StageObject.transform.position);
	}
}
