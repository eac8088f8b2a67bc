/// <summary>
/// Kind of taunt held in TauntedData. NONE (the default) is no taunt; ANY and
/// TAKE_ATTACK_FROM_TARGET count as taunted.
/// </summary>
public enum TauntType
{
	NONE,
	ANY,
	TAKE_ATTACK_FROM_TARGET
}
