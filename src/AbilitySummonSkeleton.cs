/*
 * Summons random units from a fixed list onto the targeted cell, records them as the caster's
 * summons, then fires an optional callback. DoSkill runs the base skill and schedules DoAnimation
 * 0.1 seconds later. DealDamage deals no damage and only performs the summons.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbilitySummonSkeleton : BaseSkill
{
    public FModEvents Sound = FModEvents.SoulConjurerSummon;

    public delegate void SummonCB();
    /// <summary>
    /// Optional hook invoked once after each batch of summon attempts, even when nothing was
    /// summoned.
    /// </summary>
    SummonCB Callback;
    public List<EnemyIds> PotentialSummons = new List<EnemyIds>();
    public int NumSummonsPerCast = 1;

    public AbilitySummonSkeleton(BaseClass c, EnemyIds[] ids, int numSummons, SummonCB cb) : base(c)
    {
        Callback = cb;

        // Copies the ids into a new list; it must hold at least one entry because DealDamage
        // indexes it with Random.Range(0, Count).
        PotentialSummons = new List<EnemyIds>(ids);
        NumSummonsPerCast = numSummons;

        Name = "Raise the Dead";
        mResourceSkillIcon = string.Empty;
        Description = " ";
        mDefaultTargetEnemy = true;
        CanWeCrit = false;
        mDamageType = DamageType.DARK;
        mDamageStrength = 0f;
        mDamageOnKnockbackCollision = false;
        mFocusCost = FocusCostAmount[1];
        mCooldownRounds = 0;
        mResourceSkillAnimation = "Attack1";
        ExtraRowsEffected = 0;
        ExtraColsEffected = 0;
        CurrentSkillTypeClassification = SkillTypeClassification.SUMMON_UNIT;
        mRange = 1;
        StatXP = CharacterEnums.CharacterStats.STR;
        mToolTipInfo.name = this.Name;
    }

    protected override void DealDamage(float attackStrength)
    {
        for (int i = 0; i < NumSummonsPerCast; i++)
        {
            // Checked before each summon, so a caster that reaches its limit partway through stops
            // the loop early.
            if (!mLastUser.CanWeSummonUnits)
                break;

            // The int overload of Random.Range excludes the upper bound, so with three ids the
            // index is 0, 1 or 2.
            BaseClass summon = CombatEngineTIO.Instance.AddEnemyToCurrentEncounter(PotentialSummons[Random.Range(0, PotentialSummons.Count)], mLastCellTargetted);
            // A null result means the encounter did not add the unit; only real units are recorded
            // as summons.
            if (summon != null)
                mLastUser.AddSummon(summon);
        }

        if (Callback != null)
            Callback();
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(this.Sound);
    }

}
