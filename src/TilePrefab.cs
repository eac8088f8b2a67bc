/// <summary>
/// Pairs a prefab name with an integer weight for GetRandomTile.
/// </summary>
public class TilePrefab
{
    public TilePrefab(string nm, int wght)
    {
        this.prefab = nm;
        this.weight = wght;
    }

    public string prefab;
    public int weight;
}
