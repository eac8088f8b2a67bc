/// <summary>
/// Body areas an injury can fall under: torso, leg, arm and head.
/// </summary>
public enum InjuryLocationCategory
{
	torso,
	leg,
	arm,
	head
}
