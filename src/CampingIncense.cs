/*
 * Holds one incense option: name, time cost, two effect enums and an unlock flag, with effect
 * descriptions returned as the raw enum names.
 */
using I2.Loc;

public class CampingIncense
{
	public string Name;
	public int TimeCost;
	public IncenseEffectEnum PrimaryEffect;
	public IncenseEffectEnum SecondaryEffect;
	public bool Unlocked = true;

	public string GetPrimaryEffectDescription()
	{
		return PrimaryEffect.ToString();
	}

	public string GetSecondaryEffectDescription()
	{
		return SecondaryEffect.ToString();
	}
}
