/*
 * Plain data for one dungeon tile: grid position, prefab and visual, entrance and exit flags, door
 * locks, visit state, and any attached loot, events, battle, trap or secret. DungeonTileEventIcon
 * reads several of these fields to pick a marker, and treats an empty event name or a null battle
 * or secret as absent.
 */
using System.Collections.Generic;

using UnityEngine;

public class TileObject
{
    //Grid information
    public bool occupied = false;
    public bool isEndPoint = false;
    public bool canWeRest = false;
    public int x = 0;
    public int y = 0;
    /// <summary>
    /// Starts at -1, which no real distance can take.
    /// </summary>
    public int distanceToEntrance = -1;

    //Tile characteristics
    public string tilePrefabName = string.Empty;
    public TileVisual Visual = TileVisual.LargeHallway;

    //Setup information
    public bool isEntrance = false;
    public bool isExit = false;

    public GameObject stageObject = null;
    public List<TilePropertiesSpecial> SpecialProperties = new List<TilePropertiesSpecial>();
    public List<DoorLock> DoorLocks = new List<DoorLock>();
    public Directions LockedDirection = Directions.None;
    public Directions BlockedDirection = Directions.None;

    //Tile gameplay
    public bool hasPartyVisitedHere = false;
    public CINEMATIC_IDS cinematicId;
    public List<int> connectingEndPointTileIds = new List<int>();

    //Tile events
    public List<LootableObjectData> loot = new List<LootableObjectData>();
    /// <summary>
    /// Matched by keyword, ignoring case, when choosing an icon; it must stay non-null because that
    /// code calls ToLowerInvariant on it.
    /// </summary>
    public string scriptedEventName = string.Empty;
    public string dialogueEventName = string.Empty;
    public bool DialoguePlayed = false;
    public bool debugIsSpecial = false;
    public bool debugBossEncounter = false;
    public TileTypeClassification tileTypeClassification;
    public BattleEncounter battleEncounter = null;
    
    //Tile traps
    public TrapObject trap = null;
    /// <summary>
    /// Defaults to true, unlike the other flags in this class.
    /// </summary>
    public bool TrapDiscovered = true;
    
    //Tile secrets
    public TioDungeonSecrets secret = null;
    public bool isPotentialBattleEncounter = false;
	public bool potentialShrine = false;
}
