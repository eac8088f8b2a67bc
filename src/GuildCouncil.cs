/*
 * Holds the guild's three council seats and keeps every replaced occupant in a history list for
 * that role. Static factories build candidates at a level clamped to 0–10, either from an existing
 * character or from random template data. AdvanceDay and OnMonthlyUpdate pass the tick to each
 * filled seat, and a seat whose monthly update returns false is emptied through its setter, which
 * archives the occupant. SaveData and LoadData must keep one order: three presence flags, each
 * followed by its member's data when set, then three counted history lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Description: Main class that controls the guild council that is advisors and help with certain options in game
//	Battlemaster: Helps with training the troops and with recruiting.
//	Emissary: Helps with diplomacy through faction rep gain bonuses and gold quest bonuses.
//	Spymaster: Helps with espionage through stealth and spymaster skill.
//
public class GuildCouncil
{
    /// <summary>
    /// One history list per role. A seat holder is appended whenever its setter replaces it, and
    /// that includes being replaced by null.
    /// </summary>
    private List<GuildCouncilBattlemaster> PreviousBattlemaster = new List<GuildCouncilBattlemaster>();
    private List<GuildCouncilEmissary> PreviousEmissary = new List<GuildCouncilEmissary>();
    private List<GuildCouncilSpymaster> PreviousSpymaster = new List<GuildCouncilSpymaster>();

    /// <summary>
    /// Current seat holders; null means the seat is empty.
    /// </summary>
    public GuildCouncilBattlemaster Battlemaster;
    public GuildCouncilEmissary Emissary;
    public GuildCouncilSpymaster Spymaster;

    /// <summary>
    /// Archives the current holder, if there is one, before assigning. Passing null empties the
    /// seat and still archives the old holder, which is how OnMonthlyUpdate removes members.
    /// </summary>
    public void SetBattlemaster(GuildCouncilBattlemaster maa)
    {
        if (Battlemaster != null)
        {
            PreviousBattlemaster.Add(Battlemaster);
        }

        Battlemaster = maa;
    }

    /// <summary>
    /// Works the same way as SetBattlemaster, for the emissary seat.
    /// </summary>
    public void SetMasterEmissary(GuildCouncilEmissary emissary)
    {
        if (Emissary != null)
        {
            PreviousEmissary.Add(Emissary);
        }

        Emissary = emissary;
    }

    /// <summary>
    /// Works the same way as SetBattlemaster, for the spymaster seat.
    /// </summary>
    public void SetSpymaster(GuildCouncilSpymaster moi)
    {
        if (Spymaster != null)
        {
            PreviousSpymaster.Add(Spymaster);
        }

        Spymaster = moi;
    }

    /// <summary>
    /// Builds an unhired emissary candidate. The level is clamped first, so -3 becomes 0 and 14
    /// becomes 10, and every stat below uses the clamped value.
    /// </summary>
    public static GuildCouncilEmissary CreatePotentialEmissary(BaseClass character, int level)
    {
        level = Mathf.Min(Mathf.Max(0, level), 10);

        GuildCouncilEmissary emissary = new GuildCouncilEmissary();

        emissary.Character = character;
        emissary.Level = level;

        // Mock up 
        if (character == null)
        {
            // With no character, the candidate gets placeholder names, a birth date 35 to 49 whole
            // years before today (the integer Random.Range excludes 50), and a description and sex
            // taken from a random emissary template for this level.
            emissary.FirstName = "FName";
            emissary.LastName = "LName";

            emissary.BirthDate = WorldInfo.Instance.CurrentDaySinceStartOfTime - (WorldInfo.DAYS_IN_YEAR * UnityEngine.Random.Range(35, 50));

            var json = DynamicDataManager.Instance.GetRandomEmissary(level);
            emissary.Description = json.Description;
            // Sex is male only when the template value upper-cases to "M"; any other value gives
            // female.
            emissary.Sex = json.Sex.ToUpperInvariant() == "M" ? SexEnum.MALE : SexEnum.FEMALE;
        }
        else
        {
            // When a character is given, names and birth day are copied from its info, and Sex is
            // not set on this path.
            emissary.FirstName = character.CharacterInfo.FirstName;
            emissary.LastName = character.CharacterInfo.LastName;
            emissary.BirthDate = character.CharacterInfo.DayBorn;
            emissary.Description = "TODO, need some form a description for guild council members that come from retired players";
        }

        // Each bonus is 0.1 per level plus up to 0.05 random, capped at 1.0. Level 3 gives
        // 0.30–0.35; at level 10 the result is 1.0 to 1.05, and the cap makes it exactly 1.0.
        emissary.FactionRepGainBonus = Mathf.Min(1.0f, (emissary.Level * 0.1f) + UnityEngine.Random.Range(0.0f, 0.05f));
        emissary.GoldQuestBonusRate = Mathf.Min(1.0f, (emissary.Level * 0.1f) + UnityEngine.Random.Range(0.0f, 0.05f));
        // Cost is 10 + 10^(0.26 × level), truncated to an int. Level 0 gives 11, level 5 gives 10
        // + 19.9… = 29, and level 10 gives 10 + 398.1… = 408.
        emissary.CostPerMonth = 10 + (int)Mathf.Pow(10.0f, (emissary.Level * .26f));
        // The base is (level + 1) × 10, with a jitter of -5 to +4 because the integer range
        // excludes 10. Level 0 gives 5–14 and level 10 gives 105–114.
        emissary.DiplomaticSkills = (emissary.Level + 1) * 10 + UnityEngine.Random.Range(0, 10) - 5;

        return emissary;
    }

    /// <summary>
    /// Spymaster candidate: the clamp and identity steps are the same as in the emissary factory.
    /// </summary>
    public static GuildCouncilSpymaster CreatePotentialSpymaster(BaseClass character, int level)
    {
        level = Mathf.Min(Mathf.Max(0, level), 10);

        var spymaster = new GuildCouncilSpymaster();

        spymaster.Character = character;
        spymaster.Level = level;

        // Mock up 
        if (character == null)
        {
            spymaster.FirstName = "FName";
            spymaster.LastName = "LName";

            spymaster.BirthDate = WorldInfo.Instance.CurrentDaySinceStartOfTime - (WorldInfo.DAYS_IN_YEAR * UnityEngine.Random.Range(35, 50));

            // The template is drawn from the spymaster pool, keyed by the clamped level.
            var json = DynamicDataManager.Instance.GetRandomSpymaster(level);
            spymaster.Description = json.Description;
            spymaster.Sex = json.Sex.ToUpperInvariant() == "M" ? SexEnum.MALE : SexEnum.FEMALE;
        }
        else
        {
            spymaster.FirstName = character.CharacterInfo.FirstName;
            spymaster.LastName = character.CharacterInfo.LastName;
            spymaster.BirthDate = character.CharacterInfo.DayBorn;
            spymaster.Description = "TODO, need some form a description for guild council members that come from retired players";
        }

        // Stealth and spymaster skill use the same (level + 1) × 10 − 5..+4 formula but are rolled
        // separately, so the two can differ by up to 9. The cost follows the emissary curve.
        spymaster.Stealth = (spymaster.Level + 1) * 10 + UnityEngine.Random.Range(0, 10) - 5;
        spymaster.CostPerMonth = 10 + (int)Mathf.Pow(10.0f, (spymaster.Level * .26f));
        spymaster.SpymasterSkill = (spymaster.Level + 1) * 10 + UnityEngine.Random.Range(0, 10) - 5;

        return spymaster;
    }

    /// <summary>
    /// Battlemaster candidate: the clamp and identity steps are the same as in the other factories,
    /// but the stats come from a per-level table instead of formulas.
    /// </summary>
    public static GuildCouncilBattlemaster CreatePotentialBattlemaster(BaseClass character, int level)
    {
        level = Mathf.Min(Mathf.Max(0, level), 10);

        GuildCouncilBattlemaster battlemaster = new GuildCouncilBattlemaster();

        battlemaster.Character = character;
        battlemaster.Level = level;

        // Mock up 
        if (character == null)
        {
            battlemaster.FirstName = "FName";
            battlemaster.LastName = "LName";

            battlemaster.BirthDate = WorldInfo.Instance.CurrentDaySinceStartOfTime - (WorldInfo.DAYS_IN_YEAR * UnityEngine.Random.Range(35, 50));

            var json = DynamicDataManager.Instance.GetRandomBattlemaster(level);
            battlemaster.Description = json.Description;
            battlemaster.Sex = json.Sex.ToUpperInvariant() == "M" ? SexEnum.MALE : SexEnum.FEMALE;
        }
        else
        {
            battlemaster.FirstName = character.CharacterInfo.FirstName;
            battlemaster.LastName = character.CharacterInfo.LastName;
            battlemaster.BirthDate = character.CharacterInfo.DayBorn;
            battlemaster.Description = "TODO, need some form a description for guild council members that come from retired players";
        }

        // Because of the clamp, level is always 0–10, so exactly one case runs. XpRate is a base
        // that rises by about 0.02 per level, plus up to 0.02 random. The counts step up slowly,
        // and each cost is an integer range that excludes its upper bound.
        switch (level)
        {
            case 0:
            {
                // Level 0 example: XpRate is 0.05–0.07 before rounding and the cost is 8–11.
                battlemaster.XpRate = 0.05f + UnityEngine.Random.Range(0.0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 1;
                battlemaster.TotalTraitsToRemoveAtATime = 1;
                battlemaster.ExtraTraitsToRevealFromRecruits = 1;
                battlemaster.ExtraRecruitsInCities = 1;
                battlemaster.TeachingSpeed = 1;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(8, 12);
                break;
            }
            case 1:
            {
                battlemaster.XpRate = 0.07f + UnityEngine.Random.Range(0.0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 1;
                battlemaster.TotalTraitsToRemoveAtATime = 1;
                battlemaster.ExtraTraitsToRevealFromRecruits = 1;
                battlemaster.ExtraRecruitsInCities = 1;
                battlemaster.TeachingSpeed = 2;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(14, 18);
                break;
            }
            case 2:
            {
                battlemaster.XpRate = 0.09f + UnityEngine.Random.Range(0.0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 1;
                battlemaster.TotalTraitsToRemoveAtATime = 1;
                battlemaster.ExtraTraitsToRevealFromRecruits = 1;
                battlemaster.ExtraRecruitsInCities = 2;
                battlemaster.TeachingSpeed = 3;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(20, 25);
                break;
            }
            case 3:
            {
                battlemaster.XpRate = 0.11f + UnityEngine.Random.Range(0.0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 2;
                battlemaster.TotalTraitsToRemoveAtATime = 1;
                battlemaster.ExtraTraitsToRevealFromRecruits = 2;
                battlemaster.ExtraRecruitsInCities = 2;
                battlemaster.TeachingSpeed = 4;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(30, 40);
                break;
            }
            case 4:
            {
                battlemaster.XpRate = 0.13f + UnityEngine.Random.Range(0.0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 2;
                battlemaster.TotalTraitsToRemoveAtATime = 1;
                battlemaster.ExtraTraitsToRevealFromRecruits = 2;
                battlemaster.ExtraRecruitsInCities = 2;
                battlemaster.TeachingSpeed = 5;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(55, 65);
                break;
            }
            case 5:
            {
                battlemaster.XpRate = 0.15f + UnityEngine.Random.Range(0.0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 2;
                battlemaster.TotalTraitsToRemoveAtATime = 2;
                battlemaster.ExtraTraitsToRevealFromRecruits = 2;
                battlemaster.ExtraRecruitsInCities = 2;
                battlemaster.TeachingSpeed = 6;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(75, 90);
                break;
            }
            case 6:
            {
                battlemaster.XpRate = 0.17f + UnityEngine.Random.Range(0.0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 2;
                battlemaster.TotalTraitsToRemoveAtATime = 2;
                battlemaster.ExtraTraitsToRevealFromRecruits = 2;
                battlemaster.ExtraRecruitsInCities = 3;
                battlemaster.TeachingSpeed = 7;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(120, 150);
                break;
            }
            case 7:
            {
                battlemaster.XpRate = 0.19f + UnityEngine.Random.Range(0.0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 2;
                battlemaster.TotalTraitsToRemoveAtATime = 2;
                battlemaster.ExtraTraitsToRevealFromRecruits = 2;
                battlemaster.ExtraRecruitsInCities = 3;
                battlemaster.TeachingSpeed = 8;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(150, 180);
                break;
            }
            case 8:
            {
                battlemaster.XpRate = 0.2f + UnityEngine.Random.Range(0.0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 3;
                battlemaster.TotalTraitsToRemoveAtATime = 2;
                battlemaster.ExtraTraitsToRevealFromRecruits = 3;
                battlemaster.ExtraRecruitsInCities = 3;
                battlemaster.TeachingSpeed = 9;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(200, 230);
                break;
            }
            case 9:
            {
                battlemaster.XpRate = 0.22f + UnityEngine.Random.Range(0.0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 3;
                battlemaster.TotalTraitsToRemoveAtATime = 3;
                battlemaster.ExtraTraitsToRevealFromRecruits = 4;
                battlemaster.ExtraRecruitsInCities = 4;
                battlemaster.TeachingSpeed = 10;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(300, 350);
                break;
            }
            case 10:
            {
                battlemaster.XpRate = 0.23f + UnityEngine.Random.Range(0.0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 3;
                battlemaster.TotalTraitsToRemoveAtATime = 3;
                battlemaster.ExtraTraitsToRevealFromRecruits = 5;
                battlemaster.ExtraRecruitsInCities = 5;
                battlemaster.TeachingSpeed = 11;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(400, 500);
                break;
            }
        }

        // Rounds XpRate to two decimals; for example, 0.0537 becomes 0.05.
        battlemaster.XpRate = (float)Math.Round(battlemaster.XpRate, 2);

        // Copies the full Development trait list, so removals leave the population manager's list
        // untouched. Random entries are then deleted until at most four remain. A source with four
        // or fewer traits is kept whole.
        battlemaster.Traits[CharacterTraitCategory.Development] = new List<CharacterTrait>(PopulationManager.Instance.CharacterTraitByCategory[CharacterTraitCategory.Development]);
        while (battlemaster.Traits[CharacterTraitCategory.Development].Count > 4)
        {
            // Each pass removes one uniformly chosen index; the integer range excludes Count, so
            // the index is always valid.
            battlemaster.Traits[CharacterTraitCategory.Development].RemoveAt(UnityEngine.Random.Range(0, battlemaster.Traits[CharacterTraitCategory.Development].Count));
        }

        return battlemaster;
    }

    /// <summary>
    /// Passes the daily tick to each filled seat and skips empty ones.
    /// </summary>
    public void AdvanceDay()
    {
        if (Battlemaster != null)
            Battlemaster.AdvanceDay();

        if (Emissary != null)
            Emissary.AdvanceDay();

        if (Spymaster != null)
            Spymaster.AdvanceDay();
    }

    public void OnMonthlyUpdate()
    {
        // A false monthly result empties the seat through its setter, which moves the departing
        // member into the history list. Seats are checked in battlemaster, emissary, spymaster
        // order.
        if (Battlemaster != null && Battlemaster.OnMonthlyUpdate() == false)
        {
            SetBattlemaster(null);
        }

        if (Emissary != null && Emissary.OnMonthlyUpdate() == false)
        {
            SetMasterEmissary(null);
        }

        if (Spymaster != null && Spymaster.OnMonthlyUpdate() == false)
        {
            SetSpymaster(null);
        }
    }

    /// <summary>
    /// For each seat, writes a bool flag and then the member's data only when the seat is filled.
    /// After that, each history list is written as a count followed by that many records. LoadData
    /// reads exactly this sequence, so a change here must be mirrored there.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(Battlemaster != null);
        if (Battlemaster != null)
        {
            Battlemaster.SaveData(writer);
        }

        writer.Write(Emissary != null);
        if (Emissary != null)
        {
            Emissary.SaveData(writer);
        }

        writer.Write(Spymaster != null);
        if (Spymaster != null)
        {
            Spymaster.SaveData(writer);
        }

        writer.Write(PreviousBattlemaster.Count);
        for (int i = 0; i < PreviousBattlemaster.Count; ++i)
        {
            PreviousBattlemaster[i].SaveData(writer);
        }

        writer.Write(PreviousEmissary.Count);
        for (int i = 0; i < PreviousEmissary.Count; ++i)
        {
            PreviousEmissary[i].SaveData(writer);
        }

        writer.Write(PreviousSpymaster.Count);
        for (int i = 0; i < PreviousSpymaster.Count; ++i)
        {
            PreviousSpymaster[i].SaveData(writer);
        }
    }

    public void LoadData(ES2Reader reader)
    {
        // All three seats are cleared before the flags are read. A seat saved as empty
        // therefore loads as null.
        Battlemaster = null;
        Emissary = null;
        Spymaster = null;

        // Each flag decides whether a member record follows. Reading out of step with SaveData
        // would misalign every later value.
        if (reader.Read<bool>())
        {
            Battlemaster = new GuildCouncilBattlemaster();
            Battlemaster.LoadData(reader);
        }

        if (reader.Read<bool>())
        {
            Emissary = new GuildCouncilEmissary();
            Emissary.LoadData(reader);
        }

        if (reader.Read<bool>())
        {
            Spymaster = new GuildCouncilSpymaster();
            Spymaster.LoadData(reader);
        }

        // Each history list comes back as a count followed by that many records, and each loaded
        // record is appended with Add.
        int amt = reader.Read<int>();
        for (int i = 0; i < amt; ++i)
        {
            var battlemaster = new GuildCouncilBattlemaster();

            battlemaster.LoadData(reader);
            PreviousBattlemaster.Add(battlemaster);
        }

        amt = reader.Read<int>();
        for (int i = 0; i < amt; ++i)
        {
            var emissary = new GuildCouncilEmissary();

            emissary.LoadData(reader);
            PreviousEmissary.Add(emissary);
        }

        amt = reader.Read<int>();
        for (int i = 0; i < amt; ++i)
        {
            var spymaster = new GuildCouncilSpymaster();

            spymaster.LoadData(reader);
            PreviousSpymaster.Add(spymaster);
        }
    }
}
