/*
 * Shows a speech bubble beside the stage unit that is talking, sized to its text and to any choice
 * lines under it. A caller sets choices first and then text. SetText resolves the speaker, strips
 * the speaker prefix, resizes the panel and makes it visible. Update then keeps the bubble on its
 * speaker every frame. CanProceed is how callers learn a line is done: it goes false when text is
 * set and true once the reading time passes or the speaker is gone. ForceCharacterTalking pins the
 * bubble to a fixed transform instead of a speaker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Yarn;

public class DynamicDialogueUiPanel : MonoBehaviour
{
    public static Rect mMsgRectWithPortrait = new Rect(180, -20, 310, 160);
    public static Rect mMsgRectWithoutPortrait = new Rect(20, -20, 470, 160);
    
    public string CurNode { get; set; }
    /// <summary>
    /// Speaker the bubble follows; it is not used for placement while LocationOverrideTransform is
    /// set.
    /// </summary>
    protected BaseUnitStageObject mCharacterTalking;
    
    [SerializeField] private Sprite AlternatePanelBG;
    protected Image mCharacterPortrait;
    protected TextMeshProUGUI mText;
    private RectTransform Rect;
    protected List<Text> mChoices = new List<Text>();
    protected bool mAdvanceAutomatically = true; // If true, this Presenter will automatically indicate it's done after a certain amount of time. If false, user input is required.
    protected bool mShowingPortrait;
    protected float mTimeCounter;
    protected float mAutoAdvanceTime = 3f; // Time at which we will indicate we're done 
    private RectTransform mPanelRect;
    /// <summary>
    /// Points to the same TextMeshPro component as mText once Awake finds the panel, so text set
    /// through either is the same text.
    /// </summary>
    [NonSerialized] public TextMeshProUGUI SceneText;
    public RectTransform ChoicesPanel;
    /// <summary>
    /// When non-null, the bubble is placed relative to this transform, and both the speaker lookup
    /// and the missing-speaker check are skipped.
    /// </summary>
    [NonSerialized] public Transform LocationOverrideTransform = null;
    /// <summary>
    /// Stats panel of the talking character, used as a fallback anchor when the bubble would leave
    /// the screen.
    /// </summary>
    private PlayerStatsUI CharacterUi;
   
    public bool CanProceed { get; private set; }
    private bool PlaySound = true;
    /// <summary>
    /// Added to the panel height on every resize; UseAlternativeBg changes it to -28 for the
    /// alternate background.
    /// </summary>
    private float SizeOffset = -15;

    protected virtual void Awake()
    {
        Rect = GetComponent<RectTransform>();
        
        if (transform.Find("Portrait") != null)
        {
            mCharacterPortrait = transform.Find("Portrait").GetComponent<Image>();
            mCharacterPortrait.gameObject.SetActive(false);
        }

        if (transform.Find("Panel") != null)
        {
            mPanelRect = transform.Find("Panel").GetComponent<RectTransform>();
            SceneText = mText = mPanelRect.Find("AllText").GetComponent<TextMeshProUGUI>();
        }

        // Starts invisible; SetText or Update raise alpha to 1.
        GetComponent<CanvasGroup>().alpha = 0;
    }

    public void DisableSound()
    {
        PlaySound = false;
    }

    public void RunCommand(string command, string metadata)
    {
        Debug.Log("RunCommand - " + command + " | Sent To DynamicDialogueUiPanel");
        if (DialogueEventMessages.Instance.EventNames.ContainsKey(command))
        {
            DialogueEventEnum metaDataCommand = DialogueEventMessages.Instance.EventNames[command];
            switch (metaDataCommand)
            {
            }
        }
    }

    public void ForceCharacterTalking(Transform t)
    {
        LocationOverrideTransform = t;
        UseAlternativeBg();
    }

    public void UseAlternativeBg()
    {
        mPanelRect.GetComponent<Image>().overrideSprite = AlternatePanelBG;
        // Shrinks the panel at once by the new offset; later SetText calls apply the same offset
        // again when they resize.
        SizeOffset = -28;
        mPanelRect.sizeDelta = new Vector2(mPanelRect.sizeDelta.x, mPanelRect.sizeDelta.y + SizeOffset);
    }

    public void SetText(string text, float autoAdvanceTime)
    {
        if (LocationOverrideTransform == null)
        {
            // The speaker is resolved from the line text only when no override is set; otherwise
            // the last stored speaker is reused.
            mCharacterTalking = ConversationManager.Instance.GetCurrentCharacterTalking(text);
        }
        SetText(text, autoAdvanceTime, mCharacterTalking);
    }

    public void SetText(string text, float autoAdvanceTime, BaseUnitStageObject bc)
    {
        Debug.Log("OnTextPhase Text = " + text);

        if(PlaySound)
            FModSounds.Instance.PlayOneShot(FModEvents.OnDynamicDialogue);

        // Cleared here and raised again by Update after the reading time, which is how callers
        // wait for this line.
        CanProceed = false;
        if (LocationOverrideTransform == null)
        {
            mCharacterTalking = bc;
            if (bc.CharacterClass != null)
            {
                var teamPanelUi =
                    GameObject.Find("Canvas/CombatUIOther/PlayerTeamStats").GetComponent<PlayerTeamStatsUI>();
                CharacterUi = teamPanelUi.GetPlayerStatsUI(mCharacterTalking.CharacterClass);
            }
    
        }
        // Drops everything up to the first colon as the speaker prefix: "Guard: Halt" becomes "
        // Halt", with the leading space kept.
        int index = text.IndexOf(":");
        if(index != -1)
            text = text.Substring(index+1);

        mTimeCounter = 0.0f;
        
        string s = Utility.ReplaceTagsInStringForDialogue(text);

        SceneText.SetText(s);
        // Forces layout now so lineCount and preferredHeight describe the new text; reading time
        // is 1.8 s per line, so 3 lines give 5.4 s.
        SceneText.ForceMeshUpdate();
        mAutoAdvanceTime = SceneText.textInfo.lineCount * 1.8f;
      
        // Body height with 43 units of padding and a floor of 60: a preferredHeight of 20 gives
        // 63, and 10 gives 60.
        float height = Mathf.Max(mText.preferredHeight + 43.0f, 60);

        // Tall text widens the panel by 100 and is measured again at the new width; the change is
        // relative to the current size.
        if (mText.preferredHeight > 65)
        { 
            mPanelRect.sizeDelta = new Vector2(mPanelRect.sizeDelta.x + 100, mPanelRect.sizeDelta.y + SizeOffset);
            mPanelRect.ForceUpdateRectTransforms();
            height = Mathf.Max(mText.preferredHeight + 43.0f, 60);
        }
        else if (mText.preferredHeight <= 31)
        {
            // Text at most 31 high sets the width to the text's preferred width plus 30.
            mPanelRect.sizeDelta = new Vector2(mText.preferredWidth + 30, mPanelRect.sizeDelta.y + SizeOffset);
        }

        // Final height adds 20 per choice, so SetChoices must run before SetText: height 63, two
        // choices and offset -15 give 88.
        mPanelRect.sizeDelta = new Vector2(mPanelRect.sizeDelta.x, height + mChoices.Count * 20 + SizeOffset);

        PutDialogueBubbleInPosition();
        GetComponent<CanvasGroup>().alpha = 1;
    }

    protected virtual void PutDialogueBubbleInPosition()
    {
        if (LocationOverrideTransform == null)
        {
            transform.position = Utility.GetScreenPositionFromWorldPosition(mCharacterTalking.GetPositionOfSpeechBubble());

            // Treats the position as the panel's lower-left corner. If any edge leaves the screen,
            // the bubble moves below the speaker's stats panel: 10 right, panel height plus 15
            // down, plus that panel's dialogue offset. Without a stats panel it stays where it is.
            if (transform.position.x < 0 || transform.position.x + mPanelRect.sizeDelta.x > Screen.width ||
                transform.position.y < 0 || transform.position.y + mPanelRect.sizeDelta.y > Screen.height)
            {
                if (CharacterUi != null)
                {
                    Rect.anchoredPosition = CharacterUi.Rect.anchoredPosition +
                                                    new Vector2(10, -mPanelRect.sizeDelta.y-15) +
                                                    CharacterUi.GetDialoguePosition();
                }
            }
        }
        else
        {
            // Fixed placement 135 right of the override and one panel height below it.
            transform.position = LocationOverrideTransform.transform.position +
                                 new Vector3(135, -mPanelRect.sizeDelta.y);
        }
    }

    protected virtual void Update()
    {
        mTimeCounter += Time.deltaTime;

        if (!mPanelRect.gameObject.activeInHierarchy)
        {
            mPanelRect.gameObject.SetActive(true);
        }

        // A missing speaker or stage object ends the line at once so the conversation can move on;
        // otherwise the bubble tracks the speaker every frame.
        if (LocationOverrideTransform == null &&  (mCharacterTalking == null || mCharacterTalking.GetStageObject() == null))
        {
            CanProceed = true;
        }
        else
        {
            PutDialogueBubbleInPosition();
            GetComponent<CanvasGroup>().alpha = 1;
        }
        
        // The panel is not hidden here; only CanProceed is raised and the timer restarts, so this
        // fires again every mAutoAdvanceTime seconds.
        if (mAdvanceAutomatically && mTimeCounter > mAutoAdvanceTime)
        {
            ApplyMods();
            CanProceed = true;
            mTimeCounter = 0.0f;
        }
    }

    public void SetChoices(Options optionsCollection)
    {
        // Old choice objects are shut down before they are destroyed.
        foreach (var mChoice in mChoices)
        {
            mChoice.GetComponent<ScriptedEventTextChoice>().Shutdown();
            Destroy(mChoice.gameObject);
        }

        mChoices.Clear();
        mChoices = new List<Text>();
        if (optionsCollection.options != null && optionsCollection.options.Count > 0)
        {
            for (int i = 0; i < optionsCollection.options.Count; ++i)
            {
                // Labels are numbered from 1: option 0 reads "1. " followed by its text.
                AddDialogueChoice("TextChoice" + i, (i + 1) + ". " + optionsCollection.options[i],
                    i, ChoicesPanel);
            }
        }
        else
        {
            // Empty or missing options still yield one Continue entry, so at least one choice
            // exists after this call.
            AddDialogueChoice("ContinueText", "Continue", 0, ChoicesPanel);
        }

        // Put the choices in place, and position based on how many choices there are
        for (int i = 0; i < mChoices.Count; ++i)
        {
            // Stacks upward from the bottom, 25 apart, first choice on top: with three choices y
            // is 50, 25 and 0.
            mChoices[i].rectTransform.anchoredPosition = new Vector3(0, (25 * (mChoices.Count-1 - i)), 0);
        }
    }

    protected void AddDialogueChoice(string gameObjectName, string text, int choiceIndex, Transform parent)
    {
        var textChoice = Instantiate(
                         Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/ScriptedEvents/ScriptedEventTextChoice.prefab"), Vector3.zero,
                         Quaternion.identity);
        textChoice.name = gameObjectName;
        // Passing false keeps the prefab's local layout under the new parent instead of its world
        // position.
        textChoice.transform.SetParent(parent, false);
        Text combatChoiceTextUi = textChoice.GetComponent<Text>();
        combatChoiceTextUi.text = text;
        mChoices.Add(combatChoiceTextUi);
    }

    private void ApplyMods()
    {
    }
}
