/// <summary>
/// What an OnDamageMod adds to a hit. NONE only plays the proc effect; BURN sets the target on
/// fire.
/// </summary>
public enum OnDamageModTypes
{
	NONE,
	BURN
}
