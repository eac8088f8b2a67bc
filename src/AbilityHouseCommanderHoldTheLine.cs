/*
 * Implements a self-centred pull: enemies within range of the caster are moved into the free cells
 * around it, one enemy per free cell. DealDamage gathers the free neighbours, then walks the enemy
 * list and assigns cells in order until either runs out, so at most six enemies move.
 */
using System;
using System.Collections.Generic;

public class AbilityHouseCommanderHoldTheLine : BaseSkill
{
    public AbilityHouseCommanderHoldTheLine(BaseClass c) : base(c)
    {
        Name = "Hold The Line";
        mResourceSkillIcon = string.Empty;
        Description = " ";
        PreventMovement = true;
        mDamageType = DamageType.NONE;
        mResourceSkillAnimation = "Attack1";
        CurrentSkillTypeClassification = SkillTypeClassification.BUFF_SELF;
        StatXP = CharacterEnums.CharacterStats.CHA;
        mRange = 3;
        mToolTipInfo.name = Name;
    }

    protected override void DealDamage(float attackStrength)
    {
        var cells_to_go = new List<Cell>();
        var rightUp = mLastUser.StageObject.Cell.GetCelInDirection(HexDirection.RIGHT_UP);
        var rightDwn = mLastUser.StageObject.Cell.GetCelInDirection(HexDirection.RIGHT_DOWN);
        var leftUp = mLastUser.StageObject.Cell.GetCelInDirection(HexDirection.LEFT_UP);
        var leftDn = mLastUser.StageObject.Cell.GetCelInDirection(HexDirection.LEFT_DOWN);
        var right = mLastUser.StageObject.Cell.GetCelInDirection(HexDirection.RIGHT);
        var left = mLastUser.StageObject.Cell.GetCelInDirection(HexDirection.LEFT);
        
        // A neighbour is usable only if it exists on the grid and is not taken; the checks fill
        // the list in the fixed order right-up, right-down, left-up, left-down, right, left.
        if (rightUp != null && !rightUp.IsTaken) cells_to_go.Add(rightUp);
        if (rightDwn != null && !rightDwn.IsTaken) cells_to_go.Add(rightDwn);
        if (leftUp != null && !leftUp.IsTaken) cells_to_go.Add(leftUp);
        if (leftDn != null && !leftDn.IsTaken) cells_to_go.Add(leftDn);
        if (right != null && !right.IsTaken) cells_to_go.Add(right);
        if (left != null && !left.IsTaken) cells_to_go.Add(left);
        
        int current_cell = 0;
        foreach (var enemy in CombatEngineTIO.Instance.GetEnemies())
        {
            // Example: with two free neighbours and four enemies in range, the first two in
            // GetEnemies order are moved and the loop stops before the third.
            if (current_cell >= cells_to_go.Count) break;
            // mLastUser is skipped should it appear among the enemies; distance is measured with
            // GetDistance against mRange, which the constructor sets to 3.
            if (enemy != mLastUser && enemy.StageObject.Cell.GetDistance(mLastUser.StageObject.Cell) <= mRange)
            {
                // The second-last argument is 1 when the caster faces right and -1 otherwise.
                enemy.StageObject.MoveToNewLocationGradually(cells_to_go[current_cell], 1f, true, true, 0f, mLastUser.StageObject.IsFacingRight ? 1 : -1, false);
                current_cell++;
            }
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
