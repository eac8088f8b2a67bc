/*
 * Chooses or ends a mentor for one student. SetCurrentCharacter supplies the student and builds
 * the screen in one of two modes. If the student has a mentor, that mentor is shown in a widened
 * panel, and SORT or the button ends the mentorship after a yes/no popup. Otherwise, eligible
 * roster members are listed, highlighting one previews it through SetCharacter, and CONFIRM adds
 * that member as mentor and closes the screen. HandleInput gives the scroll rect first chance at
 * each action.
 */
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildMentorSelectorScreen : InputHandlerBase {

    [SerializeField] GameObject ListItemPrefab;
    [SerializeField] TioScrollRect ScrollRect;

    [SerializeField] TextMeshProUGUI Header;
    [SerializeField] TextMeshProUGUI CharacterNameText;
    [SerializeField] TextMeshProUGUI ClassText;
    [SerializeField] TextMeshProUGUI AgeInfoText;
    [SerializeField] TextMeshProUGUI LoyaltyText;
    [SerializeField] TioPortraits Portrait;
    [SerializeField] TextMeshProUGUI DetailLabels;
    [SerializeField] TextMeshProUGUI DetailValues;
    [SerializeField] CharacterLevelObject Level;
    [SerializeField] Image DescriptionFrame;

    [SerializeField] Button EndMentorshipButton;

    IList<BaseClass> Roster;
    /// <summary>
    /// The student whose mentor is being set, fixed by SetCurrentCharacter.
    /// </summary>
    BaseClass CurrentCharacter;
    /// <summary>
    /// The mentor shown in the panel: the current mentor in one mode, or the last highlighted or
    /// selected row in the other. CONFIRM and EndMentorship both act on it.
    /// </summary>
    BaseClass SelectedCharacter;

    bool usingController;

    GenPop EndMentorshipPop;

    public void Awake () {
        Header.SetText(ScriptLocalization.tio_MentorSelectionHeader);
        DetailLabels.SetText(ScriptLocalization.tio_MentorSelectionDetailLabel);

        Roster = GuildManager.Instance.GetRoster();
        Hints = new List<HintObject>();
        // The list is not built here. SetCurrentCharacter must be called to supply the student and
        // run BuildLists.
        usingController = TioInputManager.UsingController;
    }

    public void Update () {
        if (TioInputManager.UsingController && !usingController) {
            // Using Controller
        } else if (!TioInputManager.UsingController && usingController) {
            // Using Mouse
        }
        usingController = TioInputManager.UsingController;
    }

    public void SetCurrentCharacter (BaseClass character) {
        CurrentCharacter = character;
        BuildLists();
    }
    
    public void SetCharacter (BaseClass character) {
        SelectedCharacter = character;
        Level.SetLevel(character.CurrentCharacterLevel);
        string status = string.Empty;
        if (!character.IsAlive) {
            status = "Deceased, ";
        } else if (!character.IsAvailableForDuty()) {
            status = "Unavailable, ";
        } else {
            status = "Active, ";
        }
        CharacterNameText.SetText(character.CharacterInfo.FirstLastName);
        ClassText.SetText(character.Rank.RankLabel + " " + character.ClassNameDisplay);
        AgeInfoText.SetText(status + "Age " + character.CharacterInfo.GetAge().ToString());
        LoyaltyText.SetText(character.Loyalty + " <sprite name=\"loyalty\">");
        Portrait.SetCharacter(character);
        // Mentor skill is scaled by 100, so 0.5 shows as 50.
        DetailValues.SetText((character.GetMentorSkill() * 100).ToString());
    }

    public override void OnEnable () {
        base.OnEnable();
        AddCloseOnCancel();
        HasSoloFocus = true;
        TioInputManager.Instance.SetReticleVisible(false);
    }

    protected override void OnCloseButton () {
        base.OnCloseButton();
        Destroy(gameObject);
    }

    void DestroyLists () {
        foreach (Transform t in ScrollRect.content.transform) {
            Destroy(t.gameObject);
        }
    }

    void BuildLists () {
        DestroyLists();
        // Hints are rebuilt on each call. Input registrations are added to Inputs alongside those
        // made in OnEnable.
        Hints = new List<HintObject>();
        if (CurrentCharacter.HasMentor) {
            // Relies on HasMentor meaning that ActiveMentorshipsStudent holds an entry for the
            // student's id.
            SetCharacter(GuildManager.Instance.ActiveMentorshipsStudent[CurrentCharacter.UNIQUE_ID].Mentor);
            RectTransform rt = DescriptionFrame.GetComponent<RectTransform>();
            // Hides the frame, then moves the panel to x 40 and widens it to 720.
            DescriptionFrame.enabled = false;
            rt.anchoredPosition = new Vector2(40, rt.anchoredPosition.y);
            rt.sizeDelta = new Vector2(720, rt.sizeDelta.y);
            Header.SetText(ScriptLocalization.tio_CurrentMentor);
            Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SORT, HandleInput, this));
            Hints.Add(new HintObject(TioInputAction.SORT, "End Mentorship"));
            // With a controller, the SORT hint stands in for the button. With a mouse, the button
            // keeps its existing state.
            if (usingController) {
                EndMentorshipButton.gameObject.SetActive(false);
            }
        } else {
            // In selection mode the end button is always hidden.
            EndMentorshipButton.gameObject.SetActive(false);
            Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_VERT, HandleInput, this));
            Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CONFIRM, HandleInput, this));
            Hints.Add(new HintObject(TioInputAction.CONFIRM, "Select"));
            Hints.Add(new HintObject(TioInputAction.MOVE_HORIZ, "Navigate"));
            int i = 0;
            foreach (BaseClass character in Roster) {
                // Skips members not available as mentors, and skips the student.
                if (character.AvailableToBeMentor && character != CurrentCharacter) {
                    GuildMentorMemberListItem li = Instantiate(ListItemPrefab, ScrollRect.content).GetComponent<GuildMentorMemberListItem>();
                    li.Screen = this;
                    li.SetCharacter(character);
                    // The stripe count only advances for listed rows, so skipped members leave no
                    // gaps in the pattern.
                    li.SetBGVisibility(i % 2 == 0);
                    i++;
                }
            }
            // Picks a starting row in either input mode, unlike the history screen.
            ScrollRect.SetCurSelection();
        }
        // The close hint comes last in both modes.
        Hints.Add(new HintObject(TioInputAction.CANCEL, "Close"));
        UpdateHints();
    }

    protected override void OnDisable() {
        DestroyLists();
        base.OnDisable();
    }

    void PopupYes () {
        // EndMentorship destroys this screen, but Destroy is deferred, so the popup can still be
        // shut on the next line.
        EndMentorship();
        EndMentorshipPop.Shutdown();
    }

    void PopupNo () {
        EndMentorshipPop.Shutdown();
    }

    public void OnEndMentorshipButton () {
        EndMentorshipPop = PopupManager.Instance.SpawnGenPop(ScriptLocalization.tio_Confirm, ScriptLocalization.tio_EndMentorshipConfirmation);
        // No is added before Yes.
        EndMentorshipPop.AddButton(ScriptLocalization.tio_no, PopupNo);
        EndMentorshipPop.AddButton(ScriptLocalization.tio_yes, PopupYes);
        EndMentorshipPop.Show();
    }

    public void EndMentorship () {
        // Passes the shown mentor first and the student second, in the same order as AddMentorship
        // in HandleInput.
        GuildManager.Instance.EndMentorship(SelectedCharacter, CurrentCharacter);
        Destroy(gameObject);
    }

    bool HandleInput (TioInputAction action, float inputValue) {
        // The scroll rect gets first chance at every action. The switch only sees actions it left
        // unhandled.
        bool res = ScrollRect.HandleInput(action, inputValue);
        if (!res) {
            switch (action) {
                case TioInputAction.SORT:
                    if (inputValue != 0.0f) {
                        OnEndMentorshipButton();
                        res = true;
                    }
                    break;
                case TioInputAction.CONFIRM:
                    // Needs a row to have been highlighted or selected. Without one, confirm does
                    // nothing and stays unhandled.
                    if (inputValue != 0.0f && SelectedCharacter != null) {
                        GuildManager.Instance.AddMentorship(SelectedCharacter, CurrentCharacter);
                        Destroy(gameObject);
                        res = true;
                    }
                    break;
                case TioInputAction.MOVE_VERT:
                    // Vertical movement counts as consumed even when the scroll rect did not use
                    // it.
                    res = true;
                    break;
            }
        }
        return res;
    }
}
