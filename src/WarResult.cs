/// <summary>
/// Outcome of a war; UNKNOWN while it is still fought.
/// </summary>
public enum WarResult
{
    UNKNOWN,
    ATTACKER_WIN,
    DEFENDER_WIN
}
