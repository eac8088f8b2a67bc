using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Battles as a player meets them (C): a new game, the map's tiles (2,1) and (3,1), the battle tile's two Skeletons on the
/// sewer stage, fought with the skill bar and the grid to their end.
/// </summary>
public class BattleJobTests
{
	/// <summary>A new game booted to the first dungeon floor.</summary>
	static void ToDungeon()
	{
		// The dungeon, its fights and their rolls are drawn at random: the seed of a fresh start plays the same game each time.
		Random.InitState(0);
		WiringJobTests.NewGame();
	}

	/// <summary>A new game walked to the battle tile; the fight waits in deployment.</summary>
	static CombatEngineTIO ToBattleTile()
	{
		ToDungeon();
		Assert.True(GameHost.Click("MapGrid/MapTileNormal(Clone)#1"));
		PlayerLoop.RunFrames(300);
		Assert.True(GameHost.Click("MapGrid/MapTileNormal(Clone)#2"));
		return InDeployment();
	}

	/// <summary>The fight that is starting, once it waits in deployment.</summary>
	internal static CombatEngineTIO InDeployment()
	{
		CombatEngineTIO engine = CombatEngineTIO.Instance;
		Assert.True(PlayerLoop.RunUntil(() => engine.CellGrid.CellGridState is CellGridStateDeploymentPhase, 600));
		PlayerLoop.RunFrames(2);
		return engine;
	}

	/// <summary>The start key (E) ends deployment; the run goes on to the first hero ready for orders.</summary>
	internal static void StartAndWaitForHero(CombatEngineTIO engine)
	{
		Input.PressKey(KeyCode.E);
		WaitForHero(engine);
	}

	static void WaitForHero(CombatEngineTIO engine)
	{
		Assert.True(PlayerLoop.RunUntil(() => !engine.IsCombatActive || engine.IsCurrentTurnAlly && engine.CurrentCombatState == CombatState.CHOOSE_ACTION, 3000));
		PlayerLoop.RunFrames(5);
	}

	static bool Click(string path)
	{
		bool clicked = GameHost.Click(path);
		PlayerLoop.RunFrames(1);
		return clicked;
	}

	static int Hp(BaseClass c)
	{
		return c.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP);
	}

	[Fact]
	public void B1_TheBattleTileIsFoughtToVictoryWithTheSkillBarAndTheLootKeyBringsTheMapBack()
	{
		CombatEngineTIO engine = ToBattleTile();
		var heroes = PartyManager.Instance.GetCurrentAliveParty().ToList();
		var skeletons = engine.GetEnemies().ToList();
		Assert.Equal(new[] { "Skeleton", "Skeleton" }, skeletons.Select(s => s.ClassName).ToArray());
		// The whole party stands in the deployment band; the stage's barrel and mud lie on the grid.
		Assert.All(heroes, h => Assert.InRange(h.StageObject.Cell.transform.position.x, CellGrid.FarLeftX + CellGrid.WIDTH_OF_CELL * 3 + 1, CellGrid.FarLeftX + CellGrid.WIDTH_OF_CELL * 8 - 1));
		Assert.NotNull(((MyHexagon)Object.FindObjectOfType<CombatGridObstacle>().GetHex()).Obstacle);
		Assert.True(Object.FindObjectOfType<MudTile>().OurCell.ValidHexInCombat);
		// The stage's obstacle generator set its pillar on the cell under it, which no one takes; its pickup lies on a cell.
		Transform pillar = Object.FindObjectOfType<CustomObstacleGenerator>().ObstaclesParent.GetChild(0);
		Cell pillarCell = engine.CellGrid.GetClosestCellToPosition(pillar.position);
		Assert.True(pillarCell.IsTaken && pillarCell.transform.position.x == pillar.position.x);
		Assert.DoesNotContain(engine.GetCharacters(), c => c.StageObject.Cell == pillarCell);
		// The pickup lies on a cell no fighter starts on.
		Cell pickupCell = Object.FindObjectOfType<CombatGridCollectable>().GetHex();
		Assert.NotNull(pickupCell);
		Assert.DoesNotContain(engine.GetCharacters(), c => c.StageObject.Cell == pickupCell);
		int heroesHp = heroes.Sum(Hp);
		StartAndWaitForHero(engine);

		// Each hero hits a Skeleton next to it with its first skill (the Pyrolancer's Fire Lance a magic hit), or walks
		// toward the nearest one and guards.
		while (engine.IsCombatActive && engine.NumRounds < 15)
		{
			Unit unit = engine.GetCurrentCharactersTurn().StageObject.CharacterUnit;
			System.Func<Cell, Cell> skeletonBeside = c => c.GetNeighbours().FirstOrDefault(n => engine.CellGrid.GetUnitOfCell(n) != null && !engine.CellGrid.GetUnitOfCell(n).CharacterClass.IsGoodGuy);
			if (skeletonBeside(unit.Cell) == null && unit.CanStillMove)
			{
				var free = unit.GetAvailableDestinations(engine.CellGrid.Cells, 2).Where(c => !c.IsTaken).ToList();
				Cell to = free.FirstOrDefault(c => skeletonBeside(c) != null)
					?? free.OrderBy(c => engine.GetEnemies().Min(e => c.GetDistance(e.StageObject.Cell))).FirstOrDefault();
				if (to != null && Click(GameHost.PathOf(to.transform))) PlayerLoop.RunUntil(() => !unit.isMoving && unit.Cell == to, 300);
				PlayerLoop.RunFrames(5);
			}
			Cell target = skeletonBeside(unit.Cell);
			Assert.True(Click("Canvas/CombatUI/Skillbar/Ability" + (target != null ? 0 : 12)));
			if (target != null) Assert.True(Click(GameHost.PathOf(target.transform)));
			WaitForHero(engine);
		}
		Assert.All(skeletons, s => Assert.False(s.IsAlive));
		Assert.True(heroes.Sum(Hp) < heroesHp);
		Assert.NotNull(Object.FindObjectOfType<MagicHitEffect>());
		Assert.DoesNotContain(GameHost.ScreenTexts(), t => t.StartsWith("Canvas/TurnOrder/"));
		Assert.Contains("Canvas/UiBlockerPrefab(Clone)/PostCombatUI(Clone)/VictoryText: Victory", GameHost.ScreenTexts());

		// Loot All (E) takes the rewards and closes the screen; the tile view and the map are back.
		Input.PressKey(KeyCode.E);
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<PostCombatUI>() == null && StateManager.Instance.CurrentGameState == GameState.DungeonTileView, 600));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void B2_APartyBeatenToTheLastHeroEndsTheExpeditionWithItsSummary()
	{
		CombatEngineTIO engine = ToBattleTile();
		StartAndWaitForHero(engine);
		GameHost.Console("allowPlayerKnockdowns 0");
		foreach (BaseClass hero in PartyManager.Instance.GetCurrentAliveParty().ToList())
			hero.TakeDamage(engine.GetEnemies()[0].GetSkills()[0], DamageType.SLASHING, 5000f, engine.GetEnemies()[0], false);
		GameHost.Console("allowPlayerKnockdowns 1");
		// The fallen hero's turn ends (Guard); no one is left standing.
		Assert.True(Click("Canvas/CombatUI/Skillbar/Ability12"));
		Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<ExpeditionSummary>() != null, 300));
		Assert.False(engine.IsCombatActive);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void B3_FleeingBehindTheDemoGateTakesThePartyBackToTheTile()
	{
		CombatEngineTIO engine = ToBattleTile();
		StartAndWaitForHero(engine);

		engine.FleeFromCombat();
		Assert.False(engine.IsCombatActive);
		Assert.Null(Object.FindObjectOfType<PostCombatUI>());
		Assert.DoesNotContain(GameHost.ScreenTexts(), t => t.StartsWith("Canvas/TurnOrder/"));
		Assert.True(PlayerLoop.RunUntil(() => StateManager.Instance.CurrentGameState == GameState.DungeonTileView && !engine.CellGrid.gameObject.activeSelf, 600));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void B4_RoundSpiritShowsOnThePanelsAndUndoMovementLeavesTheHeroChoosingItsActionAgain()
	{
		CombatEngineTIO engine = ToBattleTile();
		var heroes = PartyManager.Instance.GetCurrentAliveParty().ToList();
		heroes.ForEach(h => h.ModifySpirit(-50));
		StartAndWaitForHero(engine);
		// The spirit that the first round gives shows on every hero's panel.
		Assert.All(heroes, h => Assert.Equal(h.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPIRIT).ToString(), engine.GetPlayerStatsUI(h).SpiritText.text));
		Unit unit = engine.GetCurrentCharactersTurn().StageObject.CharacterUnit;
		Cell start = unit.Cell;
		Assert.True(Click(GameHost.PathOf(start.GetCelInDirection(HexDirection.RIGHT).transform)));
		Assert.True(PlayerLoop.RunUntil(() => unit.Cell != start && !unit.isMoving, 600));

		Assert.True(Click("Canvas/CombatUI/Skillbar/Ability8"));
		PlayerLoop.RunFrames(5);
		Assert.Same(start, unit.Cell);
		Assert.Equal(CombatState.CHOOSE_ACTION, engine.CurrentCombatState);
		Assert.Null(engine.QueuedAbility);
		Assert.IsType<CellGridStateUnitSelected>(engine.CellGrid.CellGridState);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void B5_ManualEnemyAiLetsThePlayerPickTheSkeletonsSkillFromAPopup()
	{
		CombatEngineTIO engine = ToBattleTile();
		Assert.Equal("\n", GameHost.Console("ManualEnemyAi 1"));
		StartAndWaitForHero(engine);
		try
		{
			// The heroes guard until the first Skeleton's turn: its skills are offered.
			while (engine.IsCurrentTurnAlly)
			{
				Assert.True(Click("Canvas/CombatUI/Skillbar/Ability12"));
				Assert.True(PlayerLoop.RunUntil(() => !engine.IsCurrentTurnAlly || engine.CurrentCombatState == CombatState.CHOOSE_ACTION, 600));
				PlayerLoop.RunFrames(5);
			}
			BaseClass skeleton = engine.GetCurrentCharactersTurn();
			Assert.True(PlayerLoop.RunUntil(() => GameHost.ScreenTexts().Contains("Canvas/Popup(Clone)/mHeader: Skeleton"), 300));
			// Rusty Blade: the Skeleton, too far to strike, closes in.
			Assert.True(Click("Rusty Blade"));
			Assert.True(PlayerLoop.RunUntil(() => engine.GetCurrentCharactersTurn() != skeleton, 1200));
			Assert.Contains(skeleton, engine.MovedThisRound);
		}
		finally
		{
			NaiveAiPlayer.DEBUG_PICK_ACTION_ON = false;
		}
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void B6_RightClickWithEOnAHeroGivesItSpiritAndThePanelShowsIt()
	{
		CombatEngineTIO engine = ToBattleTile();
		StartAndWaitForHero(engine);
		BaseClass hero = engine.GetCurrentCharactersTurn();
		hero.ModifySpirit(-50);
		engine.UpdatePlayerStatsUI(hero);
		int spirit = hero.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPIRIT);

		// The pointer rests on the hero's cell; the right button goes down with E held.
		Assert.True(GameHost.Click(GameHost.PathOf(hero.StageObject.Cell.transform), false));
		Input.PressKey(KeyCode.Mouse1);
		Input.PressKey(KeyCode.E);
		PlayerLoop.RunFrames(2);
		Assert.True(hero.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPIRIT) > spirit);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void B7_TheCombatTutorialsAmbushStartsTheFightWithoutDeploymentAndShowsItsFirstStep()
	{
		ToDungeon();
		ForgetTooltips();
		// The tile beyond the loose brick (3,2) plays the ambush.
		Assert.True(Click("MapGrid/MapTileNormal(Clone)#1"));
		PlayerLoop.RunFrames(300);
		Assert.True(Click("MapGrid/MapTileNormal(Clone)#5"));
		PlayerLoop.RunFrames(300);
		Input.PressKey(KeyCode.Alpha1);
		PlayerLoop.RunFrames(200);
		Assert.True(Click("MapGrid/MapTileNormal(Clone)#6"));
		Assert.True(PlayerLoop.RunUntil(() => GameHost.ScreenTexts().Any(t => t.EndsWith("mText: <color=#E0DBCA>To arms!</color>")), 600));
		PlayerLoop.RunFrames(60);
		Input.PressKey(KeyCode.Alpha1);
		// A Dreadknight falls on the party; on the first hero's turn the tile's scripted step points it to a cell.
		CombatEngineTIO engine = CombatEngineTIO.Instance;
		Assert.True(PlayerLoop.RunUntil(() => GameHost.ScreenTexts().Contains("Canvas/Popup(Clone)/mText: Click a highlighted hex to move there."), 1200));
		Assert.True(engine.IsCombatActive && engine.NumRounds == 1 && engine.IsForcedTutorialActive);
		Assert.Equal("Dreadknight", engine.GetEnemies()[0].ClassName);
		Assert.Null(Object.FindObjectOfType<DeploymentPhaseUI>());
		Assert.Empty(PlayerLoop.Exceptions);
		ForgetTooltips();
	}

	[Fact]
	public void B8_WithCombatOffTheBattleTilesStageGivesWayToTheMapAndThePartyWalksOn()
	{
		ToDungeon();
		GameHost.Console("combatEnabled 0");
		DungeonMapManager map = TioDungeons.Instance.MapManager;
		Assert.True(Click("MapGrid/MapTileNormal(Clone)#1"));
		PlayerLoop.RunFrames(300);
		Assert.True(Click("MapGrid/MapTileNormal(Clone)#2"));
		Assert.True(PlayerLoop.RunUntil(() => !map.ShowingMap, 300));
		// The stage comes up without a fight, then the map comes back and the next tile can be walked to.
		Assert.True(PlayerLoop.RunUntil(() => map.ShowingMap && map.IsReadyToMove, 900));
		Assert.Empty(Object.FindObjectsOfType<BaseEnemyStageObject>());
		Assert.True(Click("MapGrid/MapTileNormal(Clone)#3"));
		Assert.True(PlayerLoop.RunUntil(() => map.CurrentTile.TileObject.x == 4, 600));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void B9_ManualEnemyAiOffersTheSoulConjurerRaiseTheDeadOnlyOnceItHoldsAFragment()
	{
		CombatEngineTIO engine = ToBattleTile();
		GameHost.Console("ManualEnemyAi 1");
		GameHost.Console("addEnemy SoulConjurer");
		SoulConjurerEnemy conjurer = (SoulConjurerEnemy)engine.GetEnemies().Last();
		StartAndWaitForHero(engine);
		try
		{
			string[] choices;
			while ((choices = ChoicesOf(engine, "SoulConjurer")).Length > 0 && conjurer.NumFragments == 0 && engine.NumRounds < 8)
			{
				Assert.Equal(new[] { "Soul Reave" }, choices);
				Assert.True(Click("Soul Reave"));
				Assert.True(PlayerLoop.RunUntil(() => engine.GetCurrentCharactersTurn() != conjurer, 600));
			}
			Assert.Equal(new[] { "Raise the Dead", "Soul Reave" }, choices);
			Assert.True(Click("Raise the Dead"));
			Assert.True(PlayerLoop.RunUntil(() => engine.GetCurrentCharactersTurn() != conjurer, 600));
			Assert.Equal(4, engine.GetEnemies().Count);
		}
		finally
		{
			NaiveAiPlayer.DEBUG_PICK_ACTION_ON = false;
		}
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// Heroes guard and other enemies take the first skill offered until the popup is the named enemy's: the skills it offers.
	static string[] ChoicesOf(CombatEngineTIO engine, string enemy)
	{
		const string header = "Canvas/Popup(Clone)/mHeader: ", choice = "Canvas/Popup(Clone)/mChoicesRect/PopupButton(Clone)/Text: ";
		for (int i = 0; i < 40; i++)
		{
			Assert.True(PlayerLoop.RunUntil(() => engine.IsCurrentTurnAlly && engine.CurrentCombatState == CombatState.CHOOSE_ACTION || GameHost.ScreenTexts().Any(t => t.StartsWith(header)), 1200));
			PlayerLoop.RunFrames(5);
			var texts = GameHost.ScreenTexts();
			string[] choices = texts.Where(t => t.StartsWith(choice)).Select(t => t.Substring(choice.Length)).ToArray();
			if (texts.Contains(header + enemy)) return choices;
			Assert.True(Click(choices.Length > 0 ? choices[0] : "Canvas/CombatUI/Skillbar/Ability12"));
			PlayerLoop.RunFrames(5);
		}
		return new string[0];
	}

	[Fact]
	public void B10_TheScreensGridLineNamesOnlyTheLivingFighters()
	{
		CombatEngineTIO engine = ToBattleTile();
		StartAndWaitForHero(engine);
		BaseClass guardian = PartyManager.Instance.GetCurrentAliveParty().First(h => h.ClassName == "Guardian");
		GameHost.Console("allowPlayerKnockdowns 0");
		guardian.TakeDamage(engine.GetEnemies()[0].GetSkills()[0], DamageType.SLASHING, 5000f, engine.GetEnemies()[0], false);
		GameHost.Console("allowPlayerKnockdowns 1");
		PlayerLoop.RunFrames(60);
		string grid = GameHost.Status().Single(l => l.StartsWith("grid: "));
		Assert.DoesNotContain("Guardian", grid);
		Assert.Contains("Pugilist Cell_", grid);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void B11_ASkeletonBruteRaisedIntoTheFightStandsOnTheGrid()
	{
		CombatEngineTIO engine = ToBattleTile();
		GameHost.Console("addEnemy SkeletonBrute");
		Assert.Equal("SkeletonBrute", engine.GetEnemies().Last().ClassName);
		Assert.True(engine.GetEnemies().Last().StageObject.Cell.IsTaken);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void B12_TheVaultsBossFightDeploysThePartyInItsBandAndEveryEnemyTurnEnds()
	{
		DataJobTests.IntoTheVault();
		DataJobTests.PastTheTrapToTheChest();
		DataJobTests.ThroughTheShrine();
		DataJobTests.Walk(6, 1);
		Assert.True(QuestJobTests.Shows("You should not have come down here."));
		Input.PressKey(KeyCode.Alpha1);
		CombatEngineTIO engine = InDeployment();
		// Every hero stands in the deployment band; the Pyrolancer is picked up and put down two cells further in.
		var heroes = PartyManager.Instance.GetCurrentAliveParty().ToList();
		Assert.All(heroes, h => Assert.InRange(h.StageObject.Cell.transform.position.x, CellGrid.FarLeftX + CellGrid.WIDTH_OF_CELL * 3 + 1, CellGrid.FarLeftX + CellGrid.WIDTH_OF_CELL * 8 - 1));
		BaseClass pyrolancer = heroes.First(h => h.ClassName == "Pyrolancer");
		Cell to = pyrolancer.StageObject.Cell.GetCelInDirection(HexDirection.RIGHT).GetCelInDirection(HexDirection.RIGHT);
		Assert.True(Click(GameHost.PathOf(pyrolancer.StageObject.Cell.transform)));
		Assert.True(Click(GameHost.PathOf(to.transform)));
		Assert.Same(to, pyrolancer.StageObject.Cell);
		// The heroes guard for two rounds: the Death Lord's and the Soul Conjurer's turns each end.
		StartAndWaitForHero(engine);
		while (engine.NumRounds < 3)
		{
			Assert.True(Click("Canvas/CombatUI/Skillbar/Ability12"));
			WaitForHero(engine);
		}
		Assert.True(engine.IsCombatActive);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// Each tooltip shows once a run: a new process's game has seen none, whatever test ran before.
	internal static void ForgetTooltips()
	{
		((System.Collections.Generic.HashSet<TutorialToolTipType>)typeof(TutorialTooltip).GetField("ShownTooltips", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
			.GetValue(null)).Clear();
	}
}
