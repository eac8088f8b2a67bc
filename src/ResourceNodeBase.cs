/// <summary>
/// A source of one resource on the map (a farmland, forest, quarry or mine) that yields a fixed
/// amount each day to the city controlling it. Cities list the nodes they contest.
/// </summary>
public class ResourceNodeBase
{
    public string Name = string.Empty;

    public ResourceId Resource;

    public float AmountPerDay;

    /// <summary>
    /// The city that holds the node and receives its yield; null while nobody does.
    /// </summary>
    public CityDetails ControllingCity;

    public void AdvanceDay()
    {
        if (ControllingCity != null)
        {
            ControllingCity.GetResource(Resource).AddResource(AmountPerDay);
        }
    }
}
