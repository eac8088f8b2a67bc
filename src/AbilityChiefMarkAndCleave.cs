/*
 * Performs a single-target slashing melee hit at range 1. DoSkill runs the base setup and
 * schedules DoAnimation after 0.1 s. DealDamage then damages the unit on the targeted cell unless
 * it blocks or dodges, or damages obstacles when the cell is empty. OnPlayAudio plays the cleave
 * sound at the caster's position.
 */
using UnityEngine;

public class AbilityChiefMarkAndCleave : BaseSkill
{
    public AbilityChiefMarkAndCleave(BaseClass c)
        : base(c)
    {
        Name = "Mark And Cleave";
        mResourceSkillIcon = string.Empty;

        Description = " ";
        mDefaultTargetEnemy = true;
        mDamageType = DamageType.SLASHING;
        mDamageStrength = 1f;

        mCooldownRounds = 0;
        mResourceSkillAnimation = "Attack0";
        ExtraRowsEffected = 0;
        ExtraColsEffected = 0;
        CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;

        mRange = 1;
        StatXP = CharacterEnums.CharacterStats.STR;

        mToolTipInfo.name = Name;
        OnHitLandedSound = FModEvents.HitByAxe;

    }

    protected override void DealDamage(float attackStrength)
    {
        Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted);
        if (unit != null)
        {
            BaseClass enemy = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted).CharacterClass;
            if (!CheckForBlockOrDodge(enemy))
            {
                // Damage scales from the caster's STR at strength 1. On a crit,
                // GetCritDamageAmount replaces the value and the crit flag is passed on to
                // TakeDamage.
                float meleeDamageAmount = GetDamageAmount(mLastUser, mDamageStrength, CharacterEnums.CharacterStats.STR);
                bool wasCrit = false;
                if (_CheckForCrit(mLastUser, enemy))
                {
                    wasCrit = true;
                    meleeDamageAmount = GetCritDamageAmount(meleeDamageAmount);
                }

                enemy.TakeDamage(this, mDamageType, meleeDamageAmount, mLastUser, wasCrit);
            }
        }
        else
        {
            // With no unit on the cell, the cell is passed as a MyHexagon so that obstacles on it
            // take the hit instead.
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
		FModSounds.Instance.PlayOneShot(FModEvents.OutlawChiefCleave, mLastUser.StageObject.transform.position);
    }
}
