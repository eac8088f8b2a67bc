/*
 * Holds the tuning values for one plot category. Each instance is built from its JSON object by
 * copying numbers and arrays and by turning name strings into enum values through
 * Utility.GetEnumFromString. SimPlot reads it for the cooldown, success odds, exposure and wealth
 * changes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;


public class SimPlotData
{
    public int RequiredTargetOpinion;
    /// <summary>
    /// SimPlot treats a target ruler with scheming above this value plus 10 as able to expose the
    /// plot.
    /// </summary>
    public int RequiredSchemingValue;
    public int NumAllowedAtOnce;
    public int GlobalYearCooldown;
    /// <summary>
    /// Counted in years; SimPlot multiplies it by DAYS_IN_YEAR to set the instigator's next allowed
    /// day.
    /// </summary>
    public int PersonalYearCooldown;

    /// <summary>
    /// Both feed SimPlot's success formula: plotter scheming times this value, divided by the
    /// target's scheming, times the multiplier.
    /// </summary>
    public int SuccessChancePlotterSchemingValue;
    public int SuccessChanceSchemingValueMultiplier;

    /// <summary>
    /// Arrays are assigned, not cloned, so they share storage with the JSON object.
    /// </summary>
    public string[] QuestNodes;
    public string[] QuestsFromSuccess;
    public string[] QuestsFromFailure;

    /// <summary>
    /// Added to the plotter's seat wealth and removed from the target's, with separate amounts for
    /// success and failure.
    /// </summary>
    public int WealthPlotterChangeOnSuccess;
    public int WealthPlotterChangeOnFailure;
    public int WealthTargetChangeOnSuccess;
    public int WealthTargetChangeOnFailure;

    public List<RulerTraitsEnum> DisqualifyingTraits = new List<RulerTraitsEnum>();
    public List<WealthCategory> RequiredWealthCategory = new List<WealthCategory>();

    /// <summary>
    /// Each match on the target ruler moves the success chance by 15 points; matches in the
    /// subtracting list also make the plot open to exposure.
    /// </summary>
    public List<RulerTraitsEnum> TraitsThatAddToSuccessChance = new List<RulerTraitsEnum>();
    public List<RulerTraitsEnum> TraitsThatSubtractSuccessChance = new List<RulerTraitsEnum>();

    public SimPlotCategory Category;

    public SimPlotData(SimPlotDataJsonObject jsonData)
    {
        this.RequiredTargetOpinion = jsonData.RequiredTargetOpinion;
        this.RequiredSchemingValue = jsonData.RequiredSchemingValue;
        this.NumAllowedAtOnce = jsonData.NumAllowedAtOnce;
        this.GlobalYearCooldown = jsonData.GlobalYearCooldown;
        this.PersonalYearCooldown = jsonData.PersonalYearCooldown;

        this.SuccessChancePlotterSchemingValue = jsonData.SuccessChancePlotterSchemingValue;
        this.SuccessChanceSchemingValueMultiplier = jsonData.SuccessChanceSchemingValueMultiplier;

        this.WealthPlotterChangeOnSuccess = jsonData.WealthPlotterChangeOnSuccess;
        this.WealthPlotterChangeOnFailure = jsonData.WealthPlotterChangeOnFailure;
        this.WealthTargetChangeOnSuccess = jsonData.WealthTargetChangeOnSuccess;
        this.WealthTargetChangeOnFailure = jsonData.WealthTargetChangeOnFailure;

        this.QuestNodes = jsonData.QuestNodes;
        this.QuestsFromSuccess = jsonData.QuestsFromSuccess;
        this.QuestsFromFailure = jsonData.QuestsFromFailure;

        this.Category = Utility.GetEnumFromString<SimPlotCategory>(jsonData.SimPlotCategory);

        // The DisqualifyingTraits and RequiredWealthCategory arrays are read without a null check,
        // so a JSON object missing either one throws NullReferenceException here. The two trait
        // lists below are optional and stay empty when absent.
        for (int i = 0; i < jsonData.DisqualifyingTraits.Length; i++)
        {
            this.DisqualifyingTraits.Add(Utility.GetEnumFromString<RulerTraitsEnum>(jsonData.DisqualifyingTraits[i]));
        }
        for (int i = 0; i < jsonData.RequiredWealthCategory.Length; i++)
        {
            this.RequiredWealthCategory.Add(Utility.GetEnumFromString<WealthCategory>(jsonData.RequiredWealthCategory[i]));
        }

        if (jsonData.TraitsThatAddToSuccessChance != null)
        {
            for (int i = 0; i < jsonData.TraitsThatAddToSuccessChance.Length; i++)
            {
                this.TraitsThatAddToSuccessChance.Add(Utility.GetEnumFromString<RulerTraitsEnum>(jsonData.TraitsThatAddToSuccessChance[i]));
            }
        }

        if (jsonData.TraitsThatSubtractSuccessChance != null)
        {
            for (int i = 0; i < jsonData.TraitsThatSubtractSuccessChance.Length; i++)
            {
                this.TraitsThatSubtractSuccessChance.Add(Utility.GetEnumFromString<RulerTraitsEnum>(jsonData.TraitsThatSubtractSuccessChance[i]));
            }
        }
    }
}
