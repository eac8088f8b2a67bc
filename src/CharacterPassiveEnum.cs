/// <summary>
/// Two passive abilities: HealingSpores is 0 and Volatile is 1.
/// </summary>
public enum CharacterPassiveEnum
{
	HealingSpores,
	Volatile
}
