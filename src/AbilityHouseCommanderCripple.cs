/*
 * Defines a one-range melee attack that hits an arc of cells on the caster's left or right for
 * crushing damage, with no extra on-damage effect. DoSkill queues the animation, and DealDamage
 * plays the hit sound only when at least one unit was struck.
 */
using System;
using System.Collections.Generic;

public class AbilityHouseCommanderCripple : BaseSkill
{
    public AbilityHouseCommanderCripple(BaseClass c) : base(c)
    {
        Name = "Cripple";
        mResourceSkillIcon = string.Empty;
        Description = " ";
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
    }

    /// <summary>
    /// The empty override adds nothing after damage and does not call the base version.
    /// </summary>
    protected override void OnDamageAdditional(BaseClass target, float dmgAmount, bool didWeCrit)
    {
    }
    protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell)
    {
        // A greater x on the target makes the caster's right neighbour the arc centre; an equal or
        // smaller x makes it the left one.
        return base.GetNeighborCellsInArc(targetCell.transform.position.x > castingCell.transform.position.x ?
            castingCell.GetCelInDirection(HexDirection.RIGHT) : castingCell.GetCelInDirection(HexDirection.LEFT));
    }

    protected override void DealDamage(float attackStrength)
    {
        // Strength is fixed at 1, so attackStrength does not scale this hit.
        var targets = base.DoAttackAdjacentCells(this.mLastCellTargetted != null, 1f, ResistType.CRUSHING, 0f);
        if (targets.Count > 0)
        {
            FModSounds.Instance.PlayOneShot(FModEvents.Count, this.mLastUser.StageObject.transform.position);
        }
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.Count, this.mLastUser.StageObject.transform.position);
    }
}
