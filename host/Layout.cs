// The layout parts of the scenes, prefabs and stages that the code finds: the boot scene's disclaimer, the HUD
// bar, the dungeon's message layer, the speech bubble, shrine and boss encounter parts, the guild screens' prefabs and the
// stage props.
using System;
using System.Reflection;
using UnityEngine;

public static partial class GameHost
{
	static void LayoutParts(string where)
	{
		if (where == "BootFlow") BootLayout();
		else if (where == "Prefabs") { GuildScreens(); PrefabLayout(); }
		else if (where.StartsWith("Stage:")) StageProps(where.Substring(6));
		else if (where == "WorldMap") HudBar("Guild", SystemHudItem.HUD_GUILD);
		else if (where == "Dungeon")
		{
			HudBar("Inventory", SystemHudItem.HUD_INVENTORY);
			// The layer that in-dungeon messages (ConversationManager.ShowMessage) go under.
			Obj("Canvas/DungeonMessages", "Dialogue");
		}
	}

	// The HUD bar: a button per system screen, each with the highlight it shows while pointed at (its own click handler).
	// The world map's bar starts with the guild (in the bar's first slot), the dungeon's with the party's inventory.
	static void HudBar(string first, SystemHudItem firstId)
	{
		var bar = Obj("Canvas/SystemUi", null, typeof(CanvasGroup), typeof(SystemUi)).GetComponent<SystemUi>();
		foreach (var (name, id) in new[] { (first, firstId), ("CharacterSheet", SystemHudItem.HUD_SHEET), ("Journal", SystemHudItem.HUD_JOURNAL),
			("OptionsMenu", SystemHudItem.HUD_OPTIONS) })
		{
			Obj("Canvas/SystemUi/" + name, null, typeof(UnityEngine.UI.Image), typeof(SystemHudButton)).GetComponent<SystemHudButton>().mId = id;
			Obj("Canvas/SystemUi/" + name + "/Selection", null, typeof(UnityEngine.UI.Image)).SetActive(false);
		}
		Set(bar, "Inventory", Obj("Canvas/SystemUi/" + first).GetComponent<SystemHudButton>());
	}

	// Parts of the prefabs made in Prefabs(): the speech bubble's panel, the scene message, the shrine panel, the boss
	// encounter's figures, the party figures' collision circles and the wall trap's arrow.
	static void PrefabLayout()
	{
		Obj("DialogueUi/Panel", null, typeof(UnityEngine.UI.Image));
		// A message in the dungeon scene (shown at once, as a group): its panel with the text and the (empty) choices below it.
		Obj("InDungeonMessage", null, typeof(CanvasGroup));
		Obj("InDungeonMessage/Panel/AllText", null, typeof(TMPro.TextMeshProUGUI));
		Obj("InDungeonMessage/Panel/Choices");
		// The shrine panel fades as a group; its content holds the sacrifice grid, a slot per item offered.
		var shrine = Obj("ShrineUi", null, typeof(CanvasGroup)).GetComponent<ShrineUi>();
		Obj("ShrineUi/Content");
		shrine.SacrificeContent = (RectTransform)Obj("ShrineUi/Content/Sacrifice/Grid/SacrificeContent").transform;
		for (int i = 0; i < 8; i++) Obj("ShrineUi/Content/Sacrifice/Grid/SacrificeContent/Slot" + i);
		// An item offered: its icon, its count and the highlight a click puts on it (the one sacrificed).
		shrine.ShrineItemPrefab = Template("ShrineItem", typeof(ItemOnObject), typeof(ClickHighlightItem));
		shrine.ShrineItemPrefab.tag = "SacrificeItem";
		Obj("ShrineItem/Icon", null, typeof(UnityEngine.UI.Image));
		Obj("ShrineItem/Count", null, typeof(TMPro.TextMeshProUGUI));
		Obj("ShrineItem/Highlight", null, typeof(UnityEngine.UI.Image)).SetActive(false);
		// The boss encounter prefab took the boss figure's name: the figure is the one its health bar belongs to.
		var boss = Obj("NecromancerBoss/HPOverlay").transform.parent.gameObject;
		boss.GetComponent<BaseEnemyStageObject>().EnemyId = EnemyIds.DeathLord;
		Obj("NecromancerBoss").GetComponent<NecromancerBossEncounter>().Characters = new[] { boss, Obj("SoulConjurer") };
		// The party's figures: the leader's collision circle is what the stage props' triggers look for.
		// It is also the Player that a pickup finds (PickUpItem), with the pack it puts its item into: a PlayerInventory that takes
		// no input of its own (switched off, so the party's own one alone answers the pack's events).
		foreach (var name in new[] { "Pyrolancer", "Guardian", "Pugilist", "Grappler", "Stormcaller", "Valkyrie" })
		{
			Obj(name + "/Render/Collision", "Player", typeof(CircleCollider2D)).GetComponent<CircleCollider2D>().radius = 20f;
			var pack = (PlayerInventory)Add(Obj(name + "/Render/Collision"), typeof(PlayerInventory));
			pack.enabled = false;
			pack.inventory = Obj(name + "/Render/Collision/inventory", null, typeof(Inventory));
		}
		// The arrow the wall trap shoots (its animation ends in ArrowFromWallTrap.DestroyObject).
		Prefab("Prefabs/Dungeons/Traps/Arrow/ArrowFromWallTrap.prefab", "dungeons", null);
		Obj("ArrowFromWallTrap/Arrow", null, typeof(SpriteRenderer), typeof(Animator), typeof(ArrowFromWallTrap));
	}

	// The boot scene starts with the disclaimer shown; its text fades in until a key hides both.
	static void BootLayout()
	{
		Obj("Loader/DisclaimerBackground", null, typeof(CanvasGroup));
		Obj("Loader/DisclaimerText", null, typeof(CanvasGroup)).GetComponent<CanvasGroup>().alpha = 0f;
		Obj("Loader/DisclaimerText/Text", null, typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>().text = "Disclaimer";
	}

	// The guild management screens, one prefab each (the screens open each other through their prefab fields), with the
	// parts their code takes for granted.
	static void GuildScreens()
	{
		foreach (var screen in new[] { typeof(GuildManagementRoster), typeof(GuildManagementStorageScreen), typeof(GuildManagementCouncil),
			typeof(GuildHistoryScreen), typeof(GuildManagementRosterDetails), typeof(GuildManagementRosterGear),
			typeof(GuildManagementAbilityScreen), typeof(GuildMentorSelectorScreen), typeof(GuildMemberHistoryScreen) })
		{
			s_Screens[screen] = Template(screen.Name, screen);
			Hints(screen.Name, screen);
			if (typeof(BaseGuildManagementScreen).IsAssignableFrom(screen)) Hints(screen.Name + "/Tabs", typeof(TioTabs));
		}
		// The tabs of the storage (its filters) and of the roster pages (Details, Gear, Abilities), in the order their code selects
		// them, each a button with its name and the mark it shows while selected; Wiring wires those that change the filter or the page.
		var filters = new[] { "Weapons", "Armor", "Accessories", "Consumables", "Other" };
		var pages = new[] { "Details", "Gear", "Abilities" };
		foreach (var (screen, tabs) in new[] { ("GuildManagementStorageScreen", filters), ("GuildManagementRosterDetails", pages),
			("GuildManagementRosterGear", pages), ("GuildManagementAbilityScreen", pages) })
			foreach (var tab in tabs)
			{
				Obj(screen + "/Tabs/" + tab, null, typeof(UnityEngine.UI.Button));
				Obj(screen + "/Tabs/" + tab + "/Selected", null, typeof(UnityEngine.UI.Image));
				Obj(screen + "/Tabs/" + tab + "/Text", null, typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>().text = tab;
			}
		// The details screen's fixed action button (Mentorship, wired in Wiring), an item of its buttons list.
		Obj("GuildManagementRosterDetails/ButtonsScrollRect/Content/MentorshipButton", null, typeof(GridListItem));
		// The gear screen's four slots show what is worn (a click takes it off).
		foreach (var slot in new[] { "CurHeadItem", "CurArmorItem", "CurWeaponItem", "CurOtherItem" })
			Obj("GuildManagementRosterGear/" + slot, null, typeof(EquipScreenItemGraphic)).GetComponent<EquipScreenItemGraphic>().IsCurEquipment = true;
		// The ability grid (sixteen icons) and the attribute column (eighteen rows), filled in order.
		Obj("GuildManagementAbilityScreen/AbilityScrollRect", null, typeof(TioScrollRect));
		for (int i = 0; i < 16; i++) Obj("GuildManagementAbilityScreen/AbilityScrollRect/Content/Ability" + i, null, typeof(AbilityIcon));
		Obj("GuildManagementRosterDetails/AttributesScrollRect", null, typeof(TioScrollRect));
		for (int i = 0; i < 18; i++) Obj("GuildManagementRosterDetails/AttributesScrollRect/Content/Attribute" + i, null, typeof(AttributeListItem));
		// The council's seats and its pickers: the map to send the emissary to (one element per city) and a character's info.
		foreach (var seat in new[] { "Battlemaster", "Emissary", "Spymaster" }) Obj("GuildManagementCouncil/" + seat, null, typeof(GuildCouncilUiComponent));
		var council = Obj("GuildManagementCouncil").GetComponent<GuildManagementCouncil>();
		council.MapPickerPrefab = Template("MapPicker", typeof(MapPicker));
		foreach (var city in Cities) Obj("MapPicker/Map/" + city, null, typeof(MapPickerElement)).GetComponent<MapPickerElement>().ElementName = city;
		council.CharacterInfoPrefab = Template("CharacterInfoPop", typeof(CharacterInfoPop));
		Set(Obj("GuildHistoryScreen").GetComponent<GuildHistoryScreen>(), "HistoryMemberScreenObject", Obj("GuildMemberHistoryScreen"));
		Set(Obj("GuildMemberHistoryScreen").GetComponent<GuildMemberHistoryScreen>(), "HistoryScreenObject", Obj("GuildHistoryScreen"));
	}

	// The controller hints a script shows (its UiHintObject fields), each with its icon and text.
	static void Hints(string path, Type script)
	{
		Obj(path, null, script);
		for (var t = script; t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (f.FieldType == typeof(UiHintObject))
				{
					Obj(path + "/" + f.Name, null, typeof(UiHintObject), typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.LayoutElement));
					Obj(path + "/" + f.Name + "/Text", null, typeof(TMPro.TextMeshProUGUI));
				}
	}

	// The stage props, each with the trigger the leader's collision circle enters. On the spot where the party appears (the
	// stage's SpawnLocation): a shrine only on the shrine's room (gone where the quest has none), a wall trap (only on the
	// stages the tutorial's fight does not use), the demo's end (the leader in range) only on the hallway. A step apart to its right, where the
	// leader walks to in the player's control (PlayerControl): a loot container, an object to inspect, a door out.
	static void StageProps(string stage)
	{
		string scene = stage + "/Layout/Scene/";
		if (stage == "ShrineRoom") Obj(scene + "ShrineVisualObject", null, typeof(BoxCollider2D), typeof(ShrineVisualObject));
		// A ring lying where the leader stands in the shrine's room, taken with E.
		if (stage == "ShrineRoom") Obj(scene + "PickUpItem", null, typeof(PickUpItem)).GetComponent<PickUpItem>().item = new Item("tiogemRing");
		if (stage != "sewer0_layout0_ThemeBasic") Obj(scene + "DungeonTrap", null, typeof(BoxCollider2D), typeof(DungeonTrap));
		if (stage == "LargeHallway") Obj(scene + "RangeOfLeaderCheck", null, typeof(RangeOfLeaderCheck));
		foreach (var trigger in Obj(stage).GetComponentsInChildren<BoxCollider2D>()) if (trigger.name != "COMBAT_AREA") trigger.size = new Vector2(300, 300);
		int x = 30;
		foreach (var prop in new[] { typeof(LootableObject), typeof(InspectableObject), typeof(Teleporter) })
		{
			var go = Obj(scene + prop.Name, null, typeof(BoxCollider2D), prop);
			if (prop == typeof(InspectableObject)) Set(go.GetComponent(prop), "ScriptedEventToPlayOnInspection", "SE.InspectWall");
			go.transform.localPosition = new Vector3(x, 0f, 0f);
			go.GetComponent<BoxCollider2D>().size = new Vector2(10, 300);
			x += 50;
		}
	}
}
