using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The start as the host runs it: boot scene, loading, Enter, the world map with the new party, then the first dungeon floor.
/// </summary>
public class BootTests
{
	[Fact]
	public void NewGameRunsFromBootToTheFirstDungeonFloor()
	{
		// A fresh start, as a new process has it (earlier tests leave the game's static state behind).
		Loader.Bundles.Clear();
		StateManager.Instance.InitializeState();
		GameHost.Boot(false);
		// The first key hides the disclaimer; Enter starts a new game once it has faded and loading is done.
		Input.PressKey(KeyCode.Space);
		PlayerLoop.RunFrames(200);
		Input.PressKey(KeyCode.Return);
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectsOfType<TioDungeonTile>().Length > 0, 3000));
		PlayerLoop.RunFrames(120);

		Assert.NotEmpty(TioDungeons.Instance.OccupiedTiles);
		var party = PartyManager.Instance.GetCurrentParty();
		Assert.Equal(new[] { "Euric Redwater", "Agele Seerside", "Ruu Tahjin" },
			party.Select(c => c.CharacterInfo.FirstName + " " + c.CharacterInfo.LastName).ToArray());
		// Stats from each class's config (Pyrolancer INT 9, Guardian WIS 8, Pugilist STR 9).
		Assert.Equal(9, party[0].GetCoreStat(CharacterEnums.CharacterStats.INT).BaseValue);
		Assert.Equal(8, party[1].GetCoreStat(CharacterEnums.CharacterStats.WIS).BaseValue);
		Assert.Equal(9, party[2].GetCoreStat(CharacterEnums.CharacterStats.STR).BaseValue);
		Assert.Equal("Quest.TutorialQuest", QuestEngine.Instance.CurrentlyActiveQuest.Quest.NodeName);
		Assert.Contains(PartyManager.Instance.InventoryItems, item => item.uniqueID == "tioHealthPotion");
		Assert.Empty(PlayerLoop.Exceptions);
	}
}
