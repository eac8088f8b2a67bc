/// <summary>
/// COUNT is 5. GuildBuildingsType is a separate enum with other members and values.
/// </summary>
public enum GuildBuildingsEnum
{
	INFIRMARY,
	MARKET,
	STABLE,
	FORGE,
	BARRACKS,
	COUNT
}
