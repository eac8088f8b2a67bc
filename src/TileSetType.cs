/// <summary>
/// The look of a dungeon floor (and the tileset a quest asks for); NONE means no dungeon.
/// </summary>
public enum TileSetType
{
    NONE,
    STONE,
    MONASTERY,
    SNOW_MOUNTAIN,
    PRISON,
    CRYPT,
    SEWER,
    CAVE,
    PLAINS
}
