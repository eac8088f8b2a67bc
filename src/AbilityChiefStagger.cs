/*
 * Performs a crushing melee hit at range 1 that knocks its target back. DoSkill runs the base
 * setup and schedules DoAnimation after 0.1 s. DealDamage pushes the unit on the targeted cell
 * away from the caster and then damages it, or damages obstacles when the cell is empty.
 */
using UnityEngine;

public class AbilityChiefStagger : BaseSkill
{
    public AbilityChiefStagger(BaseClass c)
        : base(c)
    {
        Name = "Stagger";
        mResourceSkillIcon = string.Empty;

        Description = " ";
        mDamageOnKnockbackCollision = true;
        mDefaultTargetEnemy = true;
        mDamageType = DamageType.CRUSHING;
        mDamageStrength = 1f;

        mCooldownRounds = 0;
        mResourceSkillAnimation = "Attack3";
        ExtraRowsEffected = 0;
        ExtraColsEffected = 0;
        CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;

        mRange = 1;
        StatXP = CharacterEnums.CharacterStats.STR;

        mToolTipInfo.name = Name;
        OnHitLandedSound = FModEvents.KickImpact;

    }

    protected override void DealDamage(float attackStrength)
    {
        Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted);
        if (unit != null)
        {
            BaseClass enemy = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted).CharacterClass;
            // A block or dodge skips the push, the crit roll and the damage together.
            if (!CheckForBlockOrDodge(enemy))
            {
                float meleeDamageAmount = GetDamageAmount(mLastUser, mDamageStrength, CharacterEnums.CharacterStats.STR);
                bool wasCrit = false;
                if (_CheckForCrit(mLastUser, enemy))
                {
                    wasCrit = true;
                    meleeDamageAmount = GetCritDamageAmount(meleeDamageAmount);
                }

                // The direction is taken from the caster's cell toward the target's, so the push
                // moves the target away. Because it runs before TakeDamage, the damage is applied
                // after the move attempt.
                unit.AttemptMoveToNewCell(Hexagon.GetHexDirection(mLastUser.StageObject.Cell, unit.Cell));
                enemy.TakeDamage(this, mDamageType, meleeDamageAmount, mLastUser, wasCrit);
            }
        }
        else
        {
            DealDamageToObstacles(mLastCellTargetted as MyHexagon);
        }
    }
    public override void MiscCallback()
    {
        base.MiscCallback();
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        // The sound plays at the caster's position rather than the target's.
        FModSounds.Instance.PlayOneShot(FModEvents.OutlawChiefShieldBreaker, mLastUser.StageObject.transform.position);
    }
}
