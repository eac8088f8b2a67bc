/// <summary>
/// Three formation columns, front to back; the trailing TOTAL equals 3.
/// </summary>
public enum CombatPositionCol
{
	FRONT,
	MIDDLE,
	BACK,
	TOTAL
}
