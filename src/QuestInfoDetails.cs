/// <summary>
/// Extra display details of a quest template.
/// </summary>
public class QuestInfoDetails
{
}
