/*
 * Places the necromancer fight's two NPCs. The first goes on the cell nearest a point one cell
 * width in from the grid's right edge at mid-height. The second goes on the cell in direction 1
 * from it. Both are set not to face right.
 */
using UnityEngine;

public class NecromancerBossEncounter : BossEncounter
{
    protected override void SetNpcPositions()
    {
        Vector2 customCellPos = new Vector2(CellGrid.FarRightX - CellGrid.WIDTH_OF_CELL, CellGrid.BottomY + (CellGrid.TopY - CellGrid.BottomY) * 0.5f);
        Cell cell1 = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(customCellPos);
        cell1.IsTaken = true;
        // Cells are added in NPC order, matching the index pairing used once combat starts.
        NpcCells.Add(cell1);
        NPCs[0].GetComponent<BaseUnitStageObject>().Cell = cell1;
        NPCs[0].transform.position = cell1.transform.position;
        NPCs[0].GetComponent<BaseUnitStageObject>().SetFacing(false);
        Vector2 custCellPos2 = cell1.GetCelInDirection(1).transform.position;
        Cell cell2 = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(custCellPos2);
        cell2.IsTaken = true;
        NpcCells.Add(cell2);
        // Needs at least two NPCs; NPCs[1] throws with fewer.
        NPCs[1].GetComponent<BaseUnitStageObject>().Cell = cell2;
        NPCs[1].transform.position = cell2.transform.position;
        NPCs[1].GetComponent<BaseUnitStageObject>().SetFacing(false);
    }
}
