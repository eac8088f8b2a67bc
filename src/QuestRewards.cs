using System.Collections.Generic;

/// <summary>
/// What a quest pays out: experience, gold and reward entries (item ids, or "&lt;amount&gt;gold").
/// Live quests hold their own copy so the template is left unchanged.
/// </summary>
public class QuestRewards
{
    public QuestRewards()
    {
    }

    public QuestRewards(QuestRewards other)
    {
        xpReward = other.xpReward;
        goldReward = other.goldReward;
        Items = new List<string>(other.Items);
    }

    /// <summary>
    /// Field order here is the save format; LoadData reads in the same order.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(xpReward);
        writer.Write(goldReward);
        writer.Write<string>(Items);
    }

    public void LoadData(ES2Reader reader)
    {
        xpReward = reader.Read<int>();
        goldReward = reader.Read<int>();
        Items = reader.ReadList<string>();
    }

    public int xpReward;

    public int goldReward;

    public List<string> Items = new List<string>();
}
