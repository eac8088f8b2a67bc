/// <summary>
/// What ends a quest's dungeon: beating its boss (the default), a single fight, or nothing fixed.
/// </summary>
public enum QuestGoal
{
    KILL_BOSS,
    SINGLE_FIGHT,
    OPEN
}
