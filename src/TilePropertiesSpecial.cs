/// <summary>
/// Special marks a dungeon map tile can carry.
/// </summary>
public enum TilePropertiesSpecial
{
    FarthestTile
}
