/*
 * Ranged piercing attack whose damage lands only when a projectile reaches the target. DoSkill
 * resets AttackHasFinished, starts a 2.5-second fallback coroutine, runs the base skill, stores
 * FireAtPosition above the target and schedules DoAnimation one second later. ShootArrowAnimHelper
 * looks this skill up by IdName, flies an arrow to FireAtPosition and then calls TargetHitByArrow.
 * That method calls PrepareDamage and plays hit feedback when LastAttackHit is set. If the arrow
 * never arrives, AttackIfProblem calls TargetHitByArrow itself once its wait ends.
 */
using UnityEngine;

using System.Collections; //https://docs.unity3d.com/462/Documentation/Manual/Coroutines.html

public class AbilityArrowShot : BaseSkill
{
    /// <summary>
    /// Point the arrow flies to. DoSkill sets it, and ShootArrowAnimHelper reads it both to aim and
    /// as the tween end point.
    /// </summary>
    public Vector3 FireAtPosition = new Vector3(0, 0, 0);
    public AbilityArrowShot(
            string name,
            WeaponDamageAmount wda,
            BaseClass character)
            : base(character)
    {
        // ShootArrowAnimHelper finds this skill by this exact IdName, so renaming it breaks the
        // arrow lookup.
        IdName = "ArrowAttack";
        Name = name;

        mResourceSkillIcon = string.Empty;
        Description = "Arrow Attack";

        // Maps the weapon tier to the damage window used by GetWeaponDamage; a value not listed
        // leaves both bounds at 0.
        switch (wda)
        {
            case WeaponDamageAmount.BARELY_ANY: mMinDmg = 8; mMaxDmg = 18; break;
            case WeaponDamageAmount.LOW: mMinDmg = 20; mMaxDmg = 35; break;
            case WeaponDamageAmount.MID_LOW: mMinDmg = 45; mMaxDmg = 65; break;
            case WeaponDamageAmount.MID: mMinDmg = 70; mMaxDmg = 90; break;
            case WeaponDamageAmount.MID_HIGH: mMinDmg = 90; mMaxDmg = 110; break;
            case WeaponDamageAmount.HIGH: mMinDmg = 110; mMaxDmg = 130; break;
            case WeaponDamageAmount.DEVASTATING: mMinDmg = 135; mMaxDmg = 150; break;
        }


        mDefaultTargetEnemy = true;
        mDamageType = DamageType.PIERCING;
        mDamageStrength = 2f;

        mStatEffect = -1;
        mStatEffectNumRounds = 0;
        mNumRoundsToChangeHP = 0;
        mHPChangePerRound = 0;
        mFocusCost = 0;
        mCooldownRounds = 0;
        mResourceSkillAnimation = string.Empty;
        ExtraRowsEffected = 0;
        ExtraColsEffected = 0;
        StatXP = CharacterEnums.CharacterStats.DEX;


        CurrentSkillTypeClassification = SkillTypeClassification.RANGE_DMG;

        mRange = 4;
        mToolTipInfo.name = this.Name;
    }

    /// <summary>
    /// Cleared at the start of each DoSkill and set by TargetHitByArrow; the fallback coroutine
    /// reads it to tell whether the arrow already landed.
    /// </summary>
    bool AttackHasFinished = false;
    public void TargetHitByArrow()
    {
        PrepareDamage();
        // LastAttackHit is set true in DealDamage only when damage is actually dealt, so the hit
        // effect and sound play only then.
        if (LastAttackHit == true)
        {
            CombatEngineTIO.Instance.CharacterHitByAttack(mLastUser, mLastTarget.CharacterClass, BLOOD_EFFECT.SMALL_AMOUNT,
                DamageType.PIERCING);
            FModSounds.Instance.PlayOneShot(FModEvents.HitByArrow, mLastTarget.transform.position);

        }
        // Marked finished whether or not the attack hit, so the fallback does not run the hit a
        // second time for this cast.
        AttackHasFinished = true;

    }

    /// <summary>
    /// Safety net started by DoSkill: after 2.5 seconds, if TargetHitByArrow has not run for this
    /// cast, it runs it so the attack still resolves.
    /// </summary>
    IEnumerator AttackIfProblem()
    {
        yield return new WaitForSeconds(2.5f);

        if (AttackHasFinished == false)
        {
            TargetHitByArrow();
        }
    }
    /// <summary>
    /// Both bounds are floats, so the float overload of Random.Range applies and the result can be
    /// any value from mMinDmg to mMaxDmg + 1; a LOW weapon gives 20 to 36.
    /// </summary>
    public float GetWeaponDamage()
    {
        return UnityEngine.Random.Range(mMinDmg, mMaxDmg + 1);
    }


    private float mMinDmg;
    private float mMaxDmg;

    /// <summary>
    /// Works from the targeted cell rather than mLastTarget; damage is scaled by DEX and
    /// mDamageStrength, and a crit passes the amount through GetCritDamageAmount.
    /// </summary>
    protected override void DealDamage(float attackStrength)
    {
        // With no unit on the targeted cell, only obstacles on it take damage.
        var unitOnCell = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted);
        if (unitOnCell == null)
        {
            DealDamageToObstacles(mLastCellTargetted as MyHexagon);
            return;
        }
        BaseClass opponent = unitOnCell.CharacterClass;
        // A blocked or dodged attack leaves LastAttackHit untouched and hits obstacles on the cell
        // instead.
        if (!CheckForBlockOrDodge(opponent))
        {



            float damageAmount = GetDamageAmount(mLastUser, mDamageStrength, CharacterEnums.CharacterStats.DEX);

            bool criticalHit = false;
            if (_CheckForCrit(mLastUser, opponent))
            {
                criticalHit = true;
                damageAmount = GetCritDamageAmount(damageAmount);



            }
            opponent.TakeDamage(this, mDamageType, damageAmount, mLastUser, criticalHit);
            LastAttackHit = true;
        }
        else
        {
            DealDamageToObstacles(mLastCellTargetted as MyHexagon); ;
        }

    }




    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        // Reset before anything else so the fallback coroutine started next tracks this cast only.
        AttackHasFinished = false;
        SystemsManager.Instance.StartChildCoroutine(AttackIfProblem());

        base.DoSkill(user, cell, costsSpirit, attackStrength);

        // With no target, FireAtPosition keeps its previous value, which starts at the origin.
        if (mLastTarget != null)
        {
            // Aims 90 units above the target's stage object position rather than at its pivot.
            FireAtPosition = mLastTarget.CharacterClass.StageObject.transform.position + new Vector3(0, 90f, 0);
        }
        else
        {
            Debug.Log("No target for the arrow to hit");
        }
        // Schedules DoAnimation by name one second later; the damage itself waits for
        // TargetHitByArrow.
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 1.0f);
    }
    public override void PlaySoundsAndCameraMovements()
    {
        if (mLastTarget != null)
        {
            // Queues two camera focus entries on the same target point with different timing
            // values.
            CameraAnimManager.Instance.AddCameraFocus(mLastTarget.CharacterClass.StageObject.GetCameraFocusPosition(),
                   0.15f, 0.55f);
            CameraAnimManager.Instance.AddCameraFocus(mLastTarget.CharacterClass.StageObject.GetCameraFocusPosition(),
                              0.0f, 0.8f);
        }
    }

    public override void OnPlayAudio()
    {
        // The release sound plays at the shooter; the hit sound plays at the target in
        // TargetHitByArrow.
        FModSounds.Instance.PlayOneShot(FModEvents.ArrowReleased, mLastUser.StageObject.transform.position);
    }

}
