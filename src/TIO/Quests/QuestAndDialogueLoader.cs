using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using Yarn;
using Yarn.Unity;
using I2.Loc;

namespace TIO.Quests
{
    /// <summary>
    /// This class loads quest data dynamically from yarn files
    /// This loader also houses all custom Yarn commands which is where
    /// we call out from external script into game logic via Yarn.
    /// </summary>
    public class QuestAndDialogueLoader : DialogueUIBehaviour
    {
        private static QuestAndDialogueLoader _instance;
        public static QuestAndDialogueLoader Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(QuestAndDialogueLoader)) as QuestAndDialogueLoader;
                    if (_instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                    {
                        var gameObject = Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global));
                        gameObject.transform.position = Vector3.zero;
                        gameObject.transform.rotation = Quaternion.identity;
                        _instance = gameObject.GetComponent<QuestAndDialogueLoader>();
                    }
                }

                return _instance;
            }
        }

        // Keep the type of the latest node we are running encase we need to make any distinctions.
        public YarnNodeType currentYarnNodeType = YarnNodeType.NONE;

        // These are the UI pieces for displaying text and choices, as assigned in the Inspector.
        public GameObject dialogueContainer;

        public UnityEngine.UI.Text lineText;
        public GameObject continuePrompt;

        // The object that we're communicating with to send player choices to the
        // DialogueRunner.
        OptionChooser SetSelectedOption;

        // How quickly to show the text, in seconds per character
        [Tooltip("How quickly to show the text, in seconds per character")]
        public float textSpeed;

        // The buttons that let the user choose an option
        public List<Button> optionButtons;

        // A cached pointer to the DialogueRunner component.
        Yarn.Unity.DialogueRunner Dialogue;

        // Stores the state of all the story's variables
        TIOQuestAndDialogueVariableStorage VariableStorage;

        public static bool IS_FULLY_LOADED;
        ///Used for custom Yarn variables
        public BaseClass CachedInjuredCharacter;

        // This stores the wait time for a yarn command that makes the dialog wait.
        private float mWaitTime = 0f;
        private GuildCouncilMemberBase tempGuildCouncilMember;

        //Boolean used for determining if we are waiting for a unit animation to finish playing.
        //Used for yarn commands like SetAnimTrigger
        public bool WaitOnAnimToFinish = false;
        //Boolean used for determining if we are waiting for a character animation to finish playing.
        //Used for yarn commands like PlayEffect
        public bool WaitOnCharacterAnimToFinish = false;

        //Boolean used for determining if we are waiting on a pause command created through a yarn script
        public bool WaitOnPauseToFinish = false;

        public TrapManager TrapManager = new TrapManager();

        //The manager that handles queuing events to run in the environment after a quest
        public SecretManager SecretManager = new SecretManager();

        public CachedQuest CurrentQuestCached;

        //An npc we can recruit after a scripted event 
        public BaseClass RecruitableNpc;

        //Boolean used for determining if we are waiting for a camera focus to finish
        public bool WaitOnCameraFocusToFinish = false;

        void Awake()
        {
            dialogueContainer = null;
            Dialogue = GetComponent<DialogueRunner>();
 
            VariableStorage = GetComponent<TIOQuestAndDialogueVariableStorage>();
            Invoke("Initialize", .1f);
        }

        //Wrapper to our quest and dialogue loader.
        public void SetVariable(string variable, Value value)
        {
            VariableStorage.SetValue(variable, value);
        }

        //Wrapper to our quest and dialogue loader.
        public string GetVariable(string variable)
        {
            return VariableStorage.GetValue(variable).AsString;
        }

        /// <summary>
        /// Yarn function to cache the first roster character with an injury of at least the given tier
        /// </summary>
        [YarnCommand("CacheInjuredCharacter")]
        public void CacheInjuredCharacter(string injuryTier)
        {
            CachedInjuredCharacter = null;
            int tier = 0;
            if (int.TryParse(injuryTier, out tier))
            {
                foreach(var character in GuildManager.Instance.GetRoster(true))
                {
                    foreach(var injury in character.GetInjuries(false))
                    {
                        if(injury.InjuryTier >= tier)
                        {
                            CachedInjuredCharacter = character;
                            return;
                        }
                    }
                }
            }
        }

        //Yarn commmand to see if we disarmed a trap.
        [YarnCommand("DisarmTrap")]
        public void DisarmTrap()
        {
            bool result = false;
            result = TrapManager.AttemptDisarmTrap();
            VariableStorage.SetValue("$TrapDisarmed", new Value(result));

            //If we did disarm it, mark that as avoided so when we later trigger the trap, nobody takes damage
            if (result)
            {
                var targetCache = TrapManager.TargetOfCurrentTrap;
                for (int i = 0; targetCache.Count > i; i++)
                {
                    TrapManager.AddAvoidedCurrentTrap(targetCache[i]);
                }
            }
        }

        //Yarn commmand to see if we avoided a trap by spending focus.
        [YarnCommand("DodgeTrap")]
        public void DodgeTrap()
        {
            var targetCache = TrapManager.TargetOfCurrentTrap;


            for(int i = 0; targetCache.Count > i; i++)
            {
                //As long as the target has enough focus, and has a chance to dodge, dodge
                if(targetCache[i].GetCurrentSubStat(CharacterEnums.CharacterSubStats.FOCUS) >= TrapManager.CachedFocusCostForCurrentTrap
                    && TrapManager.GetCanDodgeCurrentTrap(targetCache[i]))
                {
                    targetCache[i].ModifyFocus(-(int)TrapManager.CachedFocusCostForCurrentTrap);
                    CombatEngineTIO.Instance.UpdatePlayerStatsUI(targetCache[i]);
                    TrapManager.AddAvoidedCurrentTrap(targetCache[i]);
                }
            }

            VariableStorage.SetValue("$TrapDodged", new Value(TrapManager.TargetOfCurrentTrap.Count == TrapManager.AvoidedCurrentTrap.Count));
        }

        //Yarn commmand to set off the current trap.
        [YarnCommand("TriggerTrap")]
        public void TriggerTrap()
        {
            TrapManager.TriggerCurrentTrap();
        }

        //Yarn commmand to see if we avoided a trap by disarming it.
        [YarnCommand("DisarmSuccess")]
        public void DisarmSuccess()
        {
        }

        //Yarn commmand for a failed disarm, starts the scripted event of the current tile.
        [YarnCommand("DisarmFailed")]
        public void DisarmFailed()
        {
            ScriptedSceneUiPanel.DontZoomOutHack = true;
            TioDungeons.Instance.MapManager.CurrentTile.TileObject.TrapDiscovered = false;
            NpcEventManager.Instance.StartNpcEvent(QuestEngine.Instance.CurrentlyActiveQuest, TioDungeons.Instance.MapManager.CurrentTile.TileObject.scriptedEventName);
        }

        //Yarn commmand to make a trap.
        [YarnCommand("InitTrap")]
        public void InitTrap(string target)
        {
            this.TrapManager.TargetOfCurrentTrap = new List<BaseClass>();

            //Target the whole party if theres an AOE trap you need to avoid.
            if (target != "singleTarget")
            {
                var party = PartyManager.Instance.GetCurrentAliveParty();
                for (int i = 0; party.Count > i; i++)
                {
                    TrapManager.AddTargetOfCurrentTrap(party[i]);
                }
            }
            //Single target trap randomly target someone.
            else
            {
                var party = PartyManager.Instance.GetCurrentAliveParty();
                TrapManager.AddTargetOfCurrentTrap(party[UnityEngine.Random.Range(0, party.Count)]);
            }

            //Let the script know if the trap was discovered
            VariableStorage.SetValue("$TrapDiscovered", new Value(TioDungeons.Instance.MapManager.CurrentTile.TileObject.TrapDiscovered));


        }

        /// <summary>
        /// Sets a certain art texture.
        /// </summary>
        [YarnCommand("SetImage")]
        public void SetImage(string image)
        {
            if (dialogueContainer != null)
            {
                var compScript = dialogueContainer.GetComponent<ScriptedSceneUiPanel>();
                //If we are in a quest dialog
                if (compScript != null)
                {
                    compScript.SetImage(image);
                }
            }
            else
            {
                Debug.LogWarning("Tried setting an image (" + image + ") but we have no scripted event container in use");
            }
        }

        //Assigns a quest by its quest name
        [YarnCommand("AssignQuest")]
        public void AssignQuestToParty(string questNodeName)
        {
            var quest = QuestEngine.Instance.GetQuestByNodeName(questNodeName);
            GuildManager.Instance.AddActiveQuest(quest.ID);
            QuestEngine.DEBUG_QUEST_ID = quest.ID;
        }

        //Modify a value in the quest
        [YarnCommand("ModifyQuestVar")]
        public void ModifyQuestVar(string questNodeName, string varName, string val)
        {
            var quest = GuildManager.Instance.GetActiveOrFinishedQuestByNodeName(questNodeName);
            if (quest != null)
            {
                quest.Vars[varName] = val;
            }
        }

        //Add a dynamic note to a quest
        [YarnCommand("AddQuestNote")]
        public void AddQuestNote(string questNodeName, string note)
        {
            var quest = GuildManager.Instance.GetActiveOrFinishedQuestByNodeName(questNodeName);
            if (quest != null)
            {
                quest.QuestNotes.Add(note);
            }
        }

        //Creates a unique item for a quest
        [YarnCommand("CreateItem")]
        public void CreateItem(string uniqueName, string type, string image, string description)
        {
            Debug.Log("Trying to create an item dynamically for this quest. Need to hook up item types");
            //Wait while the item load processor un-satches this bool
            WaitOnAnimToFinish = true;

            //Check to see if its already in the game
            if (GuildManager.Instance.ItemDataBase.getItemByName(uniqueName) != null)
            {
                Debug.LogError("Tried to create an item that already exists. Failed to create new item.");
                return;
            }

            //Load in the sprite asset
            Loader.Instance.LoadDynamicImage(SystemsManager.Instance.DATA_FOLDER + "Items/Unique/" + image + ".png", 
                _finishedLoadingNewItemImage, 
                new[] {uniqueName, description});
        }
        
        ///Creates the item once its dynamic sprite has loaded
        private void _finishedLoadingNewItemImage(Sprite sprite, string[] meta, GameObject[] objects)
        {
            var item = new Item(meta[0], meta[1], sprite, 1, ItemType.None, string.Empty, new List<ItemAttribute>(), meta[0], RarityTier.Common);
            GuildManager.Instance.ItemDataBase.itemList.Add(item);
            WaitOnAnimToFinish = false;
        }

        //Used for following up on a CreateItem method
        [YarnCommand("RemoveItem")]
        public void RemoveItem(string uniqueName)
        {
            Item item = GuildManager.Instance.ItemDataBase.getItemByName(uniqueName);
            if (item != null)
            {
                GuildManager.Instance.RemoveItemFromGuildInventory(item);
            }
            else
            {
                Debug.LogWarning("Tried to remove an item to the player but it couldnt be found in the database.");
            }
        }

        /// <summary>
        /// Yarn command ot give the player an item, used often in quests as the quest turn in place
        /// </summary>
        /// <param name="uniqueName"></param>
        [YarnCommand("GiveItem")]
        public void GiveItem(string uniqueName)
        {
            Item item = GuildManager.Instance.ItemDataBase.getItemByID(uniqueName);
            if (item != null)
            {
                // One of the item: the database's own entry is the guild's stack and carries its count.
                item.itenCount = 1;
                GuildManager.Instance.AddItemToGuildInventory(item);
                var uiPanel = GetCurrentScriptedSceneUiPanel();
                if (uiPanel != null)
                {
                    uiPanel.SetText(LocalizationManager.GetTranslation("tio_ReceivedItemX", item.DisplayName, true, 0, true, false));
                }
            }
            else
            {
                Debug.LogError("Tried to give an item to the player but it couldnt be found in the database.");
            }
        }

        /// <summary>
        /// allows you to adjust the rewards of a quest
        /// </summary>
        /// <param name="rewards"></param>
        [YarnCommand("ModifyQuestRewards")]
        public void ModifyQuestRewards(string questNodeName, string rewards)
        {
            CachedQuest quest = GuildManager.Instance.GetActiveQuestByNodeName(questNodeName);
            try
            {
                string[] rewardsTags = rewards.Split(',');
                foreach (var rewData in rewardsTags)
                {
                    var rewtag = rewData.Split(':');
                    switch (rewtag[0].ToLowerInvariant())
                    {
                        case "xp":
                            int xpReward = int.Parse(rewtag[1]);
                            quest.Rewards.xpReward = xpReward;
                            break;
                        case "gold":
                            int goldReward = int.Parse(rewtag[1]);
                            quest.Rewards.goldReward = goldReward;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception)
            {
                Debug.LogWarning("Failed to parse rewards in ModifyQuestRewards for "+ questNodeName);
            }
        }

        //Yarn function to complete a quest
        [YarnCommand("CompleteQuest")]
        public void CompleteQuest(string questNodeName)
        {
            CachedQuest quest = GuildManager.Instance.GetActiveQuestByNodeName(questNodeName);
            GuildManager.Instance.TurnInQuest(quest, null);
        }

        /// <summary>
        /// Yarn function to view the party during a scripted event
        /// </summary>
        [YarnCommand("ShowParty")]
        public void ShowParty()
        {
            if (TioDungeons.Instance != null)
            {
                TioDungeons.Instance.ShowParty();
            }
        }

        /// <summary>
        /// Yarn command to view the party and jump tiles to the person specified
        /// </summary>
        /// <param name="tileName"></param>
        [YarnCommand("ShowParty")]
        public void ShowParty(string tileName)
        {
            if (TioDungeons.Instance != null)
            {
                TioDungeons.Instance.ShowParty(tileName);
            }
        }

        //Shows the party with a certain scripted event, used specifically on quests as transitions.
        [YarnCommand("ShowPartyOnRegionTileset")]
        public void ShowPartyOnRegionTileset(string scriptedEventNode)
        {
            SystemsManager.Instance.StartEnterDungeonScreenFlow(scriptedEventNode, false, true);
        }

        //Adjusts the party loyalty for everyone in the party by a flat amount.
        //Used in quests.
        [YarnCommand("AdjustPartyLoyalty")]
        public void AdjustPartyLoyalty(string value)
        {
            int amount = 0;
            if (int.TryParse(value, out amount))
            {
                foreach (var character in PartyManager.Instance.GetCurrentAliveParty())
                {
                    character.AdjustLoyalty(LoyaltyEvents.UniqueScriptedEvent, amount);
                }
            }
            else
            {
                Debug.LogError("Tried to AdjustPartyLoyalty but couldn't parse the value " + value);
            }
        }

        /// <summary>
        /// Lets the user decline a quest with a dialogue option
        /// </summary>
        [YarnCommand("DeclineQuest")]
        public void DeclineQuest(string questNodeName)
        {
            var quest = QuestEngine.Instance.GetQuestByNodeName(questNodeName);
            if (quest != null)
            {
                quest.NumTimesUsed++;
                quest.LastDateFinished = WorldInfo.Instance.CurrentDaySinceStartOfTime;
            }
        }

        /// <summary>
        /// Yarn command to move an npc of the current event at normal speed
        /// </summary>
        [YarnCommand("MoveNpc")]
        public void MoveNpc(string index, string X, string Y, string waitUntilFinished)
        {
            MoveNpc(index, X, Y, waitUntilFinished, "1");
        }

        /// <summary>
        /// Yarn command to move an npc of the current event to a position
        /// </summary>
        [YarnCommand("MoveNpc")]
        public void MoveNpc(string index, string X, string Y, string waitUntilFinished, string speed)
        {
            int npcIndex = 0;
            int x = 0;
            int y = 0;
            float moveSpeed = 0f;
            if (float.TryParse(speed, out moveSpeed) && int.TryParse(index, out npcIndex) && int.TryParse(X, out x) && int.TryParse(Y, out y)
                && npcIndex < ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent.Count)
            {
                var npc = ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent[npcIndex].GetComponent<BaseUnitStageObject>();
                WaitOnCharacterAnimToFinish = waitUntilFinished.ToLowerInvariant() == "true" || waitUntilFinished == "1";
                ScriptedDialogueSceneManager.Instance.MoveNpc(npc, new Vector2(x, y), moveSpeed);
            }
        }

        /// <summary>
        /// Yarn command to remove an npc from the current event
        /// </summary>
        [YarnCommand("RemoveNpc")]
        public void RemoveNpc(string index)
        {
            int npcIndex = 0;
            if (int.TryParse(index, out npcIndex))
            {
                ScriptedDialogueSceneManager.Instance.RemoveNpcFromCurrentEvent(npcIndex);
            }
        }

        /// <summary>
        /// Yarn command to set the music of the battle that follows the current event
        /// </summary>
        [YarnCommand("SetBattleMusic")]
        public void SetBattleMusic(string music)
        {
            FModEvents fevent = (FModEvents)Enum.Parse(typeof(FModEvents), music);
            NpcEventManager.Instance.CurrentEvent.SetMusicForBattle(fevent);
        }

        /// <summary>
        /// Yarn command to set the event that plays after the battle of the current event
        /// </summary>
        [YarnCommand("SetPostBattleEvent")]
        public void SetPostBattleEvent(string eventToPlay)
        {
            NpcEventManager.Instance.CurrentEvent.SetPostBattleEvent(eventToPlay);
        }

        /// <summary>
        /// Yarn command to play an effect at the feet of a party member or npc
        /// </summary>
        [YarnCommand("PlayEffect")]
        public void PlayEffect(string effect, string person, string waitUntilFinished)
        {
            WaitOnCharacterAnimToFinish = waitUntilFinished.ToLowerInvariant() == "true" || waitUntilFinished == "1";
            Transform target = null;
            if (person.Contains("[player"))
            {
                string playerIndexStr = person.Remove(0, 7).Replace("]", string.Empty);
                int playerIndex = 0;
                if (!int.TryParse(playerIndexStr, out playerIndex))
                {
                    Debug.LogWarning("Tried to play an anim but couldnt find the player requested");
                    return;
                }
                var party = PartyManager.Instance.GetCurrentAliveParty();
                if (playerIndex >= party.Count)
                {
                    playerIndex = party.Count - 1;
                }
                target = party[playerIndex].StageObject.transform;
            }
            else if (person.Contains("[npc"))
            {
                string npcIndexStr = person.Remove(0, 4).Replace("]", string.Empty);
                int npcIndex = 0;
                if (!int.TryParse(npcIndexStr, out npcIndex))
                {
                    Debug.LogWarning("Tried getting someone to talk but the portrait set was in the wrong format");
                    npcIndex = 0;
                }
                if (npcIndex >= ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent.Count)
                {
                    npcIndex = ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent.Count - 1;
                }
                target = ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent[npcIndex].transform;
            }

            if (target != null)
            {
                ScriptedDialogueSceneManager.Instance.PlayAnimationEffect(effect, target.GetComponent<BaseUnitStageObject>().StageObjectFeet.transform.position);
            }
        }

        /// <summary>
        /// Yarn command to make the dialogue wait for a number of seconds
        /// </summary>
        [YarnCommand("AddPause")]
        public void AddPause(string seconds)
        {
            float waitTime = 0f;
            if (float.TryParse(seconds, out waitTime))
            {
                mWaitTime = waitTime;
                WaitOnPauseToFinish = true;
                StartCoroutine(DoWaitTimer());
            }
            else
            {
                Debug.Log("Tried to pause but couldn't determine how long to wait for.  param0=" + seconds);
            }
        }

        IEnumerator DoWaitTimer()
        {
            yield return new WaitForSeconds(mWaitTime);
            WaitOnPauseToFinish = false;
            mWaitTime = 0f;
        }

        [YarnCommand("SetPortrait")]
        public void SetPortrait(string portraitName)
        {
            Debug.LogError("Tried calling SetPortrait but we don't set the portrait like this anymore!");
        }

        [YarnCommand("SetSpeaker")]
        public void SetSpeaker(string portraitName, string speaker)
        {
            SetSpeaker(portraitName, speaker, string.Empty);
        }

        [YarnCommand("SetSpeaker")]
        public void SetSpeaker(string portraitName)
        {
            SetSpeaker(portraitName, string.Empty, string.Empty);
        }

        [YarnCommand("SetSpeaker")]
        public void SetSpeaker(string portraitName, string speaker, string side)
        {
        }

        /// <summary>
        /// Add an NPC to the dialogue container
        /// </summary>
        /// <param name="prefabName"></param>
        /// <param name="combatEnabled"></param>
        [YarnCommand("AddNpc")]
        public void AddNPC(string prefabName, string combatEnabled)
        {
            AddNPC(prefabName, combatEnabled, "0", "0", string.Empty);
        }

        /// <summary>
        /// Add an NPC to the dialogue container
        /// </summary>
        /// <param name="prefabName"></param>
        /// <param name="combatEnabled"></param>
        [YarnCommand("AddNpc")]
        public void AddNPC(string prefabName, string combatEnabled, string globalNpcId)
        {
            AddNPC(prefabName, combatEnabled, "0", "0", globalNpcId);
        }

        /// <summary>
        /// Yarn command to create an NPC in the global structure so we can query it later
        /// </summary>
        /// <param name="text"></param>
        [YarnCommand("CreateNpc")]
        public void CreateNpc(string text)
        {
            var id = string.Empty;
            var name = string.Empty;
            var lastName = string.Empty;
            var imageName = string.Empty;
            // id:OldManVoss,name:"Vosselnerald",lastName:"Shaw",img:Portrait_Old-Man_8,
            text = text.Replace("\"", string.Empty);
            var split = text.Split(',');
            for (var i = 0; i < split.Length; i++)
            {
                if (split[i].Contains("id"))
                {
                    id = split[i].Split(':')[1];
                }
                else if (split[i].Contains("name"))
                {
                    name = split[i].Split(':')[1];
                }
                else if (split[i].Contains("lastName"))
                {
                    lastName = split[i].Split(':')[1];
                }
                else if (split[i].Contains("img"))
                {
                    imageName = split[i].Split(':')[1];
                }
            }

            //Only store the npc if it has an id
            if (id != string.Empty)
            {
                var newNpc = new EventNpcData(id, name, lastName, imageName);
                ScriptedDialogueSceneManager.Instance.AddGlobalEventNpc(newNpc);
            }
        }

        /// <summary>
        /// Add an NPC to the dialogue container
        /// </summary>
        /// <param name="prefabName"></param>
        /// <param name="combatEnabled"></param>
        /// <param name="posAroundHex"></param>
        /// <param name="posRemovedFromCenter"></param>
        /// <param name="globalNpcId"></param>
        [YarnCommand("AddNpc")]
        public void AddNPC(string prefabName, string combatEnabled, string posAroundHex, string posRemovedFromCenter, string globalNpcId)
        {
            int offset;
            int.TryParse(posAroundHex, out offset);

            int distance = 0;
            int.TryParse(posRemovedFromCenter, out distance);

            if (dialogueContainer != null)
            {
                // BaseUnitStageObject, offsetaround, pushrange
                var s = NpcEventManager.Instance.CurrentEvent.AddNPC(prefabName, combatEnabled == "1" || combatEnabled.ToLowerInvariant() == "true", offset, distance);

                //Store this NPC globally within the system
                if (globalNpcId != string.Empty)
                {
                    var npcData = new EventNpcData(globalNpcId, string.Empty, string.Empty, string.Empty);

                    if (s != null)
                    {
                        npcData.Character = s.CharacterClass;
                    }

                    ScriptedDialogueSceneManager.Instance.AddGlobalEventNpc(npcData);
                }
            }
            else
            {
                Debug.LogWarning("Couldn't find any dialogue container for an event");
            }
        }

        /// <summary>
        /// Yarn command to notify the scripts when a dungeon gets completed
        /// for follow up quests
        /// </summary>
        [YarnCommand("TriggerDungeonComplete")]
        public void TriggerDungeonComplete(string exitNow)
        {
            EventManager.Instance.TriggerDungeonComplete();

            //Automatically exit this dungeon when all dialogue has closed
            if (exitNow == "true" || exitNow == "1")
            {
                if (dialogueContainer != null)
                {
                    //Exit once the dialogue has finished
                    EventManager.Instance.OnDialogueFinished += ExitDungeonAfterDialogueClosed;
                }
            }
        }

        /// <summary>
        /// Leaves the dungeon once the dialogue has closed
        /// </summary>
        private void ExitDungeonAfterDialogueClosed()
        {
            //Prevent this event from firing more than once
            EventManager.Instance.OnDialogueFinished -= ExitDungeonAfterDialogueClosed;

            ExitDungeonUi.SpawnExpeditionSummary();
        }
        
        /// <summary>
        /// Yarn command to notify the scripts when a dungeon gets completed
        /// for follow up quests
        /// </summary>
        [YarnCommand("TriggerDungeonComplete")]
        public void TriggerDungeonComplete()
        {
            EventManager.Instance.TriggerDungeonComplete();
        }

        /// <summary>
        /// Yarn command to spawn an alpha or beta demo splash and go back to the title screen
        /// </summary>
        [YarnCommand("TriggerEndOfDemo")]
        public void TriggerEndOfDemo()
        {
            if(ConsoleInitializer.mDemoBuild)
            {
                var demoSplash = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Debug/DemoSplash.prefab"));
                demoSplash.transform.position = Vector3.zero;
                demoSplash.transform.SetParent(GameObject.Find("Canvas").transform, false);
                ((RectTransform)demoSplash.transform).anchoredPosition = Vector2.zero;

            }
            else
            {
                TriggerDungeonComplete();
            }
        }

        /// <summary>
        /// Yarn command to notify the scripts to create a new BM
        /// </summary>
        [YarnCommand("CreateAndShowRandomBattlemasterInfo")]
        public void CreateAndShowRandomBattlemasterInfo()
        {
            if (!ConsoleInitializer.mDemoBuild)
            {
#pragma warning disable CS0618 // Type or member is obsolete (because CreatePotentialBattlemaster is obsolete)
                int highestTier = UnityEngine.Random.Range(0, 5);
                var bm = GuildCouncil.CreatePotentialBattlemaster(null, highestTier);
                dialogueContainer.GetComponent<ScriptedSceneUiPanel>().ShowBattlemasterDetails(bm);
                TempName = bm.FirstLastName;
                tempGuildCouncilMember = bm;
#pragma warning restore CS0618 // Type or member is obsolete
            }
        }

        /// <summary>
        /// Yarn command to declare the last created BM an employee of the guild
        /// </summary>
        [YarnCommand("EmployLastCreatedBattlemaster")]
        public void EmployLastCreatedBattlemaster()
        {
            if (!ConsoleInitializer.mDemoBuild)
            {
                GuildManager.Instance.ReplaceBattlemaster(tempGuildCouncilMember as GuildCouncilBattlemaster);
                TempName = string.Empty;
            }
        }

        /// <summary>
        /// Yarn command to notify the scripts to create a new Emissary
        /// </summary>
        [YarnCommand("CreateAndShowRandomEmissaryInfo")]
        public void CreateAndShowRandomEmissaryInfo()
        {
            if (!ConsoleInitializer.mDemoBuild)
            {
#pragma warning disable CS0618 // Type or member is obsolete (because CreatePotentialEmissary is obsolete)
                int highestTier = UnityEngine.Random.Range(0, 5);
                var emissary = GuildCouncil.CreatePotentialEmissary(null, highestTier);
                dialogueContainer.GetComponent<ScriptedSceneUiPanel>().ShowEmissaryDetails(emissary);
                TempName = emissary.FirstLastName;
                tempGuildCouncilMember = emissary;
#pragma warning restore CS0618 // Type or member is obsolete
            }
        }

        /// <summary>
        /// Yarn command to declare the last created Emissary an employee of the guild
        /// </summary>
        [YarnCommand("EmployLastCreatedEmissary")]
        public void EmployLastCreatedEmissary()
        {
            if (!ConsoleInitializer.mDemoBuild)
            {
                GuildManager.Instance.ReplaceEmissary(tempGuildCouncilMember as GuildCouncilEmissary);
                TempName = string.Empty;
            }
        }

        /// <summary>
        /// Yarn command to notify the scripts to create a new Spymaster
        /// </summary>
        [YarnCommand("CreateAndShowRandomSpymasterInfo")]
        public void CreateAndShowRandomSpymasterInfo()
        {
            if (!ConsoleInitializer.mDemoBuild)
            {
#pragma warning disable CS0618 // Type or member is obsolete (because CreatePotentialSpymaster is obsolete)
                int highestTier = UnityEngine.Random.Range(0, 5);
                var spymaster = GuildCouncil.CreatePotentialSpymaster(null, highestTier);
                dialogueContainer.GetComponent<ScriptedSceneUiPanel>().ShowSpymasterDetails(spymaster);
                TempName = spymaster.FirstLastName;
                tempGuildCouncilMember = spymaster;
#pragma warning restore CS0618 // Type or member is obsolete
            }
        }

        /// <summary>
        /// Yarn command to declare the last created Spymaster an employee of the guild
        /// </summary>
        [YarnCommand("EmployLastCreatedSpymaster")]
        public void EmployLastCreatedSpymaster()
        {
            if (!ConsoleInitializer.mDemoBuild)
            {
                GuildManager.Instance.ReplaceSpymaster(tempGuildCouncilMember as GuildCouncilSpymaster);
                TempName = string.Empty;
            }
        }

        //Yarn method for adding loot to a battle in a certain dungeon representing the quest item
        [YarnCommand("AddLootToNextBattle")]
        public void AddLootToNextBattle(string itemName)
        {
            Item item = GuildManager.Instance.ItemDataBase.getItemByName(itemName);

            if (item != null)
            {
                PartyManager.Instance.AddToNextEncounterLoot(GuildManager.Instance.ItemDataBase.getItemByName(itemName).uniqueID);
            }
        }

            //Wrapper our yarn call to PlayAnim for an NPC within the quest dialog UI
        [YarnCommand("SetAnimTrigger")]
        public void SetAnimTrigger(string character, string trigger, string waitUntilFinished)
        {
            WaitOnCharacterAnimToFinish = waitUntilFinished.ToLowerInvariant() == "true" || waitUntilFinished == "1";
            ScriptedDialogueSceneManager.Instance.SetAnimTrigger(character, trigger);
        }

        /// <summary>
        /// Yarn command to add a temp trait. For example, a character could become claustrophobic.
        /// </summary>
        /// <param name="character"></param>
        /// <param name="trait"></param>
        [YarnCommand("AddCharacterTrait")]
        public void AddCharacterTrait(string character, string trait, string length)
        {
            try
            {
                if (character.Contains("[player"))
                {
                    string portName = character.Substring(7).Replace("]", string.Empty);
                    int portURate = 0;
                    if (!int.TryParse(portName, out portURate))
                    {
                        Debug.LogWarning("Tried to add a trait but something is wrong in yarn.");
                        return;
                    }
                    CharacterTrait givenTrait = Utility.GetEnumFromString<CharacterTrait>(trait);

                    int lengthOfTime = -1;
                    if (!int.TryParse(length, out lengthOfTime))
                    {
                        lengthOfTime = -1;
                    }

                    var party = PartyManager.Instance.GetCurrentAliveParty();
                    if (portURate >= party.Count)
                    {
                        portURate = party.Count - 1;
                    }
                    party[portURate].AddTrait(givenTrait, lengthOfTime);
                }

            }
            catch (Exception err)
            {
                Debug.LogWarning("Tried to add a trait but something is wrong in yarn. " + err.Message);
            }
        }

        /// <summary>
        /// Yarn command to update an available codex entry if things have changed.
        /// </summary>
        [YarnCommand("UpdateCodexEntry")]
        public void UpdateCodexEntry(string entryName, string newText)
        {
            if (newText != null)
            {
                CodexDatabase.Instance.UpdateCodexEntry(entryName, newText);
            }
        }

        /// <summary>
        /// Our yarn command for switching up the city hub screen locations
        /// </summary>
        [YarnCommand("ChangeCityLoc")]
        public void ChangeCityLocation(string location)
        {
            if (location.ToLowerInvariant() == "tavern")
            {
                GameObject.FindGameObjectWithTag("WorldMapCanvas").GetComponent<WorldMapCanvasUi>().InsideTownHubScreen.OnTavernButtonClicked();
            }
            else if (location.ToLowerInvariant() == "bountyboard")
            {
                GameObject.FindGameObjectWithTag("WorldMapCanvas").GetComponent<WorldMapCanvasUi>().InsideTownHubScreen.OnBountyButtonClicked();
            }
            else if (location.ToLowerInvariant() == "merchant")
            {
                GameObject.FindGameObjectWithTag("WorldMapCanvas").GetComponent<WorldMapCanvasUi>().InsideTownHubScreen.OnMerchantButtonClicked();
            }
            else if (location.ToLowerInvariant() == "townhub")
            {
                GameObject.FindGameObjectWithTag("WorldMapCanvas").GetComponent<WorldMapCanvasUi>().InsideTownHubScreen.OnTownButtonClicked();
            }
            else
            {
                Debug.LogWarning("Tried to change locations through a script to a location we don't know about. Check out QuestLoader.cs");
            }
        }

        /// <summary>
        /// Our yarn command for queueing up events to run in the quick future
        /// </summary>
        [YarnCommand("QueueScriptedEvent")]
        public void QueueScriptedEvent(string eventName, string whenToPlay)
        {
            int when = 0;
            if (int.TryParse(whenToPlay, out when))
            {
                ScriptedDialogueSceneManager.Instance.QueueEvent(eventName, when);
                return;
            }
        }

        /// <summary>
        /// Yarn command to change the size of a city. Used in quests on completetion.
        /// </summary>
        [YarnCommand("ModifyCitySize")]
        public void ModifyCitySize(string townName, string sizeChange)
        {
            if(townName == "[questTown]")
            {
                CachedQuest q = dialogueContainer.GetComponent<ScriptedSceneUiPanel>().AssociatedQuest;
                if(q != null)
                {
                    townName = q.TurnInLocation;
                }
            }
            CityDetails details = RealmSimManager.Instance.GetCityDetails(townName);
            if (details != null)
            {
                int size = 0;
                if (int.TryParse(sizeChange, out size))
                {
                    details.ModifySize(size);
                }
            }
        }

        /// <summary>
        /// Adds a bounty to the RealmSimLoop bountiesmanager
        /// </summary>
        [YarnCommand("AddBounty")]
        public void AddBounty(string sourceLoc, string kingdoms,  string description, string sourceName, string severity)
        {
            AddBounty(sourceLoc, kingdoms, description, sourceName, severity, string.Empty, string.Empty);
        }

        /// <summary>
        /// Adds a bounty to the RealmSimLoop bountiesmanager
        /// </summary>
        [YarnCommand("AddBounty")]
        public void AddBounty(string sourceLoc, string kingdoms, string description, string sourceName, string severity, string eventAfterBribe, string eventAfterExpiring)
        {
            BountySource source = BountySource.OTHER;
            switch (sourceLoc.ToLowerInvariant())
            {
                case "individual":
                    source = BountySource.INDIVIDUAL;
                    break;
                case "realm":
                    source = BountySource.REALM;
                    break;
                case "religion":
                    source = BountySource.RELIGION;
                    break;
                case "merchant":
                    source = BountySource.MERCHANT;
                    break;
            }
            //get a party composition of random guy's from the party
            List<BaseClass> party = new List<BaseClass>();
            var bountyEligable = GuildManager.Instance.GetRoster(true);
            if(bountyEligable.Count > 0)
            {
                int numForParty = UnityEngine.Random.Range(1, 4);
                List<int> usedIndexes = new List<int>();
                for (int i = 0; i < numForParty; i++)
                {
                    if (bountyEligable.Count == 0) break;
                    int rando = UnityEngine.Random.Range(0, bountyEligable.Count);
                    party.Add(bountyEligable[rando]);
                    bountyEligable.RemoveAt(rando);
                }
            }

            //Parse for severity
            BountySeverity sev = BountySeverity.LIGHT;
            switch (severity.ToLowerInvariant())
            {
                case "low":
                    sev = BountySeverity.LIGHT;
                    break;
                case "medium":
                    sev = BountySeverity.MEDIUM;
                    break;
                case "high":
                    sev = BountySeverity.HIGH;
                    break;
                case "severe":
                    sev = BountySeverity.SEVERE;
                    break;
            } 

            //Parse for kingdoms
            List<Kingdom> realms = new List<Kingdom>();
            if(CurrentQuestCached != null)
            {
                string[] splitMessage = kingdoms.Trim().ToLowerInvariant().Split(',');
                foreach (var part in splitMessage)
                {
                    //Add us, if we are in a town. If we are not in a town, add the quest turn in zone
                    switch (part)
                    {
                        case "this":
                            realms.Add(GuildManager.Instance.GetCurrentKingdom());
                            break;
                        case "neighbors":
                            Kingdom thisKingdom = GuildManager.Instance.GetCurrentKingdom();
                            foreach(var neighboringRealm in thisKingdom.Neighbors)
                            {
                                realms.Add(neighboringRealm);
                            }
                            break;
                        case "[questkingdom]":
                            realms.Add(CurrentQuestCached.KingdomAssociatedWithQuest);
                            break;
                        case "[questkingdomneighbors]":
                            Kingdom questLocKingdom = CurrentQuestCached.KingdomAssociatedWithQuest;
                            foreach (var neighboringRealm in questLocKingdom.Neighbors)
                            {
                                realms.Add(neighboringRealm);
                            }
                            break;
                    }
                }

                //Source name for the quest if it needs done
                switch (sourceName)
                {
                    case "[questGiverName]":
                        sourceName = CurrentQuestCached.QuestGiverFirstLastName;
                        break;
                }
            }
            RealmSimManager.Instance.BountiesManager.AddBounty(party, source, sev, realms, description, sourceName, eventAfterBribe, eventAfterExpiring);
        }

        //Yarn call to store a reference to a given quest within the dialog scripts
        [YarnCommand("CacheQuest")]
        public void CacheQuest(string nameOfQuest)
        {
            var quest = GuildManager.Instance.GetActiveOrFinishedQuestByNodeName(nameOfQuest);

            if (quest != null)
            {
                CurrentQuestCached = quest;
            }
            else
            {
                Debug.LogError("Tried to cache quest data but we couldnt find any active or finished quests by the name of " + nameOfQuest);
            }
        }

        /// <summary>
        /// Yarn call to see if we can include a certain NPC in combat
        /// </summary>
        /// <param name="npcIndex"></param>
        /// <param name="isEnabled"></param>
        [YarnCommand("SetCombatEnabled")]
        public void SetCombatEnabled(string npcIndex, string isEnabled)
        {
            int npcIndexVal = -1;
            if (int.TryParse(npcIndex, out npcIndexVal))
            {
                NpcEventManager.Instance.AllowNpcInCombatInCurrentEvent(npcIndexVal, isEnabled == "1" || isEnabled.ToLowerInvariant() == "true");
            }
        }

        /// <summary>
        /// Yarn call to modify gold amount from players party
        /// </summary>
        /// <param name="amount"></param>
        [YarnCommand("ModifyGold")]
        public void ModifyGold(string amount)
        {
            int amountVal = -1;
            if (int.TryParse(amount, out amountVal))
            {
                GuildManager.Instance.ModifyGold(amountVal, GuildManager.GoldOriginType.MiscExpenses);
            }
            //Special case for bounty bribes, dynamic numbers
            else if(amount == "[bribeAmount]")
            {
                var bountyTile = TioDungeons.Instance.MapManager.BountyEvent;
                if (bountyTile != null)
                {
                    GuildManager.Instance.ModifyGold(-bountyTile.Event.Bounty.GetBribeAmount(), GuildManager.GoldOriginType.PayBountyBribe);
                }
            }
        }

        /// <summary>
        /// Yarn call to modify a single cities opinion of its rulers over time
        /// </summary>
        [YarnCommand("AddCitizenToRulerOpinion")]
        public void AddCitizenToRulerOpinion(string town, string opinionChangeStr, string lengthStr)
        {
            int opinionChange = -1;
            int length = 0;
            if (!int.TryParse(opinionChangeStr, out opinionChange))
            {
                Debug.LogWarning("Tried to call AddCitizenToRulerOpinion but couldn't parse the opinion modifer amount");
                return;
            }
            if (!int.TryParse(lengthStr, out length))
            {
                Debug.LogWarning("Tried to call AddCitizenToRulerOpinion but couldn't parse the length amount");
                return;
            }

            if (town == "[questTown]")
            {
                CachedQuest q = dialogueContainer.GetComponent<ScriptedSceneUiPanel>().AssociatedQuest;
                if (q != null)
                {
                    town = q.TurnInLocation;
                }
            }

            var cityDetails = RealmSimManager.Instance.GetCityDetails(town);
            if (cityDetails != null)
            {
                //Modify over time
                OpinionModifier mod = cityDetails.ReputationWithRulers.AddOpinionMod( OpinionModifierEnum.GeneralCivilianOpinion);
                mod.CurrentValue = opinionChange;
                mod.LastDay = WorldInfo.Instance.CurrentDaySinceStartOfTime + length;
            }
        }

        /// <summary>
        /// Yarn command to play a sound
        /// Use FMod event name.
        /// </summary>
        /// <param name="soundToPlay"></param>
        [YarnCommand("PlaySound")]
        public void PlaySound(string soundToPlay)
        {
            try
            {
                FModEvents fevent = Utility.GetEnumFromString<FModEvents>(soundToPlay);
                FModSounds.Instance.PlayOneShot(fevent);
            }
            catch (Exception)
            {
            }
        }

        [YarnCommand("ClearPath")]
        public void ClearPath()
        {
            var path = TioDungeons.Instance.MapManager.LastTilePathAccessed;
            if(path != null)
            {
                path.TilePathAnimator.SetTrigger("Open");
                path.Locked = false;
                path.Blocked = false;
                path.Show(true);
            }
        }

        /// <summary>
        /// Yarn command to modify a single cities opinion of us
        /// </summary>
        [YarnCommand("AddCitizenToGuildOpinion")]
        public void AddCitizenToGuildOpinion(string town, string opinionChangeStr)
        {
            int opinionChange = -1;
            if (!int.TryParse(opinionChangeStr, out opinionChange))
            {
                Debug.LogWarning("Tried to call AddCitizenToRulerOpinion but couldn't parse the opinion modifer amount");
                return;
            }

            if (town == "[questTown]")
            {
                CachedQuest q = dialogueContainer.GetComponent<ScriptedSceneUiPanel>().AssociatedQuest;
                if (q != null)
                {
                    town = q.TurnInLocation;
                }
            }

            var cityDetails = RealmSimManager.Instance.GetCityDetails(town);
            if (cityDetails != null)
            {
                cityDetails.CitizenReputationOfGuild.Reputation = opinionChange;
                cityDetails.CitizenReputationOfGuild.DayOfLastAssistance = WorldInfo.Instance.CurrentDaySinceStartOfTime;
            }
        }

        /// <summary>
        /// Yarn command to add an optional quest, which shows on the party screen
        /// </summary>
        [YarnCommand("AddOptionalQuest")]
        public void AddOptionalQuest(string tempQuestName, string description)
        {
            TioDungeons.Instance.AddOptionalQuest(tempQuestName, description);
        }

        /// <summary>
        /// Yarn command to finish off an optional quest
        /// </summary>
        [YarnCommand("EndOptionalQuest")]
        public void EndOptionalQuest(string tempQuestName, string successString)
        {
            bool success = successString.ToLowerInvariant() == "true" || successString == "1";
            TioDungeons.Instance.EndOptionalQuest(tempQuestName, success);
        }

        /// <summary>
        /// Plays music in the background
        /// Note: this is separated away from sound because it should be looped.
        /// </summary>
        /// <param name="name"></param>
        [YarnCommand("PlayMusic")]
        public void PlayMusic(string name)
        {
            try
            {
                FModEvents fevent = Utility.GetEnumFromString<FModEvents>(name);
                FModSounds.Instance.PlayMusic(fevent);
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Open the recruit screen and populate the stats with the named npc
        /// </summary>
        /// <param name="npc"></param>
        [YarnCommand("RecruitNpc")]
        public void RecruitNpc(string npc)
        {
            var eventData = ScriptedDialogueSceneManager.Instance.GetGlobalNpc(npc);
            if (eventData != null)
            {
                RecruitableNpc = eventData.Character;
                GameObject recruitmentScreen = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/WorldMap/RecruitPartyMemberScreen.prefab"));
                recruitmentScreen.transform.position = Vector3.zero;

                recruitmentScreen.GetComponent<RecruitPartyMemberScreen>().InitScreenForShow(eventData.Character, true);
            }
            else
            {
                Debug.LogError("Tried to recruit an npc but couldn't find any by that name");
            }
        }

        /// <summary>
        /// Yarn command to skip over deployment step of combat
        /// Can be helpful when NPC's are on the field
        /// </summary>
        [YarnCommand("SkipDeployment")]
        public void SkipDeployment()
        {
            CombatEngineTIO.Instance.DeploymentEnabled = false;
        }

        /// <summary>
        /// Yarn command to focus the camera on a certain character
        /// </summary>
        [YarnCommand("CameraFocus")]
        public void CameraFocus(string character, string waitUntilFinished)
        {
            WaitOnCameraFocusToFinish = waitUntilFinished.ToLowerInvariant() == "true" || waitUntilFinished == "1";
            //Pass camera focus off to the ScriptedDialogueScene manager
            ScriptedDialogueSceneManager.Instance.FocusCameraOnCharacter(character);
        }

        /// <summary>
        /// Yarn command to make a certain character face right
        /// </summary>
        [YarnCommand("SetFacingRight")]
        public void SetFacingRight(string character)
        {
            var character2 = ScriptedDialogueSceneManager.Instance.GetCharacter(character);
            character2.SetFacing(true);
        }

        /// <summary>
        /// Yarn command to make a certain character face left
        /// </summary>
        [YarnCommand("SetFacingLeft")]
        public void SetFacingLeft(string character)
        {
            var character2 = ScriptedDialogueSceneManager.Instance.GetCharacter(character);
            character2.SetFacing(false);
        }

        /// <summary>
        /// Yarn command to play tempest strike 
        /// </summary>
        [YarnCommand("PlayEffectTempestStrike")]
        public void PlayEffectTempestStrike(string character, string trigger)
        {
            var char2 = ScriptedDialogueSceneManager.Instance.GetCharacter(character);
            ScriptedDialogueSceneManager.Instance.PlayAnimationEffect("Tempest", char2.StageObjectFeet.transform.position);

            FModSounds.Instance.PlayOneShot(FModEvents.StormcallerTempestStrike);
            FModSounds.Instance.PlayOneShot(FModEvents.StormcallerTempestHitLanded);
            ScriptedDialogueSceneManager.Instance.SetAnimTrigger(character, trigger);

            //This will give some time to get the animations in the right spots
            AddPause("0.3");
        }

        /// <summary>
        /// Yarn command to emulate dialogue in from the Conversation manager
        /// </summary>
        [YarnCommand("Talk")]
        public void Talk(string character, string text)
        {
            DynamicDialogueObjectCatalyst convo = new DynamicDialogueObjectCatalyst(new string[] { text }, -1, -1, DialogueTriggerEnum.NONE, DialogueTriggerEnum.NONE, 0, false, string.Empty, true, -1, new List<string>(),
                                         false, string.Empty, new List<RandomDialogueRequirementTags>(), new List<RandomDialogueRequirementTags>(), PartyMakeupEnum.ANY, 0, 1000, string.Empty);
            DynamicDialogueObjectPrepared dialogue = new DynamicDialogueObjectPrepared(convo);
            var s = ScriptedDialogueSceneManager.Instance.GetCharacter(character);
            if (s != null)
            {
                ConversationManager.Instance.StartDynamicDialogue(dialogue, s);
            }
        }

        /// <summary>
        /// Yarn command to notify a no-arg tutorial that may or may not have pre requisites
        /// Will go through, apply the tutorial, and continue on.
        /// </summary>
        [YarnCommand("StartTutorial")]
        public void StartTutorial(string tooltip)
        {
            StartTutorial(string.Empty, string.Empty, tooltip);
        }

        /// <summary>
        /// Yarn command to start or finish certain tutorials
        /// Can also use it to lock things like travel so the user can only 
        /// travel to the next town.
        /// </summary>
        [YarnCommand("StartTutorial")]
        public void StartTutorial(string tutorialType, string data, string tooltip)
        {
            switch (tutorialType)
            {
                case "RequireTravelTo":
                    string travelLocation = data;
                    TutorialTooltip.CreateTutorialTooltip(tooltip);
                    var map = GameObject.FindGameObjectWithTag("WorldMap").GetComponent<WorldMap>();
                    map.DestinationsAllowedTravel = new List<string>();
                    map.DestinationsAllowedTravel.Add(travelLocation);
                break;
                default:
                TutorialTooltip.CreateTutorialTooltip(tooltip);
                break;
            }
        }

        /// <summary>
        /// Yarn command for adding text to a quests objectives
        /// </summary>
        [YarnCommand("UpdateQuestObjective")]
        public void UpdateQuestObjective(string status)
        {
            UpdateQuestObjective(string.Empty, "primary", status, string.Empty);
        }

        /// <summary>
        /// Yarn command for adding text to a quests objectives
        /// </summary>
        [YarnCommand("UpdateQuestObjective")]
        public void UpdateQuestObjective(string idName, string status)
        {
            UpdateQuestObjective(string.Empty, idName, status, string.Empty);
        }

        /// <summary>
        /// Yarn command for adding text to a quests objectives
        /// </summary>
        [YarnCommand("UpdateQuestObjective")]
        public void UpdateQuestObjective(string idName, string status, string description)
        {
            UpdateQuestObjective(string.Empty, idName, status, description);
        }

        /// <summary>
        /// Yarn command for adding text to a quests objectives
        /// </summary>
        [YarnCommand("UpdateQuestObjective")]
        public void UpdateQuestObjective(string questName, string idName, string status, string description)
        {
            status = status.ToLowerInvariant();
            if (questName == string.Empty)
            {
                if (GameSceneManager.Instance.CurrentWorldState != WorldState.DUNGEON)
                {
                    return;
                }
                questName = PartyManager.Instance.CurrentlActiveQuestBeingRun;
            }

            CachedQuest quest = GuildManager.Instance.GetActiveOrFinishedQuestByNodeName(questName);

            if (quest != null)
            {
                bool foundExisting = false;
                QuestObjectiveStatus stat = QuestObjectiveStatus.ACTIVE;
                if (status == QuestObjectiveStatus.ACTIVE.ToString().ToLowerInvariant())
                {
                    stat = QuestObjectiveStatus.ACTIVE;
                }
                else if (status == QuestObjectiveStatus.FAILED.ToString().ToLowerInvariant())
                {
                    stat = QuestObjectiveStatus.FAILED;
                }
                else if (status == QuestObjectiveStatus.SUCCESS.ToString().ToLowerInvariant())
                {
                    stat = QuestObjectiveStatus.SUCCESS;
                }

                //Loop through existing list and update if we have that objective already accounted for
                foreach (var existingObj in quest.Objectives)
                {
                    if (existingObj.UniqueId == idName)
                    {
                        foundExisting = true;
                        existingObj.Status = stat;
                        if (description != string.Empty)
                        {
                            existingObj.ShortDescription = description;
                        }
                        break;
                    }
                }

                if (!foundExisting && description != string.Empty && idName != string.Empty)
                {
                    //Miss with the rest of the identifiers for this object for now
                    QuestObjective obj = new QuestObjective();
                    obj.ShortDescription = description;
                    obj.Status = stat;
                    obj.UniqueId = idName;
                    quest.AddObjective(obj);
                }
            }
        }
        
        /// <summary>
        /// Yarn command to break into combat immediately
        /// </summary>
        [YarnCommand("StartCombat")]
        public void StartCombat(string whoAmbushed)
        {
            if(whoAmbushed == "WasAmbushed" || whoAmbushed == "WeAmbushed")
            {
                CombatEngineTIO.Instance.ForcingAmbush = whoAmbushed;
            }

            StartCombat();
        }

        /// <summary>
        /// Yarn command to break into combat immediately
        /// </summary>
        [YarnCommand("StartCombat")]
        public void StartCombat()
        {
            //Go into combat on the spot.
            BattleEncounter battle = new BattleEncounter();
            battle.enemyIds = CombatEncounterManager.Instance.GetEncounter(
                QuestEngine.Instance.CurrentlyActiveQuest.Quest.EnemyCategoryGroup).enemies;
            TioDungeons.Instance.MapManager.CurrentTile.TileObject.battleEncounter = battle;

            RestingManager.Instance.CloseCampIfUp();

            TioDungeons.Instance.ShowParty();
        }
        
        void Initialize() {
            StartCoroutine(InitWhenReady());
        }

        /// <summary>
        /// Waits for the dialogue to be ready, then builds the quests and scripted events from the yarn nodes
        /// </summary>
        /// <returns></returns>
        IEnumerator InitWhenReady() {
            IS_FULLY_LOADED = false;
            // Dynamically load scripts waiting for the dialogue runner to be initialized
            while(Dialogue.dialogue.program == null) {
                yield return null;
            }

            // Load all scripted events and quests then
            List<string> ScriptedEvents = new List<string>();            
            List<string> StoryQuest = new List<string>();
            List<string> DynamicDialogues = new List<string>();

            foreach(var nodeKey in Dialogue.dialogue.program.nodes.Keys)
            {
                //First check if its enabled, because it was failing the compiler
                if (!Dialogue.dialogue.program.nodes[nodeKey].isEnabled)
                {
                    continue;
                }

                if (Dialogue.dialogue.program.nodes[nodeKey].tags.Contains("ScriptedEvent") || Dialogue.dialogue.program.nodes[nodeKey].tags.Contains("Cutscene")
                    || Dialogue.dialogue.program.nodes[nodeKey].tags.Contains("Secrets"))
                {
                    ScriptedEvents.Add(Dialogue.dialogue.program.nodes[nodeKey].name);
                }
                else if (Dialogue.dialogue.program.nodes[nodeKey].tags.Contains("Quest"))
                {
                    StoryQuest.Add(Dialogue.dialogue.program.nodes[nodeKey].name);
                }
                else if(Dialogue.dialogue.program.nodes[nodeKey].tags.Contains("DynamicDialogue"))
                {
                    DynamicDialogues.Add(Dialogue.dialogue.program.nodes[nodeKey].name);
                }
            }
            
            // Create the storyquests
            for (int i = 0; i < StoryQuest.Count; i++)
            {
                VariableStorage.ResetToDefaults();
                var result = Dialogue.dialogue.Run(Dialogue.dialogue.program.AllNodes[StoryQuest[i]].name);

                Quest quest = null;
                if (Dialogue.dialogue.program.AllNodes[StoryQuest[i]].tags.Contains("Bounty"))
                {
                    quest = new BountyQuest();
                }
                else
                {
                    quest = new Quest();
                }

                quest.NodeName = StoryQuest[i];
                foreach (var r in result)
                {
                }

                QuestRewards questRewards = new QuestRewards();
                questRewards.xpReward = (int)VariableStorage.GetValue("$XpReward").AsNumber;

                quest.Name = VariableStorage.GetValue("$QuestName").AsString;
                quest.Description = VariableStorage.GetValue("$QuestDescription").AsString;
                quest.ShortDescription = VariableStorage.GetValue("$ShortDescription").AsString;
                quest.Tileset = TilesetDetails.GetTilesetFromString(VariableStorage.GetValue("$Tileset").AsString);
                quest.SetQuestItem(VariableStorage.GetValue("$QuestItem").AsString);
                quest.EnemyCategoryGroup = VariableStorage.GetValue("$EnemyCategoryGroup").AsString;
                quest.MetaData = VariableStorage.GetValue("$MetaData").AsString;

                quest.SetTurnInSpot(VariableStorage.GetValue("$TurnInSpot").AsString);
                quest.SetExpiration((int)VariableStorage.GetValue("$Expiration").AsNumber);
                quest.MinDaysBeforeRepeat = (int)VariableStorage.GetValue("$MinDaysBeforeRepeat").AsNumber;
                quest.SetRewards(questRewards);

                //Using this property as a switch to break into bounty marker.
                if (quest is BountyQuest)
                {
                    BountyQuest bQuest = quest as BountyQuest;
                    bQuest.SetDespawnTime((int)VariableStorage.GetValue("$DespawnTimer").AsNumber);
                    bQuest.SetKillTags(VariableStorage.GetValue("$BountyKillTags").AsString);
                    QuestEngine.Instance.AddBounty(bQuest);
                }
                else
                {
                    //Set some puppy variables first, because the HasEncounter method uses it
                    quest.SetWhereToFindDungeon(VariableStorage.GetValue("$DungeonLocation").AsString);

                    //Set if we start The dungeon right away
                    quest.StartDungeonAutomatically = VariableStorage.GetValue("$StartDungeonImmediately").AsBool;

                    quest.SetDungeonStartScenario(VariableStorage.GetValue("$DungeonStart").AsString);
                    quest.SetQuestGoal(VariableStorage.GetValue("$QuestGoal").AsString);
                    quest.TurnInEventNode = VariableStorage.GetValue("$QuestTurnInEventNode").AsString;
                    //Set custom description for dungeon
                    quest.DungeonLocationNameDescriptor = VariableStorage.GetValue("$DungeonLocName").AsString;
                    quest.BossEncounter = VariableStorage.GetValue("$BossEncounter").AsString;
                    quest.BossEvent = VariableStorage.GetValue("$BossScriptedEvent").AsString;

                    //Pass some information so we can search for the corrrect kingdoms and towns to add repeatable quests to for the HubTowns
                    quest.SetRequirements(VariableStorage.GetValue("$Requirements").AsString);
                    quest.SetPartyRequirements(VariableStorage.GetValue("$PartyRequirements").AsString);
                    quest.SetQuestGiverLocation(VariableStorage.GetValue("$QuestGiverLocation").AsString);

                    quest.QuestIntro = VariableStorage.GetValue("$QuestIntro").AsString;
                    quest.IntroEvent = VariableStorage.GetValue("$IntroEvent").AsString;
                    quest.ExpirationEvent = VariableStorage.GetValue("$ExpirationEvent").AsString;

                    //Visual Elements for Dungeon Markers
                    quest.DungeonMarkerCustomArt = VariableStorage.GetValue("$DungeonMarkerCustomArt").AsString;

                    string dungeonMarkerTypeStr = VariableStorage.GetValue("$DungeonMarkerType").AsString;

                    //Allow override settin the ilk of the marker
                    if (dungeonMarkerTypeStr != string.Empty)
                    {
                        quest.DungeonLocationArtType = Utility.GetEnumFromString<MissionLocationEnum>(dungeonMarkerTypeStr);
                    }
                    else //If its not overridden, base it on the tileset
                    {
                        quest.DungeonLocationArtType = TileEngineHelper.GetLocationArtTypeFromTileset(quest.Tileset);
                    }

                    //Add some special camping events just for this quest
                    //CampingEvents.somethingname //You must use this path, because it's hardcoded into yarn. Check all three places for the path
                    string campingEvents = VariableStorage.GetValue("$CampingEvents").AsString;
                    if (campingEvents != null)
                    {
                        quest.CampingEvents = new List<string>(campingEvents.Trim().Split(','));
                    }

                    //Set the name of the questGiver to be used in  dialogue later
                    string questGiverDetails = VariableStorage.GetValue("$QuestGiverDetails").AsString;
                    if (questGiverDetails.Length > 0)
                    {
                        string[] genderAndName = questGiverDetails.Split(' ');
                        quest.questGiverIsMale = genderAndName[0] != "female";
                        if(genderAndName.Length > 1)
                        {
                            quest.questGiverFirstName = genderAndName[1];
                        }
                        if (genderAndName.Length > 2)
                        {
                            quest.questGiverLastName = genderAndName[2];
                        }
                    }                 

                    //Add some special scripted events or optional events
                    // DungeonEvents.SomethingElse
                    string dungeonEvents = VariableStorage.GetValue("$DungeonEvents").AsString;
                    if (dungeonEvents != null)
                    {
                        quest.DungeonEvents = new List<string>(dungeonEvents.Trim().Split(','));
                    }

                    //Add a shrine at the end of the quest
                    quest.Shrine = VariableStorage.GetValue("$Shrine").AsString;

                    //Set up our repeatable tree structure
                    //repeatableDetails=King,Valkyrians,Seraphim|Kingdom,Neighbors
                    string repeatable = VariableStorage.GetValue("$RepeatableDetails").AsString;
                    if (repeatable != string.Empty)
                    {
                        string[] repeatSplit = repeatable.Split(',');
                        string[] requires = repeatSplit[0].Split('|');
                        string driveType = repeatSplit[1];
                        //Passing have kingdom identification to realm sim manager to split on load
                        quest.RepeatableDetails = new RepeatableQuestDetails(requires, driveType);
                    }

                    QuestEngine.Instance.AddQuest(quest);
                }                
            }

            // Shuffle the repeatable quests, for hub towns
            QuestEngine.Instance.ShuffleRepeatableQuests();

            

            // Create the scripted events
            for (int i = 0; i < ScriptedEvents.Count; i++)
            {
                VariableStorage.ResetToDefaults();
                var node = Dialogue.dialogue.program.AllNodes[ScriptedEvents[i]];
                var result = Dialogue.dialogue.Run(node.name);
                foreach (var r in result)
                {
                    
                }

                //Get necessary info from variable storage
                //Format eventVars+="$EventTrigger"+ "="+dungeonTrigger + "$Priority"+ priority+ "$WhenToPlay"+ whenToPlay;
                string name = ScriptedEvents[i];
                string setTrigger = VariableStorage.GetValue("$EventTrigger").AsString;
                int priority = (int)VariableStorage.GetValue("$Priority").AsNumber;
                int daysUntilRepeat = (int)VariableStorage.GetValue("$DaysUntilRepeat").AsNumber;
                string tags = VariableStorage.GetValue("$TriggerTags").AsString;
                string eventTitle = VariableStorage.GetValue("$EventTitle").AsString;
                string checkForActiveQuest = VariableStorage.GetValue("$CheckForActiveQuest").AsString;
                string eventTriggerMetaData = VariableStorage.GetValue("$EventTriggerMetaData").AsString;
                bool reactionsEnabled = VariableStorage.GetValue("$ReactionsEnabled").AsBool;
                string prevNodeName = VariableStorage.GetValue("$PrevNode").AsString;
                string disqualifyingNodes = VariableStorage.GetValue("$DisqualifyingNodes").AsString;
                string lastDungeonRequiredActions = VariableStorage.GetValue("$LastDungeonRequiredActions").AsString;
                string requirements = VariableStorage.GetValue("$Requirements").AsString;
                int randomTriggerVal = (int)VariableStorage.GetValue("$RandomChanceToTrigger").AsNumber;
                bool isEnabled = VariableStorage.GetValue("$IsEnabled").AsBool;
                string associatedQuest = VariableStorage.GetValue("$QuestName").AsString;

                if (name.Contains("BountyDungeon"))
                {
                    RealmSimManager.Instance.BountiesManager.AddBountyEvent(name);
                }

                //Add any camping events to that list
                if (name.Contains("CampingEvents."))
                {
                    RestingManager.Instance.AddCampingEvent(name, tags);
                }

                bool isCutscene = false;
                if (Dialogue.dialogue.program.AllNodes[ScriptedEvents[i]].tags.Contains("Cutscene"))
                {
                    isCutscene = true;
                }
                ScriptedEventObject evt = new ScriptedEventObject(name, setTrigger, priority, daysUntilRepeat, 
                    tags, eventTitle, isCutscene, checkForActiveQuest, eventTriggerMetaData, 
                    reactionsEnabled, prevNodeName, lastDungeonRequiredActions, randomTriggerVal, disqualifyingNodes, 
                    requirements, isEnabled, associatedQuest);
                ScriptedDialogueSceneManager.Instance.AddEvent(evt);
            }

            while (!TioInputManager.Instance.IsFullyLoaded)
            {
                yield return null;
            }
            IS_FULLY_LOADED = true;

            //Pre-populate repeatable quests in the hub towns First Time - Might need to revisit this!
            RealmSimManager.Instance.RepopulateRepeatableQuestInHubs();
        }

        /// <summary>
        /// Runs a line of dialogue by showing its text in the current dialogue container.
        /// </summary>
        /// <param name="line">Line.</param>
        public override IEnumerator RunLine(Line line)
        {
            // mangle away the standard yarn comments
            int commentIndex = line.text.IndexOf("//");
            if (commentIndex != -1)
            {
                line.text = line.text.Substring(0, commentIndex);
#if UNITY_EDITOR
                Debug.LogWarning("Yarn Comments in Yarn Text: " + line.text + "\n Remove the single slashes from the comment please! i.e. //Example //UsThen(0)");
#endif
            }

            switch (currentYarnNodeType)
            {
                case YarnNodeType.EVENT:

                    var panel = dialogueContainer.GetComponent<ScriptedSceneUiPanel>();

                    //Dont continue on until the animation is finished.
                    while (panel.IsAnimating())
                    {
                        yield return null;
                    }

                    panel.SetText(line.text);

                    break;
                case YarnNodeType.DYNAMIC_DIALOGUE:

                    //Scan these tags for an auto-advance time
                    float autoAdvanceTime = VariableStorage.GetValue("$DialogueAutoAdvance").AsNumber;

                    //Play the dynamic dialogue blip generic sound
                    FModSounds.Instance.PlayOneShot(FModEvents.OnDynamicDialogue);

                    dialogueContainer.GetComponent<DynamicDialogueUiPanel>().SetText(line.text, autoAdvanceTime);

                    while (!dialogueContainer.GetComponent<DynamicDialogueUiPanel>().CanProceed)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                    break;
                case YarnNodeType.QUEST:
                    //Shouldn't happen in the quest scripts
                    Debug.LogWarning("Trying to display quest type from Yarn which shouldn't happen from here.");
                    break;
                case YarnNodeType.NONE:
                    Debug.LogWarning("Trying to display some text but not sure what type of Yarn Node we're on");
                    break;
            }

            yield return null;
        }

        /// <summary>
        /// Show a list of options, and wait for the player to make a selection.
        /// </summary>
        public override IEnumerator RunOptions(Options optionsCollection, OptionChooser optionChooser)
        {
            //If we are coming out of animation, or fresh in animation, dont do anything
            var panel = dialogueContainer.GetComponent<ScriptedSceneUiPanel>();

            //Dont continue on until the animation is finished.
            while (panel.IsAnimating())
            {
                yield return null;
            }

            dialogueContainer.GetComponent<ScriptedSceneUiPanel>().SetChoices(optionsCollection);
            SetSelectedOption = optionChooser;
            while (SetSelectedOption != null)
            {
                yield return null;
            }

            foreach (Button button in optionButtons)
            {
                button.gameObject.SetActive(false);
            }
            yield break;
        }

        /// <summary>
        /// Called by buttons to make a selection.
        /// </summary>
        public void SetOption(int selectedOption)
        {
            dialogueContainer.GetComponent<ScriptedSceneUiPanel>().OnOptionSelected(selectedOption);
            StartCoroutine(FadeOutPanelAndSelectButton(selectedOption));
            
        }

        IEnumerator FadeOutPanelAndSelectButton(int index) {
            // tell the dialogue UI the option has been selected
            SetSelectedOption(index);
            // reset options selector, indicating the option has been handled
            SetSelectedOption = null;
            yield return null;
        }

        // Custom logic for running a command.
        public override IEnumerator RunCommand(Command command)
        {
            Debug.Log("Command: " + command.text);
            yield break;
        }


        public override IEnumerator DialogueStarted()
        {
            Debug.Log("Dialogue starting!");
            // Enable the dialogue controls.
            if (dialogueContainer != null)
            {
                dialogueContainer.SetActive(true);
            }
            yield break;
        }

        /// <summary>
        /// Yeild the completion of the dialogue until our animation is off the screen
        /// The destoy command is in a coroutine itself.
        /// Also wait until the end of a pause command before continuing
        /// </summary>
        /// <returns></returns>
        public override IEnumerator DialogueComplete()
        {
            while (WaitOnCharacterAnimToFinish || WaitOnPauseToFinish || WaitOnCameraFocusToFinish)
            {
                yield return null;
            }

            // Hide the dialogue interface.
            if (dialogueContainer != null)
            {
                Destroy(dialogueContainer);
                dialogueContainer = null;
            }

            // Signal that the conversation has ended by setting our current string
            currentYarnNodeType = YarnNodeType.NONE;
            yield break;
        }

        /// <summary>
        /// Call this method to entirely start a scripted event, first set variables
        /// on the scriptable object to your requirements
        /// </summary>
        /// <param name="obj"></param>
        public void PlayScriptedEvent(ScriptedEventObject obj)
        {
            currentYarnNodeType = YarnNodeType.EVENT;
            GameObject obj2 = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/ScriptedEvents/ScriptedEventUi.prefab"),
                                   GameObject.FindGameObjectWithTag("Canvas").transform);

            obj2.GetComponent<ScriptedSceneUiPanel>().AssociatedQuest =
                GuildManager.Instance.GetActiveOrFinishedQuestByNodeName(obj.AssociatedQuestName);

            //Set the header the the scriptable objects eventTitle
            obj2.GetComponent<ScriptedSceneUiPanel>().SetHeader(obj.EventTitle);

            obj2.GetComponent<ScriptedSceneUiPanel>().ShowReactions = obj.ReactionsEnabled;

            //destroy and null out any other event that migh be stuck if the coroutine didnt work
            if (dialogueContainer != null)
            {
                Destroy(dialogueContainer);
                dialogueContainer = null;
            }

            ConversationManager.Instance.EndDialogue();

            dialogueContainer = obj2;
            Dialogue.StartDialogue(obj.EventNameId);
            obj.IncrementUsage();
        }

        /// <summary>
        /// Returns the scripted event container or null if not present
        /// </summary>
        /// <returns></returns>
        public ScriptedSceneUiPanel GetCurrentScriptedSceneUiPanel()
        {
            if (dialogueContainer != null)
            {
                return dialogueContainer.GetComponent<ScriptedSceneUiPanel>();
            }
            return null;
        }

        public void ContinueDialogue()
        {
        }

        //Our code below is to facilitate managing text in a more central way
        public static string TempName = string.Empty;
    }
}
