/*
 * Holds one dungeon floor's tile grid, start and end tiles, occupied tiles and tileset type;
 * TileSettingsDetails looks the tileset up again on every read.
 */
using System.Collections.Generic;

public class DungeonFloor
{
    public TileObject[,] mTileGrid;
    public List<TileObject> mEndPoints;
    public TileObject mStartingTileLoc;
    public TileObject mEndingTileLoc;
    public List<TileObject> mOccupiedTiles = new List<TileObject>();
    public TileSetType mTileSetType;

    public TilesetDetails TileSettingsDetails { get { return TileEngineHelper.Instance.GetTilesetDetails(mTileSetType); } }
    public string FloorName;
    public List<string> AudioGroupsToLoad = new List<string>();
    public int numCombatEncounters = 3;
}
