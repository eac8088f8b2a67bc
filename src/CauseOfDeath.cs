/// <summary>
/// Three ways to die, numbered 0 to 2 in declaration order.
/// </summary>
public enum CauseOfDeath
{
	NATURAL_CAUSES,
	ASSASSIN,
	EXECUTION
}
