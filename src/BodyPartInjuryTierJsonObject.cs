using System.Collections.Generic;

/// <summary>
/// One entry of Systems/injuries.json: one tier of injury at a body location. Name and Category are
/// read from the file; TypeEnum and CategoryEnum are filled from them on load. InjuryEffects holds
/// ids of Systems/injuryEffects.json entries, and NextInjury names the location whose tier 0 follows
/// when this injury worsens (empty for none).
/// </summary>
public class BodyPartInjuryTierJsonObject
{
	public string Name;
	public string Category;
	public string InjuryLabel;
	public string Description;
	public int InjuryTier;
	public int DaysToHeal;
	public string NextInjury;
	public List<string> InjuryEffects = new List<string>();

	public BodyPartLocationEnum TypeEnum;
	public InjuryLocationCategory CategoryEnum;

	public BodyPartInjuryTierJsonObject()
	{
	}

	public BodyPartInjuryTierJsonObject(BodyPartInjuryTierJsonObject other)
	{
		Name = other.Name;
		Category = other.Category;
		InjuryLabel = other.InjuryLabel;
		Description = other.Description;
		InjuryTier = other.InjuryTier;
		DaysToHeal = other.DaysToHeal;
		NextInjury = other.NextInjury;
		InjuryEffects = new List<string>(other.InjuryEffects);
		TypeEnum = other.TypeEnum;
		CategoryEnum = other.CategoryEnum;
	}
}
