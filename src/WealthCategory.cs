/// <summary>
/// How rich a house is, from its cities' wealth.
/// </summary>
public enum WealthCategory
{
    Low,
    Medium,
    High
}
