/*
 * Stores guild-wide skills by enum key, each with a level, a cap and unlock text. The constructor
 * seeds only the guild council skill, already at its max level of 3, with three unlock
 * descriptions. SaveData writes a count and then key/skill pairs, and LoadData replaces the whole
 * dictionary from that same sequence.
 */
using System.Collections.Generic;

public class GuildSkill
{
    public int Level;
    public int MaxLevel;
    public string Name;
    public string Description;
    public List<string> NextLevelDescription = new List<string>();

    /// <summary>
    /// The field order here must match LoadData field for field.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(Level);
        writer.Write(MaxLevel);
        writer.Write(Name);
        writer.Write(Description);
        writer.Write(NextLevelDescription);
    }

    public void LoadData(ES2Reader reader)
    {
        Level = reader.Read<int>();
        MaxLevel = reader.Read<int>();
        Name = reader.Read<string>();
        Description = reader.Read<string>();
        NextLevelDescription = reader.ReadList<string>();
    }
}

public class GuildSkillsManager
{
    public Dictionary<GuildSkillEnum, GuildSkill> Skills = new Dictionary<GuildSkillEnum, GuildSkill>();

    public GuildSkillsManager()
    {
        GuildSkill guildCouncilSkill = new GuildSkill
        {
            Level = 3,
            MaxLevel = 3,
            Name = "Guild Council",
            Description = "Allows you to hire guild council members.",
        };

        guildCouncilSkill.NextLevelDescription.Add("Unlock the ability to hire a Battlemaster to aid with training your troops.");
        guildCouncilSkill.NextLevelDescription.Add("Unlock the ability to hire an Emissary to help improve relations among other factions.");
        guildCouncilSkill.NextLevelDescription.Add("Unlock the ability to hire a Master Of Intrigue to aid your ability to make political plays from the shadows.");

        Skills[GuildSkillEnum.GuildCouncil] = guildCouncilSkill;
    }

    public void SaveData(ES2Writer writer)
    {
        writer.Write(Skills.Keys.Count);
        foreach (var skill in Skills)
        {
            writer.Write(skill.Key);
            skill.Value.SaveData(writer);
        }
    }

    public void LoadData(ES2Reader reader)
    {
        // The count comes first, so the loop knows how many key/skill pairs follow.
        int amt = reader.Read<int>();

        // A fresh dictionary discards the constructor's defaults, so a save with zero entries
        // loads as no skills at all.
        Skills = new Dictionary<GuildSkillEnum, GuildSkill>();
        for (int i = 0; i < amt; ++i)
        {
            var skill = reader.Read<GuildSkillEnum>();
            var gs = new GuildSkill();
            gs.LoadData(reader);

            // Assigning through the indexer means a repeated key keeps the last record instead of
            // throwing.
            Skills[skill] = gs;
        }
    }
}
