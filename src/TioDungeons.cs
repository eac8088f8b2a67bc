/*
 * Runs a dungeon visit in Unity. Each floor is built from an XML level into a grid of tiles, the
 * floor is shown as a map, and when a tile needs it, that tile's scene prefab is loaded, the party
 * is placed and any battle is started. Floors live in one list, and most grid and tile properties
 * read through the current floor index, so that index must point at a generated floor before they
 * are used. Awake sets up the map manager, the fader and the random seed, then a coroutine waits
 * for quest data, generates the first floor and starts it. Exploring a tile runs its events, and
 * stairs down generate or reuse the next floor and move to it. Coroutines coordinate by polling
 * shared flags such as the game state, the map manager's idle and animating flags, the cell grid's
 * setup flag and READY_TO_TRANSITION_IN.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Linq;

/// <summary>
/// Extends InputHandlerBase and fills its Inputs and Hints lists, which OnEnable and ShowHints
/// rebuild.
/// </summary>
public class TioDungeons : InputHandlerBase
{
    static TioDungeons _instance = null;
    /// <summary>
    /// On first access the instance is found with FindObjectOfType and cached. While no such object
    /// exists it returns null and searches again on the next access.
    /// </summary>
    public static TioDungeons Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = UnityEngine.Object.FindObjectOfType(typeof(TioDungeons)) as TioDungeons;
            }
            return _instance;
        }
    }
    public Light AmbientLight = null;
    /// <summary>
    /// Set from the tileset details each time GenerateFloor runs. FloorY exposes its y value.
    /// </summary>
    private Vector3 mFloorLocation = new Vector3(0, 0, 0);
    private Camera reflectionCamera;
    public bool ForceWalkToPos = false;
    public Vector3 WalkToPosition = Vector3.zero;
    public float FloorY { get { return mFloorLocation.y; } }
    /// <summary>
    /// Reads the current scene tile, so it must only be used after SetCurrentTile has been given a
    /// loaded tile.
    /// </summary>
    public float CurTileSize { get { return mCurrentTile.TileHeight; } }
    private List<DungeonFloor> mFloorTiles = new List<DungeonFloor>();
    private List<TileObject> mCurrentPath = new List<TileObject>();
    public DungeonMapManager MapManager { get; private set; }
    /// <summary>
    /// This property and the ones below index mFloorTiles with mCurrentFloor, so they need at least
    /// one generated floor and an index inside the list.
    /// </summary>
    public string LocationName { get { return mFloorTiles[mCurrentFloor].FloorName; } }
    public int CurrentFloor { get { return mCurrentFloor; } }
    public TileObject[,] TileGrid { get { return mFloorTiles[mCurrentFloor].mTileGrid; } }
    public List<TileObject> OccupiedTiles { get { return mFloorTiles[mCurrentFloor].mOccupiedTiles; } }
    private DungeonDetails mDungeonDetails;
    private DungeonTile mCurrentTile;
    public TioDungeonTile CurHighlightedTile;
    public DungeonTile LastNonEndCapTile;
    /// <summary>
    /// The result does not depend on pos. It is the mSpawnFacingRight flag, which starts as true.
    /// </summary>
    public bool PlayersFacingRightFromTile(Vector3 pos)
    {
        return mSpawnFacingRight;
    }
    public GameObject OnNewFloorTextPrefab;
    [SerializeField]
    public GameObject CharacterPointerAllyPrefab;
    [SerializeField]
    public GameObject CharacterPointerEnemyPrefab;
    /// <summary>
    /// A fixed point far below the play area, returned as is by GetSpawnLocForCurrentHallway.
    /// </summary>
    Vector3 mPlayerSpawnLoc = new Vector3(0, -500, 0);
    [SerializeField]
    public Transform PartyFigures;
    [SerializeField]
    public GameObject TilePathPrefab;
    GameObject mFader;
    private int mCurrentFloor = 0;
    public int CurrentCampingIndex = 0;
    public GameObject mCellGrid;
    /// <summary>
    /// While this is false, DoTransitionAnimation holds the fader fully opaque.
    /// FindValidPositionsOnTile sets it to true once the combat cell grid has finished setting up.
    /// </summary>
    public bool READY_TO_TRANSITION_IN = true;
    public static int LARGE_TILE_WIDTH = 700;
    static int ROOM_ID = 1;
    static int BIG_ROOM_ID = 2;
    static int HALLWAY_ID = 0;
    /// <summary>
    /// Every floor grid is MAPSIZEX by MAPSIZEY, so a level's CSV text must fit in 40 columns and
    /// 40 rows, or the grid writes in GenerateFloor go out of range.
    /// </summary>
    public static int MAPSIZEX = 40; // x == tilex
    public static int MAPSIZEY = 40; // y == tiley
    bool mSpawnFacingRight = true;
    /// <summary>
    /// Objects collected here are destroyed, and the list replaced, by ShutdownCurrentFloor.
    /// </summary>
    List<GameObject> tempObjectToDestroyOnNextFloor = new List<GameObject>();
    public List<TioDungeonTile> tempTileList = new List<TioDungeonTile>();
    /// <summary>
    /// Counts every explored tile across all floors. The first count is used to skip the event
    /// sound on the first tile.
    /// </summary>
    public int mNumTilesExplored = 0;
    public int mNextPotentialDialogueInNumTiles = 4;
    /// <summary>
    /// A threshold that rises by mNextPotentialDialogueInNumTiles each time it is passed. With both
    /// values at 4, the fifth plain tile passes 5 &gt; 4 and moves it to 8, so the next check comes
    /// on the ninth.
    /// </summary>
    public int mNumTilesToWaitForNextDialogueCheck = 4;

    /// <summary>
    /// Shared by every run of ShowHideSolidColor, so two overlapping runs restart the same tween.
    /// </summary>
    private TinyTween.FloatTween SolidTween = new TinyTween.FloatTween();

    /// <summary>
    /// How far below the camera the floor is dropped, so that a tile scene seems to rise into view
    /// or sink out of it.
    /// </summary>
    private float FloorYOffset = 1100f;

    [SerializeField]
    SpriteRenderer SolidColorBg = null;
    public TileSetType GetTileType()
    {
        return mFloorTiles[mCurrentFloor].mTileSetType;
    }

    public TilesetDetails GetCurrentTileSettingsDetails()
    {
        return mFloorTiles[mCurrentFloor].TileSettingsDetails;
    }

    public void SetCurrentTile(DungeonTile tile)
    {
        mCurrentTile = tile;
    }

    public DungeonTile CurrentTile
    {
        get
        {
            return mCurrentTile;
        }
    }

    public DungeonTile FarRightTile
    {
        get; private set;
    }

    /// <summary>
    /// Changes only the floor's tileset type and the ambient light read back through
    /// GetCurrentTileSettingsDetails. The vignette, background colour, cell grid position and floor
    /// location set by GenerateFloor stay as they were.
    /// </summary>
    public void DebugForceTilsetChange(TileSetType tileset)
    {
        mFloorTiles[CurrentFloor].mTileSetType = tileset;
        AmbientLight.intensity = GetCurrentTileSettingsDetails().AmbientLightIntensity;
    }

    /// <summary>
    /// Creates a floor, appends it to mFloorTiles and makes it current. It applies the tileset's
    /// lighting to the scene, fills the grid from the level's CSV text, then reads the EventsLayer
    /// to mark entrances, events, traps, secrets, stairs and combat tiles. Each combat tile then
    /// gets a random encounter.
    /// </summary>
    void GenerateFloor()
    {
        // Level data is cleared and reloaded before FindLevel is called below.
        LevelManager.Instance.ClearData();
        LevelManager.Instance.LoadData();

        GameSceneManager.Instance.CurrentWorldState = WorldState.DUNGEON;

        Image vignette = GameObject.Find("Canvas/Vignette").GetComponent<Image>();
        AmbientLight = GameObject.Find("Lighting/Ambient").GetComponent<Light>();

        DungeonFloor tempFloor = new DungeonFloor();
        tempFloor.mOccupiedTiles = new List<TileObject>();
        tempFloor.mTileGrid = new TileObject[MAPSIZEX, MAPSIZEY];

        CachedQuest quest = QuestEngine.Instance.CurrentlyActiveQuest;
        // With no active quest the floor uses the PLAINS tileset and has no quest-specific enemies
        // or name.
        TileSetType tileset = quest == null ? TileSetType.PLAINS : QuestEngine.Instance.CurrentlyActiveQuest.Quest.Tileset;

        Debug.Log("Generating new floor - " + tileset.ToString());

        TilesetDetails tilesetDetails = TileEngineHelper.Instance.GetTilesetDetails(tileset);
        tilesetDetails.IsProcedurallyGenerated = false;
        tempFloor.mTileSetType = tilesetDetails.Type;

        // These visual settings take effect on the scene at once, before the floor is displayed.
        mFloorLocation = tilesetDetails.FloorLocation;
        AmbientLight.intensity = tilesetDetails.AmbientLightIntensity;
        vignette.color = new Color(1f, 1f, 1f, tilesetDetails.VignetteIntensity);
        CameraAnimManager.GetCamera().backgroundColor = tilesetDetails.BackgroundColor;

        mCellGrid.transform.position = tilesetDetails.CellGridPosition;

        // Picks the floor name. With no quest it is the current kingdom's name. A quest with an
        // empty location descriptor uses the tileset name. Otherwise the quest's descriptor is
        // used.
        if(quest == null)
        {
            tempFloor.FloorName = GuildManager.Instance.GetCurrentKingdom().Name;
        }
        else if(QuestEngine.Instance.CurrentlyActiveQuest.Quest.DungeonLocationNameDescriptor == string.Empty)
        {
            tempFloor.FloorName = tilesetDetails.Name;
        }
        else
        {
            tempFloor.FloorName = QuestEngine.Instance.CurrentlyActiveQuest.Quest.DungeonLocationNameDescriptor;
        }  

        // Only SNOW_MOUNTAIN does anything here: it turns on the camera's Snow particles, which
        // ShutdownCurrentFloor clears and stops.
        switch(tilesetDetails.Type)
        {
            case(TileSetType.SEWER):
            break;
            case(TileSetType.SNOW_MOUNTAIN):
                CameraAnimManager.GetCamera().transform.Find("Snow").gameObject.SetActive(true);
                CameraAnimManager.GetCamera().transform.Find("Snow").gameObject.GetComponent<ParticleSystem>().Play();
            break;
            case(TileSetType.PLAINS):
            break;
        } 

        // The floor is added and made current before its grid is filled, so OccupiedTiles in the
        // loop below already returns this floor's list.
        mFloorTiles.Add(tempFloor);        
        mCurrentFloor = mFloorTiles.Count - 1;

        tempFloor.mEndPoints = new List<TileObject>();

        // The second argument is true only when the new floor is the first one in the list.
        XmlElement level = LevelManager.Instance.FindLevel(tempFloor.mTileSetType, mCurrentFloor == 0);

        List<TileObject> combatTiles = new List<TileObject>();

        int yi = 0;
        // Rows are split on newlines and columns on commas, with xi as the column and yi as the
        // row, so the grid is indexed [x,y]. Only a cell of exactly "0" creates a walkable tile;
        // any other value leaves that grid cell null. A "0" in the third field of the second row
        // becomes the tile at x=2, y=1.
        foreach(string row in level.InnerText.Split('\n'))
        {
            int xi = 0;
            foreach(string col in row.Split(','))
            {
                if(col == "0")
                {
                    tempFloor.mTileGrid[xi,yi] = new TileObject();
                    tempFloor.mTileGrid[xi,yi].debugIsSpecial = true;
                    tempFloor.mTileGrid[xi,yi].occupied = true;
                    tempFloor.mTileGrid[xi,yi].x = xi;
                    tempFloor.mTileGrid[xi,yi].y = yi;
                    tempFloor.mTileGrid[xi,yi].isEntrance = false;
                    tempFloor.mTileGrid[xi,yi].isExit = false;
                    // Tiles are added in scan order, row by row from the top and left to right
                    // within each row, and later first-match searches depend on this order.
                    OccupiedTiles.Add(tempFloor.mTileGrid[xi,yi]);
                }
                xi++;
            }
            yi++;
        }

        XmlNodeList events = level.GetElementsByTagName("EventsLayer");
        // Event positions are in pixels at 32 per tile and are turned into tile indexes by integer
        // division, so x=70 becomes tile 2.
        int levelTileSize = 32;

        // Only the first EventsLayer element is read. Every case except Combat writes straight
        // into mTileGrid[x,y], so those events must sit on a cell that was "0" in the CSV.
        foreach(XmlNode node in events.Item(0).ChildNodes)
        {   
            int x = int.Parse(((XmlElement)node).Attributes["x"].Value) / levelTileSize;
            int y = int.Parse(((XmlElement)node).Attributes["y"].Value) / levelTileSize;

            switch(node.Name)
            {
                // The Start tile becomes the floor's starting location, which InitNewFloor uses
                // for a new dungeon and which DisplayMap receives.
                case "Start":
                    tempFloor.mTileGrid[x,y].isEntrance = true;
                    tempFloor.mStartingTileLoc = tempFloor.mTileGrid[x,y];
                    tempFloor.mTileGrid[x,y].scriptedEventName = ((XmlElement)node).Attributes["ScriptedEventName"].Value;
                    tempFloor.mTileGrid[x,y].Visual = TileVisual.LargeHallway;
                break;
                case "Event":
                    tempFloor.mTileGrid[x,y].scriptedEventName = ((XmlElement)node).Attributes["ScriptedEventName"].Value;
                    TileVisual tileVis = Utility.GetEnumFromString<TileVisual>(((XmlElement)node).Attributes["PrefabType"].Value);
                    tempFloor.mTileGrid[x,y].Visual = tileVis;
                    // bool.Parse takes "true" or "false" in any letter case and throws on any
                    // other text.
                    tempFloor.mTileGrid[x,y].isExit = bool.Parse(((XmlElement)node).Attributes["IsGoal"].Value);
                break;
                case "Dialogue":
                    tempFloor.mTileGrid[x,y].dialogueEventName = ((XmlElement)node).Attributes["Dialogue"].Value;
                break;
                case "Config":
                    tempFloor.mTileGrid[x,y].BlockedDirection = Utility.GetEnumFromString<Directions>(((XmlElement)node).Attributes["Blocked"].Value);
                    tempFloor.mTileGrid[x,y].LockedDirection = Utility.GetEnumFromString<Directions>(((XmlElement)node).Attributes["Locked"].Value);
                break;
                case "Combat":
                    // Only a tile that exists in the grid is added to the combat pool.
                    if(tempFloor.mTileGrid.GetValue(x,y) != null)
                    {
                        // The tile goes into the pool that gets encounters after the events loop
                        // and is flagged so GetRandomTile leaves it out.
                        combatTiles.Add(tempFloor.mTileGrid[x,y]);
                        tempFloor.mTileGrid[x,y].isPotentialBattleEncounter = true;
                    }
                break;
                case "Trap":
                    TrapType trapType = Utility.GetEnumFromString<TrapType>(((XmlElement)node).Attributes["TrapType"].Value);
                    string difficulty = ((XmlElement)node).Attributes["Difficulty"].Value;

                    // If no trap matches the type and difficulty, the tile is left without a trap
                    // and event.
                    TrapObject trap = TIO.Quests.QuestAndDialogueLoader.Instance.TrapManager.GetTrap(trapType, int.Parse(difficulty));
                    if (trap == null)
                        break;
                    tempFloor.mTileGrid[x,y].trap = trap;
                    // The trap's node name becomes the tile's scripted event, so exploring the
                    // tile runs it through the scripted event branch of _newTileExplored.
                    tempFloor.mTileGrid[x,y].scriptedEventName = trap.TrapNodeName;
                break;
                case "Secret":
                    TioDungeonSecrets secret = new TioDungeonSecrets();
                    secret.ScriptedEvent = ((XmlElement)node).Attributes["ScriptedEvent"].Value;
                    secret.SecretType = Utility.GetEnumFromString<SecretTypeEnum>(((XmlElement)node).Attributes["Type"].Value);
                    secret.DiscoveryDifficulty = int.Parse(((XmlElement)node).Attributes["DiscoveryDifficulty"].Value);
                    tempFloor.mTileGrid[x,y].secret = secret;
                break;
                case "StairsDown":
                    // STAIRS_DOWN tiles trigger the floor change in _newTileExplored and are where
                    // the party arrives when going up.
                    tempFloor.mTileGrid[x,y].tileTypeClassification = TileTypeClassification.STAIRS_DOWN;
                break;
            }
        }

        // Called after the grid and events are in place.
        MapManager.SetBountyEvent();

        // Draws combat tiles in random order and removes each one after use, so every combat tile
        // gets exactly one encounter. With three tiles the pool shrinks 3, 2, 1.
        tempFloor.numCombatEncounters = combatTiles.Count;
        for(int i = 0; i < tempFloor.numCombatEncounters; i++)
        {
            if(combatTiles.Count == 0)
                break;

            int randomIndex = UnityEngine.Random.Range(0, combatTiles.Count);
            TileObject tile = combatTiles[randomIndex];
            tile.battleEncounter = new BattleEncounter();
            // With no active quest, the encounter is drawn from every grouping.
            tile.battleEncounter.enemyIds = CombatEncounterManager.Instance.GetEncounter(quest == null ? null : quest.Quest.EnemyCategoryGroup).enemies;
            combatTiles.RemoveAt(randomIndex);
        }

        if(QuestEngine.Instance.CurrentlyActiveQuest != null && QuestEngine.Instance.CurrentlyActiveQuest.Quest.DungeonStartScenario == DungeonStartScenario.START_WITH_FIGHT)
        {
            // For START_WITH_FIGHT, the first entrance in occupied-tile order gets a fixed
            // two-enemy encounter with battleEnabled off. CheckForStageSetUpBeforeFinished starts
            // that fight once the scripted events end.
            int i = 0;
            // find entrance
            for(i = 0; i < tempFloor.mOccupiedTiles.Count; i++)
            {
                if(tempFloor.mOccupiedTiles[i].isEntrance)
                {
                    break;
                }
            }

            // set up the encounter
            BattleEncounter battle = new BattleEncounter();
            battle.battleEnabled = false;
            battle.enemyIds.Add(EnemyIds.SkeletonArcher);
            battle.enemyIds.Add(EnemyIds.SoulConjurer);

            tempFloor.mOccupiedTiles[i].battleEncounter = battle;
        }
    }

    /// <summary>
    /// Same as the two-argument overload with forcePos off.
    /// </summary>
    public void SetPartyFiguresPosition(TioDungeonTile tile)
    {
       SetPartyFiguresPosition(tile, false);
    }

    public void SetPartyFiguresPosition(TioDungeonTile tile, bool forcePos)
    {
        // Jumps straight to the tile when forced or when it is more than 500 units away; otherwise
        // the party walks. A tile 300 units away is reached by a one-second walk.
        if(forcePos || Vector3.Distance(PartyFigures.transform.position, tile.CachedWorldPosition) > 500f)
        {
            PartyFigures.transform.position = tile.CachedWorldPosition;
            tile.ClearFog();
        }
        else
        {
            StartCoroutine(WalkPartyToPosition(tile));
        }    
    }

    /// <summary>
    /// Tweens the party linearly to the tile over one second while the Walking animator flag is on.
    /// Each frame x and y are rounded to whole units and z is left as is. Fog is cleared on the
    /// tile both at the start and at the end.
    /// </summary>
    private IEnumerator WalkPartyToPosition(TioDungeonTile tile)
    {
        Vector3 position = tile.CachedWorldPosition;
        TinyTween.Vector3Tween tween = new TinyTween.Vector3Tween();

        tween.Start(PartyFigures.transform.position, position, 1.0f, TinyTween.ScaleFuncs.Linear);

        PartyFigures.GetComponent<Animator>().SetBool("Walking", true);

        tile.ClearFog();

        while(tween.State == TinyTween.TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            PartyFigures.transform.position = new Vector3(Mathf.Round(tween.CurrentValue.x), Mathf.Round(tween.CurrentValue.y),
                    tween.CurrentValue.z);

            yield return null;
        }

        tile.ClearFog();

        PartyFigures.GetComponent<Animator>().SetBool("Walking", false);
    }

    /// <summary>
    /// With requireNoEvent, only tiles with no scripted event, secret, entrance, combat flag or
    /// shrine flag are eligible, and null is returned when none qualify. Without it, any occupied
    /// tile can be picked, so the list must not be empty. Random.Range with int bounds excludes the
    /// upper bound.
    /// </summary>
    public TileObject GetRandomTile(bool requireNoEvent)
    {
        if(requireNoEvent)
        {
            // Filters the current floor's occupied list only, not tiles on other floors.
            IList<TileObject> goodTiles = OccupiedTiles.Where(d => d.scriptedEventName == string.Empty 
            && d.secret == null && !d.isEntrance && !d.isPotentialBattleEncounter && !d.potentialShrine).ToList();
    
            if(goodTiles.Count == 0)
            {
                return null;
            }

            return goodTiles[UnityEngine.Random.Range(0, goodTiles.Count)];
        }
        return OccupiedTiles[UnityEngine.Random.Range(0, OccupiedTiles.Count)];
    }
        
    void ParseTileMetaData(string data,
        out bool isStartPoint, out bool isEndPoint, out int keyRequired, out string ScriptedEventTrigger, out 
        bool PotentialEnemyEncounter, out bool PotentialShrine, List<LootableObjectData> lootableObjects)
    {
        // set all the defaults
        isStartPoint = false;
        // Fills the out values from a bracketed, pipe-separated text. Chests are written in <...>
        // as name|keyIndex with contents in (...). The remaining fields are start, end, key,
        // scripted event, enemy and shrine. For example "[1|0|-1|Ev|0|1]" gives start true, end
        // false, key -1, trigger "Ev", enemy false and shrine true. Chests are appended to the
        // caller's lootableObjects list.
        isEndPoint = false;
        keyRequired = -1;
        ScriptedEventTrigger = string.Empty;
        PotentialEnemyEncounter = false;
        PotentialShrine = false;

        if(data != string.Empty)
        {            
            // remove the brackets and check for items
            data = data.Replace("[", string.Empty);
            // Brackets are stripped before chests and fields are split.
            data = data.Replace("]", string.Empty);

            IEnumerable<string> chests = Utility.GetSubStrings(data, "<", ">");

            foreach(string chest in chests)
            {
                string tempStr = chest;

                LootableObjectData lootData = new LootableObjectData();

                // find the items in the chest first
                IEnumerable<string> contents = Utility.GetSubStrings(tempStr, "(", ")");

                // remove the contents so we don't have issues with the '|' char
                tempStr = Utility.RemoveBetween(tempStr, '(', ')');

                foreach(string container in contents)
                {
                    // Contents are split on '|' one container at a time, after the parentheses
                    // have been removed from the chest text, so these pipes never mix with the
                    // chest's own fields.
                    foreach(string element in container.Split('|'))
                    { 
                        LootDetails loot = new LootDetails();

                        // add the item to the chest
                        int quantityTemp = 0;

                        if(element == string.Empty)
                        {
                            //nothng in the chest
                        }
                        else if(element.ToLowerInvariant().Contains("key"))
                        {
                            //this is a key required for a chest
                        }
                        // check to see if this corresponds to gold
                        else if(element[ element.Length - 1].Equals(Utility.CoinAbbrev.ToCharArray()[0]) && int.TryParse(element.Substring(0, element.Length - 1), out quantityTemp))
                        {
                            Debug.LogWarning("Need to add in gold as a lootable thing");
                        }
                       
                        if(loot.uniqueItemId != ShortGuid.Empty)
                        {
                            lootData.Contents.Add(loot);
                        }
                    }
                }

                // After its contents are removed, a chest reads name|keyIndex. int.Parse throws if
                // the key index is missing or not an integer.
                string[] chestDefinition = tempStr.Split('|');

                lootData.ObjectName = chestDefinition[0];
                lootData.KeyIndexRequired = int.Parse(chestDefinition[1]);

                lootableObjects.Add(lootData);
            }
            
            // remove all the chests 
            data = Utility.RemoveBetween(data, '<', '>');

            // Chests were removed above so their pipes do not shift these fields. Each field goes
            // through TryParse, so unparsable text leaves the default set at the top.
            string[] items = data.Split('|');

            int temp = 0;

            if(int.TryParse(items[0], out temp))
            {
                isStartPoint = temp == 1;
            }

            if(int.TryParse(items[1], out temp))
            {
                isEndPoint = temp == 1;
            }

            if(int.TryParse(items[2], out temp))
            {
                keyRequired = temp;
            }

            if(items.Length > 2)
            {
                ScriptedEventTrigger = items[3];
            }

            if(int.TryParse(items[4], out temp))
            {
                PotentialEnemyEncounter = temp == 1;
            }  

            if(int.TryParse(items[5], out temp))
            {
                PotentialShrine = temp == 1;
            }
        }
    }

    void Awake()
    {
        // setup all the managers
        MapManager = new DungeonMapManager(GameObject.FindObjectOfType<DungeonTime>());            

        reflectionCamera = GameObject.Find("ReflectionCamera").GetComponent<Camera>();
        reflectionCamera.backgroundColor = CameraAnimManager.GetCamera().backgroundColor;
        reflectionCamera.enabled = false;

        mFader = GameObject.FindGameObjectWithTag("Canvas").transform.Find("Fader").gameObject;
        // The fader starts fully opaque and the game enters the transition state, which
        // DoTransitionAnimation ends by fading out and switching to DungeonTileView.
        mFader.GetComponent<CanvasGroup>().alpha = 1.0f;
        StateManager.Instance.ChangeGameState(GameState.InTransitionTonNewArea);
        StartCoroutine(DoTransitionAnimation(0.5f, 0.8f));

        mDungeonDetails = new DungeonDetails(DungeonSize.LARGE, 1);
        mDungeonDetails.GenerateLoot();
           
        // A fresh seed is drawn, fed back into Unity's generator and logged, so the value behind
        // this visit's random draws shows in the console.
        int seed = UnityEngine.Random.Range(0, int.MaxValue);
        UnityEngine.Random.InitState(seed);      
        ConsoleLog.Instance.Log("DUNGEON SEED = " + seed);

        // Floor generation waits in this coroutine until quest and dialogue data are fully loaded.
        StartCoroutine(DoTileEnginePostInit());
    }

    /// <summary>
    /// Called for each registered action and always returns false. Every case except CANCEL asks
    /// TioInputManager again whether its action is active; CANCEL uses the inputValue it was given.
    /// </summary>
    bool HandleInput(TioInputAction action, float inputValue)
    {
        switch(action)
        {
            case TioInputAction.START_CAMP:
            {
                // Camping is not offered in a demo build.
                if(TioInputManager.Instance.HandleInput(TioInputAction.START_CAMP) != 0.0f 
                    && !ConsoleInitializer.mDemoBuild)
                {
                    RestingManager.Instance.ShowPreCampingPopup();
                }
                break;
            }
            case TioInputAction.SCOUT_DUNGEON:
            {
                if(TioInputManager.Instance.HandleInput(TioInputAction.SCOUT_DUNGEON) != 0.0f)
                {
                    // Scouting works only while the map is shown. It goes ahead when no tile path
                    // object exists or the path is not blocked, and only if a tile is highlighted.
                    if(MapManager.ShowingMap)
                    {
                        // check distance here
                        TilePathObject path = Instance.MapManager.DoesTilePathExists(CurHighlightedTile, Instance.MapManager.CurrentTile);
                        if(path == null || path.Blocked == false)
                        {
                            if(CurHighlightedTile != null)
                            {
                                MapManager.ScoutTile(CurHighlightedTile);
                            }
                        }
                    }
                }
                break;
            }
            case TioInputAction.OPEN_INVENTORY:
            {
                if(TioInputManager.Instance.HandleInput(TioInputAction.OPEN_INVENTORY) != 0.0f)
                {
                    // The inventory toggles only while the map is shown.
                    if(MapManager.ShowingMap)
                    {
                        SystemsManager.Instance.ShowHideInventory();
                    }
                }
                break;
            }
            case TioInputAction.CONFIRM:
            {
                // The && means TryMoveToMapTile is attempted only when CONFIRM is active. The
                // sound and the move follow only when that attempt succeeds.
                if(TioInputManager.Instance.HandleInput(TioInputAction.CONFIRM) != 0.0f &&
                     Instance.MapManager.TryMoveToMapTile(CurHighlightedTile))
                {
                    FModSounds.Instance.PlayOneShot(FModEvents.DungeonTilesWalkSewer);
                    CurHighlightedTile.MoveToTile();
                }
                break;
            }
            
            case TioInputAction.CANCEL:
            {
                if(inputValue != 0.0f)
                {
                    // Escape options appear only when the systems manager reports that the game
                    // can exit cleanly.
                    if(SystemsManager.Instance.GetCanExitCleanly())
                    {
                        SystemsManager.Instance.ShowEscapeOptions();
                    }
                }
                break;
                
            }
            default:
            break;
        }
        return false;
    }

    public void SetHighlightedTile(TioDungeonTile tile)
    {
        CurHighlightedTile = tile;
    }
    
    public void OnStateChanged(GameState oldState, GameState newState)
    {
        if(oldState == GameState.InTransitionTonNewArea && newState == GameState.DungeonTileView)
        {
            return;
        }
    }

    /// <summary>
    /// Subscribes to floor-entry and game-state events, rebuilds the Inputs list on each enable
    /// with five actions all routed to HandleInput, and shows the hint bar.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        EventManager.Instance.OnEnterNewDungeonFloor += OnNewDungeonFloor;
       
        EventManager.Instance.OnGameStateChanged += OnStateChanged;

        // setup all the inputs
        Inputs = new List<TioInputRegister>();

        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.OPEN_INVENTORY, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SCOUT_DUNGEON, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.START_CAMP, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CONFIRM, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CANCEL, HandleInput, this));
        ShowHints(true);
    }

    /// <summary>
    /// Unsubscribes the same two events and, when a PartyManager exists, tells it the party left
    /// the dungeon, before the base class cleanup.
    /// </summary>
    protected override void OnDisable()
    {
        EventManager.Instance.OnEnterNewDungeonFloor -= OnNewDungeonFloor;
        EventManager.Instance.OnGameStateChanged -= OnStateChanged;

        if(PartyManager.Instance != null)
        {
            PartyManager.Instance.OnExitDungeon();
        }        
        base.OnDisable();
    }

    void OnNewDungeonFloor(bool isStartOfDungeon)
    {        
        StartCoroutine(ShowNewFloorText(isStartOfDungeon));
    }

    /// <summary>
    /// The wait loop runs until the game state is DungeonTileView and at least one second has
    /// passed; either one unmet keeps it waiting. After a further 0.35 seconds, the dungeon-entry
    /// dialogue is raised only at the start of the dungeon, then queued dialogue plays.
    /// </summary>
    IEnumerator ShowNewFloorText(bool isStartOfDungeon)
    {
        float timeWaiting = 0;

        FModSounds.Instance.PlayMusic(FModEvents.MusicDungeonExploration);

        while(StateManager.Instance.CurrentGameState != GameState.DungeonTileView || timeWaiting < 1.0f)
        {
            timeWaiting += Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(0.35f);

        if(isStartOfDungeon)
        {
            EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ON_ENTER_DUNGEON, PartyManager.Instance.GetLeader());
        }

        DynamicDialogueManager.Instance.PlayDialogue();
    }

    /// <summary>
    /// Waits for quest and dialogue data, sets up the cursor, builds and starts the first floor as
    /// a new dungeon, then tells the party and systems managers that the dungeon has been entered.
    /// </summary>
    IEnumerator DoTileEnginePostInit()
    {
        while(!TIO.Quests.QuestAndDialogueLoader.IS_FULLY_LOADED)
        {
            yield return null;
        }

        TioInputManager.Instance.InitCursor();
       
        GenerateFloor();
        // GenerateFloor has just made the new floor current; on the first floor that is already
        // index 0.
        mCurrentFloor = 0;
        InitNewFloor(false, true);      
    
        PartyManager.Instance.OnEnterDungeon();
        SystemsManager.Instance.OnEnterDungeon();
    }

    /// <summary>
    /// Builds a new last floor, makes it current and starts it as a non-new floor reached going
    /// down.
    /// </summary>
    public void DEBUG_GENERATE_NEW_FLOOR_AND_GO_TO_IT()
    {
        ShutdownCurrentFloor();

        GenerateFloor();

        InitNewFloor(false, false);
    }

    /// <summary>
    /// Always clears and stops the camera's Snow particles, whatever the tileset, so the camera
    /// needs a Snow child with a ParticleSystem.
    /// </summary>
    public void ShutdownCurrentFloor()
    {
        CameraAnimManager.GetCamera().transform.Find("Snow").gameObject.GetComponent<ParticleSystem>().Clear(true);
        CameraAnimManager.GetCamera().transform.Find("Snow").gameObject.GetComponent<ParticleSystem>().Stop();

        for(int i = 0; i < tempObjectToDestroyOnNextFloor.Count; i++)
        {
            GameObject.Destroy(tempObjectToDestroyOnNextFloor[i]);
        }
        tempObjectToDestroyOnNextFloor = new List<GameObject>();
    }

    public void ChangeFloor(bool goingUp)
    {
        // The index moves before the floor is initialised, and nothing bounds it, so the caller
        // must make sure the next floor exists in mFloorTiles. Floors are generated below the
        // ones before them, so going down takes the next index.
        mCurrentFloor += (goingUp ? -1 : 1);

        ShutdownCurrentFloor();

        InitNewFloor(goingUp, false);
    }

    /// <summary>
    /// Picks a start tile: the floor's starting tile for a new dungeon, the first STAIRS_DOWN tile
    /// when going up, or the first STAIRS_UP tile when going down. If no tile matches, startTile
    /// stays null. The order that follows is UI refresh, map display, party spawn, then the
    /// coroutine that raises floor events.
    /// </summary>
    void InitNewFloor(bool goingUp, bool isNewDungeon)
    {
        TileObject startTile = null;

        if(isNewDungeon)
        {
            startTile = mFloorTiles[mCurrentFloor].mStartingTileLoc;
        }
        else if(goingUp)
        {
            // The first match in occupied-tile scan order wins.
            for(int i = 0; i < mFloorTiles[mCurrentFloor].mOccupiedTiles.Count; i++)
            {
                if(mFloorTiles[mCurrentFloor].mOccupiedTiles[i].tileTypeClassification == TileTypeClassification.STAIRS_DOWN)
                {
                    startTile = mFloorTiles[mCurrentFloor].mOccupiedTiles[i];
                    break;
                }
            }
        }
        else 
        {
            for(int i = 0; i < mFloorTiles[mCurrentFloor].mOccupiedTiles.Count; i++)
            {
                if(mFloorTiles[mCurrentFloor].mOccupiedTiles[i].tileTypeClassification == TileTypeClassification.STAIRS_UP)
                {
                    startTile = mFloorTiles[mCurrentFloor].mOccupiedTiles[i];
                    break;
                }
            }
        }   

        // show some more information
        WorldInfo.Instance.RefreshUiInfo();

        // spawn everything on the TioMap
        MapManager.DisplayMap(OccupiedTiles, mFloorTiles[CurrentFloor].mStartingTileLoc);
        
        // Spawns the party through PlayerControl, passing whether this is a new dungeon.
        SpawnPlayers(isNewDungeon);
        
        // Floor events are raised a frame later, from a coroutine.
        StartCoroutine(CheckForStageSetUpBeforeFinished(isNewDungeon));
    }
       
    /// <summary>
    /// Returns null for any coordinate outside the grid and for cells the level left empty.
    /// GetTile(-1, 0) is null; GetTile(39, 39) is that cell's tile or null.
    /// </summary>
    public TileObject GetTile(int x, int y)
    {
        if(x >= 0 && y >= 0 && x < TileGrid.GetLength(0) && y < TileGrid.GetLength(1) )
        {
            return TileGrid[x,y];
        }
        return null;
    }

    /// <summary>
    /// Footsteps play for every unit during combat and otherwise only for the unit whose class is
    /// the party leader's.
    /// </summary>
    public void PlayWalkSound(BaseUnitStageObject unit)
    {
        if(StateManager.Instance.CurrentGameState == GameState.Combat || PartyManager.Instance.GetLeader() == unit.CharacterClass)
        {
            FModSounds.Instance.PlayOneShot(FModEvents.ConcreteFootsteps);
        }
    }

    public Vector3 GetSpawnLocForCurrentHallway()
    {
        return mPlayerSpawnLoc;
    }

    public List<TileObject> GetOccupiedTiles()
    {
        return OccupiedTiles;
    }

    public TileObject[,] GetTileGrid()
    {
        return TileGrid;
    }

    /// <summary>
    /// Adds every occupied grid cell to OccupiedTiles, then finds the hallway tile with the longest
    /// path from Utility.Pathfind. That tile is tagged FarthestTile and flagged as the boss
    /// encounter.
    /// </summary>
    void BuildDungeonHallways()
    {     
        TileObject curTile;

        // add all the the occupied tile to a list here
        TileObject[,] tileGrid = TileGrid;
        // The grid's first dimension is x and the second is y, as in GenerateFloor.
        int x = tileGrid.GetLength(0);
        int y = tileGrid.GetLength(1);

        for(int i = 0; i < x; i++)
        {
            for(int j = 0; j < y; j++)
            {
                curTile = tileGrid[i,j];
                if(curTile != null && curTile.occupied)
                {
                    if(curTile.loot.Count > 0)
                    {
                    }
                    OccupiedTiles.Add(curTile);
                }
            }
        }

        // find the farthest entrance from whatever the exit is
        TileObject farthestTile = null;
        int maxDist = 0;

        foreach(TileObject t in OccupiedTiles)
        {
            if(t.tileTypeClassification == TileTypeClassification.HALLWAY)
            {
                // A tile's distance is the number of entries in the returned path. A strict >
                // keeps the first tile found when two are tied.
                List<TileObject> path = Utility.Pathfind(TileGrid, new Vector2(t.x, t.y));
                t.distanceToEntrance = path.Count;

                if(t.distanceToEntrance > maxDist)
                {
                    maxDist = t.distanceToEntrance;
                    farthestTile = t;
                }
            }
        }

        // now that we hae all the TioDungeonTile, create a path from each to the entrance tile
        // to see which one is the longest, the longest one is where the boss will be
        EnemyIds bossId = EnemyIds.Skeleton;
        Quest quest = QuestEngine.Instance.GetQuestByNodeName(PartyManager.Instance.CurrentlActiveQuestBeingRun);        

        if(quest == null)
        {
            quest = QuestEngine.Instance.GetQuestById(QuestEngine.DEBUG_QUEST_ID);
        }

        if(quest != null)
        {
            // this is no longer valid, we are generating encounters on the fly now
        }

        // Adds the FarthestTile property once for each time the farthest tile appears in
        // OccupiedTiles.
        for(int i = 0; i < OccupiedTiles.Count; i++)
        {
            if(OccupiedTiles[i] == farthestTile)
            {
                farthestTile.SpecialProperties.Add(TilePropertiesSpecial.FarthestTile);
            }
        }

        farthestTile.debugBossEncounter = true;
    }

    /// <summary>
    /// Treats out-of-range coordinates, empty cells and unoccupied tiles the same and returns false
    /// for all of them.
    /// </summary>
    public bool IsTileOccupied(int x, int y)
    {
        // out of bounds = wall by default and thus not occupied, at least not by us
        if(x < 0  || x >= TileGrid.GetLength(0) || y < 0 || y >= TileGrid.GetLength(1) || TileGrid[x,y] == null || TileGrid[x,y].occupied == false)
        {
            return false;
        }
        return true;
    }

    public bool IsHallwayTile(TileObject t)
    {
        if(t == null || t.occupied == false)
        {
            return false;
        }

        // Stairs count as hallway for this check.
        return (t.tileTypeClassification == TileTypeClassification.HALLWAY) ||
            (t.tileTypeClassification == TileTypeClassification.STAIRS_UP) ||
            (t.tileTypeClassification == TileTypeClassification.STAIRS_DOWN);
    }

    IEnumerator CheckForStageSetUpBeforeFinished(bool isNewDungeon)
    {
        // Yields one frame so the map display and party spawn started in InitNewFloor can run
        // before events fire.
        yield return null;


        // Only a brand new dungeon plays the load scene; every floor raises the new-floor event,
        // which says whether the dungeon is new. The fight for START_WITH_FIGHT waits until every
        // scripted event has ended.
        if(isNewDungeon)
        {          
            ScriptedDialogueSceneManager.Instance.TriggerScriptedScene("ON_DUNGEON_LOAD");
        }
        EventManager.Instance.TriggerEnterNewDungeonFloor(isNewDungeon);

        // Waits for every scripted event to finish, including the load scene started just above.
        while(ScriptedDialogueSceneManager.Instance.IsEventRunning)
        {
            yield return null;
        }

        if(QuestEngine.Instance.CurrentlyActiveQuest != null && QuestEngine.Instance.CurrentlyActiveQuest.Quest.DungeonStartScenario == DungeonStartScenario.START_WITH_FIGHT)
        {
            // Uses whatever CombatEncounter is in the scene, with the same arguments
            // ShowDungeonVisuals passes when it starts a tile battle.
            GameObject.FindObjectOfType<CombatEncounter>().ManuallyTriggerCombat(true, true, false, true);
        }
    }

    /// <summary>
    /// True only for a non-null tile marked occupied.
    /// </summary>
    public bool GetIsOccupied(TileObject t)
    {
        if(t == null || t.occupied == false)
        {
            return false;
        }

        return true;
    }

    public void CheckForEndOfDungeon()
    {
        // you land on the exit after defeating the boss
        CombatEngineTIO ce = GameObject.FindGameObjectWithTag("Systems").GetComponent<CombatEngineTIO>();

        // Quest completion is checked only when the quest the party is running can be found by its
        // node name.
        Quest quest = QuestEngine.Instance.GetQuestByNodeName(PartyManager.Instance.CurrentlActiveQuestBeingRun);

        if(quest != null)
        {
            PartyManager.Instance.CheckForQuestCompletion();
        }
    }

    public void SpawnPlayers(bool enteringDungeon)
    {
        // Delegates to PlayerControl on the object tagged Systems, with a zero position.
        GameObject.FindGameObjectWithTag("Systems").GetComponent<PlayerControl>().SpawnParty(enteringDungeon, Vector2.zero);
    }

    void Update()
    {
        // Zoom toggling is not available in a demo build.
        if(TioInputManager.Instance.HandleInput(TioInputAction.ZOOM) != 0.0f && !ConsoleInitializer.mDemoBuild)
        {
            CameraAnimManager.Instance.ToggleZoomLevel();
        }

        // The map updates only while it is shown. Otherwise, when the solid background is on, it
        // is scaled to the screen size in pixels every frame so it keeps covering the view.
        if(MapManager.ShowingMap)
        {
            MapManager.Update();
        }
        else if(SolidColorBg.enabled)
        {
            SolidColorBg.transform.localScale = new Vector3(Screen.width, Screen.height);
        }
    }

    void FixedUpdate()
    {
        // Renders a reflection only on floors whose tileset enables it, and skips it when the
        // current tile opts out.
        if(mFloorTiles.Count > 0 && mFloorTiles[mCurrentFloor].TileSettingsDetails.ReflectionsEnabled)
        {
            if(CurrentTile != null && CurrentTile.OverrideShutoffReflectionToOff)
            {
                // break out here since we don't need to run this
                return;
            }

            // deactivate them
            GameObject[] waterElement = GameObject.FindGameObjectsWithTag("WaterElement");
            // Water elements are hidden during the render so they do not appear in their own
            // reflection, then shown again right after.
            for(int i = 0; i < waterElement.Length; i++)
            {
                waterElement[i].SetActive(false);
            }

            // The camera renders once at y -600 under the main camera with an orthographic size of
            // 540, then is disabled again, so it draws only when called here.
            reflectionCamera.enabled = true;
            reflectionCamera.transform.position = new Vector3(CameraAnimManager.GetCamera().transform.position.x,
                -600, CameraAnimManager.GetCamera().transform.position.z);
            reflectionCamera.orthographicSize = 540;
            reflectionCamera.Render();
            reflectionCamera.enabled = false;

            // reactivate them
            for(int i = 0; i < waterElement.Length; i++)
            {
                waterElement[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// After the delay, alpha changes by speed times frame time. Each time alpha reaches 1, speed
    /// is multiplied by -1.25, so 0.8 becomes -1.0 and the fader clears in about a second. Each
    /// frame that alpha is held at 1 while READY_TO_TRANSITION_IN is false flips the sign again and
    /// grows it. When alpha reaches 0 the game leaves the transition state for DungeonTileView and
    /// the loop ends.
    /// </summary>
    public IEnumerator DoTransitionAnimation(float delay, float speed)
    {
        yield return new WaitForSeconds(delay);
        
        CanvasGroup canvasGroup = mFader.GetComponent<CanvasGroup>();

        while(true)
        {
            if(!READY_TO_TRANSITION_IN)
            {
                canvasGroup.alpha = 1;
            }
            else
            {
                canvasGroup.alpha += Time.deltaTime * speed;
            }

            if(canvasGroup.alpha >= 1)
            {
                speed *= -1.25f;
            }
            else if(canvasGroup.alpha <= 0)
            {
                if(StateManager.Instance.CurrentGameState == GameState.InTransitionTonNewArea)
                {
                    StateManager.Instance.ChangeGameState(GameState.DungeonTileView);
                }
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Showing adds the two hints to Hints; hiding replaces Hints with an empty list. The hint bar
    /// is then refreshed and shown or hidden.
    /// </summary>
    public void ShowHints(bool visible)
    {

        if(visible)
        {
            Hints.Add(new HintObject(TioInputAction.MOVE_HORIZ, "Select Tile"));
            Hints.Add(new HintObject(TioInputAction.MOVE_CAMERA_HORIZ, "Camera"));
        }
        else
        {
            Hints = new List<HintObject>();
        }
        
        TioInputManager.Instance.ForceUpdateHints();
        TioInputManager.Instance.ShowHintBar(visible);
    }

    public void ShowTileView()
    {

        // Switches to the tile view and starts the coroutine that takes the tile scene away.
        StateManager.Instance.ChangeGameState( GameState.DungeonTileView );
        StartCoroutine(HidePartyView());
    }

    /// <summary>
    /// After one second the solid colour fades out and the floor sinks over two seconds by
    /// FloorYOffset plus half the tile height, while the map is shown at the current tile. With a
    /// tile 400 high, it sinks 1300 units. Afterwards the party figures reappear and the scene
    /// instance is destroyed through the tile's grandparent, so CurrentTile must still be that
    /// loaded tile.
    /// </summary>
    IEnumerator HidePartyView()
    {
        yield return new WaitForSeconds(1.0f);
        StartCoroutine(ShowHideSolidColor(0));
        Transform floor = GameObject.Find("Floor").transform;

        TinyTween.Vector3Tween tween = new TinyTween.Vector3Tween();
        tween.Start(floor.position, floor.position - new Vector3(0, FloorYOffset + CurrentTile.TileHeight * 0.5f, 0), 
            2.0f, TinyTween.ScaleFuncs.SineEaseOut);

        MapManager.DisplayMap(OccupiedTiles, CurrentTile.mTileObject);

        while(tween.State == TinyTween.TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            floor.position = tween.CurrentValue;
            yield return 0;
        }
            
        PartyFigures.gameObject.SetActive(true);
        PartyFigures.GetComponent<Animator>().SetBool("Visible", true);

        ShowHints(true);
        CombatEngineTIO.Instance.OnCombatVisualsHidden();
        
        GameObject.Destroy(CurrentTile.transform.parent.parent.gameObject);        
    }

    public List<TileObject> GetCurrentPath()
    {
        return mCurrentPath;
    }

    /// <summary>
    /// Runs the tile's events in a coroutine, so callers return at once.
    /// </summary>
    public void NewTileExplored(TioDungeonTile tile)
    {
        StartCoroutine(_newTileExplored(tile));
    }

    /// <summary>
    /// Counts the tile, sets its trap as current (null when it has none) and tries its secret. It
    /// then handles only the first of these that applies: scripted event, battle, named dialogue or
    /// periodic party dialogue. Finally it clears the camera animating flag and, for stairs down,
    /// changes floor.
    /// </summary>
    IEnumerator _newTileExplored(TioDungeonTile tile)
    {
        mNumTilesExplored++;

        TIO.Quests.QuestAndDialogueLoader.Instance.TrapManager.SetCurrentTrap(tile.TileObject.trap);

        if(tile.TileObject.secret != null)
        {
            if(tile.TileObject.secret.DoSearch())
            {
                tile.TileObject.secret.ActivateSecret(tile);
            }
        }

        // Dispatches by event name. An exact "bossencounter." in any case starts the boss. A name
        // longer than 4 characters, or one containing one of the two markers, starts an NPC event
        // by that name. Any other name is read as an index into the quest's DungeonEvents, so "2"
        // runs DungeonEvents[2] when the list has more than two entries. Names of four characters
        // or fewer that are not integers do nothing.
        if(tile.TileObject.scriptedEventName != string.Empty)
        {
            if(tile.TileObject.isEntrance == false)
            {
                // The entrance skips the short delay; other event tiles wait 0.2 seconds first.
                yield return new WaitForSeconds(0.2f);
            }
            
            // The event sound is skipped on the very first explored tile.
            if(mNumTilesExplored != 1)
                FModSounds.Instance.PlayOneShot(FModEvents.EventTileShowParty);

            if(tile.TileObject.scriptedEventName.ToLowerInvariant() == "bossencounter.")
            {
                BossManager.Instance.StartBossEncounter(QuestEngine.Instance.CurrentlyActiveQuest);
            }
            else if(tile.TileObject.scriptedEventName.Length > 4 || tile.TileObject.scriptedEventName.Contains("Conv.") || tile.TileObject.scriptedEventName.Contains("SE."))
            {
                // this is a new dynamic storyline scriptedEvent id
                NpcEventManager.Instance.StartNpcEvent(QuestEngine.Instance.CurrentlyActiveQuest, tile.TileObject.scriptedEventName);
            }
            else
            {
                // this is  a quest id that has been converted to a string, just leaving the previous code in place so as to not break everything i
                int index = 0;
                if(int.TryParse(tile.TileObject.scriptedEventName, out index))
                {
                    if(index < QuestEngine.Instance.CurrentlyActiveQuest.Quest.DungeonEvents.Count)
                    {
                        NpcEventManager.Instance.StartNpcEvent(QuestEngine.Instance.CurrentlyActiveQuest, QuestEngine.Instance.CurrentlyActiveQuest.Quest.DungeonEvents[index]);
                    }
                }
            }
        }
        else if(tile.TileObject.battleEncounter != null)
        {
            yield return new WaitForSeconds(0.2f);
            
            if(mNumTilesExplored != 1)
                FModSounds.Instance.PlayOneShot(FModEvents.EventTileShowParty);
            ShowParty();
        }           
        else if(tile.TileObject.dialogueEventName != string.Empty)
        {
            // A named dialogue is looked up by UniqueName among dialogues with no trigger type; if
            // none matches, nothing plays.
            DynamicDialogueObjectCatalyst obj = DynamicDialogueManager.Instance.GetDynamicDialoguesOfType(DialogueTriggerEnum.NONE).Find(a=>a.UniqueName == tile.TileObject.dialogueEventName);
            if(obj != null)
            {
                DynamicDialogueManager.Instance.ForceDialogueToPlayNow(new DynamicDialogueObjectPrepared(obj));
            }
        }
        else if(mNumTilesExplored > mNumTilesToWaitForNextDialogueCheck)
        {
            // Raises the section-explored trigger for every living party member, then plays the
            // dialogue.
            mNumTilesToWaitForNextDialogueCheck += mNextPotentialDialogueInNumTiles;

            // trigger a new dynamic dialogue event here
            foreach(BaseClass member in PartyManager.Instance.GetCurrentAliveParty())
            {
                EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.DUNGEON_SECTION_EXPLORED, member);
            }

            DynamicDialogueManager.Instance.PlayDialogue();
        }
        
        // ShowDungeonVisuals waits on this flag before loading the scene for a non-entrance tile.
        Instance.MapManager.IsCamAnimating = false;

        // The stairs down are taken once the tile's event has closed and the map is back: the
        // floor below is generated the first time and the party goes down to it.
        if(tile.TileObject.tileTypeClassification == TileTypeClassification.STAIRS_DOWN)
        {
            while(!MapManager.IsIdle || !MapManager.ShowingMap)
            {
                yield return null;
            }
            EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.USED_STAIRS_DOWN, PartyManager.Instance.GetLeader());
            // GenerateFloor makes the new floor current, so the index is put back before
            // ChangeFloor adds one. Standing on floor 0 with one floor, generation makes two
            // floors and sets the index to 1, it is reset to 0, and ChangeFloor moves to 1. An
            // existing floor below is reused without regenerating.
            int floor = mCurrentFloor;
            if(floor == mFloorTiles.Count - 1)
            {
                GenerateFloor();
                mCurrentFloor = floor;
            }
            ChangeFloor(false);
        }
    }

    public void ShowParty()
    {
        ShowParty(string.Empty);
    }

    /// <summary>
    /// Hides the map and hints, blocks map movement, allows deployment, then loads the current
    /// tile's scene; tileName feeds the prefab lookup.
    /// </summary>
    public void ShowParty(string tileName)
    {
        CameraAnimManager.Instance.Effects.UnDoBlur();
        MapManager.IsReadyToMove = false;
        MapManager.ShowingMap = false;
        ShowHints(false);

        CombatEngineTIO.Instance.DeploymentEnabled = true;

        StartCoroutine(ShowDungeonVisuals(tileName));
    }

    /// <summary>
    /// Showing turns the background on and waits one second before the fade. The fade runs for 1.5
    /// seconds from the current alpha with the colour forced to black, and hiding turns the
    /// background off after it reaches 0.
    /// </summary>
    IEnumerator ShowHideSolidColor(float alpha)
    {
        if(alpha > 0)
        {
            SolidColorBg.enabled = true;
            yield return new WaitForSeconds(1.0f);
        }

        SolidTween.Start(SolidColorBg.color.a, alpha, 1.5f, TinyTween.ScaleFuncs.SineEaseInOut);
        
        while(SolidTween.State == TinyTween.TweenState.Running)
        {
            SolidTween.Update(Time.deltaTime);

            SolidColorBg.color = new Color(0,0,0,SolidTween.CurrentValue);
            yield return true;
        }

        if(alpha <= 0)
        {
            SolidColorBg.enabled = false;
        }
    }

    IEnumerator ShowDungeonVisuals(string tileName)
    {       
        // Parallax is paused and the quest loader is told to wait on animation until the scene is
        // settled at the end of this coroutine.
        ParallaxObject.UpdateParallax = false;

        TIO.Quests.QuestAndDialogueLoader.Instance.WaitOnAnimToFinish = true;

        // For non-entrance tiles, loading waits until the party figures finish moving to the map
        // point.
        if(MapManager.CurrentTile.TileObject.isEntrance == false)
        {
            // wait for the party figures to go up to the map point first
            while(MapManager.IsCamAnimating)
            {
                yield return null;
            }
        }

        // show the tile and spawn players so we can start combat         
        Transform floor = GameObject.Find("Floor").transform;

        // A tile keeps the prefab name it was first given, so later visits load the same scene. An
        // empty name is looked up from the tile's visual, the floor's tileset and tileName; if
        // that is still empty, an error is logged and the steps that follow are skipped.
        string tilePrefab = Instance.MapManager.CurrentTile.TileObject.tilePrefabName;

        if(tilePrefab == string.Empty)
        {
            tilePrefab = TileEngineHelper.Instance.GetTilePrefab(MapManager.CurrentTile.TileObject.Visual, mFloorTiles[CurrentFloor].mTileSetType, tileName);
        }

        if(tilePrefab == string.Empty)
        {
            Debug.LogError("No prefab to load! ERROR!");            
        }
        else
        {   
            TileObject curTile = MapManager.CurrentTile.TileObject;
            curTile.tilePrefabName = tilePrefab;

            // instantiate the tile we want to show and load up the encounter
            GameObject obj = GameObject.Instantiate(Loader.Instance.LoadAsset(tilePrefab, BundleEnum.Dungeons), new Vector3(0, 0, 0), Quaternion.identity);
            // The prefab must carry a TioDungeonSceneTheme whose Layout.Scene is the DungeonTile
            // that becomes current.
            DungeonTile tile = obj.GetComponent<TioDungeonSceneTheme>().Layout.Scene;
            SetCurrentTile(tile);

            obj.transform.SetParent(floor, false);
            curTile.stageObject = obj;

            tile.SetTileObject(MapManager.CurrentTile.TileObject);

            // A non-entrance floor starts FloorYOffset below the camera and is later tweened up by
            // FloorYOffset - 50 + half the height, ending where an entrance floor is placed at
            // once. For a tile 1400 wide and 600 high, that end point is the camera position plus
            // (-700, 250).
            if(MapManager.CurrentTile.TileObject.isEntrance == false)
            {
                // lower the floor so we look like we are going "up"
                floor.position = new Vector3(CameraAnimManager.Instance.CameraPosition.x, CameraAnimManager.Instance.CameraPosition.y,0) + 
                    new Vector3(-tile.TileWidth * .5f,  -FloorYOffset, 0 );
            }
            else
            {
                // lower the floor so we look like we are going "up"
                floor.position = new Vector3(CameraAnimManager.Instance.CameraPosition.x, CameraAnimManager.Instance.CameraPosition.y,0) + 
                    new Vector3(-tile.TileWidth * .5f,  -50 + tile.TileHeight * .5f, 0 );
            }

            // load up the tile and pause so unity seems to render properly
            yield return null;

            // SpawnPartyOnField starts the grid setup coroutine, and the loop below polls its
            // setup flag.
            SpawnPartyOnField(tile);
            
            while(!CombatEngineTIO.Instance.CellGrid.IsCellGridSetup)
            {
                yield return new WaitForSeconds(0.05f);
            }
            
            // A battle starts only if the tile has an encounter with at least one enemy. A new
            // CombatEncounter object is created under CombatEncounters and given the tile's battle
            // by reference.
            if(MapManager.CurrentTile.TileObject.battleEncounter != null && MapManager.CurrentTile.TileObject.battleEncounter.enemyIds.Count > 0)
            {
                DungeonTile dungeonTile =MapManager.CurrentTile.TileObject.stageObject.GetComponent<DungeonTile>();
                GameObject combatGo = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/CombatEncounter.prefab"), 
                    Vector3.zero, Quaternion.identity);
                combatGo.transform.SetParent(GameObject.Find("CombatEncounters").transform, true);
                combatGo.GetComponent<CombatEncounter>().SetBattle(ref MapManager.CurrentTile.TileObject.battleEncounter);
                combatGo.GetComponent<CombatEncounter>().ManuallyTriggerCombat(true, true, false, true);
            }

            yield return new WaitForSeconds(0.1f);
            
            PartyFigures.GetComponent<Animator>().SetBool("Visible", false);
            
            // The solid colour fades in after its one-second wait, and the map tiles animate out
            // in a coroutine run by SystemsManager.
            StartCoroutine(ShowHideSolidColor(1.0f));
            SystemsManager.Instance.StartCoroutine(MapManager.AnimateTilesOut());

            // tell the tilegrid to destroy itself            
            if(MapManager.CurrentTile.TileObject.isEntrance == false)
            {
                // Only non-entrance tiles rise into view, half a second after the map begins
                // animating out.
                yield return new WaitForSeconds(0.5f);
                TinyTween.Vector3Tween tween = new TinyTween.Vector3Tween();
                tween.Start(floor.position, floor.position + new Vector3(0, FloorYOffset - 50 + tile.TileHeight * .5f, 0), 
                2.0f, TinyTween.ScaleFuncs.SineEaseOut);

                while(tween.State == TinyTween.TweenState.Running)
                {
                    tween.Update(Time.deltaTime);
                    floor.position = tween.CurrentValue;

                    yield return null;
                }
            }
        }

        // Also reached when no prefab was found. In that case the cell grid is hidden below unless
        // the tile has a battle.
        TIO.Quests.QuestAndDialogueLoader.Instance.WaitOnAnimToFinish = false;

         // check to see if we have a battle and if not, hide the grid cell
        if(MapManager.CurrentTile.TileObject.battleEncounter == null ||
         MapManager.CurrentTile.TileObject.battleEncounter.enemyIds.Count == 0)
        {
            // Without a battle the combat grid is hidden after setup.
            CombatEngineTIO.Instance.CellGrid.gameObject.SetActive(false);
        }
        
        ParallaxObject.UpdateParallax = true;
    }
    
    /// <summary>
    /// Creates the party objects and places each living member at the current tile's spawn child
    /// "PC0", "PC1" and so on, snapped to the nearest grid cell. When a member's child is missing,
    /// the member is placed 50 units further left per party index, so the third member goes 100
    /// units left of the spawn point. Grid validation is then started.
    /// </summary>
    public void SpawnPartyOnField(DungeonTile dungeonTile)
    {
        TileObject tile = dungeonTile.mTileObject;

        // grab the guys on our side and build the party for combat
        int loc = 0;

        // add allow for the stageobject to be built to builder here
        GameObject.FindGameObjectWithTag("Systems").GetComponent<PlayerControl>().CreatePartyObjects();

        // loc counts every living member in party order, so it matches the spawn child names.
        foreach(BaseClass member in PartyManager.Instance.GetCurrentAliveParty())
        {
            // appear to pop out of the guys figures
            Transform pcSpawnLoc = Instance.CurrentTile.SpawnLocation.Find("PC" + loc);
            if(pcSpawnLoc != null)
            {
                member.BattlePositionSet = true;
                member.StageObject.transform.position = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(pcSpawnLoc.position
                    , true).transform.position;
            }
            else
            {
                member.StageObject.transform.position = dungeonTile.SpawnLocation.position - new Vector3(loc * 50, 0, 0);
            }
            loc += 1;
        }   

        //make sure the position on the grid is valid for this combat encounter
        StartCoroutine(FindValidPositionsOnTile());
    }

    public IEnumerator FindValidPositionsOnTile()
    {
        // wait until we are assigned our stage
        while(Instance.CurrentTile == null)
        {
            // Waits until a scene tile has been set as current.
            yield return null;
        }
        
        // Positions, initialises and enables the cell grid before polling its setup.
        CombatEngineTIO.Instance.PositionCellGrid();
        CombatEngineTIO.Instance.CellGrid.Initialize();
        CombatEngineTIO.Instance.CellGrid.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.1f);

        // Polls every 0.05 seconds until the grid reports it is set up, then finishes it with
        // PostInit(false).
        while(!CombatEngineTIO.Instance.CellGrid.IsCellGridSetup)
        {
            CombatEngineTIO.Instance.CellGrid.CheckIfGridSetup();
            yield return new WaitForSeconds(0.05f);
        }

        // this is being done twice at teh start of combat, but this is the code path
        // only if we have a battle encounter, but we need it when we dont have a battle encounter
        // so this is an overloaded method
        CombatEngineTIO.Instance.CellGrid.PostInit(false);

        // we have combat, now we are ready to activate
        Instance.READY_TO_TRANSITION_IN = true;
    }

    /// <summary>
    /// Only one optional quest is tracked at a time. AddOptionalQuest replaces it, and
    /// EndOptionalQuest ends it only when the name matches, then resets it to a default object.
    /// </summary>
    OptionalDungeonQuest OptionalQuest = new OptionalDungeonQuest();
    public void AddOptionalQuest(string tempQuestName, string description)
    {
        OptionalQuest = new OptionalDungeonQuest();
        OptionalQuest.Name = tempQuestName;
        OptionalQuest.Description = description;
        GameObject.FindGameObjectWithTag("ObjectiveTracker").GetComponent<ObjectiveTrackerUi>().AddOptionalQuest(OptionalQuest);
    }

    public void EndOptionalQuest(string name, bool success)
    {
        if(OptionalQuest.Name == name)
        {
            GameObject.FindGameObjectWithTag("ObjectiveTracker").GetComponent<ObjectiveTrackerUi>().EndOptionalQuest(OptionalQuest);
            OptionalQuest = new OptionalDungeonQuest(); // reset this to default
        }
    }

    /// <summary>
    /// Leaving waits in a coroutine for camera effects to be idle.
    /// </summary>
    public void ExitDungeon()
    {
        StartCoroutine(_exitAsap());
    }

    IEnumerator _exitAsap()
    {
        CameraEffects ef = CameraAnimManager.Instance.Effects;

        // Waits until camera effects exist and are neither zooming nor running an effect.
        while(ef == null || ef.IsZooming || ef.AreWeDoingEffect())
        {
            yield return null;
        }

        // this will get reset by teh map manager when we come back in from camping
        EventManager.Instance.TriggerOnDungeonExit(true);
        // The exit event is raised before the world map loads.
        GameSceneManager.Instance.LoadWorldMap();
    }
}
