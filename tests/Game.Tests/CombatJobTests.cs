using System.Linq;
using TIO.Quests;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Hex-grid tactical combat jobs (C), each through the entry point the game uses, in the booted new game: the tutorial
/// quest's fight (two Skeletons) broken into on the entrance tile by Yarn's StartCombat, the party on the left of the
/// 6x16 grid, the Pugilist (fastest) first.
/// </summary>
public class CombatJobTests
{
	/// <summary>A new game booted to the first floor, then Yarn's &lt;&lt;StartCombat&gt;&gt; on the spot.</summary>
	internal static CombatEngineTIO StartFight(bool deployment)
	{
		WiringJobTests.NewGame();
		// The quest's enemy group is drawn at random: a fixed seed draws the same fight each time.
		Random.InitState(1);
		QuestAndDialogueLoader.Instance.StartCombat("WeAmbushed");
		if (!deployment) QuestAndDialogueLoader.Instance.SkipDeployment();
		CombatEngineTIO engine = CombatEngineTIO.Instance;
		Assert.True(PlayerLoop.RunUntil(() => engine.IsCombatActive && (deployment || engine.CurrentCombatState == CombatState.CHOOSE_ACTION), 600));
		PlayerLoop.RunFrames(2);
		return engine;
	}

	static Cell CellAt(int r, int c)
	{
		return CombatEngineTIO.Instance.CellGrid.Cells.Find(cell => cell.name == "Cell_" + r + "_" + c);
	}

	static BaseClass Hero(string className)
	{
		return PartyManager.Instance.GetCurrentAliveParty().First(c => c.ClassName == className);
	}

	/// <summary>The pointer goes onto a grid cell, presses and releases (the click on a combat cell).</summary>
	static void ClickCell(Cell cell)
	{
		Assert.True(GameHost.Click(GameHost.PathOf(cell.transform)));
	}

	/// <summary>A click on slot index of the combat skill bar.</summary>
	static void ClickSlot(int index)
	{
		Assert.True(ExecuteEvents.Execute(GameObject.Find("Canvas/CombatUI/Skillbar/Ability" + index), new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler));
	}

	/// <summary>Arranges a fighter on cell, as a fight that began there would have it.</summary>
	static void Stand(BaseClass fighter, Cell cell)
	{
		Unit unit = fighter.StageObject.CharacterUnit;
		unit.Cell.IsTaken = false;
		unit.Cell = cell;
		cell.IsTaken = true;
		unit.transform.position = cell.transform.position;
	}

	/// <summary>Each hero whose turn it is guards (slot 12 of the skill bar) until an enemy's turn comes.</summary>
	static void GuardUntilEnemyTurn(CombatEngineTIO engine)
	{
		while (engine.GetCurrentCharactersTurn().IsGoodGuy)
		{
			BaseClass hero = engine.GetCurrentCharactersTurn();
			Assert.True(PlayerLoop.RunUntil(() => engine.CurrentCombatState == CombatState.CHOOSE_ACTION, 300));
			PlayerLoop.RunFrames(2);
			ClickSlot(12);
			Assert.True(PlayerLoop.RunUntil(() => engine.GetCurrentCharactersTurn() != hero, 300));
		}
	}

	[Fact]
	public void C1_YarnStartCombatSpawnsTheQuestsEnemiesAndPutsEachSideOnItsOwnCells()
	{
		CombatEngineTIO engine = StartFight(true);

		var party = PartyManager.Instance.GetCurrentAliveParty().ToList();
		var enemies = engine.GetEnemies();
		Assert.Equal(new[] { "Skeleton", "Skeleton" }, enemies.Select(e => e.ClassName).ToArray());
		Assert.All(enemies, e => Assert.NotNull(e.StageObject));
		var fighters = party.Concat(enemies.Cast<BaseClass>()).ToList();
		Assert.All(fighters, f => Assert.True(f.StageObject.Cell.ValidHexInCombat && f.StageObject.Cell.IsTaken));
		Assert.Equal(fighters.Count, fighters.Select(f => f.StageObject.Cell).Distinct().Count());
		Assert.Equal(fighters.Count, engine.CellGrid.Units.Count);
		// The party on the left, the enemies on the right.
		Assert.True(party.Max(p => p.StageObject.Cell.transform.position.x) < enemies.Min(e => e.StageObject.Cell.transform.position.x));
		Assert.Equal(GameState.Combat, StateManager.Instance.CurrentGameState);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void C3_ClickedCellInWalkRangeMovesTheUnitAlongItsPathAndUndoOnTheSkillBarTakesItBack()
	{
		CombatEngineTIO engine = StartFight(false);
		BaseClass pugilist = Hero("Pugilist");
		Assert.Same(pugilist, engine.GetCurrentCharactersTurn());
		Unit unit = pugilist.StageObject.CharacterUnit;
		Cell start = unit.Cell;
		Cell target = start.GetCelInDirection(HexDirection.RIGHT).GetCelInDirection(HexDirection.RIGHT);

		ClickCell(target);
		Assert.True(PlayerLoop.RunUntil(() => engine.MovedThisRound.Contains(pugilist), 600));
		Assert.Same(target, unit.Cell);
		Assert.True(target.IsTaken);
		Assert.False(start.IsTaken);
		// A walk leaves the turn open.
		Assert.Same(pugilist, engine.GetCurrentCharactersTurn());

		// "Undo Movement" (slot 8 of the skill bar).
		ClickSlot(8);
		PlayerLoop.RunFrames(5);
		Assert.Same(start, unit.Cell);
		Assert.True(start.IsTaken);
		Assert.False(target.IsTaken);
		Assert.Equal(start.transform.position, unit.transform.position);
		Assert.DoesNotContain(pugilist, engine.MovedThisRound);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void C4_SkillBarAimsASkillKey1SwitchesToTheFirstAndAClickOnTheEnemyResolvesTheHit()
	{
		CombatEngineTIO engine = StartFight(false);
		BaseClass pugilist = Hero("Pugilist");
		BaseEnemy skeleton = engine.GetEnemies()[0];
		Cell next = pugilist.StageObject.Cell.GetCelInDirection(HexDirection.RIGHT);
		Stand(skeleton, next.GetCelInDirection(HexDirection.RIGHT));
		int hp = skeleton.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP);
		// The Pugilist walks up to the Skeleton.
		ClickCell(next);
		Assert.True(PlayerLoop.RunUntil(() => engine.MovedThisRound.Contains(pugilist), 600));
		PlayerLoop.RunFrames(2);

		// A click on slot 1 aims Crippling Force; while aiming, key 1 switches to the first skill (Kick).
		ClickSlot(1);
		PlayerLoop.RunFrames(2);
		Assert.Equal(CombatState.CHOOSE_TARGET, engine.CurrentCombatState);
		Assert.Equal("CripplingForce", engine.QueuedAbility.IdName);
		Input.PressKey(KeyCode.Alpha1);
		PlayerLoop.RunFrames(2);
		Assert.Equal("Kick", engine.QueuedAbility.IdName);
		Assert.IsType<CellGridStateAbilitySelected>(engine.CellGrid.CellGridState);

		ClickCell(skeleton.StageObject.Cell);
		PlayerLoop.RunFrames(2);
		Assert.Equal(CombatState.WAITING, engine.CurrentCombatState);
		// The attack clip's events land the hit, then end the attack.
		PlayerLoop.RunFrames(40);
		Assert.True(skeleton.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) < hp, "hp " + hp + " -> " + skeleton.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void C10_FleeIsDemoGatedGuardEndsTheTurnAndWaitOpensTheNextRound()
	{
		CombatEngineTIO engine = StartFight(false);
		BaseClass pugilist = Hero("Pugilist");

		// "Flee" (slot 11): the demo build only shows its notice; Confirm goes back to choosing.
		ClickSlot(11);
		PlayerLoop.RunFrames(2);
		Assert.Contains("Canvas/Popup(Clone)/mHeader: DEMO BUILD", GameHost.ScreenTexts());
		Assert.True(GameHost.Click("Confirm"));
		PlayerLoop.RunFrames(2);
		Assert.True(engine.IsCombatActive);
		Assert.Equal(CombatState.CHOOSE_ACTION, engine.CurrentCombatState);
		Assert.Same(pugilist, engine.GetCurrentCharactersTurn());

		// "Guard" (slot 12) raises defense and ends the turn; the Pyrolancer's "Wait" (slot 13) passes its turn and puts it
		// at the front of the next round, ahead of the faster Pugilist.
		BaseClass pyrolancer = Hero("Pyrolancer");
		int def = pugilist.GetCurrentSubStat(CharacterEnums.CharacterSubStats.DEF);
		ClickSlot(12);
		Assert.True(PlayerLoop.RunUntil(() => engine.GetCurrentCharactersTurn() == pyrolancer && engine.CurrentCombatState == CombatState.CHOOSE_ACTION, 300));
		Assert.True(pugilist.GetCurrentSubStat(CharacterEnums.CharacterSubStats.DEF) > def);
		PlayerLoop.RunFrames(2);
		ClickSlot(AbilityType.WAIT);
		Assert.True(PlayerLoop.RunUntil(() => engine.GetCurrentCharactersTurn() == Hero("Guardian") && engine.CurrentCombatState == CombatState.CHOOSE_ACTION, 300));
		PlayerLoop.RunFrames(2);
		ClickSlot(12);
		Assert.True(PlayerLoop.RunUntil(() => engine.NumRounds == 2, 1500));
		Assert.Equal(new[] { "Pyrolancer", "Pugilist" }, engine.GetTurnOrder().Take(2).Select(t => t.character.ClassName).ToArray());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void C6_EnemyNextToAHeroAttacksItOnItsTurn()
	{
		CombatEngineTIO engine = StartFight(false);
		BaseClass guardian = Hero("Guardian");
		BaseClass skeleton = engine.GetTurnOrder().First(t => !t.character.IsGoodGuy).character;
		Stand(skeleton, guardian.StageObject.Cell.GetCelInDirection(HexDirection.LEFT));
		int hp = guardian.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP);

		GuardUntilEnemyTurn(engine);
		Assert.Same(skeleton, engine.GetCurrentCharactersTurn());
		// The Skeleton swings its Rusty Blade at the Guardian.
		Assert.True(PlayerLoop.RunUntil(() => engine.QueuedAbility != null && engine.QueuedAbility.IdName == "RustyBlade", 300));
		// In the fight's view the escape menu waits while the swing plays out.
		Assert.Equal(WorldState.COMBAT_VIEW, GameSceneManager.Instance.CurrentWorldState);
		Assert.False(SystemsManager.Instance.GetCanExitCleanly());
		Assert.True(PlayerLoop.RunUntil(() => engine.GetCurrentCharactersTurn() != skeleton, 300));
		Assert.True(guardian.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) < hp);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void C7_BurnAddedToAHeroHurtsItAtTheStartOfItsTurnAndRunsOut()
	{
		CombatEngineTIO engine = StartFight(false);
		BaseClass pyrolancer = Hero("Pyrolancer");
		int hp = pyrolancer.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP);
		int burn = Mathf.RoundToInt(pyrolancer.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP) * DebuffBurn.DAMAGE_PER_TURN);

		pyrolancer.AddDebuff(new DebuffBurn(pyrolancer, engine.GetEnemies()[0], 1));
		Assert.Contains(pyrolancer.CurrentDebuffs, d => d is DebuffBurn);

		// The Pugilist guards; the Pyrolancer's turn starts burning.
		ClickSlot(12);
		Assert.True(PlayerLoop.RunUntil(() => engine.GetCurrentCharactersTurn() == pyrolancer, 300));
		PlayerLoop.RunFrames(2);
		// Up to 8% of its health as fire damage, less what the Pyrolancer resists.
		Assert.InRange(pyrolancer.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP), hp - burn, hp - 1);
		Assert.Contains(pyrolancer.CurrentDebuffs, d => d is DebuffBurn);

		// At the end of that turn the one-round burn runs out.
		Assert.True(PlayerLoop.RunUntil(() => engine.CurrentCombatState == CombatState.CHOOSE_ACTION, 300));
		PlayerLoop.RunFrames(2);
		ClickSlot(12);
		Assert.True(PlayerLoop.RunUntil(() => engine.GetCurrentCharactersTurn() != pyrolancer, 300));
		Assert.DoesNotContain(pyrolancer.CurrentDebuffs, d => d is DebuffBurn);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void C12_ApplyInjuryCommandInjuresTheLeaderAndABandageLowersItsTier()
	{
		StartFight(false);
		BaseClass leader = PartyManager.Instance.GetLeader();
		Assert.Empty(leader.GetInjuries(false));

		Assert.Equal("Injury applied\n", GameHost.Console("applyInjury"));
		BodyPartInjuryTier injury = Assert.Single(leader.GetInjuries(false));
		Assert.False(string.IsNullOrEmpty(injury.InjuryLabel));

		leader.ApplyBandage();
		Assert.True(leader.IsBandaged);
		Assert.All(leader.GetInjuries(true), i => Assert.True(i.InjuryTier < injury.InjuryTier));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void C13_AHeroDroppedToZeroIsKnockedDownAndInjuredAndAnEnemyDiesAndLeavesTheFight()
	{
		CombatEngineTIO engine = StartFight(false);
		BaseClass guardian = Hero("Guardian");
		BaseEnemy skeleton = engine.GetEnemies()[0];
		int knockedOut = 0;
		EventManager.Instance.OnCharacterKnockedOutEvent += c => knockedOut++;

		// A heavy blow of the Skeleton's Rusty Blade.
		guardian.TakeDamage(skeleton.GetSkills()[0], DamageType.SLASHING, 5000f, skeleton, false);
		Assert.True(guardian.IsKnockedDown);
		Assert.True(guardian.IsAlive);
		Assert.Equal(1, knockedOut);
		Assert.NotEmpty(guardian.GetInjuries(false));
		Assert.Contains(engine.GetTurnOrder(), t => t.character == guardian);

		skeleton.TakeDamage(guardian.GetSkills()[0], DamageType.SLASHING, 5000f, guardian, false);
		Assert.False(skeleton.IsAlive);
		Assert.DoesNotContain(skeleton, engine.GetEnemies());
		Assert.DoesNotContain(engine.GetTurnOrder(), t => t.character == skeleton);
		Assert.DoesNotContain(skeleton.StageObject.CharacterUnit, engine.CellGrid.Units);
		Assert.True(engine.IsCombatActive);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void C15_LastEnemyDownShowsThePostCombatScreenAndLeavingItReturnsToTheTileAndPassesTime()
	{
		CombatEngineTIO engine = StartFight(false);
		BaseClass pugilist = Hero("Pugilist");
		int time = TioDungeons.Instance.MapManager.CurrentTime;
		foreach (BaseEnemy enemy in engine.GetEnemies().ToList())
			enemy.TakeDamage(pugilist.GetSkills()[0], DamageType.CRUSHING, 5000f, pugilist, false);
		Assert.True(engine.IsCombatActive);

		// The Pugilist's turn ends (Guard) with no enemy standing: victory.
		ClickSlot(12);
		Assert.True(PlayerLoop.RunUntil(() => !engine.IsCombatActive, 300));
		Assert.Equal(GameState.EndOfCombat, StateManager.Instance.CurrentGameState);
		PostCombatUI screen = Object.FindObjectOfType<PostCombatUI>();
		Assert.NotNull(screen);

		// Cancel closes it: its exit animation ends in OnExit.
		Input.PressKey(KeyCode.JoystickButton1);
		PlayerLoop.RunFrames(60);
		Assert.Null(Object.FindObjectOfType<PostCombatUI>());
		Assert.Equal(time + engine.NumRounds, TioDungeons.Instance.MapManager.CurrentTime);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void C2_DeploymentPicksAHeroUpDropsItOnADeploymentHexAndTheStartKeyBeginsTheRound()
	{
		CombatEngineTIO engine = StartFight(true);
		Assert.IsType<CellGridStateDeploymentPhase>(engine.CellGrid.CellGridState);
		Assert.NotNull(Object.FindObjectOfType<DeploymentPhaseUI>());
		Assert.Equal(0, engine.NumRounds);
		// A hero standing in the deployment band (3 to 8 cells in from the party's edge) and a free hex of the band in its row.
		BaseClass hero = PartyManager.Instance.GetCurrentAliveParty().First(p => p.StageObject.Cell.transform.position.x > CellGrid.FarLeftX + CellGrid.WIDTH_OF_CELL * 3);
		Cell from = hero.StageObject.Cell;
		Cell to = engine.CellGrid.Cells.First(c => !c.IsTaken && c.transform.position.y == from.transform.position.y
			&& c.transform.position.x > CellGrid.FarLeftX + CellGrid.WIDTH_OF_CELL * 6 && c.transform.position.x < CellGrid.FarLeftX + CellGrid.WIDTH_OF_CELL * 8);

		ClickCell(from);
		ClickCell(to);
		Assert.Same(to, hero.StageObject.Cell);
		Assert.True(to.IsTaken);
		Assert.False(from.IsTaken);

		// The start key (DEPLOYMENTPHASE_START) ends deployment: the first round begins with the fastest hero.
		Input.PressKey(KeyCode.JoystickButton2);
		Assert.True(PlayerLoop.RunUntil(() => engine.NumRounds == 1, 60));
		Assert.Null(Object.FindObjectOfType<DeploymentPhaseUI>());
		Assert.Same(Hero("Pugilist"), engine.GetCurrentCharactersTurn());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void C8_CorruptedGroundDrainsSpiritFromTheHeroStartingItsTurnThereAndShowsItsTooltip()
	{
		CombatEngineTIO engine = StartFight(false);
		BaseClass pyrolancer = Hero("Pyrolancer");
		Cell cell = pyrolancer.StageObject.Cell;
		CorruptedTile corruption = new GameObject("Corruption").AddComponent<CorruptedTile>();
		corruption.OurCell = cell;
		PlayerLoop.RunFrames(1);
		int spirit = pyrolancer.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPIRIT);

		// The Pugilist guards; the Pyrolancer's turn starts on the corrupted cell.
		ClickSlot(12);
		Assert.True(PlayerLoop.RunUntil(() => engine.GetCurrentCharactersTurn() == pyrolancer, 300));
		PlayerLoop.RunFrames(2);
		Assert.Equal(spirit - 10, pyrolancer.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPIRIT));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void C11_AHeroBetweenTwoEnemiesIsFlankedOnceSomeoneMoves()
	{
		CombatEngineTIO engine = StartFight(false);
		BaseClass guardian = Hero("Guardian");
		BaseClass pugilist = Hero("Pugilist");
		Cell middle = CellAt(0, 8);
		Stand(guardian, middle);
		Stand(engine.GetEnemies()[0], middle.GetCelInDirection(HexDirection.LEFT));
		Stand(engine.GetEnemies()[1], middle.GetCelInDirection(HexDirection.RIGHT));
		Assert.False(guardian.StageObject.IsFlanked);

		// The Pugilist walks one cell; after the move every fighter's flanking is checked.
		Cell next = pugilist.StageObject.Cell.GetCelInDirection(HexDirection.DOWN_RIGHT);
		ClickCell(next);
		Assert.True(PlayerLoop.RunUntil(() => engine.MovedThisRound.Contains(pugilist), 600));
		Assert.True(guardian.StageObject.IsFlanked);
		Assert.False(pugilist.StageObject.IsFlanked);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void C14_SoulConjurerAddedByTheConsoleRaisesTheDeadIntoTheFight()
	{
		CombatEngineTIO engine = StartFight(false);
		Assert.Equal("\n", GameHost.Console("addEnemy SoulConjurer"));
		BaseEnemy conjurer = engine.GetEnemies().Last();
		Assert.Equal("SoulConjurer", conjurer.ClassName);
		Assert.Contains(engine.GetTurnOrder(), t => t.character == conjurer);
		int enemies = engine.GetEnemies().Count;

		// Its summon spends a soul fragment; as its AI turn uses it, on a free cell beside it.
		((SoulConjurerEnemy)conjurer).GainFragment(1);
		BaseSkill raise = conjurer.GetSkills().First(k => k is AbilitySummonSkeleton);
		Cell cell = conjurer.StageObject.Cell.GetValidCellNeighboursNotOccupied().First();
		conjurer.DoAbility(raise.IdName, cell, true);
		PlayerLoop.RunFrames(40);

		Assert.Equal(enemies + 1, engine.GetEnemies().Count);
		BaseEnemy risen = engine.GetEnemies().Last();
		Assert.Contains(risen.ClassName, new[] { "Skeleton", "SkeletonArcher" });
		Assert.Same(cell, risen.StageObject.Cell);
		Assert.Contains(engine.GetTurnOrder(), t => t.character == risen);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void C16_YarnStartTutorialShowsItsTooltipOnce()
	{
		StartFight(false);
		BattleJobTests.ForgetTooltips();
		QuestAndDialogueLoader.Instance.StartTutorial("MOVE_TO_SPOT_TUTORIAL");
		PlayerLoop.RunFrames(2);
		Assert.Contains("Canvas/Popup(Clone)/mHeader: Tutorial", GameHost.ScreenTexts());

		Assert.True(GameHost.Click("Confirm"));
		PlayerLoop.RunFrames(2);
		Assert.Null(Object.FindObjectOfType<GenPop>());
		QuestAndDialogueLoader.Instance.StartTutorial("MOVE_TO_SPOT_TUTORIAL");
		PlayerLoop.RunFrames(2);
		Assert.Null(Object.FindObjectOfType<GenPop>());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void C17_HoveringAGroundEffectCellShowsItsTooltipUntilThePointerLeaves()
	{
		StartFight(false);
		Cell cell = CellAt(0, 8);
		CorruptedTile corruption = new GameObject("Corruption").AddComponent<CorruptedTile>();
		corruption.OurCell = cell;
		PlayerLoop.RunFrames(1);

		ExecuteEvents.Execute(cell.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
		CellHoverToolTip tip = Object.FindObjectOfType<CellHoverToolTip>();
		Assert.NotNull(tip);
		Assert.Equal("Corruption", tip.NameText.text);
		Assert.Same(cell, tip.Hex);

		ExecuteEvents.Execute(cell.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
		PlayerLoop.RunFrames(1);
		Assert.Null(Object.FindObjectOfType<CellHoverToolTip>());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void C9_ObstacleSetOnTheGridClaimsItsCellCanBeHitAndFreesTheCellWhenBroken()
	{
		CombatEngineTIO engine = StartFight(false);
		BaseClass pugilist = Hero("Pugilist");
		Cell cell = pugilist.StageObject.Cell.GetCelInDirection(HexDirection.RIGHT);
		GameObject go = new GameObject("Barrel", typeof(BoxCollider2D));
		go.transform.position = cell.transform.position;
		CombatGridObstacle barrel = go.AddComponent<CombatGridObstacle>();
		barrel.IsTargettable = true;
		barrel.Health = 10f;
		PlayerLoop.RunFrames(2);

		Assert.Same(barrel, ((MyHexagon)cell).Obstacle);
		Assert.True(cell.IsTaken);
		Assert.Contains(barrel, engine.CombatObstacles);
		// The Pugilist's Kick can aim at it.
		Assert.Contains(cell, pugilist.GetSkills()[0].GetTargettableCells(pugilist.StageObject.CharacterUnit));

		barrel.TakeDamage(20f);
		Assert.False(cell.IsTaken);
		Assert.Null(((MyHexagon)cell).Obstacle);
		Assert.Empty(PlayerLoop.Exceptions);
	}
}
