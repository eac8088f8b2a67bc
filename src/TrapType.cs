/// <summary>
/// Kinds of trap an event or a level tile can hold.
/// </summary>
public enum TrapType
{
    BlockedPath
}
