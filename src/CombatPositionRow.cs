/// <summary>
/// Three formation rows, top to bottom; the trailing TOTAL equals 3.
/// </summary>
public enum CombatPositionRow
{
	TOP,
	MIDDLE,
	BOTTOM,
	TOTAL
}
