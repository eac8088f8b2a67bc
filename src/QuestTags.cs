/// <summary>
/// A tag attached to a quest template.
/// </summary>
public class QuestTags
{
}
