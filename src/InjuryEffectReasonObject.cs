/// <summary>
/// An injury effect found on a character, and the injury that carries it.
/// </summary>
public class InjuryEffectReasonObject
{
	public InjuryEffectJsonObject InjuryEffect;
	public BodyPartInjuryTier Location;
}
