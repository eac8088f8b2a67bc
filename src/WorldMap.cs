/*
 * Runs the world map scene: it caches the city nodes, parks quest dungeons under an inactive
 * parent and reactivates the ones the guild's active quests point at. It also moves the camera and
 * map cursor from registered input, and reacts when the player icon reaches a city or a dungeon.
 * Dungeons move between the inactive parent and the object tagged "ActiveDungeons" by being
 * reparented, with QuestNodeName linking each shown dungeon to its quest. Each frame the player
 * icon's position is written back into the guild's map location, which FixedUpdate then uses for
 * the camera while the simulation runs. Trade route lines are built one per pathfinding callback
 * and hit-tested against the mouse while a city id is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DigitalRuby.AnimatedLineRenderer;

/// <summary>
/// Class which controls the actions enacted on the world map when certain player buttons are pressed.
/// </summary>
public class WorldMap : InputHandlerBase 
{
    /// <summary>
    /// One drawn trade route: the offset points given to AnimatedLine, kept so Update can hit-test
    /// the mouse against each segment of the line.
    /// </summary>
    private class ResourceTradePath
    {
        /// <summary>
        /// World points of the route after the vertical offset added in FindTradeRoute, so they
        /// match what the line draws.
        /// </summary>
        public List<Vector3> Path;
        public ResourceId Resource;
        public AnimatedLineRenderer AnimatedLine;
    }

    #region Variables

    private static Vector3 WORLD_MAP_CAMERA_LOC = new Vector3(1997f, -929, -1000);
    private static float WORLD_MAP_CAMERA_SIZE = 1110;
    
    private int mCurrentFocusOnLocationStage = 0;
	private float mCurrentStageTimer = 0;
    private GameObject mInactiveDungeons;
    private TravelDestinationObj CurrentNode = null;
    /// <summary>
    /// Each resource has two shades; for food these are (0.2, 1, 0.2) and (0.1, 0.7, 0.1) as RGB.
    /// </summary>
    private Color[] FoodTradeColor = new Color[] { new Color(100.0f / 500.0f, 1.0f, 100.0f / 500.0f), new Color(50.0f / 500.0f, 350 / 500.0f, 50.0f / 500.0f) };
    private Color[] CopperTradeColor = new Color[] { new Color(1.0f, 100.0f / 500.0f, 100.0f / 500.0f), new Color(350 / 500.0f, 50.0f / 500.0f, 50.0f / 500.0f) };
    private Color[] WoodTradeColor = new Color[] { new Color(100.0f / 500.0f, 100.0f / 500.0f, 1.0f), new Color(50.0f / 500.0f, 50.0f / 500.0f, 350 / 500.0f) };
    private Color[] StoneTradeColor = new Color[] { new Color(400.0f / 500.0f, 300 / 500.0f, 300 / 500.0f), new Color(250 / 500.0f, 100 / 500.0f, 100 / 500.0f) };

    /// <summary>
    /// Target camera position; it is clamped and applied by PlaceCameraNow, and while the
    /// simulation runs FixedUpdate overwrites it with the guild location.
    /// </summary>
    private Vector3 mCameraPos = Vector3.zero;
	private Vector3 mFocusLocation = Vector3.zero;
	private Vector3 mOldCameraPos = Vector3.zero;
	private float mOldCameraSize = 540f;

    public bool IsTraveling { get; set;  }

    /// <summary>
    /// Non-empty while trade routes are being shown; Update then hit-tests the routes against the
    /// mouse instead of listening for the R key.
    /// </summary>
    private string ShowTradeRoutesCityId = string.Empty;
    /// <summary>
    /// Keyed by the city GameObject's name, so GetCitiesWithinRange only finds cities whose object
    /// name equals their CityName.
    /// </summary>
    private Dictionary<string,TravelDestinationObj> mCityNodes = new Dictionary<string, TravelDestinationObj>();
    /// <summary>
    /// Set only at the end of OnEnableRoutine and cleared in OnDisable, so it is false while the
    /// enable coroutine is still waiting.
    /// </summary>
    public bool IsLoaded;

    public Transform PathNodesParent;

    public List<string> DestinationsAllowedTravel = new List<string>();
    [SerializeField] private GameObject Borders;

    #endregion

    List<ResourceTradePath> mTradeRoutes = new List<ResourceTradePath>();
    public IDictionary<string, TravelDestinationObj> CityNodes { get { return mCityNodes; } }
    /// <summary>
    /// Resource stamped onto the next path that FindTradeRoute receives.
    /// </summary>
    ResourceId mCurrentResourcePathSearching;

    #region Unity Functions ----------------------------------------------------

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        RealmSimManager.Instance.SetupWorldMap();

        //World Map player arrow initial position
        GameObject playerIcon = GameObject.FindGameObjectWithTag("PlayerMapIcon");
        // The icon starts at the guild's saved map location; Update writes its position back every
        // frame.
        playerIcon.transform.position = GuildManager.Instance.GuildWorldMapLocation;
        mInactiveDungeons = GameObject.Find("_InactiveDungeonLocations");

        mCityNodes = new Dictionary<string, TravelDestinationObj>();


        // Every object tagged "City" must carry a CityStageObject, or the name lookup on the next
        // lines fails.
        GameObject[] cityNodes = GameObject.FindGameObjectsWithTag("City");
        for(int j=0; j<cityNodes.Length; j++)
        {
            CityStageObject cityNode = cityNodes[j].GetComponent<CityStageObject>();
            mCityNodes[cityNode.name] = cityNode;
        }

        // Each inactive dungeon's Location must be unique, since SetDungeonActive picks the first
        // child whose Location matches; a repeat is logged but still kept in the hierarchy.
        List<string> destinationsFound = new List<string>();
        // Turn off all 'inactive' dungeon objs
        for (int i=0; i < mInactiveDungeons.transform.childCount; i++)
        {
            mInactiveDungeons.transform.GetChild(i).gameObject.SetActive(false);
            string name = mInactiveDungeons.transform.GetChild(i).GetComponent<DungeonTravelDestinationObj>().Location;
            if(destinationsFound.Contains(name))
            {
                Debug.LogError(mInactiveDungeons.transform.GetChild(i).name + " is using a DungeonLocationEnum already set : " + name);
            }
            else
            {
                destinationsFound.Add(name);
            }
        }
        // Borders start hidden; the TOGGLE_BORDERS input flips them.
        Borders.SetActive(false);

		DynamicDataManager.Instance.LoadingCounter++;
    }

    protected override void OnDisable()
    {
        IsLoaded = false;
        base.OnDisable();
    }

    /// <summary>
    /// OnEnable is called when the object becomes enabled and active.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        // Register Input Handlers
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_CAMERA_HORIZ, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_CAMERA_VERT , HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_HORIZ       , HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_VERT        , HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.TOGGLE_BORDERS   , HandleInput, this));

        // The setup continues in a coroutine because it must wait for the "ActiveDungeons" object
        // to exist.
        StartCoroutine(OnEnableRoutine());
    }

    /// <summary>
    /// Rebuilds the shown dungeons from scratch: every active dungeon goes back to the inactive
    /// parent, then each ACTIVE quest with a location is shown again, so dungeons of finished
    /// quests don't survive a re-enable.
    /// </summary>
    IEnumerator OnEnableRoutine()
    {
        // Polls once per frame until an object tagged "ActiveDungeons" exists, since the rest of
        // the routine reparents into and out of it.
        while(GameObject.FindGameObjectWithTag("ActiveDungeons") == null)
        {
            yield return null;
        }
        if (RealmSimManager.Instance.LogTextObject == null)
        {
            RealmSimManager.Instance.LogTextObject = GameObject.Find("DebugInfo");
            if (RealmSimManager.Instance.LogTextObject != null)
            {
                RealmSimManager.Instance.LogTextObject.SetActive(false);
            }
        }

        GameObject activeDungeons = GameObject.FindGameObjectWithTag("ActiveDungeons");
        // Walks children from last to first because SetParent removes each one from this parent,
        // and a forward index would then skip the next child.
        for(int i = activeDungeons.transform.childCount - 1; i >= 0; i--)
        {
            Transform child = activeDungeons.transform.GetChild(i);
            child.SetParent(mInactiveDungeons.transform);
            child.gameObject.SetActive(false);
        }

        IList<CachedQuest> quests = GuildManager.Instance.GetAllActiveQuests();
        for (int i = 0; i < quests.Count; i++)
        {
            CachedQuest quest = quests[i];
            if (quest.HasLocation && quest.CurrentQuestState == QuestState.ACTIVE)
            {
                SetDungeonActive( quest);
            }
        }

        // Starts the camera on the guild's map location, clamped to the map bounds.
        mCameraPos = GuildManager.Instance.GuildWorldMapLocation;
        PlaceCameraNow();

        IsLoaded = true;
    }

    /// <summary>
    /// Returns true only when a cursor move consumed nonzero input; border toggles and camera pans
    /// return false.
    /// </summary>
    private bool HandleInput(TioInputAction action, float inputValue)
    {
        switch (action)
        {
            case TioInputAction.TOGGLE_BORDERS:
                float value;
                value = TioInputManager.Instance.HandleInput(TioInputAction.TOGGLE_BORDERS);
                if (value != 0)
                {
                    // Toggles from the current hierarchy state, so each nonzero press flips the
                    // borders once.
                    Borders.SetActive(!Borders.activeInHierarchy);
                }
                break;
            case TioInputAction.MOVE_CAMERA_HORIZ:
                // Manual panning works only while the simulation is stopped and the console flag
                // allows it; with input 1 and a 0.02 s frame, x moves 0.5 × 0.3 × 1 × 0.02 = 0.003
                // units.
                if(!WorldInfo.Instance.IsSimRunning && ConsoleInitializer.WorldmapCameraEnabled) {
                    float panningMagnitude = 0.5f;
                    float horzCamValue = TioInputManager.Instance.HandleInput(TioInputAction.MOVE_CAMERA_HORIZ) * 0.3f;
                    mCameraPos.x += panningMagnitude * horzCamValue * Time.deltaTime;
                }
                break;
            case TioInputAction.MOVE_CAMERA_VERT:
                if (!WorldInfo.Instance.IsSimRunning && ConsoleInitializer.WorldmapCameraEnabled) {
                    float panningMagnitude = 0.5f;
                    // Vertical input is negated, so a positive stick value moves the camera down.
                    float vertCamValue = -TioInputManager.Instance.HandleInput(TioInputAction.MOVE_CAMERA_VERT) * 0.3f;
                    mCameraPos.y += panningMagnitude * vertCamValue * Time.deltaTime;
                }
                break;
            case TioInputAction.MOVE_HORIZ:
                float horz = TioInputManager.Instance.HandleInput(TioInputAction.MOVE_HORIZ);
                if (horz != 0)
                {
                    // The cursor moves 800 units per second at full input; at 1.0 and a 0.016 s
                    // frame that is 12.8 units.
                    TioInputManager.Instance.MoveCursor(new Vector2(horz * Time.deltaTime * 800f, 0));
                    return true;
                }
                break;
            case TioInputAction.MOVE_VERT:
                float vert = -TioInputManager.Instance.HandleInput(TioInputAction.MOVE_VERT);
                if (vert != 0)
                {
                    TioInputManager.Instance.MoveCursor(new Vector2(0, vert * Time.deltaTime * 800f));
                    return true;
                }
                break;
            default:
                break;
        }

        return false;
    }

    /// <summary>
    /// Chooses an inactive dungeon for a quest by applying its qualifiers in list order, then shows
    /// it. IN_CITY must come before CLOSEST_AVAILABLE for the in-city filter to narrow the choice;
    /// with IN_CITY alone, DungeonLocation is left as it was.
    /// </summary>
    public void AssignDungeonToQuest(CachedQuest quest)
    {
        List<Transform> validDungeons = new List<Transform>();

        foreach (FindDungeonLocation findDungeonLocation in quest.Quest.FindDungeonQualifiers)
        {
            switch (findDungeonLocation)
            {
                // Collects every inactive dungeon flagged as in a city; the list feeds a later
                // CLOSEST_AVAILABLE qualifier.
                case FindDungeonLocation.IN_CITY:
                    for(int i=0; i < mInactiveDungeons.transform.childCount; i++)
                    {
                        if (mInactiveDungeons.transform.GetChild(i).GetComponent<DungeonTravelDestinationObj>().IsInCity)
                        {
                            validDungeons.Add(mInactiveDungeons.transform.GetChild(i));
                        }

                    }
                    break;

                // Picks the nearest candidate to the guild: from the collected list if earlier
                // qualifiers filled it, otherwise from every generic inactive dungeon.
                case FindDungeonLocation.CLOSEST_AVAILABLE:
                    // Starting bound, so any dungeon 9,999,999 units away or farther is never
                    // chosen.
                    float minDis = 9999999f;
                    GameObject closest = null;

                    // First we may need to build a list of valid Dungeons (Ex - InCity)
                    if(validDungeons.Count == 0)
                    {

                        for(int i=0; i < mInactiveDungeons.transform.childCount; i++)
                        {
                            DungeonTravelDestinationObj tmpDungeon = mInactiveDungeons.transform.GetChild(i).GetComponent<DungeonTravelDestinationObj>();
                            // At this point we are looking for ALL generic dungeon classes
                            if (tmpDungeon.IsGeneric)
                            {
                                // Vector2.Distance drops z, so only map x and y count; for example
                                // (0,0) to (30,40) gives 50.
                                float dist = Vector2.Distance(GuildManager.Instance.GuildWorldMapLocation, mInactiveDungeons.transform.GetChild(i).transform.position);
                                
                                if (dist < minDis)
                                {
                                    minDis = dist;
                                    closest = mInactiveDungeons.transform.GetChild(i).gameObject;
                                    
                                }
                            }
                        }
                    }
                    else // We already have a list of Dungeons that meet class requirements - just pick the closest
                    {
                        for (int i =0; i < validDungeons.Count; i++)
                        {
                            float dist = Vector2.Distance(GuildManager.Instance.GuildWorldMapLocation,validDungeons[i].position);

                            if (dist < minDis)
                            {
                                minDis = dist;
                                closest = validDungeons[i].gameObject;
                            } 
                        }
                    }

                    // With no candidate the quest is marked as having no location instead of
                    // keeping an old one.
                    if (closest == null)
                    {
                        quest.HasLocation = false;
                    }
                    else
                    {
                        quest.HasLocation = true;
                        quest.DungeonLocation = closest.GetComponent<DungeonTravelDestinationObj>().Location;
                    }
                    break;
            }
        }
        // Called even when no location was found; SetDungeonActive then matches on the quest's
        // existing DungeonLocation.
        SetDungeonActive( quest);

    }

	/// <summary>
	/// Useful for calculating time-specific activites on a nore-by-node basis
	/// </summary>
	/// <returns>The current travel node.</returns>
	public TravelDestinationObj GetCurrentTravelNode()
	{
		return CurrentNode;
	}

	/// <summary>
	/// Halts the player icon's path follower, clears the travel flag and stops the simulation;
	/// ArrivedAtDestination calls it before acting on the destination.
	/// </summary>
	public void StopWorldMapTravel()
	{
		GameObject apArrow = GameObject.FindGameObjectWithTag("PlayerMapIcon");
		AIPath2DWorldMapPlayer aiPath = apArrow.GetComponent<AIPath2DWorldMapPlayer>();
        aiPath.canMove = false;
        IsTraveling = false;
        WorldInfo.Instance.StopSim();
	} 

    /// <summary>
    /// Chooses the follow-up by the destination node's type: a city opens the town hub screen, and
    /// a dungeon starts the enter-dungeon flow under the quest node name that SetDungeonActive
    /// stamped on it.
    /// </summary>
    public void ArrivedAtDestination()
    {
        StopWorldMapTravel();

		if (WorldInfo.Instance.DestinationNode is CityStageObject)
		{
			CityDetails dest = (WorldInfo.Instance.DestinationNode as CityStageObject).Data;
			// The hub screen opens only for a named city and only when a "WorldMapCanvas" object
			// is found; otherwise arrival just stops travel.
			if (dest != null && dest.CityName != string.Empty)
			{
                GameObject go = GameObject.FindGameObjectWithTag("WorldMapCanvas");
                if (go != null)
				    go.GetComponent<WorldMapCanvasUi>().ShowTownHubScreenUi(dest.CityName);
			}
		}
		else if(WorldInfo.Instance.DestinationNode is DungeonTravelDestinationObj )
        {
            DungeonTravelDestinationObj dest = WorldInfo.Instance.DestinationNode as DungeonTravelDestinationObj;
            SystemsManager.Instance.StartEnterDungeonScreenFlow(dest.QuestNodeName, true);
        }
    }

    /// <summary>
    /// Draw trade route lines provided a city identifier string, to show destinations that a particular city can set up trade routes with.
    /// </summary>
    /// <param name="cityid"></param>
    public void ShowTradeRoutes(string cityid)
    {
        // Storing the id turns on the route hover checks in Update; every existing line is
        // destroyed regardless of the id passed.
        ShowTradeRoutesCityId = cityid;

        // Destroy the lines in any case
        for (int i = 0; i < mTradeRoutes.Count; ++i)
        {
            mTradeRoutes[i].AnimatedLine.Reset();
            Destroy(mTradeRoutes[i].AnimatedLine.gameObject);
            // Decrementing i after RemoveAt keeps the index on the element that shifted into this
            // slot, so every route is removed.
            mTradeRoutes.RemoveAt(i--);
        }
    }

    private void DrawActiveTradeRoutes()
    {
    }

    /// <summary>
    /// Returns the city nodes within range of a point, in the order RealmSimManager lists its
    /// cities, so callers using the first result get the earliest listed city rather than the
    /// nearest.
    /// </summary>
    private List<TravelDestinationObj> GetCitiesWithinRange(Vector2 pos, float range)
    {
        List<TravelDestinationObj> objs = new List<TravelDestinationObj>();

        IList<CityDetails> cities = RealmSimManager.Instance.GetCities();
        for(int i=0; i < cities.Count; i++)
        {
            CityDetails city = cities[i];
            // Cities with no matching node name on the map are skipped.
            if (mCityNodes.ContainsKey(city.CityName))
            {
                if (Vector2.Distance(pos, mCityNodes[city.CityName].transform.position) <= range)
                {
                    objs.Add(mCityNodes[city.CityName]);
                }
            }

        }

        return objs;
    }



   	/// <summary>
	/// Spawns the Dungeon at the location assigned by the quest
	/// </summary>
	/// <param name="quest">Quest.</param>
	public void SetDungeonActive(CachedQuest quest)
	{
        // Shows the first inactive dungeon whose Location equals the quest's DungeonLocation by
        // tagging it with the quest node name and moving it under "ActiveDungeons"; with no match
        // nothing changes.
        string name    = quest.DungeonLocation;
        string nodeName= quest.Quest.NodeName;
        GameObject playerAnchor = GameObject.FindGameObjectWithTag("ActiveDungeons");
 
        for(int i=0; i < mInactiveDungeons.transform.childCount; i++)
        {
            DungeonTravelDestinationObj dest = mInactiveDungeons.transform.GetChild(i).GetComponent<DungeonTravelDestinationObj>();
            if (dest != null && dest.Location == name)
            {
                dest.QuestNodeName = nodeName;
                // Reparenting removes the child from the parent being iterated, which is safe only
                // because the loop breaks right after.
                dest.transform.SetParent(playerAnchor.transform);
                dest.ShowDungeon(quest.Quest);
                break;
            }
        }

	}

	/// <summary>
	/// Undoes SetDungeonActive for the first active dungeon tagged with this quest node name, and
	/// hides it again; with no match nothing changes.
	/// </summary>
	public void SetDungeonInactive(string questNodeName)
    {
        GameObject playerAnchor = GameObject.FindGameObjectWithTag("ActiveDungeons");

		// We need to move the Dungeon into the inactive track from the player particle track
        for(int i=0; i < playerAnchor.transform.childCount; i++)
        {
            DungeonTravelDestinationObj dest = playerAnchor.transform.GetChild(i).GetComponent<DungeonTravelDestinationObj>();
            if (dest != null && dest.QuestNodeName == questNodeName)
            {
                // Clearing the tag stops a later call from matching this dungeon to the old quest.
                dest.QuestNodeName = string.Empty;
                dest.transform.SetParent(mInactiveDungeons.transform);
                dest.gameObject.SetActive(false);
                break;
            }
        }
    }   

	/// <summary>
	/// While trade routes are shown, highlights the routes under the mouse and, on a left click
	/// over one, moves the player icon to the route's midpoint between its two cities; when no city
	/// id is set, R restarts the route animations. It always ends by saving the icon position as
	/// the guild location.
	/// </summary>
	void Update()
	{
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
        {
            if (ShowTradeRoutesCityId != string.Empty)
            {
                Vector3 mouse = Utility.GetMouseToWorldCoord();
                            // Z is flattened so the hit box lies in the map plane.
                            mouse = new Vector3(mouse.x, mouse.y, 0);

                // The hit box spans 5 units each way around the mouse, 10 units across.
                Vector3 left  = mouse - new Vector3(5, 5, 5);
                Vector3 right = mouse + new Vector3(5, 5, 5);

                bool done = false;
                // Every line is cleared first so a route stays highlighted only while the mouse is
                // over some route.
                for (int i = 0; i < mTradeRoutes.Count; ++i)
                {
                    mTradeRoutes[i].AnimatedLine.SetIsHighlighted(false);
                }

                for (int i = 0; i < mTradeRoutes.Count; ++i)
                {
                    for (int j = 0; j < mTradeRoutes[i].Path.Count - 1; ++j)
                    {
                        if (Utility.CheckForAABBWithLine(mTradeRoutes[i].Path[j], mTradeRoutes[i].Path[j + 1], left, right))
                        {
                            done = true;
                            // Any hovered segment highlights every route, not just the hovered
                            // one.
                            foreach (var route in mTradeRoutes)
                            {
                                route.AnimatedLine.SetIsHighlighted(true);
                            }
                            


                            if (Input.GetMouseButtonDown(0))
                            {
                                // Step 1: We are done, now to find the nearest station from this point, then we need to move it a set distance away until we know both stations the route goes between - stated differently: find the midpoint between the two stations.

                                // Step 1 Part a: finding the closest station in the then mTradeRoutes[i].Resource of the assumed station the player is interacting with which will be the first station.
                                int firstStationNodeFound = -1;
                                TravelDestinationObj firstStation = null;
                                // Walks back from the hovered segment's start to the nearest path
                                // point within 15 units of a city; that city is the route's first
                                // station.
                                for (int k = j; k >=0; --k)
                                {
                                    List<TravelDestinationObj> objs = GetCitiesWithinRange(mTradeRoutes[i].Path[k], 15.0f);
                                    if (objs.Count > 0)
                                    {
                                        firstStation = objs[0];
                                        firstStationNodeFound = k;
                                        break;
                                    }
                                }
                                

                                // Step 1 part b: for each location after this station search for the secondary station that the supply is going to,
                                int secondStationFoundNode = -1;
                                TravelDestinationObj secondStation = null;
                                // Walks forward from the hovered segment to the first point near a
                                // city other than the first station; if none is found, no move
                                // happens.
                                for (int k = j; k < mTradeRoutes[i].Path.Count; ++k)
                                {
                                    List<TravelDestinationObj> objs = GetCitiesWithinRange(mTradeRoutes[i].Path[k], 15.0f);
                                    if (objs.Count > 0 && objs[0] != firstStation)
                                    {
                                        secondStation = objs[0];
                                        secondStationFoundNode = k;
                                        break;
                                    }
                                }


                                // Step 2 : Once we have these locations, we need to move the cursor dot to the nearest node vertex on the path at half the distance between the cities
                                if (firstStationNodeFound != -1 && secondStationFoundNode != -1)
                                {
                                    // Sums segment lengths between the two stations; for segments
                                    // of 10, 20 and 30 the total is 60 and the halfway mark 30.
                                    double totalDistanceMeasured = 0.0;
                                    for (int k = firstStationNodeFound; k < secondStationFoundNode; ++k)
                                    {
                                        totalDistanceMeasured += Utility.GetLengthOfLine(mTradeRoutes[i].Path[k], mTradeRoutes[i].Path[k + 1]);
                                    }

                                    double halfwayDistance = totalDistanceMeasured * 0.5f;
                                    double distanceMeasuredSoFar = 0.0;

                                    // Finds the first point where the running length reaches half:
                                    // with lengths 10, 20, 30 the sum is 10 after the first
                                    // segment and 30 after the second, so the icon goes to the
                                    // start of that second segment.
                                    for (int k = firstStationNodeFound; k <= secondStationFoundNode; ++k)
                                    {
                                        distanceMeasuredSoFar += Utility.GetLengthOfLine(mTradeRoutes[i].Path[k], mTradeRoutes[i].Path[k + 1]);
                                        if (distanceMeasuredSoFar >= halfwayDistance)
                                        {
                                            GameObject playerArrow = GameObject.FindGameObjectWithTag("PlayerMapIcon");
                                            // Moving the icon also moves the guild location,
                                            // because Update copies the icon position into it at
                                            // its end.
                                            playerArrow.transform.position = mTradeRoutes[i].Path[k];
                                            break;
                                        }
                                    }

                                }



                            }
                            // Stops at the first hit segment of this route, and the done flag
                            // below stops checking further routes.
                            break;
                        }
                    }
                    if (done)
                        break;
                }
            }
            else if (Input.GetKeyDown(KeyCode.R))
            {
                // Queues each route line to reset after half a second.
                for (int i = 0; i < mTradeRoutes.Count; ++i)
                {
                    mTradeRoutes[i].AnimatedLine.ResetAfterSeconds(0.5f);


                }
            }
        }

		// Runs whatever the world state is, keeping the guild location equal to the icon's
		// position every frame.
		GuildManager.Instance.GuildWorldMapLocation = GameObject.FindGameObjectWithTag("PlayerMapIcon").transform.position;
	}

	/// <summary>
	/// Handler for the pathfinding-complete event: turns the path just found into a new trade route
	/// line, tagged with the resource being searched.
	/// </summary>
	private void FindTradeRoute()
	{
		// Unsubscribes itself, so each subscription yields exactly one route.
		EventManager.Instance.OnPathfindingComplete -= FindTradeRoute;

		GameObject go = GameObject.Find("AStarPathStart");
		GameObject pathlineGO = UnityEngine.Object.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/Utility/AnimatedLineRenderer.prefab"), Vector3.zero, Quaternion.identity);
		AnimatedLineRenderer pathactual = pathlineGO.GetComponent<AnimatedLineRenderer>();


        // Copies the path into a new list, so the offsets below don't change the pathfinder's own
        // list.
        List<Vector3> tmp = new List<Vector3>(go.GetComponent<AIPath2DWorldMapPlayer>().CurrentPath);
        ResourceTradePath path = new ResourceTradePath();
        path.Resource = mCurrentResourcePathSearching;

        // Each route is shifted up by 5 units per route already stored, so overlapping routes stay
        // visible; the third route, for example, moves up 10.
        for (int j = 0; j < tmp.Count; ++j)
        {
            // It's possible the lines are on top of each other in a straight line if not offset.
            tmp[j] = tmp[j] + new Vector3(0f, 5 * mTradeRoutes.Count, 0f);
            pathactual.Enqueue(tmp[j]);
        }

        path.Path = tmp;
        path.AnimatedLine = pathactual;

        mTradeRoutes.Add(path);

	}
        
    /// <summary>
    /// Sets the target only; it is clamped and applied on the next FixedUpdate unless a zoom is
    /// running.
    /// </summary>
    public void SetCameraPos(Vector3 camPos)
    {
        mCameraPos = camPos;
    }

    /// <summary>
    /// On the world map, the camera follows the guild location while the simulation runs, and the
    /// trot sound plays at most once every 0.8 seconds.
    /// </summary>
    private void FixedUpdate()
    {
		if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
		{
            if (WorldInfo.Instance.IsSimRunning)
            {
                mCameraPos = GuildManager.Instance.GuildWorldMapLocation;
                if (Time.time - LastGallopSound > 0.8f)
                {
                    FModSounds.Instance.PlayOneShot(FModEvents.HorseTrot);
                    LastGallopSound = Time.time;
                }
            }

            // Placement is skipped during a zoom so the zoom effect keeps control of the camera.
            if (!CameraAnimManager.Instance.Effects.IsZooming)
            {
                PlaceCameraNow();
            }

        }

    }

    /// <summary>
    /// Snaps the camera to the current camera position, clamped to the map bounds.
    /// </summary>
    void PlaceCameraNow()
    {
        // Keeps x between -63 plus half the screen width and 5227, and y between -3992 and -35
        // minus half the screen height; at 1920×1080, x stays in 897..5227 and y in -3992..-575.
        // Building a Vector2 also resets z to 0.
        mCameraPos = new Vector2(Mathf.Min(5227, Mathf.Max(mCameraPos.x, -63 + (Screen.width * .5f)))
                               , Mathf.Max(-3992, Mathf.Min(mCameraPos.y, -35 - (Screen.height * .5f))));

        // The camera sits 10 units in front of the map plane.
        CameraAnimManager.Instance.CameraPosition = mCameraPos - new Vector3(0, 0, 10);
    }
    #endregion

    /// <summary>
    /// Time of the last trot sound, used by FixedUpdate to space the sounds 0.8 seconds apart.
    /// </summary>
    float LastGallopSound;

    /// <summary>
    /// Draws a centred banner while the focus stage is 1.
    /// </summary>
    private void OnGUI()
	{
		if (mCurrentFocusOnLocationStage == 1)
		{
			GUIStyle  bigText = GUI.skin.GetStyle( "Label");
			bigText.alignment = TextAnchor.MiddleCenter;
			GUI.Label( new Rect( 0, Screen.height*.5f - 50, Screen.width, 100), "<b><size=50>WAR HAS BROKEN OUT!</size></b>");

            // The style is the skin's shared "Label" style, so its alignment is restored to keep
            // other labels unchanged.
            bigText.alignment = TextAnchor.UpperLeft;
        }
	}
}
