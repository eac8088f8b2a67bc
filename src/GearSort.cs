/// <summary>
/// Two sort keys for gear: Rarity is 0 and Cost is 1.
/// </summary>
public enum GearSort
{
	Rarity,
	Cost
}
