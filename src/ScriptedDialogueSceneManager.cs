/*
 * Runs scripted dialogue scenes. Scenes are registered per trigger name and by id. Each trigger
 * has a day countdown; when it reaches zero, GetScriptedScene picks the highest-priority available
 * scene that passes the quest, prior-scene, requirement, city and random-chance checks. Playing a
 * scene stops the world simulation, records the scene id, hands it to QuestAndDialogueLoader and
 * switches to the ScriptedEvent state. CloseScriptedUiPanel restores the earlier state. During a
 * scene, helpers resolve "[playerN]" and "[npcN]" names to stage objects so they can be animated,
 * moved or focused by the camera. Global event NPCs are kept in a dictionary that is saved and
 * loaded with ES2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using TIO.Quests;
using TinyTween;
using TMPro;
using TIO;

public class ScriptedDialogueSceneManager : MonoBehaviour
{
    private static ScriptedDialogueSceneManager _instance;
    /// <summary>
    /// Per-trigger cooldown. It counts down by one each day passed, stops at zero, and is rerolled
    /// by ResetEvent after a scene fires for that trigger.
    /// </summary>
    private class TriggerEventDaysRemainingObj
    {
        public int DaysRemaining;
        public int[] DaysRange = new int[2];
        public TriggerEventDaysRemainingObj(int daysRemaining, int low, int high)
        {
            // The constructor subscribes to the day event itself, so the countdown runs from
            // creation with no outside calls.
            EventManager.Instance.OnNewDayPassed += AdvanceDay;
            // Starting at zero lets a trigger fire the first time it is checked.
            DaysRemaining = 0;
            DaysRange[0] = low;
            DaysRange[1] = high;
        }

        private void AdvanceDay()
        {
            DaysRemaining--;
            if (DaysRemaining < 0)
            {
                DaysRemaining = 0;
            }
        }

        public void ResetEvent()
        {
            // This is the int overload, so the upper bound is excluded: (5, 30) gives 5 to 29
            // days, and (0, 0) gives 0, so those triggers never wait.
            DaysRemaining = UnityEngine.Random.Range(DaysRange[0], DaysRange[1]);
        }
    }

    public const string ENTER_TOWN_HUB = "ENTER_TOWN_HUB";
    public const string ENTER_TAVERN = "ENTER_TAVERN";
    public const string TRAVELING_ON_WORLD_MAP = "TRAVELING_ON_WORLD_MAP";
    public const string ON_WORLD_MAP_LOAD = "ON_WORLD_MAP_LOAD";
    public const string ON_DUNGEON_LOAD = "ON_DUNGEON_LOAD";
    public const string NONE = "NONE";

    public const string CURRENT_REGION_AT_WAR = "CURRENT_REGION_AT_WAR";
    public const string CURRENT_REGION_LITHUS = "CURRENT_REGION_LITHUS";
    public const string HELLFIRE_ACTIVE = "HELLFIRE_ACTIVE";
    public const string HIGH_BANDIT_ACTIVITY = "HIGH_BANDIT_ACTIVITY";

    /// <summary>
    /// Awake builds one scene list and one countdown per entry here. AddEvent only accepts scenes
    /// whose ScriptedTrigger is one of these names.
    /// </summary>
    public static string[] ScriptedEventTriggers = { ENTER_TOWN_HUB, ENTER_TAVERN, TRAVELING_ON_WORLD_MAP, ON_WORLD_MAP_LOAD, ON_DUNGEON_LOAD, NONE };
    public static string[] ScriptedEventRequirementTags = { CURRENT_REGION_AT_WAR, CURRENT_REGION_LITHUS, HELLFIRE_ACTIVE, HIGH_BANDIT_ACTIVITY };

    public static int GetEnumFromScriptedEventTriggerString(string text)
    {
        return 0;
    }

    public static int GetEnumFromScriptedEventReqTagString(string text)
    {
        return 0;
    }

    public bool IsEventRunning { get; private set; }
    /// <summary>
    /// Keyed by EventNpcData.IdName. This is the only state that SaveData and LoadData persist.
    /// </summary>
    public Dictionary<string, EventNpcData> GlobalEventNpcData = new Dictionary<string, EventNpcData>();

    /// <summary>
    /// The state to return to when the scene panel closes. EventFinishedSettingUp sets it.
    /// </summary>
    private GameState mPreviousState;
    private Dictionary<string, TriggerEventDaysRemainingObj> TriggerEventDaysRemaining = new Dictionary<string, TriggerEventDaysRemainingObj>();

    /// <summary>
    /// Scenes grouped by ScriptedTrigger, used for trigger selection and for the NONE lookups in
    /// ShowScriptedEvent.
    /// </summary>
    private Dictionary<string, List<ScriptedEventObject>> mScriptedScenes = new Dictionary<string, List<ScriptedEventObject>>();
    /// <summary>
    /// The same scenes keyed by EventNameId, used to re-enable queued events.
    /// </summary>
    private Dictionary<string, ScriptedEventObject> AllScriptedScenes = new Dictionary<string, ScriptedEventObject>();

    public static bool isActive
    {
        get
        {
            return _instance != null;
        }
    }

    /// <summary>
    /// Lazily finds an existing manager in the scene. If there is none, it instantiates the Global
    /// prefab and takes its component. During ShuttingDown no prefab is created, so this can return
    /// null.
    /// </summary>
    public static ScriptedDialogueSceneManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(ScriptedDialogueSceneManager)) as ScriptedDialogueSceneManager;
                if (_instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                {
                    GameObject newObject = Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global),
                        UnityEngine.Vector3.zero, Quaternion.identity);

                    _instance = newObject.GetComponent<ScriptedDialogueSceneManager>();
                }
            }
            return _instance;
        }
    }

    public void AddGlobalEventNpc(EventNpcData data)
    {
        // A duplicate IdName only logs a warning, and the new data replaces the old entry.
        if (GlobalEventNpcData.ContainsKey(data.IdName))
        {
            Debug.LogWarning("Adding an NPC with the name " + data.IdName + " which already exists. Overwritting old data. (this might be fine just letting you know!)");
        }
        GlobalEventNpcData[data.IdName] = data;
    }

    public EventNpcData GetGlobalNpc(string idName)
    {
        EventNpcData foundNpc = new EventNpcData(string.Empty, string.Empty, string.Empty, string.Empty);
        // If idName has no entry, the caller gets null.
        if (GlobalEventNpcData.TryGetValue(idName, out foundNpc))
        {
            return foundNpc;
        }
        return null;
    }

    public void Awake()
    {
        // The effect names map to fixed slots, so AnimationsContainer needs at least two entries
        // in the inspector.
        Animations["SmokeBomb"] = AnimationsContainer[0];
        Animations["Tempest"] = AnimationsContainer[1];

        for (int i = 0; i < ScriptedEventTriggers.Length; i++)
        {
            // Each trigger starts with an empty list, so the indexer in AddEvent and
            // GetScriptedScene does not throw for these names.
            mScriptedScenes[ScriptedEventTriggers[i]] = new List<ScriptedEventObject>();
        }

        // NONE gets no countdown entry, so TriggerScriptedScene with it throws
        // KeyNotFoundException.
        TriggerEventDaysRemaining[ENTER_TOWN_HUB] = new TriggerEventDaysRemainingObj(0, 5, 30);
        TriggerEventDaysRemaining[ENTER_TAVERN] = new TriggerEventDaysRemainingObj(0, 0, 0);
        TriggerEventDaysRemaining[TRAVELING_ON_WORLD_MAP] = new TriggerEventDaysRemainingObj(0, 5, 30);
        TriggerEventDaysRemaining[ON_WORLD_MAP_LOAD] = new TriggerEventDaysRemainingObj(0, 0, 0);
        TriggerEventDaysRemaining[ON_DUNGEON_LOAD] = new TriggerEventDaysRemainingObj(0, 0, 0);
    }

    public void PlayAnimationEffect(string name, Vector3 pos)
    {
        // Unknown effect names are ignored. The new object is parented under the scene object
        // named "Floor".
        if (Animations.ContainsKey(name))
        {
            GameObject newobj = Instantiate(Animations[name]);
            newobj.transform.SetParent(GameObject.Find("Floor").transform);
            newobj.transform.position = pos;
        }
    }

    public void MoveNpc(BaseUnitStageObject stageObj, UnityEngine.Vector3 dx, float speed)
    {
        // A zero speed becomes 0.1 so the duration below does not divide by zero.
        if(speed == 0)
        {
            speed = 0.1f;
        }
        UnityEngine.Vector3 position = stageObj.transform.position + dx;
        // The current cell is freed before the search, so the NPC's own cell can count as free.
        stageObj.Cell.IsTaken = false;
        stageObj.GetAnimator().Play("Idle", 0);
        Cell newCell = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(position, onlyFreeValidCells:true);
        // Duration is cell distance / 300 / speed. For example, 600 units at speed 1 takes 2, and
        // the same distance at speed 0 (treated as 0.1) takes 20.
        stageObj.MoveToNewLocationGradually(newCell, Vector2.Distance(newCell.transform.position, stageObj.Cell.transform.position) / 300 / speed, true, true, 0);
    }

    /// <summary>
    /// Stores an absolute day. With the current day 10 and days 3, the event is re-enabled on the
    /// first day-pass where the day is at least 13.
    /// </summary>
    public void QueueEvent(string name, int days)
    {
        QueuedEvent newEvent = new QueuedEvent();
        newEvent.name = name;
        newEvent.day = WorldInfo.Instance.CurrentDaySinceStartOfTime + days;
        EventsQueued.Add(newEvent);
    }

    public void OnEnable()
    {
        EventManager.Instance.OnScriptedSceneUiPanelClose += CloseScriptedUiPanel;
        EventManager.Instance.OnNewDayPassed += Instance_OnNewDayPassed;
    }

    private void Instance_OnNewDayPassed()
    {
        int currentDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        // RemoveAt(i--) keeps the index on the element that moved into slot i, so no queued event
        // is skipped.
        for (int i = 0; i < EventsQueued.Count; i++)
        {
            if (currentDay >= EventsQueued[i].day)
            {
                // The AllScriptedScenes indexer needs the name to be registered through AddEvent.
                var eventObject = AllScriptedScenes[EventsQueued[i].name];
                if (eventObject != null)
                {
                    eventObject.SetEnabled(true);
                }
                EventsQueued.RemoveAt(i--);
            }
        }
    }

    public void OnDisable()
    {
        // Unsubscribes from the same handlers OnEnable added, keeping subscriptions balanced
        // across enable cycles.
        EventManager.Instance.OnScriptedSceneUiPanelClose -= CloseScriptedUiPanel;
        EventManager.Instance.OnNewDayPassed -= Instance_OnNewDayPassed;
    }

    private void CloseScriptedUiPanel()
    {
        // Replaces the list reference without touching the GameObjects it held. Later "[npcN]"
        // lookups start empty.
        NpcCharactersForCurrentEvent = new List<GameObject>();
        IsEventRunning = false;
        StateManager.Instance.ChangeGameState(mPreviousState);
    }

    public string GetReaction(List<CharacterTrait> traits, BaseClass character)
    {
        string negativeReaction = "I can't agree to this.";
        string postiveReaction = "This sounds like a great idea.";
        //Neutral
        string neutralReaction = string.Empty;

        // The positive check runs first, so a character matching both lists gets the positive
        // line. With no match, the empty neutral string is returned.
        if (character.HasTraits(traits))
        {
            return postiveReaction;
        }

        List<CharacterTrait> conflictingTraits = new List<CharacterTrait>();
        for (int i = 0; i < traits.Count; i++)
        {
            // Collects the conflicts of every requested trait into one list, which is then passed
            // to HasTraits in a single call.
            conflictingTraits.AddRange(CharacterTraitObject.GetConflictingTraits(traits[i]));
        }

        if (character.HasTraits(conflictingTraits))
        {
            return negativeReaction;
        }
        return neutralReaction;
    }

    public void RemoveNpcFromCurrentEvent(int index)
    {
        // Indices past the end are ignored. The list entry is not removed, so the other NPCs keep
        // their "[npcN]" indices.
        if (index < Instance.NpcCharactersForCurrentEvent.Count)
        {
            NpcEventManager.Instance.AllowNpcInCombatInCurrentEvent(index, false);

            var cell = Instance.NpcCharactersForCurrentEvent[index].GetComponent<BaseUnitStageObject>().Cell;
            if (cell != null)
            {
                cell.IsTaken = false;
            }
            Destroy(Instance.NpcCharactersForCurrentEvent[index].gameObject);
        }
    }

    public void AddEvent(ScriptedEventObject obj)
    {
        // The trigger list gets every scene even when the id repeats. Only the id dictionary
        // overwrites.
        mScriptedScenes[obj.ScriptedTrigger].Add(obj);
        if (AllScriptedScenes.ContainsKey(obj.EventNameId))
        {
            Debug.LogError(obj.EventNameId + " EventNameId is already in the dictionary! Overwritting previous one");
        }
        AllScriptedScenes[obj.EventNameId] = obj;
    }

    public void ShowScriptedEvent(string eventName)
    {
        // Only scenes with the NONE trigger can be shown by name. This path skips the countdown,
        // IsAvailable and all the checks in GetScriptedScene.
        ScriptedEventObject obj = mScriptedScenes[NONE].Find(e => e.EventNameId == eventName);
        if (obj == null)
        {
            Debug.LogWarning("Tried to show an event but it doesnt exist " + eventName);
            // When the name is not found, control goes back to the player so the game does not
            // stay waiting for a scene.
            StateManager.Instance.ChangeGameState(GameState.PlayerControl);
            return;
        }
        PlayScriptedScene(obj);
    }

    public void TriggerScriptedScene(string trigger)
    {
        // While the countdown is above zero the trigger does nothing. When no scene qualifies,
        // PlayScriptedScene receives null and only logs.
        if (TriggerEventDaysRemaining[trigger].DaysRemaining <= 0)
        {
            ScriptedEventObject obj = GetScriptedScene(trigger); 
            PlayScriptedScene(obj);
        }
    }

    private void PlayScriptedScene(ScriptedEventObject obj)
    {
        if (obj == null)
        {
            Debug.LogWarning("We should be able to trigger a new scripted event but for some reason we couldn't find any! This might be ok just a heads up :D");
            return;
        }
        StartCoroutine(EventFinishedSettingUp(obj));
    }

    IEnumerator EventFinishedSettingUp(ScriptedEventObject eventObject)
    {
        // Stops the world simulation and any world-map travel so time does not move while the
        // scene plays.
        WorldInfo.Instance.StopSim();
        GameObject map = GameObject.FindGameObjectWithTag("WorldMap");
        if (map != null)
        {
            map.GetComponent<WorldMap>().StopWorldMapTravel();
        }
        // Recorded before playing, so PreviousNodes and DisqualifyingNodes checks in later
        // selections see this scene.
        ScriptedEventsRunPreviously.Add(eventObject.EventNameId);
        QuestAndDialogueLoader.Instance.PlayScriptedEvent(eventObject);
        IsEventRunning = true;
        // Captured before switching to ScriptedEvent so that CloseScriptedUiPanel returns to it; a
        // dungeon's entry transition ends while the event runs, so it returns to the tile view.
        mPreviousState = StateManager.Instance.CurrentGameState == GameState.InTransitionTonNewArea ? GameState.DungeonTileView : StateManager.Instance.CurrentGameState;
        StateManager.Instance.ChangeGameState(GameState.ScriptedEvent);
        // StartCoroutine runs everything above synchronously up to this first yield.
        yield return null;
    }

    public void GrabQuestDataForEvent(string eventNode, string questNode)
    {
        ScriptedEventObject obj = null;
        // Takes the first scene with this id across all trigger lists.
        foreach (var kvp in mScriptedScenes)
        {
            List<ScriptedEventObject> scriptedEvents = kvp.Value;
            obj = scriptedEvents.Find(e => e.EventNameId == eventNode);
            if (obj != null)
            {
                break;
            }
        }

        if (obj != null)
        {
            Quest questInfo = QuestEngine.Instance.GetQuestByNodeName(questNode);
            if (questInfo != null)
            {
                string data = questInfo.MetaData;
                // Reads comma-separated entries. For "Tier:2,RequiredCity:Harbor" the scene's
                // TriggerMetaData becomes "Harbor". If several entries match, the last one wins.
                string[] split = data.Split(new char[] { ',' });
                for (int i = 0; i < split.Length; i++)
                {
                    data = split[i];
                    if (data.Contains("RequiredCity:"))
                    {
                        obj.TriggerMetaData = data.Replace("RequiredCity:", string.Empty);
                    }
                }
            }
        }
    }

    private ScriptedEventObject GetScriptedScene(string trigger)
    {
        // Only IsAvailable scenes are considered. They are sorted by descending Priority, so the
        // first one that passes every check is chosen.
        List<ScriptedEventObject> possibleEvents = mScriptedScenes[trigger].Where(a => a.IsAvailable).ToList();
        List<ScriptedEventObject> goodEvents = new List<ScriptedEventObject>();
        possibleEvents.Sort((a, b) => b.Priority.CompareTo(a.Priority));

        bool foundEvent = false;
        for (int i = 0; i < possibleEvents.Count; i++)
        {
            bool canTriggerEvent = true;
            if (possibleEvents[i].AssociatedQuestName != null && possibleEvents[i].AssociatedQuestName != string.Empty)
            {
                // A scene tied to AssociatedQuestName needs that quest to be active or finished.
                // Its quest metadata, including a required city, is copied onto the scene either
                // way.
                canTriggerEvent = GuildManager.Instance.GetActiveOrFinishedQuestByNodeName(possibleEvents[i].AssociatedQuestName) != null;
                GrabQuestDataForEvent(possibleEvents[i].EventNameId, possibleEvents[i].AssociatedQuestName);
            }
            else if (canTriggerEvent)
            {
                //If it is associated with a quest, and that quest is currently the active quest.
                string questToCheckFor = possibleEvents[i].QuestToCheckFor;
                if (possibleEvents[i].QuestToCheckFor != string.Empty)
                {
                    // A "[TurnIn]" tag means the quest must be active and in
                    // COMPLETE_BUT_STILL_ACTIVE. Without the tag, the quest only needs to be
                    // active.
                    if (possibleEvents[i].QuestToCheckFor.Contains("[TurnIn]"))
                    {
                        questToCheckFor = questToCheckFor.Replace("[TurnIn]", string.Empty);
                        CachedQuest targetQuest = GuildManager.Instance.GetActiveQuestByNodeName(questToCheckFor);
                        if (targetQuest != null)
                        {
                            canTriggerEvent = targetQuest.CurrentQuestState == QuestState.COMPLETE_BUT_STILL_ACTIVE;
                        }
                        else
                        {
                            canTriggerEvent = false;
                        }
                    }
                    else
                    {
                        canTriggerEvent = GuildManager.Instance.IsQuestActive(questToCheckFor);
                    }

                    if (canTriggerEvent)
                    {
                        GrabQuestDataForEvent(possibleEvents[i].EventNameId, questToCheckFor);
                    }
                }
            }

            if (canTriggerEvent && possibleEvents[i].PreviousNodes.Count > 0)
            {
                for (int j = 0; j < possibleEvents[i].PreviousNodes.Count; j++)
                {
                    // Every listed prior scene must already have run.
                    if (!ScriptedEventsRunPreviously.Contains(possibleEvents[i].PreviousNodes[j]))
                    {
                        canTriggerEvent = false;
                        break;
                    }
                }
            }

            if (canTriggerEvent && possibleEvents[i].DisqualifyingNodes.Count > 0)
            {
                for (int j = 0; j < possibleEvents[i].DisqualifyingNodes.Count; j++)
                {
                    // If any listed scene has already run, this scene is excluded.
                    if (ScriptedEventsRunPreviously.Contains(possibleEvents[i].DisqualifyingNodes[j]))
                    {
                        canTriggerEvent = false;
                        break;
                    }
                }
            }

            if (canTriggerEvent)
            {
                foreach (ScriptedEventRequirement req in possibleEvents[i].Requirements)
                {
                    if (canTriggerEvent)
                    {
                        // Each requirement fails unless its case passes it, so requirement types
                        // without a case block the scene. The loop stops at the first failure.
                        canTriggerEvent = false;
                        switch (req.Type)
                        {
                            case ScriptedEventRequirementType.Trap:
                                canTriggerEvent = true;
                                break;

                            case ScriptedEventRequirementType.CharacterInjury:
                                int injuryTier = 0;
                                if (!int.TryParse(req.Data, out injuryTier))
                                {
                                    Debug.LogWarning("Had a scripted event with an injury requirement that we couldn't parse! Setting to tier 0");
                                    injuryTier = 0;
                                }
                                // The injury requirement passes if any roster character has an
                                // injury at or above the parsed tier. Data "2" needs tier 2 or
                                // higher.
                                var roster = GuildManager.Instance.GetRoster(true);
                                foreach (BaseClass character in roster)
                                {
                                    IList<BodyPartInjuryTier> injuries = character.GetInjuries(false);
                                    foreach (BodyPartInjuryTier injury in injuries)
                                    {
                                        if (injury.InjuryTier >= injuryTier)
                                        {
                                            canTriggerEvent = true;
                                            break;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }

            //Ok we might need to trigger this, lets query if we should and in what hub we're at
            if (canTriggerEvent)
            {
                // For town-hub scenes with a city requirement, the hub currently shown on the
                // world-map canvas must match by name, ignoring case.
                if (possibleEvents[i].ScriptedTrigger == ENTER_TOWN_HUB && possibleEvents[i].TriggerMetaData != string.Empty)
                {
                    CityDetails cityDetails = RealmSimManager.Instance.GetCityDetails(GameObject.FindGameObjectWithTag("WorldMapCanvas").GetComponent<WorldMapCanvasUi>().InsideTownHubScreen.CityName);
                    if (cityDetails.CityName.ToLowerInvariant() != possibleEvents[i].TriggerMetaData.ToLowerInvariant())
                    {
                        canTriggerEvent = false;
                    }
                }
            }

            if (canTriggerEvent)
            {
                // The roll is 0 to 99 and the scene passes when the roll is at most
                // RandomChanceToTrigger. A chance of 30 passes on 31 of 100 rolls, and 100 or more
                // always passes.
                if (UnityEngine.Random.Range(0, 100) > possibleEvents[i].RandomChanceToTrigger)
                {
                    Debug.Log("Scripted Event almost fired off but random chance dice roll was too low");
                    canTriggerEvent = false;
                }
            }

            if (canTriggerEvent)
            {
                goodEvents.Add(possibleEvents[i]);
                possibleEvents.RemoveAll(e => e.Priority != possibleEvents[i].Priority);
                foundEvent = true;

                // The countdown is rerolled only when a scene is found, so a trigger with no
                // eligible scene stays ready.
                TriggerEventDaysRemaining[trigger].ResetEvent();
                break;
            }
        }

        if (!foundEvent)
        {
            return null;
        }
        // The loop breaks right after the first qualifying scene is added, so goodEvents holds at
        // most one entry here.
        int index = UnityEngine.Random.Range(0, goodEvents.Count);
        return goodEvents[index];
    }

    public class QueuedEvent
    {
        public string name;
        public int day;
    }

    /// <summary>
    /// Pending re-enables written by QueueEvent and consumed on each new day.
    /// </summary>
    private List<QueuedEvent> EventsQueued = new List<QueuedEvent>();

    public List<GameObject> NpcCharactersForCurrentEvent = new List<GameObject>();
    /// <summary>
    /// Ids of scenes already started this session, read by the prior and disqualifying node checks.
    /// </summary>
    private List<string> ScriptedEventsRunPreviously = new List<string>();

    [SerializeField]
    private List<GameObject> AnimationsContainer = new List<GameObject>();
    private Dictionary<string, GameObject> Animations = new Dictionary<string, GameObject>();

    public void SetAnimTrigger(string character, string trigger)
    {
        BaseUnitStageObject targetCharacter = GetCharacter(character);
        if (targetCharacter != null)
        {
            targetCharacter.LastTriggerUsed = trigger;
            // Restarting Idle at its end before setting the trigger lets the same trigger play
            // again from a known state.
            targetCharacter.GetAnimator().Play("Idle", 0, 1f);
            targetCharacter.GetAnimator().SetTrigger(trigger);
            if (trigger == "IsDead" && targetCharacter.CharacterClass != null)
            {
                targetCharacter.CharacterClass.PlayDeathSound();
            }
            if (trigger == "IsDead" ||
          trigger == "TakeDamage")
            {
                // Outside combat, a bleeding character gets medium blood near its center, offset
                // by a random point in a 5 by 5 box and parented to this manager.
                if (!CombatEngineTIO.Instance.IsCombatActive && targetCharacter.CharacterClass != null && targetCharacter.CharacterClass.CanBleed)
                {
                    var blood = GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.MEDIUM_AMOUNT, targetCharacter.GetCenterOfCharacter().position + Utility.RandomPointInBox(new UnityEngine.Vector2(5, 5)), -1);
                    blood.transform.SetParent(transform);
                }
            }
        }
    }

    public void FocusCameraOnCharacter(string character)
    {
        Vector3 position = Vector3.zero;
        BaseUnitStageObject stageObj = GetCharacter(character);
        if (stageObj != null)
        {
            position = stageObj.transform.position;
        }
        // A zero position means no character was found. The loader's wait flag is then cleared
        // here instead of by _moveCamera.
        if (position != Vector3.zero)
        {
            StartCoroutine(_moveCamera(position));
        }
        else
        {
            //we were unable to properly move the camera but we need to tell the QuestAndDialogueLoader to stop waiting so we can continue with the event
            QuestAndDialogueLoader.Instance.WaitOnCameraFocusToFinish = false;
        }
    }

    public BaseUnitStageObject GetCharacter(string character)
    {
        BaseUnitStageObject foundCharacter = null;
        if (character.Contains("[player"))
        {
            // "[player2]" becomes "2]" after the prefix and "2" after removing the bracket. An
            // unparsable index becomes 0, and a too-large one is clamped to the last alive party
            // member.
            string indexString = character.Substring("[player".Length).Replace("]", string.Empty);
            int index = 0;
            if (!int.TryParse(indexString, out index))
            {
                index = 0;
            }

            var roster = PartyManager.Instance.GetCurrentAliveParty();

            if (index >= roster.Count)
            {
                index = roster.Count - 1;
            }

            foundCharacter = roster[index].StageObject;
        }
        else if (character.Contains("[npc"))
        {
            // "[npcN]" is parsed the same way against the current event's NPC list. Names with
            // neither tag return null.
            string indexString = character.Substring("[npc".Length).Replace("]", string.Empty);
            int index = 0;
            if (!int.TryParse(indexString, out index))
            {
                index = 0;
            }

            if (index >= Instance.NpcCharactersForCurrentEvent.Count)
            {
                index = Instance.NpcCharactersForCurrentEvent.Count - 1;
            }

            foundCharacter = Instance.NpcCharactersForCurrentEvent[index].GetComponent<BaseUnitStageObject>();
        }

        return foundCharacter;
    }

    IEnumerator _moveCamera(Vector3 position)
    {
        BasicEvent curEvent = NpcEventManager.Instance.CurrentEvent;
        // Turning off the event's own camera update lets this tween drive CameraPosition.
        curEvent.UpdateCamera = false;//We need to handle updating the dialogue system manually now

        float distance = Vector3.Distance(curEvent.CameraPosition, position);
        Vector3Tween tween = new Vector3Tween();
        {
            //Move camera
            if (distance > 0)
            {
                // Duration is distance / 500 with sine easing, so a 1000-unit move takes 2
                // seconds.
                tween.Start(curEvent.CameraPosition, position, distance / 500, ScaleFuncs.SineEaseInOut);
                while (tween.State == TinyTween.TweenState.Running)
                {
                    tween.Update(Time.deltaTime);
                    curEvent.CameraPosition = tween.CurrentValue;
                    yield return null;
                }
            }
        }

        // Always reached, even when the distance is zero, so the dialogue loader stops waiting.
        QuestAndDialogueLoader.Instance.WaitOnCameraFocusToFinish = false;
    }

    public void SaveData(ES2Writer writer)
    {
        // The NPC count comes first so LoadData knows how many records follow. Both methods must
        // keep the same order.
        writer.Write(GlobalEventNpcData.Keys.Count);
        foreach (var kvp in GlobalEventNpcData)
        {
            kvp.Value.SaveData(writer);
        }
    }

    public void LoadData(ES2Reader reader)
    {
        int npcs = reader.Read<int>();
        for (int i = 0; i < npcs; i++)
        {
            EventNpcData npc = new EventNpcData(string.Empty, string.Empty, string.Empty, string.Empty);
            npc.LoadData(reader);
            // Loaded NPCs are merged into the current dictionary. A matching IdName replaces the
            // existing entry.
            GlobalEventNpcData[npc.IdName] = npc;
        }
    }
}
