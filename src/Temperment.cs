/// <summary>
/// Six moods a character can be in; NORMAL is the default value.
/// </summary>
public enum Temperment
{
	NORMAL,
	HAPPY,
	ENERGIZED,
	HEROIC,
	SAD,
	SCARED
}
