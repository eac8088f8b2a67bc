/*
 * Defines a ranged Holy spell that hits one target with three bolts over time. DealDamage hands
 * the target to the Barrage coroutine, which runs through SystemsManager. Barrage holds an
 * end-of-round block while it runs. Each bolt rolls block or dodge and plays a hit or miss sound.
 * On a hit, each bolt computes its own WIS-based damage and crit, with 0.25 seconds between bolts.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A rush of holy light at a target in range: three bolts strike one after another, each rolling
/// to hit on its own.
/// </summary>
public class AbilityRushOfLight : PlayerSkill
{
	private const int NUM_BOLTS = 3;
	private const float TIME_BETWEEN_BOLTS = 0.25f;

	public AbilityRushOfLight(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(3);
		IdName = "RushOfLight";
		Name = "Rush of Light";
		mResourceSkillIcon = "RushOfLight";
		Description = "Strikes the target with 3 bolts of light, each dealing [dmg] Holy damage.";
		mDefaultTargetEnemy = true;
		CanTargetEmptyCell = false;
		mDamageType = DamageType.HOLY;
		mDamageStrength = 0.45f;
		mFocusCost = BaseSkill.FocusCostAmount[3];
		mCooldownRounds = 1;
		mResourceSkillAnimation = "Attack5";
		StatXP = CharacterEnums.CharacterStats.WIS;
		mRange = 3;
		DamageSource = SourceOfDamage.BOTH;
		mToolTipInfo.name = Name;
		mToolTipInfo.aoeDetails = "1";
		mToolTipInfo.range = "3";
		mToolTipInfo.castTimeInfo = "Instant";
		CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
		RequiresLineOfSight = LineOfSightType.LOS_REQUIRED;
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		if (mLastTarget == null)
		{
			return;
		}
		// The target's class is captured here, so every bolt hits it even if mLastTarget changes
		// while the coroutine runs.
		SystemsManager.Instance.StartChildCoroutine(Barrage(mLastTarget.CharacterClass, attackStrength));
	}

	private IEnumerator Barrage(BaseClass target, float attackStrength)
	{
		// The round waits for the last bolt to land.
		ShortGuid blocker = CombatEngineTIO.Instance.AddEndOfRoundBlock("Rush of Light");
		// The loop stops once the target is dead, so a target killed by the first bolt takes no
		// more. A full barrage waits three times 0.25, about 0.75 seconds.
		for (int i = 0; i < NUM_BOLTS && target.IsAlive; i++)
		{
			if (CheckForBlockOrDodge(target))
			{
				FModSounds.Instance.PlayOneShot(FModEvents.GuardianHolyBarrageMiss, target.StageObject.transform.position);
			}
			else
			{
				FModSounds.Instance.PlayOneShot(FModEvents.GuardianHolyBarrageHit, target.StageObject.transform.position);
				// Each bolt computes damage at strength 0.45 and rolls its own crit, so one bolt
				// can crit while the others do not.
				float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength * attackStrength, StatXP);
				bool didWeCrit = _CheckForCrit(mLastUser, target);
				if (didWeCrit)
				{
					dmgAmount = GetCritDamageAmount(dmgAmount);
				}
				target.TakeDamage(this, mDamageType, dmgAmount, mLastUser, didWeCrit);
			}
			yield return new WaitForSeconds(TIME_BETWEEN_BOLTS);
		}
		// This is reached after the third bolt or after the target's death, and it releases the
		// block so the round can end.
		CombatEngineTIO.Instance.RemoveEndOfRoundBlock(blocker);
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.GuardianHolyBarrage, mLastUser.StageObject.transform.position);
	}
}
