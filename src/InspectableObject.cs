/*
 * Lets the party leader inspect a scene object, either by pressing E inside its trigger or by
 * clicking it while in range; clicking from afar only shows a "get closer" message. Trigger entry
 * and exit track mIsInRange and show or hide InspectIcon, while pointer hover shows the icon only
 * when the leader is out of range. DoInspection plays the open animation and sound and, if one is
 * named, a scripted event. With PlayOnce set, IsAvailableToInspect turns false after the first
 * inspection, and these paths stop.
 */
using UnityEngine;
using UnityEngine.EventSystems;

internal class InspectableObject : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IEventSystemHandler
{
    public string ScriptedEventToPlayOnInspection = string.Empty;
    private MessageDisplayedInScene MessageUiObject;
    public GameObject InspectIcon;
    public Animator InspectingAnimator;
    private bool mInspectingActive;
    public bool PlayOnce;
    private bool mHasPlayedBefore;
    private bool mIsInRange;

    public void Awake()
    {
        this.InspectIcon.SetActive(false);
    }

    private void Update()
    {
        // mInspectingActive is set only by trigger entry, so E does nothing until the leader has
        // walked into range.
        if ((this.mInspectingActive && this.IsAvailableToInspect()) && UnityEngine.Input.GetKeyDown(KeyCode.E))
        {
            this.DoInspection();
        }
    }

    private void OnTriggerEnter2D(Collider2D obj)
    {
        // Only the CircleCollider2D found under the current leader's stage object counts; other
        // colliders tagged Player are ignored.
        if ((this.IsAvailableToInspect() && (StateManager.Instance.CurrentGameState == EnumGameState.RUNNING)) && ((obj.tag == "Player") && (PartyManager.Instance.GetLeader().StageObject.GetStageObject().transform.GetComponentInChildren<CircleCollider2D>() == obj)))
        {
            this.mIsInRange = true;
            this.ShowHighlight();
        }
    }

    private void ShowHighlight()
    {
        this.mInspectingActive = true;
        this.InspectIcon.SetActive(true);
    }

    private void OnTriggerExit2D(Collider2D obj)
    {
        if ((this.IsAvailableToInspect() && (StateManager.Instance.CurrentGameState == EnumGameState.RUNNING)) && ((obj.tag == "Player") && (PartyManager.Instance.GetLeader().StageObject.GetStageObject().transform.GetComponentInChildren<CircleCollider2D>() == obj)))
        {
            this.mIsInRange = false;
            this.mInspectingActive = false;
            this.InspectIcon.SetActive(false);
        }
    }

    private void DoInspection()
    {
        this.mHasPlayedBefore = true;
        this.mInspectingActive = false;
        this.InspectIcon.SetActive(false);
        // Closes any "get closer" message left from an earlier out-of-range click.
        if (this.MessageUiObject != null)
        {
            this.MessageUiObject.Shutdown();
            this.MessageUiObject = null;
        }
        if (this.InspectingAnimator != null)
        {
            this.InspectingAnimator.SetTrigger("open");
        }
        FModSounds.Instance.PlayOneShot(FModEvents.TakeItem, base.transform.position);
        if (!(this.ScriptedEventToPlayOnInspection == string.Empty))
        {
            ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(this.ScriptedEventToPlayOnInspection);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (this.IsAvailableToInspect())
        {
            if (this.mIsInRange)
            {
                this.DoInspection();
            }
            else
            {
                if (this.MessageUiObject != null)
                {
                    this.MessageUiObject.Shutdown();
                    this.MessageUiObject = null;
                }
                this.MessageUiObject = ConversationManager.Instance.ShowMessage("I need to get closer to inspect that.");
            }
        }
    }

    private bool IsAvailableToInspect()
    {
        // True in RUNNING state when PlayOnce is off, or when it is on and no inspection has
        // happened yet.
        return ((StateManager.Instance.CurrentGameState == EnumGameState.RUNNING) && ((this.PlayOnce && !this.mHasPlayedBefore) || !this.PlayOnce));
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (this.IsAvailableToInspect() && !this.mIsInRange)
        {
            this.InspectIcon.SetActive(true);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Same PlayOnce test as IsAvailableToInspect but without the game-state check, so leaving
        // the pointer hides the icon in any state unless the leader is in range.
        if (((this.PlayOnce && !this.mHasPlayedBefore) || !this.PlayOnce) && !this.mIsInRange)
        {
            this.InspectIcon.SetActive(false);
        }
    }
}
