/*
 * Holds one month's guild finances and council suggestions, and drives the monthly report screen.
 * GuildMonthlyReportData is a plain record: its totals and profit come from its income and expense
 * fields, and SaveData and LoadData move every field through ES2 in one fixed order.
 * GenerateMonthlyReport fills GuildManager's current monthly data in place. It stamps the day and
 * gold and picks a status for the adviser and for each seated council member from priority rules.
 * It then turns each status into text by drawing a random suggestion whose cooldown has passed and
 * filling in house or city names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildMonthlyReportData
{
    public int Day;
    public int BaseIncome;
    public int MissionIncome;
    public int GoldLooted;
    public int GoldStolen;
    public int SoldItemsGold;
    public int MiscIncome;
    public int GoldSpentOnItems;
    public int InfirmaryCosts;
    public int TravelCosts;
    public int CouncilCosts;
    public int MiscExpenses;
    public int SalaryCosts;
    public int SalaryBonusCosts;
    /// <summary>
    /// Guild gold at the moment the report was generated; GenerateMonthlyReport copies it from
    /// GuildManager.Gold.
    /// </summary>
    public int TotalGold;
    public int TotalRenownEarned;
    public int GuildPointsEarned;

    /// <summary>
    /// No initializer, so it starts at the enum's default value; GenerateMonthlyReport always
    /// overwrites it, unlike the other three statuses.
    /// </summary>
    public GuildReportStatus AdviserSuggestionEnum;
    /// <summary>
    /// TOTAL marks "no suggestion". GenerateMonthlyReport leaves this unchanged when no
    /// Battlemaster is seated, so a fresh object keeps TOTAL and no Battlemaster text is drawn.
    /// Emissary and Spymaster follow the same rule.
    /// </summary>
    public GuildReportStatus BattlemasterSuggestionEnum = GuildReportStatus.TOTAL;
    public GuildReportStatus EmissarySuggestionEnum = GuildReportStatus.TOTAL;
    public GuildReportStatus SpymasterSuggestionEnum = GuildReportStatus.TOTAL;

    /// <summary>
    /// Final display text for each council member, with tokens such as [houseName] already
    /// replaced; empty until a suggestion is drawn.
    /// </summary>
    public string AdviserSuggestion = string.Empty;
    public string BattlemasterSuggestion = string.Empty;
    public string EmissarySuggestion = string.Empty;
    public string SpymasterSuggestion = string.Empty;

    public int QuestsCompleted;
    public int TotalAttemptedQuests;
    public int QuestsAborted;
    public int QuestsFailed;

    /// <summary>
    /// Sum of the six income fields; with BaseIncome 500, MissionIncome 300 and the rest 0 it gives
    /// 800.
    /// </summary>
    public int TotalGoldIncome
    {
        get
        {
            return BaseIncome + MissionIncome + GoldLooted + GoldStolen + SoldItemsGold + MiscIncome;
        }
    }

    /// <summary>
    /// Sum of the seven expense fields, including salary and signing-bonus costs.
    /// </summary>
    public int TotalGoldExpenses
    {
        get
        {
            return GoldSpentOnItems + InfirmaryCosts + TravelCosts + CouncilCosts + MiscExpenses + SalaryCosts + SalaryBonusCosts;
        }
    }

    /// <summary>
    /// Can be negative: income 800 against expenses 1000 gives -200, which the finances panel
    /// prints as is.
    /// </summary>
    public int Profit
    {
        get
        {
            return TotalGoldIncome - TotalGoldExpenses;
        }
    }

    /// <summary>
    /// Writes all 29 fields positionally, so LoadData must read the same types in the same order.
    /// Adding, removing or reordering a field here needs the matching change in LoadData, or every
    /// later read shifts.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(Day);
        writer.Write(BaseIncome);
        writer.Write(MissionIncome);
        writer.Write(GoldLooted);
        writer.Write(GoldStolen);
        writer.Write(SoldItemsGold);
        writer.Write(MiscIncome);
        writer.Write(GoldSpentOnItems);
        writer.Write(InfirmaryCosts);
        writer.Write(TravelCosts);
        writer.Write(CouncilCosts);
        writer.Write(MiscExpenses);
        writer.Write(SalaryCosts);
        writer.Write(SalaryBonusCosts);
        writer.Write(TotalGold);
        writer.Write(TotalRenownEarned);
        writer.Write(GuildPointsEarned);

        writer.Write(AdviserSuggestionEnum);
        writer.Write(BattlemasterSuggestionEnum);
        writer.Write(EmissarySuggestionEnum);
        writer.Write(SpymasterSuggestionEnum);
        writer.Write(AdviserSuggestion);
        writer.Write(BattlemasterSuggestion);
        writer.Write(EmissarySuggestion);
        writer.Write(SpymasterSuggestion);

        writer.Write(QuestsCompleted);
        writer.Write(TotalAttemptedQuests);
        writer.Write(QuestsAborted);
        writer.Write(QuestsFailed);
    }

    /// <summary>
    /// Mirror of SaveData: each Read&lt;T&gt; must match the type and position of the corresponding
    /// Write, the four enums included.
    /// </summary>
    public void LoadData(ES2Reader reader)
    {
        Day = reader.Read<int>();
        BaseIncome = reader.Read<int>();
        MissionIncome = reader.Read<int>();
        GoldLooted = reader.Read<int>();
        GoldStolen = reader.Read<int>();
        SoldItemsGold = reader.Read<int>();
        MiscIncome = reader.Read<int>();
        GoldSpentOnItems = reader.Read<int>();
        InfirmaryCosts = reader.Read<int>();
        TravelCosts = reader.Read<int>();
        CouncilCosts = reader.Read<int>();
        MiscExpenses = reader.Read<int>();
        SalaryCosts = reader.Read<int>();
        SalaryBonusCosts = reader.Read<int>();
        TotalGold = reader.Read<int>();
        TotalRenownEarned = reader.Read<int>();
        GuildPointsEarned = reader.Read<int>();

        AdviserSuggestionEnum = reader.Read<GuildReportStatus>();
        BattlemasterSuggestionEnum = reader.Read<GuildReportStatus>();
        EmissarySuggestionEnum = reader.Read<GuildReportStatus>();
        SpymasterSuggestionEnum = reader.Read<GuildReportStatus>();
        AdviserSuggestion = reader.Read<string>();
        BattlemasterSuggestion = reader.Read<string>();
        EmissarySuggestion = reader.Read<string>();
        SpymasterSuggestion = reader.Read<string>();

        QuestsCompleted = reader.Read<int>();
        TotalAttemptedQuests = reader.Read<int>();
        QuestsAborted = reader.Read<int>();
        QuestsFailed = reader.Read<int>();
    }
}

public class GuildMonthlyReport : MonoBehaviour
{
    /// <summary>
    /// Overview and Finances are sibling panels; after Awake or either button handler exactly one
    /// of them is active.
    /// </summary>
    public GuildMonthlyReportOverview Overview;
    public GuildMonthlyReportFinances Finances;
    public TextMeshProUGUI Info;
    public TextMeshProUGUI HeaderText;
    public Button OverviewButton;
    public Button FinancesButton;

    /// <summary>
    /// Clears Info and forces the Overview tab, so the screen opens with Finances hidden however
    /// the prefab was saved.
    /// </summary>
    public void Awake()
    {
        HeaderText.SetText(ScriptLocalization.tio_MonthlyReport);
        Info.SetText(string.Empty);
        OnOverviewPressed();
    }

    public void OnOverviewPressed()
    {
        Overview.gameObject.SetActive(true);
        Finances.gameObject.SetActive(false);
    }

    public void OnFinancesPressed()
    {
        Finances.gameObject.SetActive(true);
        Overview.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds a plain-text sheet for the seated Battlemaster and puts it in Info. With no
    /// Battlemaster it shows the localized none text instead. The labels here are literal English,
    /// unlike the header.
    /// </summary>
    public void ShowBattlemasterInfo()
    {
        GuildCouncilBattlemaster battlemaster = GuildManager.Instance.GuildCouncil.Battlemaster;
        if (battlemaster != null)
        {
            string str = "Battlemaster\nName : " + battlemaster.FirstLastName + "\n" + battlemaster.Description;
            // Age in years is the days since BirthDate divided by WorldInfo.DAYS_IN_YEAR, appended
            // straight after Description.
            str = str + ((WorldInfo.Instance.CurrentDaySinceStartOfTime - battlemaster.BirthDate) / WorldInfo.DAYS_IN_YEAR) + " Years Old\n";
            // MALE shows as Male; every other value shows as Female.
            str += (battlemaster.Sex == SexEnum.MALE ? "Male" : "Female");
            // XpRate is treated as a fraction: 0.15 prints as +15% XP Rate.
            str += "\n+" + battlemaster.XpRate * 100f + "% XP Rate\n";
            // Singular wording only for exactly 1; 0, and 2 and above, use the plural. The
            // recruits line below uses the same rule.
            if (battlemaster.ExtraTraitsToRevealFromRecruits == 1)
                str = str + battlemaster.ExtraTraitsToRevealFromRecruits + " hidden trait revealed from potential recruits\n";
            else
                str = str + battlemaster.ExtraTraitsToRevealFromRecruits + " hidden traits revealed from potential recruits\n";
            if (battlemaster.ExtraRecruitsInCities == 1)
            {
                str += "Up to " + battlemaster.ExtraRecruitsInCities + " additional recruit found in cities\n";
            }
            else
            {
                str += "Up to " + battlemaster.ExtraRecruitsInCities + " additional recruits found in cities\n";
            }
            str += "\nTraits To Teach Guild Members\n";
            // Lists the Development-category traits one per line, then one line per character
            // learning or removing a trait, giving the trait and the character's name.
            for (int index = 0; index < battlemaster.Traits[CharacterTraitCategory.Development].Count; ++index)
                str = str + battlemaster.Traits[CharacterTraitCategory.Development][index].ToString() + "\n";
            for (int index = 0; index < battlemaster.CharactersLearningTraits.Count; ++index)
            {
                str += "Learning " + battlemaster.CharactersLearningTraits[index].Trait.ToString() + " trait : " + battlemaster.CharactersLearningTraits[index].Character.CharacterInfo.FirstLastName + "\n";
            }
            for (int index = 0; index < battlemaster.CharactersRemovingTraits.Count; ++index)
            {
                str += "Removing " + battlemaster.CharactersRemovingTraits[index].Trait.ToString() + " trait : " + battlemaster.CharactersRemovingTraits[index].Character.CharacterInfo.FirstLastName + "\n";
            }
            Info.SetText(str);
        }
        else
            Info.SetText(ScriptLocalization.tio_BattleMasterNone);
    }

    /// <summary>
    /// Destroys this screen's GameObject, so showing the report again needs a new instance.
    /// </summary>
    public void CloseScreen()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Adds day, gold and suggestions to the object held in GuildManager.CurrentMonthlyData and
    /// returns that same instance. It also pushes NextDayAvailable forward on each suggestion it
    /// draws.
    /// </summary>
    public static GuildMonthlyReportData GenerateMonthlyReport()
    {
        // Name lists keyed by status, used later to fill text tokens. Every status below TOTAL
        // gets an empty list up front, so the Add calls below never hit a missing key.
        Dictionary<GuildReportStatus, List<string>> dictionary = new Dictionary<GuildReportStatus, List<string>> ();
        for (int index = 0; index < (int)GuildReportStatus.TOTAL; ++index)
            dictionary[(GuildReportStatus)index] = new List<string> ();
        int currentDaySinceStartOfTime = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        GuildManager instance = GuildManager.Instance;
        IList<BaseClass> roster = instance.GetRoster();
        GuildMonthlyReportData currentMonthlyData = GuildManager.Instance.CurrentMonthlyData;
        currentMonthlyData.Day = currentDaySinceStartOfTime;
        currentMonthlyData.TotalGold = instance.Gold;
        // avgProfit feeds only the last two adviser rules, which compare it with the gold received
        // this month.
        float avgProfit = instance.GetAverageProfits(5);
        // The first matching rule wins: low gold, then each empty seat in the order Battlemaster,
        // Emissary, Spymaster, then two or fewer active quests, loyalty, renown above 50, and
        // profit. Low loyalty needs at least 20% of the roster: with 10 members, 2 low-loyalty
        // units trigger it, and an empty roster triggers it whenever that rule is reached (0 >=
        // 0). Against an average of 1000, receiving 900 is below average and 1600 is above (over
        // 1500); 1000 to 1500 falls through to the general tip.
        if (instance.Gold < GuildManager.Instance.GoldSpentThisMonth)
            currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.LOW_GOLD;
        else if (instance.GuildCouncil.Battlemaster == null)
            currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.NEED_BATTLEMASTER;
        else if (instance.GuildCouncil.Emissary == null)
            currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.NEED_EMISSARY;
        else if (instance.GuildCouncil.Spymaster == null)
            currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.NEED_SPYMASTER;
        else if (instance.GetAllActiveQuests().Count <= 2)
            currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.FEW_QUESTS;
        else if (instance.GetUnitsLowOnLoyalty().Count >= roster.Count * 0.2f)
            currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.LOW_LOYALTY;
        else if (instance.CurrentRenown > 50)
            currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.UNSPENT_RENOWN;
        else if (instance.GoldReceivedThisMonth < avgProfit)
            currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.BELOW_AVG_PROFITS;
        else if (instance.GoldReceivedThisMonth > avgProfit * 1.5f)
            currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.ABOVE_AVG_PROFITS;
        else
            currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.ADVISER_GENERAL_TIP;
        // Battlemaster rules run only when a Battlemaster is seated; otherwise
        // BattlemasterSuggestionEnum is left as it was.
        if (instance.GuildCouncil.Battlemaster != null)
        {
            int offenseCount = 0;
            int tankCount = 0;
            int supportCount = 0;
            int injuredCount = 0;
            bool hasIdleUnit = false;
            // One pass over the roster counts archetypes and injured units and notes whether any
            // unit is idle; archetypes other than the three listed add to no count.
            foreach (BaseClass baseClass in instance.GetRoster())
            {
                switch (baseClass.Archetype)
                {
                    case ClassArchetype.OFFENSE:
                        ++offenseCount;
                        break;
                    case ClassArchetype.TANK:
                        ++tankCount;
                        break;
                    case ClassArchetype.SUPPORT:
                        ++supportCount;
                        break;
                }
                // The break makes injuredCount count units, not injuries: a unit with three
                // injured body parts adds 1.
                foreach (BodyPartInjuryTier injury in baseClass.GetInjuries(false))
                {
                    if (injury.InjuryTier > 0)
                    {
                        ++injuredCount;
                        break;
                    }
                }
                // Idle means more than 120 days since the unit's last mission; one such unit is
                // enough.
                if (currentDaySinceStartOfTime - baseClass.LastDayOfMission > 120)
                    hasIdleUnit = true;
            }
            // Priority order: a roster of 5 or fewer; then fewer than 3 supports, tanks or offense
            // units, in that order; then more than 5 injured units. Next comes a 25% chance to
            // suggest a mission when any quest is active, since Random.Range(0, 100) gives 0..99
            // and 75..99 pass. Then an idle unit, else the general tip.
            if (roster.Count <= 5)
                currentMonthlyData.BattlemasterSuggestionEnum = GuildReportStatus.LOW_UNITS;
            else if (supportCount < 3)
                currentMonthlyData.BattlemasterSuggestionEnum = GuildReportStatus.LOW_SUPPORTS;
            else if (tankCount < 3)
                currentMonthlyData.BattlemasterSuggestionEnum = GuildReportStatus.LOW_TANKS;
            else if (offenseCount < 3)
                currentMonthlyData.BattlemasterSuggestionEnum = GuildReportStatus.LOW_DPS;
            else if (injuredCount > 5)
                currentMonthlyData.BattlemasterSuggestionEnum = GuildReportStatus.INJURIES;
            else if (instance.GetAllActiveQuests().Count > 0 && UnityEngine.Random.Range(0, 100) >= 75)
                currentMonthlyData.BattlemasterSuggestionEnum = GuildReportStatus.SUGGEST_MISSION;
            else if (hasIdleUnit)
                currentMonthlyData.BattlemasterSuggestionEnum = GuildReportStatus.SUGGEST_UNIT_FOR_MISSION;
            else
                currentMonthlyData.BattlemasterSuggestionEnum = GuildReportStatus.BATTLEMASTER_GENERAL_TIP;
        }
        // Emissary rules count friendly cities and houses and find the ally neglected longest.
        // They also pick candidate houses to court and look for a war with allies on both sides.
        if (instance.GuildCouncil.Emissary != null)
        {
            int num1 = 0;
            int num2 = 0;
            SimRulingHouse simRulingHouse1 = null;
            CityDetails cityDetails1 = null;
            int num3 = currentDaySinceStartOfTime;
            foreach (CityDetails city in RealmSimManager.Instance.GetCities())
            {
                // Only statuses above NEUTRAL count as friendly; num1 feeds the combined
                // FEW_ALLIES total.
                if (city.CitizenReputationOfGuild.Status > RelationshipStatus.NEUTRAL)
                    ++num1;
                // num3 starts at today and only drops, so the city kept is the one with the
                // earliest DayOfLastAssistance among those helped more than 240 days ago; on a tie
                // the first stays. Today 1000: a city last helped on day 700 qualifies (1000 >
                // 940) and sets num3 to 700. A later one at day 500 replaces it, and one at day
                // 800 fails the 240-day test.
                if (num3 > city.CitizenReputationOfGuild.DayOfLastAssistance && currentDaySinceStartOfTime > city.CitizenReputationOfGuild.DayOfLastAssistance + 240)
                {
                    num3 = city.CitizenReputationOfGuild.DayOfLastAssistance;
                    cityDetails1 = city;
                }
            }
            // The same oldest-neglected search as for cities, run over active houses and kept in
            // simRulingHouse1.
            int num5 = currentDaySinceStartOfTime;
            SimRulingHouse simRulingHouse2 = null;
            SimRulingHouse simRulingHouse3 = null;
            WarObject warObject = null;
            // Houses above NEUTRAL, kept for the war check below.
            List<SimRulingHouse> simRulingHouseList = new List<SimRulingHouse>();
            foreach (SimRulingHouse activeHouse in SimHouseDataManager.Instance.GetActiveHouses())
            {
                if (activeHouse.GuildReputation.Status > RelationshipStatus.NEUTRAL)
                {
                    ++num2;
                    simRulingHouseList.Add(activeHouse);
                }
                if (num5 > activeHouse.GuildReputation.DayOfLastAssistance && currentDaySinceStartOfTime > activeHouse.GuildReputation.DayOfLastAssistance + 240)
                {
                    num5 = activeHouse.GuildReputation.DayOfLastAssistance;
                    simRulingHouse1 = activeHouse;
                }
                // King candidate: needs DayOfLastAssistance above 10000 and a roll of 76..99
                // (24%). The roll happens only for houses passing the first two tests, and each
                // later match overwrites an earlier one, so the last qualifying house wins.
                if (activeHouse.IsKing && activeHouse.GuildReputation.DayOfLastAssistance > 10000 && UnityEngine.Random.Range(0, 100) > 75)
                    simRulingHouse2 = activeHouse;
                // An enemy that could be won over: status below NEUTRAL, Reputation above -20 and
                // a roll of 61..99 (39%); as with the king, the last match wins.
                if (activeHouse.GuildReputation.Status < RelationshipStatus.NEUTRAL && activeHouse.GuildReputation.Reputation > -20.0 && UnityEngine.Random.Range(0, 100) > 60)
                    simRulingHouse3 = activeHouse;
            }
            // Stops at the first war with a friendly house on the attacker side and another on the
            // defender side. Both names go into the CONFLICTING_ALLIES_IN_WAR list, attacker
            // first, matching the [houseName] and [houseName2] order used later.
            for (int index1 = 0; index1 < RealmSimManager.Instance.ActiveWars.Count; ++index1)
            {
                WarObject warObject1 = RealmSimManager.Instance.ActiveWars[index1];
                bool flag1 = false;
                foreach (SimRulingHouse current1 in warObject1.AttackerSide)
                {
                    if (simRulingHouseList.Contains(current1))
                    {
                        foreach (SimRulingHouse current2 in warObject1.DefenderSide)
                        {
                            if (simRulingHouseList.Contains(current2))
                            {
                                flag1 = true;
                                warObject = warObject1;
                                dictionary[GuildReportStatus.CONFLICTING_ALLIES_IN_WAR].Add(current1.HouseName);
                                dictionary[GuildReportStatus.CONFLICTING_ALLIES_IN_WAR].Add(current2.HouseName);
                                break;
                            }
                        }
                    }
                    // flag1 carries the inner break out through both outer loops, so only one pair
                    // is recorded.
                    if (flag1)
                        break;
                }
                if (flag1)
                    break;
            }
            // Priority order: fewer than 5 friendly houses and cities combined (2 houses plus 2
            // cities gives 4, so FEW_ALLIES). Then a conflicting war, then neglected allies, then
            // the king, then the enemy, else the general tip.
            if (num2 + num1 < 5)
                currentMonthlyData.EmissarySuggestionEnum = GuildReportStatus.FEW_ALLIES;
            else if (warObject != null)
            {
                currentMonthlyData.EmissarySuggestionEnum = GuildReportStatus.CONFLICTING_ALLIES_IN_WAR;
            }
            else
            {
                // A neglected house or a neglected city is enough on its own. An empty entry fills
                // whichever is missing, so the list always holds the house at index 0 and the city
                // at index 1 for the token replacement.
                if (simRulingHouse1 != null || cityDetails1 != null)
                {
                    currentMonthlyData.EmissarySuggestionEnum = GuildReportStatus.ASSIST_OLD_ALLIES;
                    if (simRulingHouse1 != null)
                        dictionary[GuildReportStatus.ASSIST_OLD_ALLIES].Add(simRulingHouse1.HouseName);
                    else
                        dictionary[GuildReportStatus.ASSIST_OLD_ALLIES].Add(string.Empty);
                    if (cityDetails1 != null)
                        dictionary[GuildReportStatus.ASSIST_OLD_ALLIES].Add(cityDetails1.CityName);
                    else
                        dictionary[GuildReportStatus.ASSIST_OLD_ALLIES].Add(string.Empty);
                }
                else if (simRulingHouse2 != null)
                {
                    currentMonthlyData.EmissarySuggestionEnum = GuildReportStatus.MAKE_POWERFUL_ALLIES;
                    dictionary[GuildReportStatus.MAKE_POWERFUL_ALLIES].Add(simRulingHouse2.HouseName);
                }
                else if (simRulingHouse3 != null)
                {
                    currentMonthlyData.EmissarySuggestionEnum = GuildReportStatus.MAKE_FRIENDS_FROM_ENEMIES;
                    dictionary[GuildReportStatus.MAKE_FRIENDS_FROM_ENEMIES].Add(simRulingHouse3.HouseName);
                }
                else
                    currentMonthlyData.EmissarySuggestionEnum = GuildReportStatus.EMISSARY_GENERAL_TIP;
            }
        }
        // Finds the first ordered pair of distinct factions whose lieges' relationship reads
        // SEETHING_HATRED. Both breaks stop after that pair, so at most two houses are listed.
        if (instance.GuildCouncil.Spymaster != null)
        {
            List<SimRulingHouse> simRulingHouseList = new List<SimRulingHouse>();
            for (int index1 = 0; index1 < SimHouseDataManager.Instance.Factions.Count; ++index1)
            {
                SimFaction simFaction1 = SimHouseDataManager.Instance.Factions[index1];
                for (int index2 = 0; index2 < SimHouseDataManager.Instance.Factions.Count; ++index2)
                {
                    SimFaction simFaction2 = SimHouseDataManager.Instance.Factions[index2];
                    if (simFaction2 != simFaction1 && SimHouseDataManager.Instance.GetReputationDataOfTwoHouses(simFaction1.Liege, simFaction2.Liege).GetRelationshipStatus() == HouseRelationship.SEETHING_HATRED)
                    {
                        simRulingHouseList.Add(simFaction1.Liege);
                        simRulingHouseList.Add(simFaction2.Liege);
                        break;
                    }
                }
                if (simRulingHouseList.Count > 0)
                    break;
            }
            // Even with a hated pair, FORCE_WAR_BETWEEN_HOUSES is picked only on a roll of 81..99
            // (19%); otherwise the general tip.
            if (simRulingHouseList.Count > 0 && UnityEngine.Random.Range(0, 100) > 80)
            {
                currentMonthlyData.SpymasterSuggestionEnum = GuildReportStatus.FORCE_WAR_BETWEEN_HOUSES;
                dictionary[GuildReportStatus.FORCE_WAR_BETWEEN_HOUSES].Add(simRulingHouseList[0].HouseName);
                dictionary[GuildReportStatus.FORCE_WAR_BETWEEN_HOUSES].Add(simRulingHouseList[1].HouseName);
            }
            else
                currentMonthlyData.SpymasterSuggestionEnum = GuildReportStatus.SPYMASTER_GENERAL_TIP;
        }
        // Only suggestions whose NextDayAvailable is before today qualify. If the chosen status
        // has none, the code falls back to ADVISER_GENERAL_TIP and changes the enum too, so the
        // saved status matches the text.
        IEnumerable<CouncilSuggestion> source1 = DynamicDataManager.Instance.CouncilSuggestions[currentMonthlyData.AdviserSuggestionEnum].Where(p => WorldInfo.Instance.CurrentDaySinceStartOfTime > p.NextDayAvailable);
        if (source1.Count() == 0)
        {
            currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.ADVISER_GENERAL_TIP;
            source1 = DynamicDataManager.Instance.CouncilSuggestions[currentMonthlyData.AdviserSuggestionEnum].Where(p => WorldInfo.Instance.CurrentDaySinceStartOfTime > p.NextDayAvailable);
        }
        // Random.Range with ints excludes the upper bound, so indices run 0..Count-1. Where is
        // lazy, so Count and ElementAt each re-run the filter against the same cooldowns.
        CouncilSuggestion source2 = source1.ElementAt(UnityEngine.Random.Range(0, source1.Count()));
        // A suggestion drawn on day 300 with DelayUntilRepeat 60 gets NextDayAvailable 360.
        // Because the filter uses strictly greater, it is skipped through day 360 and can return
        // on day 361.
        source2.NextDayAvailable = WorldInfo.Instance.CurrentDaySinceStartOfTime + source2.DelayUntilRepeat;
        currentMonthlyData.AdviserSuggestion = source2.Text;
        // Runs only when the Battlemaster branch set a status, with the same fallback and cooldown
        // steps as the adviser.
        if (currentMonthlyData.BattlemasterSuggestionEnum != GuildReportStatus.TOTAL)
        {
            source1 = DynamicDataManager.Instance.CouncilSuggestions[currentMonthlyData.BattlemasterSuggestionEnum].Where(p => WorldInfo.Instance.CurrentDaySinceStartOfTime > p.NextDayAvailable);
            if (source1.Count() == 0)
            {
                currentMonthlyData.BattlemasterSuggestionEnum = GuildReportStatus.BATTLEMASTER_GENERAL_TIP;
                source1 = DynamicDataManager.Instance.CouncilSuggestions[currentMonthlyData.BattlemasterSuggestionEnum].Where(p => WorldInfo.Instance.CurrentDaySinceStartOfTime > p.NextDayAvailable);
            }
            CouncilSuggestion councilSuggestion = source1.ElementAt(UnityEngine.Random.Range(0, source1.Count()));
            councilSuggestion.NextDayAvailable = WorldInfo.Instance.CurrentDaySinceStartOfTime + councilSuggestion.DelayUntilRepeat;
            currentMonthlyData.BattlemasterSuggestion = councilSuggestion.Text;
        }
        // The emissary text uses the same fallback and cooldown steps, then fills tokens.
        if (currentMonthlyData.EmissarySuggestionEnum != GuildReportStatus.TOTAL)
        {
            source1 = DynamicDataManager.Instance.CouncilSuggestions[currentMonthlyData.EmissarySuggestionEnum].Where(p => WorldInfo.Instance.CurrentDaySinceStartOfTime > p.NextDayAvailable);
            if (source1.Count() == 0)
            {
                currentMonthlyData.EmissarySuggestionEnum = GuildReportStatus.EMISSARY_GENERAL_TIP;
                source1 = DynamicDataManager.Instance.CouncilSuggestions[currentMonthlyData.EmissarySuggestionEnum].Where(p => WorldInfo.Instance.CurrentDaySinceStartOfTime > p.NextDayAvailable);
            }
            CouncilSuggestion councilSuggestion = source1.ElementAt(UnityEngine.Random.Range(0, source1.Count()));
            councilSuggestion.NextDayAvailable = WorldInfo.Instance.CurrentDaySinceStartOfTime + councilSuggestion.DelayUntilRepeat;
            currentMonthlyData.EmissarySuggestion = councilSuggestion.Text;
            // Tokens are filled according to the final status, after any fallback. A fallback to
            // EMISSARY_GENERAL_TIP matches no case and leaves the text as drawn. Each case reads
            // the entries its branch above added.
            switch (currentMonthlyData.EmissarySuggestionEnum)
            {
                case GuildReportStatus.MAKE_POWERFUL_ALLIES:
                    currentMonthlyData.EmissarySuggestion = currentMonthlyData.EmissarySuggestion.Replace("[houseName]", dictionary[currentMonthlyData.EmissarySuggestionEnum][0]);
                    break;
                case GuildReportStatus.CONFLICTING_ALLIES_IN_WAR:
                    // [houseName] does not match inside [houseName2] because the closing bracket
                    // differs, so the two replacements don't interfere.
                    currentMonthlyData.EmissarySuggestion = currentMonthlyData.EmissarySuggestion.Replace("[houseName]", dictionary[currentMonthlyData.EmissarySuggestionEnum][0]);
                    currentMonthlyData.EmissarySuggestion = currentMonthlyData.EmissarySuggestion.Replace("[houseName2]", dictionary[currentMonthlyData.EmissarySuggestionEnum][1]);
                    break;
                case GuildReportStatus.MAKE_FRIENDS_FROM_ENEMIES:
                    currentMonthlyData.EmissarySuggestion = currentMonthlyData.EmissarySuggestion.Replace("[houseName]", dictionary[currentMonthlyData.EmissarySuggestionEnum][0]);
                    break;
                case GuildReportStatus.ASSIST_OLD_ALLIES:
                    // The house goes to [houseName] and the city to [cityName]; either may be
                    // empty when only one was neglected.
                    currentMonthlyData.EmissarySuggestion = currentMonthlyData.EmissarySuggestion.Replace("[houseName]", dictionary[currentMonthlyData.EmissarySuggestionEnum][0]);
                    currentMonthlyData.EmissarySuggestion = currentMonthlyData.EmissarySuggestion.Replace("[cityName]", dictionary[currentMonthlyData.EmissarySuggestionEnum][1]);
                    break;
            }
        }
        // The spymaster text follows the same steps; tokens are filled only when
        // FORCE_WAR_BETWEEN_HOUSES survives the fallback.
        if (currentMonthlyData.SpymasterSuggestionEnum != GuildReportStatus.TOTAL)
        {
            source1 = DynamicDataManager.Instance.CouncilSuggestions[currentMonthlyData.SpymasterSuggestionEnum].Where(p => WorldInfo.Instance.CurrentDaySinceStartOfTime > p.NextDayAvailable);
            if (source1.Count() == 0)
            {
                currentMonthlyData.SpymasterSuggestionEnum = GuildReportStatus.SPYMASTER_GENERAL_TIP;
                source1 = DynamicDataManager.Instance.CouncilSuggestions[currentMonthlyData.SpymasterSuggestionEnum].Where(p => WorldInfo.Instance.CurrentDaySinceStartOfTime > p.NextDayAvailable);
            }
            CouncilSuggestion councilSuggestion = source1.ElementAt(UnityEngine.Random.Range(0, source1.Count()));
            councilSuggestion.NextDayAvailable = WorldInfo.Instance.CurrentDaySinceStartOfTime + councilSuggestion.DelayUntilRepeat;
            currentMonthlyData.SpymasterSuggestion = councilSuggestion.Text;
            if (currentMonthlyData.SpymasterSuggestionEnum == GuildReportStatus.FORCE_WAR_BETWEEN_HOUSES)
            {
                currentMonthlyData.SpymasterSuggestion = currentMonthlyData.SpymasterSuggestion.Replace("[houseName]", dictionary[currentMonthlyData.SpymasterSuggestionEnum][0]);
                currentMonthlyData.SpymasterSuggestion = currentMonthlyData.SpymasterSuggestion.Replace("[houseName2]", dictionary[currentMonthlyData.SpymasterSuggestionEnum][1]);
            }
        }
        // Returns the same object that GuildManager holds as its current monthly data.
        return currentMonthlyData;
    }
}
