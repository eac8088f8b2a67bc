/// <summary>
/// How a teleporter moves the party to its destination.
/// </summary>
public enum TeleporterTransitionType
{
    NONE
}
