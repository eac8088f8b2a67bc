/*
 * Heals every living party member at once. The heal is computed once from WIS at 0.75 strength
 * scaled by attackStrength, then rounded to an integer. DealDamage casts it from the user on each
 * member returned by GetCurrentAliveParty and refreshes that member's stats display.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A new day breaks over the battlefield: every living member of the party is healed.
/// </summary>
public class AbilityDawn : PlayerSkill
{
	public AbilityDawn(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(2);
		IdName = "Dawn";
		Name = "Dawn";
		mResourceSkillIcon = "Dawn";
		Description = "Restores [heal] health to every ally.";
		mDefaultTargetEnemy = false;
		ForUseOnAlly = true;
		CanTargetSelf = true;
		CanWeCrit = false;
		mDamageType = DamageType.HOLY;
		mDamageStrength = 0.75f;
		mFocusCost = BaseSkill.FocusCostAmount[4];
		mCooldownRounds = 3;
		mResourceSkillAnimation = "Attack3";
		StatXP = CharacterEnums.CharacterStats.WIS;
		mRange = 0;
		IsAOE = true;
		mToolTipInfo.name = Name;
		mToolTipInfo.aoeDetails = "All Allies";
		mToolTipInfo.range = "0";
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
		// The tooltip leaves out attackStrength, so it shows the heal at strength 1.
		return Mathf.Round(GetHealAmount(mLastUser, mDamageStrength, StatXP)).ToString();
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		// Rounded once, so every member receives the same integer; for example, 7.4 becomes 7.
		int healAmount = Mathf.RoundToInt(GetHealAmount(mLastUser, mDamageStrength * attackStrength, StatXP));
		// Only members alive when the skill resolves are included; the caster is healed too
		// whenever they are in that list.
		List<BaseClass> party = PartyManager.Instance.GetCurrentAliveParty();
		for (int i = 0; i < party.Count; i++)
		{
			mLastUser.CastHeal(party[i], healAmount);
			// Each member's display is refreshed right after their own heal.
			CombatEngineTIO.Instance.UpdatePlayerStatsUI(party[i]);
		}
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.GuardianDawn, mLastUser.StageObject.transform.position);
	}
}
