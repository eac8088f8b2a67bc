using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The catalogue of quest and bounty templates that the dialogue loader builds from the quest
/// nodes, looked up by id, node name and quest giver location. A plain-class singleton created
/// on first Instance access.
/// </summary>
public class QuestEngine
{
    private static QuestEngine _instance;

    public static QuestEngine Instance
    {
        get
        {
            if (_instance == null)
                _instance = new QuestEngine();

            return _instance;
        }
    }

    /// <summary>
    /// The quest that debug starts (and the last one assigned through dialogue) run.
    /// </summary>
    public static ShortGuid DEBUG_QUEST_ID;

    /// <summary>
    /// How many notices a city's bounty board shows.
    /// </summary>
    public const int BOUNTY_BOARD_SIZE = 3;

    private Dictionary<ShortGuid, Quest> mQuestsById = new Dictionary<ShortGuid, Quest>();
    private Dictionary<string, Quest> mQuestsByNodeName = new Dictionary<string, Quest>();
    private Dictionary<QuestGiverLoc, List<Quest>> mQuestsByLoc = new Dictionary<QuestGiverLoc, List<Quest>>();
    private List<Quest> mRepeatableQuests = new List<Quest>();
    private Dictionary<ShortGuid, BountyQuest> mBountiesById = new Dictionary<ShortGuid, BountyQuest>();
    private Dictionary<string, BountyQuest> mBountiesByNodeName = new Dictionary<string, BountyQuest>();
    private List<BountyQuest> mBounties = new List<BountyQuest>();

    public QuestEngine()
    {
        for (int i = 0; i < (int)QuestGiverLoc.Count; ++i)
            mQuestsByLoc[(QuestGiverLoc)i] = new List<Quest>();
    }

    /// <summary>
    /// The live quest whose dungeon the party is running, or null when none is being run.
    /// </summary>
    public CachedQuest CurrentlyActiveQuest
    {
        get
        {
            string nodeName = PartyManager.Instance.CurrentlActiveQuestBeingRun;
            if (string.IsNullOrEmpty(nodeName))
                return null;

            return GuildManager.Instance.GetActiveOrFinishedQuestByNodeName(nodeName);
        }
    }

    /// <summary>
    /// A quest added again under the same node name replaces the earlier template.
    /// </summary>
    public void AddQuest(Quest quest)
    {
        Quest old;
        if (mQuestsByNodeName.TryGetValue(quest.NodeName, out old))
        {
            mQuestsById.Remove(old.ID);
            mQuestsByLoc[old.QuestGiverLocation].Remove(old);
            mRepeatableQuests.Remove(old);
        }

        mQuestsById[quest.ID] = quest;
        mQuestsByNodeName[quest.NodeName] = quest;
        mQuestsByLoc[quest.QuestGiverLocation].Add(quest);
        if (quest.RepeatableDetails.IsRepeatable)
        {
            mRepeatableQuests.Add(quest);
        }
    }

    public void AddBounty(BountyQuest bounty)
    {
        BountyQuest old;
        if (mBountiesByNodeName.TryGetValue(bounty.NodeName, out old))
        {
            mBountiesById.Remove(old.ID);
            mBounties.Remove(old);
        }

        mBountiesById[bounty.ID] = bounty;
        mBountiesByNodeName[bounty.NodeName] = bounty;
        mBounties.Add(bounty);
    }

    public Quest GetQuestById(ShortGuid id)
    {
        Quest quest;
        if (!mQuestsById.TryGetValue(id, out quest))
        {
            Debug.LogWarning("No quest found with the id " + id);
            return null;
        }
        return quest;
    }

    public Quest GetQuestByNodeName(string nodeName)
    {
        Quest quest;
        if (nodeName == null || !mQuestsByNodeName.TryGetValue(nodeName, out quest))
        {
            return null;
        }
        return quest;
    }

    /// <summary>
    /// The quests that the given kind of quest giver hands out.
    /// </summary>
    public IList<Quest> GetQuestByLoc(QuestGiverLoc loc)
    {
        return mQuestsByLoc[loc].AsReadOnly();
    }

    public BountyQuest GetBountyById(ShortGuid id)
    {
        BountyQuest bounty;
        if (!mBountiesById.TryGetValue(id, out bounty))
        {
            Debug.LogWarning("No bounty found with the id " + id);
            return null;
        }
        return bounty;
    }

    public BountyQuest GetBountyByNodeName(string nodeName)
    {
        BountyQuest bounty;
        if (nodeName == null || !mBountiesByNodeName.TryGetValue(nodeName, out bounty))
        {
            return null;
        }
        return bounty;
    }

    /// <summary>
    /// Sets the state of a live quest. Closing it stamps the template's finish day, which the
    /// repeat rules read.
    /// </summary>
    public void UpdateQuestState(CachedQuest quest, QuestState state)
    {
        quest.CurrentQuestState = state;
        if (state == QuestState.CLOSED)
        {
            quest.Quest.LastDateFinished = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        }
    }

    /// <summary>
    /// Up to BOUNTY_BOARD_SIZE bounties, picked at random among those the guild has not taken on.
    /// </summary>
    public List<BountyQuest> GetRandomBountiesForBountyBoard()
    {
        List<BountyQuest> available = new List<BountyQuest>();
        for (int i = 0; i < mBounties.Count; i++)
        {
            if (!GuildManager.Instance.IsBountyActive(mBounties[i].NodeName))
            {
                available.Add(mBounties[i]);
            }
        }

        available.Shuffle();
        if (available.Count > BOUNTY_BOARD_SIZE)
        {
            available.RemoveRange(BOUNTY_BOARD_SIZE, available.Count - BOUNTY_BOARD_SIZE);
        }
        return available;
    }

    /// <summary>
    /// New order for the repeatable quests, so hub towns get a different pick.
    /// </summary>
    public void ShuffleRepeatableQuests()
    {
        mRepeatableQuests.Shuffle(UnityEngine.Random.Range(0, int.MaxValue));
    }

    /// <summary>
    /// The first repeatable quest, in shuffled order, of the type and variant that may be offered
    /// again: never finished, or finished at least MinDaysBeforeRepeat days ago. Null if none.
    /// </summary>
    public Quest GetRepeatableQuestByType(RepeatableQuestType type, RepeatableQuestVariant variant)
    {
        int today = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        for (int i = 0; i < mRepeatableQuests.Count; i++)
        {
            Quest quest = mRepeatableQuests[i];
            if (quest.RepeatableDetails.Type != type || quest.RepeatableDetails.Variant != variant)
                continue;

            if (quest.LastDateFinished == -1 || today - quest.LastDateFinished >= quest.MinDaysBeforeRepeat)
            {
                quest.LastDateSeen = today;
                return quest;
            }
        }
        return null;
    }
}
