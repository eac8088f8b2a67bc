using UnityEngine;

/// <summary>
/// The label over a quest dungeon on the world map: the name of the quest it belongs to, or the
/// place's own name for a dungeon without a quest.
/// </summary>
public class MissionOverheadText : OverheadText
{
    public override void SetText(TravelDestinationObj destination, Vector3 position)
    {
        base.SetText(destination, position);
        DungeonTravelDestinationObj dungeon = destination as DungeonTravelDestinationObj;
        if (dungeon != null)
        {
            CachedQuest quest = GuildManager.Instance.GetActiveQuestByNodeName(dungeon.QuestNodeName);
            if (quest != null)
            {
                Text.SetText(quest.Name);
            }
        }
    }
}
