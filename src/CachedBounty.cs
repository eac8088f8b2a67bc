/// <summary>
/// Live copy of a bounty the guild has taken on: its expiry countdown and kill progress, saved with
/// the game.
/// </summary>
public class CachedBounty
{
    /// <summary>
    /// -1 means never expires. Otherwise the count drops once per day and the bounty expires on the
    /// day it reaches zero. Returns true only on that day.
    /// </summary>
    public bool AdvanceDay()
    {
        if (DaysUntilExpiring != -1 && --DaysUntilExpiring == 0)
        {
            HasExpired = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Field order here is the save format; LoadData reads in the same order. The template is saved
    /// by node name, as quest ids are made anew on every load.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(Bounty.NodeName);
        writer.Write(Name);
        writer.Write(Description);
        writer.Write(ShortDescription);
        writer.Write(DaysUntilExpiring);
        writer.Write(DayQuestReceived);
        writer.Write(Progress);
        writer.Write(ProgressGoal);
        writer.Write(HasExpired);
    }

    public void LoadData(ES2Reader reader)
    {
        Bounty = QuestEngine.Instance.GetBountyByNodeName(reader.Read<string>());
        Name = reader.Read<string>();
        Description = reader.Read<string>();
        ShortDescription = reader.Read<string>();
        DaysUntilExpiring = reader.Read<int>();
        DayQuestReceived = reader.Read<int>();
        Progress = reader.Read<int>();
        ProgressGoal = reader.Read<int>();
        HasExpired = reader.Read<bool>();
    }

    public BountyQuest Bounty;

    public string Name;

    public string Description;

    public string ShortDescription;

    /// <summary>
    /// -1 means no expiry; see AdvanceDay.
    /// </summary>
    public int DaysUntilExpiring = -1;

    public int DayQuestReceived = -1;

    public int Progress;

    public int ProgressGoal;

    public bool HasExpired;
}
