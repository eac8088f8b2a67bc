/// <summary>
/// Kinds of requirement a quest can have before it is offered.
/// </summary>
public enum QuestRequirementEnum
{
    LOCATION
}
