/// <summary>
/// Where damage comes from: MELEE alone, or BOTH kinds.
/// </summary>
public enum SourceOfDamage
{
	MELEE,
	BOTH
}
