/// <summary>
/// Where a notification comes from: the realm at large, or the player's own guild.
/// </summary>
public enum NotificationType
{
    WorldEvent,
    GuildEvent
}
