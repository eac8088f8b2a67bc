/// <summary>
/// Party modifiers that come in as expedition time passes; names match TimeMods.json.
/// </summary>
public enum TimePartyModEnum
{
    HEAVY_EYES,
    CLAIRVOYANCE,
    HARROWING_EXPERIENCE
}
