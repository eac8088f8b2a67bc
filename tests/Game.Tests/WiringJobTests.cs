using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The buttons and animation events that the host wires on the screens it builds, used as a player does (clicks on the
/// shown labels, keys), from a new game on the tutorial floor.
/// </summary>
public class WiringJobTests
{
	/// <summary>A new game as a new process starts it (with the developer console), booted to the first dungeon floor.</summary>
	internal static void NewGame()
	{
		Loader.Bundles.Clear();
		typeof(StateManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		TIO.Quests.QuestAndDialogueLoader.IS_FULLY_LOADED = false;
		GameHost.Boot(true);
		PlayerLoop.RunFrames(200);
		Input.PressKey(KeyCode.Return);
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectsOfType<TioDungeonTile>().Length > 0, 3000));
		PlayerLoop.RunFrames(120);
	}

	static void Click(string label, int frames)
	{
		Assert.True(GameHost.Click(label), label);
		PlayerLoop.RunFrames(frames);
	}

	[Fact]
	public void B1_ExitAndTwoContinuesLeaveTheFinishedDungeonForTheMapWhereTheTownHubsButtonsEnterTheTavernAndLeave()
	{
		NewGame();
		GameHost.Console("DungeonComplete");
		PlayerLoop.RunFrames(10);
		Click("Exit Dungeon", 30);
		ExpeditionSummary summary = Object.FindObjectOfType<ExpeditionSummary>();
		Click("Continue", 10);
		Assert.NotNull(summary);
		Click("Continue", 0);
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<WorldMap>() != null && Object.FindObjectOfType<WorldMap>().IsLoaded, 1200));

		// What arriving at a city opens.
		Object.FindObjectOfType<WorldMapCanvasUi>().ShowTownHubScreenUi("Haestenhold");
		Click("Enter City", 2);
		Assert.Null(Object.FindObjectOfType<TownHubScreen>());
		Click("Tavern", 2);
		Assert.NotNull(GameObject.Find("TavernPanel"));
		Click("Leave City", 2);
		Assert.Null(Object.FindObjectOfType<InTownHubScreen>());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void B2_ConfirmOnTheTimeModifierPopupClosesItAtTheEndOfItsExitClipAndTheMapTakesMovesAgain()
	{
		NewGame();
		DungeonMapManager map = TioDungeons.Instance.MapManager;
		map.DungeonTime.AdvanceTime(TimeActionEnum.Combat, 17);
		Assert.True(PlayerLoop.RunUntil(() => map.DungeonTime.TimeModPopup != null, 600));
		Click("Confirm", 5);
		Assert.NotNull(map.DungeonTime.TimeModPopup);
		PlayerLoop.RunFrames(30);
		Assert.Null(map.DungeonTime.TimeModPopup);
		Assert.Equal(new[] { TimePartyModEnum.HEAVY_EYES }, map.DungeonTime.ActiveTimeMods);

		Click("MapGrid/MapTileNormal(Clone)#1", 200);
		Assert.Equal(2, map.CurrentTile.TileObject.x);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void B3_ContinueOnTheMissionCompleteScreenClosesItAndItsBlockerAtTheEndOfItsExitClip()
	{
		NewGame();
		GuildManager.Instance.ShowEndOfQuestScreen(QuestEngine.Instance.CurrentlyActiveQuest, null);
		PlayerLoop.RunFrames(5);
		Click("Continue", 30);
		Assert.Null(Object.FindObjectOfType<ContractCompletedUI>());
		Assert.Null(GameObject.Find("UiBlockerPrefab(Clone)"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void B4_EscapeChangeResolutionAndTheSelectorsButtonsApplyAnotherSize()
	{
		NewGame();
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.RunFrames(30);
		Click("Change Resolution", 5);
		// The resolution selector's right arrow, then the full-screen selector's.
		Click(">", 1);
		Click(">#1", 1);
		try
		{
			Click("Apply", 1);
			Assert.Equal(1280, Screen.width);
			Assert.False(Screen.fullScreen);
		}
		finally
		{
			Screen.SetResolution(1920, 1080, true);
		}
		Assert.Empty(PlayerLoop.Exceptions);
	}
}
