/// <summary>
/// One pending trait lesson; the trait itself is chosen from the category when LastDay arrives.
/// </summary>
public class CharacterLearningTraitObject
{
	public BaseClass Character;

	public CharacterTraitCategory Trait;

	public int StartDay;

	public int LastDay;
}
