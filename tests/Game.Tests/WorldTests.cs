/*
 * Four xUnit tests. Each one starts with PlayerLoop.Reset and PlayerLoop.Build to set up a small
 * scene. It then either runs frames or calls game methods directly, and asserts on the shared
 * singletons: QuestEngine, RealmSimManager, WorldInfo, NotificationManager and EventManager. The
 * tests cover building the quest catalogue from a Yarn node, the cooldown on repeatable quests,
 * ending a war at its warscore limit, and a map icon following a found path. Singletons carry over
 * between tests, so every test rebuilds its scene before touching them.
 */
using System.Collections.Generic;
using TIO.Quests;
using UnityEngine;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// A Yarn node titled Quest.WorldTestQuest. Its title is the key for GetQuestByNodeName. The
    /// first test expects Tileset "Cave" to read as TileSetType.CAVE and QuestGoal "SingleFight" to
    /// read as QuestGoal.SINGLE_FIGHT. The node sets no turn-in location on purpose, so the test
    /// can check the default.
    /// </summary>
    private const string QuestNode =
        "title: Quest.WorldTestQuest\n" +
        "tags: Quest\n" +
        "---\n" +
        "<<set $QuestName to \"Clear the Old Mill\">>\n" +
        "<<set $QuestDescription to \"Bandits hold the mill near [questTown].\">>\n" +
        "<<set $ShortDescription to \"Drive out the bandits\">>\n" +
        "<<set $XpReward to 150>>\n" +
        "<<set $Tileset to \"Cave\">>\n" +
        "<<set $QuestGiverLocation to \"Battlemaster\">>\n" +
        "<<set $QuestGoal to \"SingleFight\">>\n" +
        "<<set $Expiration to 20>>\n" +
        "===\n";

    [Fact]
    public void QuestCatalogueFilledFromYarnQuestNodeAndFoundByNodeName()
    {
        PlayerLoop.Reset();
        PlayerLoop.Build(() =>
        {
            GameObject global = new GameObject("Global", typeof(EventManager), typeof(SystemsManager));
            global.tag = "Global";
            GameObject dialogue = new GameObject("Dialogue");
            TIOQuestAndDialogueVariableStorage storage = dialogue.AddComponent<TIOQuestAndDialogueVariableStorage>();
            // The runner reads and writes variables through the quest storage, which is assigned
            // on the next line.
            Yarn.Unity.DialogueRunner runner = dialogue.AddComponent<Yarn.Unity.DialogueRunner>();
            runner.variableStorage = storage;
            // The runner is given exactly one source asset, holding the node above.
            runner.sourceText = new TextAsset[] { new TextAsset(QuestNode) };
            // The loader is installed as the runner's dialogue UI.
            runner.dialogueUI = dialogue.AddComponent<QuestAndDialogueLoader>();
        });

        // The loader builds the catalogue a tenth of a second after it wakes.
        Assert.True(PlayerLoop.RunUntil(() => QuestEngine.Instance.GetQuestByNodeName("Quest.WorldTestQuest") != null, 100));

        Quest quest = QuestEngine.Instance.GetQuestByNodeName("Quest.WorldTestQuest");
        Assert.Equal("Clear the Old Mill", quest.Name);
        Assert.Equal("Drive out the bandits", quest.ShortDescription);
        Assert.Equal(TileSetType.CAVE, quest.Tileset);
        Assert.Equal(QuestGoal.SINGLE_FIGHT, quest.QuestGoal);
        Assert.Equal(QuestGiverLoc.Battlemaster, quest.QuestGiverLocation);
        Assert.Equal(20, quest.DaysBeforeExpiring);
        // Variables the node leaves out keep the storage's defaults, not another node's values.
        Assert.Equal("nearesttown", quest.TurnInLocation);
        // The catalogue must give back the same instance whether the quest is looked up by node
        // name, by ID or by giver location.
        Assert.Same(quest, QuestEngine.Instance.GetQuestById(quest.ID));
        Assert.Contains(quest, QuestEngine.Instance.GetQuestByLoc(QuestGiverLoc.Battlemaster));
    }

    [Fact]
    public void RepeatableQuestOfferedAgainOnlyAfterItsRepeatDelay()
    {
        PlayerLoop.Reset();
        PlayerLoop.Build(() => new GameObject("Global", typeof(WorldInfo)));
        // A fresh catalogue, without the repeatable quest of the data that an earlier boot loaded.
        typeof(QuestEngine).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        // This quest is built by hand with no Yarn data. Only the fields that the repeat lookup
        // reads are set.
        Quest quest = new Quest();
        quest.NodeName = "Quest.WorldTestRepeatable";
        quest.MinDaysBeforeRepeat = 10;
        // The test expects the type string "ClearBandits" to resolve to
        // RepeatableQuestType.ClearBandits and to be found under the Common variant.
        quest.RepeatableDetails = new RepeatableQuestDetails(new string[] { "King" }, "ClearBandits");
        QuestEngine.Instance.AddQuest(quest);

        Assert.Same(quest, QuestEngine.Instance.GetRepeatableQuestByType(RepeatableQuestType.ClearBandits, RepeatableQuestVariant.Common));

        // Finished today: it waits MinDaysBeforeRepeat days before it is offered again.
        CachedQuest live = new CachedQuest();
        live.Quest = quest;
        // Closing the quest must record the current day as its finish date. The shift of that date
        // further down depends on this.
        QuestEngine.Instance.UpdateQuestState(live, QuestState.CLOSED);
        Assert.Equal(QuestState.CLOSED, live.CurrentQuestState);
        Assert.Null(QuestEngine.Instance.GetRepeatableQuestByType(RepeatableQuestType.ClearBandits, RepeatableQuestVariant.Common));

        // Moving the finish date back exactly 10 days matches MinDaysBeforeRepeat. The quest is
        // expected to be offered again at that point, so a gap equal to the delay is enough.
        quest.LastDateFinished -= 10;
        Assert.Same(quest, QuestEngine.Instance.GetRepeatableQuestByType(RepeatableQuestType.ClearBandits, RepeatableQuestVariant.Common));
    }

    [Fact]
    public void WarEndsWhenWarscoreReachesItsLimitAndGoesToHistory()
    {
        PlayerLoop.Reset();
        PlayerLoop.Build(() => new GameObject("Global", typeof(EventManager), typeof(WorldInfo), typeof(RealmSimManager), typeof(NotificationManager)));
        // Start sets up the simulation's variables.
        PlayerLoop.RunFrame();

        SimRulingHouse attacker = new SimRulingHouse();
        attacker.HouseName = "House Arden";
        SimRulingHouse defender = new SimRulingHouse();
        defender.HouseName = "House Vell";
        // The war starts with no land claims. The test expects a war between two ruling houses to
        // be classed as kingdom against kingdom.
        WarObject war = new WarObject(attacker, defender, new List<SimClaimToLand>());
        // Adding the war straight to ActiveWars is enough for GetIsInActiveWar to report both
        // houses as at war.
        RealmSimManager.Instance.ActiveWars.Add(war);

        Assert.Equal(WarType.KINGDOM_VS_KINGDOM, war.TypeOfWar);
        Assert.Contains(attacker, war.BothSides());
        Assert.Contains(defender, war.BothSides());
        Assert.True(RealmSimManager.Instance.GetIsInActiveWar(defender));

        // Battles won by the defender push the score down; it never passes the limit.
        war.ModifyWarscore(false, 60f);
        // The two defender wins add up to 120 points. The score is expected to stop at
        // -MAX_WARSCORE, so the test relies on that limit being no more than 120.
        war.ModifyWarscore(false, 60f);
        Assert.Equal(-WarObject.MAX_WARSCORE, war.Warscore);

        war.CheckForEndOfWar();
        Assert.Equal(WarResult.DEFENDER_WIN, war.Result);
        // The war's end day is stamped with the world's current day count.
        Assert.Equal(WorldInfo.Instance.CurrentDaySinceStartOfTime, war.EndDayOfWar);
        Assert.DoesNotContain(war, RealmSimManager.Instance.ActiveWars);
        Assert.Contains(war, RealmSimManager.Instance.PreviousWars);
        Assert.False(RealmSimManager.Instance.GetIsInActiveWar(defender));
        // The end of the war posts a notification that names the winning house.
        Assert.Contains(NotificationManager.Instance.Notifications, n => n.Text.Contains("House Vell is victorious"));
    }

    [Fact]
    public void MapIconTravelsFoundPathToCity()
    {
        PlayerLoop.Reset();
        AIPath2DWorldMapPlayer icon = null;
        Transform city = null;
        int searchesDone = 0;
        PlayerLoop.Build(() =>
        {
            GameObject global = new GameObject("Global", typeof(EventManager));
            global.tag = "Global";

            // Path nodes: a road bending north around a lake, and the city at its end.
            GameObject nodes = new GameObject("PathNodes");
            // Nodes sit 100 units apart. With the 110-unit link limit set below, the diagonal
            // shortcut from (0,0) to (100,100) is about 141 units and gets no link. That forces
            // the search to follow the bend of the road.
            Vector3[] road = { new Vector3(0, 0, 0), new Vector3(100, 0, 0), new Vector3(100, 100, 0), new Vector3(200, 100, 0) };
            foreach (Vector3 p in road)
            {
                GameObject node = new GameObject("Node");
                node.transform.SetParent(nodes.transform, false);
                node.transform.position = p;
            }
            // The city is 100 units from the last road node, so it is linked and ends the path.
            city = new GameObject("Haestenhold").transform;
            city.SetParent(nodes.transform, false);
            city.position = new Vector3(200, 200, 0);

            AstarPath astar = new GameObject("AStar").AddComponent<AstarPath>();
            astar.root = nodes.transform;
            astar.maxDistance = 110f;

            GameObject target = new GameObject("TargetPos");
            target.transform.position = city.position;

            icon = new GameObject("PlayerIcon").AddComponent<AIPath2DWorldMapPlayer>();
            icon.speed = 100f;
        });

        // The graph has to be scanned after the scene exists and before any search, or there are
        // no nodes to search.
        GameObject.Find("AStar").GetComponent<AstarPath>().Scan();
        // The handler is subscribed before the search starts. A count of 1 right after
        // TrySearchPath shows the search completes within that call.
        EventManager.Instance.OnPathfindingComplete += () => searchesDone++;
        icon.TrySearchPath();

        Assert.Equal(1, searchesDone);
        // The expected path is the four road points followed by the city, which also gives five
        // path nodes.
        Assert.Equal(new List<Vector3> { new Vector3(0, 0, 0), new Vector3(100, 0, 0), new Vector3(100, 100, 0), new Vector3(200, 100, 0), city.position }, icon.CurrentPath);
        Assert.Equal(5, icon.CurrentNodePath.Count);

        // Standing still until told to move.
        PlayerLoop.RunFrames(5);
        // The icon was never moved from the origin. With canMove left false, frames must leave it
        // there.
        Assert.Equal(Vector3.zero, icon.transform.position);

        icon.canMove = true;
        Assert.True(PlayerLoop.RunUntil(() => icon.TargetReached, 2000));
        Assert.Equal(city.position, icon.transform.position);
        // Reaching the target clears canMove and leaves the icon exactly on the city.
        Assert.False(icon.canMove);
    }
}
