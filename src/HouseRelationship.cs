/// <summary>
/// Relationship levels with explicit scores from -100 to 100, spaced 50 apart, NEUTRAL at zero.
/// </summary>
public enum HouseRelationship
{
	SEETHING_HATRED = -100,
	UNFRIENDLY = -50,
	NEUTRAL = 0,
	FRIENDLY = 50,
	GREAT_FRIENDS = 100
}
