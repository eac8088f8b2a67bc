/*
 * Keeps a catalog of dialogue templates (catalysts) grouped by the trigger that can start them,
 * turns randomly chosen ones into prepared copies when a trigger event arrives, and plays the
 * prepared ones through a queue. The flow is OnDynamicDialogueEvent → filter catalysts →
 * FindDialogueToSendToPreparedList (per-copy party binding in HandleStoringRequiredPartyMakeup) →
 * AddToPreparedList, then HandleTrigger moves prepared copies whose party and tag checks pass into
 * mDialoguesToPlayQueue. PlayDialogue and OnDialogueFinished then drain that queue one line at a
 * time. Initialize must run before any other instance method, because every dictionary lookup here
 * expects a key that only Initialize creates. AdvanceDay prunes expired prepared copies, and a
 * played copy puts its source catalyst on cooldown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// In general, I'd recommend listening to the database message event
/// when a database message has returned. By doing it this way, it should
/// ensure that we don't create our Manager before our Managers are initialized
/// if we call Instance in an Awake function or something.
/// Otherwise, we can just call Initialize now and just make sure whatever GameObject
/// this Manager is attached to is first in the execution order.
/// </summary>
public class DynamicDialogueManager : MonoBehaviour
{
    //Singleton pattern
    private static DynamicDialogueManager _instance;
    /// <summary>
    /// Lazily resolves the singleton: first any instance already in the scene, then, unless the
    /// game is shutting down, a freshly spawned prefab; during shutdown the getter can return null.
    /// </summary>
    public static DynamicDialogueManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(DynamicDialogueManager)) as DynamicDialogueManager;
                if (_instance == null
                    && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                {
                    // The component is read from the spawned prefab, so the prefab is expected to
                    // carry a DynamicDialogueManager; a newly spawned one still needs Initialize
                    // before use.
                    GameObject instance = Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
                    _instance = instance.GetComponent<DynamicDialogueManager>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Reads the backing field directly, so unlike Instance it never searches the scene or spawns
    /// anything.
    /// </summary>
    public static bool isActive 
    {
        get { return (_instance != null); }
    }

    //Class items.
    private Dictionary<DialogueTriggerEnum, List<DynamicDialogueObjectCatalyst>> mCatalystDialogues = new Dictionary<DialogueTriggerEnum, List<DynamicDialogueObjectCatalyst>>();
    /// <summary>
    /// Catalysts are the reusable templates; prepared entries are per-event copies with their
    /// participants already bound, bucketed by FiringTrigger and kept sorted highest priority
    /// first.
    /// </summary>
    private Dictionary<DialogueTriggerEnum, List<DynamicDialogueObjectPrepared>> mDialoguesPrepared = new Dictionary<DialogueTriggerEnum, List<DynamicDialogueObjectPrepared>>();
    /// <summary>
    /// FIFO of prepared copies waiting to play; index 0 is always the next one started.
    /// </summary>
    private List<DynamicDialogueObjectPrepared> mDialoguesToPlayQueue = new List<DynamicDialogueObjectPrepared>();

    /// <summary>
    /// One throttle per trigger; every incoming event for that trigger passes through it before any
    /// other check.
    /// </summary>
    private Dictionary<DialogueTriggerEnum, TriggerFrequencyObject> mTriggerFrequencies = new Dictionary<DialogueTriggerEnum, TriggerFrequencyObject>();
    /// <summary>
    /// Gates both the event subscription in Initialize and the unsubscription in OnDisable, so it
    /// must hold the same value at both times.
    /// </summary>
    public static bool DEBUG_IS_ENABLED = true;
    /// <summary>
    /// True from the moment PlayDialogue starts a line until the queue is found empty.
    /// </summary>
    public bool DialogueIsActive { get; private set; }

    /// <summary>
    /// Moved out of awake and broken into it's own function to make it run after all the Databases.
    /// </summary>
    public void Initialize()
    {
        DialogueIsActive = false;
        // Creates an entry for every trigger value below COUNT, so COUNT itself never has a
        // bucket.
        for (int i = 0; i < (int)DialogueTriggerEnum.COUNT; i++)
        {
            mTriggerFrequencies[(DialogueTriggerEnum)i] = new TriggerFrequencyObject();
            mCatalystDialogues[(DialogueTriggerEnum)i] = new List<DynamicDialogueObjectCatalyst>();
            mDialoguesPrepared[(DialogueTriggerEnum)i] = new List<DynamicDialogueObjectPrepared>();
        }

        // With NextAllowed 10, LOW_HEALTH passes on the 11th event, then the threshold doubles to
        // 20, 40 and so on; every other trigger keeps -1 and always passes.
        mTriggerFrequencies[DialogueTriggerEnum.LOW_HEALTH].NextAllowed = 10;

        if (DEBUG_IS_ENABLED)
        {
            EventManager.Instance.OnDynamicDialogueEvent += OnDynamicDialogueEvent;
        }
    }

    /// <summary>
    /// Requires Initialize first; the catalyst is filed under CatalystTrigger, not FiringTrigger.
    /// </summary>
    public void AddDynamicDialogue(DynamicDialogueObjectCatalyst dialogue)
    {
        mCatalystDialogues[dialogue.CatalystTrigger].Add(dialogue);
    }

    public void OnDisable()
    {
        if (DEBUG_IS_ENABLED)
        {
            EventManager.Instance.OnDynamicDialogueEvent -= OnDynamicDialogueEvent;
        }
    }

    /// <summary>
    /// Returns the stored list itself, so a caller that edits it edits the manager's catalog.
    /// </summary>
    public List<DynamicDialogueObjectCatalyst> GetDynamicDialoguesOfType(DialogueTriggerEnum trigger)
    {
        return mCatalystDialogues[trigger];
    }

    public void OnDynamicDialogueEvent(DialogueTriggerEnum trigger, BaseClass character)
    {
        // The throttle counts this event even when the checks below then reject it.
        if (mTriggerFrequencies[trigger].OnTriggerUsed() == false) //Show this dialogue?
        {
            return;
        }

        // Events from characters that are not IsGoodGuy are dropped except for the three
        // enemy-specific triggers.
        if (!character.IsGoodGuy && trigger != DialogueTriggerEnum.ENEMY_DEATH_SAVED
            && trigger != DialogueTriggerEnum.ENEMY_DIES && trigger != DialogueTriggerEnum.ENEMY_TURN)
        {
            return;
        }

        // Works on a filtered copy, so removals below leave the catalog untouched.
        List<DynamicDialogueObjectCatalyst> catalystDialogues = GetCatalystDialoguesThatAreValidForOurScenario(mCatalystDialogues[trigger]
            , character);
        // ToList makes a snapshot, so catalysts prepared later in this call are not fired by this
        // same event unless they are FireInstantly and go straight to the queue.
        List<DynamicDialogueObjectPrepared> triggerDialogues = mDialoguesPrepared[trigger]
            .OrderByDescending(d => d.Priority)
            .ToList();

        //Can either be null for no active quest or a string name.
        CachedQuest curQuest = QuestEngine.Instance.CurrentlyActiveQuest;
        // An empty QuestName marks a quest-free dialogue; with no quest active only those survive,
        // otherwise quest-free ones plus those naming the active quest node.
        if (curQuest == null)
        {
            //None of the quest names are valid.
            catalystDialogues.RemoveAll(d => d.QuestName != string.Empty);
            triggerDialogues.RemoveAll(d => d.QuestName != string.Empty);
        }
        else
        {
            catalystDialogues.RemoveAll(d => d.QuestName != string.Empty && d.QuestName != curQuest.Quest.NodeName);
            triggerDialogues.RemoveAll(d => d.QuestName != string.Empty && d.QuestName != curQuest.Quest.NodeName);
        }

        // On turn triggers a tile can force a specific line, looked up by UniqueName among
        // NONE-trigger catalysts; the normal catalyst candidates are then replaced by just that
        // one.
        if (trigger == DialogueTriggerEnum.ALLY_TURN || trigger == DialogueTriggerEnum.ENEMY_TURN)
        {
            string forcedDialogueOnTile = TioDungeons.Instance.CurrentTile.GetForcedDialogueOnTurn();
            if (forcedDialogueOnTile != string.Empty)
            {
                //See if we actually have this dialogue.
                DynamicDialogueObjectCatalyst forcedDialog = mCatalystDialogues[DialogueTriggerEnum.NONE]
                    .Find(d => d.UniqueName == forcedDialogueOnTile);
                if (forcedDialog != null)
                {
                    // The trigger becomes NONE so that the catalyst is handled under the NONE
                    // bucket, where the forced line was found.
                    trigger = DialogueTriggerEnum.NONE;
                    catalystDialogues = new List<DynamicDialogueObjectCatalyst>();
                    catalystDialogues.Add(forcedDialog);
                    // Tells the tile its forced line was consumed; this happens only when the
                    // named catalyst was found.
                    TioDungeons.Instance.CurrentTile.ForcedDialogueUsedOnThisTileCallback(forcedDialog);
                }
            }
        }

        // Catalysts are handled before prepared entries; HandleTrigger still receives the snapshot
        // taken earlier.
        HandleCatalyst(catalystDialogues, character, trigger);

        HandleTrigger(triggerDialogues, character);
    }

    /// <summary>
    /// Returns a new list of catalysts that are off cooldown and pass every catalyst tag for this
    /// character; random-chance tags roll a fresh number on each call.
    /// </summary>
    private List<DynamicDialogueObjectCatalyst> GetCatalystDialoguesThatAreValidForOurScenario(List<DynamicDialogueObjectCatalyst> dialogues,
        BaseClass character)
    {
        List<DynamicDialogueObjectCatalyst> validForAvailabilityCats = dialogues.FindAll(d => d.IsAvailable == true);
        for(int i = 0; i < validForAvailabilityCats.Count; i++)
        {
            bool stillValid = true;
            if(validForAvailabilityCats[i].QuestName != string.Empty)
            {
                //This is a quest name thing.
                if(PartyManager.Instance.CurrentlActiveQuestBeingRun != validForAvailabilityCats[i].QuestName)
                {
                    stillValid = false;
                }
            }
            if (stillValid)
            {
                for (int t = 0; t < validForAvailabilityCats[i].CatalystReqTags.Count; t++)
                {
                    switch (validForAvailabilityCats[i].CatalystReqTags[t])
                    {
                        case RandomDialogueRequirementTags.REQUIRES_LOW_HEALTH:
                            // Low health here means the current HP percent is at most 0.25;
                            // anything above it fails the tag.
                            if (character.GetCurStatPercent(CharacterEnums.CharacterSubStats.HP) > 0.25f)
                            {
                                stillValid = false;
                            }
                            break;
                        case RandomDialogueRequirementTags.RANDOM_CHANCE_1_PERCENT:
                        case RandomDialogueRequirementTags.RANDOM_CHANCE_5_PERCENT:
                        case RandomDialogueRequirementTags.RANDOM_CHANCE_10_PERCENT:
                        case RandomDialogueRequirementTags.RANDOM_CHANCE_25_PERCENT:
                        case RandomDialogueRequirementTags.RANDOM_CHANCE_50_PERCENT:
                        case RandomDialogueRequirementTags.RANDOM_CHANCE_75_PERCENT:
                            // The chance is the first run of digits in the tag's enum name, e.g.
                            // RANDOM_CHANCE_25_PERCENT gives 25; Range(0, 100) yields 0 to 99, so
                            // 25 of the 100 values pass.
                            string chanceValue = System.Text.RegularExpressions.Regex.Match(validForAvailabilityCats[i].CatalystReqTags[t].ToString(), @"\d+").Value;
                            int chanceInt = int.Parse(chanceValue);
                            if (UnityEngine.Random.Range(0, 100) >= chanceInt)
                            {
                                stillValid = false;
                            }
                            break;
                    }
                    if (!stillValid)
                    {
                        // Removing at i and stepping i back makes the outer i++ land on the
                        // element that shifted into this slot; the break stops checking this
                        // catalyst's remaining tags.
                        validForAvailabilityCats.RemoveAt(i--);
                        break;
                    }
                }
            }
        }

        return validForAvailabilityCats;
    }

    /// <summary>
    /// Drops prepared copies whose expiry day has been reached; it relies on Initialize having
    /// created keys 0 to COUNT-1 so the index loop matches the dictionary.
    /// </summary>
    public void AdvanceDay()
    {
        //Check prepared dialogues to see if they have expired.
        for(int i = 0; i < mDialoguesPrepared.Count; i++)
        {
            for(int t = 0; t < mDialoguesPrepared[(DialogueTriggerEnum)i].Count; t++)
            {
                //We have expired.
                if(WorldInfo.Instance.CurrentDaySinceStartOfTime >= mDialoguesPrepared[(DialogueTriggerEnum)i][t].DateSinceStartOfTimeToExpire)
                {
                    // Copies expire on the day itself, e.g. prepared on day 10 with ExpireDay 2
                    // means removal once the current day is 12 or later.
                    mDialoguesPrepared[(DialogueTriggerEnum)i].RemoveAt(t--);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when no catalyst survived the filters.
    /// </summary>
    private void HandleCatalyst(List<DynamicDialogueObjectCatalyst> dialogues, BaseClass character, DialogueTriggerEnum trigger)
    {
        if(dialogues.Count > 0)
        {
            FindDialogueToSendToPreparedList(dialogues, character, trigger);
        }
    }

    /// <summary>
    /// Queues, in snapshot order (highest priority first), every prepared entry whose party and tag
    /// checks pass for this character; entries stay in their bucket until PlayDialogue removes
    /// them.
    /// </summary>
    private void HandleTrigger(List<DynamicDialogueObjectPrepared> dialogues, BaseClass character)
    {
        for (int i = 0; i < dialogues.Count; i++)
        {
            bool stillValid = CheckRequiredPartyMembers(dialogues[i], character);
            if (!stillValid)
            {
                continue;
            }

            stillValid = CheckFiringTagRequirements(dialogues[i], character);
            if (stillValid)
            {
                QueueDialogueToPlay(dialogues[i]);
            }
        }
    }

    /// <summary>
    /// Only appends; nothing starts playing until PlayDialogue is called.
    /// </summary>
    private void QueueDialogueToPlay(DynamicDialogueObjectPrepared dialogue)
    {
        mDialoguesToPlayQueue.Add(dialogue);
    }

    /// <summary>
    /// When we start a dialogue we should on dialogue finished this dialogue.
    /// </summary>
    public void PlayDialogue()
    {
        // Subscribes for one finish notification per started line; OnDialogueFinished removes it
        // again.
        if (mDialoguesToPlayQueue.Count > 0)
        {
            EventManager.Instance.OnDialogueFinished += OnDialogueFinished;
            DialogueIsActive = true;
            DynamicDialogueObjectPrepared curDialogue = mDialoguesToPlayQueue[0];
            mDialoguesToPlayQueue.RemoveAt(0); //Remove it from the play queue just in case another handler ends this dialogue early and thus
                                               //would try to play the dialogue again.
            ConversationManager.Instance.StartDynamicDialogue(curDialogue);
            // Puts the source catalyst on cooldown through IncrementDialogueObjectUsage.
            curDialogue.OnDialoguePlayed();

            if(curDialogue.ClearQueueOnFinish)
            {
                // Queued non-instant entries return to their prepared buckets. FireInstantly ones
                // are skipped because AddToPreparedList would only append them to this same queue,
                // which is cleared right after.
                for(int i = 0; i < mDialoguesToPlayQueue.Count; i++)
                {
                    //Just in case someone marked a dialogue to fire instantly we should add it back.
                    if (mDialoguesToPlayQueue[i].FireInstantly == false)
                    {
                        AddToPreparedList(mDialoguesToPlayQueue[i]);
                    }
                }
                mDialoguesToPlayQueue.Clear();
            }

            //Remove all copies of this dialogue just in case we had any duplicates in the
            //queue (this could happen if we had FireInstantly in the mDialoguesPrepared but
            //the same dialogue also was valid for event based dialogue queueing.)
            for(int i = 0; i < mDialoguesToPlayQueue.Count; i++)
            {
                // Comparison is by reference, so only the very same object is removed, not other
                // copies of the same catalyst.
                if(mDialoguesToPlayQueue[i] == curDialogue)
                {
                    mDialoguesToPlayQueue.RemoveAt(i--);
                }
            }

            //Remove it from the prepared list.
            if (curDialogue.FiringTrigger != DialogueTriggerEnum.COUNT)
            {
                for (int i = 0; i < mDialoguesPrepared[curDialogue.FiringTrigger].Count; i++)
                {
                    //Remove all copies of this dialogue.
                    if (mDialoguesPrepared[curDialogue.FiringTrigger][i] == curDialogue)
                    {
                        mDialoguesPrepared[curDialogue.FiringTrigger].RemoveAt(i--);
                    }
                }
            }
        }
        else
        {
            DialogueIsActive = false;
        }
    }

    /// <summary>
    /// Play multiple dialogues in sequence.
    /// </summary>
    public void OnDialogueFinished()
    {
        // Unsubscribing first keeps one finish event from triggering more than one follow-up.
        EventManager.Instance.OnDialogueFinished -= OnDialogueFinished;
        if(mDialoguesToPlayQueue.Count > 0)
        {
            // Waits 0.4 seconds before the next line; Invoke looks the method up by name, so
            // renaming PlayDialogue would break this.
            Invoke("PlayDialogue", 0.4f);
        }
        else
        {
            DialogueIsActive = false;
        }
    }

    /// <summary>
    /// All tags must pass; the first failure stops the loop, and tags not listed in the switch
    /// never fail.
    /// </summary>
    private bool CheckFiringTagRequirements(DynamicDialogueObjectPrepared dialogue, BaseClass character)
    {
        bool tagSaysValid = true;
        for (int t = 0; t < dialogue.TriggeringTagReqs.Count; t++)
        {
            //No need to check any more once we've failed on something else.
            if (tagSaysValid == false)
            {
                break;
            }

            switch (dialogue.TriggeringTagReqs[t])
            {
                case RandomDialogueRequirementTags.REQUIRES_LOW_HEALTH:
                    // The low-health tag only applies when no participants are bound or this
                    // character is the first bound one; otherwise it fails outright.
                    if (dialogue.RequiredPartyMembers.Count == 0
                        || dialogue.RequiredPartyMembers[0].playerId == character.UNIQUE_ID)
                    {
                        CharacterStatObject hpStat = character.GetSubStat(CharacterEnums.CharacterSubStats.HP);
                        // The threshold here is half of MaxStat, compared against BaseValue, which
                        // differs from the 0.25 percent check used for catalyst tags.
                        if (hpStat.BaseValue >= (hpStat.MaxStat * 0.5f))
                        {
                            tagSaysValid = false;
                        }
                    }
                    else
                    {
                        tagSaysValid = false;
                    }
                    break;
                case RandomDialogueRequirementTags.IS_RESTING:
                    // Passes only for a resting character that is not on lookout; a character
                    // missing from the resting list fails.
                    RestObject restingObj = RestingManager.Instance.mRestingCharacters.Find(r => r.Character == character);
                    tagSaysValid = false;
                    if (restingObj != null)
                    {
                        tagSaysValid = (restingObj.IsLookout == false);
                    }
                    break;
                case RandomDialogueRequirementTags.IS_NOT_RESTING:
                    // Passes only for a character in the resting list who is on lookout, so a
                    // character missing from the list fails this tag too.
                    RestObject restingObj2 = RestingManager.Instance.mRestingCharacters.Find(r => r.Character == character);
                    tagSaysValid = false;
                    if (restingObj2 != null)
                    {
                        tagSaysValid = (restingObj2.IsLookout == true);
                    }
                    break;
            }
        }

        return tagSaysValid;
    }

    /// <summary>
    /// Confirms that the bound participants still fit the current party, with index 0 standing for
    /// the character that raised the event.
    /// </summary>
    private bool CheckRequiredPartyMembers(DynamicDialogueObjectPrepared dialogue, BaseClass character)
    {
        bool isStillValid = true;
        //Are we in a party with the required party members?
        List<BaseClass> characters = PartyManager.Instance.GetCurrentParty().ToList();
        //For a specific set the first required member must be this character.
        if (dialogue.PartyMakeupReq != PartyMakeupEnum.ANY && dialogue.RequiredPartyMembers.Count > 0
            && dialogue.RequiredPartyMembers[0].playerId != character.UNIQUE_ID)
        {
            // For any makeup other than ANY, slot 0 must be this character, matching the order
            // HandleStoringRequiredPartyMakeup writes.
            isStillValid = false;
        }
        //Make sure we have all of our requirements.
        if(isStillValid)
        {
            for(int i = 0; i < dialogue.RequiredPartyMembers.Count; i++)
            {
                // Every bound ID must still be in the current party; the first one missing ends
                // the check.
                BaseClass member = characters.Find(c => c.UNIQUE_ID == dialogue.RequiredPartyMembers[i].playerId);
                if(member == null)
                {
                    isStillValid = false;
                    break;
                }
            }
            if(isStillValid)
            {
                //Get how many party members does this dialogue require.
                int amountRequired = dialogue.RequiredPartyMembers.Count;
                // Dialogues with no bound participants instead need at least
                // NumPartyMembersRequired living party members, e.g. a requirement of 3 fails with
                // only 2 alive.
                if(amountRequired == 0 && PartyManager.Instance.GetCurrentAliveParty().Count < dialogue.NumPartyMembersRequired)
                {
                    isStillValid = false;
                }
            }
        }

        return isStillValid;
    }

    /// <summary>
    /// Fills the new prepared copy's RequiredPartyMembers according to its PartyMakeupReq and
    /// returns whether a valid cast was found; the target is written first wherever it is written
    /// at all.
    /// </summary>
    private bool HandleStoringRequiredPartyMakeup(DynamicDialogueObjectPrepared dialogueObj, BaseClass character)
    {
        //Store which party members the requirement checker should check, depending on party make up type.
        //If an enemy kicked this off, the first alive party member is used instead.
        bool isStillValid = true;
        // Reads index 0 of the alive party, so at least one party member must be alive when an
        // enemy raises the event.
        character = character.IsGoodGuy ? character : PartyManager.Instance.GetCurrentAliveParty()[0];
        switch (dialogueObj.PartyMakeupReq)
        {
            case PartyMakeupEnum.ANY:
            {
                break;
            }
            case PartyMakeupEnum.SAME_PARTY:
                // Needs a full party with everyone alive; the target goes in at index 0 and the
                // others follow in party order.
                IList<BaseClass> characters = PartyManager.Instance.GetCurrentParty();
                //If the party isn't full then this isn't valid.
                if(characters.Count != PartyManager.MAX_PARTY_MEMBERS)
                {
                    isStillValid = false;
                    break;
                }
                for(int i = 0; i < characters.Count; i++)
                {
                    if (characters[i].IsAlive == false)
                    {
                        //Dead character, this dialogue can't fire.
                        isStillValid = false;
                        break;
                    }
                    DialogueRequirementCharacterObject newCharObj = new DialogueRequirementCharacterObject();
                    newCharObj.playerId = characters[i].UNIQUE_ID;
                    if (characters[i].UNIQUE_ID == character.UNIQUE_ID)
                    {
                        dialogueObj.RequiredPartyMembers.Insert(0, newCharObj);
                    }
                    else
                    {
                        dialogueObj.RequiredPartyMembers.Add(newCharObj);
                    }
                }
                break;
            case PartyMakeupEnum.TARGET:
                List<string> unitClasses = new List<string>(dialogueObj.CharacterClassReq);
                // CharacterClassReq[0] is the target's class, and the literal "None" accepts any
                // class; this comparison ignores case.
                if(unitClasses[0] != "None" && character.ClassName.ToLowerInvariant() != unitClasses[0].ToLowerInvariant())
                {
                    //Character isn't correct.
                    isStillValid = false;
                    break;
                }
                DialogueRequirementCharacterObject newCharObj2 = new DialogueRequirementCharacterObject();
                newCharObj2.playerId = character.UNIQUE_ID;
                dialogueObj.RequiredPartyMembers.Add(newCharObj2);
                break;

            case PartyMakeupEnum.TARGET_AND_RAND_HATED_ALLY:
                unitClasses = new List<string>(dialogueObj.CharacterClassReq);
                if (unitClasses[0] != "None" && character.ClassName.ToLowerInvariant() != unitClasses[0].ToLowerInvariant())
                {
                    //Character isn't correct.
                    isStillValid = false;
                    break;
                }
                DialogueRequirementCharacterObject newCharObj3 = new DialogueRequirementCharacterObject();
                newCharObj3.playerId = character.UNIQUE_ID;
                dialogueObj.RequiredPartyMembers.Add(newCharObj3);

                // Candidates are living party members, filtered by CharacterClassReq[1] with an
                // exact, case-sensitive match unless it is "None".
                IList<BaseClass> aliveFriendlies = new List<BaseClass>(PartyManager.Instance.GetCurrentAliveParty());
                //If their class is not the same don't select for it.
                if (unitClasses[1] != "None")
                {
                    for (int i = 0; i < aliveFriendlies.Count; i++)
                    {
                        if (aliveFriendlies[i].ClassName != unitClasses[1])
                        {
                            aliveFriendlies.Remove(aliveFriendlies[i--]);
                        }
                    }
                }
                for (int i = 0; i < aliveFriendlies.Count; i++)
                {
                    // Only allies whose relationship toward the target is ENEMIES remain candidates.
                    if ((RelationshipStatus.ENEMIES != aliveFriendlies[i].GetRelationShip(character.UNIQUE_ID).Status))
                    {
                        aliveFriendlies.Remove(aliveFriendlies[i--]);
                    }
                }
                if (aliveFriendlies.Count == 0)
                {
                    isStillValid = false;
                    break;
                }
                BaseClass friendly = null;
                // Draws at random until the pick is not the target.
                while (true)
                {
                    friendly = aliveFriendlies[UnityEngine.Random.Range(0, aliveFriendlies.Count)];
                    if (friendly.UNIQUE_ID != character.UNIQUE_ID)
                    {
                        break;
                    }
                }
                newCharObj3 = new DialogueRequirementCharacterObject();
                newCharObj3.playerId = friendly.UNIQUE_ID;
                dialogueObj.RequiredPartyMembers.Add(newCharObj3);
                break;
            case PartyMakeupEnum.TARGET_AND_RAND_ALLY:
                unitClasses = new List<string>(dialogueObj.CharacterClassReq);
                if (unitClasses[0] != "None" && character.ClassName.ToLowerInvariant() != unitClasses[0].ToLowerInvariant())
                {
                    //Character isn't correct.
                    isStillValid = false;
                    break;
                }
                DialogueRequirementCharacterObject newCharObj4 = new DialogueRequirementCharacterObject();
                newCharObj4.playerId = character.UNIQUE_ID;
                dialogueObj.RequiredPartyMembers.Add(newCharObj4);

                // The same shape as the previous case, but any living ally qualifies instead of
                // only hated ones.
                IList<BaseClass> aliveFriendlies2 = new List<BaseClass>(PartyManager.Instance.GetCurrentAliveParty());
                //If their class is not the same don't select for it.
                if (unitClasses[1] != "None")
                {
                    for (int i = 0; i < aliveFriendlies2.Count; i++)
                    {
                        // The target is removed here only when a class filter applies; with "None"
                        // it stays in the list, and the draw loop below skips it.
                        if (aliveFriendlies2[i].ClassName != unitClasses[1] || aliveFriendlies2[i] == character)
                        {
                            aliveFriendlies2.Remove(aliveFriendlies2[i--]);
                        }
                    }
                }
                // At least one candidate other than the target must remain after the filter.
                if (aliveFriendlies2.All(f => f.UNIQUE_ID == character.UNIQUE_ID)) //Need more than just the target themselves.
                {
                    isStillValid = false;
                    break;
                }
                BaseClass friendly2 = null;
                while (true)
                {
                    friendly2 = aliveFriendlies2[UnityEngine.Random.Range(0, aliveFriendlies2.Count)];
                    if (friendly2.UNIQUE_ID != character.UNIQUE_ID)
                    {
                        break;
                    }
                }
                newCharObj4 = new DialogueRequirementCharacterObject();
                newCharObj4.playerId = friendly2.UNIQUE_ID;
                dialogueObj.RequiredPartyMembers.Add(newCharObj4);

                break;
            case PartyMakeupEnum.TWO_NON_TARGET_RAND_FRIENDLY_ALLY:
            case PartyMakeupEnum.TWO_NON_TARGET_RAND_ALLY:
                // The target must match CharacterClassReq[0] but is not bound; two other members
                // are bound from the whole current party, not just the living.
                unitClasses = new List<string>(dialogueObj.CharacterClassReq);
                if (unitClasses[0] != "None" && character.ClassName.ToLowerInvariant() != unitClasses[0].ToLowerInvariant())
                {
                    //Character isn't correct.
                    isStillValid = false;
                    break;
                }
                IList<BaseClass> aliveFriendlies3 = new List<BaseClass>(PartyManager.Instance.GetCurrentParty());

                BaseClass ally = null;
                // Slots 1 and 2 use CharacterClassReq[1] and [2]; e.g. with classes A and B, one
                // member of class A and then a different member of class B are drawn at random.
                for (int i = 1; i < 3; i++)
                {
                    IList<BaseClass> cAliveFriendlies = new List<BaseClass>(aliveFriendlies3);
                    //If their class is not the same don't select for it.
                    for (int c = 0; c < cAliveFriendlies.Count; c++)
                    {
                        BaseClass friendlyAlly = cAliveFriendlies[c];
                        // Drops the target, members of the wrong class (exact match), and anyone
                        // already bound.
                        if (friendlyAlly.ClassName != unitClasses[i]
                            || friendlyAlly.UNIQUE_ID == character.UNIQUE_ID)
                        {
                            cAliveFriendlies.Remove(friendlyAlly);
                            c--;
                        }
                        else
                        {
                            foreach (DialogueRequirementCharacterObject dialogueCharacters in dialogueObj.RequiredPartyMembers)
                            {
                                if (dialogueCharacters.playerId == friendlyAlly.UNIQUE_ID)
                                {
                                    cAliveFriendlies.Remove(friendlyAlly);
                                    c--;
                                    continue;
                                }
                            }
                        }
                    }
                    if(cAliveFriendlies.Count == 0)
                    {
                        // An empty candidate list for a slot ends the search early.
                        break;
                    }

                    ally = cAliveFriendlies[UnityEngine.Random.Range(0, cAliveFriendlies.Count)];
                    DialogueRequirementCharacterObject newCharObj5 = new DialogueRequirementCharacterObject();
                    newCharObj5.playerId = ally.UNIQUE_ID;
                    dialogueObj.RequiredPartyMembers.Add(newCharObj5);
                    if (dialogueObj.RequiredPartyMembers.Count == 2)
                    {
                        break;
                    }
                }
                // Valid only when exactly two members are bound.
                if (dialogueObj.RequiredPartyMembers.Count != 2)
                {
                    isStillValid = false;
                }
                break;
        }

        return isStillValid;
    }

    /// <summary>
    /// Appends and starts playback at once; the queue head plays, so the new entry starts now only
    /// if the queue was empty.
    /// </summary>
    public void ForceDialogueToPlayNow(DynamicDialogueObjectPrepared dialogueObj)
    {
        QueueDialogueToPlay(dialogueObj);
        PlayDialogue();
    }

    /// <summary>
    /// FireInstantly entries skip the prepared buckets entirely and go straight to the play queue.
    /// </summary>
    private void AddToPreparedList(DynamicDialogueObjectPrepared dialogueObj)
    {
        //If this dialogue is told to fire instantly just do it here.
        if (dialogueObj.FireInstantly)
        {
            QueueDialogueToPlay(dialogueObj);
        }
        else
        {
            mDialoguesPrepared[dialogueObj.FiringTrigger].Add(dialogueObj);
            //Sort these in a highest-to-lowest priority
            mDialoguesPrepared[dialogueObj.FiringTrigger].Sort((a, b) => -1 * a.Priority.CompareTo(b.Priority));
        }
    }

    /// <summary>
    /// Makes two draws per event: the first picks a FireInstantly catalyst (i == 0 passes true),
    /// the second a non-instant one, so at most one of each is prepared.
    /// </summary>
    private void FindDialogueToSendToPreparedList(List<DynamicDialogueObjectCatalyst> dialogues, BaseClass character, DialogueTriggerEnum trigger)
    {
        //Do the first loop to populate non-instant things then the second to populate instant things.
        for (int i = 0; i < 2; i++)
        {
            DynamicDialogueObjectCatalyst randDialogueObj = GetRandomDialogue(dialogues, trigger, i == 0);
            //No more of this kind of dialogue is available. Don't add anything new to the prepared list.
            if (randDialogueObj == null)
            {
                Debug.LogWarning("Tried to find a dialogue of trigger type [" + trigger.ToString() + "] but they were all used up! This might be ok though or we need to add more cases for this type of dialogue");
                // This moves on to the next pass, so if pass 0 finds nothing, pass 1 still
                // runs.
                continue;
            }
            DynamicDialogueObjectPrepared preparedDialogueObj = new DynamicDialogueObjectPrepared(randDialogueObj);
            // Each draw makes a new prepared copy with its own participant list, so binding never
            // changes the catalyst.
            bool stillValid = HandleStoringRequiredPartyMakeup(preparedDialogueObj, character);
            switch (randDialogueObj.CatalystTrigger)
            {
                case DialogueTriggerEnum.ENEMY_DIES:
                    #region type=DialogueTriggerObjectType.VOID_DIED
                    // Reads the enemy group from AdditionalData as the text after "type=" up to
                    // the next single quote; e.g. "type=X'" gives X, and without a closing quote
                    // no check is made.
                    int startIndex = preparedDialogueObj.AdditionalData.IndexOf("type=");
                    if (startIndex != -1)
                    {
                        int endIndex = preparedDialogueObj.AdditionalData.IndexOf('\'', startIndex);
                        if (endIndex != -1)
                        {
                            string type = preparedDialogueObj.AdditionalData.Substring(startIndex, endIndex - startIndex).Split('=')[1];
                            EnemyGroupClassification enumType = Utility.GetEnumFromString<EnemyGroupClassification>(type);
                            // This combines with the party makeup result. The character must be a
                            // BaseEnemy here, because the cast yields null for any other class.
                            stillValid = stillValid && ((character as BaseEnemy).GroupClassifications.Contains(enumType));
                        }
                    }
                    #endregion
                    break;
            }
            if (stillValid)
            {
                AddToPreparedList(preparedDialogueObj);
            }
        }
    }

    /// <summary>
    /// Returns a uniformly random catalyst whose FireInstantly matches the flag and whose ID is not
    /// already waiting in the matching prepared bucket, or null if none remain.
    /// </summary>
    private DynamicDialogueObjectCatalyst GetRandomDialogue(List<DynamicDialogueObjectCatalyst> dialogues, DialogueTriggerEnum trigger, bool onlyFireInstantlyDialogues)
    {
        List<DynamicDialogueObjectCatalyst> dialoguesNoDuplicates = new List<DynamicDialogueObjectCatalyst>();
        for (int i = 0; i < dialogues.Count; i++)
        {
            // A catalyst whose ID is already prepared for its firing trigger is skipped, so the same
            // line is not prepared twice while it waits.
            DialogueTriggerEnum preparedKey = dialogues[i].FiringTrigger != DialogueTriggerEnum.COUNT ? dialogues[i].FiringTrigger : trigger;
            if (mDialoguesPrepared[preparedKey].Find(d => d.ID == dialogues[i].ID) == null)
            {
                if (dialogues[i].FireInstantly == onlyFireInstantlyDialogues)
                {
                    dialoguesNoDuplicates.Add(dialogues[i]);
                }
            }
        }

        if (dialoguesNoDuplicates.Count == 0)
        {
            return null; //No more valid dialogues remain
        }

        // The int Range excludes its upper bound, so every index from 0 to Count-1 can be chosen.
        return dialoguesNoDuplicates[UnityEngine.Random.Range(0, dialoguesNoDuplicates.Count)];
    }

    public static DialogueTriggerEnum GetEnumFromTriggerString(string text)
    {
        // Matches enum names ignoring case; an unknown name makes Enum.Parse throw instead of
        // returning a default.
        return (DialogueTriggerEnum)Enum.Parse(typeof(DialogueTriggerEnum), text, true);
    }

    public static RandomDialogueRequirementTags GetEnumFromDialogueTagString(string text)
    {
        return (RandomDialogueRequirementTags)Enum.Parse(typeof(RandomDialogueRequirementTags), text, true);
    }

    public void IncrementDialogueObjectUsage(DynamicDialogueObject dialogue)
    {
        // Finds the catalyst by ID in its CatalystTrigger bucket, since a prepared copy keeps both
        // values; if no match is found, Find returns null and the call throws.
        mCatalystDialogues[dialogue.CatalystTrigger].Find(c => c.ID == dialogue.ID).IncrementUsage();
    }

    /// <summary>
    /// Throttles a trigger: with NextAllowed at -1 every use passes; otherwise a use passes only
    /// once Counter exceeds NextAllowed, which then doubles, e.g. 10 lets uses 11, 21, 41 and 81
    /// through.
    /// </summary>
    public class TriggerFrequencyObject
    {
        public int Counter = 0;
        public int NextAllowed = -1;

        public TriggerFrequencyObject()
        {
            //Empty
        }

        public bool OnTriggerUsed()
        {
            Counter++;
            if (NextAllowed == -1)
            {
                return true;
            }

            if (Counter > NextAllowed)
            {
                NextAllowed = NextAllowed + NextAllowed;
                return true;
            }
            return false;
        }
    }
}

/// <summary>
/// One bound participant, identified only by the character's unique ID.
/// </summary>
public class DialogueRequirementCharacterObject
{
    public ShortGuid playerId;
}

public class DynamicDialogueObjectCatalyst : DynamicDialogueObject
{
    public int TimesUsed { get; private set; }
    public int LastUsedDay { get; private set; }
    public int NextCanUseDate { get; private set; }
    /// <summary>
    /// NextCanUseDate starts at 0, so a catalyst is available from the start until it is first
    /// used.
    /// </summary>
    public bool IsAvailable
    {
        get
        {
            return WorldInfo.Instance.CurrentDaySinceStartOfTime >= NextCanUseDate;
        }
    }

    public DynamicDialogueObjectCatalyst(DynamicDialogueObject editorDialogueObj) : base (editorDialogueObj)
    {
        //Empty
    }

    public DynamicDialogueObjectCatalyst(string[] text, int expireDay, int dontTriggeBeforeDay, DialogueTriggerEnum firingTrigger,
        DialogueTriggerEnum catalystTrigger, int priority, bool clearQueueOnFinish, string questName, bool fireInstantly,
        int delayBeforeRepeating, List<string> classReq, bool currentGuildMembersOnly, string additionalData, List<RandomDialogueRequirementTags> catalystTags,
        List<RandomDialogueRequirementTags> triggerTags, PartyMakeupEnum partyMakeup, int numPartyMembersRequired, int advanceTimer, string tooltip)
        : base (text, expireDay, dontTriggeBeforeDay, firingTrigger, catalystTrigger, priority, clearQueueOnFinish, questName, 
              fireInstantly, delayBeforeRepeating, classReq, currentGuildMembersOnly, additionalData, catalystTags, triggerTags, partyMakeup,
              numPartyMembersRequired, advanceTimer, tooltip)
    {
        //Empty
    }

    /// <summary>
    /// Sets the cooldown, e.g. used on day 12 with a delay of 3 means available again from day 15;
    /// a delay of -1 pushes the next allowed day past any normal day count.
    /// </summary>
    public void IncrementUsage()
    {
        TimesUsed++;
        LastUsedDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        if (DelayBeforeRepeatInDays == -1) //Not repeatable.
        {
            NextCanUseDate = 9999999;
        }
        else
        {
            NextCanUseDate = LastUsedDay + DelayBeforeRepeatInDays;
        }
    }
}

/// <summary>
/// A per-event copy of a catalyst, stamped with the day it was made and the day it stops being
/// valid.
/// </summary>
public class DynamicDialogueObjectPrepared : DynamicDialogueObject
{
    //How many days since start of time until we can't use it anymore.
    public int DateSinceStartOfTimeToExpire { get; private set; }
    public int PreparedDay { get; private set; }

    //Copy constructor
    public DynamicDialogueObjectPrepared(DynamicDialogueObjectCatalyst dialogueObj) : base(dialogueObj)
    {
        PreparedDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        // ExpireDay is relative, e.g. prepared on day 10 with ExpireDay 2 gives an expiry of day
        // 12; an ExpireDay of 0 lets the next AdvanceDay remove it.
        DateSinceStartOfTimeToExpire = PreparedDay + ExpireDay;
    }

    public void OnDialoguePlayed()
    {
        // Usage is recorded on the source catalyst through the singleton, so the cooldown covers
        // every future copy, not just this one.
        DynamicDialogueManager.Instance.IncrementDialogueObjectUsage(this);
    }
}
