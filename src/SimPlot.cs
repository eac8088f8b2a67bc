/*
 * Runs one covert plot by one ruling house against another, from start to resolution. The
 * constructor sets the timeline, raises three AiLogicFrozen flags on both houses and starts the
 * instigator's cooldown for that category. RunLogic is polled over time. It cancels the plot if
 * either house has lost its faction; once the end day has passed it either starts a rebellion or
 * rolls for success and exposure. FinishPlot then moves wealth, may kill the target ruler and
 * writes opinion modifiers into the shared reputation registry. Every ending path clears the flags
 * and removes the plot from DynamicDataManager's active list.
 */
using System;
using System.Collections.Generic;

public class SimPlot
{
    /// <summary>
    /// The category definition taken from DynamicDataManager; every plot of the same category
    /// shares this one object.
    /// </summary>
    public SimPlotData Data;
    public SimRulingHouse Instigator { get; private set; }
    public SimRulingHouse Target { get; private set; }

    public SimPlotOutcome Outcome;

    /// <summary>
    /// Day counts since the start of time. The plot resolves on the first RunLogic call where the
    /// current day is strictly past EndDay.
    /// </summary>
    public int StartDay;
    public int EndDay;

    public SimPlot(SimRulingHouse instigator, SimRulingHouse target, SimPlotCategory type)
    {
        this.Instigator = instigator;
        this.Target = target;

        this.Data = DynamicDataManager.Instance.SimPlots[type];

        this.StartDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        // UnityEngine's integer Range excludes its upper bound, so a plot lasts 60 to 109 days; a
        // plot started on day 1000 ends between day 1060 and day 1109.
        this.EndDay = this.StartDay + UnityEngine.Random.Range(60, 110);

        // Both houses stay flagged for the whole plot; ResetHouseVariables clears the same three
        // flags on every ending path.
        this.Instigator.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotBecomeInvolvedInWar] = true;
        this.Instigator.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotLoseLand] = true;
        this.Instigator.AiLogicFrozen[AiLogicFrozenEnum.RulerCannotDie] = true;

        target.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotBecomeInvolvedInWar] = true;
        target.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotLoseLand] = true;
        target.AiLogicFrozen[AiLogicFrozenEnum.RulerCannotDie] = true;

        switch (type)
        {
            case SimPlotCategory.STEAL:
                // The cooldown counts whole years from the start day; PersonalYearCooldown 2 sets
                // the next allowed day to StartDay + 2 * DAYS_IN_YEAR. Categories without a case
                // here get no personal cooldown.
                this.Instigator.DayNextPlotToStealAllowed = this.StartDay + (Data.PersonalYearCooldown * WorldInfo.DAYS_IN_YEAR);
                break;
            case SimPlotCategory.KIDNAP:
                this.Instigator.DayNextPlotToKidnapAllowed = this.StartDay + (Data.PersonalYearCooldown * WorldInfo.DAYS_IN_YEAR);
                break;
            case SimPlotCategory.MURDER:
                this.Instigator.DayNextPlotToMurderAllowed = this.StartDay + (Data.PersonalYearCooldown * WorldInfo.DAYS_IN_YEAR);
                break;
            case SimPlotCategory.REBELLION_TO_DEPOSE:
                this.Instigator.DayNextPlotToRebel = this.StartDay + (Data.PersonalYearCooldown * WorldInfo.DAYS_IN_YEAR);
                break;
        }
    }

    private void ResetHouseVariables()
    {
        this.Instigator.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotBecomeInvolvedInWar] = false;
        this.Instigator.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotLoseLand] = false;
        this.Instigator.AiLogicFrozen[AiLogicFrozenEnum.RulerCannotDie] = false;

        this.Target.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotBecomeInvolvedInWar] = false;
        this.Target.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotLoseLand] = false;
        this.Target.AiLogicFrozen[AiLogicFrozenEnum.RulerCannotDie] = false;
    }

    // If returns true, then clean up this instance.
    public bool RunLogic()
    {
        // If either house has no faction, the plot ends with no outcome. The flags are cleared and
        // the plot leaves its category's active list, but no wealth or opinion changes.
        if (this.Instigator.Faction == null || this.Target.Faction == null)
        {
            ResetHouseVariables();

            DynamicDataManager.Instance.ActivePlots[Data.Category].Remove(this);
            return true;
        }

        if (WorldInfo.Instance.CurrentDaySinceStartOfTime > this.EndDay)
        {
            ResetHouseVariables();

            // Rebellion plots skip the success roll and always hand off to the instigator's
            // faction.
            if (this.Data.Category == SimPlotCategory.REBELLION_TO_DEPOSE)
            {
                this.Instigator.Faction.BeginRebellion(this.Instigator);
                DynamicDataManager.Instance.ActivePlots[Data.Category].Remove(this);
                return true;
            }
            else
            {
                // Evaluated left to right as ((plotter scheming × plotter factor) ÷ target
                // scheming) × multiplier; for example, 10 × 5 ÷ 25 × 2 gives 4.
                float successChance = this.Instigator.PersonInCharge.Stats.Scheming * this.Data.SuccessChancePlotterSchemingValue / this.Target.PersonInCharge.Stats.Scheming * this.Data.SuccessChanceSchemingValueMultiplier;

                for (int i = 0; i < this.Data.TraitsThatAddToSuccessChance.Count; i++)
                {
                    // Each listed trait the target's ruler has adds 15 points.
                    if (this.Target.PersonInCharge.Stats.Traits.ContainsKey(Data.TraitsThatAddToSuccessChance[i]))
                    {
                        successChance += 15;
                    }
                }

                bool isExposed = false;
                for (int i = 0; i < this.Data.TraitsThatSubtractSuccessChance.Count; i++)
                {
                    // Each listed trait the target's ruler has takes off 15 points and also makes
                    // the plot open to exposure.
                    if (this.Target.PersonInCharge.Stats.Traits.ContainsKey(Data.TraitsThatSubtractSuccessChance[i]))
                    {
                        successChance -= 15;
                        isExposed = true;
                    }
                }

                // A target ruler whose scheming exceeds the category's required scheming by more
                // than 10 also makes the plot open to exposure.
                if (!isExposed && this.Target.PersonInCharge.Stats.Scheming > this.Data.RequiredSchemingValue + 10)
                {
                    isExposed = true;
                }

                // Range(0, 100) rolls 0–99 and success needs roll ≤ chance. A chance of 4 succeeds
                // on 5 of 100 rolls, and any chance of 99 or more always succeeds. A plot open to
                // exposure is actually exposed on 21 of 100 rolls.
                this.FinishPlot(UnityEngine.Random.Range(0, 100) <= successChance, isExposed && UnityEngine.Random.Range(0, 100) <= 20);
                // FinishPlot has already removed the plot from the active list before this return.
                return true;
            }
        }

        return false;
    }

    private void FinishPlot(bool success, bool plotWasExposed)
    {
        // Witnesses start as every house in the instigator's faction. Then the rulers of the
        // cities GetNearbyCities returns around each seat are added, skipping duplicates. Only the
        // instigator is removed, so the target can stay in the list and get both its own modifier
        // and the witness one.
        List<SimRulingHouse> witnesses = new List<SimRulingHouse>(Instigator.Faction.AllHouses);
        foreach (var city in Instigator.Seat.GetNearbyCities(1200, false))
        {
            if (!witnesses.Contains(city.City.Ruler))
                witnesses.Add(city.City.Ruler);
        }
        foreach (var city in Target.Seat.GetNearbyCities(1200, true))
        {
            if (!witnesses.Contains(city.City.Ruler))
                witnesses.Add(city.City.Ruler);
        }
        witnesses.Remove(Instigator);

        if (success)
        {
            // Wealth changes on both outcomes, using the success or the failure amounts from Data.
            this.Instigator.Seat.Wealth.AddResource(Data.WealthPlotterChangeOnSuccess);
            this.Target.Seat.Wealth.RemoveResource(Data.WealthTargetChangeOnSuccess);
            // RunLogic calls ResetHouseVariables before this, so the target's RulerCannotDie flag
            // is already cleared when the kill happens.
            if (Data.Category == SimPlotCategory.MURDER)
                Target.PersonInCharge.KillCharacter(CauseOfDeath.ASSASSIN);

            if (plotWasExposed)
            {
                // Exposure against one's own liege adds the faction's punishment on top of the
                // opinion changes.
                if (this.Target == Instigator.Faction.Liege)
                {
                    Instigator.Faction.PunishVassalFromPlot(Instigator, this.Data);
                }

                // Add the repercussions, minor things not including rebellion
                switch (Data.Category)
                {
                    case SimPlotCategory.STEAL:
                        // Each AddOpinionMod(enum) call replaces any existing modifier of the same
                        // type, so repeat offences refresh a modifier rather than stacking it.
                        SimHouseDataManager.Instance.HouseRep[Target.UNIQUE_ID][Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.StoleFromMe);
                        foreach (SimRulingHouse house in witnesses)
                            SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][this.Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.KnownThief);
                        break;
                    case SimPlotCategory.MURDER:
                        SimHouseDataManager.Instance.HouseRep[Target.UNIQUE_ID][Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.MurderedMyKin);
                        foreach (SimRulingHouse house in witnesses)
                            SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][this.Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.KnownMurderer);
                        break;
                    case SimPlotCategory.KIDNAP:
                        SimHouseDataManager.Instance.HouseRep[Target.UNIQUE_ID][Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.KidnappedMyKin);
                        foreach (SimRulingHouse house in witnesses)
                            SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][this.Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.KnownKidnapper);
                        break;
                }
            }
        }
        else
        {
            this.Instigator.Seat.Wealth.AddResource(Data.WealthPlotterChangeOnFailure);
            this.Target.Seat.Wealth.RemoveResource(Data.WealthTargetChangeOnFailure);

            if (plotWasExposed)
            {
                // Failed plots only change opinions when exposed; an unexposed failure costs only
                // the wealth changes.
                switch (Data.Category)
                {
                    case SimPlotCategory.STEAL:
                        SimHouseDataManager.Instance.HouseRep[Target.UNIQUE_ID][Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.AttemptedToStealFromMe);
                        foreach (SimRulingHouse house in witnesses)
                            SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][this.Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.AttemptedThief);
                        break;
                    case SimPlotCategory.MURDER:
                        SimHouseDataManager.Instance.HouseRep[Target.UNIQUE_ID][Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.AttemptedToMurderMe);
                        foreach (SimRulingHouse house in witnesses)
                            SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][this.Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.AttemptedMurderer);
                        break;
                    case SimPlotCategory.KIDNAP:
                        SimHouseDataManager.Instance.HouseRep[Target.UNIQUE_ID][Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.AttemptedToKidnapMyKin);
                        foreach (SimRulingHouse house in witnesses)
                            SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][this.Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.AttemptedKidnapper);
                        break;
                }
            }
        }

        // Removes this instance by reference from its category's list in DynamicDataManager.
        DynamicDataManager.Instance.ActivePlots[Data.Category].Remove(this);
    }
}
