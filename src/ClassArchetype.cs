/// <summary>
/// Three class roles plus NONE, which is last with value 3.
/// </summary>
public enum ClassArchetype
{
	TANK,
	OFFENSE,
	SUPPORT,
	NONE
}
