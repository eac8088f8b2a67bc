/*
 * Leaps the caster to a free cell beside a target up to three hexes away, then hits the target and
 * knocks it back. DoSkill picks the landing cell before the animation starts, and MiscCallback
 * moves the caster there gradually. DealDamage pushes the unit on the targeted cell away from the
 * caster and deals STR-based damage, or damages obstacles when the cell is empty.
 * CheckIfCanAiTarget reuses the same cell search so that AI choices match what DoSkill can find.
 */
using UnityEngine;

public class AbilityChiefLeapingStrike : BaseSkill
{
    /// <summary>
    /// The landing cell chosen in DoSkill. It is null when no free cell sits next to the target,
    /// and in that case MiscCallback only logs a warning and the caster does not move.
    /// </summary>
    Cell VacantCell;
    public AbilityChiefLeapingStrike(BaseClass c)
        : base(c)
    {
        Name = "Leaping Strike";
        mResourceSkillIcon = string.Empty; 
        Description = " ";

        mDamageOnKnockbackCollision = true;

        mDefaultTargetEnemy = true;
        mDamageType = DamageType.SLASHING;
        mDamageStrength = 1f;
        mCooldownRounds = 0;
        ExtraRowsEffected = 0;
        ExtraColsEffected = 0;
        CurrentSkillTypeClassification = SkillTypeClassification.RANGE_DMG;

        mRange = 3;
        OnHitLandedSound = FModEvents.HitByAxe;
        StatXP = CharacterEnums.CharacterStats.STR;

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

                // The push direction runs from the caster's current cell to the target's, so the
                // target is moved away from the caster before the damage is applied.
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

        if(VacantCell == null)
        {
            Debug.LogWarning("Tried to use LeapingStrike but the cell is null");
            return;
        }
        mLastUser.StageObject.MoveToNewLocationGradually(VacantCell, hasItFinishedMovingCallback: true);
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        // The animation name is reassigned on every use rather than in the constructor, so each
        // cast plays Attack1.
        mResourceSkillAnimation = "Attack1";
        VacantCell = CombatEngineTIO.Instance.CellGrid.GetClosestCellNextToCell(user.StageObject.Cell, cell, false, true);
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }
    public override bool CheckIfCanAiTarget(BaseClass unit)
    {
        // An AI may pick a target only when a free cell next to it can be found from the caster's
        // current position.
        return CombatEngineTIO.Instance.CellGrid.GetClosestCellNextToCell(mLastUser.StageObject.Cell, unit.StageObject.Cell, false, true) != null;
    }

    public override void OnPlayAudio()
    {
		FModSounds.Instance.PlayOneShot(FModEvents.OutlawChiefLeapStrike, mLastUser.StageObject.transform.position);
    }
}
