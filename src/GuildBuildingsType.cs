/// <summary>
/// GUILD_WALL is 0 and GUILD_MAIN_HALL is 8, with no count member.
/// </summary>
public enum GuildBuildingsType
{
	GUILD_WALL,
	GUILD_STABLES,
	GUILD_MOAT,
	GUILD_TREASURE_ROOM,
	GUILD_CHURCH,
	GUILD_MARKET,
	GUILD_DRAWBRIDGE,
	GUILD_INFIRMARY,
	GUILD_MAIN_HALL
}
