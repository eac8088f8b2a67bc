/*
 * Plays dungeon exploration, options, localisation and save jobs end to end on the tutorial floor
 * a new game boots into. Each test boots a fresh game and then acts as a player would, through
 * tile clicks, key presses, raw pointer events or the manager call a demo-gated key would make. It
 * runs player-loop frames so walks, coroutines and popups can advance, then checks manager state
 * and the texts on screen. Tile turns grid coordinates into the scene's map tile, and ClickTile
 * and ClickObject send clicks through GameHost.Click. Most tests end by asserting
 * PlayerLoop.Exceptions is empty, so an exception thrown inside a frame fails the test even when
 * the checked state looks right.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Dungeon exploration (X), options and controls (O), localisation (L) and save/load (S) jobs, each through the entry
/// point the game uses, on the tutorial floor the new game starts in: (1,1) entrance, (2,1), (2,2) secret, (3,1) battle,
/// (4,1), (5,1) goal, (3,2).
/// </summary>
public class DungeonJobTests
{
	/// <summary>A new game as a new process starts it, booted to the first dungeon floor.</summary>
	static void BootToDungeon(bool allowConsole = false)
	{
		// allowConsole is only turned on by the test that needs the DungeonComplete console
		// command; every other test here boots with it off.
		WiringJobTests.NewGame(allowConsole);
	}

	static TioDungeonTile Tile(int x, int y)
	{
		// GetTile turns the coordinates into the floor's tile data, and MapManager.GetMapTile
		// finds the scene object that shows it; both need a loaded floor, so this works only after
		// a boot.
		return TioDungeons.Instance.MapManager.GetMapTile(TioDungeons.Instance.GetTile(x, y));
	}

	/// <summary>The pointer clicks a map tile (enter, the mouse button down for a frame: CONFIRM, then down, up, click).</summary>
	internal static void ClickTile(int x, int y)
	{
		// DataJobTests walks the vault with this too; a click that hits nothing fails the assert
		// inside ClickObject at once, instead of leaving a later check to fail.
		ClickObject(Tile(x, y).gameObject);
	}

	// From (2,1) onto the battle tile, whose fight starts with the start key after deployment; the run goes on to the first
	// hero ready for orders.
	static CombatEngineTIO FightOnTheBattleTile()
	{
		// The party must already stand next to (3,1), on (2,1): a tile two steps away ignores the
		// click. The fight then runs through deployment and on to the first hero's turn.
		ClickTile(3, 1);
		CombatEngineTIO engine = BattleJobTests.InDeployment();
		BattleJobTests.StartAndWaitForHero(engine);
		return engine;
	}

	// Clicks this object.
	internal static void ClickObject(GameObject go)
	{
		// GameHost.Click reports whether it reached the object, so a missing or hidden target
		// fails right here.
		Assert.True(GameHost.Click(go));
	}

	[Fact]
	public void X2_ClickNextTileMovesThePartyThereAndTheBattleTileStartsItsFight()
	{
		BootToDungeon();
		DungeonMapManager map = TioDungeons.Instance.MapManager;

		// The boot leaves the party on the entrance at (1,1), so (2,1) is the next tile along; 200
		// frames cover the walk.
		ClickTile(2, 1);
		PlayerLoop.RunFrames(200);
		Assert.Same(Tile(2, 1), map.CurrentTile);
		Assert.True(Tile(2, 1).TileObject.hasPartyVisitedHere);
		// Each move costs time: CurrentTime is 1 after this step and 2 after the step onto the
		// battle tile.
		Assert.Equal(1, map.CurrentTime);
		Assert.False(CombatEngineTIO.Instance.IsCombatActive);

		// (4,1) is two tiles away: the click does nothing.
		ClickTile(4, 1);
		// Only a few frames run here, because the party is not expected to move at all.
		PlayerLoop.RunFrames(30);
		Assert.Same(Tile(2, 1), map.CurrentTile);

		ClickTile(3, 1);
		// 400 frames cover the walk and the start of the tile's fight.
		PlayerLoop.RunFrames(400);
		Assert.Same(Tile(3, 1), map.CurrentTile);
		Assert.Equal(2, map.CurrentTime);
		Assert.True(CombatEngineTIO.Instance.IsCombatActive);
		Assert.Equal(GameState.Combat, StateManager.Instance.CurrentGameState);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void X3_ScoutKeyOnAHoveredTileRevealsTheCorridorAheadAndCostsTime()
	{
		BootToDungeon();
		DungeonMapManager map = TioDungeons.Instance.MapManager;

		// The pointer-enter event makes (2,1) the hovered tile; the scout key then acts on it
		// while the party stays on the entrance.
		ExecuteEvents.Execute(Tile(2, 1).gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
		Input.PressKey(KeyCode.JoystickButton2);
		PlayerLoop.RunFrames(300);

		// Scouting goes on in the same direction for up to three more tiles and stops at the end of the corridor.
		Assert.True(Tile(2, 1).BeenScouted);
		Assert.True(Tile(3, 1).BeenScouted);
		Assert.True(Tile(4, 1).BeenScouted);
		Assert.False(Tile(3, 2).BeenScouted);
		Assert.Same(Tile(1, 1), map.CurrentTile);
		// CurrentTime reads 3 with no move made, so the scouting alone spent the time.
		Assert.Equal(3, map.CurrentTime);

		// A long fight (14 rounds, as the post-combat screen counts them) fills the first tier: its time modifier is announced.
		map.DungeonTime.AdvanceTime(TimeActionEnum.Combat, 14);
		Assert.True(PlayerLoop.RunUntil(() => map.DungeonTime.TimeModPopup != null, 600));
		Assert.Contains(GameHost.ScreenTexts(), l => l.EndsWith(": Heavy Eyes"));
		Assert.True(map.DungeonTime.IsBlockingInput());
		NewTimeModPop popup = map.DungeonTime.TimeModPopup;
		// Confirm starts the popup's exit; OnExit is called by hand in place of the animation
		// event so the popup can finish closing.
		popup.OnConfirmClick();
		// The exit animation's event.
		popup.OnExit();
		PlayerLoop.RunFrames(60);
		// After the confirm and exit, ActiveTimeMods holds exactly Heavy Eyes and nothing else.
		Assert.Equal(new[] { TimePartyModEnum.HEAVY_EYES }, map.DungeonTime.ActiveTimeMods);
		Assert.Null(map.DungeonTime.TimeModPopup);
		Assert.False(map.DungeonTime.IsBlockingInput());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void X4_TrapCommandsHitTheWholePartyUnlessTheTrapIsDisarmed()
	{
		BootToDungeon();
		TIO.Quests.QuestAndDialogueLoader loader = TIO.Quests.QuestAndDialogueLoader.Instance;
		var party = PartyManager.Instance.GetCurrentAliveParty().ToList();
		int[] hp = party.Select(c => c.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP)).ToArray();

		// <<InitTrap party>> <<TriggerTrap>>: every member is a target and loses 30 HP.
		loader.InitTrap("party");
		Assert.Equal("True", loader.GetVariable("$TrapDiscovered"));
		loader.TriggerTrap();
		// Every alive member loses exactly 30 HP, compared member by member in party order.
		Assert.Equal(hp.Select(v => v - 30), party.Select(c => c.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP)));
		// The event text opens with two newlines, then one line per member hit, in party order.
		Assert.Equal("\n\nEuric Redwater lost 30HP\nAgele Seerside lost 30HP\nRuu Tahjin lost 30HP", loader.TrapManager.GetNextEventText());

		// <<InitTrap singleTarget>> <<DisarmTrap>> <<TriggerTrap>>: with no disarmer picked the disarm always works.
		loader.InitTrap("singleTarget");
		// A single-target trap picks exactly one member.
		Assert.Single(loader.TrapManager.TargetOfCurrentTrap);
		loader.DisarmTrap();
		Assert.Equal("True", loader.GetVariable("$TrapDisarmed"));
		loader.TriggerTrap();
		// HP still equals the start value minus 30 from the first trap, so the disarmed trap dealt
		// no damage.
		Assert.Equal(hp.Select(v => v - 30), party.Select(c => c.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP)));
		// With no one hit, only the two leading newlines remain.
		Assert.Equal("\n\n", loader.TrapManager.GetNextEventText());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void X5_EnteringTheSecretTileFindsTheSecretAndPlaysItsEvent()
	{
		BootToDungeon();
		// The secret tile at (2,2) is reached from (2,1), so the party steps there first.
		ClickTile(2, 1);
		PlayerLoop.RunFrames(200);
		TioDungeonSecrets secret = Tile(2, 2).TileObject.secret;
		Assert.False(secret.Discovered);

		ClickTile(2, 2);
		// The secret's scripted event plays.
		Assert.True(PlayerLoop.RunUntil(() => StateManager.Instance.CurrentGameState == GameState.ScriptedEvent, 200));
		Assert.True(secret.Discovered);
		Assert.Equal("Secrets.LooseBrick", Tile(2, 2).TileObject.scriptedEventName);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void X7_InventoryKeyListsThePotionAndUsingItOnAMemberHealsThem()
	{
		BootToDungeon();
		// The member at index 1 is the one the click on "Agele Seerside" picks as the potion's
		// target further down.
		BaseClass guardian = PartyManager.Instance.GetCurrentAliveParty()[1];
		// The 40 HP lost gives the potion room to heal, so a rise in HP can be seen.
		guardian.ModifyHP(-40, false);
		int hp = guardian.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP);

		Input.PressKey(KeyCode.I);
		PlayerLoop.RunFrames(2);
		UseItemUi list = Object.FindObjectOfType<UseItemUi>();
		Assert.True(list.gameObject.activeInHierarchy);
		// Assert.Single both checks that the boot's pack holds exactly one item and returns it.
		Item potion = Assert.Single(list.ItemsInInventory);
		Assert.Equal("tioHealthPotion", potion.uniqueID);

		// The potion's slot is clicked, then the member it is for.
		EquipScreenItemGraphic slot = list.GetComponentsInChildren<EquipScreenItemGraphic>().First(g => g.gameObject.activeInHierarchy);
		ExecuteEvents.Execute(slot.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		PlayerLoop.RunFrames(2);
		Assert.True(GameHost.Click("Agele Seerside"));
		PlayerLoop.RunFrames(5);

		Assert.True(guardian.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) > hp);
		Assert.DoesNotContain(PartyManager.Instance.InventoryItems, i => i.uniqueID == "tioHealthPotion");
		// Using the item closes the list.
		Assert.False(list.gameObject.activeInHierarchy);

		// Gold in the pack is no potion: used on the member, it heals nothing.
		guardian.ModifyHP(-40, false);
		hp = guardian.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP);
		// The potion is gone by now, so after the list reopens, the first active slot holds the
		// gold.
		PartyManager.Instance.AddItemToInventory(GuildManager.Instance.ItemDataBase.getItemByGUID("tioGold"));
		Input.PressKey(KeyCode.I);
		PlayerLoop.RunFrames(2);
		slot = list.GetComponentsInChildren<EquipScreenItemGraphic>().First(g => g.gameObject.activeInHierarchy);
		ExecuteEvents.Execute(slot.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		PlayerLoop.RunFrames(2);
		Assert.True(GameHost.Click("Agele Seerside"));
		PlayerLoop.RunFrames(5);
		// HP is unchanged: the gold was used and healed nothing.
		Assert.Equal(hp, guardian.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void X9_MapViewIsDemoGatedAndTheMinimapBehindItDrawsTheFloorWithFogOnVisitedTiles()
	{
		BootToDungeon();
		// In this build the map view shows the DEMO BUILD popup in place of the map.
		SystemsManager.Instance.ShowHideMapView();
		PlayerLoop.RunFrames(5);
		Assert.Contains("Canvas/Popup(Clone)/mHeader: DEMO BUILD", GameHost.ScreenTexts());

		// Behind the gate: the minimap of the floor, one cell per tile, fog lifted where the party has been.
		MinimapOverlay minimap = Object.FindObjectOfType<MinimapOverlay>();
		// CreateMinimap is called directly to reach what the gate hides, with the floor's occupied
		// tiles and its grid.
		minimap.CreateMinimap(TioDungeons.Instance.OccupiedTiles, TioDungeons.Instance.TileGrid);
		Transform map = GameObject.Find("RenderCanvas/Map").transform;
		Assert.Equal(TioDungeons.Instance.OccupiedTiles.Count, map.childCount);
		// For each minimap child in order, this reads whether its FogOfWar object is active.
		var visited = Enumerable.Range(0, map.childCount).Select(i => map.GetChild(i).Find("FogOfWar").gameObject.activeSelf).ToArray();
		// The active flags line up one by one with hasPartyVisitedHere over OccupiedTiles, so a
		// cell's FogOfWar object is active exactly where the party has been.
		Assert.Equal(TioDungeons.Instance.OccupiedTiles.Select(t => t.hasPartyVisitedHere), visited);
		// Straight after the boot only one tile, the entrance, counts as visited.
		Assert.Single(visited, v => v);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void X10_DungeonCompleteShowsTheExitThenTheTwoSummaryPagesLeadToTheWorldMap()
	{
		BootToDungeon(allowConsole: true);
		ExitDungeonUi exit = Object.FindObjectOfType<ExitDungeonUi>();
		// The exit button stays hidden until the dungeon is complete.
		Assert.False(exit.ExitButton.gameObject.activeSelf);

		GameHost.Console("DungeonComplete");
		Assert.True(exit.ExitButton.gameObject.activeSelf);

		// OnExitClicked is called directly; the summary opens on its party list page.
		exit.OnExitClicked();
		PlayerLoop.RunFrames(10);
		ExpeditionSummary summary = Object.FindObjectOfType<ExpeditionSummary>();
		Assert.NotNull(summary);
		Assert.False(exit.ExitButton.gameObject.activeSelf);
		Assert.True(summary.PartyListScreen.activeSelf);

		summary.OnContinueButton();
		Assert.False(summary.PartyListScreen.activeSelf);
		Assert.True(summary.ObjectiveListScreen.activeSelf);
		// The dungeon stays loaded while the summary is open; only the second Continue leaves it.
		Assert.NotNull(TioDungeons.Instance);

		summary.OnContinueButton();
		// The world map loads over up to 600 frames, and by then the dungeon object is gone.
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<WorldMap>() != null, 600));
		Assert.Null(Object.FindObjectOfType<TioDungeons>());
		Assert.Equal(WorldState.WORLD_MAP, GameSceneManager.Instance.CurrentWorldState);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void X15_TheGoalTilesEventBringsTheExitAndTheSummarysSecondPageListsTheObjectiveAndThePack()
	{
		BootToDungeon();
		// The battle tile's fight is taken as won: the party walks through to the goal.
		Tile(3, 1).TileObject.battleEncounter = null;
		// Each tile along row 1 is next to the one before, and each step gets 400 frames for the
		// walk and its event.
		foreach (int x in new[] { 2, 3, 4, 5 })
		{
			ClickTile(x, 1);
			PlayerLoop.RunFrames(400);
		}
		// The goal's event: its Continue marks the objective done and brings the exit.
		Assert.True(QuestJobTests.Shows("The old sewers are quiet again."));
		Assert.True(QuestJobTests.Shows("Continue</color>"));
		// The exit stays hidden until the goal event's Continue is chosen.
		Assert.False(Object.FindObjectOfType<ExitDungeonUi>().ExitButton.gameObject.activeSelf);
		DataJobTests.Choose(KeyCode.Alpha1);
		Assert.True(GameHost.Click("Exit Dungeon"));
		PlayerLoop.RunFrames(30);
		ExpeditionSummary summary = Object.FindObjectOfType<ExpeditionSummary>();
		Assert.Contains(GameHost.ScreenTexts(), t => t.Contains("PartyListScreen/Tsr/Content/RosterCardPrefab(Clone)/Name: Euric Redwater"));
		// The first page shows only the party list; the objective page is not built yet.
		Assert.DoesNotContain(GameHost.ScreenTexts(), t => t.Contains("ObjectiveListScreen"));

		// The second page: the objective the goal marked done and the pack's potion.
		Assert.True(GameHost.Click("Continue"));
		PlayerLoop.RunFrames(10);
		Assert.Contains(GameHost.ScreenTexts(), t => t.EndsWith("ObjectiveListScreen/ObjectiveList/Content/ObjectivePrefab(Clone)/Details: Success"));
		// The pack's one potion is the first item graphic the summary lists.
		Assert.Equal("tioHealthPotion", summary.GetComponentsInChildren<InvItemGraphic>().First().item.uniqueID);
		Assert.DoesNotContain(GameHost.ScreenTexts(), t => t.Contains("PartyListScreen"));
		Assert.True(GameHost.Click("Continue"));
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<WorldMap>() != null, 1200));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void X16_ContinueOnThePartySelectionWithNobodyPickedDoesNothing()
	{
		QuestJobTests.Boot("", false);
		// The tutorial quest must be active before the enter-dungeon flow can start for it.
		GuildManager.Instance.AddActiveQuest(QuestEngine.Instance.GetQuestByNodeName("Quest.TutorialQuest").ID);
		SystemsManager.Instance.StartEnterDungeonScreenFlow("Quest.TutorialQuest", true);
		PlayerLoop.RunFrame();
		Assert.True(GameHost.Click("Embark"));
		PlayerLoop.RunFrame();
		// Continue is pressed with no party member picked.
		Assert.True(GameHost.Click("Continue"));
		PlayerLoop.RunFrames(120);
		// The selection screen stays up and no dungeon loads.
		Assert.NotNull(Object.FindObjectOfType<NewMissionPartySelectScreen>());
		Assert.Null(Object.FindObjectOfType<TioDungeons>());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void X17_TheTrapsDisarmChoiceShowsItsOutcomeInTheTrapsOwnEventNotTheNext()
	{
		DataJobTests.IntoTheVault();
		DataJobTests.Walk(2, 1);
		DataJobTests.Walk(3, 1);
		// Choice 1 at the trap disarms it; the other vault tests press 2 to run through the darts.
		Input.PressKey(KeyCode.Alpha1);
		Assert.True(QuestJobTests.Shows("The mechanism clicks and the darts stay in the walls."));
		Assert.True(QuestJobTests.Shows("Continue</color>"));
		DataJobTests.Choose(KeyCode.Alpha1);
		DataJobTests.Walk(4, 1);
		Assert.True(QuestJobTests.Shows("A chest sits half sunk in the silt."));
		// No on-screen text mentions HP lost, so the disarmed trap hurt no one.
		Assert.DoesNotContain(GameHost.ScreenTexts(), t => t.Contains("lost"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void X18_AfterTheShrineEPicksUpTheRingAtTheLeadersFeet()
	{
		BootToDungeon();
		// Setting the quest's shrine decides which room ShowShrineRoom builds.
		QuestEngine.Instance.CurrentlyActiveQuest.Quest.Shrine = "ShrineOfOfferings";
		LayoutJobTests.ShowShrineRoom();
		PlayerLoop.RunFrames(30);
		LayoutJobTests.ChooseAtShrine("ContinueText");
		// After the shrine's Continue, the E key picks up the ring lying at the leader's feet.
		Input.PressKey(KeyCode.E);
		PlayerLoop.RunFrames(2);
		Assert.Contains(PartyManager.Instance.InventoryItems, i => i.uniqueID == "tiogemRing");
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void C13_TheLooseBricksBandageIsUsedOnAHeroInTheFightWithUseItem()
	{
		BootToDungeon();
		// The bandage comes from the secret at (2,2), so the party fetches it before the fight.
		ClickTile(2, 1);
		PlayerLoop.RunFrames(300);
		ClickTile(2, 2);
		Assert.True(QuestJobTests.Shows("Received Bandage"));
		Assert.True(QuestJobTests.Shows("Continue</color>"));
		DataJobTests.Choose(KeyCode.Alpha1);
		// The party goes back to (2,1), so the battle tile is one step away.
		ClickTile(2, 1);
		PlayerLoop.RunFrames(300);
		CombatEngineTIO engine = FightOnTheBattleTile();
		BaseClass hero = engine.GetCurrentCharactersTurn();

		// Use Item, the bandage's slot, then the hero's own cell.
		Assert.True(GameHost.Click("Canvas/CombatUI/Skillbar/Ability" + AbilityType.USE_ITEM));
		PlayerLoop.RunFrames(2);
		// The slot path is built from the bandage's index in the list, so the click hits its slot
		// wherever it sits.
		int slot = Object.FindObjectOfType<UseItemUi>().ItemsInInventory.FindIndex(i => i.uniqueID == "tioBandage");
		Assert.True(GameHost.Click("Party/useItemUi/ItemsScrollRect/Content/Slot" + slot));
		PlayerLoop.RunFrames(2);
		// Clicking the hero's own cell makes the current hero the item's target.
		Assert.True(GameHost.Click(hero.StageObject.Cell.gameObject));
		PlayerLoop.RunFrames(5);
		Assert.True(hero.IsBandaged);
		Assert.DoesNotContain(PartyManager.Instance.InventoryItems, i => i.uniqueID == "tioBandage");
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void X12_CampKeyIsDemoGatedAndTheCampBehindItHealsThePartyWithTheChosenIncense()
	{
		BootToDungeon();
		var party = PartyManager.Instance.GetCurrentAliveParty().ToList();
		// The 80 HP lost leaves room for the camp's healing to show.
		party[1].ModifyHP(-80, false);
		int hp = party[1].GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP);

		// The camp key does nothing in this build; the camp is reached through RestingManager
		// below.
		Input.PressKey(KeyCode.C);
		PlayerLoop.RunFrames(2);
		Assert.Null(Object.FindObjectOfType<PreCampingScreen>());

		// Behind the demo gate: what the camp key opens.
		RestingManager.Instance.ShowPreCampingPopup();
		PlayerLoop.RunFrames(2);
		Assert.True(GameHost.Click("Confirm"));
		PlayerLoop.RunFrames(3);
		Assert.Null(Object.FindObjectOfType<PreCampingScreen>());
		// Confirm closes the pre-camp popup and puts the game in the resting state with the
		// camping screen up.
		Assert.Equal(GameState.RestingInDungeon, StateManager.Instance.CurrentGameState);
		CampingScreen camp = Object.FindObjectOfType<CampingScreen>();
		string at = GameHost.PathOf(camp.transform) + "/";

		// The first portrait's hero keeps watch.
		Assert.True(GameHost.Click(at + "Portraits/Portrait0"));
		Assert.Same(party[0], camp.Lookout0);
		// One lookout of two gives an 8% chance of disruption.
		Assert.Contains(GameHost.ScreenTexts(), l => l.EndsWith("Chance of Disruption: 8% (Lookouts: 1/2)"));
		// An hour more, then one less: the lit pips of the time meter.
		System.Func<int> lit = () => camp.GetComponentsInChildren<UnityEngine.UI.Image>().Count(p => p.name.StartsWith("Pip") && p.color == Color.white);
		Assert.True(GameHost.Click("+"));
		// The rest starts at 3 hours, so + lights 4 pips and - brings it back to 3.
		Assert.Equal(4, lit());
		Assert.True(GameHost.Click("-"));
		Assert.Equal(3, lit());
		// The incense opens its popup; Fairy Blood (3 hours: medium healing for everyone, focus for those not on watch) is
		// checked there, and the popup's Close closes it.
		Assert.True(GameHost.Click("Incense"));
		Assert.True(GameHost.Click("Fairy Blood"));
		Assert.Contains(GameHost.ScreenTexts(), l => l.EndsWith("/Name: Fairy Blood " + Utility.CheckMarkIcon));
		Assert.True(GameHost.Click(GameHost.PathOf(Object.FindObjectOfType<CampingIncenseSelectionPop>().transform) + "/CloseButton"));
		PlayerLoop.RunFrame();
		Assert.Null(Object.FindObjectOfType<CampingIncenseSelectionPop>());
		// Opened again, it closes on CANCEL too.
		Assert.True(GameHost.Click("Incense"));
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.RunFrames(2);
		Assert.Null(Object.FindObjectOfType<CampingIncenseSelectionPop>());
		// Three hours spent of three; an hour less overspends them and Begin is off until the hour comes back.
		Assert.True(GameHost.Click("-"));
		Assert.Contains(GameHost.ScreenTexts(), l => l.EndsWith("Unspent Time: <color=red>-1</color>"));
		Assert.False(camp.BeginCampButton.interactable);
		Assert.True(GameHost.Click("+"));
		Assert.Contains(GameHost.ScreenTexts(), l => l.EndsWith("Unspent Time: 0"));
		Assert.True(GameHost.Click(at + "BeginCampButton"));
		// Once the rest has begun, a length button changes nothing and Begin stays off.
		Assert.True(GameHost.Click(at + "MediumLengthButton"));
		Assert.False(camp.BeginCampButton.interactable);
		PlayerLoop.RunFrames(300);
		// The quest's camping event stays until its Continue.
		Assert.Contains(GameHost.ScreenTexts(), l => l.EndsWith("HeaderText: A Quiet Night"));
		Assert.True(QuestJobTests.Shows("Continue</color>"));
		Assert.True(GameHost.Click(GameHost.PathOf(GameObject.Find("TextChoice0").transform) + "/LinkText"));
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<ScriptedSceneUiPanel>() == null, 600));

		// The member heals 60 HP up to its maximum: for example, from 20 HP with a maximum of 100
		// it ends at 80, and from 60 HP it stops at 100.
		Assert.Equal(System.Math.Min(hp + 60, party[1].GetMaxSubStat(CharacterEnums.CharacterSubStats.HP)), party[1].GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP));
		// Pressing Begin again once the rest is over closes the camping screen.
		Assert.True(GameHost.Click(at + "BeginCampButton"));
		PlayerLoop.RunFrames(2);
		Assert.Null(Object.FindObjectOfType<CampingScreen>());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void X13_EscapeOpensTheExitMenuWithItsChoices()
	{
		BootToDungeon();

		// Escape opens the exit popup; 30 frames let it build.
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.RunFrames(30);

		var shown = GameHost.ScreenTexts();
		Assert.Contains("Canvas/Popup(Clone)/mHeader: Exit", shown);
		// The menu offers exactly these four choices, each as a popup button's text.
		foreach (string choice in new[] { "Cancel", "Change Resolution", "Restart Demo", "Quit To Desktop" })
			Assert.Contains("Canvas/Popup(Clone)/mChoicesRect/PopupButton(Clone)/Text: " + choice, shown);

		Assert.True(GameHost.Click("Cancel"));
		PlayerLoop.RunFrames(30);
		// Cancel closes the popup completely.
		Assert.Null(Object.FindObjectOfType<GenPop>());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void X14_ZoomKeyIsDemoGatedAndTheZoomBehindItHalvesTheView()
	{
		BootToDungeon();
		Camera camera = CameraAnimManager.GetCamera();
		float size = camera.orthographicSize;

		// In this build Tab leaves the camera size unchanged.
		Input.PressKey(KeyCode.Tab);
		PlayerLoop.RunFrames(2);
		Assert.Equal(size, camera.orthographicSize);

		// Behind the demo gate: the zoom the key would toggle.
		CameraAnimManager.Instance.ToggleZoomLevel();
		PlayerLoop.RunFrames(2);
		// Toggling the zoom doubles the orthographic size, within two decimal places; toggling
		// again brings it back to the start, within three.
		Assert.Equal(2f, camera.orthographicSize / size, 2);
		CameraAnimManager.Instance.ToggleZoomLevel();
		PlayerLoop.RunFrames(2);
		Assert.Equal(size, camera.orthographicSize, 3);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void O1_ChangeResolutionFromTheExitMenuAppliesTheChosenSizeAndWindowMode()
	{
		BootToDungeon();
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.RunFrames(30);
		Assert.True(GameHost.Click("Change Resolution"));
		PlayerLoop.RunFrames(5);

		OptionsScreen options = Object.FindObjectOfType<OptionsScreen>();
		TextSelector[] selectors = options.GetComponentsInChildren<TextSelector>();
		// The two selectors are told apart by their choice lists: one offers resolutions, the
		// other Enabled.
		TextSelector resolution = selectors.Single(t => t.TextList.Contains("1920x1080"));
		TextSelector fullScreen = selectors.Single(t => t.TextList.Contains("Enabled"));
		Assert.Equal(new[] { "1280x720", "1600x900", "1920x1080" }, resolution.TextList);
		Assert.Equal("1920x1080", resolution.TextList[resolution.GetIndex()]);
		Assert.Equal("Enabled", fullScreen.TextList[fullScreen.GetIndex()]);
		try
		{
			// Left from 1920x1080 picks 1600x900, Right turns full screen off, and OnApply applies
			// both at once.
			resolution.OnLeftPress();
			fullScreen.OnRightPress();
			options.OnApply();
			Assert.Equal(1600, Screen.width);
			Assert.Equal(900, Screen.height);
			Assert.False(Screen.fullScreen);

			options.OnClose();
			PlayerLoop.RunFrames(2);
			Assert.Null(Object.FindObjectOfType<OptionsScreen>());
			Assert.Empty(PlayerLoop.Exceptions);
		}
		finally
		{
			// The boot's resolution and full screen are put back even when an assert fails, so the
			// tests that run after this one start from the same screen.
			Screen.SetResolution(1920, 1080, true);
		}
	}

	[Fact]
	public void O3_EditControlsScreenTogglesAndSetsTheOptionsState()
	{
		BootToDungeon();
		GameObject controls = GameObject.Find("Canvas").transform.Find("EditControlsUi").gameObject;
		Assert.False(controls.activeSelf);

		// The first toggle shows the controls and sets the options state; the second hides them
		// and returns to the options menu state, not to the dungeon.
		SystemsManager.Instance.ShowHideEditControls();
		Assert.True(controls.activeSelf);
		Assert.Equal(GameState.ChangingOptions, StateManager.Instance.CurrentGameState);

		SystemsManager.Instance.ShowHideEditControls();
		Assert.False(controls.activeSelf);
		Assert.Equal(GameState.ViewOptionsMenu, StateManager.Instance.CurrentGameState);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void O4_HoveredTileShowsItsKeyHintsInTheHintBarUntilThePointerLeaves()
	{
		BootToDungeon();
		GameObject tile = Tile(2, 1).gameObject;
		// A hint is each HintBar line's last word, the text after its final space.
		System.Func<string[]> hints = () => GameHost.ScreenTexts().Where(l => l.StartsWith("Canvas/HintBar/")).Select(l => l.Substring(l.LastIndexOf(' ') + 1)).ToArray();
		Assert.Empty(hints());

		ExecuteEvents.Execute(tile, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
		PlayerLoop.RunFrames(2);
		// Hovering a tile next to the party shows Move, then Scout.
		Assert.Equal(new[] { "Move", "Scout" }, hints());

		ExecuteEvents.Execute(tile, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
		PlayerLoop.RunFrames(2);
		Assert.Empty(hints());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void L1_TranslationFileIsLoadedAndKeysTranslateWithTheirParameters()
	{
		BootToDungeon();

		Assert.Equal("Ok", Loc.Instance.Translate("Ui.Ok"));
		// The parameters fill the text in order: "3" becomes the days and "Seaspring" the town.
		Assert.Equal("Travel to Seaspring? The journey takes about 3 days.", Loc.Instance.Translate("Pop.TravelTimeEstimate", "3", "Seaspring"));
		// A key the file lacks comes back as itself.
		Assert.Equal("No.Such.Key", Loc.Instance.Translate("No.Such.Key"));
	}

	[Fact]
	public void S1_GuildSavedWithEasySaveLoadsBackItsRosterQuestsAndGold()
	{
		BootToDungeon();
		GuildManager guild = GuildManager.Instance;
		string[] names = guild.GetRoster().Select(c => c.CharacterInfo.FirstLastName).ToArray();
		int gold = guild.Gold;
		// A fresh folder per run keeps saves from different runs apart; the whole folder is
		// deleted once the guild has been loaded back.
		string path = Path.Combine(Path.GetTempPath(), "dungeon-save-" + System.Guid.NewGuid().ToString("N"), "guild.sav");

		using (ES2Writer writer = ES2Writer.Create(path))
		{
			guild.SaveData(writer);
			writer.Save();
		}
		// Changing the gold after the save proves the load restores it instead of leaving it
		// alone.
		guild.ModifyGold(500, GuildManager.GoldOriginType.MiscIncome);
		using (ES2Reader reader = ES2Reader.Create(path))
		{
			guild.LoadData(reader);
		}
		Directory.Delete(Path.GetDirectoryName(path), true);

		Assert.Equal(names, guild.GetRoster().Select(c => c.CharacterInfo.FirstLastName).ToArray());
		// The roster comes back in the same order, with its three classes.
		Assert.Equal(new[] { "Pyrolancer", "Guardian", "Pugilist" }, guild.GetRoster().Select(c => c.ClassName).ToArray());
		Assert.Equal(gold, guild.Gold);
		Assert.Equal("Quest.TutorialQuest", Assert.Single(guild.GetAllActiveQuests()).Quest.NodeName);
		Assert.Empty(PlayerLoop.Exceptions);
	}
}
