/*
 * Shows a text bubble above the party leader's speech point and removes itself after a set time.
 * ShowMessage fills and sizes the panel through OnTextPhase, which resets timing to manual, and
 * then applies the caller's duration. FixedUpdate keeps the bubble over the leader every physics
 * step and forces it visible. Once the time passes, it destroys the whole object through Shutdown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MessageDisplayedInScene : MonoBehaviour
{
    public static Rect mMsgRect = new Rect(180, -20, 310, 160);
    
    protected TextMeshProUGUI mText;
    protected List<Text> mChoices = new List<Text>();
    protected bool mAdvanceAutomatically = true; // If true, this Presenter will automatically indicate it's done after a certain amount of time. If false, user input is required.
    protected float mTimeCounter;
    protected float mAutoAdvanceTime = 3f; // Time at which we will indicate we're done 

    private Transform mPanel;
    private RectTransform mPanelRect;

    protected virtual void Awake()
    {
        if (transform.Find("Panel") != null)
        {
            mPanel = transform.Find("Panel");
            mText = mPanel.Find("AllText").GetComponent<TextMeshProUGUI>();
            mPanelRect = mPanel.GetComponent<RectTransform>();
        }
    }

    private void OnStarted()
    {

    }

    public void ShowMessage(string msg, float time)
    {
        OnTextPhase(msg);
        // OnTextPhase has just turned auto-advance off and reset the time to 3 s. A time of -1
        // therefore leaves the message up until Shutdown is called elsewhere; any other value
        // becomes its lifetime in seconds.
        if (time != -1)
        {
            mAutoAdvanceTime = time;
            mAdvanceAutomatically = true;
        }
    }

    protected virtual void OnTextPhase(string data)
    {
        Debug.Log("OnTextPhase Text = " + data);
        FModSounds.Instance.PlayOneShot(FModEvents.OnDynamicDialogue);

        mTimeCounter = 0.0f;
        string s = Utility.ReplaceTagsInStringForDialogue(data);
        PutDialogueBubbleInPosition();
        mAdvanceAutomatically = false;
        mAutoAdvanceTime = 3.0f;

        mText.SetText(s);

        // Body height with 43 units of padding and a floor of 80: a preferredHeight of 50 gives
        // 93.
        float height = Mathf.Max(mText.preferredHeight + 43.0f, 80);

        // Destroy any choices
        foreach (var mChoice in mChoices)
        {
            // Choice objects are shut down before they are destroyed.
            mChoice.GetComponent<DialogueTextChoice>().Shutdown();
            Destroy(mChoice.gameObject);
        }

        mChoices.Clear();
        mChoices = new List<Text>();        
        Transform choices = mPanel.Find("Choices");
        choices.GetComponent<RectTransform>().sizeDelta = new Vector2(mPanelRect.sizeDelta.x, height + 20 * mChoices.Count);
        
        for (int i = 0; i < mChoices.Count; ++i)
        {
            mChoices[i].rectTransform.localPosition = new Vector3( 20, -(choices.GetComponent<RectTransform>().sizeDelta.y) + (mChoices.Count*20) + 25 - 20*i, 0);
        }
        
        mPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(mPanelRect.sizeDelta.x, height + mChoices.Count * 20);
    }

    protected virtual void AddDialogueChoice(string gameObjectName, string text, int choiceIndex, Transform parent)
    {
        var textChoice = Instantiate(
                         Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/DialogueTextChoice.prefab"), Vector3.zero,
                         Quaternion.identity);
        textChoice.name = gameObjectName;
        textChoice.transform.SetParent(parent, false);
        
        Text textChoiceUi = textChoice.GetComponent<Text>();
        textChoiceUi.text = text;
        mChoices.Add(textChoiceUi);
    }

    protected virtual void OnEnded()
    {
        Shutdown();
    }

    protected virtual void PutDialogueBubbleInPosition()
    {
        // Maps the leader's bubble point into UI space through the camera, then raises the bubble
        // by its own panel height.
        transform.position = Utility.GetScreenPositionForUI(PartyManager.Instance.GetLeader().StageObject.GetPositionOfSpeechBubble(), GetComponent<RectTransform>(), CameraAnimManager.GetCamera())        +
                             new Vector3(0, mPanelRect.sizeDelta.y);
    }

    protected virtual void FixedUpdate()
    {
        if (!mPanel.gameObject.activeInHierarchy)
        {
            mPanel.gameObject.SetActive(true);
        }

        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the timer advances once
        // per physics step.
        mTimeCounter += Time.deltaTime;
       
        PutDialogueBubbleInPosition();
        
        GetComponent<CanvasGroup>().alpha = 1;

        if (mAdvanceAutomatically && mTimeCounter > mAutoAdvanceTime)
        {
            // Destroys the whole object, so each instance shows its message only once.
            Shutdown();
            mTimeCounter = 0.0f;
        }
    }

    public virtual void Shutdown()
    {
        // Destroys this GameObject and, with it, its child panel and choices.
        Destroy(gameObject);
    }
}
