/// <summary>
/// The platform whose controller icons are shown (SystemsManager.Platform, read from the options).
/// </summary>
public enum PlatformEnum
{
    PC,
    XBOX,
    PS4,
    SWITCH
}
