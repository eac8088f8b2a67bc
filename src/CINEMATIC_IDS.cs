/// <summary>
/// Cinematic identifiers; NONE is 0, the default for an unset field.
/// </summary>
public enum CINEMATIC_IDS
{
	NONE,
	NECROMANCER_ENCOUNTER_0,
	CAVE_LARGE_MONSTER_EYE_MEETING
}
