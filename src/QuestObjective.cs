/// <summary>
/// One objective of a live quest. The objective every quest starts with is the "primary" one,
/// which the dialogue command UpdateQuestObjective addresses by default.
/// </summary>
public class QuestObjective
{
    /// <summary>
    /// Field order here is the save format; LoadData reads in the same order.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(UniqueId);
        writer.Write(ShortDescription);
        writer.Write((int)Status);
    }

    public void LoadData(ES2Reader reader)
    {
        UniqueId = reader.Read<string>();
        ShortDescription = reader.Read<string>();
        Status = (QuestObjectiveStatus)reader.Read<int>();
    }

    public string UniqueId = "primary";

    public string ShortDescription = string.Empty;

    public QuestObjectiveStatus Status = QuestObjectiveStatus.ACTIVE;
}
