/// <summary>
/// Pairs a requirement type with a data string that is empty by default.
/// </summary>
public class ScriptedEventRequirement
{
    public ScriptedEventRequirementType Type;
    public string Data = string.Empty;
}
