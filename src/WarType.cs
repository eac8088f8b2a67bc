/// <summary>
/// What a war is fought over: land between kingdoms, resources or faith.
/// </summary>
public enum WarType
{
    KINGDOM_VS_KINGDOM,
    Economic,
    Religious
}
