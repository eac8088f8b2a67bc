/// <summary>
/// The tuning values the realm simulation reads: city resources and their opinion bands, armies,
/// raids, revolts, plots and their punishments, bounties on the guild, war cooldowns and warscore,
/// religion spread and council task lengths. Lengths in years count 120 days, in months 30.
/// Two-element arrays are [min, max] ranges.
/// </summary>
public class RealmSimVarData
{
    #region City resources
    /// <summary>
    /// Each resource block follows one pattern: the city caps double from small to medium to large
    /// (here 1000, 2000, 4000), and the low, medium and high values all sit below the small-city
    /// cap.
    /// </summary>
    public string FoodResourceName = "Food";
    /// <summary>
    /// In each of the four resource blocks the starting amount equals the medium value: food 500,
    /// wood 400, stone 300, iron 200.
    /// </summary>
    public float FoodResourceStartingAmount = 500f;
    public float FoodResourceSmallCityMax = 1000f;
    public float FoodResourceMediumCityMax = 2000f;
    public float FoodResourceLargeCityMax = 4000f;
    public float FoodResourceLowValue = 200f;
    public float FoodResourceMediumValue = 500f;
    public float FoodResourceHighValue = 800f;

    public string WoodResourceName = "Wood";
    public float WoodResourceStartingAmount = 400f;
    public float WoodResourceSmallCityMax = 800f;
    public float WoodResourceMediumCityMax = 1600f;
    public float WoodResourceLargeCityMax = 3200f;
    public float WoodResourceLowValue = 150f;
    public float WoodResourceMediumValue = 400f;
    public float WoodResourceHighValue = 650f;

    public string StoneResourceName = "Stone";
    public float StoneResourceStartingAmount = 300f;
    public float StoneResourceSmallCityMax = 600f;
    public float StoneResourceMediumCityMax = 1200f;
    public float StoneResourceLargeCityMax = 2400f;
    public float StoneResourceLowValue = 100f;
    public float StoneResourceMediumValue = 300f;
    public float StoneResourceHighValue = 500f;

    public string IronResourceName = "Iron";
    public float IronResourceStartingAmount = 200f;
    public float IronResourceSmallCityMax = 400f;
    public float IronResourceMediumCityMax = 800f;
    public float IronResourceLargeCityMax = 1600f;
    public float IronResourceLowValue = 75f;
    public float IronResourceMediumValue = 200f;
    public float IronResourceHighValue = 350f;

    /// <summary>
    /// Wealth has one cap instead of one per city size, and its starting amount is a range.
    /// </summary>
    public string WealthResourceName = "Wealth";
    public float WealthResourceMax = 20000f;
    /// <summary>
    /// As a range, a city starts with 3000 to 8000 wealth, well under the 20000 cap.
    /// </summary>
    public int[] WealthResourceStartingAmount = new int[] { 3000, 8000 };
    public float WealthDesiredMinPercent = 0.25f;
    #endregion

    #region Armies, raids and revolts
    /// <summary>
    /// These caps double by city size, as the resource caps do: 1000, 2000, 4000.
    /// </summary>
    public float MilitaryResourceSmallCityMax = 1000f;
    public float MilitaryResourceMediumCityMax = 2000f;
    public float MilitaryResourceLargeCityMax = 4000f;
    public float ResourceLostFromRaid = 100f;
    public float WealthLostFromRaid = 250f;
    /// <summary>
    /// At 30 days a month, this is two months.
    /// </summary>
    public int DaysToLastToPutDownRevolt = 60;
    #endregion

    #region Plots and punishments
    /// <summary>
    /// The kidnap fee is twice the steal fee.
    /// </summary>
    public int FeeFromFailedPlotToSteal = 500;
    public int FeeFromFailedPlotToKidnap = 1000;
    /// <summary>
    /// For each plot the opinion values fall from no punishment to banishment to imprisonment; for
    /// stealing that is 50, 0, -30.
    /// </summary>
    public int PlotToStealNoPunishmentOpinion = 50;
    public int PlotToStealBanishmentOpinion = 0;
    public int PlotToStealImprisonmentOpinion = -30;
    public int PlotToKidnapBanishmentOpinion = 25;
    public int PlotToKidnapImprisonmentOpinion = -10;
    public int PlotToMurderBanishmentOpinion = 50;
    public int PlotToMurderImprisonmentOpinion = 0;
    #endregion

    #region Bounties on the guild
    /// <summary>
    /// The amount ranges join end to end: each tier's max is the next tier's min (150, 400, 1000).
    /// </summary>
    public int[] BountyLight = new int[] { 50, 150 };
    /// <summary>
    /// Bribe multipliers rise by one per tier, from 2 for light to 5 for severe.
    /// </summary>
    public int BountyLightBribeMultiplier = 2;
    /// <summary>
    /// Only the light tier counts its length in months: 2 to 4 months is 60 to 120 days.
    /// </summary>
    public int[] BountyLightMonthsLength = new int[] { 2, 4 };
    public int[] BountyMedium = new int[] { 150, 400 };
    public int BountyMediumBribeMultiplier = 3;
    /// <summary>
    /// 1 to 3 years is 120 to 360 days; the high tier then runs 360 to 720 days and the severe tier
    /// 720 to 1200.
    /// </summary>
    public int[] BountyMediumYearsLength = new int[] { 1, 3 };
    public int[] BountyHigh = new int[] { 400, 1000 };
    public int BountyHighBribeMultiplier = 4;
    public int[] BountyHighYearsLength = new int[] { 3, 6 };
    public int[] BountySevere = new int[] { 1000, 3000 };
    public int BountySevereBribeMultiplier = 5;
    public int[] BountySevereYearsLength = new int[] { 6, 10 };
    #endregion

    #region Wars
    /// <summary>
    /// Foreign war takes a positive opinion of the target (10), domestic war a negative one (-25).
    /// </summary>
    public float OpinionOfTargetForForeignWar = 10f;
    public float OpinionOfTargetForDomesticWar = -25f;
    /// <summary>
    /// At 120 days a year these cooldowns are 240 days (personal), 600 (king against king and
    /// religious) and 360 (economic).
    /// </summary>
    public int PersonalWarCooldownInYears = 2;
    public int KingVsKingWarCooldownInYears = 5;
    public int EconomicWarCooldownInYears = 3;
    public int ReligiousWarCooldownInYears = 5;
    /// <summary>
    /// Three battles at 10 each add up to 30, the worth of ClaimedAreaScoreTotalWorth.
    /// </summary>
    public int WarScoreChangeFromBattle = 10;
    public int ClaimedAreaScoreTotalWorth = 30;
    #endregion

    #region Religion
    /// <summary>
    /// Share of support lost per day to a forced faith, by ReligiousDevotionStatus (Apostate,
    /// Fanatic, Pious, Regular).
    /// </summary>
    public float[] ReligionChangeOverTimeThroughForce = new float[] { 0.02f, 0.002f, 0.005f, 0.01f };
    /// <summary>
    /// Half support is left just after a conversion.
    /// </summary>
    public float ReligionSupportAfterConversion = 0.5f;
    #endregion

    #region Guild
    /// <summary>
    /// 30 days is one month; removing a trait takes twice as long, 60 days.
    /// </summary>
    public int DefaultDaysToTeachTraits = 30;
    public int DefaultDaysToRemoveTraits = 60;
    public int DefaultRecruitsPerCity = 3;
    #endregion
}
