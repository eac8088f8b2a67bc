/// <summary>
/// A class's weapon type; its name is matched against an item attribute name to allow equipping.
/// </summary>
public enum WeaponType
{
	Lance
}
