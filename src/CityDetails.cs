/*
 * Simulates one city in the realm: five resource trackers, a garrison of military units, quest
 * lists, and the city's opinion of its ruling house and of the other houses in that ruler's
 * faction. The constructor registers the city by name in RealmSimManager, seeds its resources and
 * garrison, and subscribes to resource changes and to calendar and policy events from
 * EventManager. AdvanceDay is the daily tick: it earns wealth, requests trades, runs raids, tracks
 * revolts and consumes upkeep. OnEndOfMonth grows or shrinks the garrison, and OnEndOfYear settles
 * the economy and war opinions. Resource changes flow into OnResourceUpdated, which swaps tiered
 * opinion modifiers on ReputationWithRulers. That record is only created by OnRulerChanged, so
 * Ruler must be assigned before any tick, tax or resource handler that reads it runs.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CityDetails
{
    public Kingdom kingdom;
    /// <summary>
    /// Backing field for Ruler. Assign the ruler through the property so that OnRulerChanged runs.
    /// </summary>
    private SimRulingHouse _ruler;
    public string CityName;
    public CityStageObject stageObject;    
    public Text info;
    public CitySize Size;
    public ReligionDetails MajorReligion;
    public string CultureName;

    public List<BaseClass> PotentialRecruits = new List<BaseClass>(); //for demo

    /// <summary>
    /// Counts the days the current revolt has lasted. AdvanceDay increments it while Status is
    /// REVOLTING and resets it to zero when the revolt ends, whichever way it ends.
    /// </summary>
    private int NumDaysRevolting;

    /// <summary>
    /// Null for cities without a port. AdvanceDay checks for null before refreshing the ships for
    /// hire.
    /// </summary>
    public PortCity Port;

    #region Resources
    /// <summary>
    /// Wealth is the only tracker given a DesiredPercent in the constructor, and it is not
    /// subscribed to OnResourceUpdated, so it never produces store-level opinions. It pays for
    /// military units and for trade purchases.
    /// </summary>
    public ResourceTracker Wealth;
    public ResourceTracker Food;
    public ResourceTracker Wood;
    public ResourceTracker Stone;
    public ResourceTracker Iron;
    #endregion

    #region CityData

    #region DistanceBetweenCitiesStuff
    /// <summary>
    /// Each city compares its own distance entry against its own value of this field in
    /// CanTradeWithCity, so both sides of a trade must pass their own limit.
    /// </summary>
    private float MaxTradeDistance = 700;//this is in miles
    public List<ResourceNodeBase> ContestedResourceNodes = new List<ResourceNodeBase>();

    /// <summary>
    /// Must be ordered nearest first, because GetNearbyCities stops at the first entry beyond its
    /// limit.
    /// </summary>
    public List<CityDistanceObject> DistanceBetweenCities = new List<CityDistanceObject>();
    /// <summary>
    /// Keyed by the other city's CityName. CanTradeWithCity refuses to trade unless both cities
    /// hold an entry for each other.
    /// </summary>
    public Dictionary<string, CityDistanceObject> DistanceBetweenCitiesDictionary = new Dictionary<string, CityDistanceObject>();
    #endregion

    #region MilitaryStuff

    public ResourceTracker Military = new ResourceTracker();
    /// <summary>
    /// The garrison. Strength, caps and disbanding are all based on this list. OnCitySizeUpdate
    /// replaces the whole list when it forces the military size.
    /// </summary>
    private List<MilitaryUnit> MilitaryUnits = new List<MilitaryUnit>();
    #endregion

    #region ReputationData
    public GuildReputation CitizenReputationOfGuild = new GuildReputation();
    /// <summary>
    /// Created lazily in OnRulerChanged, with Us fixed to the first ruler assigned. It stays null
    /// until a ruler is set.
    /// </summary>
    public SimHouseReputationData ReputationWithRulers;
    /// <summary>
    /// Holds one record per other house in the ruler's faction, keyed by that house's UNIQUE_ID.
    /// UpdateFactionReligiousOpinions fills it lazily, and AdvanceDay ticks every record.
    /// </summary>
    public Dictionary<ShortGuid, SimHouseReputationData> ReputationWithFaction = new Dictionary<ShortGuid, SimHouseReputationData>();
    public bool HasHadGoodEconomy = true;//goes false, if, at any point during the year, we drop below the minimum economy threshhold for any resource
    public bool HaveWeBeenToWarThisYear;
    #endregion

    #region Quests
    public List<BountyQuest> BountyBoardNotices = new List<BountyQuest>();
    /// <summary>
    /// The constructor gives every QuestGiverLoc below Count an empty list, so a lookup by any such
    /// location finds a list.
    /// </summary>
    public Dictionary<QuestGiverLoc, List<Quest>> QuestByLoc = new Dictionary<QuestGiverLoc, List<Quest>>();
    #endregion

    /// <summary>
    /// True from the call to InitCityDistances until the distance coroutine has walked every city.
    /// </summary>
    public bool IsSearchingForCityDistances;
    public bool ActiveCity = true;
    /// <summary>
    /// Counts down the days to the next port and bounty board refresh. AdvanceDay resets it to 10
    /// after each refresh.
    /// </summary>
    public int DaysUntilEventUpdates = 10;
    #endregion

    #region Properties
    /// <summary>
    /// Every assignment runs OnRulerChanged, including reassigning the same house.
    /// </summary>
    public SimRulingHouse Ruler
    {
        get { return _ruler; }
        set {
            this._ruler = value;
            OnRulerChanged();
        }
    }
    public CityStatus Status { get; set;}
    /// <summary>
    /// AdvanceDay counts this down by one each day and never lets it go below zero.
    /// </summary>
    public int DaysUntilWeCanRequestCriticalFoodSupport;
    #endregion
    /// <summary>
    /// Registers the city under its name; a later city with the same name replaces it in the
    /// dictionary. It then rolls a religion with support between 0.7 and 1 and seeds the resources
    /// from RealmSimVarData. No opinion modifiers are touched here, because ReputationWithRulers
    /// does not exist yet.
    /// </summary>
    public CityDetails(string name)
    {
        this.CityName = name;
        RealmSimManager.Instance.CitiesDictionary[CityName] = this;
        Status = CityStatus.NORMAL;

        MajorReligion = new ReligionDetails();
        MajorReligion.ReligionName = ReligionDataManager.Instance.GetRandomReligion().Name;
        MajorReligion.SupportForReligion = UnityEngine.Random.Range(.7f, 1f);

        #region Set Resources
        RealmSimVarData data = RealmSimManager.Instance.Variables.Data;

        Food = new ResourceTracker();
        Food.ResourceName = data.FoodResourceName;
        Food.ResourceCur = data.FoodResourceStartingAmount;
        Food.ResourceId = ResourceId.FOOD;

        Wood = new ResourceTracker();
        Wood.ResourceName = data.WoodResourceName;
        Wood.ResourceCur = data.WoodResourceStartingAmount;
        Wood.ResourceId = ResourceId.WOOD;

        Iron = new ResourceTracker();
        Iron.ResourceName = data.IronResourceName;
        Iron.ResourceCur = data.IronResourceStartingAmount;
        Iron.ResourceId = ResourceId.IRON;

        Stone = new ResourceTracker();
        Stone.ResourceName = data.StoneResourceName;
        Stone.ResourceCur = data.StoneResourceStartingAmount;
        Stone.ResourceId = ResourceId.STONE;

        Wealth = new ResourceTracker();
        Wealth.ResourceName = data.WealthResourceName;
        Wealth.ResourceMax = data.WealthResourceMax;
        // WealthResourceStartingAmount is read as a two-element pair of minimum and maximum for
        // the random starting wealth.
        Wealth.ResourceCur = UnityEngine.Random.Range(data.WealthResourceStartingAmount[0], data.WealthResourceStartingAmount[1]);
        Wealth.DesiredPercent = data.WealthDesiredMinPercent;
        Wealth.ResourceId = ResourceId.WEALTH;

        // The size must be set before OnCitySizeUpdate, which uses it to choose the resource caps
        // and the unit cap.
        Size = (CitySize)UnityEngine.Random.Range(0,(int)CitySize.Large);

        // Passing true rebuilds the garrison at the size cap. Each unit bought this way is charged
        // to Wealth, so the city starts with its random wealth minus the cost of its garrison.
        OnCitySizeUpdate(true);

        #endregion

        BountyBoardNotices=QuestEngine.Instance.GetRandomBountiesForBountyBoard();

        for (int i = 0; i < (int)QuestGiverLoc.Count; ++i)
            QuestByLoc[(QuestGiverLoc)i] = new List<Quest>();

        // Subscribed only after the starting amounts are assigned. Wealth is left out because
        // OnResourceUpdated has no thresholds for it.
        Food.OnValueChanged += OnResourceUpdated;
        Wood.OnValueChanged += OnResourceUpdated;
        Stone.OnValueChanged += OnResourceUpdated;
        Iron.OnValueChanged += OnResourceUpdated;

        // The month and year handlers read Ruler and ReputationWithRulers, so a ruler has to be
        // assigned before the first calendar event fires.
        EventManager.Instance.OnEndOfMonth += OnEndOfMonth;
        EventManager.Instance.OnEndOfYear += OnEndOfYear;
        EventManager.Instance.OnCivilianTaxesChanged += OnCivilianTaxesChanged;
        EventManager.Instance.OnPersonalLeviesChanged += OnPersonalLeviesChanged;

        EventManager.Instance.OnAddQuest += Instance_OnAddQuest;
    }

    /// <summary>
    /// Finalizer that detaches OnResourceUpdated from the four material trackers.
    /// </summary>
    ~CityDetails()
    {
        Food.OnValueChanged -= OnResourceUpdated;
        Wood.OnValueChanged -= OnResourceUpdated;
        Stone.OnValueChanged -= OnResourceUpdated;
        Iron.OnValueChanged -= OnResourceUpdated;
    }

    #region Quest Methods and Events
    /// <summary>
    /// When a quest is added, check to see if it's the one in this city and remove it from the city's quest lists
    /// </summary>
    /// <param name="q"></param>
    private void Instance_OnAddQuest(CachedQuest q)
    {
        // Only quests tied to this city are considered. A match is found by quest ID, and only the
        // first match across all locations is removed before the method returns.
        if (q.CityAssociatedWithQuest == this)
        {
            for (int i = 0; i < (int)QuestGiverLoc.Count; ++i)
            {
                QuestGiverLoc loc = (QuestGiverLoc)i;
                
                for (int q2 = 0; q2 < QuestByLoc[loc].Count; ++q2)
                {
                    if (QuestByLoc[loc][q2].ID == q.Quest.ID)
                    {
                        QuestByLoc[loc].RemoveAt(q2--);
                        return;
                    }
                }
            }
        }
    }
    #endregion
    public Sprite GetHouseFlagImage()
    {
        return Ruler.GetHouseFlagImage();
    }
    #region Quest Management
    /// <summary>
    /// Demo builds skip this method entirely. Otherwise only the city with the literal name below
    /// is changed: its Citizen list is replaced by a single common ClearBandits repeatable quest,
    /// which discards whatever quests that list held. OnEndOfYear calls this every year.
    /// </summary>
    public void PopulateWithRepeatableQuests()
    {
        // no-op on demo builds
        if (ConsoleInitializer.mDemoBuild)
            return;

        Debug.Log("PopulateWithRepeatableQuests()");

        if (CityName=="Haestenhold")
        {
            QuestByLoc[QuestGiverLoc.Citizen] = new List<Quest>();
            QuestByLoc[QuestGiverLoc.Citizen].Add(QuestEngine.Instance.GetRepeatableQuestByType(RepeatableQuestType.ClearBandits, RepeatableQuestVariant.Common));
        }
    }
    #endregion
    #region Ruler Events

    /// <summary>
    /// Handles a realm-wide tax change; cities ruled by other houses ignore it. All three tax tiers
    /// are removed first, so exactly one tax opinion remains afterwards. An amount other than Low,
    /// Medium or High falls back to the Low modifier.
    /// </summary>
    public void OnCivilianTaxesChanged(SimSizeEnum amount,SimRulingHouse house)
    {
        if (house == Ruler)
        {
            ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.CivilianTaxesLow);
            ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.CivilianTaxesMedium);
            ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.CivilianTaxesHigh);
            OpinionModifierEnum mod = OpinionModifierEnum.CivilianTaxesLow;
            switch (amount)
            {
                case SimSizeEnum.Low:
                    mod = OpinionModifierEnum.CivilianTaxesLow;
                    break;
                case SimSizeEnum.Medium:
                    mod = OpinionModifierEnum.CivilianTaxesMedium;
                    break;
                case SimSizeEnum.High:
                    mod = OpinionModifierEnum.CivilianTaxesHigh;
                    break;
            }
            ReputationWithRulers.AddOpinionMod(mod);
        }
    }

    /// <summary>
    /// Follows the same pattern as OnCivilianTaxesChanged, but for personal levies: it clears the
    /// three levy tiers and then adds the one matching amount.
    /// </summary>
    public void OnPersonalLeviesChanged(SimSizeEnum amount, SimRulingHouse house)
    {
        if (house==Ruler)
        {
            ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.PersonalLeviesLow);
            ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.PersonalLeviesMedium);
            ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.PersonalLeviesHigh);
            OpinionModifierEnum mod = OpinionModifierEnum.PersonalLeviesLow;
            switch (amount)
            {
                case SimSizeEnum.Low:
                    mod = OpinionModifierEnum.PersonalLeviesLow;
                    break;
                case SimSizeEnum.Medium:
                    mod = OpinionModifierEnum.PersonalLeviesMedium;
                    break;
                case SimSizeEnum.High:
                    mod = OpinionModifierEnum.PersonalLeviesHigh;
                    break;
            }
            ReputationWithRulers.AddOpinionMod(mod);
        }
    }


    /// <summary>
    /// Refreshes the stage object, then rebuilds the city's opinion of the ruler. The rebuild goes
    /// ahead only when no record exists, when the record has no house yet, or when the record's
    /// house has the same UNIQUE_ID as the ruler. Ruler must not be null, because its ID and
    /// religion are read.
    /// </summary>
    public void OnRulerChanged()
    {
        if (stageObject != null)
        {            
            stageObject.OnRulingHouseUpdated();
        }

        // The UNIQUE_ID comparison, not reference equality, decides whether the existing record
        // belongs to this ruler.
        if (ReputationWithRulers !=null && ReputationWithRulers.Them!=null && Ruler.UNIQUE_ID != ReputationWithRulers.Them.UNIQUE_ID)
        {
            return;//if the rep is  defined, but it's not with the right house, obviously we don't want to update this stuff
        }

        if (ReputationWithRulers == null)
        {
            // On first creation, Us is set to this ruler. It is not updated on later ruler
            // changes.
            ReputationWithRulers = new SimHouseReputationData();
            ReputationWithRulers.Us = Ruler;
        }
        if (ReputationWithRulers.Them != null)
        {
            // If the house stored in Them is at war with the ruler, that house records TookMyCity
            // against the ruler in the shared HouseRep table.
            if (Ruler.GetAreWeAtWarWithHouse(ReputationWithRulers.Them) != null)//this should only be true when we aren't conquerors, they will have specific rep mods then for taking a city by force
            {
                SimHouseDataManager.Instance.HouseRep[ReputationWithRulers.Them.UNIQUE_ID][Ruler.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.TookMyCity);
            }
        }

        // Both flags capture the state before Them is overwritten and before OnRulerFaithChanged
        // rewrites the faith modifiers, so they describe the previous ruler.
        bool ourFaithWasOfficial = ReputationWithRulers.HasOpinion(OpinionModifierEnum.OfficialReligionIsMine);
        bool rulerWasRevered = ReputationWithRulers.GetRelationshipStatus() >= HouseRelationship.GREAT_FRIENDS;

        ReputationWithRulers.Them = Ruler;        
        // An existing faction opinion of the new ruler becomes a better-government modifier when
        // its Rep is zero or more, and a worse-government modifier otherwise.
        if (ReputationWithFaction.ContainsKey(Ruler.UNIQUE_ID))
        {
            if (ReputationWithFaction[Ruler.UNIQUE_ID].Rep >= 0)
            {
                ReputationWithRulers.AddOpinionMod(OpinionModifierEnum.NewGovernmentBetter);
            }
            else
            {
                ReputationWithRulers.AddOpinionMod(OpinionModifierEnum.NewGovernmentWorse);
            }
        }

        // Must run after the Them assignment, so the faith modifiers are judged against the new
        // ruler.
        OnRulerFaithChanged();

        //if we used to revere our rulers faith, but we now deny it, claim they are a martyr
        bool ourFaithIsOfficial = ReputationWithRulers.HasOpinion(OpinionModifierEnum.OfficialReligionIsMine);
        // The martyr modifier is added only on a change from official faith to not official, never
        // the other way round.
        if(ourFaithWasOfficial && !ourFaithIsOfficial)
        {
            ReputationWithRulers.AddOpinionMod(OpinionModifierEnum.FormerRulerWasMartyr);
        }

        if(rulerWasRevered)
        {
            ReputationWithRulers.AddOpinionMod(OpinionModifierEnum.FormerRulerWasRevered);
        }

        //update resources
        OnResourceUpdated(ResourceId.FOOD, -1f, Food.ResourceCur);
        // These calls, like the food call just above, pass -1 as the old value. That passes the
        // old-value check in every tier branch of OnResourceUpdated, so each material's current
        // store opinion is re-added to the record.
        OnResourceUpdated(ResourceId.WOOD, -1f, Wood.ResourceCur);
        OnResourceUpdated(ResourceId.STONE, -1f, Stone.ResourceCur);
        OnResourceUpdated(ResourceId.IRON, -1f, Iron.ResourceCur);
    }

    /// <summary>
    /// Compares the city's MajorReligion with the ruler's personal religion and swaps the
    /// official-faith and enforcement modifiers to match. It then refreshes the house-to-house
    /// faith opinions within the kingdom and the faction. ReputationWithRulers and
    /// Ruler.PersonInCharge must both exist.
    /// </summary>
    public void OnRulerFaithChanged()
    {
        if (MajorReligion.ReligionName == Ruler.PersonInCharge.ReligionName)//if we are the same then set special modifiers
        {
            ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.AnotherReligionIsEnforced);
            ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.OfficialReligionIsNotMine);
            // The modifier objects are looked up from DynamicDataManager here, unlike the enum
            // overload used in the tax handlers.
            ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.OfficialReligionIsMine]);

            if (Ruler.PersonInCharge.IsReligionEnforced)
            {
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.MyReligionIsNotEnforced);
                ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.MyReligionIsEnforced]);
            }
            else
            {
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.MyReligionIsEnforced);
                ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.MyReligionIsNotEnforced]);
            }           
        }
        else
        {
            ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.MyReligionIsNotEnforced);
            ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.MyReligionIsEnforced);
            ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.OfficialReligionIsMine);
            ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.OfficialReligionIsNotMine]);

            // When the faiths differ and the ruler's religion is not enforced, nothing is added
            // beyond OfficialReligionIsNotMine.
            if(Ruler.PersonInCharge.IsReligionEnforced)
            {                
                ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.AnotherReligionIsEnforced]);
            }
        }

        //if we are in a kingdom, update city to city religious opinions
        if(kingdom!=null)
        {
            // Each county ruled by a different house, compared by reference, gets SameFaith or
            // DifferentFaith in both directions of HouseRep. The test compares that county ruler's
            // religion with this city's MajorReligion, not with this ruler's religion.
            foreach(var city in kingdom.counties)
            {
                if(city.Ruler != Ruler)
                {
                    if (city.Ruler.PersonInCharge.ReligionName == MajorReligion.ReligionName)
                    {
                        // rulers agree, remove any questionable faith
                        SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][Ruler.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.DifferentFaith);
                        SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][Ruler.UNIQUE_ID].AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.SameFaith]);

                        SimHouseDataManager.Instance.HouseRep[Ruler.UNIQUE_ID][city.Ruler.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.DifferentFaith);
                        SimHouseDataManager.Instance.HouseRep[Ruler.UNIQUE_ID][city.Ruler.UNIQUE_ID].AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.SameFaith]);
                    }
                    else
                    {
                        // ruler disagree, remove good faith and add bad
                        SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][Ruler.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.SameFaith);
                        SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][Ruler.UNIQUE_ID].AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.DifferentFaith]);

                        SimHouseDataManager.Instance.HouseRep[Ruler.UNIQUE_ID][city.Ruler.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.SameFaith);
                        SimHouseDataManager.Instance.HouseRep[Ruler.UNIQUE_ID][city.Ruler.UNIQUE_ID].AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.DifferentFaith]);

                    }
                }
            }
        }

        // Faction faith opinions are refreshed only when the ruler belongs to a faction.
        if (Ruler.Faction != null)
        {
            UpdateFactionReligiousOpinions();
        }
    }

    /// <summary>
    /// Walks every other house in the ruler's faction. On first sight of a house it creates a
    /// record with Us set to our ruler and Them set to that house. It then sets SameFaith or
    /// DifferentFaith by comparing that house's MajorReligion with the city's. Ruler.Faction must
    /// not be null.
    /// </summary>
    public void UpdateFactionReligiousOpinions()
    {
        for (int i = 0; i < Ruler.Faction.AllHouses.Count; ++i)
        {
            if(Ruler.Faction.AllHouses[i]==this.Ruler)
            {
                continue;
            }

            if (!ReputationWithFaction.ContainsKey(Ruler.Faction.AllHouses[i].UNIQUE_ID))
            {
                ReputationWithFaction[Ruler.Faction.AllHouses[i].UNIQUE_ID] = new SimHouseReputationData();
                ReputationWithFaction[Ruler.Faction.AllHouses[i].UNIQUE_ID].Us = Ruler;
                ReputationWithFaction[Ruler.Faction.AllHouses[i].UNIQUE_ID].Them = Ruler.Faction.AllHouses[i];
            }

            if(Ruler.Faction.AllHouses[i].MajorReligion.ReligionName==this.MajorReligion.ReligionName)
            {
                ReputationWithFaction[Ruler.Faction.AllHouses[i].UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.DifferentFaith);
                ReputationWithFaction[Ruler.Faction.AllHouses[i].UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.SameFaith);
            }
            else
            {
                ReputationWithFaction[Ruler.Faction.AllHouses[i].UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.SameFaith);
                ReputationWithFaction[Ruler.Faction.AllHouses[i].UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.DifferentFaith);
            }
        }
    }
    #endregion
    #region Nearby Cities
    /// <summary>
    /// Returns cities list that are within distance
    /// </summary>
    /// <param name="distance"></param>
    /// <returns></returns>
    public List<CityDistanceObject> GetNearbyCities(float distance, bool excludeThoseWithSameRuler)
    {
        // Collects entries up to and including the given distance. With exclusion on, cities ruled
        // by the same house (by reference) are skipped but the scan goes on. Example: entries at
        // 200, 600 and 900 with a distance of 700 return the first two.
        List<CityDistanceObject> cities = new List<CityDistanceObject>();
        foreach (var city in  DistanceBetweenCities)
        {
            if(city.Distance > distance)
            {
                break;
            }

            if ( (!excludeThoseWithSameRuler) || (city.City.Ruler != Ruler))
            {
                cities.Add(city);
            }           
        }
        return cities;
    }

    /// <summary>
    /// The integer Random.Range excludes its upper bound, so rand is 0 to 3 and exactly one class
    /// is added on each pass. Init is then called on that newest entry. A num of zero or less adds
    /// nothing.
    /// </summary>
    public void AddPotentialRecruits(int num)
    {
        for (int recruit = 0; recruit < num; ++recruit)
        {
            int rand = UnityEngine.Random.Range(0, 4);

            if (rand== 0)
            {
                PotentialRecruits.Add(new Guardian());
            }
            if (rand == 1)
            {
                PotentialRecruits.Add(new Stormcaller());
            }
            if (rand == 2)
            {
                PotentialRecruits.Add(new Pyrolancer());
            }
            if (rand == 3)
            {
                PotentialRecruits.Add(new Valkyrie());
            }
            PotentialRecruits[PotentialRecruits.Count - 1].Init();
        }
    }
    #endregion

    #region Military Units
    /// <summary>
    /// Returns the sum of unit strengths times the shared MilitaryUnit.Amount. Example: four units
    /// of strength 1 with an Amount of 25 give 100.
    /// </summary>
    public float GetMilitaryStrength()
    {
        return MilitaryUnits.Sum(s => s.Strength) * MilitaryUnit.Amount;
    }
    /// <summary>
    /// Removes and returns the first floor(percentOfUnits × count) units, so they leave this
    /// garrison. Example: 0.5 with 7 units hands over 3 and keeps 4. percentOfUnits must lie
    /// between 0 and 1, or GetRange throws.
    /// </summary>
    public List<MilitaryUnit> GetMilitaryUnits(float percentOfUnits)
    {
        List<MilitaryUnit> tempList = new List<MilitaryUnit>();
        int num = (int)(percentOfUnits * MilitaryUnits.Count);
        tempList.AddRange(MilitaryUnits.GetRange(0, num));
        MilitaryUnits.RemoveRange(0, num);
        return tempList;
    }
    #endregion
    #region Resrouces

    /// <summary>
    /// Compares faction references, so two rulers with no faction (both null) count as the same
    /// faction. Both cities must have a ruler.
    /// </summary>
    public bool AreWeInSameFaction(CityDetails city)
    {
        return city.Ruler.Faction == Ruler.Faction;
    }

    /// <summary>
    /// Returns null for any id not listed.
    /// </summary>
    public ResourceTracker GetResource(ResourceId id)
    {
        switch (id)
        {
            case ResourceId.FOOD:
                return Food;
            case ResourceId.WOOD:
                return Wood;
            case ResourceId.STONE:
                return Stone;
            case ResourceId.IRON:
                return Iron;
            case ResourceId.WEALTH:
                return Wealth;
        }
        return null;
    }

    /// <summary>
    /// Returns the tracker with the lowest CurPercent among the five, skipping exclude. A tie keeps
    /// the earlier tracker in list order, because the comparison is strict. Example: Food 40, Wood
    /// 25, Stone 25, Iron 60 and Wealth 50, excluding Food, returns Wood.
    /// </summary>
    public ResourceTracker FindResourceWeNeedTheMost(ResourceId exclude)
    {
        List<ResourceId> ids = new List<ResourceId>(new ResourceId[] { ResourceId.FOOD, ResourceId.WOOD, ResourceId.STONE, ResourceId.IRON, ResourceId.WEALTH });
        ids.Remove(exclude);
        ResourceTracker t = null;

        for (int i = 0; i < ids.Count; ++i)
        {
            switch (ids[i])
            {
                case ResourceId.FOOD:
                    if (t == null || t.CurPercent > Food.CurPercent)
                    {
                        t = Food;
                    }
                    break;
                case ResourceId.IRON:
                    if (t == null || t.CurPercent > Iron.CurPercent)
                    {
                        t = Iron;
                    }
                    break;
                case ResourceId.STONE:
                    if (t == null || t.CurPercent > Stone.CurPercent)
                    {
                        t = Stone;
                    }
                    break;
                case ResourceId.WOOD:
                    if (t == null || t.CurPercent > Wood.CurPercent)
                    {
                        t = Wood;
                    }
                    break;
                case ResourceId.WEALTH:
                    if (t == null || t.CurPercent > Wealth.CurPercent)
                    {
                        t = Wealth;
                    }
                    break;

            }
        }

        return t;
    }

    /// <summary>
    /// Trade needs both cities to know each other's distance and each to lie within its own
    /// MaxTradeDistance. Example: 650 on both sides passes with a limit of 700. A missing entry on
    /// either side returns false before any distance is read.
    /// </summary>
    public bool CanTradeWithCity(CityDetails city)
    {
        if(city==null || !city.DistanceBetweenCitiesDictionary.ContainsKey(CityName) || !DistanceBetweenCitiesDictionary.ContainsKey(city.CityName))
        {
            return false;
        }

        bool weTrade = DistanceBetweenCitiesDictionary[city.CityName].Distance <= MaxTradeDistance;
        bool theyTrade = city.DistanceBetweenCitiesDictionary[CityName].Distance <= city.MaxTradeDistance;
        return weTrade && theyTrade;
    }
    #endregion

    /// <summary>
    /// Starts the distance coroutine on SystemsManager. IsSearchingForCityDistances stays true
    /// until that coroutine finishes.
    /// </summary>
    public void InitCityDistances()
    {
        IsSearchingForCityDistances = true;
        SystemsManager.Instance.StartChildCoroutine(CalculateCityDistances());

    }

    /// <summary>
    /// Requests one city pair at a time, then waits frame by frame on RealmSimManager's realm-wide
    /// search flag before moving to the next pair. This keeps at most one distance lookup from this
    /// loop in flight.
    /// </summary>
    private IEnumerator CalculateCityDistances()
    {
        IList<CityDetails> cities = RealmSimManager.Instance.GetCities();
        for (int i2 = 0; i2 < cities.Count; ++i2)
        {
            if (cities[i2] != this)
                RealmSimManager.Instance.GetDistanceBetweenCities(this, cities[i2]);

            while (RealmSimManager.Instance.IsSearchingDistancesBetweenCities)
            {
                yield return null;
            }
        }
        IsSearchingForCityDistances = false;
    }

    #region Turn Logic
    /// <summary>
    /// Yearly settlement. A good economy held all year adds StableEconomy. Without CityAtWar the
    /// city gains CityAtPeace; otherwise the existing CityAtWar modifier's yearly change is made
    /// non-negative.
    /// </summary>
    public void OnEndOfYear()
    {
        if(DoWeHaveAGoodEconomy())
        {
            ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.StableEconomy]);            
        }

        if(!ReputationWithRulers.HasOpinion(OpinionModifierEnum.CityAtWar))
        {
            ReputationWithRulers.AddOpinionMod(OpinionModifierEnum.CityAtPeace,true,true);
        }
        else
        {
            var mods = ReputationWithRulers.GetOpinionIfExists(OpinionModifierEnum.CityAtWar);
            // At least one entry is expected here, because HasOpinion returned true. More than one
            // is only logged.
            if (mods.Count > 1)
                Debug.LogError("We should never have more than 1 of these");

            // Only a negative value is flipped; a value already positive is left as it is.
            if (mods[0].YearlyChange < 0)
            {
                mods[0].YearlyChange *= -1f;
            }
        }


        // Reset after DoWeHaveAGoodEconomy has used it above, so the new year starts fresh.
        HasHadGoodEconomy = true;
        HaveWeBeenToWarThisYear = RealmSimManager.Instance.GetIsInActiveWar(Ruler);
        PopulateWithRepeatableQuests();
    }

    /// <summary>
    /// Needs HasHadGoodEconomy plus current food, wood, stone and iron each at or above their
    /// medium thresholds. Wealth is not considered.
    /// </summary>
    private bool DoWeHaveAGoodEconomy()
    {
        return (HasHadGoodEconomy && Food.ResourceCur >= RealmSimManager.Instance.Variables.Data.FoodResourceMediumValue &&
            Wood.ResourceCur >= RealmSimManager.Instance.Variables.Data.WoodResourceMediumValue &&
            Stone.ResourceCur >= RealmSimManager.Instance.Variables.Data.StoneResourceMediumValue &&
            Iron.ResourceCur >= RealmSimManager.Instance.Variables.Data.IronResourceMediumValue);
    }

    /// <summary>
    /// Adjusts the garrison once a month. A failed economy check clears HasHadGoodEconomy for the
    /// rest of the year. The change adds up trait and condition terms, each given as good/bad
    /// economy: Militant +2/+1, otherwise Pacifist +1/0, Thrifty 0/−1, Tyrant +2/+1, wealth above
    /// 35 percent +1/0 or else −1, and +3 at war.
    /// </summary>
    public void OnEndOfMonth()
    {
        bool goodEconomy = DoWeHaveAGoodEconomy();
        if (!goodEconomy)
        {
            HasHadGoodEconomy = false;
        }

        bool inWar = RealmSimManager.Instance.GetIsInActiveWar(Ruler);

        // Example: a Tyrant at peace with a good economy and 50 percent wealth gets 2 + 1 = 3. A
        // Thrifty ruler with a bad economy and 20 percent wealth gets −1 − 1 = −2.
        int change = 0;
        if (Ruler.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Militant))
        {
            change += goodEconomy?2:1;
        }
        else if (Ruler.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Pacifist))
        {
            change += goodEconomy ? 1 : 0;
        }
        if (Ruler.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Thrifty))
        {
            change += goodEconomy ? 0 : -1;
        }
        if (Ruler.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Tyrant))
        {
            change += goodEconomy ? 2 : 1;
        }
        if (Wealth.CurPercent>35)
        {
            change += goodEconomy ? 1 : 0;
        }
        else
        {
            change -= 1;
        }
        if (inWar)
        {
            change += 3;
        }

        // A negative change disbands one random unit per point, but only when more than 10 units
        // remain. With 10 or fewer units a negative change does nothing, because the add loop
        // below does not run when change is zero or less.
        if (MilitaryUnits.Count > 10 && change < 0)
        {
            while (change++ < 0)
            {
                MilitaryUnits.RemoveAt(UnityEngine.Random.Range(0, MilitaryUnits.Count));
            }
        }
        else
        {
            // The unit cap for this size is the size's military maximum divided by
            // MilitaryUnit.Amount, truncated.
            int max = 0;
            switch (Size)
            {
                case CitySize.Small:
                    max = (int)(RealmSimManager.Instance.Variables.Data.MilitaryResourceSmallCityMax / MilitaryUnit.Amount);
                    break;
                case CitySize.Medium:
                    max = (int)(RealmSimManager.Instance.Variables.Data.MilitaryResourceMediumCityMax / MilitaryUnit.Amount);
                    break;
                case CitySize.Large:
                    max = (int)(RealmSimManager.Instance.Variables.Data.MilitaryResourceLargeCityMax / MilitaryUnit.Amount);
                    break;
            }


            // Each added unit spends MilitaryUnit.Amount of Wealth through AddMilitaryUnit. Adding
            // stops early at the cap test.
            for (int i = 0; i < change; ++i)
            {

                if (MilitaryUnits.Count - 1 >= max)
                {
                    break;
                }

                else
                {
                    AddMilitaryUnit();
                }
            }
        }
    }

    /// <summary>
    /// Every new unit has strength 1 and costs MilitaryUnit.Amount of Wealth.
    /// </summary>
    public void AddMilitaryUnit()
    {
        MilitaryUnit u = new MilitaryUnit();
        u.CityName = CityName;
        u.Strength = 1;
        MilitaryUnits.Add(u);
        Wealth.RemoveResource(MilitaryUnit.Amount);
    }

    /// <summary>
    /// Called while a raid is pending for r, meaning NextDayOfRaid is not zero. It first picks a
    /// target if needed: the first city within 1500, in distance order and including cities of the
    /// same ruler, whose ruler CanWeGoToWarWithHouse accepts. With no target, the schedule and the
    /// low-day counter are cleared. The raid itself runs only after both r's day and the realm-wide
    /// raid cooldown have passed.
    /// </summary>
    private void RaidForResource(ResourceTracker r)
    {
        if (r.RaidTarget == null)
        {//reset target if we don't have one
            List<CityDistanceObject> cities = GetNearbyCities(1500, false);
            for (int i = 0; i < cities.Count; ++i)
            {
                if (Ruler.CanWeGoToWarWithHouse(cities[i].City.Ruler))
                {
                    r.RaidTarget = cities[i].City;
                    break;
                }
            }
            if (r.RaidTarget == null)
            {
                r.NextDayOfRaid = 0;
                r.DaysRunningLow = 0;
            }
        }

        if (WorldInfo.Instance.CurrentDaySinceStartOfTime > r.NextDayOfRaid && WorldInfo.Instance.CurrentDaySinceStartOfTime > SimHouseDataManager.Instance.NextDayOfResourceRaidAllowed)
        {
            r.NextDayOfRaid = 0;
            r.DaysRunningLow = 0;

            if (r.RaidTarget != null)//should always be true, since we check against it, but double check anyway
            {
                SimRulingHouse atk = Ruler;
                SimRulingHouse defend = r.RaidTarget.Ruler;
                CityDetails atkCity = this;
                CityDetails defCity = r.RaidTarget;

                if (defend != null)
                {
                    // Launching a raid sets the realm-wide cooldown to 240 days from today, which
                    // blocks raids by every city until then.
                    SimHouseDataManager.Instance.NextDayOfResourceRaidAllowed = WorldInfo.Instance.CurrentDaySinceStartOfTime + 240;

                    #region More Modifier Stuff
                    // Strength is the house's military strength plus (Warfare + Scheming) × 10.
                    // Example: 100 military with Warfare 5 and Scheming 3 gives 180.
                    float atkStr = atk.GetMilitaryStrength(false) + (atk.PersonInCharge.Stats.Warfare + atk.PersonInCharge.Stats.Scheming) * 10;
                    float defStr = defend.GetMilitaryStrength(false) + (defend.PersonInCharge.Stats.Warfare + defend.PersonInCharge.Stats.Scheming) * 10;
                    SimHouseDataManager.Instance.HouseRep[defend.UNIQUE_ID][atk.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.RaidedMyLands, false);
                    List<SimRulingHouse> bystanders = new List<SimRulingHouse>();
                    // The ruler of every city within 2000 of the defender marks the attacker as a
                    // Raider, with duplicates removed and the attacker left out. This can include
                    // the defender's own house.
                    foreach (CityDistanceObject city in defCity.GetNearbyCities(2000, false))
                    {
                        if (!bystanders.Contains(city.City.Ruler))
                        {
                            bystanders.Add(city.City.Ruler);
                        }
                    }
                    bystanders.Remove(atk);

                    foreach (SimRulingHouse house in bystanders)
                    {
                        SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][atk.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.Raider, true);
                    }
                    #endregion

                    //Stats winner have superior stats
                    if (atkStr > defStr)
                    {
                        // The attacker must be strictly stronger; a tie counts as a failure. On
                        // success, fixed amounts of the raided resource and of wealth, both from
                        // RealmSimVarData, move from defender to attacker.
                        Debug.Log("Raid was a success Raider " + atkCity.CityName + " | Defender " + defCity.CityName);
                        ResourceTracker atkR = atkCity.GetResource(r.ResourceId);
                        ResourceTracker defR = defCity.GetResource(r.ResourceId);
                        defR.RemoveResource(RealmSimManager.Instance.Variables.Data.ResourceLostFromRaid);
                        atkR.AddResource(RealmSimManager.Instance.Variables.Data.ResourceLostFromRaid);
                        defCity.Wealth.RemoveResource(RealmSimManager.Instance.Variables.Data.WealthLostFromRaid);
                        atkCity.Wealth.AddResource(RealmSimManager.Instance.Variables.Data.WealthLostFromRaid);
                    }
                    else
                    {
                        Debug.Log("Raid was a failure Raider " + atkCity.CityName + " | Defender " + defCity.CityName);
                        // A failed raid costs the raiding city up to two units but always leaves
                        // at least one. With 3 units it loses 2, with 2 it loses 1, and with 1 or
                        // 0 it loses none.
                        MilitaryUnits.RemoveRange(0, Mathf.Max(0, Mathf.Min(2, MilitaryUnits.Count - 1)));
                    }

                }
            }
        }
    }

    /// <summary>
    /// Daily tick, in this order: opinions update, wealth income, trade requests, periodic
    /// refreshes, raids and low-stock handling, revolt progress, and finally consumption. Income
    /// and trade requests therefore see the stocks before today's upkeep is taken.
    /// </summary>
    public void AdvanceDay()
    {
        ReputationWithRulers.UpdateLogic();

        foreach (var rep in ReputationWithFaction)
        {
            rep.Value.UpdateLogic();
        }
        // Income is a fixed share of each stock: 10% of food, 7.5% of stone, 2.5% of wood and
        // 12.5% of iron. Example: 100 food, 40 stone, 80 wood and 20 iron yield 10 + 3 + 2 + 2.5 =
        // 17.5 wealth.
        Wealth.AddResource(Food.ResourceCur * .1f);
        Wealth.AddResource(Stone.ResourceCur * .075f);
        Wealth.AddResource(Wood.ResourceCur * .025f);
        Wealth.AddResource(Iron.ResourceCur * .125f);

        // Below the desired amount, a normal-price trade is requested. The low-stock branch
        // further down can add a second, double-price request on the same day.
        if(Food.ResourceCur < Food.GetAmountDesired())
        {
            RealmSimManager.Instance.RequestTrade(ResourceId.FOOD, this);
        }

        if (Stone.ResourceCur < Stone.GetAmountDesired())
        {
            RealmSimManager.Instance.RequestTrade(ResourceId.STONE, this);
        }
        if (Wood.ResourceCur < Wood.GetAmountDesired())
        {
            RealmSimManager.Instance.RequestTrade(ResourceId.WOOD, this);
        }
        if (Iron.ResourceCur < Iron.GetAmountDesired())
        {
            RealmSimManager.Instance.RequestTrade(ResourceId.IRON, this);
        }

        // The decrement happens before the test, so starting from 10 the first refresh comes on
        // the tenth call and then every 10 days.
        if (--DaysUntilEventUpdates <= 0)
        {
            DaysUntilEventUpdates = 10;

            if (Port!= null)
            {
                Port.UpdateShipsForHire();
            }

            BountyBoardNotices= QuestEngine.Instance.GetRandomBountiesForBountyBoard();
        }



        DaysUntilWeCanRequestCriticalFoodSupport = Mathf.Max(0, DaysUntilWeCanRequestCriticalFoodSupport - 1);
        // ----- Food -----
        if (Food.NextDayOfRaid != 0)
        {
            // A nonzero NextDayOfRaid means a food raid is pending. The same pattern repeats for
            // each material below.
            RaidForResource(Food);
        }
        // Each day below the minimum percent adds to DaysRunningLow and requests an emergency
        // trade. The counter resets on the first day back at or above the minimum.
        if (Food.CurPercent < Food.ResourceMinNeededPercent)
        {
            ++Food.DaysRunningLow;
            _RunLowOnFoodTradeLogic();
        }
        else
        {
            Food.DaysRunningLow = 0;
        }

        // ----- Wood -----
        if (Wood.NextDayOfRaid != 0)
        {
            RaidForResource(Wood);
        }
        if (Wood.CurPercent < Wood.ResourceMinNeededPercent)
        {
            ++Wood.DaysRunningLow;
            _RunLowOnWoodTradeLogic();
        }
        else
        {
            Wood.DaysRunningLow = 0;
        }

        // ----- Stone -----
        if (Stone.NextDayOfRaid != 0)
        {
            RaidForResource(Stone);
        }
        if (Stone.CurPercent < Stone.ResourceMinNeededPercent)
        {
            ++Stone.DaysRunningLow;
            _RunLowOnStoneTradeLogic();
        }
        else
        {
            Stone.DaysRunningLow = 0;
        }

        // ----- Iron -----
        if (Iron.NextDayOfRaid != 0)
        {
            RaidForResource(Iron);
        }
        if (Iron.CurPercent < Iron.ResourceMinNeededPercent)
        {
            ++Iron.DaysRunningLow;
            _RunLowOnIronTradeLogic();
        }
        else
        {
            Iron.DaysRunningLow = 0;
        }

        if (Status == CityStatus.REVOLTING)
        {
            // The revolt ends once it has lasted more than DaysToLastToPutDownRevolt days, and the
            // city returns to NORMAL under the same ruler. Before that point, an empty garrison
            // means the revolt succeeds and a new house is made active. Status is set directly
            // here, so the stage art is not refreshed the way ChangeCityStatus refreshes it.
            if (++NumDaysRevolting > RealmSimManager.Instance.Variables.Data.DaysToLastToPutDownRevolt)
            {
                NumDaysRevolting = 0;
                Status = CityStatus.NORMAL;
            }
            else if (MilitaryUnits.Count == 0)
            {
                NumDaysRevolting = 0;
                Status = CityStatus.NORMAL;
                SimHouseDataManager.Instance.SetNewHouseAsActive(this, ReasonForNewHouse.RevoltSuccess);
            }
        }



        // Consumption comes last, after the day's income and trade requests.
        UseDailyResources();

    }

    /// <summary>
    /// Emergency purchase: logs the shortfall and requests food at twice the normal price
    /// multiplier. Nothing happens when GetMinAmountNeeded returns zero or less. The three methods
    /// below do the same for wood, stone and iron.
    /// </summary>
    private void _RunLowOnFoodTradeLogic()
    {
        float amountNeeded = Food.GetMinAmountNeeded();
        if (amountNeeded > 0)
        {
            RealmSimManager.Instance.AddLogText(CityName + " is low on food (needs " + amountNeeded + " more food) so they are going to buy some at a high price from allies");
            RealmSimManager.Instance.RequestTrade(ResourceId.FOOD, this, 2f);
        }
    }

    private void _RunLowOnWoodTradeLogic()
    {
        float amountNeeded = Wood.GetMinAmountNeeded();
        if (amountNeeded > 0)
        {
            RealmSimManager.Instance.AddLogText(CityName + " is low on Wood (needs " + amountNeeded + " more Wood) so they are going to buy some at a high price from allies");
            RealmSimManager.Instance.RequestTrade(ResourceId.WOOD, this, 2f);
        }
    }

    private void _RunLowOnStoneTradeLogic()
    {
        float amountNeeded = Stone.GetMinAmountNeeded();
        if (amountNeeded > 0)
        {
            RealmSimManager.Instance.AddLogText(CityName + " is low on Stone (needs " + amountNeeded + " more Stone) so they are going to buy some at a high price from allies");
            RealmSimManager.Instance.RequestTrade(ResourceId.STONE, this, 2f);
        }
    }

    private void _RunLowOnIronTradeLogic()
    {
        float amountNeeded = Iron.GetMinAmountNeeded();
        if (amountNeeded > 0)
        {
            RealmSimManager.Instance.AddLogText(CityName + " is low on Iron (needs " + amountNeeded + " more Iron) so they are going to buy some at a high price from allies");
            RealmSimManager.Instance.RequestTrade(ResourceId.IRON, this, 2f);
        }
    }

    /// <summary>
    /// Handles value changes from the material trackers. It maps the new value to a tier (zero,
    /// below low, below medium, or at or above medium) and changes opinions only when the old value
    /// sat in a different tier. An old value of -1 forces a refresh. Wealth and any other id return
    /// before anything changes.
    /// </summary>
    private void OnResourceUpdated(ResourceId id, float old, float newVal)
    {
        float low = 0f;
        float medium = 0f;
        float high = 0f;
        switch (id)
        {
            case ResourceId.FOOD:
                low = RealmSimManager.Instance.Variables.Data.FoodResourceLowValue;
                medium = RealmSimManager.Instance.Variables.Data.FoodResourceMediumValue;
                high = RealmSimManager.Instance.Variables.Data.FoodResourceHighValue;
                break;
            case ResourceId.WOOD:
                low = RealmSimManager.Instance.Variables.Data.WoodResourceLowValue;
                medium = RealmSimManager.Instance.Variables.Data.WoodResourceMediumValue;
                high = RealmSimManager.Instance.Variables.Data.WoodResourceHighValue;
                break;
            case ResourceId.STONE:
                low = RealmSimManager.Instance.Variables.Data.StoneResourceLowValue;
                medium = RealmSimManager.Instance.Variables.Data.StoneResourceMediumValue;
                high = RealmSimManager.Instance.Variables.Data.StoneResourceHighValue;
                break;
            case ResourceId.IRON:
                low = RealmSimManager.Instance.Variables.Data.IronResourceLowValue;
                medium = RealmSimManager.Instance.Variables.Data.IronResourceMediumValue;
                high = RealmSimManager.Instance.Variables.Data.IronResourceHighValue;
                break;
            default:
                return;
        }

        // Empty stores: food gets StarvingNoFood, while wood, stone and iron reuse their Low
        // modifier.
        if (newVal == 0)
        {
            if (old > 0 || old == -1)
            {
                RemoveResourceRelatedOpinionMods(id);
                switch (id)
                {
                    case ResourceId.FOOD:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.StarvingNoFood]);
                        break;
                    case ResourceId.WOOD:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.LowWoodStores]);
                        break;
                    case ResourceId.STONE:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.LowStoneStores]);
                        break;
                    case ResourceId.IRON:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.LowIronStores]);
                        break;
                }
            }
        }
        else if (newVal < low)
        {
            // Example with low 20 and medium 50: going from 25 to 15 swaps Medium for Low, 15 to
            // 12 changes nothing, and 0 to 12 replaces the empty-store modifier with Low.
            if (old == 0 || old >= low || old == -1)
            {
                RemoveResourceRelatedOpinionMods(id);
                switch (id)
                {
                    case ResourceId.FOOD:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.LowFoodStores]);
                        break;
                    case ResourceId.WOOD:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.LowWoodStores]);
                        break;
                    case ResourceId.STONE:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.LowStoneStores]);
                        break;
                    case ResourceId.IRON:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.LowIronStores]);
                        break;
                }
            }
        }
        else if (newVal < medium)
        {
            // Entering the medium band from either side changes the modifier. With the same
            // thresholds, both 55 to 45 and 15 to 45 add Medium.
            if (old < low || old >= medium || old == -1)
            {
                RemoveResourceRelatedOpinionMods(id);
                switch (id)
                {
                    case ResourceId.FOOD:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.MediumFoodStores]);
                        break;
                    case ResourceId.WOOD:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.MediumWoodStores]);
                        break;
                    case ResourceId.STONE:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.MediumStoneStores]);
                        break;
                    case ResourceId.IRON:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.MediumIronStores]);
                        break;
                }
            }
        }
        else
        {
            // At or above medium. With the same thresholds, going from 45 to 60 swaps Medium for
            // High.
            if (old < medium || old == -1f)
            {
                RemoveResourceRelatedOpinionMods(id);
                switch (id)
                {
                    case ResourceId.FOOD:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.HighFoodStores]);
                        break;
                    case ResourceId.WOOD:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.HighWoodStores]);
                        break;
                    case ResourceId.STONE:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.HighStoneStores]);
                        break;
                    case ResourceId.IRON:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.HighIronStores]);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Clears every store-level modifier for one resource, so the caller can add exactly one. Only
    /// food has a starving modifier to clear.
    /// </summary>
    private void RemoveResourceRelatedOpinionMods(ResourceId id)
    {
        switch (id)
        {
            case ResourceId.FOOD:
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.StarvingNoFood);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.LowFoodStores);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.MediumFoodStores);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.HighFoodStores);
                break;
            case ResourceId.WOOD:
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.LowWoodStores);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.MediumWoodStores);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.HighWoodStores);
                break;
            case ResourceId.STONE:
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.LowStoneStores);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.MediumStoneStores);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.HighStoneStores);
                break;
            case ResourceId.IRON:
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.LowIronStores);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.MediumIronStores);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.HighIronStores);
                break;
        }
    }

    #endregion
    #region External Management
    /// <summary>
    /// Unit sell price used by RequestTradeDeal: 1 for food and 0 for every other id, so those
    /// purchases cost the buyer nothing.
    /// </summary>
    public float GetSellCostOfResource(ResourceId resource)
    {
        switch (resource)
        {
            case ResourceId.FOOD:
                return 1f;
            case ResourceId.WOOD:
                break;
            case ResourceId.STONE:
                break;
            case ResourceId.IRON:
                break;
        }
        return 0f;
    }

    /// <summary>
    /// Daily upkeep scaled by size, with food the largest drain at every size. Wealth is not
    /// consumed here, and a size outside the three listed consumes nothing.
    /// </summary>
    public void UseDailyResources()
    {
        switch (Size)
        {
            case CitySize.Small:
                Food.RemoveResource(.8f);
                Wood.RemoveResource(.75f);
                Stone.RemoveResource(.3f);
                Iron.RemoveResource(.15f);
                break;
            case CitySize.Medium:
                Food.RemoveResource(.85f);
                Wood.RemoveResource(.8f);
                Stone.RemoveResource(.4f);
                Iron.RemoveResource(.2f);
                break;
            case CitySize.Large:
                Food.RemoveResource(1f);
                Wood.RemoveResource(.9f);
                Stone.RemoveResource(.5f);
                Iron.RemoveResource(.25f);
                break;
        }
    }

    /// <summary>
    /// Attempt to get resource from the city, returning how much is still desired afterwards
    /// </summary>
    /// <param name="resourceId"></param>
    /// <param name="city"></param>
    /// <param name="priceMult"></param>
    /// <returns></returns>
    public float RequestTradeDeal(ResourceId resourceId, CityDetails city, float priceMult)
    {
        // This city buys resourceId from city. Wealth has no case below, so it returns 0 without
        // trading.
        ResourceTracker thisr = null;
        ResourceTracker cityr = null;
        switch (resourceId)
        {
            case ResourceId.FOOD:
                thisr = Food;
                cityr = city.Food;
                break;
            case ResourceId.WOOD:
                thisr = Wood;
                cityr = city.Wood;
                break;
            case ResourceId.STONE:
                thisr = Stone;
                cityr = city.Stone;
                break;
            case ResourceId.IRON:
                thisr = Iron;
                cityr = city.Iron;
                break;
        }

        if (thisr == null)
        {
            return 0f;
        }

        // The seller decides how much it can spare at this price multiplier. When nothing is
        // tradeable the method returns 0, not the remaining desire.
        float goodsWeGot = cityr.GetTradeableAmount(priceMult);

        if (goodsWeGot > 0)
        {
            float desired = thisr.GetAmountDesired();
            // The purchase is capped at what this city still wants.
            goodsWeGot = Mathf.Min(desired, goodsWeGot);

            // Example: 30 wanted and 40 offered, with a food price of 1 and a multiplier of 2,
            // gives a cost of 60.
            float cost = goodsWeGot * city.GetSellCostOfResource(resourceId) * priceMult;

            // If wealth cannot cover the cost, the deal shrinks in proportion and spends all
            // wealth. With 45 wealth the ratio is 0.75, so 22.5 goods are bought for 45.
            if ( Wealth.ResourceCur < cost)
            {
                float ratio = Wealth.ResourceCur / cost;
                goodsWeGot *= ratio;
                Wealth.ResourceCur = 0;
                cost *= ratio;
            }
            else
            {
                Wealth.RemoveResource(cost);
            }

            // Payment and goods move after any scaling, so both cities see the same reduced
            // amounts.
            city.Wealth.AddResource(cost);
            thisr.AddResource(goodsWeGot);
            cityr.RemoveResource(goodsWeGot);

            // Returns how much this city still wants after the purchase.
            return thisr.GetAmountDesired();
        }

        return 0f;
    }

    /// <summary>
    /// Writes a one-line summary to the realm log. It shows the city name (with [C] for the kingdom
    /// capital), the ruling house with its liege or [L:None] for a faction leader, then wealth and
    /// food. kingdom must be set, and non-leaders must have a faction.
    /// </summary>
    public void PrintDetails()
    {

        string cityName = CityName;
        if (kingdom.Capital==this)
        {
            cityName += "[C]";
        }

        string leaderName = Ruler.IsFactionLeader ? Ruler.HouseName + "[L:None]" : Ruler.HouseName + "[L:" + Ruler.Faction.Liege.HouseName + "]";

        string details = cityName + " (" + kingdom.Name + ") " + leaderName + " : $ = " + Wealth.ResourceCur + " | Food = " + Food.ResourceCur + "/" + Food.ResourceMax;
        RealmSimManager.Instance.AddLogText(details);
    }

    /// <summary>
    /// Keeps the current garrison unless it exceeds the new cap.
    /// </summary>
    public void ModifySize(int change)
    {
        ModifySize( change, false);
    }

    /// <summary>
    /// change is used as the new size index, not added to the current size, and is clamped between
    /// index 0 and Large. Example: 5 becomes Large and −1 becomes index 0. ModifySize always makes
    /// a kingdom's capital Large before OnCitySizeUpdate resets the caps.
    /// </summary>
    public void ModifySize(int change, bool forceMilitarySize)
    {
        Size = (CitySize)Mathf.Max(0, Mathf.Min(((int)CitySize.Large), change));
        if (kingdom!=null && kingdom.Capital == this)
        {
            Size = CitySize.Large;
        }
        OnCitySizeUpdate(forceMilitarySize);
    }

    /// <summary>
    /// Use this rather than assigning Status when the stage object should redraw; a direct
    /// assignment skips the art and overhead refresh.
    /// </summary>
    public void ChangeCityStatus(CityStatus status)
    {
        Status = status;

        if (stageObject != null)
        {
            stageObject.UpdateCityArt();
            stageObject.RefreshOverheadTextAndGraphics();
        }
    }

    /// <summary>
    /// Sets the caps for food, wood, iron and stone from the current size; Wealth keeps its own
    /// maximum. The unit cap is the military maximum divided by MilitaryUnit.Amount, truncated.
    /// Forcing discards the garrison and buys a full new one from Wealth; otherwise only units
    /// beyond the cap are removed. Example: a military maximum of 250 with an Amount of 25 gives 10
    /// units.
    /// </summary>
    private void OnCitySizeUpdate(bool forceSetMilitary)
    {
        float dayMilitaryMax = 0;
        RealmSimVarData data = RealmSimManager.Instance.Variables.Data;
        if (stageObject != null)
        {
            stageObject.UpdateCityArt();
        }
        switch (Size)
        {
            case CitySize.Small:
                Food.ResourceMax = data.FoodResourceSmallCityMax;
                Wood.ResourceMax = data.WoodResourceSmallCityMax;
                Iron.ResourceMax = data.IronResourceSmallCityMax;
                Stone.ResourceMax = data.StoneResourceSmallCityMax;
                dayMilitaryMax = data.MilitaryResourceSmallCityMax;

                break;
            case CitySize.Medium:
                Food.ResourceMax = data.FoodResourceMediumCityMax;
                Wood.ResourceMax = data.WoodResourceMediumCityMax;
                Iron.ResourceMax = data.IronResourceMediumCityMax;
                Stone.ResourceMax = data.StoneResourceMediumCityMax;
                dayMilitaryMax = data.MilitaryResourceMediumCityMax;

                break;
            case CitySize.Large:
                Food.ResourceMax = data.FoodResourceLargeCityMax;
                Wood.ResourceMax = data.WoodResourceLargeCityMax;
                Iron.ResourceMax = data.IronResourceLargeCityMax;
                Stone.ResourceMax = data.StoneResourceLargeCityMax;
                dayMilitaryMax = data.MilitaryResourceLargeCityMax;

                break;
        }

        int myMax = (int)(dayMilitaryMax / MilitaryUnit.Amount);

        if (forceSetMilitary)
        {
            MilitaryUnits = new List<MilitaryUnit>();
            for (int i = 0; i < myMax; ++i)
            {
                AddMilitaryUnit();
            }
        }
        else if (myMax < MilitaryUnits.Count)
        {
            // Removes the units at the end of the list, which are the most recently appended by
            // AddMilitaryUnit.
            MilitaryUnits.RemoveRange(myMax, MilitaryUnits.Count - myMax);
        }
    }
    #endregion
}
