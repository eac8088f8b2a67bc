/*
 * Models one ruling house in a realm simulation: its seat and extra holdings, its current ruler,
 * its laws, and how other houses regard it. Opinions live in the shared
 * SimHouseDataManager.HouseRep table, indexed first by one house's UNIQUE_ID and then by
 * another's; most methods here read or rewrite those entries. The constructor subscribes the house
 * to EventManager law and year-end events, so each house reacts when its liege changes laws.
 * UpdateLogic builds land claims for a king, groups every eligible claim by the opposing faction's
 * liege and starts at most one war per call. CheckForPlots, military strength and the war and plot
 * cooldown days decide whether plots or wars may start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Collections.ObjectModel;

public class SimRulingHouse
{
    #region Logic Data
    /// <summary>
    /// Random per house, set in the constructor; used as the key on both sides of every HouseRep
    /// lookup and in the Houses table that StartAWar's defender is taken from.
    /// </summary>
    public ShortGuid UNIQUE_ID;
    /// <summary>
    /// Empty until GetHouseFlagImage first runs, which then fills it from Data.Banner.
    /// </summary>
    public string HouseFlagName = string.Empty;
    /// <summary>
    /// -1 means no fallback flag has been picked yet; GetHouseFlagImage stores a random list index
    /// here the first time it needs one.
    /// </summary>
    public int HouseFlagIndex = -1;

    /// <summary>
    /// Cities held besides the Seat; GetCities and the non-faction strength sum add the Seat
    /// separately.
    /// </summary>
    private List<CityDetails> _Holdings = new List<CityDetails>();


    /// <summary>
    /// The constructor sets all four flags to false, so IsAnyAiLogicFrozen and StartAWar can index
    /// them without a missing-key check.
    /// </summary>
    public Dictionary<AiLogicFrozenEnum, bool> AiLogicFrozen = new Dictionary<AiLogicFrozenEnum, bool>();

    /// <summary>
    /// Read by OnEndOfYear before being overwritten there, so each year-end decision uses the value
    /// stored at the previous year-end.
    /// </summary>
    public bool HaveWeBeenToWarThisYear = false;

    /// <summary>
    /// A day number; UpdateLogic evaluates claims only once the current day is strictly greater,
    /// and StartAWar pushes it forward by the personal war cooldown.
    /// </summary>
    public int NextDayAnyWarAllowed;

    public LawsOfLand Laws = new LawsOfLand();

    public bool NonAggressionPactListDirty = true;

    private List<SimRulingHouse> NonAgressionPactList = new List<SimRulingHouse>();

    #endregion


    #region Properties
    public SimHouseData Data { get; protected set; }

    public CityDetails Seat { get; protected set; }

    /// <summary>
    /// Each read wraps the live list in a new read-only view; callers cannot add or remove through
    /// it, but they see later changes to _Holdings.
    /// </summary>
    public ReadOnlyCollection<CityDetails> Holdings
    {
        get { return new ReadOnlyCollection<CityDetails>(_Holdings); }
    }

    public GuildReputation GuildReputation { get; protected set; }

    /// <summary>
    /// The flag is resolved by name first. When the name is not a key in HouseFlag, a random entry
    /// of HouseFlagList is chosen once and its index cached, so the same fallback flag comes back
    /// on every later call.
    /// </summary>
    public Sprite GetHouseFlagImage()
    {
        // Lazy fill: an empty name is replaced by the house data's banner on first use, so Data
        // must be set before this is called.
        if (HouseFlagName == string.Empty)
        {
            HouseFlagName = Data.Banner;
        }

        if (!DynamicDataManager.Instance.HouseFlag.ContainsKey(HouseFlagName))
        {
            if (HouseFlagIndex == -1)
            {
                HouseFlagIndex = UnityEngine.Random.Range(0, DynamicDataManager.Instance.HouseFlagList.Count);
            }

            return DynamicDataManager.Instance.HouseFlagList[HouseFlagIndex].Art;
        }

        return DynamicDataManager.Instance.HouseFlag[HouseFlagName].Art;
    }

    /// <summary>
    /// The city's Ruler is set to this house even if it is already held; a repeated add does not
    /// duplicate the entry in the list.
    /// </summary>
    public void AddHolding(CityDetails c)
    {
        c.Ruler = this;
        if (!_Holdings.Contains(c))
        {
            _Holdings.Add(c);
        }
        
    }

    /// <summary>
    /// IndexOf returns -1 when the city is not held, and the index overload ignores negative
    /// values, so removing an unknown city does nothing. The city's Ruler field is left unchanged.
    /// </summary>
    public void RemoveHolding(CityDetails c)
    {
        RemoveHolding(_Holdings.IndexOf(c));
    }

    public void RemoveHolding(int index)
    {
        if (index >= 0)
        {
            _Holdings.RemoveAt(index);
        }
    }

    public SimFaction Faction { get; set; }

    public string HouseName { get; set; }

    public RulerPerson PersonInCharge { get; protected set; }
    /// <summary>
    /// Follows the current ruler's religion, so it changes whenever SetPersonInCharge swaps the
    /// ruler.
    /// </summary>
    public ReligionDetails MajorReligion
    {
        get
        {
            return PersonInCharge.Religion;
        }
    }


    /// <summary>
    /// These four day numbers gate the plot categories in CheckIfPlotTypeAllowed; a plot is allowed
    /// once the current day reaches the stored value.
    /// </summary>
    public int DayNextPlotToStealAllowed { get; set; }
    public int DayNextPlotToKidnapAllowed { get; set; }
    public int DayNextPlotToMurderAllowed { get; set; }
    public int DayNextPlotToRebel { get; set; }



    #endregion

    public SimRulingHouse()
    {
        // Cast from a fresh Guid, so every house built gets a distinct key.
        UNIQUE_ID = (ShortGuid)System.Guid.NewGuid();
        GuildReputation = new GuildReputation();

        // Zero means each plot category is allowed from day 0.
        DayNextPlotToStealAllowed = 0;
        DayNextPlotToKidnapAllowed = 0;
        DayNextPlotToMurderAllowed = 0;
        DayNextPlotToRebel = 0;

        // Logic
        AiLogicFrozen[AiLogicFrozenEnum.HouseCannotBecomeInvolvedInWar] = false;
        // All four flags are created here so IsAnyAiLogicFrozen and StartAWar find the keys.
        AiLogicFrozen[AiLogicFrozenEnum.HouseCannotLoseLand] = false;
        AiLogicFrozen[AiLogicFrozenEnum.RulerCannotDie] = false;
        AiLogicFrozen[AiLogicFrozenEnum.ReligionLocked] = false;

        // Every house subscribes to every house's law changes; each handler then filters for
        // changes made by this house's own liege.
        EventManager.Instance.OnVassalTaxesChanged += OnVassalTaxesChanged;
        EventManager.Instance.OnVassalLeviesChanged += OnVassalLeviesChanged;
        EventManager.Instance.OnHouseSuccessionLawChanged += OnHouseSuccessionLawChanged;
        EventManager.Instance.OnEndOfYear += OnEndOfYear;

        // Random.Range with int arguments excludes the upper bound, so each size gets one of the
        // first three SimSizeEnum values, 0 to 2, and succession law gets one of values 0 to 3.
        SetVassalTaxes((SimSizeEnum)Random.Range(0, 3));
        SetCivilianTaxes((SimSizeEnum)Random.Range(0, 3));
        SetVassalLevies((SimSizeEnum)Random.Range(0, 3));
        SetPersonalLevies((SimSizeEnum)Random.Range(0, 3));
        SetHouseSuccessionLaw((HouseSuccessionRules)Random.Range(0, 4));
    }

    /// <summary>
    /// Nothing is propagated for a house without a seat. Otherwise the seat and every holding are
    /// told to recompute, and a faction leader also passes its ruler to each vassal's ruler so they
    /// can react to the liege's faith.
    /// </summary>
    public void OnRulersFaithChanged()
    {
        if (Seat != null)
        {
            Seat.OnRulerFaithChanged();
            foreach (var c in Holdings)
            {
                c.OnRulerFaithChanged();
            }

            if (IsFactionLeader)
            {
                foreach (var vassal in Faction.Vassals)
                {
                    vassal.PersonInCharge.OnLiegeFaithChanged(PersonInCharge);
                }
            }

        }
    }

    /// <summary>
    /// Swaps the ruler and rebuilds the opinions that depend on who rules: marriage ties from the
    /// old ruler, the new ruler's faith, diplomacy and governance opinions from faction houses, and
    /// culture opinions with the other county rulers in the seat's kingdom. Faith and culture
    /// updates assume a non-null person.
    /// </summary>
    public void SetPersonInCharge(RulerPerson person)
    {

        // Marriage-tie modifiers are removed in both directions between this house and the old
        // ruler's spouse's family house; this path reads the old ruler's spouse and family without
        // a null check.
        if (PersonInCharge != null)
        {
            SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][PersonInCharge.Spouse.Family.FamilyHouseId].RemoveOpinionsByType(OpinionModifierEnum.MarriageTies);
            SimHouseDataManager.Instance.HouseRep[PersonInCharge.Spouse.Family.FamilyHouseId][UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.MarriageTies);
        }
        PersonInCharge = person;

        // Runs after the assignment so cities and vassals see the new ruler's religion.
        OnRulersFaithChanged();

        // Every other house in the faction gets a DiplomacyOpinion and a GovernanceOpinion
        // modifier toward this house, sized from the new ruler's stats against the modifier's
        // initial value.
        if (Faction != null)
        {
            foreach (var house in Faction.AllHouses)
            {
                if (house != this)
                {
                    OpinionModifierData data = DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.DiplomacyOpinion];
                    OpinionModifier opUp = SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][UNIQUE_ID].AddOpinionMod(data);
                    opUp.CurrentValue = person.Stats.Diplomacy / opUp.CurrentValue;

                    data = DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.GovernanceOpinion];
                    opUp = SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][UNIQUE_ID].AddOpinionMod(data);
                    opUp.CurrentValue = person.Stats.Governance / opUp.CurrentValue;
                }
            }
        }

        // Only counties of the seat's kingdom ruled by another house are touched. For each, the
        // opposite culture modifier is removed before the matching one is added, in both
        // directions, so a house never keeps both SameCulture and DifferentCulture toward the
        // other.
        if (Seat != null)
        {
            foreach (var city in Seat.kingdom.counties)
            {
                if (city.Ruler != Seat.Ruler)
                {
                    if (city.Ruler.PersonInCharge.CultureName == PersonInCharge.CultureName)
                    {
                        SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.DifferentCulture);
                        SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][UNIQUE_ID].AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.SameCulture]);

                        SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][city.Ruler.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.DifferentCulture);
                        SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][city.Ruler.UNIQUE_ID].AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.SameCulture]);
                    }
                    else
                    {
                        SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.SameCulture);
                        SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][UNIQUE_ID].AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.DifferentCulture]);

                        SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][city.Ruler.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.SameCulture);
                        SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][city.Ruler.UNIQUE_ID].AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.DifferentCulture]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// False for a house without a faction; true only when the faction's liege is this house.
    /// </summary>
    public bool IsFactionLeader
    {
        get { return Faction != null && Faction.Liege == this; }
    }

    /// <summary>
    /// A faction leader counts as king only if its seat is the capital of the seat's kingdom; Seat
    /// must be set whenever IsFactionLeader is true.
    /// </summary>
    public bool IsKing
    {
        get { return IsFactionLeader && Seat.kingdom.Capital == Seat; }
    }

    public void SetData(SimHouseData d)
    {
        Data = d;
    }

    #region Laws
    /// <summary>
    /// Handles succession-law changes raised by any house, but acts only when the changing house is
    /// a faction leader and is this house's liege. All three succession modifiers are cleared first
    /// so exactly one remains; both primogeniture variants map to the dynastic modifier.
    /// </summary>
    public void OnHouseSuccessionLawChanged(HouseSuccessionRules rules, SimRulingHouse house)
    {
        if (house.IsFactionLeader && Faction?.Liege == house)
        {
            SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.SuccessionLawAppointed);
            SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.SuccessionLawDynastic);
            SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.SuccessionLawElective);

            // Default for enum values the switch does not list, so some modifier is always added.
            OpinionModifierEnum opMod = OpinionModifierEnum.SuccessionLawAppointed;
            switch (rules)
            {
                case HouseSuccessionRules.Appointed:
                    opMod = OpinionModifierEnum.SuccessionLawAppointed;
                    break;
                case HouseSuccessionRules.Elective:
                    opMod = OpinionModifierEnum.SuccessionLawElective;
                    break;
                case HouseSuccessionRules.Primogeniture:
                case HouseSuccessionRules.AbsolutePrimogeniture:
                    opMod = OpinionModifierEnum.SuccessionLawDynastic;
                    break;
            }

            SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].AddOpinionMod(opMod);
        }
    }

    /// <summary>
    /// Same clear-then-add pattern as the succession handler, but a liege changing its own taxes is
    /// excluded, so the liege gets no modifier toward itself. Sizes outside Low, Medium and High
    /// fall back to the low modifier.
    /// </summary>
    public void OnVassalTaxesChanged(SimSizeEnum amount, SimRulingHouse house)
    {
        if (house.IsFactionLeader && Faction?.Liege == house && house != this)
        {
            SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.VassalTaxesLow);
            SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.VassalTaxesMedium);
            SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.VassalTaxesHigh);

            OpinionModifierEnum opMod = OpinionModifierEnum.VassalTaxesLow;
            switch (amount)
            {
                case SimSizeEnum.Low:
                    opMod = OpinionModifierEnum.VassalTaxesLow;
                    break;
                case SimSizeEnum.Medium:
                    opMod = OpinionModifierEnum.VassalTaxesMedium;
                    break;
                case SimSizeEnum.High:
                    opMod = OpinionModifierEnum.VassalTaxesHigh;
                    break;
            }

            SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].AddOpinionMod(opMod);
        }
    }

    /// <summary>
    /// Mirrors the taxes handler for levies, without the check that excludes the liege itself.
    /// </summary>
    public void OnVassalLeviesChanged(SimSizeEnum amount, SimRulingHouse house)
    {
        if (house.IsFactionLeader && Faction?.Liege == house)
        {
            SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.VassalLeviesLow);
            SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.VassalLeviesMedium);
            SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.VassalLeviesHigh);

            OpinionModifierEnum opMod = OpinionModifierEnum.VassalLeviesLow;
            switch (amount)
            {
                case SimSizeEnum.Low:
                    opMod = OpinionModifierEnum.VassalLeviesLow;
                    break;
                case SimSizeEnum.Medium:
                    opMod = OpinionModifierEnum.VassalLeviesMedium;
                    break;
                case SimSizeEnum.High:
                    opMod = OpinionModifierEnum.VassalLeviesHigh;
                    break;
            }

            SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].AddOpinionMod(opMod);
        }
    }
    #endregion

    #region Extra Logic

    /// <summary>
    /// Sums current wealth of the seat and every holding and buckets it: below 1000 is Low, below
    /// 5000 Medium, otherwise High. For example a seat with 800 and one holding with 300 gives
    /// 1100, which is Medium. Requires a non-null Seat.
    /// </summary>
    public WealthCategory GetWealthCategory()
    {
        float amount = Seat.Wealth.ResourceCur;

        for (int i = 0; i < Holdings.Count; i++)
        {
            amount += Holdings[i].Wealth.ResourceCur;
        }

        if (amount < 1000)
        {
            return WealthCategory.Low;
        }
        else if (amount < 5000)
        {
            return WealthCategory.Medium;
        }
        else
        {
            return WealthCategory.High;
        }
    }


    /// <summary>
    /// True if any of the four flags set in the constructor is on; CheckForPlots uses this to block
    /// every plot category.
    /// </summary>
    public bool IsAnyAiLogicFrozen()
    {
        return (AiLogicFrozen[AiLogicFrozenEnum.HouseCannotBecomeInvolvedInWar] ||
                AiLogicFrozen[AiLogicFrozenEnum.RulerCannotDie] ||
                AiLogicFrozen[AiLogicFrozenEnum.ReligionLocked] ||
                AiLogicFrozen[AiLogicFrozenEnum.HouseCannotLoseLand]);
    }

    /// <summary>
    /// Run per house to update claims and possibly start one war. Claim building runs only for a
    /// king; war selection runs for any house whose personal war cooldown has passed.
    /// </summary>
    public void UpdateLogic()
    {
        // Claims
        if (IsKing)
        {
            // Kingdoms outside our own that contain at least one city of our faction and whose
            // capital we hold no claim on yet; each kingdom is listed once.
            List<Kingdom> foreignHoldings = new List<Kingdom>();
            var cities = Faction.GetCitiesInFaction();
            foreach (var city in cities)
            {
                if (!Seat.kingdom.counties.Contains(city))
                {
                    if (PersonInCharge.Claims.Find(sc => { return sc.ClaimedArea == city.kingdom.Capital; }) == null &&
                        !foreignHoldings.Contains(city.kingdom))
                    {
                        foreignHoldings.Add(city.kingdom);
                    }
                }
            }

            // Religious claims on neighbouring kingdoms: needed only when our ruler enforces
            // religion, the neighbour has another liege and we hold no religious claim on its
            // capital.
            for (int n = 0; n < Seat.kingdom.Neighbors.Count; n++)
            {
                Kingdom kd = Seat.kingdom.Neighbors[n];
                // If our faith is 1/2 (halfsies) of their religion - eligible
                int amountNeeded = (kd.counties.Count / 2);
                int actualAmount = 0;
                if (kd.Liege != this && PersonInCharge.IsReligionEnforced)
                {
                    if (PersonInCharge.Claims.Find(cl => { return cl.ClaimType == ClaimToLandType.RELIGIOUS && cl.ClaimedArea == kd.Capital; }) == null)
                    {
                        for (int c = 0; c < kd.counties.Count; c++)
                        {
                            // A county counts when it follows our ruler's religion while its
                            // liege's ruler follows a different one and enforces it.
                            if (kd.counties[c].MajorReligion.ReligionName == PersonInCharge.ReligionName && kd.Liege.PersonInCharge.ReligionName != PersonInCharge.ReligionName && kd.Liege.PersonInCharge.IsReligionEnforced)
                            {
                                actualAmount++;
                            }

                            // Checked inside the loop so claims are added the moment the threshold
                            // is reached; break then stops counting, so each kingdom is claimed at
                            // most once per call.
                            if (actualAmount >= amountNeeded)
                            {
                                // One religious claim is made for every county of the kingdom, not
                                // only its capital.
                                foreach (var city in kd.counties)
                                {
                                    SimClaimToLand claim = new SimClaimToLand()
                                    {
                                        ClaimedArea = city,
                                        PersonWithClaim = PersonInCharge,
                                        ClaimType = ClaimToLandType.RELIGIOUS
                                    };

                                    PersonInCharge.Claims.Add(claim);
                                }
                                break;
                            }
                        }
                    }
                }
            }

            // For each foreign kingdom, counties whose ruler's faction liege is this house are
            // counted. At half or more, and with no existing claim on its capital, one claim on
            // the capital is added; for example 2 of 4 counties meets 4 * 0.5 = 2.
            foreach (var h in foreignHoldings)
            {
                int holdingsUnderMyLiege = 0;
                foreach (var c in h.counties)
                {
                    if (c.Ruler.Faction.Liege == this)
                    {
                        holdingsUnderMyLiege++;
                    }
                }

                if (holdingsUnderMyLiege >= h.counties.Count * 0.5f &&
                    PersonInCharge.Claims.Find(c => { return c.ClaimedArea == h.Capital; }) == null
                    )
                {
                    SimClaimToLand claim = new SimClaimToLand()
                    {
                        PersonWithClaim = PersonInCharge,
                        ClaimedArea = h.Capital,
                        ClaimType = ClaimToLandType.OWNING_HALF_TERRITORY_OUTSIDE_KINGDOM
                    };

                    PersonInCharge.Claims.Add(claim);
                }
            }
        }

        // Eligible claims grouped by the UNIQUE_ID of the liege of the claimed area's ruler, so
        // claims against one faction are pressed together.
        Dictionary<ShortGuid, List<SimClaimToLand>> wantedWars = new Dictionary<ShortGuid, List<SimClaimToLand>>();
        if (WorldInfo.Instance.CurrentDaySinceStartOfTime > NextDayAnyWarAllowed)
        {
            // Cleared each evaluation and set again by any religious claim; it is cleared once
            // more below if no war starts.
            AiLogicFrozen[AiLogicFrozenEnum.ReligionLocked] = false;
            // RemoveAt(i--) below steps the index back so the claim shifted into slot i is not
            // skipped.
            for (int i = 0; i < PersonInCharge.Claims.Count; i++)
            {
                SimClaimToLand claimToLand = PersonInCharge.Claims[i];
                switch (claimToLand.ClaimType)
                {
                    // Resource claims do not require being king: the target must be in another
                    // faction, our ruler not Sickly, the global economic war cooldown passed, and
                    // CanWeGoToWarWithHouse must agree.
                    case ClaimToLandType.RESOURCES:
                        if (claimToLand.ClaimedArea.Ruler.Faction != Faction &&
                           !PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Sickly) &&
                           WorldInfo.Instance.CurrentDaySinceStartOfTime > SimHouseDataManager.Instance.NextDayOfEconomicWarAllowed &&
                           CanWeGoToWarWithHouse(claimToLand.ClaimedArea.Ruler))
                        {
                            // They are eligible
                            if (!wantedWars.ContainsKey(claimToLand.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID))
                            {
                                wantedWars[claimToLand.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID] = new List<SimClaimToLand>();
                            }
                            wantedWars[claimToLand.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID].Add(claimToLand);
                        }
                        break;
                    // Religious claims keep ReligionLocked on while they are being weighed; a
                    // house that is not king loses the claim instead.
                    case ClaimToLandType.RELIGIOUS:
                        AiLogicFrozen[AiLogicFrozenEnum.ReligionLocked] = true;
                        if (!IsKing)
                        {
                            PersonInCharge.Claims.RemoveAt(i--);
                        }
                        else
                        {
                            if (!PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Sickly) &&
                                WorldInfo.Instance.CurrentDaySinceStartOfTime > SimHouseDataManager.Instance.NextDayOfReligiousWarAllowed &&
                                claimToLand.ClaimedArea.kingdom != Seat.kingdom &&
                                Seat.kingdom.Neighbors.Contains(claimToLand.ClaimedArea.kingdom) &&
                                CanWeGoToWarWithHouse(claimToLand.ClaimedArea.Ruler))
                            {
                                // They are eligible
                                if (!wantedWars.ContainsKey(claimToLand.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID))
                                {
                                    wantedWars[claimToLand.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID] = new List<SimClaimToLand>();
                                }
                                wantedWars[claimToLand.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID].Add(claimToLand);
                            }
                        }
                        break;
                    // Territory and dynastic claims share the king-versus-king cooldown and need
                    // the claimed kingdom to be a neighbour of our seat's kingdom; a house that is
                    // not king loses these claims.
                    case ClaimToLandType.OWNING_HALF_TERRITORY_OUTSIDE_KINGDOM:
                    case ClaimToLandType.DYNASTIC:
                        if (!IsKing)
                        {
                            PersonInCharge.Claims.RemoveAt(i--);
                        }
                        else
                        {
                            if (!PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Sickly) &&
                                WorldInfo.Instance.CurrentDaySinceStartOfTime > SimHouseDataManager.Instance.NextDayOfKingVsKingWarAllowed &&
                                claimToLand.ClaimedArea.kingdom != Seat.kingdom &&
                                Seat.kingdom.Neighbors.Contains(claimToLand.ClaimedArea.kingdom) &&
                                CanWeGoToWarWithHouse(claimToLand.ClaimedArea.Ruler))
                            {
                                // They are eligible
                                if (!wantedWars.ContainsKey(claimToLand.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID))
                                {
                                    wantedWars[claimToLand.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID] = new List<SimClaimToLand>();
                                }
                                wantedWars[claimToLand.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID].Add(claimToLand);
                            }
                        }
                        break;
                }
            }

            // Picks the faction with the most eligible claims; only a strictly larger count
            // replaces the current choice, so among equal counts the first one enumerated wins.
            ShortGuid war = ShortGuid.Empty;
            int count = 0;
            foreach (var k in wantedWars)
            {
                if (k.Value.Count > count)
                {
                    war = k.Key;
                    count = k.Value.Count;
                }
            }
            if (count > 0)
            {
                // The defender is the liege of the target faction, looked up by the key chosen
                // above.
                StartAWar(wantedWars[war], SimHouseDataManager.Instance.Houses[war]);
            }
            else
            {
                AiLogicFrozen[AiLogicFrozenEnum.ReligionLocked] = false;
            }
        }

    }


    /// <summary>
    /// Coroutine that may start plots for plot categories 0 to 2. It stops early for an Honorable
    /// ruler when Random.Range(0, 100) gives 86 to 99, a 14 in 100 chance, and does nothing while
    /// the house is at war or its faction is already part of a plot.
    /// </summary>
    public IEnumerator CheckForPlots()
    {
        if (PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Honorable))
        {
            if (Random.Range(0, 100) > 85)
            {
                yield break;
            }
        }

        bool areWeTreacherous = PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Treacherous);
        if (!AreWeInAWar() && !AreWeInvolvedInPlot())
        {
            for (int i = 0; i < 3; i++)
            {
                SimPlotData plotData = DynamicDataManager.Instance.SimPlots[(SimPlotCategory)i];
                // A category is open when fewer plots of it are active than the data allows and
                // CheckIfPlotTypeAllowed passes, including the scheming requirement.
                bool plotAllowed = DynamicDataManager.Instance.ActivePlots[(SimPlotCategory)i].Count < plotData.NumAllowedAtOnce && CheckIfPlotTypeAllowed((SimPlotCategory)i);
                if (plotAllowed && !plotData.RequiredWealthCategory.Contains(GetWealthCategory()))
                {
                    plotAllowed = false;
                }

                if (plotAllowed && IsAnyAiLogicFrozen())
                {
                    plotAllowed = false;
                }

                if (plotAllowed)
                {
                    // Rulers of cities within 1500 of the seat, each listed once, with the faction
                    // liege moved or placed first so it is always checked before anyone else.
                    List<SimRulingHouse> listOfPossibleVictims = new List<SimRulingHouse>();

                    List<CityDistanceObject> nearbyCities = Seat.GetNearbyCities(1500f, false);
                    for (int n = 0; n < nearbyCities.Count; n++)
                    {
                        if (!listOfPossibleVictims.Contains(nearbyCities[n].City.Ruler))
                        {
                            if (nearbyCities[n].City.Ruler == Faction.Liege)
                            {
                                listOfPossibleVictims.Insert(0, nearbyCities[n].City.Ruler);
                            }
                            else
                            {
                                listOfPossibleVictims.Add(nearbyCities[n].City.Ruler);
                            }
                        }
                    }

                    if (!listOfPossibleVictims.Contains(Faction.Liege))
                    {
                        listOfPossibleVictims.Insert(0, Faction.Liege);
                    }


                    // Treacherous rulers accept targets held in 25 points higher opinion.
                    int objectionValue = areWeTreacherous ? 25 : 0;
                    for (int v = 0; v < listOfPossibleVictims.Count; v++)
                    {
                        SimRulingHouse victimHouse = listOfPossibleVictims[v];
                        // The first house in list order whose HouseRep[this][victim].Rep is at or
                        // below the category's required opinion plus the margin becomes the
                        // target; at most one plot per category is started per call.
                        if (SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][victimHouse.UNIQUE_ID].Rep <= plotData.RequiredTargetOpinion + objectionValue)
                        {
                            SimPlot plot = new SimPlot(this, victimHouse, (SimPlotCategory)i);
                            DynamicDataManager.Instance.ActivePlots[(SimPlotCategory)i].Add(plot);
                            break;
                        }
                    }
                }
            }
        }

        yield return null;
    }

    public bool HasMarriageTies(SimRulingHouse house)
    {
        // A tie counts if our spouse comes from the house itself, or shares a family house with
        // the spouse of that house's liege; an unmarried ruler has none.
        return PersonInCharge.Spouse != null && (PersonInCharge.Spouse.Family.FamilyHouseId == house.UNIQUE_ID ||
               house.Faction.Liege.PersonInCharge.Spouse != null && PersonInCharge.Spouse.Family.FamilyHouseId == house.Faction.Liege.PersonInCharge.Spouse.Family.FamilyHouseId);
    }

    /// <summary>
    /// Defaults to including the military strength comparison.
    /// </summary>
    public bool CanWeGoToWarWithHouse(SimRulingHouse house)
    {
        return CanWeGoToWarWithHouse(house, true);
    }

    /// <summary>
    /// Returns false when any bar applies: too weak, marriage ties, or opinion above the configured
    /// threshold. For a foreign faction both the opinion of the house and of its liege must exceed
    /// the threshold to block; inside the faction only the opinion of the house counts.
    /// </summary>
    public bool CanWeGoToWarWithHouse(SimRulingHouse house, bool doLevyCheck)
    {
        bool canWeFightTargetCheck = true;
        bool isRulerTreacherous = PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Treacherous);

        if (doLevyCheck)
        {
            float targetCurrentMilStrength = house.GetMilitaryStrength();
            float mineCurrentStrength = GetMilitaryStrength();

            bool isRulerAmbitiousOrGreedy = PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Ambitious) ||
                                            PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Greedy);

            bool isRulerNotCautious = PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Rash) ||
                                      PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Militant);


            bool isRulerOverlyCautious = PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Cautious) ||
                                         PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.SelfPreserving);

            bool isRulerDumb = PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Content) ||
                               PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Pacifist);

            // Required ratio of our strength to theirs. Traits are checked in the order below, so
            // Content or Pacifist (1.5) wins over Cautious (1.2), Rash (0.8) and Ambitious (0.7);
            // Treacherous then overrides them all with 0.65. For example, against 1000 strength
            // with 850 of our own, the default 0.9 needs 900 and fails, while Ambitious needs 700
            // and passes.
            float levyAmountNeededToAttack = 0.9f;
            if (isRulerDumb)
            {
                levyAmountNeededToAttack = 1.5f;
            }
            else if (isRulerOverlyCautious)
            {
                levyAmountNeededToAttack = 1.2f;
            }
            else if (isRulerNotCautious)
            {
                levyAmountNeededToAttack = 0.8f;
            }
            else if (isRulerAmbitiousOrGreedy)
            {
                levyAmountNeededToAttack = 0.7f;
            }

            if (isRulerTreacherous)
            {
                levyAmountNeededToAttack = 0.65f;
            }

            canWeFightTargetCheck = mineCurrentStrength >= targetCurrentMilStrength * levyAmountNeededToAttack;
        }


        // Treacherous rulers tolerate 25 more points of opinion before refusing to attack.
        float amount = isRulerTreacherous ? 25 : 0;
        if (!canWeFightTargetCheck || 
            HasMarriageTies(house) ||
           (Faction != house.Faction &&
            SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].Rep > RealmSimManager.Instance.Variables.Data.OpinionOfTargetForForeignWar + amount &&
            SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.Faction.Liege.UNIQUE_ID].Rep > RealmSimManager.Instance.Variables.Data.OpinionOfTargetForForeignWar + amount) ||
           (Faction == house.Faction &&
            SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].Rep > RealmSimManager.Instance.Variables.Data.OpinionOfTargetForDomesticWar + amount))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Subscribed to the year-end event. A vassal clears its embargo modifier toward its liege,
    /// then gains or extends peace opinion if it was not at war, or swaps peace for war opinion if
    /// it was. The war flag is refreshed last so next year sees this year's state.
    /// </summary>
    public void OnEndOfYear()
    {
        if (Faction != null)
        {
            float militaryStrengthSeat = GetMilitaryStrength();
            SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][Faction.Liege.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.EmbargoRuiningMyTrade);

            if (!HaveWeBeenToWarThisYear && !IsFactionLeader)
            {
                // House has been at peace, increase relations with Liege
                SimHouseReputationData opinionFactionToUs = SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][Faction.Liege.UNIQUE_ID];
                if (!opinionFactionToUs.HasOpinion(OpinionModifierEnum.KingdomAtWar))
                {
                    opinionFactionToUs.AddOpinionMod(OpinionModifierEnum.KingdomAtPeace, true, true);
                }
                else
                {
                    // Only the first KingdomAtWar entry is used; a negative yearly change is
                    // turned positive so the war penalty starts to recover during peace.
                    List<OpinionModifier> atWarOpinion = opinionFactionToUs.GetOpinionIfExists(OpinionModifierEnum.KingdomAtWar);
                    if (atWarOpinion.Count > 1)
                    {
                        Debug.LogError("We should never have more than 1 of these");
                    }
                    if (atWarOpinion[0].YearlyChange < 0)
                    {
                        atWarOpinion[0].YearlyChange *= -1;
                    }

                }

            }

            if (HaveWeBeenToWarThisYear && !IsFactionLeader)
            {
                SimHouseReputationData opinion = SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][Faction.Liege.UNIQUE_ID];
                opinion.RemoveOpinionsByType(OpinionModifierEnum.KingdomAtPeace);
                // Peace modifier is removed before the war one is added so both never coexist
                // toward the liege.
                opinion.AddOpinionMod(OpinionModifierEnum.KingdomAtWar, true, true);
            }

        }

        HaveWeBeenToWarThisYear = RealmSimManager.Instance.GetIsInActiveWar(this);

    }

    #endregion

    #region Military

    public void SetSeat(CityDetails city)
    {
        Seat = city;
    }

    /// <summary>
    /// Seat first, then holdings in list order; an empty list when there is no seat, even if
    /// holdings exist.
    /// </summary>
    public List<CityDetails> GetCities()
    {
        var l = new List<CityDetails>();
        if (Seat != null)
        {
            l.Add(Seat);

            for (int c = 0; c < Holdings.Count; c++)
            {
                l.Add(Holdings[c]);
            }
        }

        return l;
    }

    public float GetMilitaryStrength()
    {
        return GetMilitaryStrength(true);
    }

    /// <summary>
    /// Collects units from every city in the faction. Cities of this house or of the liege give all
    /// their units; other vassals give a share set by their opinion of the liege: above 50 gives
    /// 0.75, above 0 gives 0.5, above -20 gives 0.35, above -50 gives 0.25, and -50 or less gives
    /// none. For example an opinion of 30 gives half the levies.
    /// </summary>
    public List<MilitaryUnit> GetTroopsForWar()
    {
        List<MilitaryUnit> units = new List<MilitaryUnit>();

        foreach (var city in Faction.GetCitiesInFaction())
        {
            if (city.Ruler == this || Faction.Liege == city.Ruler)
            {
                units.AddRange(city.GetMilitaryUnits(1f));
            }
            else
            {
                float rep = SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][Faction.Liege.UNIQUE_ID].Rep;
                float percentOfLevies = 1f;

                if (rep > 50)
                {
                    percentOfLevies = 0.75f;
                }
                else if (rep > 0)
                {
                    percentOfLevies = 0.5f;
                }
                else if (rep > -20)
                {
                    percentOfLevies = 0.35f;
                }
                else if (rep > -50)
                {
                    percentOfLevies = 0.25f;
                }
                else
                {
                    percentOfLevies = 0f;
                }

                if (percentOfLevies > 0)
                {
                    units.AddRange(city.GetMilitaryUnits(percentOfLevies));
                }
            }

        }

        return units;
    }

    /// <summary>
    /// With includeFaction, sums faction cities using the same opinion tiers as GetTroopsForWar, so
    /// vassals at -50 or below add nothing; without it, only the seat plus holdings count. A house
    /// without a seat has strength 0 either way.
    /// </summary>
    public float GetMilitaryStrength(bool includeFaction)
    {
        float str = 0f;
        if (Seat != null)
        {
            if (includeFaction)
            {
                foreach (var city in Faction.GetCitiesInFaction())
                {
                    if (city.Ruler == this || Faction.Liege == city.Ruler)
                    {
                        str += city.GetMilitaryStrength();
                    }
                    else
                    {
                        float rep = SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][Faction.Liege.UNIQUE_ID].Rep;
                        if (rep > 50)
                        {
                            str += city.GetMilitaryStrength() * 0.75f;
                        }
                        else if (rep > 0)
                        {
                            str += city.GetMilitaryStrength() * 0.5f;
                        }
                        else if (rep > -20)
                        {
                            str += city.GetMilitaryStrength() * 0.35f;
                        }
                        else if (rep > -50)
                        {
                            str += city.GetMilitaryStrength() * 0.25f;
                        }
                    }

                }
            }
            else
            {
                str = Seat.GetMilitaryStrength();

                if (Holdings.Count > 0)
                {
                    str += Holdings.Sum((h) => h.GetMilitaryStrength());
                }
            }
    }

        return str;
    }

    /// <summary>
    /// Produces fresh ruler stats tied to this house's UNIQUE_ID.
    /// </summary>
    public NextPersonToMarryOff GetNextToMarry()
    {
        return new NextPersonToMarryOff()
        {
            Stats = new RulerPersonStats(UNIQUE_ID),
        };
    }

    #endregion

    #region Wars
    /// <summary>
    /// Spreads the loss evenly over holdings, for example 30 over 3 holdings removes 10 from each;
    /// the seat is not reduced, and with no holdings nothing is removed. Returns whether full
    /// faction strength is still above the threshold.
    /// </summary>
    public bool ReduceMilitary(float amountLost)
    {
        bool continueSendingTroops = false;
        for (int i = 0; i < Holdings.Count; i++)
        {
            Holdings[i].Military.RemoveResource(amountLost / Holdings.Count);
        }

        continueSendingTroops = GetMilitaryStrength() > PercentToStopSendingTroopsToBattle();

        return continueSendingTroops;
    }

    public float PercentToStopSendingTroopsToBattle()
    {
        return 10f;
    }

    #endregion

    #region Plotting
    public bool CheckIfPlotTypeAllowed(SimPlotCategory category)
    {
        return CheckIfPlotTypeAllowed(category, true);
    }


    /// <summary>
    /// Checks disqualifying traits, the category's cooldown day and, when requireScheming is true,
    /// the ruler's scheming against the required value. A category not in the switch uses day 0 as
    /// its cooldown.
    /// </summary>
    public bool CheckIfPlotTypeAllowed(SimPlotCategory category, bool requireScheming)
    {
        SimPlotData plotData = DynamicDataManager.Instance.SimPlots[category];

        int nextAllowedTime = 0;
        switch (category)
        {
            case SimPlotCategory.STEAL:
                nextAllowedTime = DayNextPlotToStealAllowed;
                break;
            case SimPlotCategory.KIDNAP:
                nextAllowedTime = DayNextPlotToKidnapAllowed;
                break;
            case SimPlotCategory.MURDER:
                nextAllowedTime = DayNextPlotToMurderAllowed;
                break;
            case SimPlotCategory.REBELLION_TO_DEPOSE:
                nextAllowedTime = DayNextPlotToRebel;
                break;
        }

        if (requireScheming)
        {
            return !CheckIfRulerHasTraits(plotData.DisqualifyingTraits) &&
                    PersonInCharge.Stats.Scheming >= plotData.RequiredSchemingValue &&
                    WorldInfo.Instance.CurrentDaySinceStartOfTime >= nextAllowedTime;
        }
        else
        {
            return !CheckIfRulerHasTraits(plotData.DisqualifyingTraits) &&
                    WorldInfo.Instance.CurrentDaySinceStartOfTime >= nextAllowedTime;
        }
    }

    /// <summary>
    /// True when this house appears on either side of any active war.
    /// </summary>
    public bool AreWeInAWar()
    {
        return RealmSimManager.Instance.ActiveWars.Find(a => a.BothSides().Contains(this)) != null;
    }

    /// <summary>
    /// True when this house belongs to the faction of the instigator or of the target of any active
    /// plot, so one house's plot blocks plotting by its whole faction.
    /// </summary>
    public bool AreWeInvolvedInPlot()
    {
        foreach (var key in DynamicDataManager.Instance.ActivePlots.Keys)
        {
            foreach (var plot in DynamicDataManager.Instance.ActivePlots[key])
            {
                if (plot.Instigator.Faction.AllHouses.Contains(this) || plot.Target.Faction.AllHouses.Contains(this))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True if the ruler has at least one listed trait; an empty list gives false.
    /// </summary>
    public bool CheckIfRulerHasTraits(List<RulerTraitsEnum> traits)
    {
        for (int i = 0; i < traits.Count; i++)
        {
            if (PersonInCharge.Stats.Traits.ContainsKey(traits[i]))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Compares the lieges of both factions against the sides of each active war in either
    /// direction, so vassals share their liege's wars. Returns null when either house has no
    /// faction or no such war exists.
    /// </summary>
    public WarObject GetAreWeAtWarWithHouse(SimRulingHouse house)
    {
        if (house.Faction != null && Faction != null)
        {
            SimRulingHouse otherFaction = house.Faction.Liege;
            SimRulingHouse mine = Faction.Liege;

            for (int i = 0; i < RealmSimManager.Instance.ActiveWars.Count; i++)
            {
                if (RealmSimManager.Instance.ActiveWars[i].AttackerSide.Contains(otherFaction) && RealmSimManager.Instance.ActiveWars[i].DefenderSide.Contains(mine))
                {
                    return RealmSimManager.Instance.ActiveWars[i];
                }
                else if (RealmSimManager.Instance.ActiveWars[i].DefenderSide.Contains(otherFaction) && RealmSimManager.Instance.ActiveWars[i].AttackerSide.Contains(mine))
                {
                    return RealmSimManager.Instance.ActiveWars[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// The war starts only if no house in either faction has HouseCannotBecomeInvolvedInWar set;
    /// the flag variable becomes true when such a house is found. The opposing faction is taken
    /// from the first claim's area, so claims must be non-empty.
    /// </summary>
    public void StartAWar(List<SimClaimToLand> claims, SimRulingHouse defender)
    {
        bool isWarPossible = false;
        foreach (var house in Faction.AllHouses)
        {
            if (house.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotBecomeInvolvedInWar] == true)
            {
                isWarPossible = true;
                break;
            }
        }


        foreach (var house in claims[0].ClaimedArea.Ruler.Faction.AllHouses)
        {
            if (house.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotBecomeInvolvedInWar] == true)
            {
                isWarPossible = true;
                break;
            }
        }

        if (!isWarPossible)
        {
            NotificationManager.Instance.AddNotification(new NotificationEvent(NotificationType.WorldEvent, WorldInfo.Instance.CurrentDaySinceStartOfTime, HouseName + " is preparing to press a claim."));
            WarObject war = new WarObject(this, defender, claims);
            RealmSimManager.Instance.ActiveWars.Add(war);
            // Adding a war also turns off AutoSim in RealmSimManager.
            RealmSimManager.Instance.AutoSim = false;

            // Cooldowns are set in days: years from the config times DAYS_IN_YEAR. The personal
            // one is per house; the type-specific one is shared by all houses through
            // SimHouseDataManager.
            NextDayAnyWarAllowed = WorldInfo.Instance.CurrentDaySinceStartOfTime + (RealmSimManager.Instance.Variables.Data.PersonalWarCooldownInYears * WorldInfo.DAYS_IN_YEAR);

            if (war.TypeOfWar == WarType.KINGDOM_VS_KINGDOM)
            {
                SimHouseDataManager.Instance.NextDayOfKingVsKingWarAllowed = WorldInfo.Instance.CurrentDaySinceStartOfTime + (RealmSimManager.Instance.Variables.Data.KingVsKingWarCooldownInYears * WorldInfo.DAYS_IN_YEAR);
            }
            else if (war.TypeOfWar == WarType.Economic)
            {
                SimHouseDataManager.Instance.NextDayOfEconomicWarAllowed = WorldInfo.Instance.CurrentDaySinceStartOfTime + (RealmSimManager.Instance.Variables.Data.EconomicWarCooldownInYears * WorldInfo.DAYS_IN_YEAR);
            }
            else if (war.TypeOfWar == WarType.Religious)
            {
                SimHouseDataManager.Instance.NextDayOfReligiousWarAllowed = WorldInfo.Instance.CurrentDaySinceStartOfTime + (RealmSimManager.Instance.Variables.Data.ReligiousWarCooldownInYears * WorldInfo.DAYS_IN_YEAR);
            }

            // Pressed claims are removed from their holders so UpdateLogic does not press them
            // again.
            for (int n = 0; n < claims.Count; n++)
            {
                claims[n].PersonWithClaim.Claims.Remove(claims[n]);
            }
        }
        else
        {
            Debug.Log(HouseName + " is trying to press a claim but couldn't");
        }
    }

    #endregion

    /// <summary>
    /// The five setters pass this house to LawsOfLand along with the new value; the constructor
    /// uses them to pick random starting laws.
    /// </summary>
    public void SetVassalTaxes(SimSizeEnum taxes)
    {
        Laws.SetVassalTaxes(taxes, this);
    }

    public void SetCivilianTaxes(SimSizeEnum taxes)
    {
        Laws.SetCivilianTaxes(taxes, this);
    }

    public void SetVassalLevies(SimSizeEnum levies)
    {
        Laws.SetVassalLevies(levies, this);
    }

    public void SetPersonalLevies(SimSizeEnum levies)
    {
        Laws.SetPersonalLevies(levies, this);
    }

    public void SetHouseSuccessionLaw(HouseSuccessionRules rules)
    {
        Laws.SetHouseSuccessionLaw(rules, this);
    }
}
