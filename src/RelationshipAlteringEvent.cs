/// <summary>
/// Kinds of shared event that can alter a relationship between characters.
/// </summary>
public enum RelationshipAlteringEvent
{
	ENTERING_DUNGEON_TOGETHER,
	PLAYER_KNOCKED_OUT
}
