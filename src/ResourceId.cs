/// <summary>
/// The goods a city tracks.
/// </summary>
public enum ResourceId
{
    FOOD,
    WOOD,
    STONE,
    IRON,
    WEALTH
}
