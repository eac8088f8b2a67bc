/// <summary>
/// Two popup modes: choosing a trait category, or removing a trait.
/// </summary>
public enum CharacterInfoPopStyle
{
	SelectTraitCategory,
	RemoveTrait
}
