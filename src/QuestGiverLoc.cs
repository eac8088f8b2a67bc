/// <summary>
/// Who in a town hands out a quest. Count is the number of locations, used to size per-location lists.
/// </summary>
public enum QuestGiverLoc
{
    None,
    Citizen,
    House,
    Battlemaster,
    Rumor,
    Count
}
