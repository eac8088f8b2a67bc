/// <summary>
/// How a status text above a character is styled.
/// </summary>
public enum StatusEffectType
{
	NORMAL,
	POSITIVE,
	NEGATIVE,
	CRIT,
	DMG_TXT
}
