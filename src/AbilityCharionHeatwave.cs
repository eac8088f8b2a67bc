/*
 * Implements a dash: the caster slides up to three cells left or right, and units on cells it
 * enters before the destination are damaged and knocked to a random neighbouring cell off that row
 * unless they block or dodge. DoSkill picks the direction and destination, stores them in
 * heatwaveDir and heatwaveDestination, subscribes to the combat cell-enter event and starts the
 * move. The handler then hits each cell entered until the destination is reached, where it
 * unsubscribes.
 */
using System.Collections.Generic;

public class AbilityCharionHeatwave : BaseSkill
{
    /// <summary>
    /// Set by DoSkill before the handler subscribes; reaching this cell ends the dash's effects.
    /// </summary>
    private Cell heatwaveDestination;
    private int heatwaveDir;

    public AbilityCharionHeatwave(string idName, BaseClass character) : base(character)
    {
        this.IdName = idName;
        this.Name = "Heatwave";
        this.mResourceSkillIcon = string.Empty;
        this.Description = string.Empty;
        this.mDefaultTargetEnemy = true;
        this.CanTargetEmptyCell = true;
        this.mCanOnlyTargetEmptyCell = true;

        this.mDamageType = DamageType.FIRE;
        this.mDamageStrength = 2.7f;
        this.CanWeCrit = false;
        this.mStatEffect = -1;
        this.mStatEffectNumRounds = 0;
        this.mNumRoundsToChangeHP = 0;
        this.mHPChangePerRound = 0;
        this.mFocusCost = BaseSkill.FocusCostAmount[4];
        this.mCooldownRounds = 4;
        this.mResourceSkillAnimation = "Attack3";
        this.IsMovementTypeAbility = true;
        this.StatXP = CharacterEnums.CharacterStats.STR;
        this.CurrentSkillTypeClassification = SkillTypeClassification.RANGE_DMG;
        this.mRange = 2;
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.01f);

        // Right when the clicked cell lies further right than the caster, otherwise left; stored
        // as an int and cast back to HexDirection at each use.
        heatwaveDir = (cell.transform.position.x > user.StageObject.Cell.transform.position.x) ? (int)HexDirection.RIGHT : (int)HexDirection.LEFT;
        // Steps up to three cells in the chosen direction, stopping early at the grid edge.
        heatwaveDestination = user.StageObject.Cell;
        for (int i = 0; i < 3 && heatwaveDestination.GetCelInDirection((HexDirection)heatwaveDir) != null; i++)
        {
            heatwaveDestination = heatwaveDestination.GetCelInDirection((HexDirection)heatwaveDir);
        }
        // At the grid edge there is no cell to move to, so nothing subscribes.
        if (heatwaveDestination == user.StageObject.Cell)
        {
            return;
        }
        // Subscribed only after the destination is known, because the handler compares every
        // entered cell against it.
        EventManager.Instance.OnEnterCombatCellEvent += new EventManager.EnterCombatCell(this.Instance_OnEnterCombatCellEvent);
        user.StageObject.MoveToNewLocationGradually(heatwaveDestination, 0.65f, false, true, 0.7f, 0, false);
    }

    private void Instance_OnEnterCombatCellEvent(Cell cell, BaseClass obj)
    {
        // Events for any other mover are ignored, so other units walking during the dash are not
        // hit.
        if (obj == this.mLastUser)
        {
            var unitOfCell = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
            // The destination itself deals no damage; the handler removes itself here, so later
            // moves of the caster don't trigger hits.
            if (cell == heatwaveDestination)
            {
                EventManager.Instance.OnEnterCombatCellEvent -= this.Instance_OnEnterCombatCellEvent;
                return;
            }
            if (unitOfCell != null)
            {
                if (!CheckForBlockOrDodge(unitOfCell.CharacterClass))
                {
                    bool didWeCrit = false;
                    // Damage uses the fixed 2.7 strength and STR, not the attackStrength passed to
                    // DoSkill.
                    float dmgAmount = this.GetDamageAmount(this.mLastUser, this.mDamageStrength, CharacterEnums.CharacterStats.STR);
                    if (_CheckForCrit(this.mLastUser, unitOfCell.CharacterClass))
                    {
                        didWeCrit = true;
                        dmgAmount = this.GetCritDamageAmount(dmgAmount);
                    }
                    unitOfCell.CharacterClass.TakeDamage(this, this.mDamageType, dmgAmount, this.mLastUser, didWeCrit);

                    List<Cell> mustNotGoHere = new List<Cell>();
                    // Excluding the left and right neighbours keeps the knockback from putting the
                    // unit back on the row the caster is dashing along.
                    mustNotGoHere.Add(unitOfCell.Cell.GetCelInDirection(HexDirection.LEFT));
                    mustNotGoHere.Add(unitOfCell.Cell.GetCelInDirection(HexDirection.RIGHT));
                    cell = CombatEngineTIO.Instance.CellGrid.GetRandomAdjacentCell(unitOfCell.Cell, false, true, mustNotGoHere);

                    FModSounds.Instance.PlayOneShot(FModEvents.StormcallerCycloneImpact, this.mLastUser.StageObject.transform.position);
                    if (cell != null)
                    {
                        unitOfCell.AttemptMoveToNewCell(cell, false, 0f);
                    }
                }
            }

        }
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.CharionBlaze);
    }
}
