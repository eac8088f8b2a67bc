/// <summary>
/// Orders for the quest journal, in the order the sort button cycles through them.
/// </summary>
public enum QuestSorting
{
    Newest,
    Oldest,
    Proximity,
    Expiring
}
