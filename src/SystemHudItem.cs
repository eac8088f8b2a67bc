/// <summary>
/// The buttons of the system HUD, each opening one screen.
/// </summary>
public enum SystemHudItem
{
    HUD_GUILD,
    HUD_INVENTORY,
    HUD_SHEET,
    HUD_JOURNAL,
    HUD_OPTIONS
}
