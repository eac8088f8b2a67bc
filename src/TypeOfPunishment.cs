/// <summary>
/// What a liege does to a vassal caught plotting, from none to execution.
/// </summary>
public enum TypeOfPunishment
{
    NONE,
    BANISHMENT,
    IMPRISONMENT,
    EXECUTED
}
