using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A war between two factions, started by a house pressing its claims. Each side is its leader's
/// whole faction. Warscore runs from -MAX_WARSCORE (defender won) to MAX_WARSCORE (attacker won);
/// battles move it, and the war ends when it reaches either end, else when one side has lost its
/// seat, else after MAX_DAYS_OF_WAR days, in favour of whoever leads then.
/// </summary>
public class WarObject
{
    public const float MAX_WARSCORE = 100f;

    /// <summary>
    /// A battle is fought once a month of war.
    /// </summary>
    public const int DAYS_BETWEEN_BATTLES = 30;

    /// <summary>
    /// Two years of 120 days.
    /// </summary>
    public const int MAX_DAYS_OF_WAR = 240;

    /// <summary>
    /// Share of its military strength the losing side of a battle loses; the winner loses half that.
    /// </summary>
    public const float BATTLE_LOSSES_PERCENT = 0.2f;

    public SimRulingHouse Attacker { get; private set; }

    public SimRulingHouse Defender { get; private set; }

    public List<SimRulingHouse> AttackerSide = new List<SimRulingHouse>();

    public List<SimRulingHouse> DefenderSide = new List<SimRulingHouse>();

    /// <summary>
    /// The cities each side held when the war started.
    /// </summary>
    public List<CityDetails> AttackerSideCities = new List<CityDetails>();

    public List<CityDetails> DefenderSideCities = new List<CityDetails>();

    public List<SimClaimToLand> ClaimsUsedForWar = new List<SimClaimToLand>();

    public WarType TypeOfWar { get; private set; }

    public WarResult Result = WarResult.UNKNOWN;

    public float Warscore { get; private set; }

    public int StartDayOfWar;

    public int EndDayOfWar = -1;

    public int DaysOfWar { get; private set; }

    public WarObject(SimRulingHouse attacker, SimRulingHouse defender, List<SimClaimToLand> claims)
    {
        Attacker = attacker;
        Defender = defender;
        ClaimsUsedForWar = new List<SimClaimToLand>(claims);
        StartDayOfWar = WorldInfo.Instance.CurrentDaySinceStartOfTime;

        AttackerSide = attacker.Faction != null ? new List<SimRulingHouse>(attacker.Faction.AllHouses) : new List<SimRulingHouse> { attacker };
        DefenderSide = defender.Faction != null ? new List<SimRulingHouse>(defender.Faction.AllHouses) : new List<SimRulingHouse> { defender };
        if (!AttackerSide.Contains(attacker))
            AttackerSide.Add(attacker);
        if (!DefenderSide.Contains(defender))
            DefenderSide.Add(defender);

        foreach (SimRulingHouse house in AttackerSide)
            AttackerSideCities.AddRange(house.GetCities());
        foreach (SimRulingHouse house in DefenderSide)
            DefenderSideCities.AddRange(house.GetCities());

        // The first claim says what the war is fought over.
        switch (ClaimsUsedForWar.Count > 0 ? ClaimsUsedForWar[0].ClaimType : ClaimToLandType.LAND_BELONGS_TO_KINGDOM)
        {
            case ClaimToLandType.RELIGIOUS:
                TypeOfWar = WarType.Religious;
                break;
            case ClaimToLandType.RESOURCES:
                TypeOfWar = WarType.Economic;
                break;
            default:
                TypeOfWar = WarType.KINGDOM_VS_KINGDOM;
                break;
        }

        for (int i = 0; i < ClaimsUsedForWar.Count; i++)
        {
            ClaimsUsedForWar[i].IsClaimBeingPressed = true;
        }

        RealmSimManager.Instance.AddLogText(attacker.HouseName + " declared war on " + defender.HouseName + " (" + TypeOfWar + ")");
    }

    public List<SimRulingHouse> BothSides()
    {
        List<SimRulingHouse> both = new List<SimRulingHouse>(AttackerSide);
        both.AddRange(DefenderSide);
        return both;
    }

    /// <summary>
    /// Moves the warscore toward the side that won, clamped to +-MAX_WARSCORE.
    /// </summary>
    public void ModifyWarscore(bool attackerWon, float amount)
    {
        Warscore = Mathf.Clamp(Warscore + (attackerWon ? amount : -amount), -MAX_WARSCORE, MAX_WARSCORE);
    }

    public void AdvanceDay()
    {
        if (Result != WarResult.UNKNOWN)
        {
            return;
        }

        ++DaysOfWar;
        if (DaysOfWar % DAYS_BETWEEN_BATTLES == 0)
        {
            FightBattle();
        }

        if (Result == WarResult.UNKNOWN)
        {
            CheckForEndOfWar();
        }
    }

    /// <summary>
    /// The sides meet once: each wins with the share of the two armies' strength it holds. A
    /// battle fought while a claimed city is still held by the defenders also moves that city's
    /// share of the claimed-area worth.
    /// </summary>
    private void FightBattle()
    {
        RealmSimVarData data = RealmSimManager.Instance.Variables.Data;
        float attack = GetStrength(Attacker);
        float defense = GetStrength(Defender);
        bool attackerWon = attack + defense > 0f && UnityEngine.Random.Range(0f, attack + defense) < attack;

        SimClaimToLand contested = ClaimsUsedForWar.Find(c => c.ClaimedArea != null && DefenderSide.Contains(c.ClaimedArea.Ruler));
        if (contested != null)
        {
            ModifyWarscore(attackerWon, data.ClaimedAreaScoreTotalWorth / ClaimsUsedForWar.Count);
        }
        ModifyWarscore(attackerWon, data.WarScoreChangeFromBattle);

        SimRulingHouse winner = attackerWon ? Attacker : Defender;
        SimRulingHouse loser = attackerWon ? Defender : Attacker;
        loser.ReduceMilitary((attackerWon ? defense : attack) * BATTLE_LOSSES_PERCENT);
        winner.ReduceMilitary((attackerWon ? attack : defense) * BATTLE_LOSSES_PERCENT * 0.5f);

        RealmSimManager.Instance.AddLogText("Battle between " + Attacker.HouseName + " and " + Defender.HouseName + " won by " + winner.HouseName + ". Warscore " + Warscore);
    }

    private float GetStrength(SimRulingHouse house)
    {
        return house.GetMilitaryStrength(house.Faction != null);
    }

    public void CheckForEndOfWar()
    {
        if (Result != WarResult.UNKNOWN)
        {
            return;
        }

        if (Warscore >= MAX_WARSCORE)
        {
            EndWar(WarResult.ATTACKER_WIN, true);
        }
        else if (Warscore <= -MAX_WARSCORE)
        {
            EndWar(WarResult.DEFENDER_WIN, true);
        }
        else if (Defender.Seat == null)
        {
            EndWar(WarResult.ATTACKER_WIN, true);
        }
        else if (Attacker.Seat == null)
        {
            EndWar(WarResult.DEFENDER_WIN, true);
        }
        else if (DaysOfWar >= MAX_DAYS_OF_WAR)
        {
            EndWar(Warscore > 0f ? WarResult.ATTACKER_WIN : WarResult.DEFENDER_WIN, true);
        }
    }

    /// <summary>
    /// Ends the war with the given result. A winning attacker takes the claimed cities the
    /// defenders still hold, except a house's seat. The war moves to the previous wars; with notify
    /// the realm hears of it.
    /// </summary>
    public void EndWar(WarResult result, bool notify)
    {
        Result = result;
        EndDayOfWar = WorldInfo.Instance.CurrentDaySinceStartOfTime;

        if (result == WarResult.ATTACKER_WIN)
        {
            for (int i = 0; i < ClaimsUsedForWar.Count; i++)
            {
                CityDetails city = ClaimsUsedForWar[i].ClaimedArea;
                if (city != null && city.Ruler != null && DefenderSide.Contains(city.Ruler) && city.Ruler.Seat != city)
                {
                    city.Ruler.RemoveHolding(city);
                    Attacker.AddHolding(city);
                }
            }
        }

        for (int i = 0; i < ClaimsUsedForWar.Count; i++)
        {
            ClaimsUsedForWar[i].IsClaimBeingPressed = false;
        }

        RealmSimManager.Instance.ActiveWars.Remove(this);
        RealmSimManager.Instance.PreviousWars.Add(this);

        string text = "The war between " + Attacker.HouseName + " and " + Defender.HouseName + " has ended. " +
            (result == WarResult.ATTACKER_WIN ? Attacker.HouseName : Defender.HouseName) + " is victorious.";
        RealmSimManager.Instance.AddLogText(text);
        if (notify)
        {
            NotificationManager.Instance.AddNotification(new NotificationEvent(NotificationType.WorldEvent, EndDayOfWar, text));
        }
    }
}
