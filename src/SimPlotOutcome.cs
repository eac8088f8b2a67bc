/// <summary>
/// The outcome of a plot between houses.
/// </summary>
public class SimPlotOutcome
{
}
