/*
 * Grid state used while turns change, adding nothing to the base state.
 */
using UnityEngine;

internal class CellGridStateTurnChanging : CellGridState
{
    public CellGridStateTurnChanging(CellGrid cellGrid) : base(cellGrid)
    {
    }
}
