/// <summary>
/// Four ranks in ascending order; the trailing COUNT equals 4.
/// </summary>
public enum CharacterRankEnum
{
	Novice,
	Rookie,
	Verteran,
	Master,
	COUNT
}
