/// <summary>
/// Skills of a guild hall worker; Count is the number of skills.
/// </summary>
public enum WorkerSkillsEnum
{
    Physician,
    Apothecary,
    Surgeon,
    Merchant,
    Trader,
    StableMaster,
    Count
}
