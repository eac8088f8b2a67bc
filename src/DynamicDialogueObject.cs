/*
 * Holds the settings of one dialogue entry: its lines, the day window in which it can fire, its
 * triggers, priority, repeat delay, and its party, class and tag requirements. The main
 * constructor stores the values it is given and pads the class requirement list to four entries.
 * The copy constructor duplicates another entry, keeping its ID and unique name. Most settings are
 * read-only after construction through private setters, while the requirement lists and
 * PartyMakeupReq stay public fields that callers can change.
 */
using System;
using System.Collections.Generic;

public class DynamicDialogueObject
{
    public DynamicDialogueObject(string[] dialogue, int expireDay, int dontTriggeBeforeDay, DialogueTriggerEnum firingTrigger, DialogueTriggerEnum catalystTrigger, int priority, bool clearQueueOnFinish, string questName,
        bool fireInstantly, int delayBeforeRepeating, List<string> classReq, bool currentGuildMembersOnly, string additionalData, List<RandomDialogueRequirementTags> catalystTags, List<RandomDialogueRequirementTags> triggerTags, PartyMakeupEnum partyMakeup,
        int numPartyMembersRequired, int advanceTimer, string tooltip)
    {
        // A new list is built from the array, so later changes to the array don't reach
        // DialogueText.
        DialogueText = new List<string>(dialogue);
        ExpireDay = expireDay;
        DontTriggerBeforeDay = dontTriggeBeforeDay;
        FiringTrigger = firingTrigger;
        CatalystTrigger = catalystTrigger;
        Priority = priority;
        ClearQueueOnFinish = clearQueueOnFinish;
        QuestName = questName;
        FireInstantly = fireInstantly;
        DelayBeforeRepeatInDays = delayBeforeRepeating;
        NumPartyMembersRequired = numPartyMembersRequired;
        AutoAdvanceTimer = advanceTimer;
        // The caller's list itself is stored in place of the field's initial empty list, and the
        // padding below adds to that same list.
        CharacterClassReq = classReq;

        // Pads to four entries with "None": a list of one class gets three "None" entries, while a
        // list already holding four or more gets none, because the count is zero or negative and
        // the loop doesn't run.
        int missingClassCount = 4 - classReq.Count;
        for (int i = 0; i < missingClassCount; i++)
        {
            CharacterClassReq.Add("None");
        }

        CurrentGuildMembersOnly = currentGuildMembersOnly;
        AdditionalData = additionalData;
        // Both tag lists are kept as the caller's own list objects, not copies.
        CatalystReqTags = catalystTags;
        TriggeringTagReqs = triggerTags;
        PartyMakeupReq = partyMakeup;
        Tooltip = tooltip;
    }

    /// <summary>
    /// ID is copied over the fresh one from the field initializer, so the copy keeps the source's
    /// identity. DialogueText is the same list object as the source's, while the class requirement
    /// and tag lists are rebuilt element by element into this object's own lists.
    /// </summary>
    public DynamicDialogueObject(DynamicDialogueObject dialogueObj)
    {
        ID = dialogueObj.ID;
        DialogueText = dialogueObj.DialogueText;
        ExpireDay = dialogueObj.ExpireDay;
        DontTriggerBeforeDay = dialogueObj.DontTriggerBeforeDay;
        FiringTrigger = dialogueObj.FiringTrigger;
        CatalystTrigger = dialogueObj.CatalystTrigger;
        Priority = dialogueObj.Priority;
        ClearQueueOnFinish = dialogueObj.ClearQueueOnFinish;
        QuestName = dialogueObj.QuestName;
        FireInstantly = dialogueObj.FireInstantly;
        DelayBeforeRepeatInDays = dialogueObj.DelayBeforeRepeatInDays;
        NumPartyMembersRequired = dialogueObj.NumPartyMembersRequired;
        AutoAdvanceTimer = dialogueObj.AutoAdvanceTimer;

        for (int i = 0; i < dialogueObj.CharacterClassReq.Count; i++)
        {
            CharacterClassReq.Add(dialogueObj.CharacterClassReq[i]);
        }

        CurrentGuildMembersOnly = dialogueObj.CurrentGuildMembersOnly;
        AdditionalData = dialogueObj.AdditionalData;

        for (int i = 0; i < dialogueObj.CatalystReqTags.Count; i++)
        {
            CatalystReqTags.Add(dialogueObj.CatalystReqTags[i]);
        }

        for (int i = 0; i < dialogueObj.TriggeringTagReqs.Count; i++)
        {
            TriggeringTagReqs.Add(dialogueObj.TriggeringTagReqs[i]);
        }

        PartyMakeupReq = dialogueObj.PartyMakeupReq;
        Tooltip = dialogueObj.Tooltip;
        UniqueName = dialogueObj.UniqueName;
    }

    /// <summary>
    /// Field initializers run before either constructor body, so every object starts with a new ID
    /// from Guid.NewGuid, which the copy constructor then replaces.
    /// </summary>
    public ShortGuid ID = Guid.NewGuid();
    public string UniqueName = string.Empty;
    public List<string> DialogueText { get; private set; }
    public int ExpireDay { get; private set; }
    public int DontTriggerBeforeDay { get; private set; }
    public DialogueTriggerEnum FiringTrigger { get; private set; }
    public DialogueTriggerEnum CatalystTrigger { get; private set; }
    public int Priority { get; private set; }
    public bool ClearQueueOnFinish { get; private set; }
    public string QuestName { get; private set; }
    public bool FireInstantly { get; private set; }
    public int DelayBeforeRepeatInDays { get; private set; }
    public int NumPartyMembersRequired { get; private set; }
    public int AutoAdvanceTimer { get; private set; }

    public List<DialogueRequirementCharacterObject> RequiredPartyMembers = new List<DialogueRequirementCharacterObject>();
    public List<string> CharacterClassReq = new List<string>();
    public List<RandomDialogueRequirementTags> CatalystReqTags = new List<RandomDialogueRequirementTags>();
    public List<RandomDialogueRequirementTags> TriggeringTagReqs = new List<RandomDialogueRequirementTags>();
    public PartyMakeupEnum PartyMakeupReq;

    public bool CurrentGuildMembersOnly { get; private set; }
    public string AdditionalData { get; private set; }
    public string Tooltip { get; private set; }

    private int[] WhenCanWeRepeat = {
        999999999, //never
        0,   //Any Day
        1,
        7,
        14,
        21,
        30,
        60,
        90,
        90,
        180,
        270,
        360,
        440,
        530,
        1060,
        1500,
    };
}
