/*
 * Performs a single-target crushing melee hit at range 1. DoSkill runs the base setup and
 * schedules DoAnimation after 0.1 s. DealDamage damages the unit on the targeted cell unless it
 * blocks or dodges, or damages obstacles when the cell is empty. OnPlayAudio plays a generic hit
 * sound at the caster.
 */
using UnityEngine;

public class AbilityHouseCommanderPulverize : BaseSkill
{
    public AbilityHouseCommanderPulverize(BaseClass c)
        : base(c)
    {
        Name = "Pulverize";
        mResourceSkillIcon = string.Empty;
        Description = " ";

        mDefaultTargetEnemy = true;
        mDamageType = DamageType.CRUSHING;
        mDamageStrength = 1f;
        mCooldownRounds = 0;
        mResourceSkillAnimation = "Attack0";
        ExtraRowsEffected = 0;
        ExtraColsEffected = 0;
        CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;

        mRange = 1;
        StatXP = CharacterEnums.CharacterStats.STR;

        mToolTipInfo.name = Name;

    }

    protected override void DealDamage(float attackStrength)
    {
        Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted);
        if (unit != null)
        {
            BaseClass enemy = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted).CharacterClass;
            // A successful block or dodge ends the attack with no damage and no crit roll.
            if (!CheckForBlockOrDodge(enemy))
            {
                // Damage is STR-based at strength 1. A crit swaps in GetCritDamageAmount's value
                // and passes the flag on to TakeDamage.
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
            DealDamageToObstacles(mLastCellTargetted as MyHexagon);
        }
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
		FModSounds.Instance.PlayOneShot(FModEvents.GenericHit, mLastUser.StageObject.transform.position);
    }
}
