/// <summary>
/// How a finished quest is handed in.
/// </summary>
public enum QuestTurnInType
{
    REQUIRES_MANUAL_TURN_IN
}
