/// <summary>
/// Holds tooltip strings for a skill; range and area default to 1, and cast time to Instant.
/// </summary>
public class SkillToolTipInfo
{
    public string name;
    public bool minimalDetails = false;
    public string range = "1";
    public string aoeDetails = "1";
    public string castTimeInfo = "Instant";
    public string hexPreviewAnim = "Center";
}
