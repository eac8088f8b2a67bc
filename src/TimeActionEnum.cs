/// <summary>
/// Actions in a dungeon that cost expedition time.
/// </summary>
public enum TimeActionEnum
{
    MoveTile,
    Scouting,
    Combat
}
