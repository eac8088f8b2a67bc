/// <summary>
/// Three ways a combat ends: victory, defeat, or running away.
/// </summary>
public enum EndOfCombatReason
{
	VICTORY,
	DEFEAT,
	RUN
}
