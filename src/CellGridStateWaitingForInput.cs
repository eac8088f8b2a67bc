/// <summary>
/// Holds a unit while input is ignored: clicks and hovers do nothing, a refresh clears every cell
/// and marks it as turnover, and exit unmarks the unit's cell when both the unit and its cell
/// exist.
/// </summary>
internal class CellGridStateWaitingForInput : CellGridState
{
	public CellGridStateWaitingForInput(CellGrid cellGrid, Unit unit) : base(cellGrid)
	{
		this._unit = unit;
	}

	public override void RefreshCellStates()
	{
		BaseClass currentCharactersTurn = CombatEngineTIO.Instance.GetCurrentCharactersTurn();
		foreach (Cell cell in this._cellGrid.Cells)
		{
			cell.UnMark();
			cell.MarkAsTurnover();
		}
	}

	public override void OnCellClicked(Cell cell)
	{
	}

	public override void OnCellDeselected(Cell cell)
	{
		base.OnCellDeselected(cell);
	}

	public override void OnCellSelected(Cell cell)
	{
	}

	public override void OnStateEnter()
	{
		base.OnStateEnter();
		if (this._unit != null && this._unit.Cell != null)
		{
		}
	}

	public override void OnStateExit()
	{
		base.OnStateExit();
		if (this._unit != null && this._unit.Cell != null)
		{
			this._unit.Cell.UnMark();
		}
	}

	private Unit _unit;
}
