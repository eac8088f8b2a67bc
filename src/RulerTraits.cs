/*
 * Defines the data types for rulers' opinions and traits. OpinionModifier wraps an
 * OpinionModifierData and ages it: it applies a yearly change within the data's bounds and reports
 * expiry. RulerTraits describes a trait, the traits it conflicts with and its AttributeMods. An
 * AttributeMod adds a value to one ruler attribute. It counts as still valid only while it has a
 * From modifier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TraitMod
{
    public RulerTraitsEnum Trait;
    public int Value;
}

public class OpinionModifier
{
    private int DaysPassed;
    public int CurrentDay;
    public float CurrentValue;
    public float YearlyChange;
    public List<AttributeMod> AttributeMods = new List<AttributeMod>();
    /// <summary>
    /// A value of -1 means the modifier never expires.
    /// </summary>
    public int LastDay = -1;
    public OpinionModifier(OpinionModifierData data)
    {
        Data = data;

        if (Data != null)
        {
            YearlyChange = Data.YearlyChange;
            CurrentValue = data.Value;
            CurrentDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;

            if (Data.Duration != -1)
            {
                // Duration is counted in years and converted to days. A 2-year duration starting
                // on day D ends on day D + 2 * DAYS_IN_YEAR.
                LastDay = CurrentDay + Data.Duration * WorldInfo.DAYS_IN_YEAR;
            }
        }
    }

    public OpinionModifierData Data
    {
        get; protected set;
    }

    /// <summary>
    /// Returns true once the modifier has expired. Days since the previous call are accumulated,
    /// but at most one yearly step is applied per call. If two years pass between calls, one step
    /// applies now and the leftover year waits in DaysPassed for the next call. The step comes from
    /// Data.YearlyChange, not from the YearlyChange field.
    /// </summary>
    public bool UpdateLogic()
    {
        //deal with years passing updates
        var lastday = CurrentDay;
        CurrentDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        DaysPassed += CurrentDay - lastday;

        if (DaysPassed >= WorldInfo.DAYS_IN_YEAR)
        {
            DaysPassed -= WorldInfo.DAYS_IN_YEAR;
            this.CurrentValue += Data.YearlyChange;
            this.CurrentValue = Mathf.Min(Mathf.Max(Data.ValueMin, CurrentValue), Data.ValueMax);
        }

        if (LastDay != -1 && CurrentDay >= LastDay)
        {
            return true;
        }

        return false;
    }
}

public class OpinionModifierData
{
    public string Name;
    public OpinionModifierEnum Type;
    public string Description;
    public int Value;
    public int YearlyChange;
    public List<TraitMod> TraitMods = new List<TraitMod>();
    /// <summary>
    /// The defaults are -1 for no expiry and ±9999 as clamp bounds.
    /// </summary>
    public int Duration = -1;
    public int ValueMax = 9999;
    public int ValueMin = -9999;
    public string[] TraitsToAdjust = new string[0];
    public string[] AttributesToAdjust = new string[0];
}

public class RulerTraits
{
    public RulerTraitsEnum Type;
    public RulerTraitCategory CategoryEnum;
    public string Name;
    public string Category;
    public string Description;
    public string[] AttributeEffect;
    public string[] ConflictingTraits;
    public int OpinionFromVassal;
    public int OpinionFromLiege;
    public int CivilianOpinion;
    public int GeneralOpinion;
    public int OpinionTowardsVassals;
    public int OpinionTowardsLiege;
    public List<RulerTraitsEnum> ConflictingTraitEnums = new List<RulerTraitsEnum>();
    public List<AttributeMod> AttributeMods = new List<AttributeMod>();
}

public class AttributeMod
{
    public float Value;
    public OpinionModifier From;
    public RulerAttribute Type = RulerAttribute.Total;

    public AttributeMod() { }

    /// <summary>
    /// RulerPerson's monthly pass removes any mod for which this returns false, which happens
    /// whenever From is null.
    /// </summary>
    public bool CheckIfStillValid()
    {
        // if we are tied to an opinion modifier make sure it still exists, or destory
        if (From == null)
        {
            return false;
        }

        return true;
    }
}
