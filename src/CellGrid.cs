using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The combat grid: the cells under this object, the units standing on them, and the state that
/// decides what a click or a hover on a cell does. The grid is initialised for each combat tile,
/// reports itself set up once the combat area has marked its cells, and then records the extents
/// of the valid cells in the static layout values.
/// </summary>
public class CellGrid : MonoBehaviour
{
    /// <summary>
    /// Horizontal distance between the centres of two cells side by side, in world units.
    /// </summary>
    public const int WIDTH_OF_CELL = 134;

    /// <summary>
    /// Height of one cell in world units.
    /// </summary>
    public const int HEIGHT_OF_CELL = 98;

    /// <summary>
    /// Extents of the valid cells of the current fight, set by PostInit: the x of the leftmost
    /// and rightmost cell centres and the y of the highest and lowest.
    /// </summary>
    public static float FarLeftX;
    public static float FarRightX;
    public static float TopY;
    public static float BottomY;

    /// <summary>
    /// Raised by PostInit when a fight starts on the grid.
    /// </summary>
    public event EventHandler GameStarted;

    public List<Cell> Cells { get; private set; } = new List<Cell>();
    public List<Unit> Units { get; private set; } = new List<Unit>();

    /// <summary>
    /// Cells that paths avoid where they can (ice and other hazards register here).
    /// </summary>
    public IList<Cell> CellsToAvoid { get; private set; } = new List<Cell>();

    /// <summary>
    /// PlayerNumber of the side whose turn it is: 0 for the party, 1 for the enemies.
    /// </summary>
    public int CurrentPlayerNumber { get; set; }

    /// <summary>
    /// True once the combat area has marked at least one cell valid; cleared when the grid is
    /// initialised again or taken down.
    /// </summary>
    public bool IsCellGridSetup { get; set; }

    /// <summary>
    /// Cells marked with a turn marker; they lose it when the turn changes.
    /// </summary>
    private List<Cell> mCellsToClear = new List<Cell>();

    private CellGridState _cellGridState;
    public CellGridState CellGridState
    {
        get
        {
            return _cellGridState;
        }
        set
        {
            // The old state leaves before the new one enters, so marks it cleans up do not wipe
            // those of the new state.
            if (_cellGridState != null)
            {
                _cellGridState.OnStateExit();
            }
            _cellGridState = value;
            if (_cellGridState != null)
            {
                _cellGridState.OnStateEnter();
            }
        }
    }

    /// <summary>
    /// Collects the cells under the grid and resets them for a new tile: nothing stands on them.
    /// Cells the combat area has marked stay valid, as its marks come only when a cell enters it.
    /// The grid waits for input afterwards.
    /// </summary>
    public void Initialize()
    {
        IsCellGridSetup = false;
        Units = new List<Unit>();
        mCellsToClear = new List<Cell>();

        foreach (Cell cell in Cells)
        {
            cell.CellClicked -= OnCellClicked;
            cell.CellClickedReleased -= OnCellClickedReleased;
            cell.CellHighlighted -= OnCellHighlighted;
            cell.CellDehighlighted -= OnCellDehighlighted;
        }

        Cells = new List<Cell>();
        foreach (Transform child in transform)
        {
            Cell cell = child.GetComponent<Cell>();
            if (cell == null)
            {
                continue;
            }
            cell.IsTaken = false;
            cell.gameObject.SetActive(true);
            cell.CellClicked += OnCellClicked;
            cell.CellClickedReleased += OnCellClickedReleased;
            cell.CellHighlighted += OnCellHighlighted;
            cell.CellDehighlighted += OnCellDehighlighted;
            Cells.Add(cell);
        }

        CellGridState = new CellGridStateWaitingForInput(this, null);
    }

    /// <summary>
    /// The grid counts as set up once any cell has been marked valid for combat.
    /// </summary>
    public void CheckIfGridSetup()
    {
        IsCellGridSetup = Cells.Exists(c => c.ValidHexInCombat);
    }

    /// <summary>
    /// Records the extents of the valid cells and hides the cells outside the fight. With
    /// startGame the fight begins on the grid and GameStarted is raised.
    /// </summary>
    public void PostInit(bool startGame)
    {
        List<Cell> valid = Cells.FindAll(c => c.ValidHexInCombat);
        if (valid.Count > 0)
        {
            FarLeftX = valid.Min(c => c.transform.position.x);
            FarRightX = valid.Max(c => c.transform.position.x);
            TopY = valid.Max(c => c.transform.position.y);
            BottomY = valid.Min(c => c.transform.position.y);
        }

        foreach (Cell cell in Cells)
        {
            if (!cell.ValidHexInCombat)
            {
                cell.gameObject.SetActive(false);
            }
        }

        if (startGame && GameStarted != null)
        {
            GameStarted(this, new EventArgs());
        }
    }

    public string GetNameOfCellGridState()
    {
        return _cellGridState == null ? "None" : _cellGridState.GetType().Name;
    }

    public void RefreshAllCellStates()
    {
        if (_cellGridState != null)
        {
            _cellGridState.RefreshCellStates();
        }
    }

    /// <summary>
    /// Puts a unit on the grid; its clicks go to the current state.
    /// </summary>
    public void AddUnit(Unit unit)
    {
        if (Units.Contains(unit))
        {
            return;
        }
        Units.Add(unit);
        unit.UnitClicked += OnUnitClicked;
    }

    public void RemoveUnit(Unit unit)
    {
        unit.UnitClicked -= OnUnitClicked;
        Units.Remove(unit);
    }

    /// <summary>
    /// The unit standing on cell, or null.
    /// </summary>
    public Unit GetUnitOfCell(Cell cell)
    {
        if (cell == null)
        {
            return null;
        }
        return Units.Find(u => u != null && u.Cell == cell);
    }

    public void AddCellToClear(Cell cell)
    {
        if (!mCellsToClear.Contains(cell))
        {
            mCellsToClear.Add(cell);
        }
    }

    /// <summary>
    /// Takes the turn marker off every cell that was given one.
    /// </summary>
    public void ClearCells()
    {
        foreach (Cell cell in mCellsToClear)
        {
            if (cell != null)
            {
                cell.MarkAsTurnover();
            }
        }
        mCellsToClear = new List<Cell>();
    }

    /// <summary>
    /// The cell whose centre is nearest to position. With onlyFreeValidCells only free cells inside the
    /// fight are considered, so a unit can be put there. Null when no cell qualifies.
    /// </summary>
    public Cell GetClosestCellToPosition(Vector3 position, bool onlyFreeValidCells = false)
    {
        Cell closest = null;
        float closestDist = float.MaxValue;
        foreach (Cell cell in Cells)
        {
            if (onlyFreeValidCells && (cell.IsTaken || !cell.ValidHexInCombat))
            {
                continue;
            }
            float dist = Vector2.Distance(cell.transform.position, position);
            if (dist < closestDist)
            {
                closestDist = dist;
                closest = cell;
            }
        }
        return closest;
    }

    /// <summary>
    /// A random neighbour of cell, or null when none qualifies. Taken cells are left out unless
    /// canBeTaken, cells outside the fight when mustBeValid, and any cell in exclude.
    /// </summary>
    public Cell GetRandomAdjacentCell(Cell cell, bool canBeTaken = true, bool mustBeValid = true, List<Cell> exclude = null)
    {
        List<Cell> neighbours = cell.GetNeighbours(true);
        foreach (Cell n in neighbours)
        {
            if ((!canBeTaken && n.IsTaken) || (mustBeValid && !n.ValidHexInCombat))
            {
                continue;
            }
            if (exclude != null && exclude.Contains(n))
            {
                continue;
            }
            return n;
        }
        return null;
    }

    /// <summary>
    /// The neighbour of target nearest to fromCell, for landing next to a target. Taken cells are
    /// left out unless canBeTaken, and cells outside the fight when mustBeValid. Null when no
    /// neighbour qualifies.
    /// </summary>
    public Cell GetClosestCellNextToCell(Cell fromCell, Cell target, bool canBeTaken, bool mustBeValid)
    {
        Cell closest = null;
        int closestDist = int.MaxValue;
        foreach (Cell n in target.GetNeighbours())
        {
            if ((!canBeTaken && n.IsTaken) || (mustBeValid && !n.ValidHexInCombat))
            {
                continue;
            }
            int dist = n.GetDistance(fromCell);
            if (dist < closestDist)
            {
                closestDist = dist;
                closest = n;
            }
        }
        return closest;
    }

    /// <summary>
    /// The cells of the fight within range cells of center, center included.
    /// </summary>
    public List<Cell> GetCellsInRange(Cell center, int range)
    {
        return Cells.FindAll(c => c.ValidHexInCombat && c.GetDistance(center) <= range);
    }

    /// <summary>
    /// A cell that can be hit: it exists, lies inside the fight and is not made untargettable.
    /// With mustBeTaken it must also hold a unit or an obstacle.
    /// </summary>
    public static bool IsAttackableCell(Cell cell, bool mustBeTaken = false)
    {
        if (cell == null || !cell.ValidHexInCombat || cell.ForceUntargettable)
        {
            return false;
        }
        return !mustBeTaken || cell.IsTaken;
    }

    private void OnCellClicked(object sender, EventArgs e)
    {
        if (_cellGridState != null)
        {
            _cellGridState.OnCellClicked(sender as Cell);
        }
    }

    private void OnCellClickedReleased(object sender, EventArgs e)
    {
        if (_cellGridState != null)
        {
            _cellGridState.OnCellClickedReleased(sender as Cell);
        }
    }

    private void OnCellHighlighted(object sender, EventArgs e)
    {
        if (_cellGridState != null)
        {
            _cellGridState.OnCellSelected(sender as Cell);
            _cellGridState.OnCellMouseOver(sender as Cell);
        }
    }

    private void OnCellDehighlighted(object sender, EventArgs e)
    {
        if (_cellGridState != null)
        {
            _cellGridState.OnCellDeselected(sender as Cell);
        }
    }

    private void OnUnitClicked(object sender, EventArgs e)
    {
        if (_cellGridState != null)
        {
            _cellGridState.OnUnitClicked(sender as Unit);
        }
    }
}
