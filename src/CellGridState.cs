/// <summary>
/// Base of the grid states. The grid hands every click and hover on a cell or unit to its current
/// state; by default a hovered cell is highlighted and unmarked again when left, and nothing else
/// happens.
/// </summary>
public abstract class CellGridState
{
    protected CellGrid _cellGrid;

    protected CellGridState(CellGrid cellGrid)
    {
        _cellGrid = cellGrid;
    }

    public virtual void OnUnitClicked(Unit unit)
    {
    }

    public virtual void OnCellClicked(Cell cell)
    {
    }

    public virtual void OnCellClickedReleased(Cell cell)
    {
    }

    public virtual void OnCellSelected(Cell cell)
    {
        cell.MarkAsHighlighted();
    }

    public virtual void OnCellDeselected(Cell cell)
    {
        cell.UnMark();
    }

    public virtual void OnCellMouseOver(Cell cell)
    {
    }

    public virtual void OnStateEnter()
    {
    }

    public virtual void OnStateExit()
    {
    }

    public virtual void RefreshCellStates()
    {
    }
}
