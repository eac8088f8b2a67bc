/// <summary>
/// Names guild skills; GuildCouncil, with value zero, is the only member.
/// </summary>
public enum GuildSkillEnum
{
	GuildCouncil
}
