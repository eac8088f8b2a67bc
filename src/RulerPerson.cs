/*
 * Models a ruling person: derived stats, claims, succession links, and the monthly and periodic
 * simulation steps. Each instance subscribes to EventManager's end-of-month event when it is
 * constructed, and KillCharacter removes that subscription. Setting HouseId creates the Stats
 * object, so HouseId must be set before the first end-of-month event reaches OnEndOfMonth.
 * RunSimLogic handles natural death and marriage. Marriage scores counties in neighboring kingdoms
 * and the ruler's own kingdom, links a newly created spouse, and adds MarriageTies opinion
 * modifiers in both directions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RulerPerson : PersonData
{
    public RulerPersonStats Stats;
    public List<SimClaimToLand> Claims = new List<SimClaimToLand>();
    private ShortGuid _houseId;
    public PersonRelation RelationToPreviousRuler;
    public string NonrelativePreviousRulerRelationshipName;
    public RulerPerson PreviousRuler;
    public RulerPerson NextRuler;
    public CauseOfDeath CauseOfDeath;

    private int LastMarriageCheck;

    public RulerPerson()
    {
        // The subscription keeps this instance receiving monthly callbacks until KillCharacter
        // unsubscribes it.
        EventManager.Instance.OnEndOfMonth += OnEndOfMonth;
    }

    public ShortGuid HouseId
    {
        get
        {
            return _houseId;
        }
        // Every assignment replaces Stats with freshly randomized stats for the new house. A
        // second assignment logs an error but still replaces the old stats, including their
        // attributes, traits and modifiers.
        set
        {
            _houseId = value; if (this.Stats != null)
            {
                Debug.LogError("Changed the house id of a person where one was set. If this is ok then I need to update something with the stats for it to support that");
            }
            this.Stats = new RulerPersonStats(_houseId);
        }
    }

    public int Age
    {
        get { return WorldInfo.Instance.GetCurrentAgeFromBirthday(this.Birthday); }
    }

    public bool IsReligionEnforced
    {
        get
        {
            return Religion.IsEnforced;
        }
    }

    /// <summary>
    /// The change is ignored when the house is unknown or its religion is locked. When it applies,
    /// the house is notified after the base setter runs.
    /// </summary>
    public override void SetReligion(ReligionDetails r)
    {
        if (SimHouseDataManager.Instance.Houses.ContainsKey(HouseId) && !SimHouseDataManager.Instance.Houses[HouseId].AiLogicFrozen[AiLogicFrozenEnum.ReligionLocked])
        {
            base.SetReligion(r);
            SimHouseDataManager.Instance.Houses[HouseId].OnRulersFaithChanged();
        }
    }

    /// <summary>
    /// Updates this ruler's opinion of the liege's house, looked up as HouseRep[own][liege]. A
    /// shared faith adds OfficialReligionIsMine plus either MyReligionIsEnforced or
    /// MyReligionIsNotEnforced. A different faith adds OfficialReligionIsNotMine, and also
    /// AnotherReligionIsEnforced if the liege enforces religion. Opposing modifiers are removed
    /// first.
    /// </summary>
    public void OnLiegeFaithChanged(RulerPerson liege)
    {
        SimHouseReputationData rep = SimHouseDataManager.Instance.HouseRep[HouseId][liege.HouseId];

        if (liege.ReligionName == ReligionName)
        {
            rep.RemoveOpinionsByType(OpinionModifierEnum.AnotherReligionIsEnforced);
            rep.RemoveOpinionsByType(OpinionModifierEnum.OfficialReligionIsNotMine);
            rep.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.OfficialReligionIsMine]);

            if (liege.IsReligionEnforced)
            {
                rep.RemoveOpinionsByType(OpinionModifierEnum.MyReligionIsNotEnforced);
                rep.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.MyReligionIsEnforced]);
            }
            else
            {
                rep.RemoveOpinionsByType(OpinionModifierEnum.MyReligionIsEnforced);
                rep.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.MyReligionIsNotEnforced]);
            }
        }
        else
        {
            rep.RemoveOpinionsByType(OpinionModifierEnum.MyReligionIsNotEnforced);
            rep.RemoveOpinionsByType(OpinionModifierEnum.MyReligionIsEnforced);
            rep.RemoveOpinionsByType(OpinionModifierEnum.OfficialReligionIsMine);
            rep.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.OfficialReligionIsNotMine]);

            if (liege.IsReligionEnforced)
            {
                rep.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.AnotherReligionIsEnforced]);
            }
        }
    }

    private void OnEndOfMonth()
    {
        //search for attriubte mods that need to be erased
        for (int i = 0; i < Stats.AttributeMods.Count; i++)
        {
            if (!Stats.AttributeMods[i].CheckIfStillValid())
            {
                // The post-decrement steps the index back, so the element that shifts into slot i
                // after RemoveAt is checked on the next iteration and not skipped.
                Stats.AttributeMods.RemoveAt(i--);
            }
        }
    }

    /// <summary>
    /// KillCharacter is the only place here that unsubscribes from the end-of-month event. It does
    /// so before removing the person from the population and raising the HouseRulerDied world
    /// event.
    /// </summary>
    public void KillCharacter(CauseOfDeath cause)
    {
        Debug.Log("A character was killed, cause of death : " + cause.ToString());
        CauseOfDeath = cause;
        EventManager.Instance.OnEndOfMonth -= OnEndOfMonth;
        PopulationManager.Instance.KillPerson(UniqueId);
        EventManager.Instance.TriggerWorldEventSent(WorldEvent.HouseRulerDied, this, CauseOfDeath);
    }

    public IEnumerator RunSimLogic()
    {
        // if we have lived more than death day and ruler died trigger a ruler death which will restart logic
        if (WorldInfo.Instance.CurrentDaySinceStartOfTime > this.Deathday
            && SimHouseDataManager.Instance.Houses[HouseId].PersonInCharge == this
            && !SimHouseDataManager.Instance.Houses[HouseId].AiLogicFrozen[AiLogicFrozenEnum.RulerCannotDie])
        {
            // Death needs three things: the day must be past the death day, this person must be
            // the house's current person in charge, and the house must not be frozen against ruler
            // death. Execution continues into the marriage check afterwards.
            KillCharacter(CauseOfDeath.NATURAL_CAUSES);
        }

        //handle getting married off
        int cachedAge = this.Age;
        // To qualify, the person must be unmarried and older than 15, and more than 45 days must
        // have passed since the last check. For example, with LastMarriageCheck at 100, the next
        // search can happen on day 146.
        if (this.Spouse == null && cachedAge > 15 && WorldInfo.Instance.CurrentDaySinceStartOfTime > LastMarriageCheck + 45)
        {
            LastMarriageCheck = WorldInfo.Instance.CurrentDaySinceStartOfTime;
            List<PotentialSpouseAlly> spouses = new List<PotentialSpouseAlly>();
            SimRulingHouse myHouse = SimHouseDataManager.Instance.Houses[this.HouseId];
            Kingdom ownKingdom = myHouse.Seat.kingdom;

            // The list is copied so that adding the own kingdom does not change the Neighbors
            // list. Neighbors come first and the own kingdom comes last.
            var Kingdoms = new List<Kingdom>(myHouse.Seat.kingdom.Neighbors);
            Kingdoms.Add(ownKingdom);

            for (int i = 0; i < Kingdoms.Count; i++)
            {
                var kingdom = Kingdoms[i];
                for (int k = 0; k < kingdom.counties.Count; k++)
                {
                    var county = kingdom.counties[k];
                    try
                    {
                        // Counties whose ruling house is at war with ours are skipped. Any
                        // exception while scoring a county is logged, and that county is dropped.
                        if (myHouse.GetAreWeAtWarWithHouse(county.Ruler) == null)
                        {
                            PotentialSpouseAlly newAlly = new PotentialSpouseAlly();
                            newAlly.county = county;
                            newAlly.score = 0;

                            // Each county's ruling house gets one candidate. The partner is taken
                            // from that house's next person to marry.
                            newAlly.person = newAlly.county.Ruler.GetNextToMarry();

                            SimHouseReputationData rep = SimHouseDataManager.Instance.GetReputationDataOfTwoHouses(newAlly.county.Ruler, myHouse);
                            HouseRelationship status = rep.GetRelationshipStatus();
                            // Friendly scores higher than great friends (10 versus 3); anything
                            // below friendly gets -50 but stays a candidate.
                            if (status >= HouseRelationship.GREAT_FRIENDS)
                            {
                                newAlly.score += 3;
                            }
                            else if (status == HouseRelationship.FRIENDLY)
                            {
                                newAlly.score += 10;
                            }
                            else
                            {
                                newAlly.score -= 50;  //hate them!
                            }

                            spouses.Add(newAlly);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.Message);
                    }
                }
            }

            //Ok best ally is now chosen to partner with, send a proposal if they accept then go with it
            spouses = spouses.OrderByDescending(s => s.score).ToList();
            PotentialSpouseAlly ally = null;
            for (int i = 0; i < spouses.Count; i++)
            {
                // SendMarriageProposal returns true, so the highest-scored candidate is taken.
                // OrderByDescending is stable, so among equal scores the earliest-found county
                // wins.
                if (spouses[i].SendMarriageProposal(this))
                {
                    ally = spouses[i];
                    break;
                }
            }

            //If we have an ally, then create a person to be the spouse and link them up
            if (ally != null)
            {
                // The spouse is created in the ally county's ruling house with the opposite sex.
                // The last argument is 16 + Random.Range(0, 2), which gives 16 or 17.
                Spouse = PopulationManager.Instance.CreateNewMemberOfHouse(ally.county.Ruler, string.Empty, string.Empty,
                    Sex == SexEnum.Male ? SexEnum.Female : SexEnum.Male, ShortGuid.Empty, ShortGuid.Empty, 16 + UnityEngine.Random.Range(0, 2));
                Spouse.Spouse = this;
                // MarriageTies is added in both directions between the two houses.
                SimHouseDataManager.Instance.HouseRep[myHouse.UNIQUE_ID][ally.county.Ruler.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.MarriageTies);
                SimHouseDataManager.Instance.HouseRep[ally.county.Ruler.UNIQUE_ID][myHouse.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.MarriageTies);
                RealmSimManager.Instance.AddLogText(myHouse.HouseName + " just formed a non aggression pact with " + ally.county.Ruler.HouseName + " through marriage");
            }
        }

        // All of this logic runs in a single frame before this one yield.
        yield return null;
    }

    class PotentialSpouseAlly
    {
        public CityDetails county;
        public NextPersonToMarryOff person;
        public float score;

        public bool SendMarriageProposal(RulerPerson person)
        {
            return true;
        }
    }
}
