/// <summary>
/// Where a quest or bounty stands for the guild: taken on, done but still listed, or closed after turn-in.
/// </summary>
public enum QuestState
{
    ACTIVE,
    COMPLETE_BUT_STILL_ACTIVE,
    CLOSED
}
