using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An injury a character carries: one tier at one body location, built from its json entry, with
/// the days left until it heals.
/// </summary>
public class BodyPartInjuryTier
{
	public string Name { get; private set; }
	public string InjuryLabel { get; private set; }
	public string Description { get; private set; }
	public int InjuryTier { get; private set; }
	public BodyPartLocationEnum TypeEnum { get; private set; }
	public InjuryLocationCategory InjuryCategory { get; private set; }
	/// <summary>
	/// Ids of the injury effects (InjuriesManager.InjuryEffectsDictionary keys).
	/// </summary>
	public List<string> InjuryEffects { get; private set; }
	/// <summary>
	/// Where the injury goes when it worsens; TOTAL when it names none.
	/// </summary>
	public BodyPartLocationEnum NextInjuryEnum { get; private set; }
	public InjuryStatus Status { get; private set; }
	public int DaysToHeal { get; private set; }

	public BodyPartInjuryTier(BodyPartInjuryTierJsonObject data)
	{
		Name = data.Name;
		InjuryLabel = data.InjuryLabel;
		Description = data.Description;
		InjuryTier = data.InjuryTier;
		TypeEnum = data.TypeEnum;
		InjuryCategory = data.CategoryEnum;
		InjuryEffects = new List<string>(data.InjuryEffects);
		NextInjuryEnum = string.IsNullOrEmpty(data.NextInjury) ? BodyPartLocationEnum.TOTAL : Utility.GetEnumFromString<BodyPartLocationEnum>(data.NextInjury);
		Status = InjuryStatus.ACTIVE;
		DaysToHeal = data.DaysToHeal;
	}

	public void BeginTreatment()
	{
		if (Status == InjuryStatus.ACTIVE)
		{
			Status = InjuryStatus.IS_BEING_TREATED;
		}
	}

	/// <summary>
	/// A day passes: one day of healing plus the extra treatment days. At 0 days left the injury
	/// has healed.
	/// </summary>
	public void AdvanceDay(int extraHealingDays)
	{
		DaysToHeal = Mathf.Max(0, DaysToHeal - 1 - extraHealingDays);
		if (DaysToHeal == 0)
		{
			Status = InjuryStatus.FINISHED_HEALING;
		}
	}

	/// <summary>
	/// Location and tier come first: BaseClass.LoadData reads them to find the json entry, then
	/// calls LoadData for the rest.
	/// </summary>
	public void SaveData(ES2Writer writer)
	{
		writer.Write(TypeEnum);
		writer.Write(InjuryTier);
		writer.Write(Status);
		writer.Write(DaysToHeal);
	}

	public void LoadData(ES2Reader reader)
	{
		Status = reader.Read<InjuryStatus>();
		DaysToHeal = reader.Read<int>();
	}
}
