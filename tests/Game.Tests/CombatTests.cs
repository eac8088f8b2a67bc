using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static GridFixtures;

/// <summary>
/// The hex grid and the combat engine through the game's own code: paths found by the game's
/// AStarPathfinding over a grid of MyHexagon cells and turn order across a round.
/// </summary>
public class CombatTests : IDisposable
{
    readonly bool mCameraPan = ConsoleInitializer.CameraPanFocusEnabled;

    /// <summary>
    /// Leaves no bundle, camera setting or game state behind for the other tests.
    /// </summary>
    public void Dispose()
    {
        foreach (AssetBundle b in Loader.Bundles.Values)
        {
            if (b != null)
            {
                b.Unload(false);
            }
        }
        Loader.Bundles.Clear();
        ConsoleInitializer.CameraPanFocusEnabled = mCameraPan;
        StateManager.Instance.InitializeState();
        PlayerLoop.Reset();
    }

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
            AddGeneralSkills(this, mSkills);
            foreach (CombatPositionRow row in new[] { CombatPositionRow.TOP, CombatPositionRow.MIDDLE, CombatPositionRow.BOTTOM })
            {
                mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.FRONT, row));
            }
        }

        // No class config is loaded: these fighters resist nothing.
        protected override List<ResistType> _GetClassResists() { return new List<ResistType>(); }
        protected override List<ResistType> _GetClassVulnerabilities() { return new List<ResistType>(); }
        protected override List<ResistType> _GetClassImmunities() { return new List<ResistType>(); }
    }

    /// <summary>
    /// An enemy made from the game's BaseEnemy with the given health and speed, and no skills.
    /// </summary>
    class Brute : BaseEnemy
    {
        public Brute(string name, int hp, int speed)
        {
            ClassName = name;
            CharacterInfo = (StoryPerson)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(StoryPerson));
            CharacterInfo.FirstName = name;
            CharacterInfo.LastName = string.Empty;
            GetSubStat(CharacterEnums.CharacterSubStats.HP).SetStartingValue(hp);
            GetSubStat(CharacterEnums.CharacterSubStats.SPD).SetStartingValue(speed);
            AddGeneralSkills(this, mSkills);
        }

        // No class config is loaded: these fighters resist nothing.
        protected override List<ResistType> _GetClassResists() { return new List<ResistType>(); }
        protected override List<ResistType> _GetClassVulnerabilities() { return new List<ResistType>(); }
        protected override List<ResistType> _GetClassImmunities() { return new List<ResistType>(); }
    }

    /// <summary>
    /// The general skills BaseClass.Init gives every fighter (Init itself needs the class
    /// configs, which these tests do not load).
    /// </summary>
    static void AddGeneralSkills(BaseClass c, List<BaseSkill> skills)
    {
        skills.Add(new MoveSkill(c));
        skills.Add(new UndoMoveSkill(c));
        skills.Add(new SwapSkill(c));
        skills.Add(new GuardSkill(c));
        PassTurn wait = new PassTurn(c);
        skills.Add(wait);
        typeof(BaseClass).GetField("PassTurnSkill", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, wait);
    }

    /// <summary>
    /// Systems object with the combat engine, and the grid set up with every cell in the fight.
    /// </summary>
    static CellGrid SetUpEngine(int rows, int cols)
    {
        // The game's managers, as the Global prefab carries them.
        PlayerLoop.Build(() => new GameObject("Global", typeof(EventManager), typeof(RealmSimManager), typeof(PartyManager),
            typeof(SystemsManager), typeof(InjuriesManager), typeof(FModSounds), typeof(GlobalPrefabs), typeof(DynamicDialogueManager), typeof(TIO.Quests.QuestAndDialogueLoader)));
        StateManager.Instance.InitializeState();
        return StartCombat(BuildGrid(rows, cols, true));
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
    /// What a hero's turn shows: the floor, the skill bar of the combat UI with its 14 slots, and
    /// a loader whose character bundle holds each hero's prefab (the move preview copies it).
    /// </summary>
    static void SetUpCombatUi(CombatEngineTIO engine, params BaseClass[] heroes)
    {
        new GameObject("Floor");
        SkillbarUI bar = null;
        PlayerLoop.Build(() =>
        {
            GameObject canvas = new GameObject("Canvas");
            GameObject combatUi = new GameObject("CombatUI");
            combatUi.transform.SetParent(canvas.transform, false);
            combatUi.AddComponent<CanvasGroup>();
            GameObject barGo = new GameObject("Skillbar");
            barGo.transform.SetParent(combatUi.transform, false);
            barGo.AddComponent<CanvasGroup>();
            foreach (string mark in new[] { "AbilityHighlight", "AbilitySelect", "AbilityHighlightSmall" })
            {
                GameObject m = new GameObject(mark);
                m.transform.SetParent(barGo.transform, false);
                m.AddComponent<UnityEngine.UI.Image>();
            }
            SkillUI[] slots = new SkillUI[14];
            for (int i = 0; i < slots.Length; i++)
            {
                GameObject slot = new GameObject("Ability" + i);
                slot.transform.SetParent(barGo.transform, false);
                slot.AddComponent<UnityEngine.UI.Image>();
                slots[i] = slot.AddComponent<SkillUI>();
                slots[i].AbilityIndex = i;
            }
            bar = barGo.AddComponent<SkillbarUI>();
            typeof(SkillbarBase).GetField("Skills", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(bar, slots);
            engine.CombatUi = combatUi.transform;
            engine.SkillBarUiObject = bar;
            GameObject turnOrder = new GameObject("TurnOrder", typeof(TurnOrderUI));
            turnOrder.transform.SetParent(canvas.transform, false);
            turnOrder.tag = "TurnOrder";
        });
        GameObject outline = PlayerLoop.CreatePrefab("Outline");
        outline.AddComponent<SpriteRenderer>().material = new Material((Shader)null);
        outline.AddComponent<SpriteOutliner>();
        GlobalPrefabs.Instance.OutlinePrefab = outline;
        GlobalPrefabs.Instance.FillPrefab = outline;

        // Every bundle is open; what no prefab is registered for loads as a blank object.
        foreach (BundleEnum b in Enum.GetValues(typeof(BundleEnum)))
        {
            Loader.Bundles[b] = AssetBundle.LoadFromFile(System.IO.Path.GetTempFileName());
        }
        new GameObject("Loader").AddComponent<Loader>();
        PlayerLoop.Build(() =>
        {
            new GameObject("Input", typeof(TioInputManager));
            GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(CameraAnimManager), typeof(CameraEffects),
                typeof(UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration));
            cam.tag = "MainCamera";
            cam.GetComponent<CameraAnimManager>().Effects = cam.GetComponent<CameraEffects>();
        });
        foreach (BaseClass hero in heroes)
        {
            BaseUnitStageObject prefab = MakeStageObject(hero.ClassName);
            AssetBundle.RegisterPrefab("assets/bundledassets/" + hero.ResourceObject.ToLowerInvariant(), prefab.gameObject, "characterclasses");
        }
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
        List<Cell> cells = new List<Cell> { CellAt(grid, 1, 4), CellAt(grid, 0, 2), CellAt(grid, 1, 1) };
        CombatEngineTIO.Instance.CalculateLineOfSight(shot, ref cells);

        // The cell straight behind the blocker is hidden; the others are seen.
        Assert.DoesNotContain(CellAt(grid, 1, 4), cells);
        Assert.Contains(CellAt(grid, 0, 2), cells);
        Assert.Contains(CellAt(grid, 1, 1), cells);
    }

    [Fact]
    public void TurnsFollowSpeedAcrossRoundsAndEnemiesActOnTheirOwn()
    {
        PlayerLoop.Reset();
        CellGrid grid = SetUpEngine(5, 10);
        CombatEngineTIO engine = CombatEngineTIO.Instance;
        engine.OverlayMaterial = new Material((Shader)null);

        Fighter fast = new Fighter("Fast", true, 100, 30);
        Fighter slow = new Fighter("Slow", true, 100, 10);
        PartyManager.Instance.AddPartyMember(fast);
        PartyManager.Instance.AddPartyMember(slow);
        MakeStageObject(fast);
        MakeStageObject(slow);

        SetUpCombatUi(engine, fast, slow);
        // The camera does not pan to each fighter (that needs a dungeon tile).
        ConsoleInitializer.CameraPanFocusEnabled = false;

        Brute brute = new Brute("Brute", 100, 20);
        Brute lump = new Brute("Lump", 100, 5);
        CombatEncounter encounter = new GameObject("Encounter").AddComponent<CombatEncounter>();
        encounter.mEnemies.Add(brute);
        encounter.mEnemies.Add(lump);
        MakeStageObject(brute);
        MakeStageObject(lump);

        List<string> turns = new List<string>();
        EventManager.Instance.OnStartCombatTurnEvent += c => turns.Add(c.ClassName);

        engine.StartCombat(encounter, true, false);
        // The fight begins on the next frame.
        Assert.False(engine.IsCombatActive);
        PlayerLoop.RunFrame();

        Assert.True(engine.IsCombatActive);
        Assert.Equal(GameState.Combat, StateManager.Instance.CurrentGameState);
        Assert.Equal(1, engine.NumRounds);
        Assert.Equal(new[] { "Fast", "Brute", "Slow", "Lump" }, engine.GetTurnOrder().Select(e => e.character.ClassName).ToArray());
        // The party stands on the left, the enemies on the right, each on a cell of its own.
        Assert.True(fast.StageObject.Cell.transform.position.x < brute.StageObject.Cell.transform.position.x);
        Assert.Equal(4, grid.Units.Select(u => u.Cell).Distinct().Count());
        Assert.All(grid.Units, u => Assert.True(u.Cell.IsTaken));
        Assert.Same(fast, engine.GetCurrentCharactersTurn());
        Assert.True(engine.IsCurrentTurnAlly);

        // The player ends each hero turn once it is ready for orders; the enemies act alone.
        for (int turn = 0; turn < 8; turn++)
        {
            BaseClass current = engine.GetCurrentCharactersTurn();
            if (current.IsGoodGuy)
            {
                Assert.True(PlayerLoop.RunUntil(() => engine.CurrentCombatState == CombatState.CHOOSE_ACTION, 2000));
                Assert.Same(current, engine.GetCurrentCharactersTurn());
                engine.GoToNextTurn();
            }
            Assert.True(PlayerLoop.RunUntil(() => engine.GetCurrentCharactersTurn() != current, 2000));
        }

        Assert.Equal(new[] { "Fast", "Brute", "Slow", "Lump", "Fast", "Brute", "Slow", "Lump", "Fast" }, turns.ToArray());
        Assert.Equal(3, engine.NumRounds);
        Assert.True(engine.IsCombatActive);
        // Enemies with nothing to hit closed in on the party.
        Assert.True(brute.StageObject.Cell.transform.position.x < CellGrid.FarRightX - CellGrid.WIDTH_OF_CELL * 3f);

        // Focus and spirit come from the game's amounts: a normal attack gives 2 focus and 20
        // spirit.
        fast.GetSubStat(CharacterEnums.CharacterSubStats.FOCUS).SetStartingValue(10);
        fast.GetSubStat(CharacterEnums.CharacterSubStats.FOCUS).BaseValue = 4;
        fast.GetSubStat(CharacterEnums.CharacterSubStats.SPIRIT).SetStartingValue(100);
        fast.GetSubStat(CharacterEnums.CharacterSubStats.SPIRIT).BaseValue = 50;
        int focus = fast.GetSubStat(CharacterEnums.CharacterSubStats.FOCUS).BaseValue;
        int spirit = fast.GetSubStat(CharacterEnums.CharacterSubStats.SPIRIT).BaseValue;
        engine.GenerateFocusAndSpirit(fast, FocusSpiritChangeAction.NORMAL_ATTACK);
        Assert.Equal(focus + 2, fast.GetSubStat(CharacterEnums.CharacterSubStats.FOCUS).BaseValue);
        Assert.Equal(spirit + 20, fast.GetSubStat(CharacterEnums.CharacterSubStats.SPIRIT).BaseValue);
    }
}
