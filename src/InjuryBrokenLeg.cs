/// <summary>
/// Declares a BaseInjury subtype that adds no members of its own.
/// </summary>
public class InjuryBrokenLeg : BaseInjury
{
}
