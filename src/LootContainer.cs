/// <summary>
/// Places loot can sit: floor, crate or barrel, numbered zero to two.
/// </summary>
public enum LootContainer
{
	FLOOR,
	CRATE,
	BARREL
}
