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
    /// Advisors replaced by the Set methods are kept here and saved with the guild, so past hires
    /// survive a reload.
    /// </summary>
    private List<GuildCouncilBattlemaster> PreviousBattlemaster = new List<GuildCouncilBattlemaster>();
    private List<GuildCouncilEmissary> PreviousEmissary = new List<GuildCouncilEmissary>();
    private List<GuildCouncilSpymaster> PreviousSpymaster = new List<GuildCouncilSpymaster>();

    public GuildCouncilBattlemaster Battlemaster;
    public GuildCouncilEmissary Emissary;
    public GuildCouncilSpymaster Spymaster;

    public void SetBattlemaster(GuildCouncilBattlemaster maa)
    {
        // A null current advisor is not archived, so clearing an empty seat adds nothing to the
        // history.
        if (Battlemaster != null)
        {
            PreviousBattlemaster.Add(Battlemaster);
        }

        Battlemaster = maa;
    }

    public void SetMasterEmissary(GuildCouncilEmissary emissary)
    {
        if (Emissary != null)
        {
            PreviousEmissary.Add(Emissary);
        }

        Emissary = emissary;
    }

    public void SetSpymaster(GuildCouncilSpymaster moi)
    {
        if (Spymaster != null)
        {
            PreviousSpymaster.Add(Spymaster);
        }

        Spymaster = moi;
    }

    /// <summary>
    /// Level is clamped to 0..10 before use. Bonuses are capped at 1.0; level 10 gives 1.0 plus up
    /// to 0.05, which the cap cuts back to 1.0.
    /// </summary>
    public static GuildCouncilEmissary CreatePotentialEmissary(BaseClass character, int level)
    {
        level = Mathf.Min(Mathf.Max(0, level), 10);

        GuildCouncilEmissary E = new GuildCouncilEmissary();

        E.Character = character;
        E.Level = level;

        // Mock up 
        if (character == null)
        {
            E.FirstName = "FName";
            E.LastName = "LName";

            // With 120 days to a year, this places the birth date 35 to 49 years back, since
            // integer Random.Range excludes its upper bound.
            E.BirthDate = WorldInfo.Instance.CurrentDaySinceStartOfTime - (120 * UnityEngine.Random.Range(35, 50));

            var json = DynamicDataManager.Instance.GetRandomEmissary(level);
            E.Description = json.Description;
            E.Sex = json.Sex.ToUpperInvariant() == "M" ? SexEnum.MALE : SexEnum.FEMALE;
        }
        else
        {
            E.FirstName = character.CharacterInfo.FirstName;
            E.LastName = character.CharacterInfo.LastName;
            E.BirthDate = character.CharacterInfo.DayBorn;
            E.Description = "TODO, need some form a description for guild council members that come from retired players";
        }

        E.FactionRepGainBonus = Mathf.Min(1.0f, (E.Level * 0.1f) + UnityEngine.Random.Range(0.0f, 0.05f));
        E.GoldQuestBonusRate = Mathf.Min(1.0f, (E.Level * 0.1f) + UnityEngine.Random.Range(0.0f, 0.05f));
        // Cost grows as a power of ten: level 0 costs 11, level 5 costs 10 + (int)10^1.3 = 29,
        // level 10 costs 10 + (int)10^2.6 = 408.
        E.CostPerMonth = 10 + (int)Mathf.Pow(10.0f, ((float)E.Level * .26f));
        // Skill centres on (level + 1) * 10 with a spread of -5..+4; level 0 gives 5..14, level 10
        // gives 105..114.
        E.DiplomaticSkills = (E.Level + 1) * 10 + UnityEngine.Random.Range(0, 10) - 5;

        return E;
    }

    public static GuildCouncilSpymaster CreatePotentialSpymaster(BaseClass character, int level)
    {
        level = Mathf.Min(Mathf.Max(0, level), 10);

        var mP = new GuildCouncilSpymaster();

        mP.Character = character;
        mP.Level = level;

        // Mock up 
        if (character == null)
        {
            mP.FirstName = "FName";
            mP.LastName = "LName";

            mP.BirthDate = WorldInfo.Instance.CurrentDaySinceStartOfTime - (120 * UnityEngine.Random.Range(35, 50));

            var json = DynamicDataManager.Instance.GetRandomSpymaster(level);
            mP.Description = json.Description;
            mP.Sex = json.Sex.ToUpperInvariant() == "M" ? SexEnum.MALE : SexEnum.FEMALE;
        }
        else
        {
            mP.FirstName = character.CharacterInfo.FirstName;
            mP.LastName = character.CharacterInfo.LastName;
            mP.BirthDate = character.CharacterInfo.DayBorn;
            mP.Description = "TODO, need some form a description for guild council members that come from retired players";
        }

        // Same level formula as the emissary's diplomatic skill: level 3 gives 35..44.
        mP.Stealth = (mP.Level + 1) * 10 + UnityEngine.Random.Range(0, 10) - 5;
        mP.CostPerMonth = 10 + (int)Mathf.Pow(10.0f, ((float)mP.Level * .26f));
        mP.SpymasterSkill = (mP.Level + 1) * 10 + UnityEngine.Random.Range(0, 10) - 5;

        return mP;
    }

    public static GuildCouncilBattlemaster CreatePotentialBattlemaster(BaseClass character, int level)
    {
        level = Mathf.Min(Mathf.Max(0, level), 10);

        GuildCouncilBattlemaster M = new GuildCouncilBattlemaster();

        M.Character = character;
        M.Level = level;

        // Mock up 
        if (character == null)
        {
            M.FirstName = "FName";
            M.LastName = "LName";

            M.BirthDate = WorldInfo.Instance.CurrentDaySinceStartOfTime - (120 * UnityEngine.Random.Range(35, 50));

            var json = DynamicDataManager.Instance.GetRandomBattlemaster(level);
            M.Description = json.Description;
            M.Sex = json.Sex.ToUpperInvariant() == "M" ? SexEnum.MALE : SexEnum.FEMALE;
        }
        else
        {
            M.FirstName = character.CharacterInfo.FirstName;
            M.LastName = character.CharacterInfo.LastName;
            M.BirthDate = character.CharacterInfo.DayBorn;
            M.Description = "TODO, need some form a description for guild council members that come from retired players";
        }

        // Each case is a fixed tier table, and level was already clamped to 0..10, so some case
        // always matches. Integer cost ranges exclude their upper bound, so level 0 costs 8..11.
        switch (level)
        {
            case 0:
            {
                M.XpRate = 0.05f + UnityEngine.Random.Range(0.0f, 0.02f);
                M.TotalCharactersToTrainAtATime = 1;
                M.TotalTraitsToRemoveAtATime = 1;
                M.ExtraTraitsToRevealFromRecruits = 1;
                M.ExtraRecruitsInCities = 1;
                M.TeachingSpeed = 1;
                M.CostPerMonth = UnityEngine.Random.Range(8, 12);
                break;
            }
            case 1:
            {
                M.XpRate = 0.07f + UnityEngine.Random.Range(0.0f, 0.02f);
                M.TotalCharactersToTrainAtATime = 1;
                M.TotalTraitsToRemoveAtATime = 1;
                M.ExtraTraitsToRevealFromRecruits = 1;
                M.ExtraRecruitsInCities = 1;
                M.TeachingSpeed = 2;
                M.CostPerMonth = UnityEngine.Random.Range(14, 18);
                break;
            }
            case 2:
            {
                M.XpRate = 0.09f + UnityEngine.Random.Range(0.0f, 0.02f);
                M.TotalCharactersToTrainAtATime = 1;
                M.TotalTraitsToRemoveAtATime = 1;
                M.ExtraTraitsToRevealFromRecruits = 1;
                M.ExtraRecruitsInCities = 2;
                M.TeachingSpeed = 3;
                M.CostPerMonth = UnityEngine.Random.Range(20, 25);
                break;
            }
            case 3:
            {
                M.XpRate = 0.11f + UnityEngine.Random.Range(0.0f, 0.02f);
                M.TotalCharactersToTrainAtATime = 2;
                M.TotalTraitsToRemoveAtATime = 1;
                M.ExtraTraitsToRevealFromRecruits = 2;
                M.ExtraRecruitsInCities = 2;
                M.TeachingSpeed = 4;
                M.CostPerMonth = UnityEngine.Random.Range(30, 40);
                break;
            }
            case 4:
            {
                M.XpRate = 0.13f + UnityEngine.Random.Range(0.0f, 0.02f);
                M.TotalCharactersToTrainAtATime = 2;
                M.TotalTraitsToRemoveAtATime = 1;
                M.ExtraTraitsToRevealFromRecruits = 2;
                M.ExtraRecruitsInCities = 2;
                M.TeachingSpeed = 5;
                M.CostPerMonth = UnityEngine.Random.Range(55, 65);
                break;
            }
            case 5:
            {
                M.XpRate = 0.15f + UnityEngine.Random.Range(0.0f, 0.02f);
                M.TotalCharactersToTrainAtATime = 2;
                M.TotalTraitsToRemoveAtATime = 2;
                M.ExtraTraitsToRevealFromRecruits = 2;
                M.ExtraRecruitsInCities = 2;
                M.TeachingSpeed = 6;
                M.CostPerMonth = UnityEngine.Random.Range(75, 90);
                break;
            }
            case 6:
            {
                M.XpRate = 0.17f + UnityEngine.Random.Range(0.0f, 0.02f);
                M.TotalCharactersToTrainAtATime = 2;
                M.TotalTraitsToRemoveAtATime = 2;
                M.ExtraTraitsToRevealFromRecruits = 2;
                M.ExtraRecruitsInCities = 3;
                M.TeachingSpeed = 7;
                M.CostPerMonth = UnityEngine.Random.Range(120, 150);
                break;
            }
            case 7:
            {
                M.XpRate = 0.19f + UnityEngine.Random.Range(0.0f, 0.02f);
                M.TotalCharactersToTrainAtATime = 2;
                M.TotalTraitsToRemoveAtATime = 2;
                M.ExtraTraitsToRevealFromRecruits = 2;
                M.ExtraRecruitsInCities = 3;
                M.TeachingSpeed = 8;
                M.CostPerMonth = UnityEngine.Random.Range(150, 180);
                break;
            }
            case 8:
            {
                M.XpRate = 0.2f + UnityEngine.Random.Range(0.0f, 0.02f);
                M.TotalCharactersToTrainAtATime = 3;
                M.TotalTraitsToRemoveAtATime = 2;
                M.ExtraTraitsToRevealFromRecruits = 3;
                M.ExtraRecruitsInCities = 3;
                M.TeachingSpeed = 9;
                M.CostPerMonth = UnityEngine.Random.Range(200, 230);
                break;
            }
            case 9:
            {
                M.XpRate = 0.22f + UnityEngine.Random.Range(0.0f, 0.02f);
                M.TotalCharactersToTrainAtATime = 3;
                M.TotalTraitsToRemoveAtATime = 3;
                M.ExtraTraitsToRevealFromRecruits = 4;
                M.ExtraRecruitsInCities = 4;
                M.TeachingSpeed = 10;
                M.CostPerMonth = UnityEngine.Random.Range(300, 350);
                break;
            }
            case 10:
            {
                M.XpRate = 0.23f + UnityEngine.Random.Range(0.0f, 0.02f);
                M.TotalCharactersToTrainAtATime = 3;
                M.TotalTraitsToRemoveAtATime = 3;
                M.ExtraTraitsToRevealFromRecruits = 5;
                M.ExtraRecruitsInCities = 5;
                M.TeachingSpeed = 11;
                M.CostPerMonth = UnityEngine.Random.Range(400, 500);
                break;
            }
        }

        // Rounding to two decimals keeps the shown XP rate tidy; level 0 gives a value from 0.05
        // to 0.07.
        M.XpRate = (float)Math.Round(M.XpRate, 2);

        // The development trait list is copied before trimming, so removing entries never alters
        // the shared population catalogue.
        M.Traits[CharacterTraitCategory.Development] = new List<CharacterTrait>(PopulationManager.Instance.CharacterTraitByCategory[CharacterTraitCategory.Development]);
        // Random entries are removed until at most four are left, so each battlemaster gets a
        // random subset of the development traits.
        while (M.Traits[CharacterTraitCategory.Development].Count > 4)
        {
            M.Traits[CharacterTraitCategory.Development].RemoveAt(UnityEngine.Random.Range(0, M.Traits[CharacterTraitCategory.Development].Count));
        }

        return M;
    }

    public void AdvanceDay()
    {
        if (Battlemaster != null)
            Battlemaster.AdvanceDay();

        if (Emissary != null)
            Emissary.AdvanceDay();

        if (Spymaster != null)
            Spymaster.AdvanceDay();
    }

    /// <summary>
    /// An advisor whose monthly update returns false leaves the seat. Clearing through the Set
    /// method moves that advisor into the history.
    /// </summary>
    public void OnMonthlyUpdate()
    {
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
    /// Layout: a presence flag and data for each seat in the order battlemaster, emissary,
    /// spymaster, then a count and entries for each history list. LoadData must read in exactly
    /// this order.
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

        // History entries are appended, so loading into a council that already has history adds to
        // it.
        int amt = reader.Read<int>();
        for (int i = 0; i < amt; ++i)
        {
            var MAA = new GuildCouncilBattlemaster();

            MAA.LoadData(reader);
            PreviousBattlemaster.Add(MAA);
        }

        amt = reader.Read<int>();
        for (int i = 0; i < amt; ++i)
        {
            var MOE = new GuildCouncilEmissary();

            MOE.LoadData(reader);
            PreviousEmissary.Add(MOE);
        }

        amt = reader.Read<int>();
        for (int i = 0; i < amt; ++i)
        {
            var mP = new GuildCouncilSpymaster();

            mP.LoadData(reader);
            PreviousSpymaster.Add(mP);
        }
    }
}
