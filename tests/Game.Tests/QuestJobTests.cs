/*
 * Runs the game's quest, bounty, journal, objective-tracker and scripted-event code end to end
 * under xUnit. Each test first boots the real game through Boot, with its own Yarn nodes added to
 * the DialogueRunner's sources. It then fires events by name, clicks UI objects or presses keys,
 * and checks manager singletons and the texts on screen. Every helper reaches the running game
 * through those singletons, so a test must boot before calling them. The waits pump frames up to
 * fixed limits; past a limit PlayEvent and the Asserts fail, and Shows returns false. MillQuest is
 * reused across tests, often joined with more nodes or edited with Replace.
 */
using System.Collections.Generic;
using System.Linq;
using TIO.Quests;
using UnityEngine;
using Xunit;
using Yarn.Unity;

/// <summary>
/// The quest, bounty, dialogue and scripted-event jobs, each through the entry point the game uses.
/// Yarn commands name the object that carries QuestAndDialogueLoader: the Global prefab's copy, "Global(Clone)".
/// </summary>
public class QuestJobTests
{
	// A quest the tests accept, and the scripted events whose commands they run.
	const string MillQuest = @"title: Quest.QJMill
tags: Quest
---
<<set $QuestName to ""The Old Mill"">>
<<set $ShortDescription to ""Drive out the bandits"">>
<<set $XpReward to 150>>
<<set $Tileset to ""Cave"">>
<<set $Expiration to 3>>
<<set $QuestGiverLocation to ""Battlemaster"">>
<<set $ExpirationEvent to ""QJ.MillLost"">>
===
title: QJ.AcceptMill
tags: ScriptedEvent
---
<<set $EventTrigger to ""NONE"">>
<<AssignQuest Global(Clone) Quest.QJMill>>
===
title: QJ.MillLost
tags: ScriptedEvent
---
<<set $EventTrigger to ""NONE"">>
<<set $EventTitle to ""Too Late"">>
The bandits have burned the mill.
-> Leave
===
";

	// Boots as the host does, the test's Yarn text assigned to the DialogueRunner beside the data files, then either a new
	// game (Enter; the console allowed) into the tutorial quest's first dungeon floor, or the prologue skip to the world map
	// with its guild (the demo build hides that button; its handler is called).
	internal static void Boot(string yarn, bool newGame)
	{
		// Starting from empty bundles and a freshly initialised state keeps one test's loaded game
		// from carrying into the next.
		Loader.Bundles.Clear();
		StateManager.Instance.InitializeState();
		Loader loader = GameHost.Boot(newGame);
		// The Global bundle must be loaded before the prefab can be fetched from it, so frames run
		// until its key appears, with at most 1000 frames allowed.
		Assert.True(PlayerLoop.RunUntil(() => Loader.Bundles.ContainsKey(BundleEnum.Global), 1000));
		DialogueRunner runner = loader.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global).GetComponent<DialogueRunner>();
		// The test's text is appended, not swapped in. The game's own nodes stay loaded, so the
		// tutorial quest ("Rats in the Cellar", Quest.TutorialQuest) that later tests rely on is
		// still there.
		runner.sourceText = runner.sourceText.Concat(new[] { new TextAsset(yarn) { name = "QuestJobTests" } }).ToArray();
		// A Space press and 200 frames come before either start is chosen.
		Input.PressKey(KeyCode.Space);
		PlayerLoop.RunFrames(200);
		if (newGame)
		{
			Input.PressKey(KeyCode.Return);
			// The new game counts as arrived once any dungeon tile object exists, waiting at most
			// 3000 frames.
			Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectsOfType<TioDungeonTile>().Length > 0, 3000));
		}
		else
		{
			loader.SkipPrologueButton();
			// The skip start counts as done only when the GuildManager exists and the roster has
			// reached its five members.
			Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<GuildManager>() != null && GuildManager.Instance.GetRoster().Count == 5, 3000));
		}
	}

	/// <summary>
	/// Names the skip-prologue start, used by tests that begin with the guild on the world map.
	/// </summary>
	static void BootToWorldMap(string yarn)
	{
		Boot(yarn, false);
	}

	/// <summary>
	/// Names the new-game start, used by tests that need the tutorial dungeon, its active quest and
	/// the console.
	/// </summary>
	static void BootToDungeon(string yarn)
	{
		Boot(yarn, true);
	}

	// Opens the quest journal as SystemsManager.ShowHideQuestJournal does behind the demo gate (the J key shows the
	// "DEMO BUILD" popup in this build).
	static QuestLogUi OpenJournal()
	{
		QuestLogUi journal = Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/QuestLog/QuestLog.prefab")).GetComponent<QuestLogUi>();
		// Passing false keeps the prefab's local layout rather than its world position under the
		// Canvas.
		journal.transform.SetParent(GameObject.Find("Canvas").transform, false);
		journal.ToggleVisibility();
		// Two frames let the journal build its title entries before callers search for them.
		PlayerLoop.RunFrames(2);
		return journal;
	}

	static QuestTitleUI JournalTitle(string questNode)
	{
		// Single throws when no title, or more than one, shows this quest node, so a duplicate
		// listing also fails the test.
		return Object.FindObjectsOfType<QuestTitleUI>().Single(t => t.CurrentQuest.Quest.NodeName == questNode);
	}

	// Runs frames until a text on the screen holds the given text.
	internal static bool Shows(string text)
	{
		// Polls the texts GameHost reports every frame, for up to 600 frames.
		return PlayerLoop.RunUntil(() => GameHost.ScreenTexts().Any(t => t.Contains(text)), 600);
	}

	// Shows a scripted event by name, as quests and the world do, and runs frames until its dialogue has ended (for events
	// that end without a choice).
	internal static void PlayEvent(string name)
	{
		// The runner is found before the event starts so its isDialogueRunning flag can be
		// watched. An event that stops on a choice keeps it true, and the assertion then fails
		// after 1000 frames.
		DialogueRunner runner = Object.FindObjectOfType<DialogueRunner>();
		ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(name);
		Assert.True(PlayerLoop.RunUntil(() => !runner.isDialogueRunning, 1000));
	}

	[Fact]
	public void Q1_CatalogueHoldsBountiesScriptedEventsAndCampingEventsFromYarn()
	{
		// The nodes cover a quest tagged as a bounty, a BountyDungeon scripted event, a camping
		// cutscene with trigger tags, and a quest whose unclosed if block makes it malformed; the
		// boot must still succeed.
		BootToWorldMap(@"title: Quest.QJWanted
tags: Quest Bounty
---
<<set $QuestName to ""Wanted: Red Hand"">>
<<set $DespawnTimer to 6>>
<<set $BountyKillTags to ""Outlaw"">>
===
title: BountyDungeon.QJAmbush
tags: ScriptedEvent
---
<<set $EventTrigger to ""NONE"">>
===
title: CampingEvents.QJFireside
tags: Cutscene
---
<<set $EventTrigger to ""NONE"">>
<<set $TriggerTags to ""Forest,Night"">>
The fire crackles.
-> Sleep
===
title: Quest.QJBroken
tags: Quest
---
<<if $x>>
===
");

		// The bounty is found by the bounty lookup yet absent from the quest lookup. The malformed
		// quest is in neither, so it was skipped rather than stopping the load.
		BountyQuest bounty = QuestEngine.Instance.GetBountyByNodeName("Quest.QJWanted");
		Assert.Equal("Wanted: Red Hand", bounty.Name);
		Assert.Null(QuestEngine.Instance.GetQuestByNodeName("Quest.QJWanted"));
		Assert.Null(QuestEngine.Instance.GetQuestByNodeName("Quest.QJBroken"));
		ScriptedDialogueSceneManager.Instance.ShowScriptedEvent("CampingEvents.QJFireside");
		Assert.True(Shows("The fire crackles."));
		// The camping event is filed under each of its TriggerTags; the test checks the "Night"
		// list.
		Assert.Contains(RestingManager.Instance.CampingEvents["Night"], e => e.ScriptedEventUniqueId == "CampingEvents.QJFireside");
		// The bounty dungeon event is drawn once the player has a bounty on them.
		RealmSimManager.Instance.BountiesManager.Bounties.Add(new BountyAgainstPlayer());
		// An empty BountyAgainstPlayer is enough to make the dungeon check draw from the
		// BountyDungeon events.
		Assert.Equal("BountyDungeon.QJAmbush", RealmSimManager.Instance.BountiesManager.DoDungeonEventCheck().EventName);
	}

	[Fact]
	public void Q2_AssignQuestCommandMakesTheQuestActiveWithADungeonOnTheMap()
	{
		BootToWorldMap(MillQuest);

		// QJ.AcceptMill's AssignQuest command is the only step that adds the quest; there is no
		// journal click here.
		PlayEvent("QJ.AcceptMill");

		CachedQuest mill = GuildManager.Instance.GetActiveQuestByNodeName("Quest.QJMill");
		Assert.Equal("The Old Mill", mill.Name);
		Assert.Equal(QuestState.ACTIVE, mill.CurrentQuestState);
		Assert.True(mill.HasLocation);
		// The map marker under the ActiveDungeons object must carry the same node name and the
		// same location as the active quest.
		Assert.Contains(GameObject.FindGameObjectWithTag("ActiveDungeons").GetComponentsInChildren<DungeonTravelDestinationObj>(),
			d => d.QuestNodeName == "Quest.QJMill" && d.Location == mill.DungeonLocation);
	}

	[Fact]
	public void Q3_JournalListsPendingQuestsSortsThemShowsOneAndAcceptsIt()
	{
		// The well quest sets only a name and an expiry of 9 days, so it sorts apart from the
		// mill's 3 days.
		BootToWorldMap(MillQuest + @"title: Quest.QJWell
tags: Quest
---
<<set $QuestName to ""The Dry Well"">>
<<set $Expiration to 9>>
===
");
		// The well's quest comes a day before the mill's.
		GuildManager.Instance.AddPendingQuest(QuestEngine.Instance.GetQuestByNodeName("Quest.QJWell").ID);
		// A simulated day between the two additions gives them different arrival days, which the
		// oldest and newest sorts need.
		RealmSimManager.Instance.SimulateDay();
		GuildManager.Instance.AddPendingQuest(QuestEngine.Instance.GetQuestByNodeName("Quest.QJMill").ID);
		SystemsManager.Instance.ShowHideQuestJournal();
		// The game's own toggle creates no journal in this build, which is why OpenJournal
		// instantiates the prefab itself.
		Assert.Null(GameObject.FindGameObjectWithTag("QuestLogUi"));

		OpenJournal();
		// "Expiring in 3 days" comes straight from the mill's $Expiration of 3.
		Assert.Contains(GameHost.ScreenTexts(), t => t.EndsWith(": The Old Mill | Expiring in 3 days"));
		// Sorting cycles the pending quests' order: the oldest first, then by proximity, by expiry, and the newest first.
		System.Func<bool> millFirst = () => JournalTitle("Quest.QJMill").transform.localPosition.y > JournalTitle("Quest.QJWell").transform.localPosition.y;
		// Opened, the journal lists the newest first.
		Assert.True(millFirst());
		// Four clicks step through the whole sort cycle and end back on "Newest", the order the
		// journal opened with. Only "Oldest" puts the well, added a day earlier, above the mill.
		foreach (string sort in new[] { "Oldest", "Proximity", "Expiring", "Newest" })
		{
			Assert.True(GameHost.Click("Canvas/QuestLog(Clone)/Sorting"));
			Assert.Contains("Canvas/QuestLog(Clone)/Sorting: Sort By: " + sort, GameHost.ScreenTexts());
			if (sort == "Oldest") Assert.False(millFirst());
		}
		Assert.True(millFirst());
		Assert.True(GameHost.Click(JournalTitle("Quest.QJMill").gameObject));
		// The entry text shows the $XpReward of 150; the mill sets no gold, so it shows 0.
		Assert.Contains(GameHost.ScreenTexts(), t => t.StartsWith("Canvas/QuestLog(Clone)/JournalEntry/Text:") && t.Contains("[XP: 150, Gold: 0]"));
		Assert.True(GameHost.Click("Accept Quest"));

		Assert.True(GuildManager.Instance.IsQuestActive("Quest.QJMill"));
		Assert.False(GuildManager.Instance.HasPendingQuest(QuestEngine.Instance.GetQuestByNodeName("Quest.QJMill").ID));
		// Shown after a pending quest, the accepted one offers no Accept.
		PlayerLoop.RunFrame();
		Assert.True(GameHost.Click(JournalTitle("Quest.QJWell").gameObject));
		Assert.True(GameHost.Click(JournalTitle("Quest.QJMill").gameObject));
		// Click returns false when no clickable "Accept Quest" is found, so the accepted quest
		// shows no Accept button.
		Assert.False(GameHost.Click("Accept Quest"));
	}

	[Fact]
	public void Q4_TurnInPlaysTheTurnInEventThenTheMissionCompleteScreenPaysOnlyTheQuestsRewards()
	{
		// Replace puts a $QuestTurnInEventNode line just before $ExpirationEvent, so the mill
		// quest gains QJ.MillThanks as its turn-in event and keeps every other setting.
		BootToWorldMap(MillQuest.Replace("<<set $ExpirationEvent", "<<set $QuestTurnInEventNode to \"QJ.MillThanks\">>\n<<set $ExpirationEvent") + @"title: QJ.MillThanks
tags: ScriptedEvent
---
<<set $EventTrigger to ""NONE"">>
The miller thanks you with a purse of coin.
-> Take the purse
===
");
		PlayEvent("QJ.AcceptMill");
		CachedQuest mill = GuildManager.Instance.GetActiveQuestByNodeName("Quest.QJMill");
		// Gold is read before the turn-in so that the final balance can be compared with it.
		int gold = GuildManager.Instance.Gold;
		OpenJournal();

		JournalTitle("Quest.QJMill").OnTurnInPressed();
		Assert.True(Shows("Take the purse"));
		Assert.Contains(GameHost.ScreenTexts(), t => t.Contains("The miller thanks you with a purse of coin."));
		// The completion screen must not appear while the turn-in event is still waiting on its
		// choice.
		Assert.Null(Object.FindObjectOfType<ContractCompletedUI>());
		// Key 1 picks the event's only choice, "Take the purse"; once the event has ended, the
		// contract completed screen comes up.
		Input.PressKey(KeyCode.Alpha1);
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<ContractCompletedUI>() != null, 600));

		Assert.Equal(QuestState.CLOSED, mill.CurrentQuestState);
		Assert.True(Shows("The Old Mill <sprite name=\"difficultySkull\">"));
		// Gold stays the same because the mill's reward has 0 gold; the purse in the event's text
		// pays nothing.
		Assert.Equal(gold, GuildManager.Instance.Gold);
	}

	[Fact]
	public void Q5_QuestExpiresAfterItsDaysWithPopupAndExpirationEvent()
	{
		BootToWorldMap(MillQuest);
		PlayEvent("QJ.AcceptMill");
		CachedQuest mill = GuildManager.Instance.GetActiveQuestByNodeName("Quest.QJMill");

		Assert.True(mill.HasLocation);
		// Two days into the 3-day expiry the same cached quest is still active.
		WorldInfo.Instance.AdvanceDay();
		WorldInfo.Instance.AdvanceDay();
		Assert.Same(mill, GuildManager.Instance.GetActiveQuestByNodeName("Quest.QJMill"));
		// The third day makes the quest expire and plays its $ExpirationEvent, QJ.MillLost, whose
		// text is then awaited.
		WorldInfo.Instance.AdvanceDay();
		Assert.True(Shows("The bandits have burned the mill."));

		Assert.True(mill.HasExpired);
		Assert.Null(GuildManager.Instance.GetActiveQuestByNodeName("Quest.QJMill"));
		Assert.Contains(mill, GuildManager.Instance.GetAllFinishedQuests());
		// Expiry also removes the quest's dungeon marker from the map and posts an expiry notice
		// naming the quest.
		Assert.DoesNotContain(GameObject.FindGameObjectWithTag("ActiveDungeons").GetComponentsInChildren<DungeonTravelDestinationObj>(), d => d.QuestNodeName == "Quest.QJMill");
		Assert.Contains(GameHost.ScreenTexts(), t => t.Contains("\"The Old Mill\" expired."));
	}

	[Fact]
	public void Q6_ObjectiveTrackerShowsQuestAndOptionalObjectivesFromYarn()
	{
		BootToDungeon(@"title: QJ.SewerNotes
tags: ScriptedEvent
---
<<set $EventTrigger to ""NONE"">>
<<UpdateQuestObjective Global(Clone) nest active ""Find the rat nest"">>
<<UpdateQuestObjective Global(Clone) nest success>>
<<AddOptionalQuest Global(Clone) Lantern ""Recover the lost lantern"">>
===
title: QJ.LanternFound
tags: ScriptedEvent
---
<<set $EventTrigger to ""NONE"">>
<<EndOptionalQuest Global(Clone) Lantern true>>
===
");
		// Extra frames let the tutorial floor finish starting before the console command and the
		// tracker lookup.
		PlayerLoop.RunFrames(120);
		// The console works here because the new-game boot allows it; this command is what puts
		// the tracker on screen.
		GameHost.Console("objectivesShown 1");
		ObjectiveTitleUI tracker = GameObject.FindGameObjectWithTag("ObjectiveTracker").GetComponentInChildren<ObjectiveTitleUI>();
		Assert.Equal("Rats in the Cellar", tracker.QuestTitleText.text);

		PlayEvent("QJ.SewerNotes");

		QuestObjective nest = QuestEngine.Instance.CurrentlyActiveQuest.Objectives.Single(o => o.UniqueId == "nest");
		Assert.Equal("Find the rat nest", nest.ShortDescription);
		Assert.Equal(QuestObjectiveStatus.SUCCESS, nest.Status);
		// The quest's short description comes first, then each optional quest on its own line
		// prefixed "Optional : ".
		Assert.Equal("Clear the old sewers.\nOptional : Recover the lost lantern", tracker.QuestObjectiveText.text);

		PlayEvent("QJ.LanternFound");
		// Ending the optional quest with true keeps its line but wraps it in strike-through tags.
		Assert.Equal("Clear the old sewers.\n<s>Optional : Recover the lost lantern</s>", tracker.QuestObjectiveText.text);
	}

	[Fact]
	public void Q7_AddBountyCommandPutsABountyOnThePartyInTheCurrentKingdom()
	{
		BootToWorldMap(MillQuest + @"title: QJ.Wanted
tags: ScriptedEvent
---
<<set $EventTrigger to ""NONE"">>
<<CacheQuest Global(Clone) Quest.QJMill>>
<<AddBounty Global(Clone) realm this ""Burned the mill"" ""The Reeve"" high>>
===
");
		PlayEvent("QJ.AcceptMill");
		// Today is captured before the bounty so its expiry can be compared against it.
		int today = WorldInfo.Instance.CurrentDaySinceStartOfTime;

		PlayEvent("QJ.Wanted");

		// Single also checks that exactly one bounty was created.
		BountyAgainstPlayer bounty = RealmSimManager.Instance.BountiesManager.Bounties.Single();
		Assert.Equal("Burned the mill", bounty.BountyDescription);
		Assert.Equal("The Reeve", bounty.BountyCreator);
		Assert.Equal(BountySeverity.HIGH, bounty.Severity);
		Assert.Equal(new[] { GuildManager.Instance.GetCurrentKingdom() }, bounty.EffectedKingdoms);
		// The bounty names between one and three characters, each from the guild roster.
		Assert.InRange(bounty.Characters.Count, 1, 3);
		Assert.All(bounty.Characters, c => Assert.Contains(c.Character, GuildManager.Instance.GetRoster()));
		Assert.True(bounty.ExpirationDate > today);
	}

	[Fact]
	public void Q9_QuestScriptCommandsChangeTheQuestMakeAndMoveItemsAndCompleteIt()
	{
		BootToWorldMap(MillQuest + @"title: QJ.MillDeal
tags: ScriptedEvent
---
<<set $EventTrigger to ""NONE"">>
<<ModifyQuestRewards Global(Clone) Quest.QJMill xp:300,gold:75>>
<<ModifyQuestVar Global(Clone) Quest.QJMill MillerSaved yes>>
<<AddQuestNote Global(Clone) Quest.QJMill ""The miller hides in the loft."">>
<<CreateItem Global(Clone) QJSignet Ring signetRing ""The miller's ring."">>
<<AddLootToNextBattle Global(Clone) Pitchfork>>
<<DeclineQuest Global(Clone) Quest.TutorialQuest>>
===
title: QJ.MillRing
tags: ScriptedEvent
---
<<set $EventTrigger to ""NONE"">>
<<GiveItem Global(Clone) QJSignet>>
<<GiveItem Global(Clone) tioBandage>>
===
title: QJ.MillDone
tags: ScriptedEvent
---
<<set $EventTrigger to ""NONE"">>
<<RemoveItem Global(Clone) QJSignet>>
<<CompleteQuest Global(Clone) Quest.QJMill>>
===
");
		PlayEvent("QJ.AcceptMill");
		CachedQuest mill = GuildManager.Instance.GetActiveQuestByNodeName("Quest.QJMill");

		PlayEvent("QJ.MillDeal");
		// "xp:300,gold:75" replaces both rewards; the mill's earlier XP of 150 is overwritten, not
		// added to.
		Assert.Equal(300, mill.Rewards.xpReward);
		Assert.Equal(75, mill.Rewards.goldReward);
		Assert.Equal("yes", mill.Vars["MillerSaved"]);
		Assert.Equal(new List<string> { "The miller hides in the loft." }, mill.QuestNotes);
		// The loot argument "Pitchfork" is stored as the item id "tioPitchFork".
		Assert.Equal(new List<string> { "tioPitchFork" }, PartyManager.Instance.NextEncounterLoot);
		// Declining the tutorial quest stamps today as its last finish day.
		Assert.Equal(WorldInfo.Instance.CurrentDaySinceStartOfTime, QuestEngine.Instance.GetQuestByNodeName("Quest.TutorialQuest").LastDateFinished);
		// The unique item is made once its image has loaded.
		Assert.True(PlayerLoop.RunUntil(() => GuildManager.Instance.ItemDataBase.getItemByID("QJSignet") != null, 100));
		Assert.Equal("The miller's ring.", GuildManager.Instance.ItemDataBase.getItemByID("QJSignet").itemDesc);

		PlayEvent("QJ.MillRing");
		Assert.Contains(GuildManager.Instance.GuildInventoryItems, i => i.uniqueID == "QJSignet");
		// GiveItem takes both the newly made item's id and an id from the game's own item data.
		Assert.Contains(GuildManager.Instance.GuildInventoryItems, i => i.uniqueID == "tioBandage");

		PlayEvent("QJ.MillDone");
		Assert.DoesNotContain(GuildManager.Instance.GuildInventoryItems, i => i.uniqueID == "QJSignet");
		Assert.Equal(QuestState.CLOSED, mill.CurrentQuestState);
		Assert.Contains(mill, GuildManager.Instance.GetAllFinishedQuests());
	}

	[Fact]
	public void E1_ScriptedEventShowsTextAndChoicesAndFollowsTheClickedChoice()
	{
		BootToWorldMap(@"title: QJ.Crossroads
tags: ScriptedEvent
---
<<set $EventTrigger to ""NONE"">>
<<set $EventTitle to ""A Fork in the Road"">>
The road splits at an old shrine.
-> Take the left path
    Wolves howl to the west.
-> Take the right path
    The river is calm.
    -> Cross the river
===
");
		// ShowScriptedEvent is called directly, not through PlayEvent, because this event stops on
		// choices.
		ScriptedDialogueSceneManager.Instance.ShowScriptedEvent("QJ.Crossroads");
		Assert.True(Shows("Take the right path"));
		Assert.Equal(GameState.ScriptedEvent, StateManager.Instance.CurrentGameState);
		var screen = GameHost.ScreenTexts();
		Assert.Contains(screen, t => t.EndsWith("HeaderText: A Fork in the Road"));
		Assert.Contains(screen, t => t.Contains("The road splits at an old shrine."));
		// The right path's text sits in the object named TextChoice1.
		Assert.Contains(screen, t => t.Contains("TextChoice1/mText") && t.Contains("Take the right path"));

		// The click goes to the choice's LinkText child, found through the choice's full path.
		Assert.True(GameHost.Click(GameHost.PathOf(GameObject.Find("TextChoice1").transform) + "/LinkText"));
		Assert.True(Shows("Cross the river"));
		Assert.Contains(GameHost.ScreenTexts(), t => t.Contains("The river is calm."));
		// Only the right path's lines play; the left branch's text never appears.
		Assert.DoesNotContain(GameHost.ScreenTexts(), t => t.Contains("Wolves howl"));

		// The number key picks that choice; the last choice ends the event: the panel closes and the game goes back to the
		// state before it.
		ScriptedSceneUiPanel panel = Object.FindObjectOfType<ScriptedSceneUiPanel>();
		// After the river line, "Cross the river" is the only choice, so key 1 picks it.
		Input.PressKey(KeyCode.Alpha1);
		// The comparison with null turns true once Unity has destroyed the panel.
		Assert.True(PlayerLoop.RunUntil(() => panel == null, 600));
		Assert.NotEqual(GameState.ScriptedEvent, StateManager.Instance.CurrentGameState);
	}

	[Fact]
	public void E2_GuildAndRealmCommandsChangeGoldCityOpinionsSizeAndQueueAnEvent()
	{
		// The event sets $QuestName to the mill's node. Its [questTown] arguments are checked
		// against the city the test takes from that quest's TurnInLocation.
		BootToWorldMap(MillQuest + @"title: QJ.MillRepaid
tags: ScriptedEvent
---
<<set $EventTrigger to ""NONE"">>
<<set $QuestName to ""Quest.QJMill"">>
<<ModifyGold Global(Clone) -250>>
<<AddCitizenToGuildOpinion Global(Clone) [questTown] 5>>
<<AddCitizenToRulerOpinion Global(Clone) [questTown] -3 10>>
<<ModifyCitySize Global(Clone) [questTown] 1>>
<<QueueScriptedEvent Global(Clone) QJ.MillRebuilt 2>>
===
title: QJ.MillRebuilt
tags: ScriptedEvent
---
<<set $EventTrigger to ""ON_WORLD_MAP_LOAD"">>
<<set $IsEnabled to false>>
The new mill wheel turns again.
-> Leave
===
");
		PlayEvent("QJ.AcceptMill");
		CityDetails town = RealmSimManager.Instance.GetCityDetails(GuildManager.Instance.GetActiveQuestByNodeName("Quest.QJMill").TurnInLocation);
		int gold = GuildManager.Instance.Gold;
		// GuildReputation.Reputation's setter adds the value it is given.
		town.CitizenReputationOfGuild.Reputation = 10f;
		// The value is read back after the set, because the setter adds rather than replaces.
		float reputation = town.CitizenReputationOfGuild.Reputation;
		int today = WorldInfo.Instance.CurrentDaySinceStartOfTime;

		PlayEvent("QJ.MillRepaid");

		Assert.Equal(gold - 250, GuildManager.Instance.Gold);
		Assert.Equal(reputation + 5, town.CitizenReputationOfGuild.Reputation);
		// Raising the guild opinion also records today as the town's last day of assistance.
		Assert.Equal(today, town.CitizenReputationOfGuild.DayOfLastAssistance);
		// The ruler opinion of -3 lasts 10 days, so its last day is today plus 10.
		Assert.Contains(town.ReputationWithRulers.GetOpinionIfExists(OpinionModifierEnum.GeneralCivilianOpinion), m => m.CurrentValue == -3 && m.LastDay == today + 10);
		// Growing by 1 makes a kingdom capital Large and any other town Medium.
		Assert.Equal(town.kingdom.Capital == town ? CitySize.Large : CitySize.Medium, town.Size);

		// The queued event is enabled two days later and then plays when its trigger comes.
		ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedDialogueSceneManager.ON_WORLD_MAP_LOAD);
		// Before the two queued days pass, the trigger fires but the disabled event stays off
		// screen.
		PlayerLoop.RunFrames(5);
		Assert.DoesNotContain(GameHost.ScreenTexts(), t => t.Contains("The new mill wheel turns again."));
		WorldInfo.Instance.AdvanceDay();
		WorldInfo.Instance.AdvanceDay();
		ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedDialogueSceneManager.ON_WORLD_MAP_LOAD);
		// Two days later the queued event has been enabled, and the same trigger now plays it.
		Assert.True(Shows("The new mill wheel turns again."));
	}

	[Fact]
	public void E2_PartyCommandsChangeLoyaltyAndTraitsAndMakeAMemberTalk()
	{
		BootToDungeon(@"title: QJ.Narrows
tags: ScriptedEvent
---
<<set $EventTrigger to ""NONE"">>
<<AdjustPartyLoyalty Global(Clone) 5>>
<<AddCharacterTrait Global(Clone) [player1] Cautious 10>>
<<Talk Global(Clone) [player0] ""Stay close, everyone."">>
The sewer narrows ahead.
-> Press on
===
");
		// Frames let the dungeon start before the party is read.
		PlayerLoop.RunFrames(120);
		var party = PartyManager.Instance.GetCurrentAliveParty();
		float[] loyalty = party.Select(c => c.Loyalty).ToArray();
		// The trait can only be added when party member 1 holds none of the traits that conflict
		// with Cautious, so the expected result depends on this flag.
		bool canBeCautious = !party[1].HasTraits(CharacterTraitObject.GetConflictingTraits(CharacterTrait.Cautious));

		// Shown directly because the event stops on "Press on"; the wait ends once the spoken line
		// appears.
		ScriptedDialogueSceneManager.Instance.ShowScriptedEvent("QJ.Narrows");
		Assert.True(Shows("Stay close, everyone."));

		// Loyalty rises by 5 for every member, capped at 100. For example, 98 becomes 100.
		Assert.Equal(loyalty.Select(l => System.Math.Min(100f, l + 5f)).ToArray(), party.Select(c => c.Loyalty).ToArray());
		Assert.Equal(canBeCautious, party[1].HasTrait(CharacterTrait.Cautious));
	}

	[Fact]
	public void E3_EnteringADungeonPlaysTheEnterDungeonBarkInASpeechBubble()
	{
		// No test nodes are added; the bark comes from the game's own dialogue for entering the
		// tutorial dungeon.
		BootToDungeon("");

		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<DynamicDialogueUiPanel>() != null, 600));
		Assert.Contains(GameHost.ScreenTexts(), t => t.Contains("Smells like rats down here."));
		// The bark is under way while it shows, and its end is told to the dialogue queue.
		Assert.True(ConversationManager.Instance.DialogueActive);
		Assert.True(DynamicDialogueManager.Instance.DialogueIsActive);
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<DynamicDialogueUiPanel>() == null, 1200));
		// The flag drops once the speech bubble has gone, for up to 1200 frames.
		Assert.False(DynamicDialogueManager.Instance.DialogueIsActive);
	}

	[Fact]
	public void E9_UpdateCodexEntryCommandAddsAnEntryThatChoicesLinkTo()
	{
		BootToWorldMap(@"title: QJ.RedHandNews
tags: ScriptedEvent
---
<<set $EventTrigger to ""NONE"">>
<<UpdateCodexEntry Global(Clone) ""Red Hand"" ""Outlaws who burned the mill."">>
A traveller has news of the mill.
-> Ask about the Red Hand
-> Leave
===
");
		ScriptedDialogueSceneManager.Instance.ShowScriptedEvent("QJ.RedHandNews");
		// Once the entry exists, the choice text "Red Hand" is shown wrapped in a link tag.
		Assert.True(Shows("Ask about the <link=\"Red Hand\">"));

		// The link is looked up in lowercase and is still found under the entry added as "Red
		// Hand".
		TextLinkInfoDetails entry = CodexDatabase.Instance.GetLinkInfo("red hand");
		Assert.Equal("Outlaws who burned the mill.", entry.GetText());
		// The entry has exactly one update, dated with today's simple date string.
		Assert.Equal(WorldInfo.Instance.GetDateStringSimple(), entry.GetEntryUpdates().Single().DateOfEntry);
	}

	[Fact]
	public void E6_NpcEventSpawnsTheNpcThenFightsItAfterTheTalk()
	{
		BootToDungeon(@"title: QJ.Ambusher
tags: ScriptedEvent
---
<<set $EventTrigger to ""NONE"">>
<<ShowParty Global(Clone)>>
Something stirs in the muck.
-> Hold your torches high
    <<AddNpc Global(Clone) Skeleton true>>
    A skeleton rises from the muck.
    -> Draw your weapons
===
");
		// Frames let the dungeon and its active quest start before the NPC event is bound to that
		// quest.
		PlayerLoop.RunFrames(120);
		NpcEventManager.Instance.StartNpcEvent(QuestEngine.Instance.CurrentlyActiveQuest, "QJ.Ambusher");
		Assert.True(Shows("Hold your torches high"));
		// Key 1 takes the first choice, whose branch runs AddNpc for a skeleton.
		Input.PressKey(KeyCode.Alpha1);
		Assert.True(Shows("A skeleton rises from the muck."));
		// Single also checks that the event spawned only one NPC.
		GameObject npc = ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent.Single();
		Assert.Equal(EnemyIds.Skeleton, npc.GetComponent<BaseEnemyStageObject>().EnemyId);

		Assert.True(Shows("Draw your weapons"));
		// Key 1 picks "Draw your weapons", which ends the talk; combat must then begin with the
		// spawned skeleton as its only enemy.
		Input.PressKey(KeyCode.Alpha1);
		Assert.True(PlayerLoop.RunUntil(() => StateManager.Instance.CurrentGameState == GameState.Combat, 600));
		Assert.Equal("Skeleton", Object.FindObjectOfType<CombatEncounter>().mEnemies.Single().ClassName);
	}
}
