/// <summary>
/// What a dungeon map tile is for in the floor layout.
/// </summary>
public enum TileTypeClassification
{
    HALLWAY,
    STAIRS_UP,
    STAIRS_DOWN
}
