/*
 * A self-heal that repeats once more on the caster's next turn. DealDamage removes Bleed and heals
 * at once. If no trance is running, it also subscribes to the turn-start and combat-end events.
 * OnStartCombatTurn heals again on the caster's own turn if they are alive. Both handlers call
 * EndTrance, which clears the flag and unsubscribes.
 */
using UnityEngine;

/// <summary>
/// The Pugilist falls into a healing trance: bleeding stops and health is restored now and again at
/// the start of his next turn.
/// </summary>
public class AbilityHealingTrance : PlayerSkill
{
	/// <summary>
	/// True while the two event handlers are attached. A recast during an active trance heals again
	/// but does not subscribe a second time.
	/// </summary>
	private bool mTranceActive;

	public AbilityHealingTrance(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(2);
		IdName = "HealingTrance";
		Name = "Healing Trance";
		mResourceSkillIcon = "HealingTrance";
		Description = "Removes Bleed and restores [heal] health now and again at the start of the next turn.";
		mDefaultTargetEnemy = false;
		ForUseOnAlly = true;
		CanTargetSelf = true;
		CanWeCrit = false;
		mDamageType = DamageType.SPIRIT;
		mDamageStrength = 1.0f;
		mFocusCost = BaseSkill.FocusCostAmount[3];
		mCooldownRounds = 2;
		mResourceSkillAnimation = "Attack5";
		StatXP = CharacterEnums.CharacterStats.WIS;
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
		return Mathf.Round(GetHealAmount(mLastUser, mDamageStrength, StatXP)).ToString();
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		// Only Bleed-type debuffs are removed; any others stay.
		mLastUser.RemoveDebuffByType(ResistType.BLEED);
		Heal();
		if (!mTranceActive)
		{
			mTranceActive = true;
			EventManager.Instance.OnStartCombatTurnEvent += OnStartCombatTurn;
			EventManager.Instance.OnCombatEnd += OnCombatEnd;
		}
	}

	private void Heal()
	{
		// Every heal uses mDamageStrength alone, without attackStrength, so the immediate and
		// delayed heals are equal.
		mLastUser.CastHeal(mLastUser, Mathf.RoundToInt(GetHealAmount(mLastUser, mDamageStrength, StatXP)));
		CombatEngineTIO.Instance.UpdatePlayerStatsUI(mLastUser);
	}

	private void OnStartCombatTurn(BaseClass character)
	{
		// The event fires for every fighter's turn; only the caster's own turn ends the trance.
		if (character == mLastUser)
		{
			if (mLastUser.IsAlive)
			{
				Heal();
				FModSounds.Instance.PlayOneShot(FModEvents.GrapplerHealingTranceEnd, mLastUser.StageObject.transform.position);
			}
			// Runs even if the caster is dead, so the handlers do not outlive the caster's next
			// turn start.
			EndTrance();
		}
	}

	private void OnCombatEnd(EndOfCombatReason reason)
	{
		// If combat ends before the caster's turn, the trance ends without the second heal.
		EndTrance();
	}

	private void EndTrance()
	{
		// Both events are unsubscribed, so whichever fires first ends the trance and the other no
		// longer reaches this object.
		mTranceActive = false;
		EventManager.Instance.OnStartCombatTurnEvent -= OnStartCombatTurn;
		EventManager.Instance.OnCombatEnd -= OnCombatEnd;
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.GrapplerHealingTranceStart, mLastUser.StageObject.transform.position);
	}
}
