/// <summary>
/// Why a house takes a seat: at world set-up (None), in a revolt, or after a successful revolt.
/// </summary>
public enum ReasonForNewHouse
{
    None,
    Revolt,
    RevoltSuccess
}
