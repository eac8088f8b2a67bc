/// <summary>
/// Identifiers of story triggers; the data manager keeps one list per value.
/// </summary>
public enum StoryTriggerEnum
{
}
