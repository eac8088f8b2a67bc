/// <summary>
/// Five dungeon sizes, ordered smallest (TINY, 0) to largest (HUMONGOUS, 4).
/// </summary>
public enum DungeonSize
{
	TINY,
	SMALL,
	MEDIUM,
	LARGE,
	HUMONGOUS
}
