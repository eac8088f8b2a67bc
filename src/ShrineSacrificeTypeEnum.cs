/// <summary>
/// What a shrine asks to be sacrificed.
/// </summary>
public enum ShrineSacrificeTypeEnum
{
    None,
    ItemWorth
}
