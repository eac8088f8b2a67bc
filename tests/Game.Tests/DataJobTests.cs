using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The shipped data gives each job its input, reached by play from the start: the tutorial floor, back to the world map,
/// the messenger's contract for the sunken vault, and the vault's floor: (1,1) entrance, (2,1) dialogue, (2,2) secret,
/// (3,1) trap, (4,1) loot, (4,2) prisoner, (5,1) shrine, (6,1) boss, (7,1) stairs down to the sewer depths' floor.
/// </summary>
public class DataJobTests
{
	// A new game to the tutorial floor, where the loose brick's note is found; the floor is then left as its exit and
	// summary lead (the console ends it), back to the world map, where the messenger's contract is shown after the zoom.
	internal static void ToTheMessenger()
	{
		WiringJobTests.NewGame();
		Walk(2, 1);
		Walk(2, 2);
		Choose(KeyCode.Alpha1);
		GameHost.Console("DungeonComplete");
		Assert.True(GameHost.Click("Exit Dungeon"));
		PlayerLoop.RunFrames(10);
		Assert.True(GameHost.Click("Continue"));
		Assert.True(GameHost.Click("Continue"));
		Assert.True(QuestJobTests.Shows("Mark it on the map"));
	}

	// The messenger's first choice takes the party straight into the vault, whose entrance event opens as it loads and
	// sets the optional objective.
	internal static void IntoTheVault()
	{
		ToTheMessenger();
		Input.PressKey(KeyCode.Alpha1);
		Assert.True(PlayerLoop.RunUntil(() => TioDungeons.Instance != null && Object.FindObjectsOfType<TioDungeonTile>().Length == 9, 3000));
		Assert.True(QuestJobTests.Shows("Cold water runs down the steps."));
		Assert.True(QuestJobTests.Shows("Go down the steps"));
		Choose(KeyCode.Alpha1);
	}

	// The pointer clicks a map tile, then the frames for the party to walk there and the tile's event to open.
	internal static void Walk(int x, int y)
	{
		DungeonJobTests.ClickTile(x, y);
		PlayerLoop.RunFrames(400);
	}

	// The trap run through and its Continue, then the chest, whose potion goes into the pack.
	internal static void PastTheTrapToTheChest()
	{
		Walk(2, 1);
		Walk(3, 1);
		Input.PressKey(KeyCode.Alpha2);
		Assert.True(QuestJobTests.Shows("Continue</color>"));
		Choose(KeyCode.Alpha1);
		Walk(4, 1);
		Assert.True(QuestJobTests.Shows("Received Health Potion"));
		Assert.True(PlayerLoop.RunUntil(() => GameHost.ScreenTexts().Any(t => t.Contains("TextChoice0/mText") && t.Contains("Continue")), 600));
		Choose(KeyCode.Alpha1);
		Assert.Equal("Health Potion", PartyManager.Instance.InventoryItems.Single().itemName);
	}

	// The shrine's own panel is the one screen; its Exit gives control, and the door past the props leads back to the map.
	internal static void ThroughTheShrine()
	{
		Walk(5, 1);
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<ShrineUi>() != null, 300));
		Assert.Null(Object.FindObjectOfType<ScriptedSceneUiPanel>());
		LayoutJobTests.ChooseAtShrine("ContinueText");
		LayoutJobTests.Walk(20);
		Assert.True(PlayerLoop.RunUntil(() => StateManager.Instance.CurrentGameState == GameState.DungeonTileView && Object.FindObjectOfType<ShrineUi>() == null, 600));
		PlayerLoop.RunFrames(300);
	}

	// Picks a choice with its number key and runs frames until the event has closed and the map is back.
	internal static void Choose(KeyCode key)
	{
		Input.PressKey(key);
		Assert.True(PlayerLoop.RunUntil(() => StateManager.Instance.CurrentGameState == GameState.DungeonTileView, 600));
		PlayerLoop.RunFrames(300);
	}

	[Fact]
	public void Q5_TheMessengersContractLeftOnTheMapExpiresWithItsEvent()
	{
		ToTheMessenger();
		Input.PressKey(KeyCode.Alpha2);
		PlayerLoop.RunFrames(60);
		CachedQuest vault = GuildManager.Instance.GetActiveQuestByNodeName("Quest.SunkenVault");
		Assert.Contains(GameObject.FindGameObjectWithTag("ActiveDungeons").GetComponentsInChildren<DungeonTravelDestinationObj>(), d => d.QuestNodeName == "Quest.SunkenVault");

		for (int day = 0; day < 5; day++) WorldInfo.Instance.AdvanceDay();
		Assert.True(QuestJobTests.Shows("The water has closed over the vault for good."));
		Assert.True(vault.HasExpired);
	}

	[Fact]
	public void X5_VaultsDialogueSecretAndTrapTilesPlayTheirEvents()
	{
		IntoTheVault();
		Assert.Equal("Quest.SunkenVault", QuestEngine.Instance.CurrentlyActiveQuest.Quest.NodeName);
		// After the event that opened on load, the tracker shows its optional objective and the inventory key opens the pack.
		Assert.True(QuestJobTests.Shows("Optional : Free the prisoner"));
		Input.PressKey(KeyCode.I);
		PlayerLoop.RunFrames(2);
		Assert.True(WorldJobTests.Field<GameObject>(Object.FindObjectOfType<PlayerInventory>(), "useItemUi").activeSelf);
		Input.PressKey(KeyCode.I);
		PlayerLoop.RunFrames(2);
		Walk(2, 1);
		Assert.Contains(GameHost.ScreenTexts(), t => t.EndsWith("AllText: Watch your step, the stones are slick."));

		// The loose brick's text waits for the player's Continue.
		Walk(2, 2);
		PlayerLoop.RunFrames(300);
		Assert.Contains(GameHost.ScreenTexts(), t => t.Contains("A loose brick hides a small stash"));
		Assert.Contains(GameHost.ScreenTexts(), t => t.Contains("TextChoice0/mText") && t.Contains("Continue"));
		// The panel stacks its texts and choice itself: the first at the top, each next one below the one before, clear of it.
		var items = Object.FindObjectOfType<ScriptedSceneUiPanel>().GetComponentsInChildren<ScriptedEventTextBase>();
		Assert.Equal(Vector2.zero, items[0].RT.anchoredPosition);
		Assert.True(items.Length > 2 && items.Zip(items.Skip(1), (above, below) => below.RT.anchoredPosition.y <= above.RT.anchoredPosition.y - above.GetHeight()).All(b => b));
		Choose(KeyCode.Alpha1);

		Walk(2, 1);
		BaseClass leader = PartyManager.Instance.GetLeader();
		int hp = leader.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP);
		Walk(3, 1);
		Assert.Contains(GameHost.ScreenTexts(), t => t.Contains("Darts hiss out of the walls."));
		Input.PressKey(KeyCode.Alpha2);
		Assert.True(QuestJobTests.Shows("You run through the hail of darts."));
		Assert.True(QuestJobTests.Shows("Continue</color>"));
		Choose(KeyCode.Alpha1);
		Assert.Equal(hp - 30, leader.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP));
	}

	[Fact]
	public void E7_TheBossTileStartsTheBossIntroAndTheStairsLeadDownToTheSecondFloor()
	{
		IntoTheVault();
		PastTheTrapToTheChest();
		// Leaving the prisoner strikes the optional objective through.
		Walk(4, 2);
		Input.PressKey(KeyCode.Alpha1);
		Assert.True(QuestJobTests.Shows("Leave her"));
		Choose(KeyCode.Alpha2);
		Assert.True(QuestJobTests.Shows("<s>Optional : Free the prisoner</s>"));
		Walk(4, 1);
		ThroughTheShrine();
		Walk(6, 1);
		Assert.True(QuestJobTests.Shows("You should not have come down here."));
		Input.PressKey(KeyCode.Alpha1);
		// The fight opens with the boss and its conjurer on their cells; the kill chord (right button with Z) fells them.
		Assert.True(PlayerLoop.RunUntil(() => StateManager.Instance.CurrentGameState == GameState.Combat, 600));
		// The start key ends the deployment.
		Input.PressKey(KeyCode.E);
		PlayerLoop.RunFrames(300);
		var bosses = Object.FindObjectsOfType<BaseEnemyStageObject>().Where(e => e.Cell != null).ToList();
		Assert.Contains(bosses, e => e.EnemyId == EnemyIds.DeathLord);
		foreach (var boss in bosses)
		{
			Assert.True(GameHost.Click(GameHost.PathOf(boss.Cell.transform), false));
			Input.PressKey(KeyCode.Mouse1);
			Input.PressKey(KeyCode.Z);
			PlayerLoop.RunFrames(2);
		}
		// The hero whose turn it is waits, and the fight is over.
		Assert.True(GameHost.Click("Canvas/CombatUI/Skillbar/Ability12"));
		Assert.True(PlayerLoop.RunUntil(() => StateManager.Instance.CurrentGameState == GameState.EndOfCombat, 1200));
		PlayerLoop.RunFrames(300);
		Input.PressKey(KeyCode.E);
		Assert.True(PlayerLoop.RunUntil(() => StateManager.Instance.CurrentGameState == GameState.DungeonTileView, 600));
		PlayerLoop.RunFrames(300);

		// The way down: the stairs show the hallway stage, where the leader's range check plays the end-of-demo line.
		Walk(7, 1);
		Assert.True(QuestJobTests.Shows("Stairs lead further down into the dark."));
		Assert.NotNull(GameObject.Find("Floor/LargeHallway(Clone)"));
		Assert.True(QuestJobTests.Shows("That is as far as the road goes, for now."));
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<DemoSplash>() != null, 900));

		// Continue: the party takes the stairs down and stands on the second floor's tiles.
		Choose(KeyCode.Alpha1);
		Assert.True(PlayerLoop.RunUntil(() => TioDungeons.Instance.CurrentFloor == 1 && Object.FindObjectsOfType<TioDungeonTile>().Length == 3, 600));
		Assert.Equal(TioDungeons.Instance.OccupiedTiles, Object.FindObjectsOfType<TioDungeonTile>().Select(t => t.TileObject).OrderBy(t => TioDungeons.Instance.OccupiedTiles.IndexOf(t)));
		Assert.True(TioDungeons.Instance.MapManager.CurrentTile.TileObject.isEntrance);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void T3_HubTownsGetTheRepeatableQuestAndTheBoardTheBounty()
	{
		ToTheMessenger();
		// The kind and variant that the hub town asks QuestEngine.GetRepeatableQuestByType for (CityDetails.cs:206).
		RepeatableQuestDetails bandits = QuestEngine.Instance.GetQuestByNodeName("Quest.ClearBandits").RepeatableDetails;
		Assert.True(bandits.IsRepeatable);
		Assert.Equal((RepeatableQuestType.ClearBandits, RepeatableQuestVariant.Common), (bandits.Type, bandits.Variant));
		Assert.Contains(RealmSimManager.Instance.GetCities(), c => c.BountyBoardNotices.Any(b => b.NodeName == "Quest.WantedBlackTam"));
	}
}
