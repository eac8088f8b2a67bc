/*
 * Combat skill that hands its hit logic to caller-supplied callbacks instead of applying damage
 * itself. DoSkill runs the base flow, schedules DoAnimation after the configured delay, optionally
 * starts channeling, and grants focus and spirit. The animation then drives DealDamage,
 * MiscCallback and AdditionalDamageCallback, and each of these forwards the caster and the
 * target's character to a delegate. The public check wrappers let those delegates run block, dodge
 * and crit rolls themselves. InitWeaponAttack must run before use, because it sets the name,
 * range, damage type, animation and damage callback.
 */
using UnityEngine;

public class SimpleSkillWithCallback : BaseSkill {
	private FModEvents mSoundEvent;
	private float mDelayBeforeAnimating = 0.1f;
	private string mCastingEffectPrefab = string.Empty;
	/// <summary>
	/// Set only by InitWeaponAttack. DealDamage invokes it directly, so a callback must have been
	/// supplied before the skill deals damage.
	/// </summary>
	private OnHitCallback AugmentDamageCallback;

	public OnHitCallback MiscCB;
	public OnHitCallback AdditionalDamageCB;

	/// <summary>
	/// When false, DealDamage still invokes the damage callback, with a null target, if the
	/// targeted cell is empty.
	/// </summary>
	public bool RequireTargetForCallback = true;
	/// <summary>
	/// Passed to StartChanneling when the animation is bool-driven; it stays -1 unless a caller
	/// sets it.
	/// </summary>
	public int ChannelTurnLength = -1;

	public SimpleSkillWithCallback(string idName, BaseClass character) : base(character) {
		IdName = idName;
	}

	// called on Animation event
	public override void MiscCallback() {
		base.MiscCallback();

		// Passes the target's character, or null when there is no last target, so MiscCB must cope
		// with a null target.
		if (MiscCB != null) {
			if (mLastTarget != null) {
				MiscCB(this, mLastUser, mLastTarget.CharacterClass);
			} else {
				MiscCB(this, mLastUser, null);
			}           
		}
	}

	public override void AdditionalDamageCallback() {
		base.AdditionalDamageCallback();

		// Unlike MiscCallback, nothing is called when there is no target.
		if(AdditionalDamageCB != null && mLastTarget != null) {
			AdditionalDamageCB(this, mLastUser, mLastTarget.CharacterClass);
		}
	}

	public bool CheckForBlockOrDodgeSimple(BaseClass bc) {
		return CheckForBlockOrDodge(bc);
	}

	public bool CheckForCritSimple(BaseClass bc) {
		// Rolls with mLastUser as the attacker against the given character.
		return _CheckForCrit(mLastUser, bc);
	}

	public virtual void InitWeaponAttack(DamageType dmgType, CharacterEnums.CharacterStats dmgStat, string name, string description, float delayBeforeAnimating,
		FModEvents soundEvent, string effectPrefab, int range, string anim, OnHitCallback augmentDamageCallback, SkillTypeClassification classification) {
		Name = name;
		mResourceSkillIcon = "basicAttack";
		Description = description;
		StatXP = dmgStat;
		mDelayBeforeAnimating = delayBeforeAnimating;
		mSoundEvent = soundEvent;
		mCastingEffectPrefab = effectPrefab;
		mRange = range;

		mDefaultTargetEnemy = true;
		mDamageType = dmgType;
		// Zero strength and zero focus cost mean the actual effect of a hit comes from the damage
		// callback.
		mDamageStrength = 0;
		mStatEffect = -1;
		mStatEffectNumRounds = 0;
		mNumRoundsToChangeHP = 0;
		mHPChangePerRound = 0;
		mFocusCost = 0;
		mCooldownRounds = 0;
		mResourceSkillAnimation = anim;
		ExtraRowsEffected = 0;
		ExtraColsEffected = 0;
		CurrentSkillTypeClassification = classification;
		mToolTipInfo.name = Name;
		AugmentDamageCallback = augmentDamageCallback;
	}

	public override string GetTooltipDamage() {
		return Mathf.Round(GetDamageAmount(mLastUser, mDamageStrength, StatXP)).ToString();
	}

	protected override void DealDamage(float attackStrength) {
		Unit delayedUnit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted);

		if (mCastingEffectPrefab != string.Empty) {
			// Mirrors the effect horizontally: the scale is 1 when the target cell is level with
			// or right of the user's cell, and -1 when it is to the left.
			float xScale = mLastCellTargetted.transform.position.x >= mLastUser.StageObject.Cell.transform.position.x ? 1 : -1;
			GameObject effect = GameObject.Instantiate(Loader.Instance.LoadAsset(mCastingEffectPrefab), mLastCellTargetted.transform.position, Quaternion.identity);
			effect.transform.localScale = new Vector3(xScale, 1, 1);
		}

		// The callback is responsible for any damage; this method applies none itself.
		if (delayedUnit != null) {
			BaseClass target = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted).CharacterClass;

			AugmentDamageCallback(this, mLastUser, target);
		} else if(!RequireTargetForCallback) { // this is important for dashes, which don't require a target to call the callback to deal damage
			AugmentDamageCallback(this, mLastUser, null);
		}
	}

	// called on Skill playing animation
	public override void OnPlayAudio() {
		FModSounds.Instance.PlayOneShot(mSoundEvent);
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength) {
		base.DoSkill(user, cell, costsSpirit, attackStrength);

		// The animation is deferred by mDelayBeforeAnimating seconds and invoked by name. The
		// delay is 0.1 unless InitWeaponAttack changed it.
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", mDelayBeforeAnimating);

		// A bool-driven animation marks the skill as channeling and registers the user with
		// ChannelTurnLength.
		if(AnimationIsBool) {
			IsCurrentlyChanneling = true;

			CombatEngineTIO.Instance.StartChanneling(user, ChannelTurnLength);
		}

		CombatEngineTIO.Instance.GenerateFocusAndSpirit(user, FocusSpiritChangeAction.NORMAL_ATTACK);
	}

	// leaving this here because it gives an example of how to do damage manually. Do not use, this is just a placeholder!
	public BaseClass ApplyDmgToTarget(float attackStrength, Cell cellTargeted) {
		Unit target = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cellTargeted);

		if (target != null) {
			BaseClass targetCharacter = target.CharacterClass;

			// Shows the manual order: block or dodge roll, base damage, crit roll and scaling,
			// TakeDamage, then the bleed effect. Null is returned when the hit is avoided or no
			// unit stands in the cell.
			if (!CheckForBlockOrDodge(targetCharacter)) {
				float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength, StatXP);

				bool crit = false;

				if (_CheckForCrit(mLastUser, targetCharacter)) {
					dmgAmount = GetCritDamageAmount(dmgAmount);
					crit = true;
				}

				targetCharacter.TakeDamage(this, mDamageType, dmgAmount, mLastUser, crit);

				if(mLastTarget.CharacterClass.CanBleed) {
					CombatEngineTIO.Instance.CharacterHitByAttack(mLastUser, mLastTarget.CharacterClass, BLOOD_EFFECT.SMALL_AMOUNT, mDamageType);
				}

				return targetCharacter;
			}
		} else if(cellTargeted != null) {
			// An empty but valid cell routes the hit to obstacles instead.
			DealDamageToObstacles(cellTargeted as MyHexagon);
		}

		return null;
	}

	/// <summary>
	/// Returns nothing, so a callback must apply any damage or effects itself.
	/// </summary>
	public delegate void OnHitCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target);
}
