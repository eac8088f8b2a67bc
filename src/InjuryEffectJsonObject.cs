/// <summary>
/// One entry of Systems/injuryEffects.json. Type names an InjuryEffectEnum value (TypeEnum is filled
/// from it on load); Amount is a fraction or a flat number depending on the type, Attribute names
/// the stat it changes, and the secondary and tertiary amounts are the round step and the cap of
/// the effects that grow over rounds of combat.
/// </summary>
public class InjuryEffectJsonObject
{
	public string ID;
	public string Type;
	public InjuryEffectEnum TypeEnum;
	public float Amount;
	public string Attribute;
	public float SecondaryAmount;
	public float TertiaryAmount;
}
