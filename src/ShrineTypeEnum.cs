/// <summary>
/// Kinds of shrine found at the end of a quest dungeon.
/// </summary>
public enum ShrineTypeEnum
{
    MakeSacrifice
}
