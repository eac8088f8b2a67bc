/*
 * Boots the game with QuestJobTests.Boot, sometimes with a Yarn script, in a dungeon or on the
 * world map. Each test then plays it like a player: key presses, clicks by label or path, console
 * commands and direct calls to the game's entry points, each followed by PlayerLoop frames. Waits
 * use RunUntil with a frame limit and assert that the wait succeeded. Most tests end by asserting
 * that PlayerLoop caught no exceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs that broke in the classes written since the first commit, each through the entry point the game uses. Yarn
/// commands name the Global prefab's copy, "Global(Clone)".
/// </summary>
public class FaultJobTests
{
	[Fact]
	public void F1_RestartDemoFromTheDungeonUnsubscribesWithoutExceptionsAndStartsAFreshGame()
	{
		// Starts in a dungeon. The 120 frames let it settle before Escape brings up the menu with
		// the "Restart Demo" choice.
		QuestJobTests.Boot("", true);
		PlayerLoop.RunFrames(120);
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.RunFrames(30);
		Assert.True(GameHost.Click("Restart Demo"));
		// Exceptions are checked here, before the new game starts, so anything thrown while the
		// restart runs fails this step.
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<RestartFlow>() != null, 600));
		Assert.Empty(PlayerLoop.Exceptions);

		PlayerLoop.RunFrames(60);
		// After Return, the fresh game counts as started once dungeon tiles exist, within 3000
		// frames.
		Input.PressKey(KeyCode.Return);
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectsOfType<TioDungeonTile>().Length > 0, 3000));
		// Single throws unless the pack holds exactly one item, so this checks both the count and
		// that the item is the Health Potion.
		Assert.Equal("Health Potion", PartyManager.Instance.InventoryItems.Single().itemName);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void F11_RestartDemoFromTheWorldMapUnsubscribesWithoutExceptions()
	{
		QuestJobTests.Boot("", false);
		// What the demo's end screen (DemoSplash.OnRestart) and the exit menu's choice call.
		Loader.Instance.RelaunchDemo();
		// By the time the RestartFlow exists, the world map must already be gone.
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<RestartFlow>() != null, 600));
		Assert.Null(Object.FindObjectOfType<WorldMap>());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void F2_DungeonLoadEventRemovesThePackPotionByNameAndTheInventoryKeyWorksAfterIt()
	{
		// The event fires on dungeon load and removes the potion by its display name. Pressing 1
		// picks its only choice, "Pay".
		QuestJobTests.Boot(@"title: FJ.Toll
tags: ScriptedEvent
---
<<set $EventTrigger to ""ON_DUNGEON_LOAD"">>
A toll-keeper takes a potion for passage.
<<RemoveItem Global(Clone) ""Health Potion"">>
-> Pay
===
", true);
		Assert.True(QuestJobTests.Shows("Pay"));
		Input.PressKey(KeyCode.Alpha1);
		Assert.True(PlayerLoop.RunUntil(() => !ScriptedDialogueSceneManager.Instance.IsEventRunning, 600));
		Assert.Empty(PartyManager.Instance.InventoryItems);

		Assert.True(PlayerLoop.RunUntil(() => StateManager.Instance.CurrentGameState == GameState.DungeonTileView, 600));
		Input.PressKey(KeyCode.I);
		PlayerLoop.RunFrames(2);
		Assert.True(WorldJobTests.Field<GameObject>(Object.FindObjectOfType<PlayerInventory>(), "useItemUi").activeSelf);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void F4_ControllerButtonsAnswerAPopupAndTheMouseTakesOverAgain()
	{
		QuestJobTests.Boot("", true);
		PlayerLoop.RunFrames(120);
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.RunFrames(30);
		// A controller button switches input to controller play before the menu is navigated. The
		// later mouse click hands input back.
		Input.PressKey(KeyCode.JoystickButton2);
		PlayerLoop.RunFrames(2);
		Assert.True(TioInputManager.UsingController);
		// Up twice from the bottom choice ("Quit To Desktop") to "Change Resolution", then the confirm button.
		Input.PressKey(KeyCode.UpArrow);
		PlayerLoop.RunFrames(2);
		Input.PressKey(KeyCode.UpArrow);
		PlayerLoop.RunFrames(2);
		Input.PressKey(KeyCode.JoystickButton0);
		Assert.True(QuestJobTests.Shows("Full Screen"));

		Assert.True(GameHost.Click("Canvas/WorldInfo/Info"));
		PlayerLoop.RunFrames(2);
		Assert.False(TioInputManager.UsingController);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void F5_CitiesWorkTheirLandSoTheRealmsStoresGrowOverAMonth()
	{
		QuestJobTests.Boot("", false);
		// realm sums one resource over every city. Each of the four resources must end higher
		// after DAYS_IN_MONTH simulated days, and a failure message names the one that fell.
		var cities = RealmSimManager.Instance.GetCities();
		System.Func<ResourceId, float> realm = id => cities.Sum(c => c.GetResource(id).ResourceCur);
		var before = new[] { ResourceId.FOOD, ResourceId.WOOD, ResourceId.STONE, ResourceId.IRON }.ToDictionary(id => id, realm);
		for (int day = 0; day < WorldInfo.DAYS_IN_MONTH; day++) RealmSimManager.Instance.SimulateDay();
		Assert.All(before, b => Assert.True(realm(b.Key) > b.Value, b.Key + " fell"));
	}

	[Fact]
	public void F6_TownStoreSellsTheCitysLoadoutAndTheTavernHiresARecruitAtTheirSalary()
	{
		QuestJobTests.Boot("", false);
		CityDetails city = RealmSimManager.Instance.CitiesDictionary["Haestenhold"];
		// Recruits are filled in over frames, so the test waits up to 600 frames for the first one
		// before opening the town.
		Assert.True(PlayerLoop.RunUntil(() => city.PotentialRecruits.Count > 0, 600));
		WorldMapCanvasUi canvas = Object.FindObjectOfType<WorldMapCanvasUi>();
		canvas.ShowTownHubScreenUi("Haestenhold");
		Assert.True(GameHost.Click("Enter City"));
		PlayerLoop.RunFrame();
		InTownHubScreen town = canvas.InsideTownHubScreen;

		Assert.True(GameHost.Click("Merchant"));
		PlayerLoop.RunFrame();
		PurchaseItem[] slots = WorldJobTests.Field<GameObject>(town, "MerchantPanel").GetComponentsInChildren<PurchaseItem>();
		// The merchant lists the loadout in this order, so slots[3] is the health potion. Buying
		// it must take exactly its GetCost from the guild's gold.
		Assert.Equal(new[] { "tioPitchFork", "tioSpear", "tioWornBoiledLeather", "tioHealthPotion", "tioBandage" }, slots.Select(s => s.item.uniqueID));
		int gold = GuildManager.Instance.Gold;
		DungeonJobTests.ClickObject(slots[3].gameObject);
		Assert.Equal(gold - slots[3].item.GetCost(), GuildManager.Instance.Gold);
		Assert.Contains(GuildManager.Instance.GuildInventoryItems, i => i.uniqueID == "tioHealthPotion");

		Assert.True(GameHost.Click("Tavern"));
		PlayerLoop.RunFrame();
		BaseClass recruit = city.PotentialRecruits[0];
		// The tavern shows each recruit as a button labelled with their full name. The offer must
		// show a salary of 20, and hiring must keep that salary and drop the recruit from the
		// city's list.
		Assert.True(GameHost.Click(recruit.CharacterInfo.FirstLastName));
		RecruitPartyMemberScreen offer = Object.FindObjectOfType<RecruitPartyMemberScreen>();
		Assert.Equal("20 " + Utility.CoinAbbrev, WorldJobTests.Field<TMPro.TextMeshProUGUI>(offer, "SalaryText").text);
		Assert.True(GameHost.Click("Hire"));
		PlayerLoop.RunFrame();
		Assert.Contains(recruit, GuildManager.Instance.GetRoster());
		Assert.Equal(20, recruit.CurrentSalary);
		Assert.DoesNotContain(recruit, city.PotentialRecruits);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void F7_ClickingArmourInThePackEquipsItOnTheActiveMember()
	{
		QuestJobTests.Boot("", true);
		PlayerLoop.RunFrames(120);
		GuildManager.Instance.AddItemToGuildInventory(GuildManager.Instance.ItemDataBase.getItemByID("tioWornBoiledLeather"));
		Inventory pack = Object.FindObjectOfType<PlayerInventory>().inventory.GetComponent<Inventory>();
		pack.openInventory();
		PlayerLoop.RunFrame();
		ItemOnObject leather = pack.GetComponentsInChildren<ItemOnObject>().Single(s => s.item.uniqueID == "tioWornBoiledLeather");

		// Clicking the leather must put it in the active member's armor slot and take it out of
		// the party's inventory.
		DungeonJobTests.ClickObject(leather.gameObject);
		Assert.Equal("tioWornBoiledLeather", PartyManager.Instance.GetCurrentlyActiveCharacter().GetEquipedItem(ItemType.Armor).uniqueID);
		Assert.DoesNotContain(PartyManager.Instance.InventoryItems, i => i.uniqueID == "tioWornBoiledLeather");
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void F8_CombatDisabledLetsThePartyOntoTheBattleTileWithoutAFight()
	{
		QuestJobTests.Boot("", true);
		PlayerLoop.RunFrames(120);
		// With combat off by console, the party is walked to x = 2 and then x = 3 at y = 1, with
		// 400 frames per move. Tile 3 still lists enemies, yet no fight may start.
		GameHost.Console("combatEnabled 0");
		DungeonMapManager map = TioDungeons.Instance.MapManager;
		foreach (int x in new[] { 2, 3 })
		{
			DungeonJobTests.ClickTile(x, 1);
			PlayerLoop.RunFrames(400);
		}
		Assert.Equal(3, map.CurrentTile.TileObject.x);
		Assert.NotEmpty(map.CurrentTile.TileObject.battleEncounter.enemyIds);
		Assert.False(CombatEngineTIO.Instance.IsCombatActive);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void F9_InjuriesDisabledLeaveAKnockedDownHeroUninjured()
	{
		CombatEngineTIO engine = CombatJobTests.StartFight(false);
		GameHost.Console("enableInjuries 0");
		BaseClass guardian = PartyManager.Instance.GetCurrentAliveParty().First(c => c.ClassName == "Guardian");
		BaseEnemy skeleton = engine.GetEnemies()[0];
		// 5000 slashing damage from the skeleton's first skill must knock the guardian down. With
		// injuries off, the guardian must still have no injuries.
		guardian.TakeDamage(skeleton.GetSkills()[0], DamageType.SLASHING, 5000f, skeleton, false);
		Assert.True(guardian.IsKnockedDown);
		Assert.Empty(guardian.GetInjuries(false));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void F10_NpcEventFightsItsEnemyBesideANpcThatStaysOutOfTheFight()
	{
		// The event is started below through StartNpcEvent. Of the two skeletons it adds, with
		// flags false and true, the fight must hold only one as an enemy.
		QuestJobTests.Boot(@"title: FJ.Ambush
tags: ScriptedEvent
---
<<set $EventTrigger to ""NONE"">>
<<ShowParty Global(Clone)>>
Chains rattle in the dark.
-> Hold your torches high
    <<AddNpc Global(Clone) Skeleton false>>
    <<AddNpc Global(Clone) Skeleton true>>
    A skeleton lurches out beside its chained twin.
    -> Draw your weapons
===
", true);
		PlayerLoop.RunFrames(120);
		NpcEventManager.Instance.StartNpcEvent(QuestEngine.Instance.CurrentlyActiveQuest, "FJ.Ambush");
		Assert.True(QuestJobTests.Shows("Hold your torches high"));
		Input.PressKey(KeyCode.Alpha1);
		Assert.True(QuestJobTests.Shows("Draw your weapons"));
		Input.PressKey(KeyCode.Alpha1);
		// The second choice leads into combat. The 30 frames let the encounter set up before its
		// enemies are counted.
		Assert.True(PlayerLoop.RunUntil(() => StateManager.Instance.CurrentGameState == GameState.Combat, 600));
		PlayerLoop.RunFrames(30);
		Assert.Single(Object.FindObjectOfType<CombatEncounter>().mEnemies);
		Assert.Empty(PlayerLoop.Exceptions);
	}
}
