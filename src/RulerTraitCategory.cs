/// <summary>
/// Lists four categories for ruler traits; Personality is the default (zero) value.
/// </summary>
public enum RulerTraitCategory
{
    Personality,
    Abilities,
    Health,
    Other
}
