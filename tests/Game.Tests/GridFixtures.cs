using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Set-up the combat tests share: a grid of MyHexagon cells under the combat engine, and stage
/// objects as the character prefabs have them, standing on its cells.
/// </summary>
internal static class GridFixtures
{
    /// <summary>
    /// Row spacing that gives the (0.6, 0.8) diagonal Hexagon.GetHexDirection recognises.
    /// </summary>
    public const float ROW_HEIGHT = CellGrid.WIDTH_OF_CELL * 2f / 3f;

    /// <summary>
    /// rows x cols MyHexagon cells under a CellGrid: even rows start at x = 0, odd rows half a
    /// cell to the right, as the game's hexagon maths expects for its odd_q layout. With
    /// colliders, each cell also gets a PolygonCollider2D.
    /// </summary>
    public static CellGrid BuildGrid(int rows, int cols, bool colliders)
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
                if (colliders)
                {
                    cellGo.AddComponent<PolygonCollider2D>();
                }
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

    /// <summary>
    /// Systems object with the combat engine on grid, and grid set up with every cell in the fight.
    /// </summary>
    public static CellGrid StartCombat(CellGrid grid)
    {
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

    /// <summary>
    /// The cell BuildGrid made at row r, column c.
    /// </summary>
    public static Cell CellAt(CellGrid grid, int r, int c)
    {
        return grid.Cells.Find(cell => cell.name == "Cell_" + r + "_" + c);
    }

    /// <summary>
    /// A stage object as the character prefabs have it: a "Render" child with the character
    /// sprite, its shadow and anchors.
    /// </summary>
    public static BaseUnitStageObject MakeStageObject(string name)
    {
        BaseUnitStageObject so = null;
        PlayerLoop.Build(() =>
        {
            GameObject go = new GameObject(name);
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
        return so;
    }

    /// <summary>
    /// A stage object bound to character, as the game binds one made from a prefab.
    /// </summary>
    public static BaseUnitStageObject MakeStageObject(BaseClass character)
    {
        BaseUnitStageObject so = MakeStageObject(character.ClassName);
        so.SetCharacterClassObject(character);
        character.SetStageObject(so);
        return so;
    }

    /// <summary>
    /// A stage object bound to character, for playerNumber, standing on cell of grid.
    /// </summary>
    public static BaseUnitStageObject PlaceFighter(CellGrid grid, BaseClass character, Cell cell, int playerNumber)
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
}
