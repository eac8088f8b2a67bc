/// <summary>
/// Two element kinds: FIRE is 0 and WATER is 1.
/// </summary>
public enum ElementType
{
	FIRE,
	WATER
}
