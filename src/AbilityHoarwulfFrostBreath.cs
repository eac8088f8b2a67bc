/*
 * Defines a melee breath that strikes an arc of cells beside the caster and stacks cold debuffs: a
 * first hit slows, and a hit on a unit already slowed or frozen freezes it. GetTargettedCells
 * picks the arc, DealDamage attacks it, and InformFinalDamageAmountDealt adds the debuff for each
 * damaged target.
 */
using System;
using System.Collections.Generic;

public class AbilityHoarwulfFrostBreath : BaseSkill
{
    public AbilityHoarwulfFrostBreath(BaseClass c) : base(c)
    {
        IdName = "FrostBreath";
        Name = "Frost Breath";
        mResourceSkillIcon = string.Empty;
        Description = " ";
        mDefaultTargetEnemy = true;
        mDamageType = DamageType.FREEZE;
        mDamageStrength = 1f;
        mCooldownRounds = 0;
        mResourceSkillAnimation = "Attack1";
        ExtraRowsEffected = 0;
        ExtraColsEffected = 0;
        CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
        mRange = 1;
        StatXP = CharacterEnums.CharacterStats.STR;
        mToolTipInfo.name = Name;
    }

    public override void InformFinalDamageAmountDealt(BaseClass target, float amount)
    {
        base.InformFinalDamageAmountDealt(target, amount);

        // Example: a target carrying a Slow is hit, loses the Slow and gains a two-round Frozen; a
        // target with neither gets a three-round Slow.
        if (target.HasDebuff(ResistType.SLOW) || target.HasDebuff(ResistType.FREEZE))
        {
            target.RemoveDebuffByType(ResistType.SLOW);
            target.AddDebuff(new DebuffFrozen(target, null, 2));
        }
        else
        {
            target.AddDebuff(new DebuffSlow(target, null, 3));
        }
    }

    protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell)
    {
        // The arc centres on the right neighbour when the target is further right than the caster,
        // otherwise on the left.
        return base.GetNeighborCellsInArc(targetCell.transform.position.x > castingCell.transform.position.x ?
            castingCell.GetCelInDirection(HexDirection.RIGHT) : castingCell.GetCelInDirection(HexDirection.LEFT));
    }

    protected override void DealDamage(float attackStrength)
    {
        // Passes strength 1 rather than attackStrength, the CRUSHING resist type and 0.30 as the
        // last argument.
        var targets = base.DoAttackAdjacentCells(this.mLastCellTargetted != null, 1f, ResistType.CRUSHING, 0.30f);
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
