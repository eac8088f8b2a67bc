/// <summary>
/// Follows the order of DamageType, so the two convert member for member (see Resist).
/// </summary>
public enum ResistType
{
	HOLY,
	DARK,
	LIGHTNING,
	FIRE,
	FROST,
	EARTH,
	FORCE,
	SLASHING,
	PIERCING,
	CRUSHING,
	BLEED,
	POISON,
	STUN,
	CHARM,
	SLEEP,
	FREEZE,
	BURN,
	SILENCE,
	BLIND,
	FEAR,
	RESTRAIN,
	TAUNT,
	SPIRIT,
	NECROTIC,
	FLANKED,
	SLOW,
	DECAY,
	OVERSHIELD,
	NONE,
	TOTAL
}
