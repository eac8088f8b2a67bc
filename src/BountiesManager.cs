/*
 * Keeps the active bounties placed on the player and a pool of named dungeon events to pair with
 * them. AddBounty builds each bounty from severity-specific ranges in the realm simulation
 * variables and gives every listed person the same reward amount. DoDungeonEventCheck then draws a
 * random bounty and a random event. Events move through a used list, so each one is drawn once
 * before any repeats.
 */
using System.Collections.Generic;
using UnityEngine;

public class BountiesManager
{
    public List<BountyAgainstPlayer> Bounties = new List<BountyAgainstPlayer>();

    /// <summary>
    /// Events not yet drawn in the current cycle; each drawn event moves into UsedDungeonEvents
    /// until this list runs out.
    /// </summary>
    List<BountyDungeonEvent> DungeonEvents = new List<BountyDungeonEvent>();
    List<BountyDungeonEvent> UsedDungeonEvents = new List<BountyDungeonEvent>();

    /// <summary>
    /// Returns null when there is no bounty. Otherwise it returns a shared event object, and that
    /// object's Bounty and LastDayPlayed are overwritten each time it is drawn again. At least one
    /// event must have been added through AddBountyEvent, because the pool is indexed even when it
    /// is still empty after refilling.
    /// </summary>
    public BountyDungeonEvent DoDungeonEventCheck()
    {
        //is there any bounties active
        if (Bounties.Count > 0)
        {
            BountyAgainstPlayer bounty = Bounties[UnityEngine.Random.Range(0, Bounties.Count)];
            
            //if we dont have any more dungeon events refill the list
            if (DungeonEvents.Count == 0)
            {
                // The pool refills only after every event has been drawn. For example, with events
                // A, B and C, three calls move all three into the used list and the fourth call
                // restores them.
                DungeonEvents = new List<BountyDungeonEvent>(UsedDungeonEvents);
                UsedDungeonEvents = new List<BountyDungeonEvent>();
            }

            // The integer Random.Range excludes its upper bound, so the index runs from 0 to Count
            // - 1.
            int index = UnityEngine.Random.Range(0, DungeonEvents.Count);
            BountyDungeonEvent dungeonEvent = DungeonEvents[index];
            DungeonEvents.RemoveAt(index);
            UsedDungeonEvents.Add(dungeonEvent);

            dungeonEvent.LastDayPlayed = WorldInfo.Instance.CurrentDaySinceStartOfTime;
            dungeonEvent.Bounty = bounty;
            return dungeonEvent;
        }

        return null;
    }

    public void AddBountyEvent(string dungeonEvent)
    {
        BountyDungeonEvent actualEvent = new BountyDungeonEvent();
        actualEvent.EventName = dungeonEvent;
        DungeonEvents.Add(actualEvent);
    }

    public void AddBounty(List<BaseClass> persons, BountySource source, BountySeverity severity, List<Kingdom> kingdomsInvolved, string description, string nameOfCreator, string eventAfterBribe, string eventAfterExpiring)
    {
        // Name placeholders are substituted once here, so the stored text is final.
        description = Utility.InsertNpcNames(description);
        nameOfCreator = Utility.InsertNpcNames(nameOfCreator);

        BountyAgainstPlayer bounty = new BountyAgainstPlayer();
        bounty.BountyCreator = nameOfCreator;
        bounty.BountyDescription = description;
        bounty.Severity = severity;
        bounty.Source = source;


        int amount = 0;
        RealmSimVarData vars = RealmSimManager.Instance.Variables.Data;

        int durationDays = 0;
        // Each severity reads its own bribe multiplier and two-element ranges. Both Random.Range
        // calls exclude the upper bound, so lengths {1, 3} give durationDays from 120 to 359. A
        // severity matching no case leaves duration, amount and multiplier at 0, and that bounty
        // expires on the day it is created.
        switch (severity)
        {
            case BountySeverity.LIGHT:
                {
                    bounty.BribeMultiplier = vars.BountyLightBribeMultiplier;
                    durationDays = UnityEngine.Random.Range(120 * vars.BountyLightMonthsLength[0], 120 * vars.BountyLightMonthsLength[1]);
                    amount = UnityEngine.Random.Range(vars.BountyLight[0], vars.BountyLight[1]);
                }
                break;
            case BountySeverity.MEDIUM:
                {
                    bounty.BribeMultiplier = vars.BountyMediumBribeMultiplier;
                    durationDays = UnityEngine.Random.Range(120 * vars.BountyMediumYearsLength[0], 120 * vars.BountyMediumYearsLength[1]);
                    amount = UnityEngine.Random.Range(vars.BountyMedium[0], vars.BountyMedium[1]);
                }
                break;
            case BountySeverity.HIGH:
                {
                    bounty.BribeMultiplier = vars.BountyHighBribeMultiplier;
                    durationDays = UnityEngine.Random.Range(120 * vars.BountyHighYearsLength[0], 120 * vars.BountyHighYearsLength[1]);
                    amount = UnityEngine.Random.Range(vars.BountyHigh[0], vars.BountyHigh[1]);
                }
                break;
            case BountySeverity.SEVERE:
                {
                    bounty.BribeMultiplier = vars.BountySevereBribeMultiplier;
                    durationDays = UnityEngine.Random.Range(120 * vars.BountySevereYearsLength[0], 120 * vars.BountySevereYearsLength[1]);
                    amount = UnityEngine.Random.Range(vars.BountySevere[0], vars.BountySevere[1]);
                }
                break;
        }

        // The expiration is stored as an absolute day count, not a remaining duration.
        bounty.ExpirationDate = WorldInfo.Instance.CurrentDaySinceStartOfTime + durationDays;

        // Copied into a new list so later changes to the caller's list do not alter the bounty.
        bounty.EffectedKingdoms = new List<Kingdom>(kingdomsInvolved);
        bounty.EventToSpawnAfterBribing = eventAfterBribe;
        bounty.EventToSpawnAfterExpiration = eventAfterExpiring;
        
        // Every person receives the one amount drawn above, which is why the parameterless
        // GetBribeAmount can read only the first entry.
        foreach(BaseClass c in persons)
        {
            BountyOnPerson person = new BountyOnPerson();
            person.Character = c;
            person.Amount = amount;
            bounty.Characters.Add(person);
        }
        
        Bounties.Add(bounty);
    }
}
