/// <summary>
/// An enumeration with a single value, ENEMY.
/// </summary>
public enum HouseRelationshipStatus
{
	ENEMY
}
