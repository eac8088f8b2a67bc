/// <summary>
/// How keen a worker is to improve a skill; COUNT is the number of levels.
/// </summary>
public enum SkillAmbition
{
    None,
    Low,
    High,
    Gifted,
    COUNT
}
