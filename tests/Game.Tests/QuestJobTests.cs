using System.Collections.Generic;
using System.Linq;
using TIO.Quests;
using UnityEngine;
using Xunit;
using Yarn.Unity;

/// <summary>
/// The quest, bounty, dialogue and scripted-event jobs (JOBS.md §3.5-3.6), each through the entry point the game uses.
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

	// Boots to the world map with the guild of the prologue skip (the demo build hides that button; its handler is called),
	// the test's Yarn text assigned to the DialogueRunner beside the data files.
	static void BootToWorldMap(string yarn)
	{
		Loader.Bundles.Clear();
		StateManager.Instance.InitializeState();
		Loader loader = GameHost.Boot(false);
		Assert.True(PlayerLoop.RunUntil(() => Loader.Bundles.ContainsKey(BundleEnum.Global), 1000));
		DialogueRunner runner = loader.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global).GetComponent<DialogueRunner>();
		runner.sourceText = runner.sourceText.Concat(new[] { new TextAsset(yarn) { name = "QuestJobTests" } }).ToArray();
		PlayerLoop.RunFrames(200);
		loader.SkipPrologueButton();
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<GuildManager>() != null && GuildManager.Instance.GetRoster().Count == 5, 3000));
	}

	// Boots a new game (console allowed) into the tutorial quest's first dungeon floor, the test's Yarn text assigned to the
	// DialogueRunner beside the data files.
	static void BootToDungeon(string yarn)
	{
		Loader.Bundles.Clear();
		StateManager.Instance.InitializeState();
		Loader loader = GameHost.Boot(true);
		Assert.True(PlayerLoop.RunUntil(() => Loader.Bundles.ContainsKey(BundleEnum.Global), 1000));
		DialogueRunner runner = loader.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global).GetComponent<DialogueRunner>();
		runner.sourceText = runner.sourceText.Concat(new[] { new TextAsset(yarn) { name = "QuestJobTests" } }).ToArray();
		PlayerLoop.RunFrames(200);
		Input.PressKey(KeyCode.Return);
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectsOfType<TioDungeonTile>().Length > 0, 3000));
		PlayerLoop.RunFrames(120);
	}

	// Opens the quest journal as SystemsManager.ShowHideQuestJournal does behind the demo gate (the J key shows the
	// "DEMO BUILD" popup in this build).
	static QuestLogUi OpenJournal()
	{
		QuestLogUi journal = Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/QuestLog/QuestLog.prefab")).GetComponent<QuestLogUi>();
		journal.transform.SetParent(GameObject.Find("Canvas").transform, false);
		journal.ToggleVisibility();
		PlayerLoop.RunFrames(2);
		return journal;
	}

	static QuestTitleUI JournalTitle(string questNode)
	{
		return Object.FindObjectsOfType<QuestTitleUI>().Single(t => t.CurrentQuest.Quest.NodeName == questNode);
	}

	// Shows a scripted event by name, as quests and the world do, and runs frames until its dialogue has ended.
	static void PlayEvent(string name)
	{
		DialogueRunner runner = Object.FindObjectOfType<DialogueRunner>();
		ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(name);
		bool done = PlayerLoop.RunUntil(() => !runner.isDialogueRunning, 1000);
		foreach (var e in PlayerLoop.Exceptions) System.Console.WriteLine("EXC " + e);
		Assert.True(done);
	}

	[Fact]
	public void Q1_CatalogueHoldsBountiesScriptedEventsAndCampingEventsFromYarn()
	{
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
===
title: Quest.QJBroken
tags: Quest
---
<<if $x>>
===
");

		BountyQuest bounty = QuestEngine.Instance.GetBountyByNodeName("Quest.QJWanted");
		Assert.Equal("Wanted: Red Hand", bounty.Name);
		Assert.Null(QuestEngine.Instance.GetQuestByNodeName("Quest.QJWanted"));
		Assert.Null(QuestEngine.Instance.GetQuestByNodeName("Quest.QJBroken"));
		PlayEvent("CampingEvents.QJFireside");
		Assert.Contains(RestingManager.Instance.CampingEvents["Night"], e => e.ScriptedEventUniqueId == "CampingEvents.QJFireside");
		// The bounty dungeon event is drawn once the player has a bounty on them.
		RealmSimManager.Instance.BountiesManager.Bounties.Add(new BountyAgainstPlayer());
		Assert.Equal("BountyDungeon.QJAmbush", RealmSimManager.Instance.BountiesManager.DoDungeonEventCheck().EventName);
	}

	[Fact]
	public void Q2_AssignQuestCommandMakesTheQuestActiveWithADungeonOnTheMap()
	{
		BootToWorldMap(MillQuest);

		PlayEvent("QJ.AcceptMill");

		CachedQuest mill = GuildManager.Instance.GetActiveQuestByNodeName("Quest.QJMill");
		Assert.Equal("The Old Mill", mill.Name);
		Assert.Equal(QuestState.ACTIVE, mill.CurrentQuestState);
		Assert.True(mill.HasLocation);
		Assert.Contains(GameObject.FindGameObjectWithTag("ActiveDungeons").GetComponentsInChildren<DungeonTravelDestinationObj>(),
			d => d.QuestNodeName == "Quest.QJMill" && d.Location == mill.DungeonLocation);
	}

	[Fact]
	public void Q5_QuestExpiresAfterItsDaysWithPopupAndExpirationEvent()
	{
		BootToWorldMap(MillQuest);
		PlayEvent("QJ.AcceptMill");
		CachedQuest mill = GuildManager.Instance.GetActiveQuestByNodeName("Quest.QJMill");

		WorldInfo.Instance.AdvanceDay();
		WorldInfo.Instance.AdvanceDay();
		Assert.Same(mill, GuildManager.Instance.GetActiveQuestByNodeName("Quest.QJMill"));
		WorldInfo.Instance.AdvanceDay();
		Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("TextChoice0") != null, 600));

		Assert.True(mill.HasExpired);
		Assert.Null(GuildManager.Instance.GetActiveQuestByNodeName("Quest.QJMill"));
		Assert.Contains(mill, GuildManager.Instance.GetAllFinishedQuests());
		Assert.DoesNotContain(GameObject.FindGameObjectWithTag("ActiveDungeons").GetComponentsInChildren<DungeonTravelDestinationObj>(), d => d.QuestNodeName == "Quest.QJMill");
		var screen = GameHost.ScreenTexts();
		Assert.Contains(screen, t => t.Contains("\"The Old Mill\" expired."));
		Assert.Contains(screen, t => t.Contains("The bandits have burned the mill."));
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
		int today = WorldInfo.Instance.CurrentDaySinceStartOfTime;

		PlayEvent("QJ.Wanted");

		BountyAgainstPlayer bounty = RealmSimManager.Instance.BountiesManager.Bounties.Single();
		Assert.Equal("Burned the mill", bounty.BountyDescription);
		Assert.Equal("The Reeve", bounty.BountyCreator);
		Assert.Equal(BountySeverity.HIGH, bounty.Severity);
		Assert.Equal(new[] { GuildManager.Instance.GetCurrentKingdom() }, bounty.EffectedKingdoms);
		Assert.InRange(bounty.Characters.Count, 1, 3);
		Assert.All(bounty.Characters, c => Assert.Contains(c.Character, GuildManager.Instance.GetRoster()));
		Assert.True(bounty.ExpirationDate > today);
	}

	[Fact]
	public void Q9_QuestScriptCommandsChangeRewardsVarsNotesItemsAndCompleteTheQuest()
	{
		BootToWorldMap(MillQuest + @"title: QJ.MillDeal
tags: ScriptedEvent
---
<<set $EventTrigger to ""NONE"">>
<<ModifyQuestRewards Global(Clone) Quest.QJMill xp:300,gold:75>>
<<ModifyQuestVar Global(Clone) Quest.QJMill MillerSaved yes>>
<<AddQuestNote Global(Clone) Quest.QJMill ""The miller hides in the loft."">>
<<GiveItem Global(Clone) tioBandage>>
<<AddLootToNextBattle Global(Clone) Pitchfork>>
<<DeclineQuest Global(Clone) Quest.TutorialQuest>>
<<CompleteQuest Global(Clone) Quest.QJMill>>
===
");
		PlayEvent("QJ.AcceptMill");
		CachedQuest mill = GuildManager.Instance.GetActiveQuestByNodeName("Quest.QJMill");

		PlayEvent("QJ.MillDeal");

		Assert.Equal(300, mill.Rewards.xpReward);
		Assert.Equal(75, mill.Rewards.goldReward);
		Assert.Equal("yes", mill.Vars["MillerSaved"]);
		Assert.Equal(new List<string> { "The miller hides in the loft." }, mill.QuestNotes);
		Assert.Contains(GuildManager.Instance.GuildInventoryItems, i => i.uniqueID == "tioBandage");
		Assert.Equal(WorldInfo.Instance.CurrentDaySinceStartOfTime, QuestEngine.Instance.GetQuestByNodeName("Quest.TutorialQuest").LastDateFinished);
		Assert.Equal(QuestState.CLOSED, mill.CurrentQuestState);
		Assert.Contains(mill, GuildManager.Instance.GetAllFinishedQuests());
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
		GameHost.Console("objectivesShown 1");
		System.Console.WriteLine("RUN [" + PartyManager.Instance.CurrentlActiveQuestBeingRun + "] " + GameObject.FindGameObjectWithTag("ObjectiveTracker").GetComponentsInChildren<ObjectiveTitleUI>().Length);
		ObjectiveTitleUI tracker = GameObject.FindGameObjectWithTag("ObjectiveTracker").GetComponentInChildren<ObjectiveTitleUI>();
		Assert.Equal("Rats in the Cellar", tracker.QuestTitleText.text);

		PlayEvent("QJ.SewerNotes");

		QuestObjective nest = QuestEngine.Instance.CurrentlyActiveQuest.Objectives.Single(o => o.UniqueId == "nest");
		Assert.Equal("Find the rat nest", nest.ShortDescription);
		Assert.Equal(QuestObjectiveStatus.SUCCESS, nest.Status);
		Assert.Equal("Clear the old sewers.\nOptional : Recover the lost lantern", tracker.QuestObjectiveText.text);

		PlayEvent("QJ.LanternFound");
		Assert.Equal("Clear the old sewers.\n<s>Optional : Recover the lost lantern</s>", tracker.QuestObjectiveText.text);
	}

	[Fact]
	public void E2_GuildAndRealmCommandsChangeGoldCityOpinionsSizeAndQueueAnEvent()
	{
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
		town.CitizenReputationOfGuild.Reputation = 10f; // (the setter adds)
		float reputation = town.CitizenReputationOfGuild.Reputation;
		int today = WorldInfo.Instance.CurrentDaySinceStartOfTime;

		PlayEvent("QJ.MillRepaid");

		Assert.Equal(gold - 250, GuildManager.Instance.Gold);
		Assert.Equal(reputation + 5, town.CitizenReputationOfGuild.Reputation);
		Assert.Equal(today, town.CitizenReputationOfGuild.DayOfLastAssistance);
		Assert.Contains(town.ReputationWithRulers.GetOpinionIfExists(OpinionModifierEnum.GeneralCivilianOpinion), m => m.CurrentValue == -3 && m.LastDay == today + 10);
		Assert.Equal(town.kingdom.Capital == town ? CitySize.Large : CitySize.Medium, town.Size);

		// The queued event is enabled two days later and then plays when its trigger comes.
		ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedDialogueSceneManager.ON_WORLD_MAP_LOAD);
		PlayerLoop.RunFrames(5);
		Assert.DoesNotContain(GameHost.ScreenTexts(), t => t.Contains("The new mill wheel turns again."));
		WorldInfo.Instance.AdvanceDay();
		WorldInfo.Instance.AdvanceDay();
		ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedDialogueSceneManager.ON_WORLD_MAP_LOAD);
		Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("TextChoice0") != null, 600));
		Assert.Contains(GameHost.ScreenTexts(), t => t.Contains("The new mill wheel turns again."));
	}

	[Fact]
	public void E9_UpdateCodexEntryCommandAddsAnEntryThatChoicesLinkTo()
	{
		BootToWorldMap(@"title: QJ.RedHandNews
tags: ScriptedEvent
---
<<set $EventTrigger to ""NONE"">>
<<UpdateCodexEntry Global(Clone) ""Red Hand"" ""Outlaws who burned the mill."">>
-> Ask about the Red Hand
-> Leave
===
");
		ScriptedDialogueSceneManager.Instance.ShowScriptedEvent("QJ.RedHandNews");
		Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("TextChoice0") != null, 600));

		TextLinkInfoDetails entry = CodexDatabase.Instance.GetLinkInfo("red hand");
		Assert.Equal("Outlaws who burned the mill.", entry.GetText());
		Assert.Equal(WorldInfo.Instance.GetDateStringSimple(), entry.GetEntryUpdates().Single().DateOfEntry);
		Assert.Contains(GameHost.ScreenTexts(), t => t.Contains("TextChoice0") && t.Contains("<link=\"Red Hand\">"));
	}

	[Fact]
	public void Q3_JournalListsAPendingQuestShowsItAndAcceptsIt()
	{
		BootToWorldMap(MillQuest);
		GuildManager.Instance.AddPendingQuest(QuestEngine.Instance.GetQuestByNodeName("Quest.QJMill").ID);
		SystemsManager.Instance.ShowHideQuestJournal();
		Assert.Null(GameObject.FindGameObjectWithTag("QuestLogUi"));

		QuestLogUi journal = OpenJournal();
		Assert.Contains(GameHost.ScreenTexts(), t => t.EndsWith(": The Old Mill | Expiring in 3 days"));
		Assert.True(GameHost.Click(GameHost.PathOf(JournalTitle("Quest.QJMill").transform)));
		Assert.Contains(GameHost.ScreenTexts(), t => t.StartsWith("Canvas/QuestLog(Clone)/JournalEntry/Text:") && t.Contains("[XP: 150, Gold: 0]"));
		journal.OnAcceptClicked();

		Assert.True(GuildManager.Instance.IsQuestActive("Quest.QJMill"));
		Assert.False(GuildManager.Instance.HasPendingQuest(QuestEngine.Instance.GetQuestByNodeName("Quest.QJMill").ID));
	}

	[Fact]
	public void Q4_TurnInPlaysTheTurnInEventThenTheMissionCompleteScreenPays()
	{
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
		int gold = GuildManager.Instance.Gold;
		OpenJournal();

		JournalTitle("Quest.QJMill").OnTurnInPressed();
		Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("TextChoice0") != null, 600));
		Assert.Contains(GameHost.ScreenTexts(), t => t.Contains("The miller thanks you with a purse of coin."));
		Assert.Null(Object.FindObjectOfType<ContractCompletedUI>());
		Assert.True(GameHost.Click(GameHost.PathOf(GameObject.Find("TextChoice0").transform) + "/LinkText"));
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<ContractCompletedUI>() != null, 600));

		Assert.Equal(QuestState.CLOSED, mill.CurrentQuestState);
		Assert.Contains(GameHost.ScreenTexts(), t => t.Contains("The Old Mill <sprite name=\"difficultySkull\">"));
		Assert.True(GuildManager.Instance.Gold > gold);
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
		ScriptedDialogueSceneManager.Instance.ShowScriptedEvent("QJ.Crossroads");
		Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("TextChoice1") != null, 600));
		Assert.Equal(GameState.ScriptedEvent, StateManager.Instance.CurrentGameState);
		var screen = GameHost.ScreenTexts();
		Assert.Contains(screen, t => t.EndsWith("HeaderText: A Fork in the Road"));
		Assert.Contains(screen, t => t.Contains("The road splits at an old shrine."));
		Assert.Contains(screen, t => t.Contains("TextChoice1/mText") && t.Contains("Take the right path"));

		Assert.True(GameHost.Click(GameHost.PathOf(GameObject.Find("TextChoice1").transform) + "/LinkText"));
		Assert.True(PlayerLoop.RunUntil(() => GameHost.ScreenTexts().Any(t => t.Contains("Cross the river")), 600));
		Assert.Contains(GameHost.ScreenTexts(), t => t.Contains("The river is calm."));
		Assert.DoesNotContain(GameHost.ScreenTexts(), t => t.Contains("Wolves howl"));

		// The last choice ends the event: the panel closes and the game goes back to the state before it.
		Assert.True(GameHost.Click(GameHost.PathOf(GameObject.Find("TextChoice0").transform) + "/LinkText"));
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<ScriptedSceneUiPanel>() == null, 600));
		Assert.NotEqual(GameState.ScriptedEvent, StateManager.Instance.CurrentGameState);
	}

	[Fact]
	public void E3_EnteringADungeonPlaysTheEnterDungeonBarkInASpeechBubble()
	{
		BootToDungeon("");

		Assert.True(PlayerLoop.RunUntil(() => GameHost.ScreenTexts().Any(t => t.Contains("Smells like rats down here.")), 600));
		Assert.NotNull(Object.FindObjectOfType<DynamicDialogueUiPanel>());
	}

	[Fact]
	public void Q8_RepeatableQuestFromYarnButHubTownsStayEmptyInTheDemo()
	{
		BootToWorldMap(@"title: Quest.QJBandits
tags: Quest
---
<<set $QuestName to ""Bandits on the Road"">>
<<set $QuestGiverLocation to ""Citizen"">>
<<set $MinDaysBeforeRepeat to 30>>
<<set $RepeatableDetails to ""King|Kingdom,ClearBandits"">>
===
");
		RepeatableQuestDetails details = QuestEngine.Instance.GetQuestByNodeName("Quest.QJBandits").RepeatableDetails;
		Assert.True(details.IsRepeatable);
		Assert.Equal(RepeatableQuestType.ClearBandits, details.Type);
		Assert.Equal(new List<string> { "King", "Kingdom" }, details.Requires);

		// The loader repopulates the hub towns once it is done, but PopulateWithRepeatableQuests is a no-op in the demo
		// (what it would offer, QuestEngine.GetRepeatableQuestByType, is tested in WorldTests).
		RealmSimManager.Instance.RepopulateRepeatableQuestInHubs();
		Assert.Empty(RealmSimManager.Instance.GetCityDetails("Haestenhold").QuestByLoc[QuestGiverLoc.Citizen]);
	}
}
