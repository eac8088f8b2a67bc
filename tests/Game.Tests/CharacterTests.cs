using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static GridFixtures;

/// <summary>
/// The game's characters through its own code: the starting classes and their abilities, the
/// party on an expedition, injuries chosen from the injury tables by InjuriesManager, and items
/// stacked in and used from the party's packs.
/// </summary>
public class CharacterTests : System.IDisposable
{
	/// <summary>
	/// Puts back the static settings a test changed, for the tests after it.
	/// </summary>
	public void Dispose()
	{
		ConsoleInitializer.CameraPanFocusEnabled = true;
		Loader.Bundles.Remove(BundleEnum.Prefabs);
	}

	/// <summary>
	/// The game's managers these jobs use, as the Global prefab carries them.
	/// </summary>
	static void SetUpGlobal()
	{
		PlayerLoop.Reset();
		PlayerLoop.Build(() => new GameObject("Global", typeof(EventManager), typeof(RealmSimManager), typeof(PartyManager),
			typeof(SystemsManager), typeof(InjuriesManager), typeof(FModSounds), typeof(GlobalPrefabs)));
		StateManager.Instance.InitializeState();
	}

	/// <summary>
	/// A foe made from the game's BaseClass with the given health.
	/// </summary>
	class Foe : BaseClass
	{
		public Foe(int hp)
		{
			mIsGoodGuy = false;
			ClassName = "Foe";
			GetSubStat(CharacterEnums.CharacterSubStats.HP).SetStartingValue(hp);
			GetSubStat(CharacterEnums.CharacterSubStats.SPD).SetStartingValue(10);
		}
	}

	/// <summary>
	/// The Loader and the main camera with its camera rig, with the prefabs bundle open (its effects are
	/// blank placeholders here).
	/// </summary>
	static void SetUpLoader()
	{
		PlayerLoop.Build(() =>
		{
			GameObject cameraGo = new GameObject("Main Camera", typeof(Camera), typeof(CameraAnimManager));
			cameraGo.tag = "MainCamera";
			Loader loader = new GameObject("Loader").AddComponent<Loader>();
			typeof(Loader).GetField("SkipPrologueBtn", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(loader, new GameObject("SkipPrologueBtn").AddComponent<UnityEngine.UI.Button>());
			typeof(Loader).GetField("PressAnyKeyText", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(loader, new GameObject("PressAnyKeyText").AddComponent<TMPro.TextMeshProUGUI>());
		});
		Loader.Bundles[BundleEnum.Prefabs] = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/prefabs");
	}

	static void GiveName(BaseClass character, string name)
	{
		// The person is made without its constructor, which would draw a religion from the world
		// data these tests do not load.
		character.CharacterInfo = (StoryPerson)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(StoryPerson));
		character.CharacterInfo.FirstName = name;
		character.CharacterInfo.LastName = string.Empty;
	}

	/// <summary>
	/// A row of MyHexagon cells under a CellGrid, with the combat engine on the Systems object.
	/// </summary>
	static CellGrid SetUpCombat(int cols)
	{
		return StartCombat(BuildGrid(1, cols, false));
	}

	static Item HealthPotion()
	{
		// Built as ItemDataBaseListRuntime builds the health potion: stacks of up to 10.
		Item health = new Item("Health Potion", "Restores a moderate amount of health.", null, 10, ItemType.Consumable, string.Empty, new List<ItemAttribute>(), "tioHealthPotion", RarityTier.Common);
		health.cost = 50;
		health.itemAttributes.Add(new ItemAttribute("RestoreHP", 150));
		return health;
	}

	[Fact]
	public void StartingClassesCarryTheirWeaponAndSixAbilities()
	{
		SetUpGlobal();
		BaseClass pyrolancer = new Pyrolancer();
		BaseClass guardian = new Guardian();
		BaseClass grappler = new Grappler();

		Assert.Equal(new[] { "Fire Lance", "Blazing Lance", "Pyromania", "Wildfire", "Return to Cinder", "Crossfire", "Infernal Pillar" }, pyrolancer.GetSkills().Select(s => s.Name));
		Assert.Equal(new[] { "Sword of Light", "Blinding Strike", "Cleansing Light", "Dawn", "Safeguard", "Rush of Light", "Judgement" }, guardian.GetSkills().Select(s => s.Name));
		Assert.Equal(new[] { "Kick", "Crippling Force", "Crescent Wave", "Fists of Fury", "Body, Mind, Soul", "Healing Trance", "Battle Instinct" }, grappler.GetSkills().Select(s => s.Name));
		Assert.Equal(ResistType.FIRE, pyrolancer.MainDamageType);
		Assert.Equal("Pugilist", grappler.ClassName);
		// The Return to Cinder slot of the skill bar holds Return to Cinder.
		Assert.IsType<AbilityReturnToCinder>(pyrolancer.GetSkills()[AbilityType.RETURN_TO_CINDER]);

		// The Grappler's own core stats: STR 7, DEX 9, CON 7; attack power is 5 per point of the
		// weapon's stat, accuracy the better of DEX and INT.
		Assert.Equal(7, grappler.GetCurrentCoreStat(CharacterEnums.CharacterStats.STR));
		Assert.Equal(35, grappler.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ATK));
		Assert.Equal(9, grappler.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ACCURACY));
		Assert.Equal(7, grappler.GetCurrentSubStat(CharacterEnums.CharacterSubStats.DEF));
	}

	[Fact]
	public void PartyTakesPreferredCombatPositionsAndFollowsItsOrder()
	{
		SetUpGlobal();
		BaseClass pyrolancer = new Pyrolancer();
		BaseClass guardian = new Guardian();
		BaseClass grappler = new Grappler();
		PartyManager party = PartyManager.Instance;
		party.AddPartyMember(pyrolancer);
		party.AddPartyMember(guardian);
		party.AddPartyMember(grappler);
		party.AddPartyMember(grappler);

		Assert.Equal(3, party.GetCurrentParty().Count);
		Assert.Same(pyrolancer, party.GetLeader());
		Assert.Same(pyrolancer, party.GetCurrentlyActiveCharacter());
		// The Pyrolancer takes front-top; the Guardian front-middle; the Grappler wants front-top
		// and front-bottom first, and front-top is taken.
		Assert.Equal(new[] { (int)CombatPositionCol.FRONT, (int)CombatPositionRow.TOP }, pyrolancer.CombatPos);
		Assert.Equal(new[] { (int)CombatPositionCol.FRONT, (int)CombatPositionRow.MIDDLE }, guardian.CombatPos);
		Assert.Equal(new[] { (int)CombatPositionCol.FRONT, (int)CombatPositionRow.BOTTOM }, grappler.CombatPos);

		party.NextCurrentActiveCharacter(-1);
		Assert.Same(grappler, party.GetCurrentlyActiveCharacter());
		party.SetOrder(new List<BaseClass> { guardian, grappler, pyrolancer });
		Assert.Same(guardian, party.GetLeader());

		party.SetCurretlyActiveQuestWeOnPlaying("Quest.TutorialQuest");
		Assert.Equal("Quest.TutorialQuest", party.CurrentlActiveQuestBeingRun);
	}

	[Fact]
	public void InjuryChosenFromTheTablesLowersTheStatItNames()
	{
		SetUpGlobal();
		BaseClass grappler = new Grappler();
		Assert.Equal(9, grappler.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ACCURACY));

		// Systems/injuries.json: a swollen eye costs 5 accuracy (effect AccuracyDown5).
		grappler.ApplyInjuryToBodyPart(BodyPartLocationEnum.LeftEye, false);

		BodyPartInjuryTier injury = grappler.GetInjuries(false).Single();
		Assert.Equal("Swollen Left Eye", injury.InjuryLabel);
		Assert.Equal(InjuryLocationCategory.head, injury.InjuryCategory);
		Assert.Equal(InjuryStatus.ACTIVE, injury.Status);
		Assert.Equal(4, grappler.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ACCURACY));

		// A random hit lands on a location the injury data knows, and the manager builds its tier.
		Random.InitState(7);
		RecentInjuryStatus hit = grappler.ApplyRandomInjuryToBodyPart(false);
		Assert.Same(grappler, hit.Character);
		Assert.Contains(grappler.GetInjuries(false), i => i.TypeEnum == hit.Part);

		// Treatment speeds healing: 4 days at 2 a day.
		injury.BeginTreatment();
		injury.AdvanceDay(1);
		Assert.Equal(InjuryStatus.IS_BEING_TREATED, injury.Status);
		injury.AdvanceDay(1);
		Assert.Equal(InjuryStatus.FINISHED_HEALING, injury.Status);
	}

	[Fact]
	public void CripplingForceDealsItsCrushingDamageAndSlowsTheTarget()
	{
		SetUpGlobal();
		SetUpLoader();
		CellGrid grid = SetUpCombat(4);
		BaseClass grappler = new Grappler();
		GiveName(grappler, "Ruu");
		Foe foe = new Foe(500);
		GiveName(foe, "Foe");
		PlaceFighter(grid, grappler, grid.Cells[1], 0);
		PlaceFighter(grid, foe, grid.Cells[2], 1);
		PartyManager.Instance.AddPartyMember(grappler);
		// The foe sizes up the party as the fight starts.
		foe.StartNewCombatEncounter();

		BaseSkill cripplingForce = grappler.GetSkills()[1];
		Assert.IsType<AbilityCripplingForce>(cripplingForce);
		Assert.Contains(grid.Cells[2], cripplingForce.GetTargettableCells(grappler.StageObject));
		// No crit, so the hit is the skill's own damage: weapon damage (attack power 35 plus the
		// Kick's top damage 90) plus STR 7 x 4 x 1.1.
		cripplingForce.CanWeCrit = false;
		float expected = cripplingForce.GetDamageAmount(grappler, 1.1f, CharacterEnums.CharacterStats.STR);
		Assert.Equal(35 + 90 + 7 * 4 * 1.1f, expected, 3);

		// Nothing here for the camera to pan with.
		ConsoleInitializer.CameraPanFocusEnabled = false;
		cripplingForce.DoSkill(grappler, grid.Cells[2], false, 1f);
		// The animation's hit event deals the damage.
		cripplingForce.PrepareDamage();

		int hpLost = 500 - foe.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue;
		// The foe has no defense, so it loses the whole points of the hit.
		Assert.Equal((int)expected, hpLost);
		// The Slow halves speed (its icon goes on the health bar, which this test has none of).
		Assert.Equal(5, foe.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPD));
	}

	[Fact]
	public void InfernalPillarBurnsItsCellAndSplashesTheNeighbours()
	{
		SetUpGlobal();
		SetUpLoader();
		CellGrid grid = SetUpCombat(5);
		BaseClass pyrolancer = new Pyrolancer();
		GiveName(pyrolancer, "Euric");
		Foe target = new Foe(500);
		GiveName(target, "Target");
		Foe neighbour = new Foe(500);
		GiveName(neighbour, "Neighbour");
		PlaceFighter(grid, pyrolancer, grid.Cells[0], 0);
		PlaceFighter(grid, neighbour, grid.Cells[2], 1);
		PlaceFighter(grid, target, grid.Cells[3], 1);
		PartyManager.Instance.AddPartyMember(pyrolancer);
		target.StartNewCombatEncounter();
		neighbour.StartNewCombatEncounter();
		ConsoleInitializer.CameraPanFocusEnabled = false;

		BaseSkill pillar = pyrolancer.GetSkills()[6];
		Assert.IsType<AbilityInfernalPillar>(pillar);
		pillar.CanWeCrit = false;
		// Without a config the Pyrolancer's INT is 0, so the Fire Lance's top damage 90 is the
		// whole hit; the units around the pillar take half.
		float expected = pillar.GetDamageAmount(pyrolancer, 1.5f, CharacterEnums.CharacterStats.INT);
		Assert.Equal(90f, expected, 3);

		pillar.DoSkill(pyrolancer, grid.Cells[3], false, 1f);
		pillar.PrepareDamage();

		Assert.Equal(500 - 90, target.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue);
		Assert.Equal(500 - 45, neighbour.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue);
	}

	[Fact]
	public void CleansingLightHealsTheAllyByTheGuardiansWisdom()
	{
		SetUpGlobal();
		SetUpLoader();
		CellGrid grid = SetUpCombat(4);
		BaseClass guardian = new Guardian();
		GiveName(guardian, "Agele");
		BaseClass grappler = new Grappler();
		GiveName(grappler, "Ruu");
		PlaceFighter(grid, guardian, grid.Cells[1], 0);
		PlaceFighter(grid, grappler, grid.Cells[2], 0);
		ConsoleInitializer.CameraPanFocusEnabled = false;
		guardian.GetCoreStat(CharacterEnums.CharacterStats.WIS).SetStartingValue(8);
		int fullHp = grappler.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue;
		grappler.ModifyHP(-100, false);

		BaseSkill cleansingLight = guardian.GetSkills()[2];
		Assert.IsType<AbilityCleansingLight>(cleansingLight);
		// A heal is the stat x 2 x the skill's strength: WIS 8 heals 16.
		Assert.Equal("16", cleansingLight.GetToolTipHealAmount());

		cleansingLight.DoSkill(guardian, grid.Cells[2], false, 1f);
		cleansingLight.PrepareDamage();

		Assert.Equal(fullHp - 100 + 16, grappler.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue);
	}

	[Fact]
	public void PotionUsedFromThePacksHealsAndLeavesTheRestOfTheStack()
	{
		SetUpGlobal();
		SetUpLoader();
		SetUpCombat(3);
		PlayerLoop.Build(() => new GameObject("Guild", typeof(WorldInfo), typeof(GuildManager)));
		BaseClass grappler = new Grappler();
		GiveName(grappler, "Ruu");
		PartyManager party = PartyManager.Instance;
		party.AddPartyMember(grappler);
		party.AddItemToInventory(HealthPotion());
		party.AddItemToInventory(HealthPotion());
		int fullHp = grappler.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue;
		grappler.ModifyHP(-200, false);

		Item potions = party.GetItemFromInventory("tioHealthPotion");
		GuildManager.Instance.OnConsumeItem(potions, grappler);

		Assert.Equal(fullHp - 200 + 150, grappler.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue);
		Assert.Equal(1, party.GetItemFromInventory("tioHealthPotion").itenCount);
	}

	[Fact]
	public void PotionsStackInThePartysPacksAndAreUsedOneAtATime()
	{
		SetUpGlobal();
		PartyManager party = PartyManager.Instance;
		party.AddItemToInventory(HealthPotion());
		party.AddItemToInventory(HealthPotion());
		party.AddItemToInventory(HealthPotion());
		Item spear = new Item("Spear", "A simple but effective weapon.", null, 1, ItemType.Weapon, string.Empty, new List<ItemAttribute>(), "tioSpear", RarityTier.Common);
		party.AddItemToInventory(spear);
		party.AddItemToInventory(spear.getCopy());

		Assert.Equal(3, party.InventoryItems.Count);
		Item potions = party.GetItemFromInventory("tioHealthPotion");
		Assert.Equal(3, potions.itenCount);
		Assert.True(potions.IsConsumable);

		party.RemoveItemFromInventory(potions);
		Assert.Equal(2, potions.itenCount);
		party.RemoveItemFromInventory(potions);
		party.RemoveItemFromInventory(potions);
		Assert.Null(party.GetItemFromInventory("tioHealthPotion"));
		Assert.Equal(2, party.InventoryItems.Count);
	}
}
