/*
 * Movement skill that swaps the user with an ally one cell away. DoSkill runs the base flow and
 * schedules DoAnimation after 0.1 seconds. DoAnimation starts a coroutine that slides both units
 * toward each other's starting spots. It then calls SwapUnitsPositions and, after a short pause,
 * tells the combat engine the attack animation is complete.
 */
using UnityEngine;
using System.Collections;

public class SwapSkill : PlayerSkill {
	#region constructor
	public SwapSkill(BaseClass c) : base(c) {
		Name = "Swap";
		mResourceSkillIcon = string.Empty;
		Description = "Swap places with an adjacent ally, avoiding any Attacks of Opportunity from an enemy. This will end your turn.";
		mDefaultTargetEnemy = false;
		IsMovementTypeAbility = true;

		mDamageType = DamageType.HOLY;
		mDamageStrength = 0;
		mStatEffect = -1;
		mStatEffectNumRounds = 0;
		mNumRoundsToChangeHP = 0;
		mHPChangePerRound = 0;
		// Costs the third entry of FocusCostAmount.
		mFocusCost = FocusCostAmount[2];
		mCooldownRounds = 0;
		mResourceSkillAnimation = "Attack3";
		CanTargetEmptyCell = false;
		ForUseOnAlly = true;
		CanTargetSelf = false;
		// Range 1 with CanTargetSelf false limits targets to allies one cell away.
		mRange = 1;
		mToolTipInfo.name = Name;
		mToolTipInfo.minimalDetails = true;

		// settings set to false so that miss/crit won't show up in min dets when hovering over this ability 
		// also because there is no hit/crit info about swaps.
		CanWeCrit = false;
		CanBeRedirected = false;
		CurrentSkillTypeClassification = SkillTypeClassification.NONE;
	}


	#endregion

	public override void DoAnimation() {
		SystemsManager.Instance.StartChildCoroutine(SwapAnimation());
	}

	private IEnumerator SwapAnimation() {
		// Start positions and facings are captured first, because both transforms move during the
		// loop.
		Vector3 person1Pos = mLastUser.StageObject.transform.position;
		Vector3 person2Pos = mLastTarget.transform.position;

		bool person1FacingRight = mLastUser.StageObject.IsFacingRight;
		bool person2FacingRight = mLastTarget.CharacterClass.StageObject.IsFacingRight;

		// here to make the facing nice if the heroes are 1 above/below each other. Dont overthink it.
		if (mLastUser.StageObject.Cell.transform.position.x != mLastTarget.Cell.transform.position.x) {
			// Each unit turns toward the other only when their cells differ in x; units stacked
			// vertically keep their facing.
			mLastTarget.CharacterClass.StageObject.SetFacing(mLastUser.StageObject.Cell.transform.position.x > mLastTarget.Cell.transform.position.x);
		}

		if (mLastUser.StageObject.Cell.transform.position.x != mLastTarget.Cell.transform.position.x) {
			mLastUser.StageObject.SetFacing(mLastTarget.Cell.transform.position.x > mLastUser.StageObject.Cell.transform.position.x);
		}

		while (true) {
			int numDone = 0;

			// Moves at 250 units per second and counts as arrived within 1 unit. An arrived unit
			// gets its starting facing back and its Speed parameter set to 0.
			if (Vector2.Distance(mLastUser.StageObject.transform.position, person2Pos) > 1) {
				mLastUser.StageObject.transform.position = Vector3.MoveTowards(mLastUser.StageObject.transform.position, person2Pos, 250 * Time.deltaTime);
				mLastUser.SetAnimFloat("Speed", 100);
			} else {
				mLastUser.StageObject.SetFacing(person1FacingRight);
				mLastUser.SetAnimFloat("Speed", 0);
				numDone++;
			}

			if (Vector2.Distance(mLastTarget.transform.position, person1Pos) > 1) {
				mLastTarget.transform.position = Vector3.MoveTowards(mLastTarget.transform.position, person1Pos, 250 * Time.deltaTime);
				mLastTarget.CharacterClass.SetAnimFloat("Speed", 100);
			} else {
				numDone++;
				mLastTarget.CharacterClass.SetAnimFloat("Speed", 0);
				mLastTarget.CharacterClass.StageObject.SetFacing(person2FacingRight);
			}

			// The loop ends only in a frame where both units have arrived.
			if (numDone == 2) {
				break;
			}

			yield return null;
		}

		mLastUser.StageObject.SwapUnitsPositions(mLastTarget);

		// Short pause before control returns to the combat engine.
		yield return new WaitForSeconds(0.15f);

		CombatEngineTIO.Instance.OnAttackAnimComplete();
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength) {
		base.DoSkill(user, cell, costsSpirit, attackStrength);

		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}
}
