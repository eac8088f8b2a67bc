// The world map's parts: the map view kept under Global (SystemsManager.WorldViewGameObject), which lasts across dungeons,
// the map's travel graph (cities, the roads between neighbours, dungeon sites), its debug panel and its ambience.
using UnityEngine;

public static partial class GameHost
{
	// The Global prefab, which the world view is added to.
	static GameObject s_Global;

	static void WorldParts(string where)
	{
		if (where == "Prefabs") WorldView("Global/WorldView");
		if (where == "Dungeon") DungeonAmbience();
		// The scene's event manager, which the camera asks for a running event during the map's scripted events.
		if (where == "WorldMap") Obj("NpcEventManager", null, typeof(NpcEventManager));
	}

	// The map view as the Global prefab holds it: the code switches it on on the map (WorldMapCanvasUi) and off in the
	// dungeon (SystemsManager.OnEnterDungeon), so the map, its cities and the party's icon are made once.
	static void WorldView(string view)
	{
		s_Paths["Global"] = s_Global;
		s_Global.GetComponent<SystemsManager>().WorldViewGameObject = Obj(view);
		var realm = s_Global.GetComponent<RealmSimManager>();
		string nodes = view + "/Map/PathNodesParent";
		// The A* point graph: every object under PathNodesParent is a node, linked to those at most 110 map units off, so
		// the graph holds the cities, the road nodes between them, the sea and the shown dungeon sites.
		realm.AstarPath = Obj(view + "/AStar", null, typeof(AstarPath)).GetComponent<AstarPath>();
		realm.AstarPath.root = Obj(nodes).transform;
		realm.AstarPath.maxDistance = 110f;
		realm.PlayerPathfindingTarget = Obj(view + "/TargetPos");
		Obj(view + "/AStarPathStart", null, typeof(AIPath2DWorldMapPlayer));
		// The party's icon starts at the guild's home, the first city.
		realm.PlayerMapIcon = Obj(view + "/PlayerMapIcon", "PlayerMapIcon", typeof(AIPath2DWorldMapPlayer)).GetComponent<AIPath2DWorldMapPlayer>();
		realm.PlayerMapIcon.transform.position = CityAt(0);
		realm.DisabledNodes = Obj(view + "/DisabledNodes").transform;
		// The sea and the shown dungeons: containers placed on the guild's home city, the first city node.
		Obj(nodes + "/_SEA").transform.position = CityAt(0);
		Obj(nodes + "/ActiveDungeons", "ActiveDungeons").transform.position = CityAt(0);
		// Cities on a grid 300 map units apart. The roads join at a crossroads beside each city (a search leaves the other
		// cities out of the graph, not the roads): from there to the crossroads right and below, and to the city.
		for (int i = 0; i < Cities.Length; i++)
		{
			string city = nodes + "/" + Cities[i];
			Obj(city, "City", typeof(CityStageObject), typeof(SpriteRenderer)).GetComponent<CityStageObject>().CanClickToTravelTo = true;
			Obj(city).transform.position = CityAt(i);
			foreach (var art in new[] { "/SmallArt", "/MediumArt", "/CapitalArt" })
				foreach (var status in new[] { "/Normal", "/OtherStatus" }) Obj(city + art + status, null, typeof(SpriteRenderer));
			Add(Obj(city + "Crossroads"), typeof(TravelPathNode)).transform.position = Crossroads(i);
			if (i % 8 < 7 && i + 1 < Cities.Length) Road(nodes, Crossroads(i), Crossroads(i + 1));
			if (i + 8 < Cities.Length) Road(nodes, Crossroads(i), Crossroads(i + 8));
		}
		// The dungeon sites wait off the graph until a quest shows one; each lies in the middle of a block of four cities,
		// with a road from the crossroads above and left of it.
		var sites = new[] { "OldMillCave", "BarrowHill", "SunkenKeep" };
		for (int i = 0; i < sites.Length; i++)
		{
			var marker = Obj(view + "/Map/_InactiveDungeonLocations/" + sites[i], null, typeof(DungeonTravelDestinationObj), typeof(SpriteRenderer));
			marker.transform.position = CityAt(18 * i) + new Vector3(150, -150, 0);
			marker.GetComponent<DungeonTravelDestinationObj>().Region = "HighlandReach";
			marker.GetComponent<DungeonTravelDestinationObj>().CanClickToTravelTo = true;
			Road(nodes, Crossroads(18 * i), marker.transform.position);
		}
		Obj(view + "/Map", "WorldMap", typeof(WorldMap)).GetComponent<WorldMap>().PathNodesParent = Obj(nodes).transform;
		// The realm's debug panel, which the realm hides at its start: the log, the year, the map toggles, the debug-line
		// toggles (WorldSimDebugInfo) and the debug buttons (their listeners are the button table's).
		string debug = view + "/DebugInfo";
		realm.LogTextObject = Obj(debug, null, typeof(WorldSimDebugInfo));
		realm.LogText = Obj(debug + "/LogText", null, typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>();
		realm.YearInfo = Obj(debug + "/YearInfo", null, typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>();
		foreach (var toggle in new[] { "CityNames", "CountyBorders", "CountyNames", "FarmsToggle" })
			Set(realm, toggle, Obj(debug + "/" + toggle, null, typeof(UnityEngine.UI.Toggle)).GetComponent<UnityEngine.UI.Toggle>());
		foreach (var part in new[] { "BattleLines", "FactionLines" })
		{
			var toggle = Obj(debug + "/" + part, null, typeof(UnityEngine.UI.Toggle)).GetComponent<UnityEngine.UI.Toggle>();
			toggle.onValueChanged.AddPersistentListener(realm.LogTextObject.GetComponent<WorldSimDebugInfo>(), "Toggle" + part + "ValueChanged", toggle);
		}
		foreach (var part in new[] { "/AdvanceDay", "/ResetYear", "/ClearLog", "/PrintCityDetails" }) Obj(debug + part, null, typeof(UnityEngine.UI.Button));
		Weather(view + "/Weather");
		// The sea's surface, its ripples scrolling.
		Obj(view + "/Map/Water", null, typeof(SpriteRenderer), typeof(WaterEffectAnim)).GetComponent<SpriteRenderer>().material = new Material((Shader)null);
	}

	// The map's weather: clouds (with their shadows) drifting from spawn points along the top of the map, flocks of birds and
	// a bank of fog, each with blank art.
	static void Weather(string path)
	{
		var weather = Obj(path, null, typeof(WorldMapWeather)).GetComponent<WorldMapWeather>();
		weather.CloudSpawnParent = Obj(path + "/CloudSpawns").transform;
		foreach (float x in new[] { 1000f, 2500f, 4000f, 5500f }) Obj(path + "/CloudSpawns/Spawn" + x).transform.position = new Vector3(x, 700, 0);
		weather.CloudContainer = Obj(path + "/Clouds").transform;
		weather.Clouds = new[] { BlankSprite() };
		weather.CloudShadowss = new[] { BlankSprite() };
		weather.Fogs = new[] { BlankSprite() };
		var cloud = Template("Cloud", typeof(SpriteRenderer), typeof(WorldMapCloud));
		Set(cloud.GetComponent<WorldMapCloud>(), "Cloud", new[] { cloud.GetComponent<SpriteRenderer>() });
		Set(cloud.GetComponent<WorldMapCloud>(), "Shadow", new[] { Obj("Cloud/Shadow", null, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>() });
		weather.CloudPrefabs = new[] { cloud };
		weather.BirdPrefabs = new[] { Template("Bird", typeof(Animator)) };
		Obj("Bird/Sprite", null, typeof(SpriteRenderer));
		var fog = Obj(path + "/Fog", null, typeof(WorldMapFog)).GetComponent<WorldMapFog>();
		fog.RandomizeImages = true;
		var bank = Obj(path + "/Fog/Bank", null, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		bank.material = new Material((Shader)null);
		Set(fog, "Fog", new[] { bank });
	}

	// The dungeon's ambience: a parallax backdrop, the reflecting water and the light props that the ambient light dims.
	static void DungeonAmbience()
	{
		Obj("Backdrop", null, typeof(SpriteRenderer), typeof(ParallaxObject));
		Obj("Reflection/WaterQuad", null, typeof(MeshRenderer), typeof(WaterQuad1));
		Obj("Lighting/Props/Torch", null, typeof(SpriteRenderer), typeof(LightProp));
		Obj("Lighting/Props/Glow", null, typeof(SpriteRenderer), typeof(LightPropUpdate));
	}

	// The grid starts a block in from the origin, which the realm's day count reads as "no position yet".
	static Vector3 CityAt(int i)
	{
		return new Vector3(300 + 300 * (i % 8), -300 - 300 * (i / 8), 0);
	}

	static Vector3 Crossroads(int i)
	{
		return CityAt(i) + new Vector3(0, -10, 0);
	}

	// Road nodes from one place to another, at most 100 map units apart.
	static void Road(string nodes, Vector3 from, Vector3 to)
	{
		int steps = Mathf.CeilToInt(Vector3.Distance(from, to) / 100f);
		for (int s = 1; s < steps; s++)
			Add(Obj(nodes + "/Road_" + from.x + "_" + from.y + "_" + s + "_" + to.x + "_" + to.y), typeof(TravelPathNode)).transform.position = Vector3.Lerp(from, to, s / (float)steps);
	}
}
