/// <summary>
/// Five efficiency levels, ascending from NONE (0) to PEAK (4).
/// </summary>
public enum EfficiencyEnum
{
	NONE,
	POOR,
	REDUCED,
	NORMAL,
	PEAK
}
