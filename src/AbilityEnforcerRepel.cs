/*
 * Performs a melee strike whose effect alternates between uses. One use deals three quarters of
 * the STR-based damage. The next plays a thud, pushes the target away from the caster and deals
 * one quarter, and then the pattern repeats. DoSkill schedules DoAnimation after 0.1 s, and
 * DealDamage does the work.
 */
using UnityEngine;

public class AbilityEnforcerRepel : BaseSkill
{
    /// <summary>
    /// Starts false, so the first resolved use is the 75% hit. The value belongs to this skill
    /// instance and is shared across whatever targets it hits.
    /// </summary>
    bool mPushOnAttack;
    public AbilityEnforcerRepel(BaseClass c)
        : base(c)
    {
        Name = "Repel";
        mResourceSkillIcon = string.Empty;

        Description = " ";
        mDefaultTargetEnemy = true;

        mDamageType = DamageType.SLASHING;
        mDamageStrength = 1f;

        mDamageOnKnockbackCollision = false;

        mFocusCost = FocusCostAmount[1];
        mCooldownRounds = 0;
        mResourceSkillAnimation = "Attack1";
        ExtraRowsEffected = 0;
        ExtraColsEffected = 0;
        CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;

        mRange = 1;
        StatXP = CharacterEnums.CharacterStats.INT;

        mToolTipInfo.name = Name;

    }

    protected override void DealDamage(float attackStrength)
    {
        Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted);
        if (unit != null)
        {
            BaseClass enemy = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted).CharacterClass;
            if (!CheckForBlockOrDodge(enemy))
            {
                float meleeDamageAmount = GetDamageAmount(mLastUser, mDamageStrength, CharacterEnums.CharacterStats.STR);
                bool wasCrit = false;
                if (_CheckForCrit(mLastUser, enemy))
                {
                    wasCrit = true;
                    meleeDamageAmount = GetCritDamageAmount(meleeDamageAmount);
                }

                if (mPushOnAttack)
                {
                    FModSounds.Instance.PlayOneShot(FModEvents.OutlawEnforcerBackhandThud);
                    unit.AttemptMoveToNewCell(Hexagon.GetHexDirection(mLastUser.StageObject.Cell, unit.Cell));
                    // Example: with 20 damage after the crit roll, the push use deals 5 and the
                    // plain use deals 15.
                    enemy.TakeDamage(this, mDamageType, meleeDamageAmount * 0.25f, mLastUser, wasCrit);
                }
                else
                {
                    enemy.TakeDamage(this, mDamageType, meleeDamageAmount * 0.75f, mLastUser, wasCrit);
                }
            }
        }
        else
        {
            DealDamageToObstacles(mLastCellTargetted as MyHexagon);
        }
        // The toggle flips after every resolution, including blocked or dodged hits and empty
        // cells. So a push use that misses still hands the next use the 75% hit.
        mPushOnAttack = !mPushOnAttack;
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.HitByAxe);
    }
}
