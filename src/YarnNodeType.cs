/// <summary>
/// Kind of dialogue node currently running, which decides where its lines are shown.
/// </summary>
public enum YarnNodeType
{
    NONE,
    EVENT,
    DYNAMIC_DIALOGUE,
    QUEST
}
