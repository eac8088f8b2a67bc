/*
 * Runs on-screen dynamic dialogue. StartDynamicDialogue stores the prepared dialogue and an
 * optional speaker, then a coroutine spawns the dialogue UI under the Canvas and feeds it each
 * non-empty line, waiting for the panel to allow moving on before the next. EndDialogue raises the
 * finished event and destroys the UI, and starting a new dialogue while one is active ends the old
 * one first. The class also spawns timed in-scene messages and the quest-giver prefab under the
 * object tagged Dialogue, builds up the odds of a random dialogue, and works out which party
 * member speaks a line.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// This is used to track what's going on in dialogue.
/// </summary>
public class ConversationManager : MonoBehaviour
{
    private static ConversationManager _instance;

    /// <summary>
    /// Reports only whether an instance is already cached; unlike Instance, it never searches for
    /// or creates one.
    /// </summary>
    public static bool isActive { get { return (_instance != null); } }
    private CutSceneDialogueObject mCutSceneDialogueObj;

    public DynamicDialogueObjectPrepared CurrentDialogueObject;
    public bool DialogueActive;
    public GameObject dialogueContainer;
    public DynamicDialogueUiPanel currentDialoguePanel;
    private float mExtraFudgeChance = 0.0f;

    public static ConversationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(ConversationManager)) as ConversationManager;

                // When no manager exists in the scene, the Global prefab is spawned to supply one.
                // This is skipped while shutting down, so teardown does not recreate it.
                if (_instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                {
                    GameObject obj = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
                    _instance = obj.GetComponent<ConversationManager>();
                }
            }
            return _instance;
        }
    }

    public void Awake()
    {
        // Initializes DynamicDialogueManager as soon as this manager wakes, and starts with no
        // dialogue active.
        DynamicDialogueManager.Instance.Initialize();
        DialogueActive = false;
    }

    public void CheckForRandomDialogue(float tileFudge)
    {
        // Random.Range with ints gives 0 to 69, so reaching 100 needs at least 31 from the stored
        // bonus plus tileFudge. A miss adds 0 to 2.4 to the bonus (an int from 0 to 24 times 0.1),
        // and a hit resets it. For example, a roll of 60 with a bonus of 15 and a tileFudge of 25
        // gives exactly 100 and starts a dialogue.
        float val = UnityEngine.Random.Range(0, 70) + mExtraFudgeChance + tileFudge;
        if (val >= 100.0f)
        {
            StartRandomDialogue();
            mExtraFudgeChance = 0.0f;
        }
        else
        {
            mExtraFudgeChance += UnityEngine.Random.Range(0, 25) * 0.1f;
        }
    }

    private void Init()
    {
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
        {
        }
    }

    private void StartRandomDialogue()
    {
    }


    public MessageDisplayedInScene ShowMessage(string msg)
    {
        // Messages shown without a duration stay for 3 seconds.
        return ShowMessage(msg, 3);
    }

    public MessageDisplayedInScene ShowMessage(string msg, float time)
    {
        GameObject dialogue = GameObject.FindGameObjectWithTag("Dialogue");
        GameObject obj = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/InDungeonMessage.prefab"), Vector3.zero, Quaternion.identity);
        // Parenting with worldPositionStays false keeps the prefab's own layout values under the
        // Dialogue-tagged object.
        obj.GetComponent<RectTransform>().SetParent(dialogue.transform, false);
        obj.GetComponent<MessageDisplayedInScene>().ShowMessage(msg, time);
        return obj.GetComponent<MessageDisplayedInScene>();
    }

    /// <summary>
    /// Starts a dialogue and displays it on screen.
    /// </summary>
    /// <param name="dialogue">The dynamic dialogue object prepared.</param>
    /// <param name="bc">The optional argument for the characetr talkng, if null does a default.</param>
    public void StartDynamicDialogue(DynamicDialogueObjectPrepared dialogue, BaseUnitStageObject bc)
    {
        // Both fields are set before the coroutine starts, because ContinueDialogue reads them for
        // every line.
        characterTalking = bc;
        CurrentDialogueObject = dialogue;
        StartDialogueByID(dialogue.ID);
    }

    public void StartDynamicDialogue(DynamicDialogueObjectPrepared dialogue)
    {
        StartDynamicDialogue(dialogue, null);
    }

    private BaseUnitStageObject characterTalking = null;
    public BaseUnitStageObject GetCurrentCharacterTalking(string text)
    {
        int playerWhoSpeaks = -1;
        // The speaker index is the text before the first colon, so "1:Hello" gives 1. Text with no
        // numeric prefix gives 0, since int.TryParse writes 0 when it fails.
        string[] sp = text.Split(':');
        string id = sp[0];
        int.TryParse(id, out playerWhoSpeaks);

        // we're talking, find out the character talking
        if (CurrentDialogueObject != null)
        {
            // we'll just set it to the first alive party member
            if (CurrentDialogueObject.RequiredPartyMembers.Count == 0)
            {
                if (playerWhoSpeaks == -1)
                {
                    return PartyManager.Instance.GetCurrentAliveParty()[0].StageObject;
                }
                else
                {
                    return PartyManager.Instance.GetCurrentAliveParty()[playerWhoSpeaks].StageObject;
                }
            }
            else
            {
                // When the dialogue requires specific members, the index selects among those
                // members, and each member's playerId is resolved through PartyManager.
                if (playerWhoSpeaks == -1)
                {
                    return PartyManager.Instance.GetPlayerById(CurrentDialogueObject.RequiredPartyMembers[0].playerId).StageObject;
                }
                else { 
                    return PartyManager.Instance.GetPlayerById(CurrentDialogueObject.RequiredPartyMembers[playerWhoSpeaks].playerId).StageObject;
                }
            }
        }
        else if (StateManager.Instance.CurrentGameState == GameState.Cinematic)
        {
        }

        return PartyManager.Instance.GetCurrentAliveParty()[0].StageObject;
    }

    public void StartDialogueByID(ShortGuid id)
    {
        StartCoroutine(ContinueDialogue(id));
    }

    public System.Collections.IEnumerator ContinueDialogue(ShortGuid id)
    {
        if (DialogueActive)
        {
            // we're already in a convo, tell it to quit, and then start this one
            EndDialogue();
            // Waits a frame so the old container, whose Destroy only takes effect at frame end, is
            // gone before a new one is created.
            yield return null;
        }

        DialogueActive = true;
        Init();

        GameObject obj = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/DynamicDialogue/DialogueUi.prefab"), Vector3.zero, Quaternion.identity);
        obj.GetComponent<RectTransform>().SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
        dialogueContainer = obj;
        currentDialoguePanel = dialogueContainer.GetComponent<DynamicDialogueUiPanel>();

        int index = 0;
        // The loop also stops early if CurrentDialogueObject is cleared or the panel is destroyed
        // elsewhere, for example by EndDialogue.
        while (CurrentDialogueObject != null && currentDialoguePanel != null && index < CurrentDialogueObject.DialogueText.Count)
        {
            // A non-empty tooltip is created again on every pass of the loop, including passes for
            // lines skipped because they are empty.
            if (CurrentDialogueObject.Tooltip != string.Empty)
            {
                TutorialTooltip.CreateTutorialTooltip(CurrentDialogueObject.Tooltip);
            }


            if (CurrentDialogueObject.DialogueText[index] != string.Empty)
            {
                if (characterTalking == null)
                {
                    currentDialoguePanel.SetText(CurrentDialogueObject.DialogueText[index],
                                                (float)CurrentDialogueObject.AutoAdvanceTimer);
                }
                else
                {
                    currentDialoguePanel.SetText(CurrentDialogueObject.DialogueText[index],
                                                (float)CurrentDialogueObject.AutoAdvanceTimer,
                                                characterTalking);
                }

                // Polls every 0.1 seconds until the panel says the line can advance; empty lines
                // skip this wait.
                while (currentDialoguePanel != null && currentDialoguePanel.CanProceed == false)
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }

            index++;
        }

        // Ends the dialogue here only if the panel still exists, so a dialogue already torn down
        // elsewhere is left alone.
        if (currentDialoguePanel != null)
        {
            EndDialogue();
        }
    }

    public void EndDialogue()
    {
        // The finished event fires only when the dialogue goes from active to inactive, so
        // repeated calls raise it once.
        if (DialogueActive) {
            EventManager.Instance.TriggerDialogueFinished();
        }

        DialogueActive = false;
        if (dialogueContainer != null)
        {
            Destroy(dialogueContainer);
            dialogueContainer = null;
            currentDialoguePanel = null;
        }
    }

    /// <summary>
    /// Starts the quest dialogue.
    /// </summary>
    /// <param name="quest">The quest.</param>
    public void StartQuestDialogue(Quest quest)
    {
        GameObject obj = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/QuestGiverDialogue.prefab"), Vector3.zero, Quaternion.identity);
        GameObject dialogue = GameObject.FindGameObjectWithTag("Dialogue");
        obj.GetComponent<RectTransform>().SetParent(dialogue.transform, false);
    }
}

public class CutSceneDialogueObject : PlayerDialogueObject
{

}
