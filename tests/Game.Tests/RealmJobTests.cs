using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The realm simulation's daily tick (wars, plots, opinions, heirs, faith, trade, the road cache), the codex and the
/// developer console with the map's debug panel, each through the entry point the game uses.
/// </summary>
public class RealmJobTests
{
	// ---- realm simulation ----

	[Fact]
	public void R1_ADayAndAMonthOfTheRealmPassAndAKingPressesAClaimInAWarFoughtToItsEnd()
	{
		// (one fixed roll of the dice from the start, the boot included)
		Random.InitState(11);
		BootToMap();
		WorldInfo world = WorldInfo.Instance;
		int start = world.CurrentDaySinceStartOfTime;
		CityDetails city = RealmSimManager.Instance.CitiesDictionary["Haestenhold"];
		float wealth = city.Wealth.ResourceCur;

		// A day: the calendar moves on, every county earns from its stores and the top bar shows the new date.
		RealmSimManager.Instance.SimulateDay();
		Assert.Equal(start + 1, world.CurrentDaySinceStartOfTime);
		Assert.True(city.Wealth.ResourceCur > wealth);
		Assert.Equal(world.GetDateString(), Text(Field<TextWithTooltip>(Object.FindObjectOfType<WorldMapCanvasUi>(), "DateText")));

		// A king with a dynastic claim on a neighbouring kingdom's capital presses his claims on the next day he may go to
		// war, against the liege whose lands he claims most of.
		Kingdom home = RealmSimManager.Instance.GetCities().Select(c => c.kingdom).Distinct()
			.First(k => !RealmSimManager.Instance.GetIsInActiveWar(k.Liege) && k.Neighbors.Any(n => k.Liege.CanWeGoToWarWithHouse(n.Liege)));
		Kingdom target = home.Neighbors.First(n => home.Liege.CanWeGoToWarWithHouse(n.Liege));
		SimRulingHouse king = home.Liege;
		king.PersonInCharge.Claims.Add(new SimClaimToLand { ClaimType = ClaimToLandType.DYNASTIC, ClaimedArea = target.Capital, PersonWithClaim = king.PersonInCharge });
		RealmSimManager.Instance.SimulateDay();
		WarObject war = RealmSimManager.Instance.ActiveWars.Single(w => w.Attacker == king);
		Assert.NotEmpty(war.ClaimsUsedForWar);
		Assert.All(war.ClaimsUsedForWar, c =>
		{
			Assert.Same(war.Defender, c.ClaimedArea.Ruler.Faction.Liege);
			Assert.True(c.IsClaimBeingPressed);
			Assert.DoesNotContain(c, king.PersonInCharge.Claims);
		});
		Assert.Equal(war.ClaimsUsedForWar[0].ClaimType == ClaimToLandType.RELIGIOUS ? WarType.Religious : WarType.KINGDOM_VS_KINGDOM, war.TypeOfWar);
		Assert.Contains(NotificationManager.Instance.Notifications, n => n.Text == king.HouseName + " is preparing to press a claim.");

		// A month: the month rolls over and the first battle of the war moves its score by the battle and the contested claims.
		int month = world.CurrentMonth;
		for (int d = 0; d < WorldInfo.DAYS_IN_MONTH; d++) { RealmSimManager.Instance.SimulateDay(); PlayerLoop.RunFrame(); }
		Assert.Equal(month % WorldInfo.MONTHS_IN_YEAR + 1, world.CurrentMonth);
		// The day it was declared was its first.
		Assert.Equal(31, war.DaysOfWar);
		RealmSimVarData rules = RealmSimManager.Instance.Variables.Data;
		Assert.Equal(rules.WarScoreChangeFromBattle + (float)rules.ClaimedAreaScoreTotalWorth / war.ClaimsUsedForWar.Count, System.Math.Abs(war.Warscore), 3);

		// Fought on, month by month, until one side's score reaches the limit or two years pass.
		Assert.True(PlayerLoop.RunUntil(() => { RealmSimManager.Instance.SimulateDay(); return war.Result != WarResult.UNKNOWN; }, WarObject.MAX_DAYS_OF_WAR));
		Assert.Contains(war, RealmSimManager.Instance.PreviousWars);
		Assert.DoesNotContain(war, RealmSimManager.Instance.ActiveWars);
		Assert.All(war.ClaimsUsedForWar, c => Assert.False(c.IsClaimBeingPressed));
		SimRulingHouse victor = war.Result == WarResult.ATTACKER_WIN ? king : war.Defender;
		Assert.Contains(NotificationManager.Instance.Notifications, n => n.Text.EndsWith(victor.HouseName + " is victorious."));
		Assert.True(war.DaysOfWar == WarObject.MAX_DAYS_OF_WAR || System.Math.Abs(war.Warscore) == WarObject.MAX_WARSCORE);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void R2_VassalsWhoLoatheTheirLiegePlotARebellionAndBreakAwayInTheirOwnFaction()
	{
		// (one fixed roll of the dice from the start, the boot included)
		Random.InitState(1);
		BootToMap();
		RealmSimManager.Instance.SimulateDay();
		PlayerLoop.RunFrames(70);
		// A faction at peace whose every vassal comes to loathe the liege (grudges of -10).
		// (vassals free to rebel, together well stronger than their liege)
		SimFaction faction = SimHouseDataManager.Instance.Factions.First(f => f.Vassals.Count >= 2 && !f.AllHouses.Any(h => h.AreWeInAWar() || h.IsAnyAiLogicFrozen())
			&& f.Vassals.All(v => v.CheckIfPlotTypeAllowed(SimPlotCategory.REBELLION_TO_DEPOSE, false))
			&& f.Vassals.Sum(v => v.GetMilitaryStrength(false)) >= 1.5f * f.Liege.GetMilitaryStrength(false));
		SimRulingHouse liege = faction.Liege;
		// Its weakest vassal's AI is frozen: that one stays out, and the others plot without it.
		SimRulingHouse frozen = faction.Vassals.OrderBy(v => v.GetMilitaryStrength(false)).First();
		frozen.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotBecomeInvolvedInWar] = true;
		List<SimRulingHouse> vassals = faction.Vassals.Where(v => v != frozen).ToList();
		// The liege's law: high taxes on his vassals, which each of them resents in place of the old rate.
		liege.SetVassalTaxes(SimSizeEnum.High);
		Assert.Equal(SimSizeEnum.High, liege.Laws.VassalTaxes);
		Assert.All(vassals, v =>
		{
			SimHouseReputationData opinion = SimHouseDataManager.Instance.GetReputationDataOfTwoHouses(v, liege);
			Assert.True(opinion.HasOpinion(OpinionModifierEnum.VassalTaxesHigh));
			Assert.False(opinion.HasOpinion(OpinionModifierEnum.VassalTaxesMedium) || opinion.HasOpinion(OpinionModifierEnum.VassalTaxesLow));
		});
		int required = DynamicDataManager.Instance.SimPlots[SimPlotCategory.REBELLION_TO_DEPOSE].RequiredTargetOpinion;
		foreach (SimRulingHouse vassal in vassals)
		{
			SimHouseReputationData opinion = SimHouseDataManager.Instance.GetReputationDataOfTwoHouses(vassal, liege);
			foreach (OpinionModifierData grudge in DynamicDataManager.Instance.OpinionModifiers.Values.Where(m => m.Value < 0))
				if (opinion.Rep > required - 10) opinion.AddOpinionMod(grudge);
		}
		Assert.All(vassals, v => Assert.True(v.CanWeGoToWarWithHouse(liege, false)));

		// The faction's daily logic: strong enough together, they plot to depose the liege.
		RealmSimManager.Instance.SimulateDay();
		SimPlot plot = DynamicDataManager.Instance.ActivePlots[SimPlotCategory.REBELLION_TO_DEPOSE].Single();
		Assert.Same(liege, plot.Target);
		Assert.Contains(plot.Instigator, vassals);
		Assert.Equal(vassals.OrderBy(v => v.HouseName), faction.HousesPreparedToRebel.OrderBy(v => v.HouseName));

		// When the plot runs out the rebels break away under its leader, branded traitors and oathbreakers.
		while (WorldInfo.Instance.CurrentDaySinceStartOfTime <= plot.EndDay) RealmSimManager.Instance.SimulateDay();
		Assert.Empty(DynamicDataManager.Instance.ActivePlots[SimPlotCategory.REBELLION_TO_DEPOSE]);
		SimRulingHouse leader = plot.Instigator;
		Assert.True(leader.IsFactionLeader);
		Assert.NotSame(faction, leader.Faction);
		Assert.All(vassals, v => Assert.Same(leader.Faction, v.Faction));
		Assert.Equal(new[] { frozen }, faction.Vassals);
		Assert.Same(faction, liege.Faction);
		Assert.All(vassals, v => Assert.True(SimHouseDataManager.Instance.GetReputationDataOfTwoHouses(liege, v).HasOpinion(OpinionModifierEnum.Traitor)));
		Assert.Empty(faction.HousesPreparedToRebel);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void R3_OpinionsFollowRulersDiplomacyAndTraitsAndAddUpToARelationship()
	{
		BootToMap();
		// The diplomacy pass run at the start (one house a frame): each house thinks of another by that ruler's standing.
		PlayerLoop.RunFrames(70);
		IList<SimRulingHouse> houses = SimHouseDataManager.Instance.GetActiveHouses();
		SimRulingHouse us = houses[0], them = houses[1];
		SimHouseReputationData opinion = SimHouseDataManager.Instance.GetReputationDataOfTwoHouses(us, them);
		OpinionModifierData diplomacy = DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.DiplomacyOpinion];
		Assert.Equal(them.PersonInCharge.Stats.Governance / diplomacy.Value, opinion.GetOpinionIfExists(OpinionModifierEnum.DiplomacyOpinion).Single().CurrentValue, 3);
		Assert.All(houses.Skip(1), h => Assert.True(float.IsFinite(SimHouseDataManager.Instance.GetReputationDataOfTwoHouses(us, h).Rep)));

		// Modifiers of one kind replace each other; their sum sets the relationship.
		opinion.RemoveAllOpinions();
		opinion.AddOpinionMod(OpinionModifierEnum.MarriageTies);
		opinion.AddOpinionMod(OpinionModifierEnum.MarriageTies);
		Assert.Equal(10f, opinion.Rep);
		Assert.Equal(HouseRelationship.NEUTRAL, opinion.GetRelationshipStatus());
		opinion.AddOpinionMod(OpinionModifierEnum.SameFaith);
		opinion.AddOpinionMod(OpinionModifierEnum.SameCulture);
		Assert.Equal(HouseRelationship.FRIENDLY, opinion.GetRelationshipStatus());
		opinion.RemoveOpinionsByType(OpinionModifierEnum.MarriageTies, OpinionModifierEnum.SameFaith, OpinionModifierEnum.SameCulture);
		foreach (OpinionModifierEnum grudge in new[] { OpinionModifierEnum.StoleFromMe, OpinionModifierEnum.TookMyCity, OpinionModifierEnum.Oathbreaker })
			opinion.AddOpinionMod(grudge);
		Assert.Equal(HouseRelationship.UNFRIENDLY, opinion.GetRelationshipStatus());

		// At the end of the month every county hears what its ruler's traits make of it.
		CityDetails city = us.Seat;
		Assert.False(city.ReputationWithRulers.HasOpinion(OpinionModifierEnum.TraitCivilianOpinion));
		Assert.True(PlayerLoop.RunUntil(() => { RealmSimManager.Instance.SimulateDay(); return WorldInfo.Instance.CurrentDay == 1; }, 31));
		PlayerLoop.RunFrames(70);
		Assert.Equal(us.PersonInCharge.Stats.Traits.Values.Sum(t => t.CivilianOpinion),
			city.ReputationWithRulers.GetOpinionIfExists(OpinionModifierEnum.TraitCivilianOpinion).Single().CurrentValue);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void R4_AHouseThatHatesItsLiegePlotsAgainstItAndThePlotResolvesOnItsDay()
	{
		// (one fixed roll of the dice from the start, the boot included)
		Random.InitState(7);
		BootToMap();
		// A scheming vassal, free of wars and plots once the realm's first day and diplomacy pass are over, comes to loathe its
		// liege (grudges of -10).
		RealmSimManager.Instance.SimulateDay();
		PlayerLoop.RunFrames(70);
		SimRulingHouse plotter = SimHouseDataManager.Instance.GetActiveHouses().First(h => h.Faction != null && !h.IsFactionLeader
			&& h.CheckIfPlotTypeAllowed(SimPlotCategory.STEAL) && !h.IsAnyAiLogicFrozen() && !h.AreWeInAWar());
		SimRulingHouse liege = plotter.Faction.Liege;
		SimHouseReputationData opinion = SimHouseDataManager.Instance.GetReputationDataOfTwoHouses(plotter, liege);
		int required = DynamicDataManager.Instance.SimPlots[SimPlotCategory.STEAL].RequiredTargetOpinion;
		foreach (OpinionModifierData grudge in DynamicDataManager.Instance.OpinionModifiers.Values.Where(m => m.Value < 0))
			if (opinion.Rep > required) opinion.AddOpinionMod(grudge);
		Assert.True(opinion.Rep <= required);
		Assert.True(opinion.GetRelationshipStatus() <= HouseRelationship.UNFRIENDLY);

		// The realm looks for plots every four to seven days, one house a frame; stealing is the first kind each house weighs.
		SimPlot plot = null;
		Assert.True(PlayerLoop.RunUntil(() =>
		{
			RealmSimManager.Instance.SimulateDay();
			PlayerLoop.RunFrames(70);
			plot = DynamicDataManager.Instance.ActivePlots[SimPlotCategory.STEAL].FirstOrDefault(p => p.Instigator == plotter);
			return plot != null;
		}, 10));
		Assert.Same(liege, plot.Target);
		Assert.InRange(plot.EndDay - plot.StartDay, 60, 109);
		Assert.True(plotter.AreWeInvolvedInPlot());
		Assert.True(liege.AiLogicFrozen[AiLogicFrozenEnum.RulerCannotDie]);
		Assert.Equal(plot.StartDay + plot.Data.PersonalYearCooldown * WorldInfo.DAYS_IN_YEAR, plotter.DayNextPlotToStealAllowed);

		// The day after it ends, the plot succeeds or fails and both houses are free again.
		while (WorldInfo.Instance.CurrentDaySinceStartOfTime <= plot.EndDay)
		{
			Assert.Contains(plot, DynamicDataManager.Instance.ActivePlots[SimPlotCategory.STEAL]);
			RealmSimManager.Instance.SimulateDay();
		}
		Assert.DoesNotContain(plot, DynamicDataManager.Instance.ActivePlots[SimPlotCategory.STEAL]);
		Assert.False(plotter.AreWeInvolvedInPlot());
		Assert.False(liege.AiLogicFrozen[AiLogicFrozenEnum.RulerCannotDie]);
		Assert.False(plotter.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotBecomeInvolvedInWar]);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void R5_ANewHeirTakesChargeMarriesIntoANeighbouringHouseAndDiesPastHisDay()
	{
		// (one fixed roll of the dice from the start, the boot included)
		Random.InitState(3);
		BootToMap();
		PlayerLoop.RunFrames(70);
		SimRulingHouse house = SimHouseDataManager.Instance.GetActiveHouses().First(h => !h.IsAnyAiLogicFrozen());
		int today = WorldInfo.Instance.CurrentDaySinceStartOfTime;

		// Born into the house twenty years ago, with his lifespan ahead of him, he succeeds the ruler.
		RulerPerson heir = PopulationManager.Instance.CreateNewMemberOfHouse(house, string.Empty, string.Empty, SexEnum.MALE, ShortGuid.Empty, ShortGuid.Empty, 20);
		Assert.Equal(20, heir.Age);
		Assert.True(heir.Deathday > today);
		Assert.Contains(heir.UniqueId, PopulationManager.Instance.RoyalPeople[house.UNIQUE_ID]);
		Assert.Same(heir, PopulationManager.Instance.AlivePeople[heir.UniqueId]);
		house.SetPersonInCharge(heir);
		Assert.Null(heir.Spouse);

		// His life in the realm's daily tick: a grown, unmarried ruler weds into the best-liked house nearby, which ties the two houses.
		RealmSimManager.Instance.SimulateDay();
		PlayerLoop.RunFrame();
		Assert.NotNull(heir.Spouse);
		Assert.Same(heir, heir.Spouse.Spouse);
		ShortGuid inLaws = heir.Spouse.Family.FamilyHouseId;
		Assert.True(SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][inLaws].HasOpinion(OpinionModifierEnum.MarriageTies));
		Assert.True(SimHouseDataManager.Instance.HouseRep[inLaws][house.UNIQUE_ID].HasOpinion(OpinionModifierEnum.MarriageTies));

		// Past his day he dies of old age, unless a plot holds the house's ruler alive; the realm hears of it.
		List<object> deaths = new List<object>();
		EventManager.Instance.OnWorldEventSent += (e, subject, details) => { if (e == WorldEvent.HouseRulerDied) deaths.Add(subject); };
		heir.Deathday = today;
		house.AiLogicFrozen[AiLogicFrozenEnum.RulerCannotDie] = true;
		RealmSimManager.Instance.SimulateDay();
		Assert.True(heir.IsAlive);
		house.AiLogicFrozen[AiLogicFrozenEnum.RulerCannotDie] = false;
		RealmSimManager.Instance.SimulateDay();
		Assert.False(heir.IsAlive);
		Assert.Equal(CauseOfDeath.NATURAL_CAUSES, heir.CauseOfDeath);
		Assert.Same(heir, PopulationManager.Instance.DeadPeople[heir.UniqueId]);
		Assert.False(PopulationManager.Instance.AlivePeople.ContainsKey(heir.UniqueId));
		Assert.Equal(new object[] { heir }, deaths);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void R6_ACountyOfAnotherFaithTurnsToItsRulersFaithAndLikesItsOfficialReligion()
	{
		// (one fixed roll of the dice from the start, the boot included)
		Random.InitState(9);
		BootToMap();
		IList<ReligionStats> religions = ReligionDataManager.Instance.Religions;
		Assert.Contains(ReligionDataManager.Instance.GetRandomReligion(), religions);

		// A county whose people barely hold to a faith other than their ruler's.
		CityDetails county = RealmSimManager.Instance.GetCities().First(c => c != c.kingdom.Capital);
		RulerPerson ruler = county.Ruler.PersonInCharge;
		county.MajorReligion.ReligionName = religions.First(r => r.Name != ruler.ReligionName).Name;
		county.MajorReligion.SupportForReligion = 0.001f;
		county.OnRulerFaithChanged();
		Assert.True(county.ReputationWithRulers.HasOpinion(OpinionModifierEnum.OfficialReligionIsNotMine));

		// Every ten days the kingdom's faith update wears their old faith down until they take the ruler's.
		Assert.True(PlayerLoop.RunUntil(() =>
		{
			RealmSimManager.Instance.SimulateDay();
			PlayerLoop.RunFrames(20);
			return county.MajorReligion.ReligionName == ruler.ReligionName;
		}, 12));
		Assert.Equal(RealmSimManager.Instance.Variables.Data.ReligionSupportAfterConversion, county.MajorReligion.SupportForReligion);
		county.OnRulerFaithChanged();
		Assert.True(county.ReputationWithRulers.HasOpinion(OpinionModifierEnum.OfficialReligionIsMine));
		Assert.False(county.ReputationWithRulers.HasOpinion(OpinionModifierEnum.OfficialReligionIsNotMine));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void R7_ACountyShortOfFoodBuysItFromItsFactionsFirstPartner()
	{
		BootToMap();
		// A buyer whose faction's first trade partner is another county within trading distance.
		CityDetails buyer = null, seller = null;
		foreach (SimFaction faction in SimHouseDataManager.Instance.Factions)
		{
			seller = faction.FindTradePartners()[0].Seat;
			buyer = faction.GetCitiesInFaction().FirstOrDefault(c => c != seller && c.CanTradeWithCity(seller));
			if (buyer != null) break;
		}
		Assert.NotNull(buyer);
		// The seller's granary is full, the buyer's empty and its purse deep.
		seller.Food.ResourceCur = seller.Food.ResourceMax;
		buyer.Food.ResourceCur = 0f;
		buyer.Wealth.ResourceCur = 100000f;
		float sellerWealth = seller.Wealth.ResourceCur;

		RealmSimManager.Instance.RequestTrade(ResourceId.FOOD, buyer);

		// The seller parts with what it holds above its kept share, at one coin a unit.
		float sold = seller.Food.ResourceMax - seller.Food.ResourceCur;
		Assert.Equal(seller.Food.ResourceMax * seller.Food.DesiredPercent, seller.Food.ResourceCur, 2);
		Assert.Equal(sellerWealth + sold, seller.Wealth.ResourceCur, 2);
		Assert.True(buyer.Food.ResourceCur >= sold);
		Assert.True(buyer.Food.ResourceCur <= buyer.Food.ResourceMax * buyer.Food.DesiredPercent + 0.01f);
		Assert.Equal(100000f - buyer.Food.ResourceCur, buyer.Wealth.ResourceCur, 2);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void R8_TheMapMeasuresTheRoadsOfACityMissingFromTheDistanceCacheAndWritesTheCacheBack()
	{
		// The cache as a former run left it, but without Stenholm: neither its line nor any distance to it.
		string cache = System.IO.Path.Combine(Application.streamingAssetsPath, "Data", "WorldSim", "cityDistancesPreCalculatedDontModify.json");
		string[] shipped = System.IO.File.ReadAllLines(cache);
		try
		{
			List<string> lines = shipped.Where(l => !l.StartsWith("Stenholm|"))
				.Select(l => string.Join(",", l.Split(',').Where(d => !d.StartsWith("Stenholm:")))).ToList();
			System.IO.File.WriteAllLines(cache, lines);

			BootToMap();
			// The world map searched a path from Stenholm to every other city over the map's travel nodes, nearest first.
			IList<CityDetails> cities = RealmSimManager.Instance.GetCities();
			CityDetails stenholm = RealmSimManager.Instance.CitiesDictionary["Stenholm"];
			Assert.True(PlayerLoop.RunUntil(() => stenholm.DistanceBetweenCities.Count >= cities.Count - 1 && !stenholm.IsSearchingForCityDistances, 600));
			PlayerLoop.RunFrames(5);
			Assert.All(cities, c => Assert.DoesNotContain(c.DistanceBetweenCities, d => d.City == c));
			Assert.Equal(cities.Count - 1, stenholm.DistanceBetweenCities.Count);
			foreach (CityDetails other in cities.Where(c => c != stenholm))
			{
				// Along the roads: no shorter than the straight line, no longer than the road grid between the two.
				Vector3 a = stenholm.stageObject.transform.position, b = other.stageObject.transform.position;
				float road = stenholm.DistanceBetweenCitiesDictionary[other.CityName].Distance;
				Assert.InRange(road, Vector3.Distance(a, b) - 0.1f, Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y) + 20f);
				Assert.Equal(road, other.DistanceBetweenCitiesDictionary["Stenholm"].Distance, 1);
			}
			Assert.Equal(stenholm.DistanceBetweenCities.Select(d => d.Distance).OrderBy(d => d), stenholm.DistanceBetweenCities.Select(d => d.Distance));
			// The search set the other nodes aside and put them back.
			Assert.All(cities, c => Assert.Same(stenholm.stageObject.transform.parent, c.stageObject.transform.parent));

			// The cache is written back whole, Stenholm's line included.
			string line = System.IO.File.ReadAllLines(cache).Single(l => l.StartsWith("Stenholm|"));
			Assert.Equal(string.Concat(stenholm.DistanceBetweenCities.Select(d => d.City.CityName + ":" + d.Distance + ",")), line.Substring("Stenholm|".Length));
			Assert.Equal(cities.Count, System.IO.File.ReadAllLines(cache).Length);
			Assert.Empty(PlayerLoop.Exceptions);
		}
		finally
		{
			// The shipped cache is put back for the next run.
			System.IO.File.WriteAllLines(cache, shipped);
		}
	}

	// ---- codex ----

	[Fact]
	public void K1_CodexWindowSearchesTheRealmsTopicsAndReadsAnEntryByItsDates()
	{
		BootToMap();
		// The realm wrote an entry for every city when the map loaded; news of one comes a day later.
		string founded = WorldInfo.Instance.GetDateStringSimple();
		RealmSimManager.Instance.SimulateDay();
		CodexDatabase.Instance.UpdateCodexEntry("Seaspring", "A fire swept the docks.");
		string fire = WorldInfo.Instance.GetDateStringSimple();

		// The codex key puts up the window (the host's prefab, its search field wired); on waking it lists every topic.
		Input.PressKey(KeyCode.K);
		PlayerLoop.RunFrame();
		CodexManager codex = Object.FindObjectOfType<CodexManager>();
		Assert.Same(GameObject.Find("Canvas").transform, codex.transform.parent);
		Assert.Contains("<link=Seaspring>Seaspring</link>", codex.SearchResultsText.text);
		Assert.Contains("<link=Caelum>Caelum</link>", codex.SearchResultsText.text);

		// Typing narrows the topics.
		codex.SearchFieldText.text = "SEA";
		Assert.Contains("<link=Seaspring>Seaspring</link>", codex.SearchResultsText.text);
		Assert.DoesNotContain("Caelum", codex.SearchResultsText.text);

		// A click on the topic's link reads the entry: its whole text and a link for each date it was written on.
		Assert.True(GameHost.ClickLink("Seaspring"));
		Assert.Equal("Seaspring", codex.TopicText.text);
		Assert.Contains("The city of Seaspring is located in " + RealmSimManager.Instance.CitiesDictionary["Seaspring"].kingdom.Name, codex.EntryText.text);
		Assert.EndsWith("A fire swept the docks.", codex.EntryText.text);
		Assert.Contains("<link=" + founded + ">" + founded + "</link>", codex.EntryYearText.text);
		Assert.EndsWith("<link=" + fire + ">" + fire + "</link>\n", codex.EntryYearText.text);
		// A click on a date's link reads the text of that date.
		Assert.True(GameHost.ClickLink(fire));
		Assert.Equal("A fire swept the docks.", codex.EntryText.text);

		codex.OnClose();
		PlayerLoop.RunFrame();
		Assert.Null(Object.FindObjectOfType<CodexManager>());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// ---- developer console (typed lines through the game's command repository, as the host's "console" line) ----

	[Fact]
	public void Console_IsRefusedUnlessAllowedAndItsInputShowsOnlyThen()
	{
		Loader.Bundles.Clear();
		StateManager.Instance.InitializeState();
		GameHost.Boot(false);
		Assert.False(Object.FindObjectOfType<ConsoleInitializer>().transform.Find("Input").gameObject.activeSelf);
		Assert.Null(GameHost.Console("combatEnabled 1"));

		GameHost.Boot(true);
		Assert.True(Object.FindObjectOfType<ConsoleInitializer>().transform.Find("Input").gameObject.activeSelf);
		Assert.Equal("Combat is now enabled", GameHost.Console("combatEnabled 1"));
		Assert.True(ConsoleInitializer.mDemoBuild);
	}

	[Fact]
	public void Console_GuildCommandsRecruitPromoteAndSendTheCouncil()
	{
		BootToMap(true);
		IList<BaseClass> roster = GuildManager.Instance.GetRoster();
		int members = roster.Count;

		Assert.Equal("added 2 party member(s)", GameHost.Console("addPlayer 2"));
		Assert.Equal("added a Valkyrie to the guild", GameHost.Console("addPlayer Valkyrie"));
		Assert.Equal("unable to parse args", GameHost.Console("addPlayer ranger"));
		Assert.Equal(members + 3, roster.Count);
		Assert.IsType<Valkyrie>(roster.Last());
		Assert.All(roster, m => Assert.NotEqual(string.Empty, m.CharacterInfo.FirstName));

		CharacterRankEnum rank = roster[0].Rank.Rank;
		string answer = GameHost.Console("advanceRank 0");
		Assert.Equal(roster[0].CharacterInfo.FirstLastName + "'s guild rank has advanced to " + roster[0].Rank.RankLabel, answer);
		Assert.True(roster[0].Rank.Rank > rank);
		Assert.Equal(string.Join(" ", roster[0].CharacterInfo.BackstoryElements.Select(b => b.Text)) + " ", GameHost.Console("PrintBackstory"));

		// The council's officers are needed for their commands.
		Assert.Equal("a Battlemaster is required to do this\n", GameHost.Console("BattlemasterTeachTrait 1 Personality"));
		Assert.Equal("error : requires emissary\n", GameHost.Console("SendEmissaryToCity Seaspring"));
		GuildManager.Instance.ReplaceBattlemaster(GuildCouncil.CreatePotentialBattlemaster(null, 4));
		GuildManager.Instance.ReplaceEmissary(GuildCouncil.CreatePotentialEmissary(null, 5));
		GuildCouncil council = GuildManager.Instance.GuildCouncil;

		Assert.Equal(roster[1].CharacterInfo.FirstLastName + " is set to learn a Personality trait\n", GameHost.Console("BattlemasterTeachTrait 1 Personality"));
		Assert.Equal(CharacterTraitCategory.Personality, council.Battlemaster.CharactersLearningTraits.Single(t => t.Character == roster[1]).Trait);
		Assert.Equal("couldn't parse trait category\n", GameHost.Console("BattlemasterTeachTrait 2 Cowardice"));

		Assert.Equal("sent emissary to Seaspring", GameHost.Console("SendEmissaryToCity Seaspring"));
		Assert.Same(RealmSimManager.Instance.CitiesDictionary["Seaspring"], council.Emissary.CityWorkingWith);
		Assert.Equal("error : couldn't find details for that city\n", GameHost.Console("SendEmissaryToCity Atlantis"));
		SimRulingHouse house = RealmSimManager.Instance.CitiesDictionary["Haestenhold"].Ruler;
		Assert.Equal("sent emissary to " + house.HouseName, GameHost.Console("SendEmissaryToHouse " + house.HouseName));
		Assert.Same(house, council.Emissary.HouseWorkingWith);
		Assert.Equal("error : couldn't find details for that House\n", GameHost.Console("SendEmissaryToHouse Nobody"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void Console_WorldCommandsPostNewsOpenTheOwnershipEditorAndSwitchMusicAndUi()
	{
		BootToMap(true);
		int day = WorldInfo.Instance.CurrentDaySinceStartOfTime;
		GameHost.Console("PostWorldEvent Dragons");
		GameHost.Console("PostWorldEvent");
		List<NotificationEvent> news = NotificationManager.Instance.Notifications.Skip(NotificationManager.Instance.Notifications.Count - 2).ToList();
		Assert.Equal("Dragons", news[0].Text);
		Assert.StartsWith("Some test event", news[1].Text);
		Assert.All(news, n => { Assert.Equal(NotificationType.WorldEvent, n.Type); Assert.Equal(day, n.Day); });

		Transform canvas = GameObject.Find("Canvas").transform;
		int panels = canvas.childCount;
		GameHost.Console("modifyHouseOwnerships");
		Assert.Equal(panels + 1, canvas.childCount);

		// The panels after the first move off screen and back.
		Vector3 second = canvas.GetChild(1).position, first = canvas.GetChild(0).position;
		GameHost.Console("showUI 0");
		Assert.Equal(second - new Vector3(10000, 0), canvas.GetChild(1).position);
		Assert.Equal(first, canvas.GetChild(0).position);
		GameHost.Console("showUI 1");
		Assert.Equal(second, canvas.GetChild(1).position);

		GameHost.Console("musicEnabled 0");
		Assert.False(ConsoleInitializer.mMusicEnabled);
		Assert.Equal(0f, FModSounds.Instance.MusicVolume);
		GameHost.Console("musicEnabled 1");
		Assert.True(ConsoleInitializer.mMusicEnabled);

		Assert.Equal("starting dialogue sequence if one exists by that name", GameHost.Console("testDialogue Greeting"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void Console_PartyAndCombatCommandsChangeTheFightUnderWay()
	{
		BootToDungeon();
		// The party walks onto the tutorial floor's battle tile.
		DungeonJobTests.ClickTile(2, 1);
		PlayerLoop.RunFrames(200);
		DungeonJobTests.ClickTile(3, 1);
		PlayerLoop.RunFrames(400);
		Assert.True(CombatEngineTIO.Instance.IsCombatActive);
		IList<BaseClass> party = PartyManager.Instance.GetCurrentParty();

		Assert.Equal(party[0].CharacterInfo.FirstLastName + " HP set to 7\n", GameHost.Console("setPartyHp 0 7"));
		Assert.Equal(7, party[0].GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue);
		Assert.Equal(party[1].CharacterInfo.FirstLastName + " FOCUS set to 3\n", GameHost.Console("setPartyFocus 1 3"));
		Assert.Equal(3, party[1].GetSubStat(CharacterEnums.CharacterSubStats.FOCUS).BaseValue);
		Assert.Equal("error\n", GameHost.Console("setPartyHp x 7"));
		// The poison reaches the member's list only through its HP overlay, which nothing in src spawns yet.
		Assert.Equal("successfully added debuff", GameHost.Console("addPartyDebuff 2"));

		BaseClass leader = PartyManager.Instance.GetLeader();
		int injuries = leader.GetInjuries(false).Count;
		Assert.Equal("Injury applied\n", GameHost.Console("applyInjury"));
		Assert.Equal(injuries + 1, leader.GetInjuries(false).Count);

		// Another enemy joins the fight and the turn order is forced.
		int enemies = CombatEngineTIO.Instance.GetEnemies().Count;
		GameHost.Console("addEnemy Skeleton");
		Assert.Equal(enemies + 1, CombatEngineTIO.Instance.GetEnemies().Count);
		Assert.IsType<SkeletonEnemy>(CombatEngineTIO.Instance.GetEnemies().Last());
		Assert.Contains(CombatEngineTIO.Instance.GetTurnOrder(), e => e.character == CombatEngineTIO.Instance.GetEnemies().Last());
		// The named fighter (by class) takes the turn after the current one.
		List<CombatEngineTIO.TurnOrderEntry> order = CombatEngineTIO.Instance.GetTurnOrder();
		int now = order.FindIndex(e => e.character == CombatEngineTIO.Instance.GetCurrentCharactersTurn());
		string forced = order.Last().character.ClassName;
		Assert.Equal("new combat turn order set", GameHost.Console("setTurnOrder " + forced));
		Assert.Equal(forced, CombatEngineTIO.Instance.GetTurnOrder()[now + 1].character.ClassName);
		Assert.Equal(order.Count, CombatEngineTIO.Instance.GetTurnOrder().Count);
		string report = GameHost.Console("debugCombat");
		Assert.StartsWith("Current Combat State : " + CombatEngineTIO.Instance.CurrentCombatState, report);
		Assert.Contains(CombatEngineTIO.Instance.GetTurnOrder().Count - 1 + " " + CombatEngineTIO.Instance.GetTurnOrder().Last().character.CharacterInfo.FirstLastName, report);

		// The fight's switches.
		GameHost.Console("ManualEnemyAi true");
		Assert.True(NaiveAiPlayer.DEBUG_PICK_ACTION_ON);
		GameHost.Console("ManualEnemyAi 0");
		Assert.False(NaiveAiPlayer.DEBUG_PICK_ACTION_ON);
		GameHost.Console("cameraPanEnabled 1");
		Assert.True(CameraAnimManager.FOLLOW_ENABLE);
		GameHost.Console("cameraPanEnabled 0");
		Assert.False(CameraAnimManager.FOLLOW_ENABLE);
		GameHost.Console("enableInjuries true");
		Assert.False(ConsoleInitializer.InjuriesEnabled);
		GameHost.Console("enableInjuries 1");
		Assert.True(ConsoleInitializer.InjuriesEnabled);
		GameHost.Console("cameraPanFocusEnabled 0");
		GameHost.Console("cameraPanFocusJustOnEnemy 1");
		GameHost.Console("allowPlayerKnockdowns 0");
		Assert.False(ConsoleInitializer.CameraPanFocusEnabled);
		Assert.True(ConsoleInitializer.CameraPanFocusJustOnEnemy);
		Assert.False(ConsoleInitializer.AllowPlayerKnockdowns);
		GameHost.Console("additionalViolentDeathChance 0.25");
		Assert.Equal(0.25f, ConsoleInitializer.AdditionalViolentDeathChanceVar);
		GameHost.Console("cameraPanFocusEnabled 1");
		GameHost.Console("cameraPanFocusJustOnEnemy 0");
		GameHost.Console("allowPlayerKnockdowns 1");
		GameHost.Console("additionalViolentDeathChance 0");
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void Console_DungeonCommandsMakeANewFloorAndChangeItsTileset()
	{
		BootToDungeon();
		TileObject[,] oldFloor = TioDungeons.Instance.TileGrid;

		Assert.Equal("generating new dungeon floor....\nentering new dungeon floor", GameHost.Console("newDun"));
		PlayerLoop.RunFrames(120);
		// A freshly generated floor whose map tiles replace the old floor's, the party standing on its first tile.
		Assert.NotSame(oldFloor, TioDungeons.Instance.TileGrid);
		Assert.Equal(1, TioDungeons.Instance.CurrentFloor);
		Assert.Equal(TioDungeons.Instance.OccupiedTiles, Object.FindObjectsOfType<TioDungeonTile>().Select(t => t.TileObject).OrderBy(t => TioDungeons.Instance.OccupiedTiles.IndexOf(t)));
		Assert.Contains(TioDungeons.Instance.MapManager.CurrentTile.TileObject, TioDungeons.Instance.OccupiedTiles);

		GameHost.Console("changeTileset CAVE");
		Assert.Equal(TileSetType.CAVE, TioDungeons.Instance.GetTileType());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// ---- debug entry points ----

	[Fact]
	public void Debug_CalendarAndRealmLogButtonsAndMapToggles()
	{
		BootToMap();
		// The map's debug panel, which the realm hides at its start, shown.
		RealmSimManager realm = RealmSimManager.Instance;
		Assert.False(realm.LogTextObject.activeSelf);
		realm.LogTextObject.SetActive(true);

		// The calendar's debug buttons: a day on, and back to the first day of 1200.
		int day = WorldInfo.Instance.CurrentDaySinceStartOfTime;
		Assert.True(GameHost.Click("Advance Day"));
		Assert.Equal(day + 1, WorldInfo.Instance.CurrentDaySinceStartOfTime);
		Assert.True(GameHost.Click("Reset Year"));
		Assert.Equal(1200 * WorldInfo.DAYS_IN_YEAR, WorldInfo.Instance.CurrentDaySinceStartOfTime);

		// The realm's debug log: cleared, then one line per city, newest on top.
		Assert.True(GameHost.Click("Clear Log"));
		Assert.Equal("", realm.LogText.text);
		Assert.True(GameHost.Click("Print City Details"));
		string[] lines = realm.LogText.text.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
		Assert.Equal(realm.GetCities().Count, lines.Length);
		Assert.StartsWith("Stenholm (", lines[0]);
		CityDetails capital = realm.GetCities().Last(c => c.kingdom.Capital == c);
		Assert.Contains(lines, l => l.StartsWith(capital.CityName + "[C] (" + capital.kingdom.Name + ") " + capital.Ruler.HouseName + "[L:None] : $ = "));

		// The panel's toggles for battle and faction lines, each clicked off and on again.
		UnityEngine.UI.Toggle battle = realm.LogTextObject.transform.Find("BattleLines").GetComponent<UnityEngine.UI.Toggle>();
		UnityEngine.UI.Toggle faction = realm.LogTextObject.transform.Find("FactionLines").GetComponent<UnityEngine.UI.Toggle>();
		for (int i = 0; i < 2; i++)
		{
			Assert.True(GameHost.Click(battle.gameObject));
			Assert.True(GameHost.Click(faction.gameObject));
			Assert.Equal(battle.isOn, RealmSimManager.DEBUG_DRAW_BATTLE_LINES);
			Assert.Equal(faction.isOn, RealmSimManager.DEBUG_DRAW_FACTION_LINES);
		}
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// ---- helpers ----

	// The world map after the (hidden) skip-prologue start: guild of five, no party.
	static Loader BootToMap(bool allowConsole = false)
	{
		Loader.Bundles.Clear();
		StateManager.Instance.InitializeState();
		Loader loader = GameHost.Boot(allowConsole);
		Assert.True(PlayerLoop.RunUntil(() => Field<bool>(loader, "IsFinishedLoading"), 600));
		loader.SkipPrologueButton();
		Assert.True(PlayerLoop.RunUntil(MapReady, 3000));
		return loader;
	}

	// A new game as the player starts it (Enter), on the first dungeon floor, with the developer console allowed.
	static void BootToDungeon()
	{
		WiringJobTests.NewGame();
	}

	static bool MapReady()
	{
		WorldMap map = Object.FindObjectOfType<WorldMap>();
		return map != null && map.IsLoaded && GuildManager.Instance.GetRoster().Count > 0 && DynamicDataManager.Instance.FinishedLoading
			&& RealmSimManager.Instance.GetCities().Count > 0;
	}

	static string Text(TextWithTooltip text)
	{
		return Field<TMPro.TextMeshProUGUI>(text, "Text").text;
	}

	static T Field<T>(object owner, string name)
	{
		for (System.Type t = owner.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly | BindingFlags.Static);
			if (f != null) return (T)f.GetValue(owner);
		}
		throw new System.MissingFieldException(owner.GetType().Name + "." + name);
	}
}
