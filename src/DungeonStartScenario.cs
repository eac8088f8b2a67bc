/// <summary>
/// Two dungeon openings: a normal start, or starting with a fight.
/// </summary>
public enum DungeonStartScenario
{
	NORMAL,
	START_WITH_FIGHT
}
