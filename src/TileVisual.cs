/// <summary>
/// Prefab type of a dungeon map tile, as named in the level files.
/// </summary>
public enum TileVisual
{
    LargeHallway
}
