using System.Collections.Generic;
using UnityEngine;
using Yarn;

/// <summary>
/// The game's store of dialogue variables. Quest and event nodes set their variables when run, and
/// the loader reads them back; ResetToDefaults before each node makes every variable the loaders
/// read start from its default, so a node that leaves one out gets the default, not the value of
/// the node before it.
/// </summary>
public class TIOQuestAndDialogueVariableStorage : Yarn.Unity.VariableStorageBehaviour
{
    /// <summary>
    /// Defaults of the variables that quest, event and dialogue nodes may set.
    /// </summary>
    private static readonly Dictionary<string, object> DefaultValues = new Dictionary<string, object>
    {
        // Quests and bounties
        { "$QuestName", string.Empty },
        { "$QuestDescription", string.Empty },
        { "$ShortDescription", string.Empty },
        { "$XpReward", 0f },
        { "$Tileset", string.Empty },
        { "$QuestItem", string.Empty },
        { "$EnemyCategoryGroup", string.Empty },
        { "$MetaData", string.Empty },
        { "$TurnInSpot", "nearesttown" },
        { "$Expiration", 50f },
        { "$MinDaysBeforeRepeat", 300f },
        { "$DespawnTimer", 0f },
        { "$BountyKillTags", string.Empty },
        { "$DungeonLocation", string.Empty },
        { "$StartDungeonImmediately", false },
        { "$DungeonStart", string.Empty },
        { "$QuestGoal", string.Empty },
        { "$QuestTurnInEventNode", string.Empty },
        { "$DungeonLocName", string.Empty },
        { "$BossEncounter", string.Empty },
        { "$BossScriptedEvent", string.Empty },
        { "$Requirements", string.Empty },
        { "$PartyRequirements", string.Empty },
        { "$QuestGiverLocation", string.Empty },
        { "$QuestIntro", string.Empty },
        { "$IntroEvent", string.Empty },
        { "$ExpirationEvent", string.Empty },
        { "$DungeonMarkerCustomArt", string.Empty },
        { "$DungeonMarkerType", string.Empty },
        { "$CampingEvents", string.Empty },
        { "$QuestGiverDetails", string.Empty },
        { "$DungeonEvents", string.Empty },
        { "$Shrine", string.Empty },
        { "$RepeatableDetails", string.Empty },
        // Scripted events
        { "$EventTrigger", string.Empty },
        { "$Priority", 0f },
        { "$DaysUntilRepeat", 0f },
        { "$TriggerTags", string.Empty },
        { "$EventTitle", string.Empty },
        { "$CheckForActiveQuest", string.Empty },
        { "$EventTriggerMetaData", string.Empty },
        { "$ReactionsEnabled", true },
        { "$PrevNode", string.Empty },
        { "$DisqualifyingNodes", string.Empty },
        { "$LastDungeonRequiredActions", string.Empty },
        { "$RandomChanceToTrigger", 100f },
        { "$IsEnabled", true },
        // Dialogue and traps
        { "$DialogueAutoAdvance", 0f },
        { "$TrapDisarmed", false },
        { "$TrapDodged", false },
        { "$TrapDiscovered", false },
    };

    private Dictionary<string, Value> mVariables = new Dictionary<string, Value>();

    void Awake()
    {
        ResetToDefaults();
    }

    public override void SetValue(string variableName, Value value)
    {
        mVariables[variableName] = value;
    }

    /// <summary>
    /// A variable never set and without a default is Value.NULL.
    /// </summary>
    public override Value GetValue(string variableName)
    {
        Value value;
        if (mVariables.TryGetValue(variableName, out value))
        {
            return value;
        }
        return Value.NULL;
    }

    public override void Clear()
    {
        mVariables.Clear();
    }

    public override void ResetToDefaults()
    {
        Clear();
        foreach (var pair in DefaultValues)
        {
            mVariables[pair.Key] = new Value(pair.Value);
        }
    }
}
