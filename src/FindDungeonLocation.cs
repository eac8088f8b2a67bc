/// <summary>
/// Six strategies for picking a dungeon location, numbered 0 to 5.
/// </summary>
public enum FindDungeonLocation
{
	CLOSEST_AVAILABLE,
	RANDOM_IN_REGION,
	TOTAL_RANDOM,
	NEIGHBORING_REGION,
	IN_CITY,
	LITHUS
}
