/// <summary>
/// Something an enemy wants to do this turn: a kind of action, the skill for it and how much it
/// wants it.
/// </summary>
public class AiCombatDesire
{
    public AiCombatDesireType Type;
    public BaseSkill Skill;
    public float Weight;
    /// <summary>
    /// The target must stand in the same row as the cell the skill is used from.
    /// </summary>
    public bool RequireHorizTarget = false;

    public AiCombatDesire(AiCombatDesireType type, BaseSkill skill, float weight = 1f)
    {
        Type = type;
        Skill = skill;
        Weight = weight;
    }
}
