/// <summary>
/// Fifteen regional event states, numbered 0 (Drought) to 14 (HostileCreatures) by declaration
/// order.
/// </summary>
public enum ActiveRegionalEventActivity
{
	Drought,
	PreWar,
	War,
	PostWar,
	Famine,
	Plague,
	Flood,
	Blighted,
	UndeadHorde,
	VoidBreach,
	PreScourge,
	Scourge,
	PostScourge,
	Bandits,
	HostileCreatures
}
