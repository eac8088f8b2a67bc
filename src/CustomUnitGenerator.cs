using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts the fighters of a new combat on the grid: the party on its starting side and the
/// enemies on the other, each on the free cell nearest to its spot.
/// </summary>
public class CustomUnitGenerator
{
    /// <summary>
    /// Where the party gathers in the next combat instead of its usual side (zero for none).
    /// Used by one combat, then cleared.
    /// </summary>
    public static Vector3 PlayerPosOverride = Vector3.zero;

    /// <summary>
    /// How far in from the grid's edge each side gathers, in cells; the party gathers further in,
    /// inside its deployment band (more than 3 and less than 8 cells in).
    /// </summary>
    private const float CELLS_FROM_EDGE = 3f;
    private const float PARTY_CELLS_FROM_EDGE = 4.5f;

    /// <summary>
    /// Members already placed for battle stay near where they stand; the others gather at the
    /// override spot or PARTY_CELLS_FROM_EDGE cells in from their side, never nearer their edge
    /// than that, so that they start inside the deployment band.
    /// </summary>
    public static void PlaceParty(CellGrid grid, IList<BaseClass> party, bool startOnLeft)
    {
        Vector3 side = GetSideSpot(startOnLeft, PARTY_CELLS_FROM_EDGE);
        Vector3 gather = PlayerPosOverride != Vector3.zero ? PlayerPosOverride : side;
        gather.x = startOnLeft ? Mathf.Max(gather.x, side.x) : Mathf.Min(gather.x, side.x);
        PlayerPosOverride = Vector3.zero;

        foreach (BaseClass member in party)
        {
            Vector3 spot = member.BattlePositionSet ? member.StageObject.transform.position : gather;
            PlaceOnGrid(grid, member, spot, startOnLeft);
        }
    }

    /// <summary>
    /// Enemies gather CELLS_FROM_EDGE cells in from the side opposite the party.
    /// </summary>
    public static void PlaceEnemies(CellGrid grid, IList<BaseEnemy> enemies, bool partyOnLeft)
    {
        Vector3 gather = GetSideSpot(!partyOnLeft, CELLS_FROM_EDGE);
        foreach (BaseEnemy enemy in enemies)
        {
            PlaceOnGrid(grid, enemy, gather, !partyOnLeft);
        }
    }

    private static Vector3 GetSideSpot(bool left, float cellsFromEdge)
    {
        float x = left ? CellGrid.FarLeftX + CellGrid.WIDTH_OF_CELL * cellsFromEdge : CellGrid.FarRightX - CellGrid.WIDTH_OF_CELL * cellsFromEdge;
        return new Vector3(x, (CellGrid.TopY + CellGrid.BottomY) * 0.5f, 0f);
    }

    /// <summary>
    /// The fighter takes the free cell nearest to spot and faces the other side.
    /// </summary>
    private static void PlaceOnGrid(CellGrid grid, BaseClass character, Vector3 spot, bool onLeft)
    {
        Cell cell = grid.GetClosestCellToPosition(spot, true);
        if (cell == null)
        {
            Debug.LogWarning("No free cell left for " + character.ClassName);
            return;
        }
        Unit unit = character.StageObject.CharacterUnit;
        unit.Cell = cell;
        cell.IsTaken = true;
        character.StageObject.transform.position = cell.transform.position;
        character.StageObject.SetFacing(onLeft);
    }
}
