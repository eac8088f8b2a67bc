/// <summary>
/// Pairs a TileObject with a BountyDungeonEvent and holds no logic itself.
/// </summary>
public class BountyTile
{
    public TileObject Tile;

    public BountyDungeonEvent Event;
}
