/// <summary>
/// One pending removal of a particular trait, running from StartDay to LastDay.
/// </summary>
public class CharacterRemovingTraitObject
{
	public BaseClass Character;

	public CharacterTrait Trait;

	public int StartDay;

	public int LastDay;
}
