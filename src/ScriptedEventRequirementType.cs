/// <summary>
/// Kinds of requirement a scripted event can name in its "Type:Data" requirement list.
/// </summary>
public enum ScriptedEventRequirementType
{
    Trap,
    BlockedPath,
    Secrets,
    CharacterInjury
}
