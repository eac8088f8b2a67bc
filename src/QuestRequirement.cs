/// <summary>
/// One requirement of a quest: its kind and the data that goes with it (for LOCATION, the place name).
/// </summary>
public class QuestRequirement
{
    public QuestRequirementEnum Requirement;
    public string Data = string.Empty;
}
