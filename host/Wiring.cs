// What the inspector wires on the scenes' and prefabs' objects: the animation events of their clips (and their buttons).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class GameHost
{
	// Buttons, one line per button: the script, its field or child (made if missing; "field/child" for a child of a field's
	// object; "" for the script's own object) that is the button, the script's handler that the button's persistent listener
	// calls, and the label shown on it (none where the layout names the button, as the tabs).
	static readonly (Type owner, string button, string handler, string label)[] Buttons =
	{
		(typeof(Loader), "PressAnyKeyText/WishlistButton", "OnWishlist", "Wishlist"),
		(typeof(Loader), "PressAnyKeyText/DiscordButton", "OnDiscord", "Discord"),
		(typeof(DemoSplash), "WishlistButton", "OnWishlist", "Wishlist"),
		(typeof(DemoSplash), "DiscordButton", "OnDiscord", "Discord"),
		(typeof(DemoSplash), "RestartButton", "OnRestart", "Restart"),
		(typeof(DemoSplash), "ExitButton", "OnExit", "Quit"),
		(typeof(ExitDungeonUi), "ExitButton", "OnExitClicked", "Exit Dungeon"),
		(typeof(ExpeditionSummary), "ContinueButtonText", "OnContinueButton", null),
		(typeof(NewTimeModPop), "ConfirmButton", "OnConfirmClick", "Confirm"),
		(typeof(ContractCompletedUI), "ContinueButton", "CloseScreen", "Continue"),
		(typeof(TravelConfirmPop), "ConfirmButton", "OnConfirmPressed", "Travel"),
		(typeof(TravelConfirmPop), "CancelButton", "OnCancelPressed", "Cancel"),
		(typeof(TownHubScreen), "EnterButton", "OnEnterCityPressed", "Enter City"),
		(typeof(TownHubScreen), "LeaveButton", "OnLeavePressed", "Stay on the Map"),
		(typeof(InTownHubScreen), "TownButton", "OnTownButtonClicked", "Town Square"),
		(typeof(InTownHubScreen), "TavernButton", "OnTavernButtonClicked", "Tavern"),
		(typeof(InTownHubScreen), "BountyButton", "OnBountyButtonClicked", "Bounty Board"),
		(typeof(InTownHubScreen), "MerchantButton", "OnMerchantButtonClicked", "Merchant"),
		(typeof(InTownHubScreen), "LeaveButton", "OnLeaveCityPressed", "Leave City"),
		(typeof(PrepareForDungeonScreen), "EmbarkButton", "OnEmbarkPressed", "Embark"),
		(typeof(PrepareForDungeonScreen), "ExitButton", "OnClosePressed", "Back"),
		(typeof(RecruitPartyMemberScreen), "HireButton", "OnHirePressed", "Hire"),
		(typeof(RecruitPartyMemberScreen), "DeclineButton", "OnDeclinePressed", "Decline"),
		(typeof(QuestLogUi), "JournalEntry/Accept", "OnAcceptClicked", "Accept Quest"),
		(typeof(QuestLogUi), "JournalEntry/Destination", "OnDestinationButtonClicked", "Set Destination"),
		(typeof(QuestLogUi), "Sorting", "ChangeSort", null),
		(typeof(QuestTitleUI), "TurnInButton", "OnTurnInPressed", "Turn In"),
		(typeof(PreCampingScreen), "ConfirmText", "OnConfirm", null),
		(typeof(PreCampingScreen), "CancelText", "OnCancel", null),
		(typeof(CampingScreen), "ShortLengthButton", "OnShortBtnClicked", null),
		(typeof(CampingScreen), "MediumLengthButton", "OnMediumBtnClicked", null),
		(typeof(CampingScreen), "LongLengthButton", "OnLongBtnClicked", null),
		(typeof(CampingScreen), "BeginCampButton", "OnBeginCampButton", null),
		(typeof(CampingScreen), "IncenseButton", "IncenseClick", "Incense"),
		(typeof(CampingScreen), "AddTimeButton", "AddTime", "+"),
		(typeof(CampingScreen), "RemoveTimeButton", "RemoveTime", "-"),
		(typeof(PlayerStatsCampingUI), "", "OnWatchSelected", null),
		(typeof(CampingIncenseSelectionPop), "CloseButton", "OnCloseSelected", "Close"),
		(typeof(NewMissionPartySelectScreen), "ContinueButton", "OnPartySelectedContinue", "Continue"),
		(typeof(CodexManager), "CloseButton", "OnClose", "Close"),
		(typeof(WorldInfo), "WorldView/DebugInfo/AdvanceDay", "DebugAdvanceDay", "Advance Day"),
		(typeof(WorldInfo), "WorldView/DebugInfo/ResetYear", "DebugResetYear", "Reset Year"),
		(typeof(RealmSimManager), "WorldView/DebugInfo/ClearLog", "ClearLog", "Clear Log"),
		(typeof(RealmSimManager), "WorldView/DebugInfo/PrintCityDetails", "PrintCityDetails", "Print City Details"),
		(typeof(OptionsScreen), "ApplyButton", "OnApply", "Apply"),
		(typeof(OptionsScreen), "CloseButton", "OnClose", "Close"),
		(typeof(TextSelector), "LeftButton", "OnLeftPress", "<"),
		(typeof(TextSelector), "RightButton", "OnRightPress", ">"),
		(typeof(GuildManagementUi), "RosterButton", "OnRoster", "Roster"),
		(typeof(GuildManagementUi), "StorageButton", "OnStorage", "Storage"),
		(typeof(GuildManagementUi), "ReputationButton", "OnReputation", "Reputation"),
		(typeof(GuildManagementUi), "CouncilButton", "OnCouncil", "Council"),
		(typeof(GuildManagementUi), "UpgradesButton", "OnUpgrades", "Upgrades"),
		(typeof(GuildManagementUi), "HistoryButton", "OnHistory", "History"),
		(typeof(GuildMemberRosterCard), "EditButton", "OnEditButton", "Edit"),
		(typeof(GuildManagementStorageScreen), "Tabs/Weapons", "OnFilterWeapons", null),
		(typeof(GuildManagementStorageScreen), "Tabs/Armor", "OnFilterArmor", null),
		(typeof(GuildManagementStorageScreen), "Tabs/Accessories", "OnFilterAccessories", null),
		(typeof(GuildManagementStorageScreen), "Tabs/Consumables", "OnFilterConsumables", null),
		(typeof(GuildManagementStorageScreen), "Tabs/Other", "OnFilterOther", null),
		(typeof(GuildManagementRosterDetails), "Tabs/Gear", "GoToGearScreen", null),
		(typeof(GuildManagementRosterDetails), "Tabs/Abilities", "GoToAbilityScreen", null),
		(typeof(GuildManagementRosterGear), "Tabs/Details", "GoToDetailsScreen", null),
		(typeof(GuildManagementRosterGear), "Tabs/Abilities", "GoToAbilityScreen", null),
		(typeof(GuildManagementAbilityScreen), "Tabs/Details", "GoToDetailsScreen", null),
		(typeof(GuildManagementAbilityScreen), "Tabs/Gear", "GoToGearScreen", null),
		(typeof(GuildManagementRosterDetails), "ButtonsScrollRect/Content/MentorshipButton", "OnShowMentorshipScreen", "Mentorship"),
		(typeof(GuildManagementCouncil), "Battlemaster/TaskButton1", "OnBattlemasterTask1", "Teach"),
		(typeof(GuildManagementCouncil), "Battlemaster/TaskButton2", "OnBattlemasterTask2", "Discipline"),
		(typeof(GuildManagementCouncil), "Emissary/TaskButton1", "OnEmissaryTask1", "Work with a House"),
		(typeof(GuildManagementCouncil), "Emissary/TaskButton2", "OnEmissaryTask2", "Work with a City"),
		(typeof(GuildManagementCouncil), "Spymaster/TaskButton1", "OnSpymasterTask1", "Spread Rumors"),
		(typeof(GuildManagementCouncil), "Spymaster/TaskButton2", "OnSpymasterTask2", "Uncover Secrets"),
		(typeof(GuildMentorSelectorScreen), "EndMentorshipButton", "OnEndMentorshipButton", "End Mentorship"),
		(typeof(MapPicker), "CloseButton", "OnClosePressed", "Close"),
		(typeof(CharacterInfoPop), "NextCharacterButton", "OnNextCharacter", ">"),
		(typeof(CharacterInfoPop), "NextOptionButton", "OnNextOption", ">"),
		(typeof(CharacterInfoPop), "ConfirmButton", "OnConfirm", "Confirm"),
		(typeof(CharacterInfoPop), "CancelButton", "OnCancel", "Cancel"),
		(typeof(CharacterCustomizerScreen), "PreviousFaceButton", "OnPreviousFace", "<"),
		(typeof(CharacterCustomizerScreen), "NextFaceButton", "OnNextFace", ">"),
		(typeof(CharacterCustomizerScreen), "PreviousPaletteButton", "OnPreviousPalette", "<"),
		(typeof(CharacterCustomizerScreen), "NextPaletteButton", "OnNextPalette", ">"),
		(typeof(CharacterCustomizerScreen), "CloseButton", "OnClose", "Close"),
	};

	// Animation events (a clip's AnimationEvents), one line per prefab: the script beside the prefab's Animator, the states,
	// triggers or bools (comma-separated) whose clips send them, and the methods sent, in order (the last at the clip's end).
	static readonly (Type owner, string clips, string[] methods)[] ClipEvents =
	{
		(typeof(NewTimeModPop), "Exit", new[] { "OnExit" }),
		(typeof(PostCombatUI), "Exit", new[] { "OnExit" }),
		(typeof(ContractCompletedUI), "Exit", new[] { "OnExit" }),
		// Every figure's attack and channel clips: the hit, then the end of the clip.
		(typeof(CharacterAnimationHandler), "Attack0,Attack1,Attack2,Attack3,Attack4,Attack5,Attack6,Channel0,Channel1", new[] { "OnAttackHit", "OnAnimComplete" }),
		// A bowman's attack clip looses the arrow, whose flight lands the hit, then ends.
		(typeof(ShootArrowAnimHelper), "Attack0", new[] { "TriggerShootArrowAtTargetAnim", "OnAnimComplete" }),
		// The wall trap's arrow flies as it appears (its default state) and hits at the clip's end.
		(typeof(ArrowFromWallTrap), Animator.EntryState, new[] { "DestroyObject" }),
	};

	// Wires what the scene or prefab being built made, as its inspector would (called by Done).
	static void Wire(List<Component> made)
	{
		foreach (var c in made.Distinct())
		{
			foreach (var b in Buttons.Where(b => b.owner == c.GetType()))
			{
				var path = b.button.Split('/');
				var value = c.GetType().GetField(path[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(c);
				var go = value is Component ? ((Component)value).gameObject : value as GameObject ?? (path[0] == "" ? c.gameObject : Child(c.gameObject, path[0]));
				foreach (var name in path.Skip(1)) go = Child(go, name);
				(go.GetComponent<UnityEngine.UI.Button>() ?? go.AddComponent<UnityEngine.UI.Button>()).onClick.AddPersistentListener(c, b.handler);
				if (b.label != null) Child(go, "Text").AddComponent<TMPro.TextMeshProUGUI>().text = b.label;
			}
			foreach (var e in ClipEvents.Where(e => e.owner == c.GetType()))
			{
				var animator = c.GetComponent<Animator>() ?? c.gameObject.AddComponent<Animator>();
				foreach (var clip in e.clips.Split(',')) animator.AddClipEvents(clip, e.methods);
			}
		}
	}
}
