/*
 * A three-hit melee combo played out over time. DoSkill runs the base cast and schedules
 * DoAnimation. DealDamage starts the Flurry coroutine on the stored target. Flurry registers an
 * end-of-round block, then deals each punch with its own block/dodge check, crit roll and a 0.15
 * second pause, and releases the block when done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A flurry of punches on an adjacent enemy, ended by a palm strike: three hits of Crushing
/// damage, each rolling to hit and to crit on its own, the last one twice as hard.
/// </summary>
public class AbilityFistsOfFury : PlayerSkill
{
	/// <summary>
	/// The last of these is the palm strike: with 3, indices 0 and 1 are punches and index 2 is the
	/// palm.
	/// </summary>
	private const int NUM_PUNCHES = 3;
	private const float TIME_BETWEEN_PUNCHES = 0.15f;

	public AbilityFistsOfFury(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(3);
		IdName = "FistsOfFury";
		Name = "Fists of Fury";
		mResourceSkillIcon = "FistsOfFury";
		Description = "Strikes 3 times: two punches dealing [dmg] Crushing damage each and a palm strike dealing double.";
		mDefaultTargetEnemy = true;
		CanTargetEmptyCell = false;
		mDamageType = DamageType.CRUSHING;
		mDamageStrength = 0.4f;
		mFocusCost = BaseSkill.FocusCostAmount[4];
		mCooldownRounds = 1;
		mResourceSkillAnimation = "Attack3";
		StatXP = CharacterEnums.CharacterStats.STR;
		mRange = 1;
		// Turned off here; each punch calls _CheckForCrit itself inside Flurry.
		CanWePreRollCrit = false;
		mToolTipInfo.name = Name;
		mToolTipInfo.aoeDetails = "1";
		mToolTipInfo.range = "1";
		mToolTipInfo.castTimeInfo = "Instant";
		CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		if (mLastTarget == null)
		{
			return;
		}
		// No damage is dealt here. The coroutine is started and this method returns at once, so
		// the hits land over the following frames.
		SystemsManager.Instance.StartChildCoroutine(Flurry(mLastTarget.CharacterClass, attackStrength));
	}

	private IEnumerator Flurry(BaseClass target, float attackStrength)
	{
		// The block is registered for the whole flurry and released only after the loop finishes.
		ShortGuid blocker = CombatEngineTIO.Instance.AddEndOfRoundBlock("Fists of Fury");
		// The loop stops early once the target dies, so a killed target takes no further punches
		// or sounds.
		for (int i = 0; i < NUM_PUNCHES && target.IsAlive; i++)
		{
			bool palmStrike = i == NUM_PUNCHES - 1;
			FModSounds.Instance.PlayOneShot(palmStrike ? FModEvents.GrapplerFistsOfFuryPalmStrike : FModEvents.GrapplerFistsOfFuryPunches, mLastUser.StageObject.transform.position);
			if (!CheckForBlockOrDodge(target))
			{
				// The palm doubles the multiplier. With 0.4 strength and attackStrength 1, the
				// punches use 0.4 and the palm uses 0.8.
				float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength * attackStrength * (palmStrike ? 2f : 1f), StatXP);
				bool didWeCrit = _CheckForCrit(mLastUser, target);
				if (didWeCrit)
				{
					dmgAmount = GetCritDamageAmount(dmgAmount);
				}
				target.TakeDamage(this, mDamageType, dmgAmount, mLastUser, didWeCrit);
			}
			// The wait also follows the final hit, so the block is released 0.15 seconds after the
			// last strike.
			yield return new WaitForSeconds(TIME_BETWEEN_PUNCHES);
		}
		CombatEngineTIO.Instance.RemoveEndOfRoundBlock(blocker);
	}

	public override List<Cell> GetTargettableCells(Unit unit)
	{
		return unit.Cell.GetNeighbours().FindAll(c => c.IsTaken && CellGrid.IsAttackableCell(c));
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.GrapplerFistsOfFuryDashSound, mLastUser.StageObject.transform.position);
	}
}
