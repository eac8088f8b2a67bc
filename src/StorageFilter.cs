/// <summary>
/// Five item categories, weapons through consumables plus Other, for filtering storage.
/// </summary>
public enum StorageFilter
{
	Weapons,
	Armor,
	Accessories,
	Consumables,
	Other
}
