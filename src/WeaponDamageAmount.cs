/// <summary>
/// Damage tiers of a weapon attack, lowest first.
/// </summary>
public enum WeaponDamageAmount
{
	BARELY_ANY,
	LOW,
	MID_LOW,
	MID,
	MID_HIGH,
	HIGH,
	DEVASTATING
}
