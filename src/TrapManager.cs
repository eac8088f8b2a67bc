/*
 * Trap data plus the state of the trap currently being resolved. TrapManager stores traps by type
 * and picks one by difficulty band and tileset, and SetCurrentTrap then resets the disarm cache.
 * Stat checks cache the required value and stat name for later dodge checks. The target and
 * avoided lists decide who TriggerCurrentTrap damages, and the resulting text is kept until
 * GetNextEventText reads it once. Disarming chooses the target with the highest stat, publishes
 * that character's name to the dialogue variables and rolls against a fixed chance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TrapObject
{
    public TrapType Type;
    /// <summary>
    /// A band name matched by GetTrap: "easy", "medium", "hard" or "hardest".
    /// </summary>
    public string Difficulty;
    public string TrapNodeName;
    public int DiscoveryDifficulty;
    public List<TileSetType> TilesetsAllowed = new List<TileSetType>();


    public TrapObject (TrapType t, string d, int discoveryDiff,string node)
    {
        this.Type = t;
        this.Difficulty = d;
        this.TrapNodeName = node;
        this.DiscoveryDifficulty = discoveryDiff;
    }
}

public class TrapManager
{
    public TrapObject CurrentTrap {
        get;
        private set;
    }

    private int CachedStatValueRequired;
    /// <summary>
    /// Traps grouped by type; a type has a list only after AddTrap has added one.
    /// </summary>
    Dictionary<TrapType, List<TrapObject>> Traps = new Dictionary<TrapType, List<TrapObject>> ();
    private string CachedDodgeStat = string.Empty;
    private int CachedDisarmDifficulty;
    private BaseClass CachedCharacterToDoDisarm;
    public CharacterStatObject CachedDisarmStat;
    public float CachedFocusCostForCurrentTrap {
        get;
        protected set;
    }

    public List<BaseClass> AvoidedCurrentTrap = new List<BaseClass> ();
    public List<BaseClass> TargetOfCurrentTrap = new List<BaseClass> ();
    public bool HasQueuedTrap;
    private string mNextEventText = string.Empty;

    public string GetNextEventText ()
    {
        // Returns the text and clears it, so a second call gets an empty string until a trap fires
        // again.
        var temp = mNextEventText;
        mNextEventText = string.Empty;
        return temp;
    }

    public void SetCurrentTrap (TrapObject t)
    {
        this.CurrentTrap = t;
        // Clearing the disarm cache makes GetChanceToDisarmCurrentTrap return 1 until a disarmer
        // is chosen again.
        this.CachedCharacterToDoDisarm = null;
        this.CachedDisarmStat = null;
        this.CachedDisarmDifficulty = 0;
    }

    public void AddTrap (TrapObject t)
    {
        if (!this.Traps.ContainsKey (t.Type)) {
            this.Traps [t.Type] = new List<TrapObject> ();
        }
        this.Traps [t.Type].Add (t);
    }

    public void AddTargetOfCurrentTrap (BaseClass bc)
    {
        TargetOfCurrentTrap.Add (bc);
    }

    public void AddAvoidedCurrentTrap (BaseClass bc)
    {
        AvoidedCurrentTrap.Add (bc);
    }

    public void AddFailedCurrentTrap (BaseClass bc)
    {
        // Removing a character from the avoided list means TriggerCurrentTrap damages them.
        AvoidedCurrentTrap.Remove (bc);
    }

    public bool GetCanDodgeCurrentTrap (BaseClass character)
    {
        
        
        try {
            // Uses the stat name and threshold cached by the last CheckForStatReq. A name that is
            // not a core stat throws and is retried as a substat.
            CharacterEnums.CharacterStats stat = Utility.GetEnumFromString<CharacterEnums.CharacterStats> (CachedDodgeStat.ToUpperInvariant ());
            CharacterStatObject statValue = character.GetCoreStat (stat);
            return statValue.CalculatedValue >= this.CachedStatValueRequired;
        } catch {
            if (CachedDodgeStat == null || CachedDodgeStat == string.Empty) {
                Debug.LogError ("WTF");
            }
            CharacterEnums.CharacterSubStats substat = Utility.GetEnumFromString<CharacterEnums.CharacterSubStats> (CachedDodgeStat.ToUpperInvariant ());
            CharacterStatObject statValue = character.GetSubStat (substat);
            return statValue.CalculatedValue >= this.CachedStatValueRequired;
            
        }
        
    }

    public bool CheckForStatReq (BaseClass character, string stat, int difficulty, out int requiredValue, out string statShortName)
    {
        // Maps difficulty to a required value: 1→7, 4→12, 10→20, with 0 and anything outside 0–10
        // giving 5. At difficulty 4, a stat of 11 fails and 12 passes.
        switch (difficulty) {
            
        case 0:
        default:
            requiredValue = 5;
            break;
        case 1:
            requiredValue = 7;
            break;
        case 2:
            requiredValue = 9;
            break;
        case 3:
            requiredValue = 10;
            break;
        case 4:
            requiredValue = 12;
            break;
        case 5:
            requiredValue = 13;
            break;
        case 6:
            requiredValue = 15;
            break;
        case 7:
            requiredValue = 17;
            break;
        case 8:
            requiredValue = 18;
            break;
        case 9:
            requiredValue = 19;
            break;
        case 10:
            requiredValue = 20;
            break;
            
        }
        this.CachedStatValueRequired = requiredValue;
        this.CachedDodgeStat = stat;
        // Caching the stat and threshold lets GetCanDodgeCurrentTrap repeat this check for other
        // characters.
        CharacterStatObject statValue = GetStatValue (stat, character);
        statShortName = statValue.ShortName;
        return statValue.CalculatedValue >= this.CachedStatValueRequired;
    }

    public void PrepareToDodgeTrap (float focusCost, string statReq, int dodgeDifficulty)
    {
        // Only the focus cost is cached here.
        this.CachedFocusCostForCurrentTrap = focusCost;
    }

    public static CharacterStatObject GetStatValue (string statString, BaseClass character)
    {
        // Any exception from the core-stat lookup, such as a name not in CharacterStats, falls
        // back to parsing it as a substat.
        try {
            CharacterEnums.CharacterStats stat = Utility.GetEnumFromString<CharacterEnums.CharacterStats> (statString.ToUpperInvariant ());
            return character.GetCoreStat (stat);
        } catch {
            CharacterEnums.CharacterSubStats substat = Utility.GetEnumFromString<CharacterEnums.CharacterSubStats> (statString.ToUpperInvariant ());
            return character.GetSubStat (substat);
        }       
    }

    public bool AttemptDisarmTrap ()
    {
        float disarmChance = this.GetChanceToDisarmCurrentTrap (this.CachedDisarmDifficulty);
        // With the 0.8 chance, a roll of 0.8 or below succeeds, about four times in five.
        return UnityEngine.Random.Range (0f, 1f) <= disarmChance;
    }

    public float GetChanceToDisarmCurrentTrap (int difficulty)
    {
        // The chance is 0.8 once a disarmer and their stat are cached, and 1 otherwise.
        if (CachedCharacterToDoDisarm != null && CachedDisarmStat != null) {
            return .80f;
        } else {
            return 1f;
        }
    }
    public BaseClass GetCharacterBestChanceToDisarmCurTrap (string disarmStat)
    {
        BaseClass bestChoice = null;
        CharacterStatObject statObject = null;
        foreach (var item in TargetOfCurrentTrap) {
            CharacterStatObject val = GetStatValue (disarmStat, item);
            // Strict greater-than keeps the earliest target on ties. At least one target is
            // needed, since the chosen character's first name is written to $DisarmCharacter.
            if (bestChoice == null || val.CalculatedValue > statObject.CalculatedValue) {
                bestChoice = item;
                statObject = val;
            }
        }
        CachedCharacterToDoDisarm = bestChoice;
        TIO.Quests.QuestAndDialogueLoader.Instance.SetVariable ("$DisarmCharacter", new Yarn.Value (CachedCharacterToDoDisarm.CharacterInfo.FirstName));
        CachedDisarmStat = statObject;
        return bestChoice;
    }

    public void PrepareToDisarmTrap (string statReq, int disarmDifficulty)
    {
        this.CachedDisarmDifficulty = disarmDifficulty;
    }

    public void TriggerCurrentTrap ()
    {
        // The text starts with two newlines. Each target not in AvoidedCurrentTrap loses 30 HP and
        // has its stats UI refreshed, and a "lost" line with ModifyHP's return value is appended,
        // with newlines between entries.
        mNextEventText = string.Empty;
        this.mNextEventText += "\n\n";
        for (int i = 0; i < this.TargetOfCurrentTrap.Count; i++) {
            if (this.AvoidedCurrentTrap.Contains (TargetOfCurrentTrap [i])) {
                continue;
            }
            int val = TargetOfCurrentTrap [i].ModifyHP (-30, true);
            CombatEngineTIO.Instance.GetPlayerStatsUI (TargetOfCurrentTrap [i]).OnTakeDamage ();
            CombatEngineTIO.Instance.UpdatePlayerStatsUI (TargetOfCurrentTrap [i]);
            mNextEventText += TargetOfCurrentTrap [i].CharacterInfo.FirstLastName + " lost " + val + "HP";
            if (i < this.TargetOfCurrentTrap.Count - 1) {
                mNextEventText += "\n";
            }
        }
    }

    public TrapObject GetTrap (TrapType type, int difficulty)
    {
        string difficultyString = string.Empty;
        // Difficulty bands: 0–2 easy, 3–5 medium, 6–8 hard, 9–10 hardest; other values leave the
        // string empty.
        switch (difficulty) {
        case 0:
        case 1:
        case 2:
            difficultyString = "easy";
            break;
        case 3:
        case 4:
        case 5:
            difficultyString = "medium";
            break;
        case 6:
        case 7:
        case 8:
            difficultyString = "hard";
            break;
        case 9:
        case 10:
            difficultyString = "hardest";
            break;
        }
        // Traps must already hold a list for this type, or the dictionary lookup throws.
        List<TrapObject> traps = this.Traps [type].Where (a => a.Difficulty == difficultyString).ToList ();
        if (type == TrapType.BlockedPath) {
            for (int i = 0; i < traps.Count; i++) {
                // Blocked-path traps with an empty tileset list fit any tileset; otherwise the
                // current tileset must be in the list. RemoveAt(i--) keeps the index on the next
                // item after a removal.
                if (traps [i].TilesetsAllowed.Count > 0) {
                    bool match= false;
                    for (int j = 0; j < traps [i].TilesetsAllowed.Count; j++) {
                        if (traps [i].TilesetsAllowed [j] == TioDungeons.Instance.GetCurrentTileSettingsDetails ().Type) {
                            match = true;
                            break;
                        }
                    }
                    if (!match) {
                        traps.RemoveAt (i--);
                    }

                }
            }
        }
        // Picks uniformly among the remaining traps, or returns null when none remain.
        if (traps.Count == 0) {
            return null;
        }
        return traps [UnityEngine.Random.Range (0, traps.Count)];
    }
}
