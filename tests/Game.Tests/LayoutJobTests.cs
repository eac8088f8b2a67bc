using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The parts the host's scenes and prefabs hold for the code to find: the disclaimer, the HUD bar, the speech bubble, the
/// stage props with the shrine panel; on the tutorial floor a new game starts in.
/// </summary>
public class LayoutJobTests
{
	static void BootToDungeon()
	{
		Loader.Bundles.Clear();
		typeof(StateManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		TIO.Quests.QuestAndDialogueLoader.IS_FULLY_LOADED = false;
		GameHost.Boot(false);
		// The boot scene opens on the disclaimer (its text fading in); the first key hides it.
		PlayerLoop.RunFrame();
		Assert.Contains("Loader/DisclaimerText/Text: Disclaimer", GameHost.ScreenTexts());
		Input.PressKey(KeyCode.Space);
		PlayerLoop.RunFrames(200);
		Assert.DoesNotContain("Loader/DisclaimerText/Text: Disclaimer", GameHost.ScreenTexts());
		Input.PressKey(KeyCode.Return);
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectsOfType<TioDungeonTile>().Length > 0, 3000));
		PlayerLoop.RunFrames(120);
	}

	[Fact]
	public void HudInventoryButtonOpensTheItemList()
	{
		BootToDungeon();
		Assert.True(GameHost.Click("Canvas/SystemUi/Inventory"));
		Assert.True(Object.FindObjectOfType<UseItemUi>().gameObject.activeInHierarchy);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void ReactionBubbleAtAPartyPanelAndASceneMessageShow()
	{
		BootToDungeon();
		var bubble = Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/DynamicDialogue/DialogueUi.prefab"),
			GameObject.FindGameObjectWithTag("Canvas").transform).GetComponent<DynamicDialogueUiPanel>();
		var leader = PartyManager.Instance.GetLeader();
		bubble.ForceCharacterTalking(Object.FindObjectOfType<PlayerTeamStatsUI>().GetPlayerStatsUI(leader).transform);
		bubble.SetText("This sounds like a great idea.", 10f);
		PlayerLoop.RunFrames(30);
		Assert.Contains(GameHost.ScreenTexts(), t => t.EndsWith("Panel/AllText: This sounds like a great idea."));
		// A message in the scene goes under the dungeon's Dialogue layer.
		Assert.Equal("Dialogue", ConversationManager.Instance.ShowMessage("I need a key").transform.parent.tag);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void ShrineRoomOpensTheQuestsShrineTakesAPickedSacrificeAndFiresItsTrap()
	{
		BootToDungeon();
		QuestEngine.Instance.CurrentlyActiveQuest.Quest.Shrine = "ShrineOfOfferings";
		var leader = PartyManager.Instance.GetLeader();
		int hp = leader.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP);
		ShowShrineRoom();
		// The trap's arrow hits the leader at the end of its flight (10 piercing, less the leader's defence) and is gone.
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<ArrowFromWallTrap>() == null, 60));
		Assert.InRange(hp - leader.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP), 1, 10);

		// The party's item of worth lies in the first sacrifice slot: picked, then offered.
		var offered = GameObject.FindGameObjectsWithTag("SacrificeItem").Single();
		Assert.Equal("tioHealthPotion", offered.GetComponent<ItemOnObject>().item.uniqueID);
		Assert.True(GameHost.Click(GameHost.PathOf(offered.transform)));
		ChooseAtShrine("SacrificeText");
		PlayerLoop.RunFrames(10);
		Assert.True(Object.FindObjectOfType<ShrineUi>().ShowingSacrificeResults);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void ShrineLeftGivesControlAndTheLeaderWalksToTheChestTheWallAndTheDoorOut()
	{
		BootToDungeon();
		QuestEngine.Instance.CurrentlyActiveQuest.Quest.Shrine = "ShrineOfOfferings";
		ShowShrineRoom();
		PlayerLoop.RunFrames(30);
		ChooseAtShrine("ContinueText");
		Assert.Equal(GameState.PlayerControl, StateManager.Instance.CurrentGameState);
		string scene = GameHost.PathOf(TioDungeons.Instance.CurrentTile.transform);
		Assert.True(GameHost.Click(scene + "/InspectableObject"));
		Assert.True(QuestJobTests.Shows("I need to get closer to inspect that."));

		// One step right reaches the chest, E opens it; five more the wall, five more the door back to the map.
		Walk(1);
		Input.PressKey(KeyCode.E);
		PlayerLoop.RunFrames(5);
		Assert.True(GameObject.Find("Party/lootSystem").activeSelf);
		Walk(5);
		Assert.True(GameHost.Click(scene + "/InspectableObject"));
		PlayerLoop.RunFrames(5);
		Assert.DoesNotContain(GameHost.ScreenTexts(), t => t.EndsWith("I need to get closer to inspect that."));
		// In range, the wall plays its event; its choice gives control back.
		Assert.True(QuestJobTests.Shows("Someone has scratched a tally into the stones"));
		Assert.True(QuestJobTests.Shows("Leave it be</color>"));
		Input.PressKey(KeyCode.Alpha1);
		Assert.True(PlayerLoop.RunUntil(() => StateManager.Instance.CurrentGameState == GameState.PlayerControl, 600));
		Walk(5);
		Assert.Equal(GameState.DungeonTileView, StateManager.Instance.CurrentGameState);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TheBountyTakenAtTheBoardPutsItsItemInTheVaultsChestAndAClickOnItTakesItIntoThePack()
	{
		// With the messenger waiting on the map, the city's board takes the bounty; setting out then leads into the vault.
		DataJobTests.ToTheMessenger();
		Object.FindObjectOfType<WorldMapCanvasUi>().ShowTownHubScreenUi("Haestenhold");
		foreach (string label in new[] { "Enter City", "Bounty Board", "Wanted: Black Tam", "Leave City" })
		{
			Assert.True(GameHost.Click(label), label);
			PlayerLoop.RunFrames(2);
		}
		Input.PressKey(KeyCode.Alpha1);
		Assert.True(PlayerLoop.RunUntil(() => TioDungeons.Instance != null && Object.FindObjectsOfType<TioDungeonTile>().Length == 9, 3000));
		Assert.True(QuestJobTests.Shows("Go down the steps"));
		Input.PressKey(KeyCode.Alpha1);
		PlayerLoop.RunFrames(300);

		// A stage picked anew (past the entrance, whose stage is shown) is the shrine's, whose chest holds the bounty's item; a
		// click on its slot in the loot window puts it in the pack.
		DungeonJobTests.ClickTile(2, 1);
		PlayerLoop.RunFrames(400);
		ShowShrineRoom();
		PlayerLoop.RunFrames(30);
		ChooseAtShrine("ContinueText");
		Walk(1);
		Input.PressKey(KeyCode.E);
		PlayerLoop.RunFrames(5);
		Assert.True(GameHost.Click("Party/lootSystem/SlotContainer/ItemSlot(Clone)"));
		Assert.Equal("Black Tam's Dagger", PartyManager.Instance.InventoryItems.Single().itemName);
		Assert.Empty(GameObject.Find("Party/lootSystem").GetComponent<Inventory>().ItemsInInventory);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// The shrine's room shown, until the quest's shrine opens its panel.
	internal static void ShowShrineRoom()
	{
		TioDungeons.Instance.ShowParty("ShrineRoom");
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<ShrineUi>() != null, 300));
	}

	// A click on one of the shrine panel's choices ("SacrificeText", "ContinueText").
	internal static void ChooseAtShrine(string choice)
	{
		Assert.True(GameHost.Click(GameHost.PathOf(Object.FindObjectOfType<ShrineUi>().ChoicesPanel.Find(choice)) + "/LinkText"));
	}

	// The right key held for this many frames.
	internal static void Walk(int frames)
	{
		for (int i = 0; i < frames; i++) { Input.PressKey(KeyCode.D); PlayerLoop.RunFrame(); }
		PlayerLoop.RunFrames(2);
	}
}
