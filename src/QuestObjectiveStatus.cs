/// <summary>
/// State of one quest objective, as set by the UpdateQuestObjective dialogue command.
/// </summary>
public enum QuestObjectiveStatus
{
    ACTIVE,
    FAILED,
    SUCCESS
}
