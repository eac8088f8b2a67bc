/*
 * Puts the grid into the AI turn state, clearing every cell's marking on entry.
 */
using UnityEngine;

public class CellGridStateAiTurn : CellGridState
{
    public CellGridStateAiTurn(CellGrid cellGrid) : base(cellGrid)
    {
    }

    public override void OnStateEnter()
    {
        base.OnStateEnter();
        foreach (Cell c in _cellGrid.Cells)
        {
            c.UnMark();
        }
    }
}
