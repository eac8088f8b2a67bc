using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The shipped data gives each job its input, reached by play from the start: the tutorial floor, back to the world map,
/// the messenger's contract for the sunken vault, and the vault's floor: (1,1) entrance, (2,1) dialogue, (2,2) secret,
/// (3,1) trap, (4,1) prisoner, (4,2) loot, (5,1) shrine, (6,1) boss, (7,1) stairs down.
/// </summary>
public class DataJobTests
{
	static void NewGame()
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

	// The tutorial floor is left as its exit and summary lead (the console ends it), and the world map loads again.
	static void BackToTheWorldMap()
	{
		NewGame();
		GameHost.Console("DungeonComplete");
		Object.FindObjectOfType<ExitDungeonUi>().OnExitClicked();
		PlayerLoop.RunFrames(10);
		ExpeditionSummary summary = Object.FindObjectOfType<ExpeditionSummary>();
		summary.OnContinueButton();
		summary.OnContinueButton();
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<WorldMap>() != null, 600));
	}

	static bool Shows(string text)
	{
		return PlayerLoop.RunUntil(() => GameHost.ScreenTexts().Any(t => t.Contains(text)), 600);
	}

	[Fact]
	public void MessengerOffersTheVaultWhoseFloorHoldsEveryEventKind()
	{
		BackToTheWorldMap();
		Assert.True(Shows("Set out at once"));
		Input.PressKey(KeyCode.Alpha1);
		Assert.True(PlayerLoop.RunUntil(() => TioDungeons.Instance != null && Object.FindObjectsOfType<TioDungeonTile>().Length > 0, 3000));
		PlayerLoop.RunFrames(200);
		foreach (var l in GameHost.ScreenTexts().Concat(GameHost.Status())) System.Console.WriteLine("SCREEN " + l);
		foreach (var e in PlayerLoop.Exceptions) System.Console.WriteLine("EXC " + e);
		Assert.Equal("Quest.SunkenVault", QuestEngine.Instance.CurrentlyActiveQuest.Quest.NodeName);
		foreach (var c in PartyManager.Instance.GetCurrentParty()) System.Console.WriteLine("TRAITS " + string.Join(",", CharacterTraitNames(c)));
		foreach (var xy in new[] { (2, 1), (3, 1), (4, 1), (4, 2), (4, 1), (5, 1), (6, 1), (7, 1) })
		{
			ClickTile(xy.Item1, xy.Item2);
			PlayerLoop.RunFrames(400);
			System.Console.WriteLine("AT " + xy + " state " + StateManager.Instance.CurrentGameState);
			foreach (var l in GameHost.ScreenTexts().Concat(GameHost.Status())) System.Console.WriteLine("SCREEN " + l);
			Input.PressKey(KeyCode.Alpha1);
			PlayerLoop.RunFrames(300);
			System.Console.WriteLine("MID state " + StateManager.Instance.CurrentGameState);
			foreach (var l in GameHost.ScreenTexts()) System.Console.WriteLine("SCREEN " + l);
			Input.PressKey(xy == (4, 1) ? KeyCode.Alpha2 : KeyCode.Alpha1);
			PlayerLoop.RunFrames(300);
			System.Console.WriteLine("AFTER state " + StateManager.Instance.CurrentGameState);
			foreach (var l in GameHost.ScreenTexts()) System.Console.WriteLine("SCREEN " + l);
		}
		foreach (var e in PlayerLoop.Exceptions) System.Console.WriteLine("EXC " + e);
	}

	static System.Collections.Generic.IEnumerable<string> CharacterTraitNames(BaseClass c)
	{
		foreach (CharacterTrait t in System.Enum.GetValues(typeof(CharacterTrait))) if (c.HasTrait(t)) yield return t.ToString();
	}

	static TioDungeonTile Tile(int x, int y)
	{
		return TioDungeons.Instance.MapManager.GetMapTile(TioDungeons.Instance.GetTile(x, y));
	}

	static void ClickTile(int x, int y)
	{
		GameObject go = Tile(x, y).gameObject;
		string path = GameHost.PathOf(go.transform);
		int n = Object.FindObjectsOfType<Transform>().Where(t => GameHost.PathOf(t) == path).Select(t => t.gameObject).ToList().IndexOf(go);
		System.Console.WriteLine("CLICK " + path + "#" + n);
		Assert.True(GameHost.Click(path + "#" + n));
	}
}
