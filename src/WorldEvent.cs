/// <summary>
/// World events sent on the event bus.
/// </summary>
public enum WorldEvent
{
    HouseRulerDied,
    NewHouseGainsSeat
}
