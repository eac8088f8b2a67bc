/*
 * Holds the world simulation's runtime state (cities, kingdoms, wars, characters, log text) and
 * advances it one day at a time. Start creates the variables and launches the LoadData coroutine.
 * LoadData waits for dynamic data, then builds a CityDetails for each object tagged City and
 * assigns ruling houses. It then sets up the fixed kingdoms, neighbors and sea ports, creates
 * factions and opinions, and starts the distance coroutine. That coroutine reads cached city
 * distances from a text file, searches the rest through pathfinding while yielding frames, and
 * rewrites the whole file. SimulateDay advances the calendar, resource nodes, kingdoms, houses,
 * people and active wars in that order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Pathfinding;

using UnityEngine.UI;

public class RealmSimManager : MonoBehaviour
{

	public static bool DEBUG_DRAW_BATTLE_LINES = true;
	public static bool DEBUG_DRAW_FACTION_LINES = true;
	/// <summary>
	/// Backing field for Instance, filled lazily on first access.
	/// </summary>
	static RealmSimManager _instance;
	public RealmSimVariables Variables;
	/// <summary>
	/// Indexed by city name when sea ports are attached in LoadData, so those names must be present
	/// by then; nothing in this class adds to it.
	/// </summary>
	public Dictionary<string, CityDetails> CitiesDictionary = new Dictionary<string, CityDetails>();
	/// <summary>
	/// Filled once in LoadData, in the order FindGameObjectsWithTag returns the City objects;
	/// GetCities and the random-order copy are both built from it.
	/// </summary>
	List<CityDetails> Cities = new List<CityDetails>();
	/// <summary>
	/// Creation order in LoadData matters, because the neighbor links there are wired by list
	/// index.
	/// </summary>
	List<Kingdom> Kingdoms = new List<Kingdom>();
	public List<WarObject> ActiveWars = new List<WarObject>();
	public List<WarObject> PreviousWars = new List<WarObject>();
	/// <summary>
	/// Keyed by each character's UNIQUE_ID; AddCharacter overwrites an existing entry with the same
	/// id.
	/// </summary>
	Dictionary<ShortGuid, BaseClass> AllCharacters = new Dictionary<ShortGuid, BaseClass>();
	public BountiesManager BountiesManager = new BountiesManager();
	public float nextSimAdvance = 1000f;

	WorldInfo RealmCalendar;

	// World Map
	public ResourceNodeManager ResourceNodeManager;
	public AIPath2DWorldMapPlayer PlayerMapIcon;
	public AIPath2DWorldMapPlayer InvisibleDistanceMarker;
	public GameObject PlayerPathfindingTarget;
	public AstarPath AstarPath;
	public Transform DisabledNodes;
	/// <summary>
	/// Remembers the last logged line so that AddLogText can drop an immediate repeat of the same
	/// text.
	/// </summary>
	string LastLogText = "";

	public Text LogText;
	public GameObject LogTextObject;
	public Text YearInfo;

	public Toggle CityNames;
	public Toggle CountyBorders;
	public Toggle CountyNames;
	public Toggle FarmsToggle;

	/// <summary>
	/// Parallel to oldNodes: oldParent[j] is the parent oldNodes[j] had before a distance search
	/// moved it, and the two are matched by index when parents are restored.
	/// </summary>
	List<Transform> oldParent = new List<Transform>();
	TravelDestinationObj[] oldNodes = new TravelDestinationObj[0];
	public float lastSimAdvance;
	public bool AutoSim;

	/// <summary>
	/// Looks the manager up in the scene on first use. If none exists and the game is not shutting
	/// down, it instantiates the global prefab and takes its component. While shutting down it can
	/// therefore return null.
	/// </summary>
	public static RealmSimManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(RealmSimManager)) as RealmSimManager;
				if (_instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
				{
					GameObject go = Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
					_instance = go.GetComponent<RealmSimManager>();			
				}
			}

			return _instance;
		}
	}

	public SimRulingHouse GetHouse(ShortGuid id)
	{
		// Checks the key first, so an unknown id yields null instead of an exception.
		if (SimHouseDataManager.Instance.Houses.ContainsKey(id))
		{
			return SimHouseDataManager.Instance.Houses[id];
		}

		return null;
	}

	public Kingdom GetKingdom(string name)
	{
		// First kingdom whose Name matches exactly, or null when none does.
		return Kingdoms.FirstOrDefault(k => k.Name == name);
	}
	/// <summary>
	/// Fisher–Yates shuffle on a copy, so Cities keeps its order. Random.Range with ints excludes
	/// the upper bound, so j falls in i..n-1. With 3 cities, step 0 swaps with index 0–2 and step 1
	/// with index 1–2. Zero or one city skips the loop.
	/// </summary>
	public IList<CityDetails> GetCitiesInRandomOrder()
	{
		List<CityDetails> cities = new List<CityDetails>(Cities);
		int n = cities.Count;
		for (int i = 0; i < n - 1; i++)
		{
			int j = UnityEngine.Random.Range(i, n);
			CityDetails temp = cities[i];
			cities[i] = cities[j];
			cities[j] = temp;
		}

		return cities;
	}
	public IList<CityDetails> GetCities()
	{
		// Returns a read-only view over the live list, so later additions show through it, but
		// callers cannot modify it.
		return Cities.AsReadOnly();
	}

	public void AddLogText(string s)
	{
		// No-op without a Text target. Identical consecutive messages are logged once.
		if (LogText != null && LastLogText != s)
		{
			LastLogText = s;
			// Newest lines go on top. Once the old text passes 10000 characters, only its first
			// 10000 (the newest part) are kept. For example, 10500 old characters become the new
			// line, a newline, and the first 10000 of them.
			if (LogText.text.Length > 10000)
			{
				LogText.text = s + '\n' + LogText.text.Substring(0, 10000);
			}
			else
			{
				LogText.text = s + '\n' + LogText.text;
			}
		}
	}

	// World map is loaded
	public void SetupWorldMap()
	{
		// Rebinds the map icon, the pathfinding target and the A* component by tag and object name
		// each time the world map loads, so those scene names must exist then; the log is also
		// cleared.
		PlayerMapIcon = GameObject.FindGameObjectWithTag("PlayerMapIcon").GetComponent<AIPath2DWorldMapPlayer>();
		PlayerPathfindingTarget = GameObject.Find("TargetPos");
		AstarPath = GameObject.Find("AStar").GetComponent<AstarPath>();

		if (LogText != null)
		{
			LogText.text = "";
		}
	}

	/// <summary>
	/// Picks a starting city name for an origin id. Size- and port-based origins draw random cities
	/// up to 100 times (i++ &lt; 100 runs the body 100 times) and fall through to "" if none match.
	/// Capital picks a random kingdom's capital, temple any city, and the wild and unknown origins
	/// return "" at once.
	/// </summary>
	public string GetRandomOriginCity(string originId)
	{
		int i = 0;
		switch (originId)
		{
			case "OriginSmallVillage":
				while (i++ < 100)
				{
					int randomCity = UnityEngine.Random.Range(0, Cities.Count);
					if (Cities[randomCity].Size == CitySize.Small)
					{
						return Cities[randomCity].CityName;
					}
				}
				break;
			case "OriginBornInWild":
				return "";
			case "OriginUnknown":
				return "";
			case "OriginLargeCity":
				while (i++ < 100)
				{
					int randomCity = UnityEngine.Random.Range(0, Cities.Count);
					if (Cities[randomCity].Size == CitySize.Large)
					{
						return Cities[randomCity].CityName;
					}
				}
				break;
			// Unlike the size cases this draws from Kingdoms, so it depends on LoadData having
			// already built them.
			case "OriginCapital":
				int randomKingdom = UnityEngine.Random.Range(0, Kingdoms.Count);
				return Kingdoms[randomKingdom].Capital.CityName;
			case "OriginTemple":
				int randomTemple = UnityEngine.Random.Range(0, Cities.Count);
				return Cities[randomTemple].CityName;
			case "OriginPortCity":
				while (i++ < 100)
				{
					int randomCity = UnityEngine.Random.Range(0, Cities.Count);
					if (Cities[randomCity].Port != null)
					{
						return Cities[randomCity].CityName;
					}
				}
				break;
		}


		return "";
	}
	public BaseClass FindCharacter(ShortGuid guid)
	{
		BaseClass result = null;
		// TryGetValue leaves result null when the id is absent, so a missing character yields
		// null.
		AllCharacters.TryGetValue(guid, out result);
		return result;
	}

	public void AddCharacter(BaseClass bc)
	{
		AllCharacters[bc.UNIQUE_ID] = bc;
	}

	public void RemoveCharacter(BaseClass bc)
	{
		// Characters with an empty id are skipped; an id that is not present is simply not
		// removed.
		if (bc.UNIQUE_ID != ShortGuid.Empty)
		{
			AllCharacters.Remove(bc.UNIQUE_ID);
		}
	}

	public void RepopulateRepeatableQuestInHubs()
	{
		// Asks every city to refill its repeatable quests; the order follows the Cities list.
		for (int i = 0; i < Cities.Count; i++)
		{
			Cities[i].PopulateWithRepeatableQuests();
		}
	}

	void Start()
	{
		// Variables are created and initialized before LoadData starts, so anything LoadData
		// triggers can already read them.
		Variables = new RealmSimVariables();
		Variables.Init();
		RealmCalendar = WorldInfo.Instance;
		if (LogText != null)
		{
			LogText.text = "";
            // The log panel starts hidden and empty; later messages are still written into it.
            LogTextObject.SetActive(false);
		}
		StartCoroutine(LoadData());
	}

	IEnumerator LoadData()
	{
		// check if cities are already spawned in
		while (!DynamicDataManager.Instance.FinishedLoading)
		{
			yield return null;
		}

		// Snapshot of the houses as a list, so they can be scanned by index for every city.
		IList<SimRulingHouse> houses = SimHouseDataManager.Instance.Houses.Values.ToList();

		GameObject[] cities = GameObject.FindGameObjectsWithTag("City");
		for (int i = 0; i < cities.Length; i++)
		{
			CityStageObject cityStage = cities[i].GetComponent<CityStageObject>();
			// The city's name is taken from its GameObject name, which is what every later Find,
			// port and codex lookup by name matches against.
			cityStage.Name = cityStage.transform.name;
			CityDetails city = new CityDetails(cityStage.Name);
			city.stageObject = cityStage;
			cityStage.Data = city;
			Cities.Add(city);

			SimRulingHouse Ruler = null;
			// The first house, in dictionary order, whose DefaultCity contains the city name
			// becomes its ruler; later matches are ignored.
			for (int k = 0; k < houses.Count; k++)
			{
				if (houses[k].Data.DefaultCity.Contains(city.CityName))
				{
					city.Ruler = houses[k];
					Ruler = houses[k];
					break;
				}
			}

			// Called for every city, passing null when no house matched.
			SimHouseDataManager.Instance.SetNewHouseAsActive(city, ReasonForNewHouse.None, Ruler);

			if (Ruler != null)
			{
				// A city that is not the ruler's seat is recorded as one of the house's holdings.
				if (Ruler.Seat != city)
				{
					Ruler.AddHolding(city);
				}
			}
		}

		// Kingdoms are built from fixed city names, and each capital is also listed among its
		// counties. Cities.Find returns null for a name not in the scene.
		Kingdom kingdom = new Kingdom();
		kingdom.Name = "Kingdom Of Calm";
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown0"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown00"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown1"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown18"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown19"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown20"));
		kingdom.Capital = Cities.Find(f => f.CityName == "TestTown0");
		kingdom.BordersOpen = false;
		Kingdoms.Add(kingdom);

		kingdom = new Kingdom();
		kingdom.Name = "Kingdom Of Rage";
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown2"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown3"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Seaspring"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown6"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown8"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown9"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown21"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown22"));
		kingdom.Capital = Cities.Find(f => f.CityName == "Seaspring");
		kingdom.BordersOpen = false;
		Kingdoms.Add(kingdom);

		kingdom = new Kingdom();
		kingdom.Name = "Kingdom Of Spirit";
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown10"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown11"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown12"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown13"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown59"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown24"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown23"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown25"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown26"));
		kingdom.Capital = Cities.Find(f => f.CityName == "TestTown13");
		kingdom.BordersOpen = false;
		Kingdoms.Add(kingdom);

		kingdom = new Kingdom();
		kingdom.Name = "Kingdom Of Shame";
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown14"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown15"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Eastoncort"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown17"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown27"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Felstead"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Eastoncort"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown4"));
		kingdom.Capital = Cities.Find(f => f.CityName == "TestTown4");
		kingdom.BordersOpen = false;
		Kingdoms.Add(kingdom);

		kingdom = new Kingdom();
		kingdom.Name = "Kingdom Of Pumpkins";
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown30"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown31"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown32"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Welburn"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Shepfeld"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Rothwyke"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Graveswood"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Trusmond"));
		kingdom.Capital = Cities.Find(f => f.CityName == "TestTown32");
		kingdom.BordersOpen = false;
		Kingdoms.Add(kingdom);

		kingdom = new Kingdom();
		kingdom.Name = "Highland Reach";
		kingdom.IdName = "HighlandReach";
		kingdom.IsVisible = true;
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Westerud"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Grismont"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Raynhelheim"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Haestenhold"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Tjorvik"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Ysgarde"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Jorhurst"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Byrnborg"));
		kingdom.Capital = Cities.Find(f => f.CityName == "Jorhurst");
		Kingdoms.Add(kingdom);

		kingdom = new Kingdom();
		kingdom.Name = "Winter's Reign";
		kingdom.IdName = "WintersReign";
		kingdom.IsVisible = true;
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Wealdon"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Reignhavn"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Eisgatt"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Larstad"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Hrolberg"));
		kingdom.Capital = Cities.Find(f => f.CityName == "Reignhavn");
		kingdom.BordersOpen = false;
		Kingdoms.Add(kingdom);

		kingdom = new Kingdom();
		kingdom.Name = "Dragate";
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Helghamn"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Korunhal"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Daelsted"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Corhem"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Ernswick"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "Stenholm"));
		kingdom.Capital = Cities.Find(f => f.CityName == "Helghamn");
		kingdom.BordersOpen = false;
		Kingdoms.Add(kingdom);

		kingdom = new Kingdom();
		kingdom.Name = "Hawaii";
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown60"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown61"));
		kingdom.counties.Add(Cities.Find(f => f.CityName == "TestTown62"));
		kingdom.Capital = Cities.Find(f => f.CityName == "TestTown60");
		kingdom.BordersOpen = false;
		Kingdoms.Add(kingdom);

		// Calm
		Kingdoms[0].Neighbors.Add(Kingdoms[1]);
		// Every pair is listed in both kingdoms' Neighbors. Indexes follow creation order above: 0
		// is the first kingdom built and 8 the last.
		Kingdoms[0].Neighbors.Add(Kingdoms[8]);

		// Rage
		Kingdoms[1].Neighbors.Add(Kingdoms[0]);
		Kingdoms[1].Neighbors.Add(Kingdoms[2]);
		Kingdoms[1].Neighbors.Add(Kingdoms[3]);

		// Spirit
		Kingdoms[2].Neighbors.Add(Kingdoms[1]);
		Kingdoms[2].Neighbors.Add(Kingdoms[3]);

		// Shame
		Kingdoms[3].Neighbors.Add(Kingdoms[1]);
		Kingdoms[3].Neighbors.Add(Kingdoms[2]);
		Kingdoms[3].Neighbors.Add(Kingdoms[4]);
		Kingdoms[3].Neighbors.Add(Kingdoms[5]);

		// Pumpkins
		Kingdoms[4].Neighbors.Add(Kingdoms[3]);
		Kingdoms[4].Neighbors.Add(Kingdoms[5]);
		Kingdoms[4].Neighbors.Add(Kingdoms[6]);

		// Reach
		Kingdoms[5].Neighbors.Add(Kingdoms[3]);
		Kingdoms[5].Neighbors.Add(Kingdoms[4]);
		Kingdoms[5].Neighbors.Add(Kingdoms[6]);
		Kingdoms[5].Neighbors.Add(Kingdoms[7]);

		// Reign
		Kingdoms[6].Neighbors.Add(Kingdoms[4]);
		Kingdoms[6].Neighbors.Add(Kingdoms[5]);

		// Dragate
		Kingdoms[7].Neighbors.Add(Kingdoms[5]);

		// Hawaii
		Kingdoms[8].Neighbors.Add(Kingdoms[0]);

		// easier to set deep sea ports here rather than init them all
		PortCity PC = new PortCity();
		// Each of the four port cities gets its own PortCity whose destinations are the other
		// three, so the sea routes form a complete four-way network.
		PC.Destinations.Add(Cities.Find(f => f.CityName == "TestTown60"));
		PC.Destinations.Add(Cities.Find(f => f.CityName == "Seaspring"));
		PC.Destinations.Add(Cities.Find(f => f.CityName == "Raynhelheim"));
		CitiesDictionary["TestTown1"].Port = PC;

		PC = new PortCity();
		PC.Destinations.Add(Cities.Find(f => f.CityName == "TestTown1"));
		PC.Destinations.Add(Cities.Find(f => f.CityName == "Seaspring"));
		PC.Destinations.Add(Cities.Find(f => f.CityName == "Raynhelheim"));
		CitiesDictionary["TestTown60"].Port = PC;

		PC = new PortCity();
		PC.Destinations.Add(Cities.Find(f => f.CityName == "Seaspring"));
		PC.Destinations.Add(Cities.Find(f => f.CityName == "TestTown60"));
		PC.Destinations.Add(Cities.Find(f => f.CityName == "TestTown1"));
		CitiesDictionary["Raynhelheim"].Port = PC;

		PC = new PortCity();
		PC.Destinations.Add(Cities.Find(f => f.CityName == "Raynhelheim"));
		PC.Destinations.Add(Cities.Find(f => f.CityName == "TestTown60"));
		PC.Destinations.Add(Cities.Find(f => f.CityName == "TestTown1"));
		CitiesDictionary["Seaspring"].Port = PC;

		for (int i = 0; i < Kingdoms.Count; i++)
		{
			// Vassals are the rulers of every county except the capital. The capital's ruler
			// becomes faction leader after the capital's size is raised through ModifySize(3,
			// true).
			List<SimRulingHouse> vassals = new List<SimRulingHouse>();
			for (int k = 0; k < Kingdoms[i].counties.Count; k++)
			{
				if (Kingdoms[i].Capital != Kingdoms[i].counties[k])
				{
					vassals.Add(Kingdoms[i].counties[k].Ruler);
				}
			}
			Kingdoms[i].Capital.ModifySize(3, true);

			SimHouseDataManager.Instance.CreateFaction(Kingdoms[i].Capital.Ruler, vassals);
		}

		for (int i = 0; i < Kingdoms.Count; i++)
		{
			Kingdom kingdom_1 = Kingdoms[i];
			for (int j = 0; j < kingdom_1.counties.Count; j++)
			{
				// Gives each county a back-reference to its kingdom and fresh reputation data
				// aimed at its ruler. The codex loop below reads item.kingdom, so it depends on
				// this pass.
				kingdom_1.counties[j].kingdom = kingdom_1;
				kingdom_1.counties[j].ReputationWithRulers = new SimHouseReputationData();
				kingdom_1.counties[j].ReputationWithRulers.Them = kingdom_1.counties[j].Ruler;
			}
		}

		// Need to do diplomacy screen before adding religious opinions
		for (int i = 0; i < Kingdoms.Count; i++)
		{
			Kingdom kingdom_1 = Kingdoms[i];
			for (int j = 0; j < kingdom_1.counties.Count; j++)
			{
				kingdom_1.counties[j].UpdateFactionReligiousOpinions();
			}
		}

		foreach (var item in Cities)
		{
			// Writes one codex entry per city naming the kingdom it belongs to.
			CodexDatabase.Instance.UpdateCodexEntry(item.CityName, $"The city of {item.CityName} is located in {item.kingdom.Name}");
		}

		// Diplomacy opinions are computed only after factions, kingdoms and religious opinions are
		// set.
		SimHouseDataManager.Instance.UpdateDiplomacyOpinions();

		// Distances run as a separate coroutine, and the calendar is initialized right away,
		// without waiting for them.
		StartCoroutine(CalculateDistanceBetweenAllCities());
		WorldInfo.Instance.Initialize();
	}

	/// <summary>
	/// City lines in the cache have the form Name|Other:distance,Other:distance, with a trailing
	/// comma. For example, "A|B:12.5,C:30," records A–B at 12.5 and A–C at 30. The empty piece
	/// after the last comma has no ':' and is skipped.
	/// </summary>
	IEnumerator CalculateDistanceBetweenAllCities()
	{
		AddLogText("Calculating city distances...");
		// Rebuilds the pathfinding graph before any distance search uses it.
		AstarPath.Scan();
		List<CityDetails> listCalculated = new List<CityDetails>();

		string path = SystemsManager.Instance.DATA_FOLDER + "WorldSim/cityDistancesPreCalculatedDontModify.json";
		if (!File.Exists(path))
		{
			// Creates an empty cache file and disposes the stream right away, so the handle is
			// released before WriteAllText writes it at the end.
			File.Create(path).Dispose();
		}
		else
		{
			string[] details = File.ReadAllLines(path);
			for (int i = 0; i < details.Length; i++)
			{
				// The text before the first '|' is the city name, and everything after it is the
				// list of pairs.
				string cityName = details[i].Substring(0, details[i].IndexOf("|"));
				CityDetails city = Cities.Find(f => f.CityName == cityName);
				string[] temp = details[i].Substring(details[i].Substring(0, details[i].IndexOf("|")).Length + 1).Split(',');
				for (int j = 0; j < temp.Length; j++)
				{
					if (temp[j].Contains(":"))
					{
						string[] obj = temp[j].Split(':');
						CityDetails city2 = Cities.Find(f => f.CityName == obj[0]);
						// SetCityDistanceObject ignores a pair already known in either direction,
						// so the B line repeating A–B adds nothing.
						Instance.SetCityDistanceObject(city, city2, float.Parse(obj[1]));
					}
				}
				// A city is marked as done once its line is read, even if the line held no pairs,
				// so it will not be searched again.
				listCalculated.Add(city);
			}
		}

		string data = "";
		float startTime = Time.time;
		for (int j = 0; j < Cities.Count; j++)
		{
			// Cities without cached data call InitCityDistances, and the coroutine yields each
			// frame until that search finishes, so one city is measured at a time.
			if (!listCalculated.Contains(Cities[j]))
			{
				Cities[j].InitCityDistances();
				while (Cities[j].IsSearchingForCityDistances)
				{
					yield return null;
				}
			}

			// Sorted ascending by distance into a new list, so the nearest city comes first both
			// in memory and in the cache.
			Cities[j].DistanceBetweenCities = Cities[j].DistanceBetweenCities.OrderBy(c => c.Distance).ToList();
			// Every city is written out, whether cached or just measured, so the file is rebuilt
			// in full each run.
			data = data + Cities[j].CityName + "|";
			foreach (var item in Cities[j].DistanceBetweenCities)
			{
				data += item.City.CityName + ":" + item.Distance + ",";
			}
			data += "\n";
		}
		System.IO.File.WriteAllText(path, data);
		AddLogText("Finished calculating city distance. Took " + (Time.time - startTime) + " seconds to finish");
        Debug.Log("Finished calculating city distance. Took " + (Time.time - startTime) + " seconds to finish");

        // Set world view back for performance
        if (GameSceneManager.Instance.CurrentWorldState != WorldState.WORLD_MAP)
		{
			// Once done, the world view object is turned off unless the player is currently on the
			// world map.
			SystemsManager.Instance.WorldViewGameObject.SetActive(false);
		}
	}

	public void GetDistanceBetweenCities(CityDetails cityA, CityDetails cityB)
	{
		CityStageObject stageA = cityA.stageObject;
		CityStageObject stageB = cityB.stageObject;

		// Starts at most one asynchronous path search; nothing happens if cityA already lists
		// cityB. The result arrives later through FinishedSearchingPathBetweenNodes, and the
		// shared temp fields mean only one search can be in flight.
		if (cityA.DistanceBetweenCities.Find(c => c.City == cityB) == null)
		{
			IsSearchingDistancesBetweenCities = true;
			tempSearchCityA = stageA;
			tempSearchCityB = stageB;
			// Subscribes before the search starts, so a completion fired early is not missed; the
			// handler unsubscribes itself.
			EventManager.Instance.OnPathfindingComplete += FinishedSearchingPathBetweenNodes;

			TravelDestinationObj[] allNodes = UnityEngine.Object.FindObjectsOfType<TravelDestinationObj>();
			oldParent = new List<Transform>();
			oldNodes = allNodes;
			// Every travel node except the two endpoints is moved under DisabledNodes, and its
			// prior parent is recorded at the same index for later restoring.
			for (int j = 0; j < allNodes.Length; j++)
			{
				oldParent.Add(allNodes[j].transform.parent);
				if (allNodes[j] != stageA && allNodes[j] != stageB)
				{
					allNodes[j].transform.SetParent(DisabledNodes, true);
				}
			}

			// The invisible marker walks from city A toward the shared target placed on city B.
			InvisibleDistanceMarker.transform.position = stageA.transform.position;
			PlayerPathfindingTarget.transform.position = stageB.transform.position;
			InvisibleDistanceMarker.TrySearchPath();
		}
	}

	CityStageObject tempSearchCityA, tempSearchCityB;
	public bool IsSearchingDistancesBetweenCities = false;
	/// <summary>
	/// Sums the lengths of the found path's segments. Points (0,0,0), (3,4,0) and (3,4,12) give 5 +
	/// 13 = 18. A path of zero or one point gives 0.
	/// </summary>
	void FinishedSearchingPathBetweenNodes()
	{
		EventManager.Instance.OnPathfindingComplete -= FinishedSearchingPathBetweenNodes;
		List<Vector3> path = InvisibleDistanceMarker.CurrentPath;
		float distance = 0;
		for (int i = 0; i < path.Count - 1; i++)
		{
			distance += Vector3.Distance(path[i], path[i + 1]);
		}

		TravelDestinationObj[] allNodes = oldNodes;
		// Parents are restored by index into the nodes recorded with them.
		for (int j = 0; j < allNodes.Length; j++)
		{
			if (allNodes[j] != this)
			{
				allNodes[j].transform.SetParent(oldParent[j], true);
			}
		}

		// The distance is stored in both cities, and the search state is cleared so another search
		// can start.
		SetCityDistanceObject(tempSearchCityA.Data, tempSearchCityB.Data, distance);

		tempSearchCityA = null;
		tempSearchCityB = null;
		IsSearchingDistancesBetweenCities = false;
	}

	public void SetPlayerMovementSpeed(float speed)
	{
		// Scales the base speed of 1800; a speed of 0.5 gives 900.
		PlayerMapIcon.speed = 1800 * speed;
	}

	public void SetCityDistanceObject(CityDetails cityA, CityDetails cityB, float distance)
	{
		// Adds the pair only when neither city lists the other. Each side's list is kept sorted by
		// inserting before the first strictly larger distance, so ties go after equal entries.
		// Inserting 10 into [5, 10, 10, 20] lands at index 3.
		if (cityA.DistanceBetweenCities.Find(d => d.City == cityB) == null && cityB.DistanceBetweenCities.Find(d => d.City == cityA) == null)
		{
			CityDistanceObject obj = new CityDistanceObject();
			obj.Distance = distance;
			obj.City = cityB;
			if (cityA.DistanceBetweenCities.Count == 0)
			{
				cityA.DistanceBetweenCities.Add(obj);
			}
			else
			{
				bool wasInserted = false;
				for (int i = 0; i < cityA.DistanceBetweenCities.Count; i++)
				{
					if (distance < cityA.DistanceBetweenCities[i].Distance)
					{
						wasInserted = true;
						cityA.DistanceBetweenCities.Insert(i, obj);
						break;
					}
				}

				if (!wasInserted)
				{
					cityA.DistanceBetweenCities.Add(obj);
				}
			}

			// Both cities also get a dictionary entry keyed by the other city's name with the same
			// distance.
			cityB.DistanceBetweenCitiesDictionary[cityA.CityName] = obj;

			obj = new CityDistanceObject();
			obj.Distance = distance;
			obj.City = cityA;
			if (cityB.DistanceBetweenCities.Count == 0)
			{
				cityB.DistanceBetweenCities.Add(obj);
			}
			else
			{
				bool wasInserted = false;
				for (int i = 0; i < cityB.DistanceBetweenCities.Count; i++)
				{
					if (distance < cityB.DistanceBetweenCities[i].Distance)
					{
						wasInserted = true;
						cityB.DistanceBetweenCities.Insert(i, obj);
						break;
					}
				}

				if (!wasInserted)
				{
					cityB.DistanceBetweenCities.Add(obj);
				}
			}

			cityA.DistanceBetweenCitiesDictionary[cityB.CityName] = obj;
		}
	}

	public void TravelToDestination(TravelPathNode node)
	{
		// Unlocks the player icon, marks the map as traveling, and hands the node to the
		// calendar's simulation; it requires an object named Map in the scene.
		PlayerMapIcon.canMove = true;
		WorldMap worldMap = GameObject.Find("Map").GetComponent<WorldMap>();
		worldMap.IsTraveling = true;
		WorldInfo.Instance.StartSim(node);
	}

	/// <summary>
	/// Straight-line distance from pos to the city's map node, not a path length. Returns -1 when
	/// no world map is loaded.
	/// </summary>
	public float GetDistanceToCity(Vector3 pos, CityDetails city)
	{
		WorldMap worldMap = GameObject.Find("Map")?.GetComponent<WorldMap>();
		if (worldMap == null)
		{
			Debug.LogWarning("Tried to find the closest city when we're not on the world map so the data isnt available");
		}
		else
		{
			TravelDestinationObj obj = worldMap.CityNodes[city.CityName];
			return Vector3.Distance(pos, obj.transform.position);
		}

		return -1;
	}

	public CityDetails GetClosestCity(Vector3 pos)
	{
		// Linear scan over all map nodes. Nodes 999999 or more away are never chosen, and the
		// result is null off the world map or when the nearest name is not in Cities.
		float closestDistance = 999999;
		CityDetails closestCity = null;

		WorldMap worldMap = GameObject.Find("Map")?.GetComponent<WorldMap>();
		if (worldMap == null)
		{
			Debug.LogWarning("Tried to find the closest city when we're not on the world map so the data isnt available");
		}
		else
		{
			IList<KeyValuePair<string, TravelDestinationObj>> cityNodes = worldMap.CityNodes.ToList();
			for (int i = 0; i < cityNodes.Count; i++)
			{
				float distance = Vector3.Distance(pos, cityNodes[i].Value.transform.position);
				if (distance < closestDistance)
				{
					closestDistance = distance;
					closestCity = GetCityDetails(cityNodes[i].Key);
				}
			}
		}

		return closestCity;
	}

	void Update()
	{
	}

	public bool GetIsInActiveWar(SimRulingHouse house)
	{
		// True when the house appears on either side of any active war.
		return ActiveWars.Find(h => h.AttackerSide.Contains(house) || h.DefenderSide.Contains(house)) != null;
	}

	/// <summary>
	/// Simulates a day in the world simulation
	/// </summary>
	public void SimulateDay()
	{
		// Days advance in a fixed order: calendar, resource nodes, kingdoms, houses, people, then
		// wars.
		RealmCalendar.AdvanceDay();

		// The resource node manager is created and staged lazily on the first simulated day.
		if (ResourceNodeManager == null)
		{
			ResourceNodeManager = new ResourceNodeManager();
			ResourceNodeManager.InitStage();
		}
		ResourceNodeManager.AdvanceDay();

		for (int i = 0; i < Kingdoms.Count; i++)
		{
			Kingdoms[i].AdvanceDay();
		}

		SimHouseDataManager.Instance.AdvanceDay();

		// Each living person's day: a house's ruler runs his own logic (his death as its ruler, his marriage), everyone else
		// the check of their death day.
		foreach (PersonData person in PopulationManager.Instance.AlivePeople.Values.ToList())
		{
			RulerPerson ruler = person as RulerPerson;
			// A ruler's own logic runs as a coroutine, so it may finish on later frames after
			// SimulateDay returns. The Houses lookup requires the ruler's HouseId to be present.
			if (ruler != null && SimHouseDataManager.Instance.Houses[ruler.HouseId].PersonInCharge == ruler)
				StartCoroutine(ruler.RunSimLogic());
			else
				person.AdvanceDay();
		}

		// Count is re-read on every pass, so a war added during a war's AdvanceDay is also
		// advanced this day.
		for (int i = 0; i < ActiveWars.Count; i++)
		{
			ActiveWars[i].AdvanceDay();
		}
	}

	public float RequestTrade(ResourceId resourceId, CityDetails city)
	{
		// Same request with a price multiplier of 1.
		return RequestTrade(resourceId, city, 1);
	}

	public float RequestTrade(ResourceId resourceId, CityDetails city, float priceMult)
	{
		// Asks the faction's trade partners first: each partner's seat, then that partner's
		// directly ruled holdings. Next it asks cities of other kingdoms whose rulers are at least
		// NEUTRAL. Any deal returning 0 or less ends the request with 0, and the value returned is
		// the last deal's result.
		Kingdom kingdom = city.kingdom;
		List<SimRulingHouse> TradePartners = city.Ruler.Faction.FindTradePartners();
		float result = 0;
		for (int i = 0; i < TradePartners.Count; i++)
		{
			if (city.CanTradeWithCity(TradePartners[i].Seat))
			{
				result = city.RequestTradeDeal(resourceId, TradePartners[i].Seat, priceMult);
			}

            // When a partner's seat cannot be traded with, result keeps its value from the
            // previous partner, which is 0 for the first one.
            if (result > 0)
            {
                for (int j = 0; j < TradePartners[i].Holdings.Count; j++)
                {
                    if (TradePartners[i].Holdings[j] != city && TradePartners[i].Holdings[j].Ruler == TradePartners[i] && city.CanTradeWithCity(TradePartners[i].Holdings[j]))
                    {
                        result = city.RequestTradeDeal(resourceId, TradePartners[i].Holdings[j], priceMult);
                        if (result <= 0)
                        {
                            return 0;
                        }
                    }
                }
            }
            else
            {
                return 0;
            }
		}

		for (int j = 0; j < Cities.Count; j++)
		{
			CityDetails otherCity = Cities[j];
			// Only cities outside the city's kingdom, and not ruled by a partner already asked,
			// are considered here.
			if (otherCity.kingdom != city.kingdom && !TradePartners.Contains(otherCity.Ruler))
			{
				SimHouseReputationData repWithOtherFaction = SimHouseDataManager.Instance.GetReputationDataOfTwoHouses(otherCity.Ruler, city.Ruler);
				if (repWithOtherFaction == null)
				{
					Debug.LogWarning("For some reason we couldn't find a relationship between 2 houses | " + otherCity.Ruler + " & " + city.Ruler);
					continue;
				}
				HouseRelationship houseRelationship = repWithOtherFaction.GetRelationshipStatus();
				if (houseRelationship >= HouseRelationship.NEUTRAL && city.CanTradeWithCity(otherCity))
				{
					result = city.RequestTradeDeal(resourceId, otherCity, priceMult);
					if (result <= 0)
					{
						return 0;
					}
				}
			}
		}

		if (!city.Ruler.IsFactionLeader && result > 0)
		{
			// A vassal with a positive result adds the embargo opinion modifier toward its
			// faction's liege.
			SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][city.Ruler.Faction.Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.EmbargoRuiningMyTrade, true, true);
		}

		return result;
	}

	public CityDetails GetCityDetails(string id)
	{
		// Linear search by name; returns null when no city matches.
		return Cities.Find(c => c.CityName == id);
	}

	public void ClearLog()
	{
		LogText.text = "";
	}

	public void PrintCityDetails()
	{
		// Prints the details of each city in list order.
		for (int i = 0; i < Cities.Count; i++)
			Cities[i].PrintDetails();
	}

	public void SaveData(ES2Writer writer)
	{

	}

	public void LoadData(ES2Reader reader)
	{

	}
}
