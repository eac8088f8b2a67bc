/*
 * Holds one scripted event's settings, parsed from string fields into typed properties and string
 * lists, plus usage tracking that decides when the event may run again. The main constructor
 * splits comma-separated lists and reads requirements as Type:Data pairs. Trap, BlockedPath and
 * Secrets requirements also register a trap or secret with QuestAndDialogueLoader's managers,
 * tagged with the event id. The copy constructor gives the copy its own lists and registers
 * nothing. IncrementUsage sets NextCanUseDate, which IsAvailable compares with the current day.
 */
using System;
using System.Collections.Generic;
using TIO.Quests;

public class ScriptedEventObject
{
    public ScriptedEventObject(string id, string triggerEnum, int priority, int daysUntilRepeat, string tags, string eventName, bool isConversation,  string checkForActiveQuest, string triggerMetaData, bool reactionsEnabled, string prevNode, string lastDungeonActionsReq, int randomChanceToTrigger, string disqualifyingNodes, string requirements, bool isEnabled, string questName)
    {
        EventNameId = id;
        ScriptedTrigger = triggerEnum;
        Priority = priority;
        DelayBeforeRepeatInDays = daysUntilRepeat;
        EventTitle = eventName;
        IsConversation = isConversation;
        QuestToCheckFor = checkForActiveQuest;
        TriggerMetaData = triggerMetaData;
        ReactionsEnabled = reactionsEnabled;
        RandomChanceToTrigger = randomChanceToTrigger;
        IsEnabled = isEnabled;


        // Requirements are comma-separated Type:Data pairs with no trimming. Only the text before
        // the first colon and between the first and second colon is used. An entry without a colon
        // throws IndexOutOfRangeException.
        if (requirements != string.Empty)
        {
            string[] reqsList = requirements.Split(',');
            foreach (string req in reqsList)
            {
                string[] eventRequirement = req.Split(':');
                ScriptedEventRequirement reqObj = new ScriptedEventRequirement();
                reqObj.Type = Utility.GetEnumFromString<ScriptedEventRequirementType>(eventRequirement[0]);
                reqObj.Data = eventRequirement[1];
                Requirements.Add(reqObj);

                switch (reqObj.Type)
                {
                    case ScriptedEventRequirementType.Trap:
                        // Data is space-separated: a trap type name, then a string, then an
                        // integer read with int.Parse, which throws on non-numeric text.
                        string[] args = reqObj.Data.Split(' ');
                        TrapObject trap = new TrapObject(Utility.GetEnumFromString<TrapType>(args[0]), args[1], int.Parse(args[2]), EventNameId);
                        // EventNameId is set before parsing, so every registered trap carries this
                        // event's id.
                        QuestAndDialogueLoader.Instance.TrapManager.AddTrap(trap);
                        break;
                    case ScriptedEventRequirementType.BlockedPath:
                        {
                            string[] args2 = reqObj.Data.Split(' ');
                            // The first token lists tileset names joined by '|'; for example "A|B"
                            // gives two allowed tilesets.
                            string[] tilesetArray = args2[0].Split('|');
                            List<TileSetType> tileSets = new List<TileSetType>();
                            foreach (string s in tilesetArray)
                            {
                                tileSets.Add(Utility.GetEnumFromString<TileSetType>(s));
                            }
                            // The trap type is fixed here; the second and third tokens are read as
                            // in the Trap case.
                            TrapObject blockedTrap = new TrapObject(TrapType.BlockedPath, args2[1], int.Parse(args2[2]), EventNameId);
                            blockedTrap.TilesetsAllowed = tileSets;
                            QuestAndDialogueLoader.Instance.TrapManager.AddTrap(blockedTrap);
                        }
                        break;
                    case ScriptedEventRequirementType.Secrets:
                        {
                            string[] args3 = reqObj.Data.Split(' ');
                            string[] tilesetArray = args3[0].Split('|');
                            List<TileSetType> tileSets = new List<TileSetType>();
                            foreach (string s in tilesetArray)
                            {
                                tileSets.Add(Utility.GetEnumFromString<TileSetType>(s));
                            }
                            // The second token is the secret type, which also picks the list in
                            // SecretManager.Secrets that receives this secret.
                            SecretTypeEnum type = Utility.GetEnumFromString<SecretTypeEnum>(args3[1]);
                            SecretEvent se = new SecretEvent(EventNameId, tileSets, type);
                            QuestAndDialogueLoader.Instance.SecretManager.Secrets[type].Add(se);
                        }
                        break;
                }
            }
        }

        // Empty strings are skipped because splitting "" yields one empty entry; "a,b" gives two
        // entries.
        if (prevNode != string.Empty)
        {
            string[] previousNodesArray = prevNode.Split(',');
            PreviousNodes.AddRange(previousNodesArray);
            
        }

        if (disqualifyingNodes != string.Empty)
        {
            string[] disqualifyingNodesArray = disqualifyingNodes.Split(',');
            DisqualifyingNodes.AddRange(disqualifyingNodesArray);

        }

        if (lastDungeonActionsReq != string.Empty)
        {
            string[] lastDungeonActionsReqArray = lastDungeonActionsReq.Split(',');
            LastDungeonActionsRequired.AddRange(lastDungeonActionsReqArray);
        }

        // Tags have no empty check, so an empty tags string adds one empty entry to
        // TriggerReqTags.
        string[] checkTagsArray = tags.Split(',');
        for (int i = 0; i < checkTagsArray.Length; ++i)
            TriggerReqTags.Add(checkTagsArray[i]);

        AssociatedQuestName = questName;
    }

    /// <summary>
    /// Builds new list instances, so adding to or removing from one object's lists does not change
    /// the other's. TimesUsed, LastUsedDay and NextCanUseDate start at zero, and no traps or
    /// secrets are registered again.
    /// </summary>
    public ScriptedEventObject(ScriptedEventObject dialogueObj)
    {
        EventNameId = dialogueObj.EventNameId;
        ScriptedTrigger = dialogueObj.ScriptedTrigger;
        Priority = dialogueObj.Priority;
        DelayBeforeRepeatInDays = dialogueObj.DelayBeforeRepeatInDays;
        IsConversation = dialogueObj.IsConversation;

        QuestToCheckFor = dialogueObj.QuestToCheckFor;
        TriggerMetaData = dialogueObj.TriggerMetaData;
        LastDungeonActionsRequired = new List<string>(dialogueObj.LastDungeonActionsRequired);
        RandomChanceToTrigger = dialogueObj.RandomChanceToTrigger;
        PreviousNodes = new List<string>(dialogueObj.PreviousNodes);
        DisqualifyingNodes = new List<string>(dialogueObj.DisqualifyingNodes);
        TriggerReqTags = new List<string>(dialogueObj.TriggerReqTags);
        EventTitle = dialogueObj.EventTitle;
        Requirements = new List<ScriptedEventRequirement>(dialogueObj.Requirements);
        IsEnabled = dialogueObj.IsEnabled;
        AssociatedQuestName = dialogueObj.AssociatedQuestName;
    }

    public string EventNameId
    {
        get;
        private set;
    }

    public string EventTitle
    {
        get;
        private set;
    }

    public string ScriptedTrigger
    {
        get;
        private set;
    }

    public int Priority
    {
        get;
        private set;
    }

    public int DelayBeforeRepeatInDays
    {
        get;
        private set;
    }

    public int TimesUsed
    {
        get;
        private set;
    }

    public int LastUsedDay
    {
        get;
        private set;
    }

    /// <summary>
    /// Stays 0 until first use, so an enabled event is available from day 0; -1 means never again.
    /// </summary>
    public int NextCanUseDate
    {
        get;
        private set;
    }

    public List<string> TriggerReqTags = new List<string>();
    public List<ScriptedEventRequirement> Requirements = new List<ScriptedEventRequirement>();

    public bool IsConversation
    {
        get;
        private set;
    }

    public bool IsAvailable
    {
        get
        {
            // Example: used on day 10 with a delay of 3 gives NextCanUseDate 13, so the event is
            // available from day 13 on. IsEnabled false or NextCanUseDate -1 makes it unavailable.
            return IsEnabled && NextCanUseDate != -1 && WorldInfo.Instance.CurrentDaySinceStartOfTime >= NextCanUseDate ? true : false;
        }
    }

    public string QuestToCheckFor
    {
        get;
        private set;
    }

    public string TriggerMetaData
    {
        get;
        set;
    }

    public bool ReactionsEnabled
    {
        get;
        private set;
    }

    public int RandomChanceToTrigger
    {
        get;
        private set;
    }

    /// <summary>
    /// These three lists are split from their comma-separated constructor strings and stay empty
    /// when the string is empty.
    /// </summary>
    public List<string> PreviousNodes = new List<string>();

    public List<string> DisqualifyingNodes = new List<string>();

    public List<string> LastDungeonActionsRequired = new List<string>();

    public bool IsEnabled
    {
        get;
        private set;
    }

    public string AssociatedQuestName
    {
        get;
        set;
    }

    public void IncrementUsage()
    {
        ++TimesUsed;
        LastUsedDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;

        // A delay of -1 makes the event single-use: NextCanUseDate -1 keeps IsAvailable false from
        // then on.
        if (DelayBeforeRepeatInDays == -1)
            NextCanUseDate = -1;
        else
        {
            NextCanUseDate = LastUsedDay + DelayBeforeRepeatInDays;
        }
    }

    /// <summary>
    /// Changes only IsEnabled; usage dates are kept, so a re-enabled event still waits for
    /// NextCanUseDate.
    /// </summary>
    public void SetEnabled(bool e)
    {
        IsEnabled = e;
    }
}
