/// <summary>
/// One option of an enemy's turn: the cell to stand on, the cell to use the ability on, and how
/// useful that is; the most useful option is taken.
/// </summary>
public class CellToConsider
{
    public Cell Cell;
    public Cell TargettedCell;
    public float Usefullness;
    public AbilityToConsider AbilityToConsider;
}
