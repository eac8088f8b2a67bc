/// <summary>
/// Variants of a repeatable quest kind.
/// </summary>
public enum RepeatableQuestVariant
{
    Common
}
