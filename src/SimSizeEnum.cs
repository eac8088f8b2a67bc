/// <summary>
/// Low, medium or high level of a law such as taxes or levies.
/// </summary>
public enum SimSizeEnum
{
    Low,
    Medium,
    High
}
