/*
 * Marks an enemy with a charge that reacts to later damage from other skills. A cast shows a
 * static effect on the target, and each static or proc effect is linked back to this skill through
 * AbilityArtPrefabBase.Skill. On a first landed hit, AdditionalDamageCallback locks the ability on
 * the target, starts a reminder loop, hooks damage and death events, and then deals scaled damage.
 * Once the stack count is 2 or more, it instead stuns the marked character, deals full damage and
 * clears the mark. IncreaseStack adds a stack per qualifying damage event, holds the round end
 * with a blocker, and queues one end-of-turn resolution that plays pulse or full-blast feedback
 * and then releases the blocker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbilityLightningRod : PlayerSkill
{
    private int mCurrentStack;

    private float mTotalDamageTaken;

    private BaseClass mMarkedCharacter;

    private bool mHit;

    /// <summary>
    /// ShortGuid.Empty means no round-end blocker is held; IncreaseStack ignores damage while one
    /// is held, and each release sets the field back to Empty.
    /// </summary>
    private ShortGuid mEndOfRoundBlocker = ShortGuid.Empty;

    public AbilityLightningRod(BaseClass c)
        : base(c)
    {
        UpgradeData.SetMaxUses(3);
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
        Name = "Static Charge";
        mResourceSkillIcon = "StaticCharge";
        Description = "The target becomes charged with electricity. All attacks against the target build a Charge Stack and shock the enemy for [dmg] lightning damage. After 2 Charge Stacks are accumulated, the target takes additional damage and is stunned.";
        CanTargetEmptyCell = false;
        mDefaultTargetEnemy = true;
        CanTargetAlly = false;
        ForUseOnAlly = false;
        mDamageType = DamageType.LIGHTNING;
        mDamageStrength = 0.35f;
        mFocusCost = BaseSkill.FocusCostAmount[2];
        mCooldownRounds = 2;
        RequiresLineOfSight = LineOfSightType.LOS_NOT_REQUIRED;
        mRange = 3;
        mResourceSkillAnimation = "Attack4";
        mToolTipInfo.name = Name;
        mToolTipInfo.aoeDetails = "1";
        mToolTipInfo.range = mRange.ToString();
        mToolTipInfo.castTimeInfo = "Instant";
    }

    protected override void DealDamage(float attackStrength)
    {
        BaseClass characterClass = mLastTarget.CharacterClass;
        ShowStaticOnCharacter(mLastTarget.CharacterClass.StageObject.GetCenterOfCharacterWorldPos());
    }

    private void ShowStaticOnCharacter(Vector3 pos)
    {
        GameObject gameObject = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Stormcaller/StaticCharge/staticCharge.prefab"), pos, Quaternion.identity);
        gameObject.transform.GetChild(0).GetComponent<AbilityArtPrefabBase>().Skill = this;
    }

    public void OnCharacterDeath(BaseClass character)
    {
        if (character == mMarkedCharacter)
        {
            mMarkedCharacter = null;
            EventManager.Instance.OnCharacterDiedEvent -= OnCharacterDeath;
            EventManager.Instance.OnBaseClassTakeDamageEvent -= IncreaseStack;
            // Releasing a held blocker here keeps the round from waiting on a stack whose target
            // has died.
            CombatEngineTIO.Instance.RemoveEndOfRoundBlock(mEndOfRoundBlocker);
            mEndOfRoundBlocker = ShortGuid.Empty;
        }
    }

    public override void AdditionalDamageCallback()
    {
        if (mCurrentStack >= 2)
        {
            // In the stun branch the stack is zeroed and the mark cleared, so IncreaseStack's mark
            // check ignores further damage events until the next cast.
            mCurrentStack = 0;
            DebuffDisabled debuff = new DebuffDisabled(mMarkedCharacter, null);
            mMarkedCharacter.AddDebuff(debuff);
            // Uses the full mDamageStrength with no crit roll and no quartering, unlike the scaled
            // hit below.
            float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength, StatXP);
            mMarkedCharacter.TakeDamage(this, DamageType.LIGHTNING, dmgAmount, mLastUser, false);
            mMarkedCharacter = null;
            EventManager.Instance.OnCharacterDiedEvent -= OnCharacterDeath;
        }
        else
        {
            // While mHit is false, each callback rolls block or dodge again; after the first
            // success the rolls stop for the rest of the cast.
            if (!mHit && !CheckForBlockOrDodge(mLastTarget.CharacterClass))
            {
                mHit = true;
                SystemsManager.Instance.StartChildCoroutine(ReminderRoutine());
                EventManager.Instance.OnCharacterDiedEvent += OnCharacterDeath;
                mLastTarget.AddAbilityLock(Name);
            }
            if (mHit)
            {
                // Strength grows with the stack. With mDamageStrength 0.35, stack 0 uses 0.35 ×
                // 1/3 ≈ 0.117 and stack 1 uses 0.35 × 2/3 ≈ 0.233. The amount from
                // GetDamageAmount, crit-boosted if rolled, is then quartered.
                float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength * ((float)(mCurrentStack + 1) / 3f), StatXP);
                bool didWeCrit = false;
                if (_CheckForCrit(mLastUser, mLastTarget.CharacterClass))
                {
                    didWeCrit = true;
                    dmgAmount = GetCritDamageAmount(dmgAmount);
                }
                mLastTarget.CharacterClass.TakeDamage(this, mDamageType, dmgAmount * 0.25f, mLastUser, didWeCrit);
            }
            if (mHit && mCurrentStack == 0)
            {
                EventManager.Instance.OnBaseClassTakeDamageEvent += IncreaseStack;
            }
        }
    }

    private void DealStackIncreaseDamage(BaseClass bc)
    {
        // The listener removes itself, so each queued stack resolves once.
        EventManager.Instance.RemoveEndOfTurnCombatListener(DealStackIncreaseDamage);
        SystemsManager.Instance.StartChildCoroutine(DealStackIncreaseDamageCoroutine());
    }

    private IEnumerator ReminderRoutine()
    {
        // The mark is checked again after each four-second wait because it can be cleared during
        // the wait.
        while (mMarkedCharacter != null)
        {
            yield return new WaitForSeconds(4f);
            if (mMarkedCharacter != null)
            {
                UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Stormcaller/StaticCharge/staticChargeReminder.prefab"), mMarkedCharacter.StageObject.GetCenterOfCharacterWorldPos(), Quaternion.identity);
            }
        }
    }

    private IEnumerator DealStackIncreaseDamageCoroutine()
    {
        yield return new WaitForSeconds(0.25f);
        // A stack of 3 or more unhooks IncreaseStack and spawns the proc effect; lower stacks only
        // pulse the static effect.
        if (mCurrentStack >= 3)
        {
            Debug.Log("Static Charge full blast Proc!");
            FModSounds.Instance.PlayOneShot(FModEvents.StormcallerStaticChargeFullBlast, mLastTarget.transform.position);
            EventManager.Instance.OnBaseClassTakeDamageEvent -= IncreaseStack;
            if (mMarkedCharacter != null && mMarkedCharacter.StageObject != null)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Stormcaller/StaticCharge/staticChargeProc.prefab"), mMarkedCharacter.StageObject.GetCenterOfCharacterWorldPos(), Quaternion.identity);
                gameObject.transform.GetChild(0).GetComponent<AbilityArtPrefabBase>().Skill = this;
            }
        }
        else
        {
            Debug.Log("Static charge stack increased to = " + mCurrentStack);
            if (mMarkedCharacter != null && mMarkedCharacter.StageObject != null)
            {
                FModSounds.Instance.PlayOneShot(FModEvents.StormcallerStaticChargePulse, mLastTarget.transform.position);
                ShowStaticOnCharacter(mMarkedCharacter.StageObject.GetCenterOfCharacterWorldPos());
            }
        }
        // The blocker is released 0.75 seconds after resolution started, letting the round end.
        yield return new WaitForSeconds(0.5f);
        CombatEngineTIO.Instance.RemoveEndOfRoundBlock(mEndOfRoundBlocker);
        mEndOfRoundBlocker = ShortGuid.Empty;
    }

    private void IncreaseStack(BaseClass user, BaseSkill skill, float damageTaken)
    {
        // Counts only damage to the marked character from a skill other than this one, and only
        // while no blocker is held, so at most one stack is added per resolution cycle.
        if (skill != null && mMarkedCharacter != null && user != null && mMarkedCharacter.UNIQUE_ID == user.UNIQUE_ID && skill != this && mEndOfRoundBlocker == ShortGuid.Empty)
        {
            mCurrentStack++;
            mEndOfRoundBlocker = CombatEngineTIO.Instance.AddEndOfRoundBlock("Static charge dmg");
            EventManager.Instance.AddEndOfTurnCombatListener(DealStackIncreaseDamage);
        }
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        // Each cast restarts the stack count and hit flag, and marks the current target.
        mCurrentStack = 0;
        mHit = false;
        mMarkedCharacter = mLastTarget.CharacterClass;
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation");
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.StormcallerStaticCharge, mLastUser.StageObject.transform.position);
    }

    public override List<Cell> GetTargettableCells(Unit unit)
    {
        List<Cell> availableTargets = unit.GetAvailableTargets(CombatEngineTIO.Instance.CellGrid.Cells, this);
        for (int i = 0; i < availableTargets.Count; i++)
        {
            Unit unitOfCell = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(availableTargets[i]);
            // Characters already carrying this skill's ability lock can't be targeted again; i--
            // keeps the index on the element that shifts into the removed slot.
            if (unitOfCell != null && unitOfCell.GetDoesAbilityLockExist(Name))
            {
                availableTargets.RemoveAt(i--);
            }
        }
        return availableTargets;
    }
}
