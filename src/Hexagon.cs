/*
 * Models one hex cell of an odd_q or even_q column-offset grid, turning its OffsetCoord into cube
 * coordinates for distances and neighbour lookups. Neighbours are found once by searching the
 * combat grid's Cells for six cube offsets, cached, and handed out as copies for the filtering,
 * direction and retreat methods. Static helpers map between HexDirection values, read a direction
 * from world positions and test whether a character sits between two opposing units.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public abstract class Hexagon : Cell
{
    /// <summary>
    /// Picks the offset convention used by CubeCoord and CubeToOffsetCoords; any value other than
    /// odd_q or even_q leaves both results at zero.
    /// </summary>
    [HideInInspector]
    public HexGridType HexGridType;

    /// <summary>
    /// Returns the horizontally mirrored direction of hex
    /// To find the mirror direction
    /// </summary>
    public static HexDirection GetMirrorDirection(HexDirection dir)
    {
        // Swaps left and right while keeping the up or down row; a value with no case, such as
        // TOTAL_DIRECTIONS, logs an error and falls back to RIGHT.
        switch (dir)
        {
            case HexDirection.DOWN_LEFT:
                return HexDirection.DOWN_RIGHT;
            case HexDirection.DOWN_RIGHT:
                return HexDirection.DOWN_LEFT;
            case HexDirection.RIGHT:
                return HexDirection.LEFT;
            case HexDirection.LEFT:
                return HexDirection.RIGHT;
            case HexDirection.UP_LEFT:
                return HexDirection.UP_RIGHT;
            case HexDirection.UP_RIGHT:
                return HexDirection.UP_LEFT;
        }
        Debug.LogError("Tried finding the mirror of a hex direction but couldn't find one");
        return HexDirection.RIGHT;
    }
    
    public static HexDirection GetOppositeDirection(HexDirection dir)
    {
        switch (dir)
        {
            case HexDirection.DOWN_LEFT:
                return HexDirection.UP_RIGHT;
            case HexDirection.DOWN_RIGHT:
                return HexDirection.UP_LEFT;
            case HexDirection.RIGHT:
                return HexDirection.LEFT;
            case HexDirection.LEFT:
                return HexDirection.RIGHT;
            case HexDirection.UP_LEFT:
                return HexDirection.DOWN_RIGHT;
            case HexDirection.UP_RIGHT:
                return HexDirection.DOWN_LEFT;
        }
        Debug.LogError("Tried finding the opposite of a hex direction but couldn't find one");
        return HexDirection.RIGHT;
    }

    /// <summary>
    /// Returns true at the first direction whose neighbour holds an attack-capable unit of the
    /// other side while the cell opposite it holds a unit of that same side; both units are turned
    /// by SetFacing first.
    /// </summary>
    public static bool CheckIfFlanked(BaseClass CharacterClass)
    {
        Hexagon currentCell = CharacterClass.StageObject.Cell as Hexagon;
        if (currentCell != null)
        {
            List<Cell> unitsNeighbors = currentCell.GetNeighbours().FindAll(c => c.IsTaken == true);

            for (int i = 0; i < (int)HexDirection.TOTAL_DIRECTIONS; i++)
            {
                Unit n = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(currentCell.GetCelInDirection(i));
                if (n != null)
                {
                    if (n.CharacterClass.CanAttack == true)
                    {
                        if (CharacterClass.IsGoodGuy == true && n.CharacterClass.IsGoodGuy == false || CharacterClass.IsGoodGuy == false && n.CharacterClass.IsGoodGuy == true)
                        {
                            HexDirection dir = GetOppositeDirection((HexDirection)i);
                            Unit oppositeUnit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(currentCell.GetCelInDirection((int)dir));
                            if (oppositeUnit != null)
                            {
                                // Only the first unit's CanAttack is checked; the opposite one
                                // just has to share its side.
                                if ((CharacterClass.IsGoodGuy == true && n.CharacterClass.IsGoodGuy == false && oppositeUnit.CharacterClass.IsGoodGuy == false) || (CharacterClass.IsGoodGuy == false && n.CharacterClass.IsGoodGuy == true && oppositeUnit.CharacterClass.IsGoodGuy == true))
                                {
                                    // SetFacing receives whether the unit stands at a smaller x
                                    // than the flanked character's cell.
                                    n.CharacterClass.StageObject.SetFacing(n.Cell.transform.position.x < CharacterClass.StageObject.Cell.transform.position.x);
                                    oppositeUnit.CharacterClass.StageObject.SetFacing(oppositeUnit.Cell.transform.position.x < CharacterClass.StageObject.Cell.transform.position.x);
                                    Debug.Log(CharacterClass.CharacterInfo.FirstLastName + " is flanked!");
                                    
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Matches GetOppositeDirection except that LEFT has no case, so LEFT logs an error and then
    /// returns RIGHT through the fallback.
    /// </summary>
    public static HexDirection GetReverseDirection(HexDirection dir)
    {
        switch (dir)
        {
            case HexDirection.DOWN_LEFT:
                return HexDirection.UP_RIGHT;
            case HexDirection.DOWN_RIGHT:
                return HexDirection.UP_LEFT;
            case HexDirection.RIGHT:
                return HexDirection.LEFT;
            case HexDirection.UP_LEFT:
                return HexDirection.DOWN_RIGHT;
            case HexDirection.UP_RIGHT:
                return HexDirection.DOWN_LEFT;
        }
        Debug.LogError("Tried finding the reverse of a hex direction but couldn't find one");
        return HexDirection.RIGHT;
    }

    /// <summary>
    /// Cube coordinates keep x + y + z = 0; odd_q offset (3, 2) gives z = 2 - (3 + 1) / 2 = 0 and y
    /// = -3, so cube (3, -3, 0).
    /// </summary>
    protected Vector3 CubeCoord
    {
        get
        {
            Vector3 res = new Vector3();
            switch (HexGridType)
            {
                case HexGridType.odd_q:
                    res.x = OffsetCoord.x;
                    res.z = OffsetCoord.y - (OffsetCoord.x + Mathf.Abs(OffsetCoord.x) % 2) / 2;
                    res.y = -res.x - res.z;
                    break;
                case HexGridType.even_q:
                    res.x = OffsetCoord.x;
                    res.z = OffsetCoord.y - (OffsetCoord.x - Mathf.Abs(OffsetCoord.x) % 2) / 2;
                    res.y = -res.x - res.z;
                    break;
            }
            return res;
        }
    }

    /// <summary>
    /// Inverse of CubeCoord for the same grid type: cube (3, -3, 0) under odd_q gives y = 0 + (3 +
    /// 1) / 2 = 2, back to offset (3, 2).
    /// </summary>
    protected Vector2 CubeToOffsetCoords(Vector3 cubeCoords)
    {
        Vector2 offsetCoords = new Vector2();
        switch (HexGridType)
        {
            case HexGridType.odd_q:
                offsetCoords.x = cubeCoords.x;
                offsetCoords.y = cubeCoords.z + (cubeCoords.x + Mathf.Abs(cubeCoords.x) % 2) / 2;
                break;
            case HexGridType.even_q:
                offsetCoords.x = cubeCoords.x;
                offsetCoords.y = cubeCoords.z + (cubeCoords.x - Mathf.Abs(cubeCoords.x) % 2) / 2;
                break;
        }
        return offsetCoords;
    }

    /// <summary>
    /// Hex distance is half the summed cube-axis differences: (3, -3, 0) to (0, 0, 0) gives (3 + 3
    /// + 0) / 2 = 3. A non-Hexagon argument makes otherCell null and throws.
    /// </summary>
    public override int GetDistance(Cell other)
    {
        Hexagon otherCell = other as Hexagon;
        int distance = (int)(Mathf.Abs(CubeCoord.x - otherCell.CubeCoord.x)
            + Mathf.Abs(CubeCoord.y - otherCell.CubeCoord.y)
            + Mathf.Abs(CubeCoord.z - otherCell.CubeCoord.z)) / 2;
        return distance;
    }

    /// <summary>
    /// Ignores the given list, logs a message and returns an empty list.
    /// </summary>
    public override List<Cell> GetNeighbours(List<Cell> cells)
    {
        Debug.Log("I dont need to use this getneighbors");
        return new List<Cell>();
    }

        /// <summary>
        /// Picks a free, combat-valid neighbour whose nearest opponent cell is as far away as
        /// possible in world distance; opponents are the enemies for a good guy, otherwise the
        /// current alive party.
        /// </summary>
        public override Cell GetNeighbourFarthestFromEnemy(bool isGoodGuy)
    {
        List<Cell> myNeighbors = GetNeighbours();
        IList<BaseClass> neighborsUnits = new List<BaseClass>();
        if (isGoodGuy)
        {
            List<BaseEnemy> enemies = CombatEngineTIO.Instance.GetEnemies();
            for (int i = 0; i < enemies.Count; i++)
            {
                neighborsUnits.Add(enemies[i]);
            }
        }
        else
        {
            neighborsUnits = PartyManager.Instance.GetCurrentAliveParty();
        }

        List<Cell> furthestNeighbors = new List<Cell>();
        while (furthestNeighbors.Count == 0)
        {
            float furthest = -1;

            for (int i = 0; i < myNeighbors.Count; i++)
            {
                // With no opponents, closest stays at this value for every cell, so all free valid
                // neighbours tie.
                float closest = 999999f;

                if (myNeighbors[i].IsTaken || !myNeighbors[i].ValidHexInCombat)
                {
                    continue;
                }

                for (int j = 0; j < neighborsUnits.Count; j++)
                {
                    float dist = Vector3.Distance(myNeighbors[i].transform.position, neighborsUnits[j].StageObject.Cell.transform.position);
                    if (dist < closest)
                    {
                        closest = dist;
                    }
                }
                int closestInt = Mathf.RoundToInt(closest);
                int furthestInt = Mathf.RoundToInt(furthest);
                // Distances are compared after rounding: nearest-opponent distances 2.4, 3.1, 2.9
                // give [2.4], then [3.1], then 2.9 rounds to 3 like 3.1 and joins, while furthest
                // stays 3.1.
                if (closestInt == furthestInt)
                {
                    furthestNeighbors.Add(myNeighbors[i]);
                }
                else if (closest > furthest)
                {
                    furthestNeighbors = new List<Cell>();
                    furthestNeighbors.Add(myNeighbors[i]);
                    furthest = closest;
                }
            }
            // When nothing qualified, the search restarts from the shuffled neighbours of the
            // first valid neighbour, so the result can lie more than one step away; it gives up
            // when none is valid.
            if (furthestNeighbors.Count == 0)
            {
                bool moved = false;
                for (int i = 0; i < myNeighbors.Count; i++)
                {
                    if (myNeighbors[i].ValidHexInCombat)
                    {
                        myNeighbors = myNeighbors[i].GetNeighbours(true);
                        moved = true;
                        break;
                    }
                }
                if (!moved)
                {
                    break;
                }
            }
        }



        if (furthestNeighbors.Count > 0)
        {
            // Ties are broken at random; the int Range excludes its upper bound, so every index is
            // reachable.
            return furthestNeighbors[UnityEngine.Random.Range(0, furthestNeighbors.Count)];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Six cube offsets, each summing to zero; GetCelInDirection indexes them by a HexDirection's
    /// integer value, so their order must follow that enum.
    /// </summary>
    protected static readonly Vector3[] _directions = new Vector3[] 
    {
        new Vector3(1, -1, 0),
        new Vector3(1, 0, -1),
        new Vector3(0, 1, -1),
        new Vector3(-1, 1, 0),
        new Vector3(-1, 0, 1),
        new Vector3(0, -1, 1)
    };

    /// <summary>
    /// The flag is not read; Shuffle is applied to the fresh copy on every call.
    /// </summary>
    public override List<Cell> GetNeighbours(bool randomizeOrder)
    {
        List<Cell> myNeighbours = GetNeighbours();
        myNeighbours.Shuffle();
        return myNeighbours;
    }

    public override List<Cell> GetValidCellNeighbours()
    {
        List<Cell> neighbours = GetNeighbours();
        neighbours.RemoveAll(n => n.ValidHexInCombat == false);
        return neighbours;
    }

    public override List<Cell> GetValidCellNeighboursNotOccupied()
    {
        List<Cell> neighbours = GetValidCellNeighbours();
        neighbours.RemoveAll(n => n.IsTaken == true);
        return neighbours;
    }

    /// <summary>
    /// Cache filled on the first GetNeighbours call and not rebuilt afterwards, so later changes to
    /// the grid's Cells are not seen; callers always get a copy, so their edits leave it intact.
    /// </summary>
    List<Cell> Neighbors;
    public override List<Cell> GetNeighbours()
    {
        if (Neighbors == null)
        {
            Neighbors = new List<Cell>();
            foreach (Vector3 direction in _directions)
            {
                // Linear search of the whole grid per direction; positions off the grid find
                // nothing, so edge cells have fewer than six neighbours.
                Cell cell = CombatEngineTIO.Instance.CellGrid.Cells.Find(c => c.OffsetCoord == CubeToOffsetCoords(CubeCoord + direction));
                if (cell == null)
                {
                    continue;
                }
                Neighbors.Add(cell);
            }
        }
        return new List<Cell>(Neighbors);
    }

    public override Cell GetCelInDirection(HexDirection direction)
    {
        return GetCelInDirection((int)direction); ;
    }

    public override Cell GetCelInDirection(int direction)
    {
        Cell wantedCell = null;
        // An out-of-range direction is only logged; the lookup below still indexes _directions
        // with it. The result is null when no neighbour lies that way.
        if (direction >= (int)HexDirection.TOTAL_DIRECTIONS)
        {
            Debug.Log("Tried looking for a cell in a specific direction that doesn't exist");
        }
        wantedCell = GetNeighbours().Find(c => c.OffsetCoord == CubeToOffsetCoords(CubeCoord + _directions[direction]));
        return wantedCell;
    }

    /// <summary>
    /// Reads the direction from the x-y world offset between the cells, normalised and rounded to
    /// one decimal: offset (3, 4) becomes (0.6, 0.8) and maps to UP_RIGHT.
    /// </summary>
    public static HexDirection GetHexDirection(Cell start, Cell end)
    {
        Vector2 dirVector = end.transform.position - start.transform.position;
        dirVector.Normalize();
        dirVector.x = Mathf.Round(dirVector.x * 10f) / 10f;
        dirVector.y = Mathf.Round(dirVector.y * 10f) / 10f;
        Debug.Log("vector = " + dirVector);
        if (dirVector.x == 0.6f && dirVector.y == 0.8f)
        {
            return HexDirection.UP_RIGHT;
        }
        else if (dirVector.x == 1 && dirVector.y == 0)
        {
            return HexDirection.RIGHT;
        }
        else if (dirVector.x == 0.6f && dirVector.y == -0.8f)
        {
            return HexDirection.DOWN_RIGHT;
        }
        else if (dirVector.x == -0.6f && dirVector.y == -0.8f)
        {
            return HexDirection.DOWN_LEFT;
        }
        else if (dirVector.x == -1 && dirVector.y == 0)
        {
            return HexDirection.LEFT;
        }
        else
        {
            // Any vector not matched above, including the zero offset from a cell to itself, ends
            // here.
            return HexDirection.UP_LEFT;
        }
    }
}
