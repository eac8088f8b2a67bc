/// <summary>
/// Shared static text slots that RegisterGlobalParameters reads once and then clears.
/// </summary>
public class GlobalLocParams
{
    public static string PARAM1 = string.Empty;
    public static string PARAM2 = string.Empty;
    public static string PARAM3 = string.Empty;
}
