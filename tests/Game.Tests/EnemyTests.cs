using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static GridFixtures;

/// <summary>
/// The enemy classes through the game's own factory (Utility.AddEnemyToObject) with their class
/// configs from the data folder, and an enemy's AI picking its action on a hex grid.
/// </summary>
public class EnemyTests
{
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
        CellGrid grid = StartCombat(BuildGrid(3, 8, false));
        BaseClass hero = new Hero();
        PartyManager.Instance.AddPartyMember(hero);
        PlaceFighter(grid, hero, CellAt(grid, 1, 1), 0);
        BaseEnemy skeleton = Utility.AddEnemyToObject(null, EnemyIds.Skeleton);
        PlaceFighter(grid, skeleton, CellAt(grid, 1, 4), 1);

        // Three cells away and two steps of movement: it walks up to the hero and strikes.
        CellToConsider choice = skeleton.ChooseCombatAction();
        Assert.Equal("RustyBlade", choice.AbilityToConsider.CombatDesire.Skill.IdName);
        Assert.Same(hero.StageObject.Cell, choice.TargettedCell);
        Assert.Equal(1, choice.Cell.GetDistance(hero.StageObject.Cell));
        Assert.Equal(2, skeleton.StageObject.Cell.GetDistance(choice.Cell));

        // Out of reach this turn: it only closes in, as far as it can.
        skeleton.StageObject.Cell.IsTaken = false;
        skeleton.StageObject.Cell = CellAt(grid, 1, 7);
        skeleton.StageObject.Cell.IsTaken = true;
        choice = skeleton.ChooseCombatAction();
        Assert.Null(choice.TargettedCell);
        Assert.Equal(4, choice.Cell.GetDistance(hero.StageObject.Cell));

        // A forced move (the combat tutorial's) wins once over the AI's own choice.
        CellToConsider forced = new CellToConsider();
        forced.Cell = CellAt(grid, 0, 0);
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
}
