/// <summary>
/// Combat action kinds; None comes last, so its value is 8.
/// </summary>
public enum AiCombatDesireType
{
	MeleeAttack,
	RangeAttack,
	SpellAttack,
	HealUnit,
	BuffUnit,
	SummonUnit,
	BuffSelf,
	DebuffUnit,
	None
}
