/// <summary>
/// Two evasion outcomes: BLOCK is 0 and DODGE is 1.
/// </summary>
public enum EvasionType
{
	BLOCK,
	DODGE
}
