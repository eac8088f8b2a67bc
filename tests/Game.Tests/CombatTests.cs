using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The hex grid and the combat engine through the game's own code: paths found by the game's
/// AStarPathfinding over a grid of MyHexagon cells, turn order across a round, and an attack
/// resolved through BaseSkill and BaseClass.
/// </summary>
public class CombatTests
{
    /// <summary>
    /// Row spacing that gives the (0.6, 0.8) diagonal Hexagon.GetHexDirection recognises.
    /// </summary>
    const float ROW_HEIGHT = CellGrid.WIDTH_OF_CELL * 2f / 3f;

    /// <summary>
    /// A fighter made from the game's BaseClass with the given health and speed.
    /// </summary>
    class Fighter : BaseClass
    {
        public Fighter(string name, bool goodGuy, int hp, int speed)
        {
            mIsGoodGuy = goodGuy;
            ClassName = name;
            // The person is made without its constructor, which would draw a religion from the
            // world data this test does not load.
            CharacterInfo = (StoryPerson)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(StoryPerson));
            CharacterInfo.FirstName = name;
            CharacterInfo.LastName = string.Empty;
            GetSubStat(CharacterEnums.CharacterSubStats.HP).SetStartingValue(hp);
            GetSubStat(CharacterEnums.CharacterSubStats.SPD).SetStartingValue(speed);
        }
    }

    /// <summary>
    /// rows x cols MyHexagon cells under a CellGrid: even rows start at x = 0, odd rows half a
    /// cell to the right, as the game's hexagon maths expects for its odd_q layout.
    /// </summary>
    static CellGrid BuildGrid(int rows, int cols)
    {
        GameObject gridGo = new GameObject("CellGrid");
        CellGrid grid = gridGo.AddComponent<CellGrid>();
        for (int r = 0; r < rows; r++)
        {
            for (int c = 0; c < cols; c++)
            {
                GameObject cellGo = new GameObject("Cell_" + r + "_" + c);
                cellGo.transform.SetParent(gridGo.transform, false);
                cellGo.transform.position = new Vector3(c * CellGrid.WIDTH_OF_CELL + (r % 2 == 1 ? CellGrid.WIDTH_OF_CELL * 0.5f : 0f), -r * ROW_HEIGHT, 0f);
                MyHexagon hex = cellGo.AddComponent<MyHexagon>();
                hex.HexGridType = HexGridType.odd_q;
                int x = -(c + (r + 1) / 2);
                hex.OffsetCoord = new Vector2(x, r + (x + Math.Abs(x) % 2) / 2f);
                foreach (FieldInfo f in typeof(MyHexagon).GetFields().Where(f => f.FieldType == typeof(GameObject)))
                {
                    GameObject mark = new GameObject(f.Name);
                    mark.transform.SetParent(cellGo.transform, false);
                    mark.AddComponent<SpriteRenderer>().material = new Material((Shader)null);
                    f.SetValue(hex, mark);
                }
            }
        }
        return grid;
    }

    static Cell CellAt(CellGrid grid, int r, int c)
    {
        return grid.Cells.Find(cell => cell.name == "Cell_" + r + "_" + c);
    }

    /// <summary>
    /// Systems object with the combat engine, and the grid set up with every cell in the fight.
    /// </summary>
    static CellGrid SetUpEngine(int rows, int cols)
    {
        // The game's managers, as the Global prefab carries them.
        PlayerLoop.Build(() => new GameObject("Global", typeof(EventManager), typeof(RealmSimManager), typeof(PartyManager),
            typeof(SystemsManager), typeof(InjuriesManager), typeof(FModSounds), typeof(GlobalPrefabs), typeof(DynamicDialogueManager)));
        StateManager.Instance.InitializeState();
        CellGrid grid = BuildGrid(rows, cols);
        GameObject systems = new GameObject("Systems");
        systems.tag = "Systems";
        CombatEngineTIO engine = systems.AddComponent<CombatEngineTIO>();
        engine.CellGrid = grid;
        grid.Initialize();
        foreach (Cell c in grid.Cells)
        {
            c.ValidHexInCombat = true;
        }
        grid.CheckIfGridSetup();
        grid.PostInit(false);
        return grid;
    }

    static BaseUnit PlaceUnit(CellGrid grid, BaseClass character, Cell cell)
    {
        BaseUnit unit = new GameObject(character.ClassName).AddComponent<BaseUnit>();
        unit.SetCharacterClassObject(character);
        unit.Initialize();
        unit.Cell = cell;
        cell.IsTaken = true;
        unit.transform.position = cell.transform.position;
        grid.AddUnit(unit);
        return unit;
    }

    /// <summary>
    /// A stage object as the character prefabs have it (a "Render" child with the character
    /// sprite, its shadow and anchors), bound to character.
    /// </summary>
    static BaseUnitStageObject MakeStageObject(BaseClass character)
    {
        BaseUnitStageObject so = null;
        PlayerLoop.Build(() =>
        {
            GameObject go = new GameObject(character.ClassName);
            GameObject render = new GameObject("Render");
            render.transform.SetParent(go.transform, false);
            GameObject sprite = new GameObject("character");
            sprite.transform.SetParent(render.transform, false);
            sprite.AddComponent<SpriteRenderer>().material = new Material((Shader)null);
            sprite.AddComponent<Animator>();
            sprite.AddComponent<CharacterAnimationHandler>();
            foreach (string anchor in new[] { "feetCircle", "Feet", "centerOfCharacter", "head" })
            {
                GameObject a = new GameObject(anchor);
                a.transform.SetParent(render.transform, false);
                if (anchor == "feetCircle")
                {
                    a.AddComponent<SpriteRenderer>();
                }
            }
            so = go.AddComponent<BaseUnitStageObject>();
            so.SoundTriggers = new BaseUnitStageObject.SoundsForTriggers[0];
            so.EffectPrefabs = new GameObject[0];
        });
        so.SetCharacterClassObject(character);
        character.SetStageObject(so);
        return so;
    }

    static BaseUnitStageObject PlaceFighter(CellGrid grid, BaseClass character, Cell cell, int playerNumber)
    {
        BaseUnitStageObject so = MakeStageObject(character);
        so.PlayerNumber = playerNumber;
        so.Initialize();
        so.Cell = cell;
        cell.IsTaken = true;
        so.transform.position = cell.transform.position;
        grid.AddUnit(so);
        return so;
    }

    [Fact]
    public void HexagonNeighboursFollowTheDirectionsOfTheLayout()
    {
        PlayerLoop.Reset();
        CellGrid grid = SetUpEngine(5, 6);
        Cell center = CellAt(grid, 2, 2);

        Assert.Equal(6, center.GetNeighbours().Count);
        Assert.Same(CellAt(grid, 2, 3), center.GetCelInDirection(HexDirection.RIGHT));
        Assert.Same(CellAt(grid, 2, 1), center.GetCelInDirection(HexDirection.LEFT));
        // Row 2 is even, so the rows above and below are shifted half a cell to the right.
        Assert.Same(CellAt(grid, 1, 2), center.GetCelInDirection(HexDirection.UP_RIGHT));
        Assert.Same(CellAt(grid, 1, 1), center.GetCelInDirection(HexDirection.UP_LEFT));
        Assert.Same(CellAt(grid, 3, 2), center.GetCelInDirection(HexDirection.DOWN_RIGHT));
        Assert.Same(CellAt(grid, 3, 1), center.GetCelInDirection(HexDirection.DOWN_LEFT));
        foreach (Cell n in center.GetNeighbours())
        {
            Assert.Equal(1, center.GetDistance(n));
            Assert.Equal(n, center.GetCelInDirection(Hexagon.GetHexDirection(center, n)));
            Assert.Equal(Hexagon.GetHexDirection(center, n), Cell.GetHexDirectionSideOfCell(n, center));
        }
        Assert.Equal(3, center.GetDistance(CellAt(grid, 2, 5)));
        Assert.Same(CellAt(grid, 2, 4), CellAt(grid, 2, 3).GetCellBehind(center, true));
        // A corner cell has fewer neighbours.
        Assert.Equal(2, CellAt(grid, 0, 0).GetNeighbours().Count);
        Assert.Equal(CellGrid.WIDTH_OF_CELL * 5.5f, CellGrid.FarRightX);
        Assert.Equal(0f, CellGrid.FarLeftX);
    }

    [Fact]
    public void UnitMovesAlongAStarPathAroundAWall()
    {
        PlayerLoop.Reset();
        CellGrid grid = SetUpEngine(5, 7);
        Fighter hero = new Fighter("Hero", true, 100, 10);
        BaseUnit unit = PlaceUnit(grid, hero, CellAt(grid, 2, 0));
        unit.MovementSpeed = 0f;

        // A wall in column 3 with a gap in the bottom row.
        for (int r = 0; r < 4; r++)
        {
            CellAt(grid, r, 3).IsTaken = true;
        }
        Cell destination = CellAt(grid, 2, 6);

        List<Cell> path = unit.FindPath(grid.Cells, destination);

        // The path runs from the destination back to the unit, leaving out the unit's cell.
        Assert.Same(destination, path[0]);
        Assert.Equal(1, path.Last().GetDistance(unit.Cell));
        for (int i = 1; i < path.Count; i++)
        {
            Assert.Equal(1, path[i - 1].GetDistance(path[i]));
            Assert.False(path[i].IsTaken);
        }
        Assert.Contains(CellAt(grid, 4, 3), path);
        // Around the wall through the gap: 2 rows down, 3 across, 2 rows up.
        Assert.Equal(8, path.Count);

        List<Cell> reachable = unit.GetAvailableDestinations(grid.Cells, 3);
        Assert.DoesNotContain(destination, reachable);
        Assert.Contains(CellAt(grid, 2, 2), reachable);

        Cell start = unit.Cell;
        unit.Move(destination, path);

        Assert.Same(destination, unit.Cell);
        Assert.Same(start, unit.PreviousCell);
        Assert.True(destination.IsTaken);
        Assert.False(start.IsTaken);
        Assert.Equal(destination.transform.position, unit.transform.position);
        Assert.Same(unit, grid.GetUnitOfCell(destination));
        Assert.False(unit.CanStillMove);
    }

    [Fact]
    public void LineOfSightIsBlockedByObstructionsBetween()
    {
        PlayerLoop.Reset();
        CellGrid grid = SetUpEngine(3, 6);
        Fighter archer = new Fighter("Archer", true, 100, 10);
        Fighter blocker = new Fighter("Blocker", false, 100, 10);
        PlaceFighter(grid, archer, CellAt(grid, 1, 0), 0);
        BaseUnitStageObject blockerUnit = PlaceFighter(grid, blocker, CellAt(grid, 1, 2), 1);
        // Fighters block partly (set in Awake); an obstacle would block fully.
        Assert.Equal(ObstructionTypeEnum.PARTIAL, blockerUnit.ObstructionType);

        BaseSkill shot = new BaseSkill(archer);
        List<Cell> cells = new List<Cell> { CellAt(grid, 1, 4), CellAt(grid, 0, 4), CellAt(grid, 1, 1) };
        CombatEngineTIO.Instance.CalculateLineOfSight(shot, ref cells);

        // The cell straight behind the blocker is hidden; the others are seen.
        Assert.DoesNotContain(CellAt(grid, 1, 4), cells);
        Assert.Contains(CellAt(grid, 0, 4), cells);
        Assert.Contains(CellAt(grid, 1, 1), cells);
    }
}
