using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The guild management jobs on the booted world map. The guild screens sit behind the demo gate
/// (WorldCanvasUi.ShowGuildManagement), so the tests open them as that code does, on the host's prefabs.
/// </summary>
public class GuildJobTests
{
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	// ---- the booted world map, with the skip-prologue guild (five members) ----
	static void BootToWorldMap()
	{
		Loader.Bundles.Clear();
		StateManager.Instance.InitializeState();
		var loader = GameHost.Boot(false);
		PlayerLoop.RunFrames(200);
		// The skip-prologue button (shown outside the demo) stays on the world map and recruits five members.
		loader.SkipPrologueButton();
		Assert.True(PlayerLoop.RunUntil(() => GuildManager.isActive && GuildManager.Instance.GetRoster().Count == 5, 3000));
		PlayerLoop.RunFrames(5);
	}

	// What WorldCanvasUi.ShowGuildManagement does past the demo gate: the panel under the world canvas.
	static GuildManagementUi OpenGuildManagement()
	{
		var canvas = Object.FindObjectOfType<WorldCanvasUi>();
		var prefab = (GameObject)typeof(WorldCanvasUi).GetField("GuildManagementPrefab", All).GetValue(canvas);
		var ui = Object.Instantiate(prefab, canvas.transform).GetComponent<GuildManagementUi>();
		PlayerLoop.RunFrame();
		return ui;
	}

	static T Shown<T>() where T : Component
	{
		return Object.FindObjectsOfType<T>().FirstOrDefault(s => s.gameObject.activeInHierarchy);
	}

	// The host's click: the mouse's press (a CONFIRM) in one frame, then the click on the object.
	static void Click(Component target)
	{
		Assert.True(GameHost.Click(target.gameObject));
	}

	static void Press(KeyCode key)
	{
		Input.PressKey(key);
		PlayerLoop.RunFrames(2);
	}

	// Clicks the button that shows this label among the screen's objects, as the player does.
	static void ClickLabel(Component screen, string label)
	{
		Assert.True(GameHost.Click(screen.GetComponentsInChildren<TMPro.TMP_Text>().First(t => t.text == label).gameObject));
		PlayerLoop.RunFrame();
	}

	static string Text(Component owner, string field)
	{
		return ((TMPro.TMP_Text)owner.GetType().GetField(field, All).GetValue(owner)).text;
	}

	// The names that a roster page's tabs show, each page's own among them.
	static readonly string[] Pages = { "Details", "Gear", "Abilities" };
	static string[] TabNames(Component page)
	{
		return page.transform.Find("Tabs").GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text).ToArray();
	}

	// ---- G1 ----
	[Fact]
	public void G1_GuildManagementOpensOnRosterSwitchesTabsAndCloses()
	{
		BootToWorldMap();
		var ui = OpenGuildManagement();

		Assert.NotNull(Shown<GuildManagementRoster>());
		// Down goes to the next category.
		Press(KeyCode.DownArrow);
		Assert.Null(Shown<GuildManagementRoster>());
		Assert.NotNull(Shown<GuildManagementStorageScreen>());
		ui.OnHistory();
		PlayerLoop.RunFrame();
		Assert.Null(Shown<GuildManagementStorageScreen>());
		Assert.NotNull(Shown<GuildHistoryScreen>());
		// Upgrades has no view: the area is left empty.
		ui.OnUpgrades();
		PlayerLoop.RunFrame();
		Assert.Null(Shown<BaseGuildManagementScreen>());

		ui.OnClose();
		PlayerLoop.RunFrame();
		Assert.Null(Shown<GuildManagementUi>());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// ---- G2 ----
	[Fact]
	public void G2_RosterListsTheMembersAndACardOpensTheirDetails()
	{
		BootToWorldMap();
		OpenGuildManagement();
		var cards = Shown<GuildManagementRoster>().GetComponentsInChildren<GuildMemberRosterCard>();
		Assert.Equal(new[] { "Agele Seerside", "Euric Redwater", "Gita Rhea", "Jorgen Brimsyg", "Ruu Tahjin" },
			cards.Select(card => Text(card, "Name")).OrderBy(n => n).ToArray());

		var jorgen = cards.First(card => Text(card, "Name") == "Jorgen Brimsyg");
		Click(jorgen);
		PlayerLoop.RunFrame();

		var details = Shown<GuildManagementRosterDetails>();
		Assert.Null(Shown<GuildManagementRoster>());
		var card = (GuildMemberRosterCard)typeof(GuildManagementRosterDetails).GetField("RosterCard", All).GetValue(details);
		Assert.Equal("Jorgen Brimsyg", Text(card, "Name"));
		var rows = details.GetComponentsInChildren<AttributeListItem>();
		Assert.Equal(jorgen.Character.GetCurrentCoreStat(CharacterEnums.CharacterStats.STR).ToString(), Text(rows[6], "Value"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// ---- G3 ----
	[Fact]
	public void G3_GearScreenEquipsAClickedItemAndTakesItOffFromItsSlot()
	{
		BootToWorldMap();
		OpenGuildManagement();
		var card = Shown<GuildManagementRoster>().GetComponentsInChildren<GuildMemberRosterCard>()[0];
		int injuries = card.Character.GetInjuries(false).Count;
		Click(card);
		PlayerLoop.RunFrame();
		Assert.Equal(Pages, TabNames(Shown<GuildManagementRosterDetails>()));
		// The details page lists the member's injuries and gives none.
		Assert.Equal(injuries, card.Character.GetInjuries(false).Count);
		ClickLabel(Shown<GuildManagementRosterDetails>(), "Gear");
		var gear = Shown<GuildManagementRosterGear>();
		Assert.Equal(Pages, TabNames(gear));
		var member = ((GuildMemberRosterCard)typeof(GuildManagementRosterGear).GetField("RosterCard", All).GetValue(gear)).Character;
		var listed = gear.GetComponentsInChildren<EquipScreenItemGraphic>().Where(g => g.transform.parent.name == "Content").ToArray();
		Func<EquipScreenItemGraphic, Item> itemOf = g => (Item)g.GetType().GetField("mItem", All).GetValue(g);

		// In controller play the focus moves down the list, shows its item, and CONFIRM wears it.
		Press(KeyCode.JoystickButton3);
		Press(KeyCode.S);
		Press(KeyCode.S);
		Press(KeyCode.Return);
		var list = (TioScrollRect)typeof(GuildManagementRosterGear).GetField("ItemsScrollRect", All).GetValue(gear);
		Item focused = itemOf((EquipScreenItemGraphic)list.CurrentHighlight);
		Assert.NotSame(itemOf(listed[0]), focused);
		Assert.Same(focused, member.GetEquipedItem(focused.itemType));
		Assert.Equal(focused.ItemNameWithColors, Text(gear, "EquippedItemName"));

		// With the mouse a click wears the item; a click on its slot takes it off, and it stays off through the next click
		// (whose press is a CONFIRM).
		var spear = GuildManager.Instance.GuildInventoryItems.First(i => i.uniqueID == "tioSpear");
		Click(listed.First(g => itemOf(g) == spear));
		Assert.Same(spear, member.GetEquipedItem(ItemType.Weapon));
		var slot = (EquipScreenItemGraphic)typeof(GuildManagementRosterGear).GetField("CurWeaponItem", All).GetValue(gear);
		Assert.Same(spear, itemOf(slot));
		Click(slot);
		Click(listed.Last());
		Assert.Null(member.GetEquipedItem(ItemType.Weapon));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// ---- G4 ----
	[Fact]
	public void G4_AbilityScreenShowsTheMembersSkillsAndDescribesThePointedOne()
	{
		BootToWorldMap();
		OpenGuildManagement();
		Click(Shown<GuildManagementRoster>().GetComponentsInChildren<GuildMemberRosterCard>()[0]);
		PlayerLoop.RunFrame();
		ClickLabel(Shown<GuildManagementRosterDetails>(), "Abilities");
		var screen = Shown<GuildManagementAbilityScreen>();
		Assert.Equal(Pages, TabNames(screen));
		var member = ((GuildMemberRosterCard)typeof(GuildManagementAbilityScreen).GetField("RosterCard", All).GetValue(screen)).Character;

		var skills = member.GetSkills().Where(k => k.GetIconSprite() != null).ToList();
		Assert.NotEmpty(skills);
		var icons = screen.GetComponentsInChildren<AbilityIcon>().Where(i => i.transform.parent.name == "Content").ToArray();
		Assert.Equal(skills.Select(k => k.GetIconSprite()), icons.Take(skills.Count).Select(i => i.Art.overrideSprite));

		Click(icons[1]);
		var tip = (AbilityToolTipUi)typeof(GuildManagementAbilityScreen).GetField("CurrentSkillUi", All).GetValue(screen);
		Assert.Equal(skills[1].Name, tip.NameText.text);
		// In controller play the focus moves through the grid.
		Press(KeyCode.JoystickButton3);
		Press(KeyCode.S);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// ---- G5 ----
	[Fact]
	public void G5_StorageFiltersTheGuildItemsByCategory()
	{
		BootToWorldMap();
		var ui = OpenGuildManagement();
		ClickLabel(ui, "Storage");
		var storage = Shown<GuildManagementStorageScreen>();
		Func<string[]> listed = () => storage.GetComponentsInChildren<EquipScreenItemGraphic>()
			.Where(g => g.transform.parent.name == "Content").Select(g => (Item)g.GetType().GetField("mItem", All).GetValue(g))
			.Where(i => i != null).Select(i => i.uniqueID).OrderBy(i => i).ToArray();

		ClickLabel(storage, "Armor");
		Assert.Equal(new[] { "tioReinforcedCuirass", "tioWornBoiledLeather" }, listed());
		Assert.Equal("Armor", Text(storage, "FilterName"));
		ClickLabel(storage, "Consumables");
		Assert.Equal(new[] { "tioBandage", "tioGold", "tioHealthPotion" }, listed());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// ---- G8 ----
	[Fact]
	public void G8_HistoryShowsTheGuildsNotesAndAMembersBackstory()
	{
		BootToWorldMap();
		var ui = OpenGuildManagement();
		ui.OnHistory();
		PlayerLoop.RunFrame();
		var history = Shown<GuildHistoryScreen>();
		Assert.Equal(GuildManager.Instance.GuildName, Text(history, "GuildName"));
		Assert.Equal(GuildManager.Instance.History.Count, history.GetComponentsInChildren<GuildHistoryListItem>().Length);
		Assert.Single(GuildManager.Instance.History, n => n.Description == GuildManager.Instance.GuildName + " was founded and their journey began.");

		history.OnRosterHistory();
		PlayerLoop.RunFrame();
		var members = Shown<GuildMemberHistoryScreen>();
		Assert.Null(Shown<GuildHistoryScreen>());
		var items = members.GetComponentsInChildren<GuildHistoryMemberListItem>();
		Assert.Equal(5, items.Length);
		Click(items[2]);
		PlayerLoop.RunFrame();
		var character = items[2].Character;
		Assert.Equal(character.CharacterInfo.FirstLastName, Text(members, "CharacterNameText"));
		var story = members.GetComponentsInChildren<GuildMemberHistoryListItem>().Single();
		Assert.Equal(string.Concat(character.CharacterInfo.BackstoryElements.Select(b => b.GetDisplayText() + " ")), Text(story, "Text"));
		Assert.NotEmpty(character.CharacterInfo.BackstoryElements);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// ---- G9 ----
	[Fact]
	public void G9_MentorIsChosenForAMemberAndTheMentorshipEnded()
	{
		BootToWorldMap();
		OpenGuildManagement();
		var cards = Shown<GuildManagementRoster>().GetComponentsInChildren<GuildMemberRosterCard>();
		BaseClass student = cards[0].Character;
		// A mentor must be older than 28 and at least level 5.
		foreach (var card in cards.Skip(1).Take(2))
		{
			card.Character.CharacterInfo.DayBorn = WorldInfo.Instance.CurrentDaySinceStartOfTime - 40 * WorldInfo.DAYS_IN_YEAR;
			if (card.Character.CurrentCharacterLevel < 5) typeof(BaseClass).GetField("mCurrentLevel", All).SetValue(card.Character, 5);
		}
		Click(cards[0]);
		PlayerLoop.RunFrame();
		var details = Shown<GuildManagementRosterDetails>();

		// In controller play a move down the list shows the second row's member, and CONFIRM makes them the mentor.
		ClickLabel(details, "Mentorship");
		var selector = Shown<GuildMentorSelectorScreen>();
		string second = Text(selector.GetComponentsInChildren<GuildMentorMemberListItem>()[1], "Name");
		Press(KeyCode.JoystickButton3);
		Press(KeyCode.S);
		Assert.Equal(second, Text(selector, "CharacterNameText"));
		Press(KeyCode.Return);
		Assert.Null(Shown<GuildMentorSelectorScreen>());
		var mentor = GuildManager.Instance.ActiveMentorshipsStudent[student.UNIQUE_ID].Mentor;
		Assert.Equal(second, mentor.CharacterInfo.FirstLastName);

		// With a mentor, the screen shows the current one and offers to end it.
		ClickLabel(details, "Mentorship");
		Assert.Equal(mentor.CharacterInfo.FirstLastName, Text(Shown<GuildMentorSelectorScreen>(), "CharacterNameText"));
		ClickLabel(Shown<GuildMentorSelectorScreen>(), "End Mentorship");
		Assert.True(GameHost.Click("Yes"));
		PlayerLoop.RunFrame();
		Assert.False(student.HasMentor);
		Assert.Equal(WorldInfo.Instance.CurrentDaySinceStartOfTime, GuildManager.Instance.Mentorships.Single().EndDayOfMentorship);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// What GuildManager.DelayedSetup does past the demo gate: the first council's fixed officers.
	static void HireFirstCouncil()
	{
		GuildManager.Instance.ReplaceBattlemaster(GuildCouncil.CreatePotentialBattlemaster(null, 4));
		GuildManager.Instance.ReplaceEmissary(GuildCouncil.CreatePotentialEmissary(null, 5));
		GuildManager.Instance.ReplaceSpymaster(GuildCouncil.CreatePotentialSpymaster(null, 7));
	}

	// ---- G6 ----
	[Fact]
	public void G6_CouncilTasksEndOnTheirDaysTheEmissarysCityWorkAndTheBattlemastersDiscipline()
	{
		BootToWorldMap();
		HireFirstCouncil();
		ClickLabel(OpenGuildManagement(), "Council");
		var council = Shown<GuildManagementCouncil>();
		var emissary = GuildManager.Instance.GuildCouncil.Emissary;
		Assert.Equal(emissary.FirstLastName, council.Emissary.NameText.text);
		Assert.False(council.NoEmissary.activeSelf);

		ClickLabel(council, "Work with a City");
		Click(Shown<MapPicker>().GetComponentsInChildren<MapPickerElement>().First(e => e.ElementName == "Seaspring"));
		PlayerLoop.RunFrame();
		Assert.Null(Shown<MapPicker>());
		Assert.Equal("Seaspring", emissary.CityWorkingWith.CityName);
		Assert.StartsWith("Improving relations with the city Seaspring", council.Emissary.TaskText.text);

		// The council's daily work: the emissary is back on the day the task ends.
		int back = emissary.NextReputationDayCheck;
		while (WorldInfo.Instance.CurrentDaySinceStartOfTime < back) RealmSimManager.Instance.SimulateDay();
		Assert.Null(emissary.CityWorkingWith);
		Assert.Equal(-1, emissary.NextReputationDayCheck);

		// The battlemaster's discipline: a member's personality trait picked in its popup is gone on the task's last day.
		ClickLabel(council, "Discipline");
		var pop = Shown<CharacterInfoPop>();
		while (pop.SelectedCharacter.GetPersonalityTraits().Count == 0) Click(pop.transform.Find("NextCharacterButton"));
		BaseClass member = pop.SelectedCharacter;
		CharacterTrait trait = member.GetPersonalityTraits()[0];
		ClickLabel(pop, "Confirm");
		var battlemaster = GuildManager.Instance.GuildCouncil.Battlemaster;
		int last = battlemaster.CharactersRemovingTraits.Single().LastDay;
		while (WorldInfo.Instance.CurrentDaySinceStartOfTime < last) RealmSimManager.Instance.SimulateDay();
		Assert.False(member.HasTrait(trait));
		Assert.Empty(battlemaster.CharactersRemovingTraits);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// ---- G7 ----
	[Fact]
	public void G7_HiredCouncilOfficersAndAShownCandidateTakeTheirSeats()
	{
		BootToWorldMap();
		HireFirstCouncil();
		var council = GuildManager.Instance.GuildCouncil;
		Assert.Equal(new[] { 4, 5, 7 }, new GuildCouncilMemberBase[] { council.Battlemaster, council.Emissary, council.Spymaster }.Select(m => m.Level));
		// Level 5 emissary: bonuses from its level, description from the council data.
		Assert.InRange(council.Emissary.FactionRepGainBonus, 0.5f, 0.55f);
		Assert.Equal(10 + (int)Mathf.Pow(10f, 5 * .26f), council.Emissary.CostPerMonth);
		Assert.False(string.IsNullOrEmpty(council.Emissary.Description));
		Assert.True(GuildManager.Instance.GetXpRate() > 1f);

		// A candidate shown in a scripted event and employed (Yarn CreateAndShowRandomEmissaryInfo and
		// EmployLastCreatedEmissary past the demo gate) takes the seat.
		var panel = Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/ScriptedEvents/ScriptedEventUi.prefab"),
			GameObject.FindGameObjectWithTag("Canvas").transform).GetComponent<ScriptedSceneUiPanel>();
		var next = GuildCouncil.CreatePotentialEmissary(null, 2);
		panel.ShowEmissaryDetails(next);
		Assert.Equal(next.FirstLastName, panel.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Single(t => t.name == "Name").text);
		GuildManager.Instance.ReplaceEmissary(next);
		Assert.Same(next, council.Emissary);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// ---- G10 ----
	[Fact]
	public void G10_MonthEndChargesSalariesAndFilesTheMonthlyReport()
	{
		BootToWorldMap();
		int salaries = GuildManager.Instance.GetRoster().Sum(m => m.CurrentSalary);
		var month = GuildManager.Instance.CurrentMonthlyData;

		// The days pass as the guild travels; the month rolls over on its last one.
		Assert.True(PlayerLoop.RunUntil(() => { RealmSimManager.Instance.SimulateDay(); return GuildManager.Instance.MonthlyReports.Count == 1; }, 40));

		var report = GuildManager.Instance.GetLatestMonthlyReport();
		Assert.Same(month, report);
		Assert.Equal(salaries, report.SalaryCosts);
		Assert.Equal(GuildManager.Instance.Gold, report.TotalGold);
		// The demo guild has no council: the adviser asks for a battlemaster first, in a line of that kind.
		Assert.Equal(GuildReportStatus.NEED_BATTLEMASTER, report.AdviserSuggestionEnum);
		Assert.Contains(report.AdviserSuggestion, DynamicDataManager.Instance.CouncilSuggestions[GuildReportStatus.NEED_BATTLEMASTER].Select(x => x.Text));
		Assert.NotSame(month, GuildManager.Instance.CurrentMonthlyData);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// ---- G11 ----
	[Fact]
	public void G11_GoldRenownAndGuildXpAreBookedAndGoldShownOnTheMap()
	{
		BootToWorldMap();
		var guild = GuildManager.Instance;
		int gold = guild.Gold;
		guild.ModifyGold(-200, GuildManager.GoldOriginType.SalaryCosts);
		guild.ModifyGold(350, GuildManager.GoldOriginType.MissionReward);
		Assert.Equal(gold + 150, guild.Gold);
		Assert.Equal(200, guild.CurrentMonthlyData.SalaryCosts);
		Assert.Equal(350, guild.CurrentMonthlyData.MissionIncome);
		Assert.Contains(GameHost.ScreenTexts(), t => t.EndsWith(Utility.CoinAbbrev + " " + (gold + 150)));

		// Each thousand of renown crossed is a guild point.
		int points = guild.CurrentGuildPoints, renown = guild.CurrentRenown, earned = guild.CurrentMonthlyData.TotalRenownEarned;
		guild.CurrentRenown = 1950;
		guild.CurrentRenown = 2100;
		Assert.Equal(points + 2, guild.CurrentGuildPoints);
		Assert.Equal(earned + 2100 - renown, guild.CurrentMonthlyData.TotalRenownEarned);

		// Guild XP still needed counts the levels already passed: level 3 with 350 XP is 50 into its 500.
		guild.GuildLevel = 3;
		guild.GuildXp = 350;
		Assert.Equal(450, guild.GuildXpToNextLevel);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// ---- G12 ----
	[Fact]
	public void G12_CustomizeOnAMembersDetailsOpensTheirPortraitEditor()
	{
		BootToWorldMap();
		OpenGuildManagement();
		var card = Shown<GuildManagementRoster>().GetComponentsInChildren<GuildMemberRosterCard>()[0];
		var member = card.Character;
		Click(card);
		PlayerLoop.RunFrame();

		Press(KeyCode.JoystickButton2);
		var customizer = Shown<CharacterCustomizerScreen>();
		Assert.Same(member, customizer.Character);
		Assert.Equal(member.CharacterInfo.FirstLastName, Text(customizer, "NameText"));
		int faces = DynamicDataManager.Instance.PortraitCustomizationImages.Count;
		member.PortraitFaceTypeIndex = faces - 2;
		customizer.OnNextFace();
		Assert.Equal(faces - 1, member.PortraitFaceTypeIndex);
		// The last face is as far as it goes.
		customizer.OnNextFace();
		Assert.Equal(faces - 1, member.PortraitFaceTypeIndex);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// ---- G14 ----
	[Fact]
	public void G14_SideButtonsSwitchTheViewsAndTheDetailsEditButtonOpensTheCustomiserThatItsButtonsAndEscapeClose()
	{
		BootToWorldMap();
		var ui = OpenGuildManagement();
		ClickLabel(ui, "Storage");
		Assert.NotNull(Shown<GuildManagementStorageScreen>());
		ClickLabel(ui, "Council");
		Assert.NotNull(Shown<GuildManagementCouncil>());
		ClickLabel(ui, "History");
		Assert.NotNull(Shown<GuildHistoryScreen>());
		ClickLabel(ui, "Roster");
		Click(Shown<GuildManagementRoster>().GetComponentsInChildren<GuildMemberRosterCard>()[0]);
		PlayerLoop.RunFrame();
		var details = Shown<GuildManagementRosterDetails>();

		ClickLabel(details, "Edit");
		var member = Shown<CharacterCustomizerScreen>().Character;
		member.PortraitFaceTypeIndex = 0;
		ClickLabel(Shown<CharacterCustomizerScreen>(), ">");
		Assert.Equal(1, member.PortraitFaceTypeIndex);
		ClickLabel(Shown<CharacterCustomizerScreen>(), "Close");
		Assert.Null(Shown<CharacterCustomizerScreen>());
		// Escape closes the customiser before the details screen under it.
		ClickLabel(details, "Edit");
		Press(KeyCode.Escape);
		Assert.Null(Shown<CharacterCustomizerScreen>());
		Assert.NotNull(Shown<GuildManagementRosterDetails>());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// ---- G15 ----
	[Fact]
	public void G15_StorageChangesItsFilterInControllerPlay()
	{
		BootToWorldMap();
		ClickLabel(OpenGuildManagement(), "Storage");
		// A controller button switches to controller play; the right trigger goes to the next filter.
		Press(KeyCode.JoystickButton3);
		Assert.True(TioInputManager.UsingController);
		Press(KeyCode.PageDown);
		Assert.Equal("Armor", Text(Shown<GuildManagementStorageScreen>(), "FilterName"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// The codex key while the codex is open leaves the one codex up.
	[Fact]
	public void TheCodexKeyPressedTwiceShowsOneCodex()
	{
		BootToWorldMap();
		Press(KeyCode.K);
		Press(KeyCode.K);
		Assert.Single(Object.FindObjectsOfType<CodexManager>());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// ---- G13 ----
	[Fact]
	public void G13_DaysPassingHealInjuriesEndTraitsAndWearOffFatigue()
	{
		BootToWorldMap();
		var member = GuildManager.Instance.GetRoster()[0];
		member.AddFatigue(2);
		var trait = CharacterTraitObject.PersonalityTraits.First(t => !member.GetPersonalityTraits().Contains(t)
			&& !member.HasTraits(CharacterTraitObject.GetConflictingTraits(t)));
		member.AddTrait(trait, 1);
		member.ApplyRandomInjuryToBodyPart(true);
		Assert.NotEmpty(member.GetInjuries(false));
		Assert.Contains(trait, member.GetPersonalityTraits());

		RealmSimManager.Instance.SimulateDay();
		RealmSimManager.Instance.SimulateDay();
		Assert.Equal(0, member.FatigueDays);
		Assert.DoesNotContain(trait, member.GetPersonalityTraits());
		Assert.True(PlayerLoop.RunUntil(() => { RealmSimManager.Instance.SimulateDay(); return member.GetInjuries(false).Count == 0; }, 400));
		Assert.Empty(PlayerLoop.Exceptions);
	}
}
