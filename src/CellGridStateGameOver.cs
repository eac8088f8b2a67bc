/// <summary>
/// Grid state for game over; its entry override skips the base entry logic.
/// </summary>
public class CellGridStateGameOver : CellGridState
{
    public CellGridStateGameOver(CellGrid cellGrid) : base(cellGrid)
    {
    }

    public override void OnStateEnter()
    {
    }
}
