/// <summary>
/// Six trait groups, numbered 0 (Personality) to 5 (Gifted) in order.
/// </summary>
public enum CharacterTraitCategory
{
	Personality,
	Resistant,
	Development,
	Phobia,
	Defect,
	Gifted
}
