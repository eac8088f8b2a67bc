using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The mission party: chosen and placed on the screen before a dungeon, the dungeon starting with it.</summary>
public class PartySelectionJobTests
{
	[Fact]
	public void X11_EmbarkOpensThePartySelectionAndContinueSetsOutWithTheHeroesChosenInTheirPlaces()
	{
		Loader.Bundles.Clear();
		StateManager.Instance.InitializeState();
		Loader loader = GameHost.Boot(false);
		Assert.True(PlayerLoop.RunUntil(() => (bool)typeof(Loader).GetField("IsFinishedLoading", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loader), 600));
		loader.SkipPrologueButton();
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<WorldMap>() != null && Object.FindObjectOfType<WorldMap>().IsLoaded && GuildManager.Instance.GetRoster().Count > 0, 3000));
		// The guild arrives at the tutorial quest's dungeon (as the world map does on arrival).
		GuildManager.Instance.AddActiveQuest(QuestEngine.Instance.GetQuestByNodeName("Quest.TutorialQuest").ID);
		SystemsManager.Instance.StartEnterDungeonScreenFlow("Quest.TutorialQuest", true);
		PlayerLoop.RunFrame();

		// Embark opens the party selection: the roster as cards, nobody chosen yet.
		Assert.True(GameHost.Click("Embark"));
		PlayerLoop.RunFrame();
		NewMissionPartySelectScreen select = Object.FindObjectOfType<NewMissionPartySelectScreen>();
		List<GuildMemberRosterCard> cards = Object.FindObjectsOfType<GuildMemberRosterCard>().ToList();
		Assert.Equal(GuildManager.Instance.GetRoster().Count, cards.Count);
		Assert.Empty(PartyManager.Instance.GetCurrentParty());

		// Two heroes clicked join the party; the second is dropped on the formation's back top cell.
		List<BaseClass> chosen = cards.Take(2).Select(c => c.Character).ToList();
		foreach (GuildMemberRosterCard card in cards.Take(2))
			Assert.True(GameHost.Click(card.gameObject));
		Assert.Equal(chosen, PartyManager.Instance.GetCurrentParty());
		select.SetCombatPosition(chosen[1], CombatPositionCol.BACK, CombatPositionRow.TOP);

		// Continue: the party takes its places from the formation and the quest's dungeon starts with just them.
		Assert.True(GameHost.Click("Continue"));
		Assert.Equal(new[] { (int)CombatPositionCol.BACK, (int)CombatPositionRow.TOP }, chosen[1].CombatPos);
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectsOfType<TioDungeonTile>().Length > 0, 3000));
		Assert.Null(Object.FindObjectOfType<PrepareForDungeonScreen>());
		Assert.Equal("Quest.TutorialQuest", PartyManager.Instance.CurrentlActiveQuestBeingRun);
		Assert.Equal(chosen, PartyManager.Instance.GetCurrentParty());
		Assert.Empty(PlayerLoop.Exceptions);
	}
}
