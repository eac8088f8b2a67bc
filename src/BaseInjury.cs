/// <summary>
/// Base of the named injury types (InjuryBrokenLeg). Injuries themselves run as
/// BodyPartInjuryTier from the injury tables.
/// </summary>
public class BaseInjury
{
}
