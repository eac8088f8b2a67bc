/// <summary>
/// Worst to best, so statuses compare with < and >.
/// </summary>
public enum RelationshipStatus
{
	ENEMIES,
	NEUTRAL,
	FRIENDLY,
	FRIENDS,
	GREAT_FRIENDS,
	LOVERS,
	Revered
}
