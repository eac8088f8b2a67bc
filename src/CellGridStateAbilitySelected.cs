/*
 * Drives the grid while a unit has a skill chosen and the player is picking its target. Entering
 * computes the skill's targetable cells, filtered by line of sight when the skill requires it. It
 * marks those cells as ally or attack targets and flags enemy units the skill can hit. Hover and
 * selection are passed to the skill for previews. A click on a cell inside the computed range
 * hands that cell to the combat engine as the target. Exiting clears marks, outlines,
 * line-of-sight objects and the skill bar selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal class CellGridStateAbilitySelected : CellGridState
{
    private BaseSkill _skill;
    private Unit _unit;
    /// <summary>
    /// Cells the skill can target, rebuilt by RefreshCellStates; it stays empty if entry returned
    /// early, so every click is then ignored.
    /// </summary>
    private List<Cell> _pathsInRange;
    /// <summary>
    /// Enemy units flagged as reachable on entry, so OnStateExit can reset them to normal.
    /// </summary>
    private List<Unit> _unitsInRange;
    private Cell _unitCell;

    public CellGridStateAbilitySelected(CellGrid cellGrid, Unit unit, BaseSkill skill) : base(cellGrid)
    {
        _skill = skill;
        _unit = unit;
        _pathsInRange = new List<Cell>();
        _unitsInRange = new List<Unit>();
    }

    public override void OnCellClicked(Cell cell)
    {
        // Rejects occupied cells for skills limited to empty cells, and empty cells for skills
        // that cannot target them; a skill allowing both accepts any cell here.
        if ((_skill.CanOnlyTargetEmptyCell && cell.IsTaken) ||
            (!cell.IsTaken && !_skill.CanTargetEmptyCell))
            return; //Can't click this cell, it can only target taken cells.

        IList<BaseClass> playerParty = PartyManager.Instance.GetCurrentParty();
        List<BaseEnemy> enemies = CombatEngineTIO.Instance.GetEnemies();
        List<BaseClass> battleParty = new List<BaseClass>();
        battleParty.AddRange(playerParty);
        for (int i = 0; i < enemies.Count; i++)
        {
            battleParty.Add(enemies[i]);
        }
        // Only cells inside the computed range are accepted; the grid state is replaced before the
        // combat engine receives the target.
        if (_pathsInRange.Contains(cell))
        {
            _cellGrid.CellGridState = new CellGridStateWaitingForInput(_cellGrid, _unit);
            CombatEngineTIO.Instance.CombatTargetSelected(cell);
            FModSounds.Instance.PlayOneShot(FModEvents.MouseClick);
        }
    }


    public override void OnCellDeselected(Cell cell)
    {
        base.OnCellDeselected(cell);
        _skill.OnCellMouseExit(_unit, cell);
        Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
        if (unit != null)
        {
            unit.CharacterClass.StageObject.ShowOutline(false);
        }

        // After the skill's hover handling, range cells are redrawn with their range marking and
        // all other cells are unmarked.
        if (_skill.CanOnlyTargetEmptyCell && cell.IsTaken)
            return;

        foreach (Cell c in _pathsInRange)
        {
            if (_skill.CanOnlyTargetEmptyCell && c.IsTaken)
            {
                continue; //selectable only unoccupied cells but this one is, skip it
            }
            if (_skill.ForUseOnAlly)
            {
                c.MarkAsAllyTargettable();
            }
            else
            {
                c.MarkAsAttackable();
            }
        }

        foreach (Cell c in _cellGrid.Cells.Except(_pathsInRange))
        {
            c.UnMark();
        }
    }

    public override void OnCellMouseOver(Cell cell)
    {
        base.OnCellMouseOver(cell);
        if (_skill.CanOnlyTargetEmptyCell && cell.IsTaken) return;


        if (!_pathsInRange.Contains(cell))
        {
            return;
        }

        _skill.OnCellMouseOver(_unit, cell, _cellGrid);
    }

    public override void OnCellSelected(Cell cell)
    {

        if (_skill.CanOnlyTargetEmptyCell && cell.IsTaken) return;

        base.OnCellSelected(cell);

        if (!_pathsInRange.Contains(cell))
            return;

        _skill.OnCellHighlight(_unit, cell, _cellGrid, true);
    }

    public override void RefreshCellStates()
    {
        // The range comes from the skill, and the line-of-sight pass receives the list by ref, so
        // it may replace it.
        _pathsInRange = _skill.GetTargettableCells(_unit);
        if (_skill.RequiresLineOfSight != LineOfSightType.LOS_NOT_REQUIRED)
        {
            CombatEngineTIO.Instance.CalculateLineOfSight(_skill, ref _pathsInRange);
        }
        else { CombatEngineTIO.Instance.ClearLineOfSightObjects(); }

        IEnumerable<Cell> pathsToUnmark = _cellGrid.Cells.Except(_pathsInRange);
        foreach (Cell c in pathsToUnmark)
        {
            c.UnMark();
        }

        //Marked based on ally or enemy
        foreach (Cell c in _pathsInRange)
        {
            // Occupied cells are skipped for empty-only skills and keep whatever mark they already
            // had.
            if (_skill.CanOnlyTargetEmptyCell && c.IsTaken)
            {
                continue;
            }
            if (_skill.ForUseOnAlly)
            {
                c.MarkAsAllyTargettable();
            }
            else
            {
                c.MarkAsAttackable();
            }
        }
    }

    public override void OnStateEnter()
    {
        base.OnStateEnter();

        _unitCell = _unit.Cell;

        // In the WAITING combat state, no range is computed, no enemies are flagged and the skill
        // bar is not updated.
        if (CombatEngineTIO.Instance.CurrentCombatState == CombatState.WAITING)
        {
            return;
        }

        RefreshCellStates();

        foreach (var unit in _cellGrid.Units)
        {
            // Units sharing the caster's player number are never flagged as reachable enemies.
            if (unit.PlayerNumber.Equals(_unit.PlayerNumber)) continue;

            if (_unit.IsUnitAttackable(unit, _unit.Cell, _skill))
            {
                unit.SetState(new UnitStateMarkedAsReachableEnemy(unit));
                _unitsInRange.Add(unit);
            }
        }

        CombatEngineTIO.Instance.SkillBarUiObject.ShowSelection(_skill);
    }

    public override void OnStateExit()
    {
        CombatEngineTIO.Instance.ClearLineOfSightObjects();
        _unit.OnUnitDeselected();
        foreach (var unit in _unitsInRange)
        {
            // Entries are null-checked because flagged units may be gone by the time the state
            // exits.
            if (unit == null) continue;
            unit.SetState(new UnitStateNormal(unit));
        }
        foreach (var c in _cellGrid.Cells)
        {
            c.UnMark();
        }
        CombatEngineTIO.Instance.SkillBarUiObject.HideSelection();
        CombatEngineTIO.Instance.UpdateTargetUI(null);

        foreach (BaseClass player in PartyManager.Instance.GetCurrentAliveParty())
        {
            player.StageObject.ShowingFriendlyFireWarning = false;
            player.StageObject.ShowOutline(false);
        }

        foreach (BaseClass unit in CombatEngineTIO.Instance.GetEnemies())
        {
            unit.StageObject.ShowOutline(false);
        }
    }
}
