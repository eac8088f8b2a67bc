/// <summary>
/// The action an AI option would take.
/// </summary>
public class AbilityToConsider
{
    public AiCombatDesire CombatDesire;
}
