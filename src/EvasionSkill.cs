/// <summary>
/// Two evasion skills: Block is 0 and Dodge is 1.
/// </summary>
public enum EvasionSkill
{
	Block,
	Dodge
}
