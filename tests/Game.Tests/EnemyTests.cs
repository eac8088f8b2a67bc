using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The enemy classes through the game's own factory (Utility.AddEnemyToObject) with their class
/// configs from the data folder, and an enemy's AI picking its action on a hex grid.
/// </summary>
public class EnemyTests
{
    const float ROW_HEIGHT = CellGrid.WIDTH_OF_CELL * 2f / 3f;

    /// <summary>
    /// The game's managers, as the Global prefab carries them. DynamicDataManager and
    /// ReligionDataManager are made without their Awake (which loads the whole world's data): the
    /// first gets only the class configs, the second one religion for the people the classes make.
    /// </summary>
    static void SetUpGame()
    {
        PlayerLoop.Reset();
        PlayerLoop.Build(() => new GameObject("Global", typeof(EventManager), typeof(RealmSimManager), typeof(PartyManager),
            typeof(SystemsManager), typeof(InjuriesManager), typeof(FModSounds), typeof(GlobalPrefabs), typeof(DynamicDialogueManager)));
        StateManager.Instance.InitializeState();

        GameObject data = new GameObject("Data");
        data.SetActive(false);
        DynamicDataManager dynamicData = data.AddComponent<DynamicDataManager>();
        ReligionDataManager religions = data.AddComponent<ReligionDataManager>();
        SetInstance(dynamicData);
        SetInstance(religions);
        string enemies = Path.Combine(Application.streamingAssetsPath, "Data", "Actors", "Enemies");
        foreach (string file in Directory.GetFiles(enemies, "*TIOcharacterConfig.json", SearchOption.AllDirectories))
        {
            dynamicData.CharacterConfig[Path.GetFileName(Path.GetDirectoryName(file))] =
                Newtonsoft.Json.JsonConvert.DeserializeObject<CharacterConfigJson>(File.ReadAllText(file));
        }
        dynamicData.CharacterStoryGenerator = (StoryBuilderEngine)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(StoryBuilderEngine));
        var religionList = (List<ReligionStats>)typeof(ReligionDataManager).GetField("_Religions", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(religions);
        religionList.Add(new ReligionStats { Name = "TestFaith" });
    }

    static void SetInstance(Component c)
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
        {
            if (f.FieldType == c.GetType())
            {
                f.SetValue(null, c);
            }
        }
    }

    [Fact]
    public void FactoryBuildsEveryEnemyWithItsClassConfig()
    {
        SetUpGame();
        foreach (EnemyIds id in Enum.GetValues(typeof(EnemyIds)))
        {
            if (id == EnemyIds.NONE)
            {
                continue;
            }
            BaseEnemy enemy = Utility.AddEnemyToObject(null, id);

            Assert.False(enemy.IsGoodGuy);
            CharacterConfigJson config = DynamicDataManager.Instance.CharacterConfig[enemy.ClassName];
            Assert.Equal(config.STR, enemy.GetCoreStat(CharacterEnums.CharacterStats.STR).BaseValue);
            Assert.Equal(config.Move, enemy.MovementPoints);
            Assert.True(enemy.GetSubStat(CharacterEnums.CharacterSubStats.HP).MaxStat > 0, id + " has no HP");
            Assert.NotEqual(string.Empty, enemy.CharacterInfo.FirstName);
            Assert.StartsWith("Prefabs/Enemies/", enemy.ResourceObject);
        }

        Assert.IsType<NecromancerBoss>(Utility.AddEnemyToObject(null, EnemyIds.DeathLord));
        Assert.Equal("NullbeastDisrupter", Utility.AddEnemyToObject(null, EnemyIds.NullbeastDisrupter).ClassName);
        Assert.Equal("CorruptingTouch", Utility.AddEnemyToObject(null, EnemyIds.Dreadknight).GetSkills()[0].IdName);
        Assert.Contains(EnemyGroupClassification.SKELETON, Utility.AddEnemyToObject(null, EnemyIds.SkeletonArcher).GroupClassifications);
    }

    [Fact]
    public void EnemyFromTheFactoryPicksItsAttackAndWhereToStand()
    {
        SetUpGame();
        CellGrid grid = SetUpGrid(3, 8);
        BaseClass hero = new Hero();
        PartyManager.Instance.AddPartyMember(hero);
        Place(grid, hero, Cell(grid, 1, 1), 0);
        BaseEnemy skeleton = Utility.AddEnemyToObject(null, EnemyIds.Skeleton);
        Place(grid, skeleton, Cell(grid, 1, 4), 1);

        // Three cells away and two steps of movement: it walks up to the hero and strikes.
        CellToConsider choice = skeleton.ChooseCombatAction();
        Assert.Equal("RustyBlade", choice.AbilityToConsider.CombatDesire.Skill.IdName);
        Assert.Same(hero.StageObject.Cell, choice.TargettedCell);
        Assert.Equal(1, choice.Cell.GetDistance(hero.StageObject.Cell));
        Assert.Equal(2, skeleton.StageObject.Cell.GetDistance(choice.Cell));

        // Out of reach this turn: it only closes in, as far as it can.
        skeleton.StageObject.Cell.IsTaken = false;
        skeleton.StageObject.Cell = Cell(grid, 1, 7);
        skeleton.StageObject.Cell.IsTaken = true;
        choice = skeleton.ChooseCombatAction();
        Assert.Null(choice.TargettedCell);
        Assert.Equal(4, choice.Cell.GetDistance(hero.StageObject.Cell));

        // A forced move (the combat tutorial's) wins once over the AI's own choice.
        CellToConsider forced = new CellToConsider();
        forced.Cell = Cell(grid, 0, 0);
        skeleton.ForceNextMovementToCell(forced);
        Assert.Same(forced, skeleton.ChooseCombatAction());
        Assert.NotSame(forced, skeleton.ChooseCombatAction());
    }

    /// <summary>
    /// A hero without class config: made without its story person's constructor, with health.
    /// </summary>
    class Hero : BaseClass
    {
        public Hero()
        {
            ClassName = "Hero";
            CharacterInfo = (StoryPerson)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(StoryPerson));
            CharacterInfo.FirstName = "Hero";
            GetSubStat(CharacterEnums.CharacterSubStats.HP).SetStartingValue(100);
            mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.FRONT, CombatPositionRow.MIDDLE));
        }
    }

    /// <summary>
    /// rows x cols MyHexagon cells (odd rows half a cell to the right) under the combat engine's
    /// grid, every cell in the fight.
    /// </summary>
    static CellGrid SetUpGrid(int rows, int cols)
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
        GameObject systems = new GameObject("Systems");
        systems.tag = "Systems";
        systems.AddComponent<CombatEngineTIO>().CellGrid = grid;
        grid.Initialize();
        foreach (Cell c in grid.Cells)
        {
            c.ValidHexInCombat = true;
        }
        grid.CheckIfGridSetup();
        grid.PostInit(false);
        return grid;
    }

    static Cell Cell(CellGrid grid, int r, int c)
    {
        return grid.Cells.Find(cell => cell.name == "Cell_" + r + "_" + c);
    }

    /// <summary>
    /// A stage object as the character prefabs have it ("Render" with the sprite and anchors),
    /// bound to the character and standing on cell.
    /// </summary>
    static void Place(CellGrid grid, BaseClass character, Cell cell, int playerNumber)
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
        so.PlayerNumber = playerNumber;
        so.Initialize();
        so.Cell = cell;
        cell.IsTaken = true;
        so.transform.position = cell.transform.position;
        grid.AddUnit(so);
    }
}
