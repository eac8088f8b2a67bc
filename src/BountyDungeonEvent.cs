/// <summary>
/// Dungeon event paired with a bounty each time it is drawn.
/// </summary>
public class BountyDungeonEvent
{
    public BountyAgainstPlayer Bounty;
    public string EventName = string.Empty;
    public int LastDayPlayed = -1;
}
