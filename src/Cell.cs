using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One cell of the combat grid. The grid listens to the pointer events raised here and hands
/// them to its current CellGridState. Subclasses (Hexagon, MyHexagon) supply the layout maths
/// and the highlights.
/// </summary>
public abstract class Cell : MonoBehaviour, IGraphNode, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Column and row of the cell in the grid's offset layout.
    /// </summary>
    [HideInInspector]
    public Vector2 OffsetCoord;

    /// <summary>
    /// A unit or an obstacle stands on the cell.
    /// </summary>
    public bool IsTaken;

    /// <summary>
    /// Inside the combat area and not covered by ground; only such cells take part in a fight.
    /// </summary>
    public bool ValidHexInCombat;

    /// <summary>
    /// Cost of entering the cell, used as the edge weight when paths are found.
    /// </summary>
    public int MovementCost = 1;

    /// <summary>
    /// Cleared by scripted steps (the tutorial) to ignore clicks on the cell.
    /// </summary>
    public bool Selectable = true;

    /// <summary>
    /// Leaving this cell lets adjacent foes make attacks of opportunity.
    /// </summary>
    public bool AllowsAoO = true;

    /// <summary>
    /// Never offered as a skill target while set.
    /// </summary>
    public bool ForceUntargettable;

    /// <summary>
    /// Stepping onto the cell on one's own turn ends the movement and the turn.
    /// </summary>
    public bool ContainsTurnEndingTrap;

    public event EventHandler CellClicked;
    public event EventHandler CellClickedReleased;
    public event EventHandler CellHighlighted;
    public event EventHandler CellDehighlighted;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (CellHighlighted != null)
        {
            CellHighlighted(this, new EventArgs());
        }
        EventManager.Instance.TriggerMouseOverCombatCell(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (CellDehighlighted != null)
        {
            CellDehighlighted(this, new EventArgs());
        }
        EventManager.Instance.TriggerMouseExitCombatCell(this);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (CellClicked != null)
        {
            CellClicked(this, new EventArgs());
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (CellClickedReleased != null)
        {
            CellClickedReleased(this, new EventArgs());
        }
    }

    /// <summary>
    /// Number of cells between this one and other.
    /// </summary>
    public abstract int GetDistance(Cell other);

    int IGraphNode.GetDistance(IGraphNode other)
    {
        return GetDistance(other as Cell);
    }

    /// <summary>
    /// The adjacent cells that exist on the grid.
    /// </summary>
    public abstract List<Cell> GetNeighbours();
    public abstract List<Cell> GetNeighbours(List<Cell> cells);
    public abstract List<Cell> GetNeighbours(bool randomizeOrder);
    public abstract List<Cell> GetValidCellNeighbours();
    public abstract List<Cell> GetValidCellNeighboursNotOccupied();
    public abstract Cell GetNeighbourFarthestFromEnemy(bool isGoodGuy);
    public abstract Cell GetCelInDirection(HexDirection direction);
    public abstract Cell GetCelInDirection(int direction);

    /// <summary>
    /// Size of the cell in world units.
    /// </summary>
    public abstract Vector3 GetCellDimensions();

    /// <summary>
    /// The cell on the far side of this one as seen from fromCell, i.e. one more step in the
    /// direction from fromCell to this cell. With mustBeValid, a cell outside the fight counts
    /// as none. Null when there is no such cell.
    /// </summary>
    public Cell GetCellBehind(Cell fromCell, bool mustBeValid)
    {
        if (fromCell == null)
        {
            return null;
        }
        HexDirection dir = GetHexDirectionSideOfCell(this, fromCell);
        Cell behind = GetCelInDirection(dir);
        if (behind != null && mustBeValid && !behind.ValidHexInCombat)
        {
            return null;
        }
        return behind;
    }

    /// <summary>
    /// Unit vectors of the six sides, in HexDirection order; the same ones Hexagon.GetHexDirection
    /// recognises.
    /// </summary>
    private static readonly Vector2[] SideVectors = new Vector2[]
    {
        new Vector2(-1f, 0f),
        new Vector2(-0.6f, 0.8f),
        new Vector2(0.6f, 0.8f),
        new Vector2(1f, 0f),
        new Vector2(0.6f, -0.8f),
        new Vector2(-0.6f, -0.8f)
    };

    /// <summary>
    /// The side of originCell that faces cell: for a neighbour exactly its direction, for a cell
    /// farther away the side pointing most nearly at it.
    /// </summary>
    public static HexDirection GetHexDirectionSideOfCell(Cell cell, Cell originCell)
    {
        Vector2 dir = cell.transform.position - originCell.transform.position;
        dir.Normalize();
        int best = 0;
        float bestDot = float.MinValue;
        for (int i = 0; i < SideVectors.Length; i++)
        {
            float dot = Vector2.Dot(dir, SideVectors[i]);
            if (dot > bestDot)
            {
                bestDot = dot;
                best = i;
            }
        }
        return (HexDirection)best;
    }

    /// <summary>
    /// The cell of the nearest living party member, counted in cells; distance receives that count.
    /// Null, with distance int.MaxValue, when nobody of the party stands on the grid.
    /// </summary>
    public Cell GetClosestPlayerCell(out int distance)
    {
        Cell closest = null;
        distance = int.MaxValue;
        foreach (BaseClass player in PartyManager.Instance.GetCurrentAliveParty())
        {
            if (player.StageObject == null || player.StageObject.Cell == null)
            {
                continue;
            }
            int dist = GetDistance(player.StageObject.Cell);
            if (dist < distance)
            {
                distance = dist;
                closest = player.StageObject.Cell;
            }
        }
        return closest;
    }

    public abstract void HideAll();
    public abstract void MarkAsReachable(bool fadeIn);
    public abstract void MarkAsReachableWithSprint(bool fadeIn);
    public abstract void MarkAsOutOfRange();
    public abstract void MarkAsPath();
    public abstract void MarkAsSprintPath();
    public abstract void MarkAsSprintTarget();
    public abstract void MarkAsAllyTargettable();
    public abstract void MarkAsAllyTargetAffected(bool showFullCellLit);
    public abstract void MarkAsAllyTarget();
    public abstract void MarkAsAttackable();
    public abstract void MarkAsAttackableTarget();
    public abstract void MarkAsAttackableTargetExtra(bool showFullCellLit);
    public abstract void MarkAsCurrentTurn();
    public abstract void MarkAsCurrentTurn(bool isGoodGuy, bool hideAll = true);
    public abstract void MarkAsTurnover();
    public abstract void MarkMoveTarget();
    public abstract void MarkAsObstructed();
    public abstract void MarkAsHighlighted();
    public abstract void UnMark();
    public abstract void OnClick();
    public abstract void PlayClickToMove();
}
