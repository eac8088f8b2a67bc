/*
 * Loads ruling houses from a JSON file, keeps them split into active and inactive lists, and
 * maintains a full matrix of how each house regards every other. On load every house starts
 * inactive with a newly generated ruler and spouse. SetNewHouseAsActive later gives one a county
 * seat, displacing that county's ruler when a reason is given. AdvanceDay drives the daily
 * simulation: it retires houses that lost their seat, updates houses and factions, and starts
 * coroutines that refresh reputations and look for plots. Opinion passes for ruler traits, kingdom
 * size and diplomacy run as coroutines that yield between houses, each clearing its own modifier
 * type before adding a new one so repeated passes replace values rather than pile them up.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

/// <summary>
/// One scene-wide component reached through Instance; the house roster, the opinion matrix and the
/// faction list all live in its fields.
/// </summary>
class SimHouseDataManager : MonoBehaviour
{
    // Ruling Houses

    // store all houses: active and inactive
    public Dictionary<ShortGuid, SimRulingHouse> Houses = new Dictionary<ShortGuid, SimRulingHouse>();
    // separate active and inactive houses - easier for when we have to loop through them all
    private List<SimRulingHouse> ActiveHouses = new List<SimRulingHouse>();
    private List<SimRulingHouse> InactiveHouses = new List<SimRulingHouse>();

    /// <summary>
    /// Returns the internal list itself rather than a copy, so callers see later changes and
    /// anything they add or remove alters the manager's own state.
    /// </summary>
    public IList<SimRulingHouse> GetActiveHouses ()
    {
        return ActiveHouses;
    }

    // How our active houses view one another
    public Dictionary<ShortGuid, Dictionary<ShortGuid, SimHouseReputationData>> HouseRep = new Dictionary<ShortGuid, Dictionary<ShortGuid, SimHouseReputationData>>();

    /// <summary>
    /// Factions enter this list through CreateFaction and leave through RemoveFaction; AdvanceDay
    /// runs UpdateLogic on each one daily.
    /// </summary>
    private List<SimFaction> _factions = new List<SimFaction>();
    public IList<SimFaction> Factions
    {
        get
        {
            return _factions;
        }
    }

    public int NextDayOfKingVsKingWarAllowed;
    public int NextDayOfEconomicWarAllowed;
    public int NextDayOfReligiousWarAllowed;
    public int NextDayOfResourceRaidAllowed;

    public int NextDayOfPlotToSteal;
    public int NextDayOfPlotToKidnap;
    public int NextDayOfPlotToMurder;

    /// <summary>
    /// NextUpdate is the day after which the next reputation refresh may start. doneUpdating is
    /// false while that refresh runs, and the Is... flags are true while their coroutines run, so a
    /// new pass is not started on top of an unfinished one.
    /// </summary>
    private int NextUpdate;
    private bool doneUpdating = true;
    private bool IsUpdatingOpinionsFromTraits;

    /// <summary>
    /// Day on or after which AdvanceDay may start the next plot check.
    /// </summary>
    private int NextDayToConsiderPlot;
    private bool IsCheckingForPlots;

    private static SimHouseDataManager _instance;

    /// <summary>
    /// Lazily finds the manager in the scene, caching the result in _instance.
    /// </summary>
    public static SimHouseDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(SimHouseDataManager)) as SimHouseDataManager;

                // While the game is shutting down no new object is created, so Instance can return
                // null then.
                if (_instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                {
                    // A missing manager is created by instantiating the Global prefab at the
                    // origin and taking the SimHouseDataManager component from it.
                    var newObj = Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
                    _instance = newObj.GetComponent<SimHouseDataManager>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Loading runs in Awake, so the roster and opinion matrix are filled before this component's
    /// OnEnable hooks the month-end event.
    /// </summary>
    public void Awake()
    {
        GetHouseDataFromFile();
    }

    public void OnEnable()
    {
        // Each month end starts a trait-based opinion pass; OnDisable removes the same handler so
        // a disabled manager stops receiving it.
        EventManager.Instance.OnEndOfMonth += AdjustOpinionsFromRulerTraits;
    }

    public void OnDisable()
    {
        EventManager.Instance.OnEndOfMonth -= AdjustOpinionsFromRulerTraits;
    }

    /// <summary>
    /// Makes liege the faction's leader and the other houses its vassals. The passed list is edited
    /// in place and then handed to SetVassals, so the caller's list ends up without the liege.
    /// </summary>
    public void CreateFaction(SimRulingHouse liege, List<SimRulingHouse> vassals)
    {
        SimFaction f = new SimFaction();
        _factions.Add(f);
        
        liege.Faction = f;
        f.Liege = liege;

        for (int i = 0; i < vassals.Count; i++)
        {
            if (vassals[i] == liege)
            {
                // Stepping i back keeps the next house from being skipped: with [A, L, B] and
                // liege L, removing index 1 leaves B at index 1, and i returns to 1 after the loop
                // increment.
                vassals.RemoveAt(i--);
                continue;
            }

            vassals[i].Faction = f;
        }

        f.SetVassals(vassals);
    }

    /// <summary>
    /// Drops the faction from the tracked list only; this method does not touch the Faction
    /// reference held by its houses.
    /// </summary>
    public void RemoveFaction(SimFaction f)
    {
        _factions.Remove(f);
    }

    /// <summary>
    /// Runs UpdateLogic on every reputation entry in the matrix, yielding after each observing
    /// house's row so the work spreads over frames.
    /// </summary>
    private IEnumerator UpdateReputations()
    {
        // If the previous refresh has not finished, this call only logs a warning and does
        // nothing.
        if (doneUpdating)
        {
            doneUpdating = false;
            foreach (KeyValuePair<ShortGuid, Dictionary<ShortGuid, SimHouseReputationData>> pairs in HouseRep)
            {
                foreach (KeyValuePair<ShortGuid, SimHouseReputationData> pair in pairs.Value)
                {
                    pair.Value.UpdateLogic();
                }
                yield return null;
            }
            doneUpdating = true;
        }
        else
        {
            Debug.LogWarning("We're running update on our Opinion logic slower than we are calling it");
        }
    }

    private void AdjustOpinionsFromRulerTraits()
    {
        // A month end that arrives while the previous trait pass is still running is ignored.
        if (IsUpdatingOpinionsFromTraits == false)
            StartCoroutine(_UpdateOpinionsFromTrailts());
    }

    public void UpdateKingdomSizeOpinions(SimRulingHouse house)
    {
        // Starts a new run on every call; there is no guard against overlapping runs for the same
        // house.
        StartCoroutine(KingdomSizeRoutine(house));
    }

    /// <summary>
    /// Clears every active house's PowerHungry opinion of the given house, then, for a faction
    /// leader with more than eight vassals, gives the vassals a new PowerHungry penalty that grows
    /// with faction size.
    /// </summary>
    private IEnumerator KingdomSizeRoutine(SimRulingHouse house)
    {
        int counter = 0;
        for (int i = 0; i < ActiveHouses.Count; i++)
        {
            SimRulingHouse otherH = ActiveHouses[i];
            // The matrix holds an entry for every ordered pair of loaded houses, including a
            // house's view of itself, so this lookup works for any active house.
            HouseRep[otherH.UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.PowerHungry);
            // Post-increment means the yield happens when counter was already 31, that is after 32
            // houses, and then counting restarts at zero.
            if (counter++ > 30)
            {
                counter = 0;
                yield return null;
            }
        }
        // Only leaders with at least nine vassals are penalised.
        if (house.IsFactionLeader && house.Faction.Vassals.Count > 8)
        {
            List<RulerTraitsEnum> rebelTraits = new List<RulerTraitsEnum>();
            rebelTraits.Add(RulerTraitsEnum.Skeptic);
            rebelTraits.Add(RulerTraitsEnum.Strategist);
            rebelTraits.Add(RulerTraitsEnum.Stubborn);
            rebelTraits.Add(RulerTraitsEnum.Treacherous);
            rebelTraits.Add(RulerTraitsEnum.Tyrant);
            rebelTraits.Add(RulerTraitsEnum.Ambitious);
            rebelTraits.Add(RulerTraitsEnum.BattlefieldLeader);
            rebelTraits.Add(RulerTraitsEnum.Greedy);

            List<RulerTraitsEnum> submissiveTraits = new List<RulerTraitsEnum>();
            submissiveTraits.Add(RulerTraitsEnum.Content);
            submissiveTraits.Add(RulerTraitsEnum.Honorable);
            submissiveTraits.Add(RulerTraitsEnum.Pacifist);
            submissiveTraits.Add(RulerTraitsEnum.Submissive);

            for (int i = 0; i < house.Faction.Vassals.Count; i++)
            {
                SimRulingHouse otherH = house.Faction.Vassals[i];
                // Vassals for whom the submissive-trait check returns false are the ones
                // penalised; those for whom it returns true are skipped.
                if (otherH.CheckIfRulerHasTraits(submissiveTraits) == false)
                {
                    OpinionModifier mod = HouseRep[otherH.UNIQUE_ID][house.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.PowerHungry);
                    // The penalty equals the vassal count: with 10 vassals the new modifier drops
                    // by 10, and a vassal passing the rebel-trait check has that result doubled.
                    mod.CurrentValue -= house.Faction.Vassals.Count;
                    if (otherH.CheckIfRulerHasTraits(rebelTraits))
                    {
                        mod.CurrentValue *= 2;
                    }
                }
                // counter carries over from the first loop, and this loop yields on a lower
                // threshold.
                if (counter++ > 20)
                {
                    counter = 0;
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// For each active house, sums six opinion values over all traits of its ruler and writes them
    /// as modifiers on cities, counties and the opinion matrix, yielding once per house.
    /// </summary>
    private IEnumerator _UpdateOpinionsFromTrailts()
    {
        IsUpdatingOpinionsFromTraits = true;
        for (int i = 0; i < ActiveHouses.Count; i++)
        {
            SimRulingHouse house = ActiveHouses[i];
            RulerPerson leader = house.PersonInCharge;
            int opinionFromVassal = 0;
            int opinionFromLiege = 0;
            int civilianOpinion = 0;
            int generalOpinion = 0;
            int opinionTowardsVassals = 0;
            int opinionTowardsLiege = 0;

            // Traits are copied to a list so they can be walked by index; each sum starts at zero,
            // so a ruler with no traits contributes zero everywhere.
            List<KeyValuePair<RulerTraitsEnum, RulerTraits>> traits = leader.Stats.Traits.ToList<KeyValuePair<RulerTraitsEnum, RulerTraits>>();
            for (int j = 0; j < traits.Count; j++)
            {
                opinionFromVassal += traits[j].Value.OpinionFromVassal;
                opinionFromLiege += traits[j].Value.OpinionFromLiege;
                civilianOpinion += traits[j].Value.CivilianOpinion;
                generalOpinion += traits[j].Value.GeneralOpinion;
                opinionTowardsVassals += traits[j].Value.OpinionTowardsVassals;
                opinionTowardsLiege += traits[j].Value.OpinionTowardsLiege;
            }
            // CIVILIAN OPINION
            List<CityDetails> cities = house.GetCities();
            // Civilian opinion is written to each city the house owns even when the sum is zero or
            // negative, replacing last month's value.
            for (int j = 0; j < cities.Count; j++)
            {
                cities[j].ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.TraitCivilianOpinion);
                OpinionModifier mod = cities[j].ReputationWithRulers.AddOpinionMod(OpinionModifierEnum.TraitCivilianOpinion);
                mod.CurrentValue = civilianOpinion;
            }
            // GENERAL OPINION
            if (generalOpinion > 0)
            {
                // General opinion is only applied when positive, and only when the house has a
                // seat to locate its kingdom.
                CityDetails seat = house.Seat;
                if (seat != null)
                {
                    for (int j = 0; j < seat.kingdom.counties.Count; j++)
                    {
                        // Counties the house rules itself are skipped; every other county of the
                        // seat's kingdom gets the modifier.
                        if (seat.kingdom.counties[j].Ruler != house)
                        {
                            // Counties start without an entry for this house, so one is created
                            // before its modifier is replaced.
                            if (seat.kingdom.counties[j].ReputationWithFaction.ContainsKey(house.UNIQUE_ID) == false)
                            {
                                SimHouseReputationData data = new SimHouseReputationData();
                                data.Us = house;
                                data.Them = seat.kingdom.counties[j].Ruler;
                                seat.kingdom.counties[j].ReputationWithFaction[house.UNIQUE_ID] = data;
                            }
                            seat.kingdom.counties[j].ReputationWithFaction[house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.TraitGeneralOpinion);

                            OpinionModifier mod = seat.kingdom.counties[j].ReputationWithFaction[house.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.TraitGeneralOpinion);
                            mod.CurrentValue = generalOpinion;

                            // HouseRep[ruler][house] is the county ruler's view of this house, so
                            // the same value is mirrored into the house matrix.
                            HouseRep[seat.kingdom.counties[j].Ruler.UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.TraitGeneralOpinion);
                            // The HouseRep modifier is re-added with generalOpinion copied into
                            // it, like the county reputation above.
                            OpinionModifier houseMod = HouseRep[seat.kingdom.counties[j].Ruler.UNIQUE_ID][house.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.TraitGeneralOpinion);
                            houseMod.CurrentValue = generalOpinion;
                        }
                    }
                    // Counties in neighbouring kingdoms are all updated, with no check for the
                    // house's own rule.
                    for (int j = 0; j < seat.kingdom.Neighbors.Count; j++)
                    {
                        for (int k = 0; k < seat.kingdom.Neighbors[j].counties.Count; k++)
                        {
                            if (seat.kingdom.Neighbors[j].counties[k].ReputationWithFaction.ContainsKey(house.UNIQUE_ID) == false)
                            {
                                SimHouseReputationData data = new SimHouseReputationData();
                                data.Us = house;
                                data.Them = seat.kingdom.Neighbors[j].counties[k].Ruler;
                                seat.kingdom.Neighbors[j].counties[k].ReputationWithFaction[house.UNIQUE_ID] = data;
                            }
                            seat.kingdom.Neighbors[j].counties[k].ReputationWithFaction[house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.TraitGeneralOpinion);

                            OpinionModifier mod = seat.kingdom.Neighbors[j].counties[k].ReputationWithFaction[house.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.TraitGeneralOpinion);
                            mod.CurrentValue = generalOpinion;

                            HouseRep[seat.kingdom.Neighbors[j].counties[k].Ruler.UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.TraitGeneralOpinion);
                            OpinionModifier houseMod = HouseRep[seat.kingdom.Neighbors[j].counties[k].Ruler.UNIQUE_ID][house.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.TraitGeneralOpinion);
                            houseMod.CurrentValue = generalOpinion;
                        }
                    }
                }
            }
            // FROM/TOWARDS LIEGE/VASSAL
            if (house.IsFactionLeader)
            {
                // A leader's trait sums apply to each vassal relationship in both directions, but
                // only when positive.
                if (opinionTowardsVassals > 0)
                {
                    for (int j = 0; j < house.Faction.Vassals.Count; j++)
                    {
                        HouseRep[house.UNIQUE_ID][house.Faction.Vassals[j].UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.TraitOpinionTowardVassal);

                        OpinionModifier mod = HouseRep[house.UNIQUE_ID][house.Faction.Vassals[j].UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.TraitOpinionTowardVassal);
                        mod.CurrentValue = opinionTowardsVassals;
                    }
                }

                // This writes into each vassal's view of the leader, whereas the block above
                // writes the leader's view of each vassal.
                if (opinionFromVassal > 0)
                {
                    for (int j = 0; j < house.Faction.Vassals.Count; j++)
                    {
                        HouseRep[house.Faction.Vassals[j].UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.TraitOpinionFromVassal);

                        OpinionModifier mod = HouseRep[house.Faction.Vassals[j].UNIQUE_ID][house.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.TraitOpinionFromVassal);
                        mod.CurrentValue = opinionFromVassal;
                    }
                }
            }
            else
            {
                if (opinionTowardsLiege > 0)
                {
                    // These checks only log; the lookups that follow run either way.
                    if (!HouseRep.ContainsKey(house.UNIQUE_ID))
                    {
                        Debug.LogError("somehow we don't know anything about this house");
                    }
                    else if (!HouseRep[house.UNIQUE_ID].ContainsKey(house.Faction.Liege.UNIQUE_ID))
                    {
                        Debug.LogError("somehow we don't know anything about this house's liege");
                    }
                    HouseRep[house.UNIQUE_ID][house.Faction.Liege.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.TraitOpinionTowardLiege);

                    OpinionModifier mod = HouseRep[house.UNIQUE_ID][house.Faction.Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.TraitOpinionTowardLiege);
                    mod.CurrentValue = opinionTowardsLiege;
                }
                if (opinionFromLiege > 0)
                {
                    // The liege's view of this house.
                    HouseRep[house.Faction.Liege.UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.TraitOpinionFromLiege);

                    OpinionModifier mod = HouseRep[house.Faction.Liege.UNIQUE_ID][house.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.TraitOpinionFromLiege);
                    mod.CurrentValue = opinionFromLiege;
                }
            }
            // One house per frame keeps a full monthly pass from stalling a single frame.
            yield return null;
        }
        IsUpdatingOpinionsFromTraits = false;
        yield return null;
    }

    /// <summary>
    /// Runs once per simulated day: periodic reputation refresh, plot updates, seat loss and house
    /// logic, faction logic, then the plot check.
    /// </summary>
    public void AdvanceDay()
    {
        // Strictly greater means a refresh on day 1 sets NextUpdate to 11, so the next one starts
        // on day 12.
        if (WorldInfo.Instance.CurrentDaySinceStartOfTime > NextUpdate)
        {
            NextUpdate = WorldInfo.Instance.CurrentDaySinceStartOfTime + 10;
            StartCoroutine(UpdateReputations());
        }

        DynamicDataManager.Instance.UpdateActivePlots();
        // A house without a seat leaves its faction if it is a vassal (a leader keeps its faction)
        // and moves to the inactive list.
        for (int i = 0; i < ActiveHouses.Count; i++)
        {
            SimRulingHouse house = ActiveHouses[i];
            if (house.Seat == null)
            {
                if (house.Faction != null && house.IsFactionLeader == false)
                {
                    house.Faction.RemoveVassal(house);
                }
                SetHouseAsInactive(house);
                ActiveHouses.Remove(house);
                // Stepping i back after removal keeps the house that shifted into this index from
                // being skipped.
                i--;
                continue;
            }
            house.UpdateLogic();
        }
        for (int i = 0; i < _factions.Count; i++)
        {
            _factions[i].UpdateLogic();
        }

        if (!IsCheckingForPlots && WorldInfo.Instance.CurrentDaySinceStartOfTime >= NextDayToConsiderPlot)
        {
            // Random.Range with integers excludes the upper bound, so the next check is 4 to 7
            // days later.
            NextDayToConsiderPlot = WorldInfo.Instance.CurrentDaySinceStartOfTime + UnityEngine.Random.Range(4, 8);
            StartCoroutine(CheckForNewPlots());
        }
    }

    /// <summary>
    /// Yields the value each active house's CheckForPlots returns, one house per step, and clears
    /// the flag when all have been visited.
    /// </summary>
    private IEnumerator CheckForNewPlots()
    {
        IsCheckingForPlots = true;
        for (int i = 0; i < ActiveHouses.Count; i++)
        {
            SimRulingHouse house = ActiveHouses[i];
            yield return house.CheckForPlots();
        }
        IsCheckingForPlots = false;
        yield return null;
    }

    /// <summary>
    /// Reads houses.json, splits it into top-level JSON objects by counting braces, builds an
    /// inactive house for each, then creates the full opinion matrix.
    /// </summary>
    private void GetHouseDataFromFile()
    {
        int levelCounter = 0;
        StreamReader reader = new StreamReader(SystemsManager.Instance.DATA_FOLDER + "WorldSim/houses.json");
        string allText = reader.ReadToEnd();
        
        List<string> jsonObjects = new List<string>();
        StringBuilder jsonString = new StringBuilder();
        // For [{"a":{"b":1}},{"c":2}] the depth goes 1, 2, 1, 0, so the first object is captured
        // whole; the comma and brackets at depth 0 only reset the builder.
        foreach (char x in allText)
        {
            if (x == '{')
            {
                levelCounter++;
            }
            else if (x == '}')
            {
                levelCounter--;
            }
            jsonString.Append(x);
            // Text between objects, such as newlines, commas or array brackets, is discarded.
            if (levelCounter == 0 && x != ' ')
            {
                // Only a closing brace that brings the depth back to zero completes an object;
                // other depth-zero characters just restart the builder.
                if (x == '}')
                {
                    jsonObjects.Add(jsonString.ToString());
                }
                jsonString = new StringBuilder();
            }
        }

        for (int i = 0; i < jsonObjects.Count; i++) {
            // Objects that deserialize to null are skipped without creating a house.
            SimHouseData simHouseData = JsonConvert.DeserializeObject<SimHouseData>(jsonObjects[i]);
            if (simHouseData != null) {
                SimRulingHouse house = new SimRulingHouse();

                // An empty religion is replaced by a random one; a null religion is left as it is.
                if (simHouseData.Religion == string.Empty) {
                    simHouseData.Religion = ReligionDataManager.Instance.GetRandomReligion().Name;
                }

                // A missing banner falls back to the house name lowercased and trimmed.
                if (simHouseData.Banner == null || simHouseData.Banner == string.Empty) {
                    simHouseData.Banner = simHouseData.HouseName.ToLowerInvariant().Trim();
                }

                // The palette is two pixels wide and reads Colors[0] and Colors[1]; a Colors
                // array holding a single entry uses Colors[0] for both pixels.
                if (simHouseData.Colors != null && simHouseData.Colors.Length > 0) {
                    simHouseData.Palette = new Texture2D(2, 1);
                    simHouseData.Palette.SetPixel(0, 0, Utility.HexToColor(simHouseData.Colors[0]));
                    simHouseData.Palette.SetPixel(1, 0, Utility.HexToColor(simHouseData.Colors[simHouseData.Colors.Length > 1 ? 1 : 0]));
                }

                house.SetData(simHouseData);
                house.HouseName = simHouseData.HouseName;

                // A later house with the same UNIQUE_ID overwrites this slot, yet each one is
                // still added to InactiveHouses.
                Houses[house.UNIQUE_ID] = house;
                InactiveHouses.Add(house);
                // Every loaded house gets a ruler and spouse now, even though it starts inactive.
                ForceSetNewLeader(house);
                CodexDatabase.Instance.UpdateCodexEntry(house.Data.HouseName, house.Data.CodexEntry);
            }
        }

        // HouseRep[a][b] holds house a's view of house b; all loaded houses get an entry for every
        // house, themselves included, so an N-house file yields N times N entries.
        foreach (KeyValuePair<ShortGuid, SimRulingHouse> pair in Houses)
        {
            HouseRep[pair.Key] = new Dictionary<ShortGuid, SimHouseReputationData>();
            foreach (KeyValuePair<ShortGuid, SimRulingHouse> pair2 in Houses)
            {
                SimHouseReputationData data = new SimHouseReputationData();
                data.Us = pair.Value;
                data.Them = pair2.Value;
                HouseRep[pair.Key][pair2.Key] = data;
            }
        }

        // Runs only after the roster and the matrix are complete.
        DynamicDataManager.Instance.LoadingCounter++;
    }

    /// <summary>
    /// Removes PowerHungry opinions in both directions between this house and every other, then
    /// adds it to the inactive list.
    /// </summary>
    public void SetHouseAsInactive(SimRulingHouse house)
    {
        foreach(KeyValuePair<ShortGuid, SimHouseReputationData> data in HouseRep[house.UNIQUE_ID])
        {
            data.Value.RemoveOpinionsByType(OpinionModifierEnum.PowerHungry);
            HouseRep[data.Key][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.PowerHungry);
        }
        // Callers remove the house from ActiveHouses themselves, after this call.
        InactiveHouses.Add(house);
    }

    public void ForceSetNewLeader(SimRulingHouse house)
    {
        // The ruler is male and 16 to 32 years old, since the integer Random.Range excludes its
        // upper bound.
        house.SetPersonInCharge(PopulationManager.Instance.CreateNewMemberOfHouse(house, string.Empty, string.Empty, SexEnum.MALE, ShortGuid.Empty, ShortGuid.Empty, UnityEngine.Random.Range(16, 33)));
        // The spouse is 16 to 22 with generated names carrying a random numeric suffix; the two
        // are then linked as each other's spouse.
        PersonData spouse = PopulationManager.Instance.CreateNewMemberOfHouse(house, "girl" + UnityEngine.Random.Range(0, 50000), "girlLastN" + UnityEngine.Random.Range(0, 50000), SexEnum.FEMALE, ShortGuid.Empty, ShortGuid.Empty, UnityEngine.Random.Range(16, 23));
        house.PersonInCharge.Spouse = spouse;
        spouse.Spouse = house.PersonInCharge;
    }

    public SimRulingHouse SetNewHouseAsActive(CityDetails cityDetails, ReasonForNewHouse reason)
    {
        return SetNewHouseAsActive(cityDetails, reason, null);
    }

    /// <summary>
    /// Moves an inactive house, chosen at random or given, onto the county, displacing the current
    /// ruler first when a reason is given.
    /// </summary>
    public SimRulingHouse SetNewHouseAsActive(CityDetails cityDetails, ReasonForNewHouse reason, SimRulingHouse activatedHouse)
    {
        if (InactiveHouses.Count > 0) {
            // Returns null if the given house is already active; a null argument never matches, so
            // it falls through to a random pick.
            if (ActiveHouses.Contains(activatedHouse))
            {
                return null;
            }
            // Range excludes the upper bound, so the random index is always valid for the inactive
            // list.
            int index = (activatedHouse == null) ? UnityEngine.Random.Range(0, InactiveHouses.Count) : InactiveHouses.IndexOf(activatedHouse);
            SimRulingHouse house = InactiveHouses[index];

            // Every opinion this house holds, and below every opinion held about it, is wiped so
            // the house starts with a clean slate.
            foreach(KeyValuePair<ShortGuid, SimHouseReputationData> pair in HouseRep[house.UNIQUE_ID])
            {
                pair.Value.RemoveAllOpinions();
            }
            foreach(KeyValuePair<ShortGuid, Dictionary<ShortGuid, SimHouseReputationData>> pair in HouseRep)
            {
                pair.Value[house.UNIQUE_ID].RemoveAllOpinions();
            }

            // With no reason, or no current ruler, the county changes hands without displacing
            // anyone.
            if (reason != ReasonForNewHouse.None && cityDetails.Ruler != null)
            {
                if (cityDetails.Ruler.Seat == cityDetails)
                {
                    // The county was the ruler's seat and only holding, so the ruler loses
                    // everything and becomes inactive.
                    if (cityDetails.Ruler.Holdings.Count == 0)
                    {
                        if (reason == ReasonForNewHouse.Revolt)
                        {
                            CodexDatabase.Instance.UpdateCodexEntry(cityDetails.Ruler.HouseName, CodexDatabase.Instance.Variables.GetVariable("RevoltSuccessRulerSetAsInactive"));
                        }
                        if (cityDetails.kingdom.Capital == cityDetails)
                        {
                            // If the seat was the kingdom's capital, a leader with vassals hands
                            // leadership to a random vassal, while a vassal just leaves its
                            // faction.
                            if (cityDetails.Ruler.IsFactionLeader)
                            {
                                if (cityDetails.Ruler.Faction.Vassals.Count > 0)
                                {
                                    SimRulingHouse newLiege = cityDetails.Ruler.Faction.Vassals[UnityEngine.Random.Range(0, cityDetails.Ruler.Faction.Vassals.Count)];
                                    cityDetails.Ruler.Faction.Liege = newLiege;
                                }
                            }
                            else
                            {
                                cityDetails.Ruler.Faction.OnVassalExit(cityDetails.Ruler, false);
                            }
                        }

                        SetHouseAsInactive(cityDetails.Ruler);
                        ActiveHouses.Remove(cityDetails.Ruler);
                        Debug.LogError("Activated a new house but we gotta figure out what to do with their faction");
                    }
                    else
                    {
                        // A ruler with other holdings survives and only loses this seat.
                        if (reason == ReasonForNewHouse.Revolt)
                        {
                            string text = CodexDatabase.Instance.Variables.GetVariable("RevoltSuccessRulerSeatMovedToHolding");
                            text = text.Replace("[newSeat]", cityDetails.Ruler.Seat.CityName);
                            CodexDatabase.Instance.UpdateCodexEntry(cityDetails.Ruler.HouseName, text);
                        }
                        cityDetails.Ruler.RemoveHolding(cityDetails.Ruler.Seat);
                    }
                }
                else
                {
                    // don't think we get here yet
                    Debug.LogError("I dont think we should get here? Is it possible");
                    cityDetails.Ruler.RemoveHolding(cityDetails);
                }
            }

            // The ruler is set before SetSeat, and the list swap uses the index found earlier, so
            // the chosen house leaves the inactive list.
            cityDetails.Ruler = house;
            ActiveHouses.Add(house);
            InactiveHouses.RemoveAt(index);
            house.SetSeat(cityDetails);
            // Faction search only runs for houses gaining a seat for a reason.
            if (reason != ReasonForNewHouse.None) {
                SearchForPotentialAlliesAndFormFaction(house);
            }
            EventManager.Instance.TriggerWorldEventSent(WorldEvent.NewHouseGainsSeat, house, null);
            return house;
        }
        Debug.LogWarning("We don't have any extra houses to use! Something is seriously wrong! Make sure houses.json has AT LEAST the number of houses equal to number of counties + 1 in game");
        return null;
    }

    /// <summary>
    /// For every ordered pair of distinct active houses, replaces the DiplomacyOpinion modifier
    /// with one derived from the other ruler's Governance, yielding once per observing house.
    /// </summary>
    private IEnumerator _diplomacyOpinionUpdate()
    {
        for (int i = 0; i < ActiveHouses.Count; i++)
        {
            // Any exception ends the current house's row silently; the loop still moves to the
            // next house on the next frame.
            try
            {
                SimRulingHouse us = ActiveHouses[i];
                for (int j = 0; j < ActiveHouses.Count; j++)
                {
                    if (i == j)
                        continue;
                    SimRulingHouse them = ActiveHouses[j];
                    HouseRep[us.UNIQUE_ID][them.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.DiplomacyOpinion);
                    OpinionModifier mod = HouseRep[us.UNIQUE_ID][them.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.DiplomacyOpinion);
                    // The value is computed from the Governance of them and the value the new
                    // modifier holds straight after AddOpinionMod.
                    mod.CurrentValue = (them.PersonInCharge.Stats.Governance / mod.CurrentValue);
                }
            }
            catch (Exception) { }
            yield return null;
        }
    }

    public void UpdateDiplomacyOpinions()
    {
        StartCoroutine(_diplomacyOpinionUpdate());
    }

    public void SearchForPotentialAlliesAndFormFaction(SimRulingHouse house)
    {
        if (house.IsFactionLeader && house.Seat.kingdom != null)
        {
            for (int i = 0; i < house.Seat.kingdom.counties.Count; i++)
            {
                CityDetails county = house.Seat.kingdom.counties[i];
                if (county.Ruler != house && county.Ruler.IsFactionLeader && county.Ruler.Faction.Vassals.Count == 0)
                {
                    if (GetReputationDataOfTwoHouses(county.Ruler, house).GetRelationshipStatus() >= 0)
                    {
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns A's view of B, or null when either house has no entry in the matrix.
    /// </summary>
    public SimHouseReputationData GetReputationDataOfTwoHouses(SimRulingHouse A, SimRulingHouse B)
    {
        if (HouseRep.ContainsKey(A.UNIQUE_ID) == false || HouseRep[A.UNIQUE_ID].ContainsKey(B.UNIQUE_ID) == false)
        {
            return null;
        }
        return HouseRep[A.UNIQUE_ID][B.UNIQUE_ID];
    }

    /////////////
    /// house opinion. Sorted big to small
    public List<SimHouseReputationData> GetHouseRepBetweenOtherHousesSorted(SimRulingHouse house)
    {
        // Insertion sort by Rep, largest first; the row includes the house's view of itself.
        List<SimHouseReputationData> sorted = new List<SimHouseReputationData>();
        foreach (KeyValuePair<ShortGuid, SimHouseReputationData> pair in HouseRep[house.UNIQUE_ID])
        {
            bool placed = false;
            for (int i = 0; i < sorted.Count; i++)
            {
                // Using >= puts a new entry ahead of equal ones: Reps 5, 9, 5 in that order give
                // 9, then the second 5, then the first 5.
                if (pair.Value.Rep >= sorted[i].Rep)
                {
                    placed = true;
                    sorted.Insert(i, pair.Value);
                    break;
                }
            }
            if (placed == false)
                sorted.Add(pair.Value);
        }
        return sorted;
    }

    public List<SimClaimToLand> GetClaims(SimRulingHouse ourHouse)
    {
        List<SimClaimToLand> claims = new List<SimClaimToLand>();
        return claims;
    }

    public void CheckForVassalRebellions(Kingdom kingdom)
    {
    }

    public void CheckForCivilianRebellion(CityDetails county)
    {
    }

    public void DoReligiousConversion(SimRulingHouse house)
    {
    }

    public void InitiatePlots(Kingdom kingdom)
    {
    }
}

/// <summary>
/// Settings for one kind of plot as public fields that map onto JSON; trait, wealth-category and
/// category names are kept as strings rather than enum values.
/// </summary>
public class SimPlotDataJsonObject
{
    public string[] DisqualifyingTraits;

    public int RequiredTargetOpinion;
    public string[] RequiredWealthCategory;
    public int RequiredSchemingValue;
    public int NumAllowedAtOnce;

    public int GlobalYearCooldown;
    public int PersonalYearCooldown;

    public int SuccessChancePlotterSchemingValue;
    public int SuccessChanceSchemingValueMultiplier;

    public string[] TraitsThatAddToSuccessChance;
    public string[] TraitsThatSubtractSuccessChance;

    public string[] QuestNodes;
    public string[] QuestsFromSuccess;
    public string[] QuestsFromFailure;

    public int WealthPlotterChangeOnSuccess;
    public int WealthPlotterChangeOnFailure;

    public int WealthTargetChangeOnSuccess;
    public int WealthTargetChangeOnFailure;

    public string SimPlotCategory;
}
