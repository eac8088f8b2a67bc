/// <summary>
/// Kinds of repeatable quest that hub towns can offer.
/// </summary>
public enum RepeatableQuestType
{
    ClearBandits
}
