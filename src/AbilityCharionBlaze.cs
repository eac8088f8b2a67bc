/*
 * Defines a fire melee skill that strikes an arc of cells on the caster's left or right and leaves
 * each unit it hits burning. DoSkill queues the animation, GetTargettedCells picks the arc and
 * DealDamage strikes it and applies the burn.
 */
using System.Collections.Generic;

public class AbilityCharionBlaze : BaseSkill
{
    public AbilityCharionBlaze(BaseClass c) : base(c)
    {
        IdName = "Blaze";
        Name = "Blaze";
        mResourceSkillIcon = string.Empty;
        Description = " ";
        PreventMovement = false;
        mDamageType = DamageType.FIRE;
        mResourceSkillAnimation = "Attack2";
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
        StatXP = CharacterEnums.CharacterStats.STR;
        mRange = 1;
        mToolTipInfo.name = Name;
    }

    protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell)
    {
        // Only the horizontal side matters: a target whose x is greater than the caster's makes
        // the caster's right neighbour the arc centre, and any other x, equal included, makes it
        // the left one.
        return GetNeighborCellsInArc(targetCell.transform.position.x > castingCell.transform.position.x ?
            castingCell.GetCelInDirection(HexDirection.RIGHT) : castingCell.GetCelInDirection(HexDirection.LEFT));
    }

    protected override void DealDamage(float attackStrength)
    {
        var targets = DoAttackAdjacentCells(mLastCellTargetted != null, attackStrength, ResistType.FIRE, 0);
        for (int i = 0; i < targets.Count; ++i)
        {
            // Each unit returned as hit gets its own three-round burn credited to mLastUser; an
            // empty list applies nothing.
            DebuffBurn buff = new DebuffBurn(targets[i], mLastUser, 3);
            targets[i].AddDebuff(buff);
        }
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.CharionBlaze);
    }
}
