/// <summary>
/// A dungeon known on the world map: its name, where it lies, and the quest it was placed for
/// (empty for a dungeon without a quest).
/// </summary>
public class DungeonOnMap
{
    public string Name = string.Empty;

    public string Location = string.Empty;

    public string QuestNodeName = string.Empty;
}
