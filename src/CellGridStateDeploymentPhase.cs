/*
 * Lets the player rearrange their party on a strip of hexes before combat. Entering spawns a
 * deployment UI and collects a band of cells on the starting side. Clicking a party member's cell
 * picks that unit up, and hovering previews its new spot while pushing aside any ally already
 * there. A second click commits the move and updates the occupied flags. Exiting destroys the UI.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal class CellGridStateDeploymentPhase : CellGridState
{
    /// <summary>
    /// Unit picked up by the first click; it is null when nothing is held.
    /// </summary>
    private Unit _unitBeingDragged;
    /// <summary>
    /// Deployment cells, filled once on entry; every handler ignores cells outside this list.
    /// </summary>
    private List<Cell> Hexes = new List<Cell>();
    private GameObject DeploymentUi;
    public CellGridStateDeploymentPhase(CellGrid cellGrid) : base(cellGrid)
    {
    }

    public override void RefreshCellStates()
    {
    }

    public override void OnCellClicked(Cell cell)
    {
        if (Hexes.Contains(cell))
        {
            //swap spots or just place unit on void tile
            if (_unitBeingDragged != null)
            {
                // If another ally stands on the target cell, that ally moves to the cell closest
                // to its position, which is then marked taken and restored to full opacity.
                if (cell.IsTaken && _unitBeingDragged.CharacterClass.StageObject.Cell != cell)
                {
                    foreach (var player in PartyManager.Instance.GetCurrentAliveParty())
                    {
                        if (player.StageObject.Cell == cell)
                        {
                            Cell closestCell = _cellGrid.GetClosestCellToPosition(player.StageObject.transform.position, true);
                            player.StageObject.transform.position = closestCell.transform.position;
                            player.StageObject.CharacterSprite.material.color = new Color(1.0f, 1.0f, 1.0f, 1);
                            player.StageObject.Cell = closestCell;
                            closestCell.IsTaken = true;
                        }
                    }
                }
                // The old cell is freed before the unit is reassigned, so the occupied flags
                // follow the move.
                _unitBeingDragged.CharacterClass.StageObject.Cell.IsTaken = false;
                _unitBeingDragged.CharacterClass.StageObject.Cell = cell;
                cell.IsTaken = true;
                (cell as MyHexagon).MarkAsAllyTarget();
                _unitBeingDragged = null;
            }
            else
            {
                //select this unit;
                Unit unit = _cellGrid.GetUnitOfCell(cell);
                if (unit != null)
                {
                    _unitBeingDragged = unit;
                    (cell as MyHexagon).MarkAsAllyTarget();
                }
            }
        }
    }

    public override void OnCellDeselected(Cell cell)
    {
        if (Hexes.Contains(cell))
        {
            cell.MarkAsOutOfRange();
        }
    }

    public override void OnCellSelected(Cell cell)
    {
        if (Hexes.Contains(cell))
        {
            cell.MarkMoveTarget();
            foreach (var player in PartyManager.Instance.GetCurrentAliveParty())
            {
                // Every party member returns to its own cell at full opacity first, which undoes
                // the previous hover preview.
                player.StageObject.transform.position = player.StageObject.Cell.transform.position;
                player.StageObject.CharacterSprite.material.color = new Color(1.0f, 1.0f, 1.0f, 1);
            }
            if (_unitBeingDragged != null)
            {
                _unitBeingDragged.transform.position = cell.transform.position;
                //push away the unit that's allied
                foreach (var player in PartyManager.Instance.GetCurrentAliveParty())
                {
                    if (player != _unitBeingDragged.CharacterClass && player.StageObject.Cell == cell)
                    {
                        player.StageObject.transform.position = _cellGrid.GetClosestCellToPosition(cell.transform.position, true).transform.position;
                        // The displaced ally is drawn at half opacity to show it is only a
                        // preview.
                        player.StageObject.CharacterSprite.material.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
                    }
                }
                //highlight the hex tile
                (cell as MyHexagon).MarkAsAllyTarget();
            }
        }
    }

    public override void OnStateEnter()
    {
        base.OnStateEnter();
        DeploymentUi = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dungeon/Combat/DeploymentUi.prefab"), GameObject.FindGameObjectWithTag("Canvas").transform);

        //Mark cells accordingly, check side we're standing in, unmark others:
        if (CombatEngineTIO.Instance.StartCombatOnLeft)
        {
            foreach (MyHexagon hexagon in CombatEngineTIO.Instance.CellGrid.Cells)
            {
                // The left band is x strictly between FarLeftX + 3 and + 8 cell widths; with
                // FarLeftX 0 and width 1, that is cells with 3 < x < 8.
                if (hexagon.transform.position.x < CellGrid.FarLeftX + CellGrid.WIDTH_OF_CELL * 8)
                {
                    if (hexagon.transform.position.x > CellGrid.FarLeftX + CellGrid.WIDTH_OF_CELL * 3)
                    {
                        Hexes.Add(hexagon);
                    }
                }
            }
        }
        else
        {
            foreach (MyHexagon hexagon in CombatEngineTIO.Instance.CellGrid.Cells)
            {
                // The right band mirrors this from FarRightX, so cells with FarRightX - 8 widths <
                // x < FarRightX - 3 widths are kept.
                if (hexagon.transform.position.x > CellGrid.FarRightX - CellGrid.WIDTH_OF_CELL * 8)
                {
                    if (hexagon.transform.position.x < CellGrid.FarRightX - CellGrid.WIDTH_OF_CELL * 3)
                    {
                        Hexes.Add(hexagon);
                    }
                }
            }
        }

        foreach (var hexagon in Hexes)
        {
            // Deployment cells start with the same out-of-range mark that OnCellDeselected
            // restores.
            hexagon.MarkAsOutOfRange();
        }
    }

    public override void OnStateExit()
    {
        base.OnStateExit();
        Object.Destroy(DeploymentUi);
    }
}
