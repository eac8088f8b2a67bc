/// <summary>
/// Battle outcomes; ACTIVE is 0, the default value for this type.
/// </summary>
public enum BattleResult
{
	ACTIVE,
	HOME_TEAM_WIN,
	AWAY_TEAM_WIN,
	TIE,
	WAR_ENDED
}
