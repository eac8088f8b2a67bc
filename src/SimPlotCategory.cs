/// <summary>
/// Kinds of plot one house can hatch against another.
/// </summary>
public enum SimPlotCategory
{
    STEAL,
    KIDNAP,
    MURDER,
    REBELLION_TO_DEPOSE
}
