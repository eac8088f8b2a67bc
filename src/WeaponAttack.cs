/*
 * Basic weapon attack. The InitWeaponAttack overloads fill in defaults and all end in the full
 * version. The full version sets presentation, range and damage type, and maps a
 * WeaponDamageAmount tier to a min and max damage pair. DoSkill schedules DoAnimation and grants
 * focus and spirit. DealDamage then rolls block or dodge and crit, lets an optional callback
 * rewrite the amount, and applies it through a delayed coroutine. InformFinalDamageAmountDealt
 * later forwards the final amount to the other optional callback, with DidLastAttackCrit shared
 * between these steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponAttack : PlayerSkill {
	private float mMinDmg;
	public float MinDmg {
		get { return mMinDmg; }
	}

	private float mMaxDmg;
	public float MaxDmg {
		get { return mMaxDmg; }
	}

	private FModEvents mSoundEvent;

	private float mDelayBeforeAnimating = 0.1f;
	private string mCastingEffectPrefab = string.Empty;
	private OnHitCallback HitCallback;
	private OnHitCallback AugmentDamageCallback;

	/// <summary>
	/// Reset on every DealDamage call. It is read later by the delayed damage coroutine and by
	/// InformFinalDamageAmountDealt.
	/// </summary>
	private bool DidLastAttackCrit;

	/// <summary>
	/// When false, DealDamage skips the block or dodge roll, so a unit in the target cell cannot
	/// avoid the hit.
	/// </summary>
	public bool CanEvade = true;

	public WeaponDamageAmount WeaponDamageAmount { get; private set; }

	/// <summary>
	/// Seconds between DealDamage and the target actually taking damage.
	/// </summary>
	public float OnHitTakeDamageDelayTime = 0;

	#region constructors

	public WeaponAttack(BaseClass character) : base(character) {
		// Only this constructor calls SetMaxUses(-1); the IdName constructor leaves UpgradeData as
		// the base class set it.
		UpgradeData.SetMaxUses(-1);
	}

    public WeaponAttack(string idName, BaseClass character) : base(character) {
        IdName = idName;
    }

	public void InitWeaponAttack(DamageType dmgType, CharacterEnums.CharacterStats dmgStat, string name, string description, WeaponDamageAmount wda) {
		// Defaults: no delay, FModEvents.Count as the sound, no effect prefab, range 1, "Attack0"
		// and no callbacks.
		InitWeaponAttack(dmgType, dmgStat, name, description, wda, 0, FModEvents.Count, string.Empty, 1, "Attack0", null, null);
	}

	public void InitWeaponAttack(DamageType dmgType, CharacterEnums.CharacterStats dmgStat, string name, string description, WeaponDamageAmount wda, float delayBeforeAnimating) {
		InitWeaponAttack(dmgType, dmgStat, name, description, wda, delayBeforeAnimating, FModEvents.Count, string.Empty, 1, "Attack0", null, null);
	}
	public void InitWeaponAttack(DamageType dmgType, CharacterEnums.CharacterStats dmgStat, string name, string description, WeaponDamageAmount wda, float delayBeforeAnimating,
		FModEvents soundEvent) {
		InitWeaponAttack(dmgType, dmgStat, name, description, wda, delayBeforeAnimating, soundEvent, string.Empty, 1, "Attack0", null, null);
	}

	public void InitWeaponAttack(DamageType dmgType, CharacterEnums.CharacterStats dmgStat, string name, string description, WeaponDamageAmount wda, float delayBeforeAnimating,
		FModEvents soundEvent, string effectPrefab, int range, string anim, OnHitCallback sendDamageTotalCb, OnHitCallback augmentDamageCallback) {
		Name = name;
		mResourceSkillIcon = "basicAttack";
		Description = description;
		StatXP = dmgStat;
		mDelayBeforeAnimating = delayBeforeAnimating;
		mSoundEvent = soundEvent;
		mCastingEffectPrefab = effectPrefab;
		mRange = range;

		// Maps the tier to a damage range, e.g. MID gives 70 to 90. A value with no case keeps the
		// previous pair, which starts at 0.
		switch (wda) {
			case WeaponDamageAmount.BARELY_ANY:
				mMinDmg = 8;
				mMaxDmg = 18;
				break;
			case WeaponDamageAmount.LOW:
				mMinDmg = 20;
				mMaxDmg = 35;
				break;
			case WeaponDamageAmount.MID_LOW:
				mMinDmg = 45;
				mMaxDmg = 65;
				break;
			case WeaponDamageAmount.MID:
				mMinDmg = 70;
				mMaxDmg = 90;
				break;
			case WeaponDamageAmount.MID_HIGH:
				mMinDmg = 90;
				mMaxDmg = 110;
				break;
			case WeaponDamageAmount.HIGH:
				mMinDmg = 110;
				mMaxDmg = 130;
				break;
			case WeaponDamageAmount.DEVASTATING:
				mMinDmg = 135;
				mMaxDmg = 150;
				break;
		}

		mDefaultTargetEnemy = true;
		mDamageType = dmgType;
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

		// The classification is fixed to MELEE_DMG whatever the range.
		CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
		mToolTipInfo.name = Name;

		HitCallback = sendDamageTotalCb;
		AugmentDamageCallback = augmentDamageCallback;
	}
	#endregion

	public override string GetTooltipDamage() {
		return Mathf.Round(GetDamageAmount(mLastUser, mDamageStrength, StatXP)).ToString();
	}

	/// <summary>
	/// Gets the weapon damage for better damage calculations in things like blocking
	/// </summary>
	/// <returns>The weapon damage.</returns>
	public float GetWeaponDamage() {
		// Returns the upper bound of the tier, e.g. 130 for HIGH.
		return mMaxDmg;
	}

	protected override void DealDamage(float attackStrength) {
		Unit delayedUnit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted);

		DidLastAttackCrit = false;

		// The effect is mirrored to -1 on x when the target cell lies left of the user's cell.
		if (mCastingEffectPrefab != string.Empty && mCastingEffectPrefab != null) {
			float xScale = mLastCellTargetted.transform.position.x >= mLastUser.StageObject.Cell.transform.position.x ? 1 : -1;
			GameObject effect = GameObject.Instantiate(Loader.Instance.LoadAsset(mCastingEffectPrefab), mLastCellTargetted.transform.position, Quaternion.identity);
			effect.transform.localScale = new Vector3(xScale, 1, 1);
		}

		if (delayedUnit != null) {
			BaseClass target = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted).CharacterClass;

			// Short-circuit: with CanEvade false, CheckForBlockOrDodge is never called.
			if (!CanEvade || !CheckForBlockOrDodge(target)) {
				float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength, StatXP);

				if (_CheckForCrit(mLastUser, target)) {
					DidLastAttackCrit = true;
					dmgAmount = GetCritDamageAmount(dmgAmount);
				}
				if (AugmentDamageCallback != null) {
					// The augment callback receives the crit flag and the post-crit amount, and
					// its return value replaces the damage.
					dmgAmount = AugmentDamageCallback(target, DidLastAttackCrit, dmgAmount);
				}

				// Damage is applied in a coroutine, so the target is hurt only after
				// OnHitTakeDamageDelayTime.
				SystemsManager.Instance.StartChildCoroutine(TakeDamageOnDelay(target, dmgAmount, DidLastAttackCrit));
			}
		} else if (mLastCellTargetted != null) {
			// An empty but valid cell sends the hit to obstacles instead.
			DealDamageToObstacles(mLastCellTargetted as MyHexagon);
		}
	}

	private IEnumerator TakeDamageOnDelay(BaseClass character, float dmgAmount, bool crit) {
		yield return new WaitForSeconds(OnHitTakeDamageDelayTime);
		character.TakeDamage(this, mDamageType, dmgAmount, mLastUser, DidLastAttackCrit);

		if(character.CanBleed) {
			// Targets that can bleed get a medium blood effect after the damage.
			CombatEngineTIO.Instance.CharacterHitByAttack(mLastUser, character, BLOOD_EFFECT.MEDIUM_AMOUNT, mDamageType);
		}
	}

	/// <summary>
	/// informs the skill how much total damage it did so the skill can react (ex: gain some healing)
	/// </summary>
	/// <param name="target">target that was attacked</param>
	/// <param name="amount">amount of damage taken</param>
	public override void InformFinalDamageAmountDealt(BaseClass target, float amount) {
		base.InformFinalDamageAmountDealt(target, amount);

		if (HitCallback != null) {
			// The amount is truncated to an int, and the callback's return value is discarded.
			HitCallback(target, DidLastAttackCrit, (int)amount);
		}
	}

	//called on skill playing animation
	public override void OnPlayAudio() {
		FModSounds.Instance.PlayOneShot(mSoundEvent);
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength) {
		base.DoSkill(user, cell, costsSpirit, attackStrength);

		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", mDelayBeforeAnimating);

		CombatEngineTIO.Instance.GenerateFocusAndSpirit(user, FocusSpiritChangeAction.NORMAL_ATTACK);
	}

	/// <summary>
	/// One signature serves both callbacks: the augment callback's return value becomes the damage,
	/// while the hit callback's return value is ignored.
	/// </summary>
	public delegate float OnHitCallback(BaseClass target, bool didWeCrit, float damageDealt);
}
