/*
 * Shows the guild roster as a list with a detail panel for one chosen member. Awake sets the
 * localized headers, fetches the roster, prepares the hints and builds one row per member, giving
 * each row this screen. SetCharacter fills the panel with status, stats and a single backstory
 * block. OnEnable registers the inputs, which go through HandleInput with the scroll rect served
 * first. Tab-left swaps this screen for the other history screen, and OnDisable clears both lists.
 */
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;

public class GuildMemberHistoryScreen : BaseGuildManagementScreen {

    [SerializeField] GameObject ListItemPrefab;
    [SerializeField] GameObject HistoryDetailItemPrefab;
    [SerializeField] TioScrollRect ScrollRect;
    [SerializeField] TioScrollRect HistoryRect;

    [SerializeField] TextMeshProUGUI Header;
    [SerializeField] TextMeshProUGUI DescriptionHeader;
    [SerializeField] TextMeshProUGUI CharacterNameText;
    [SerializeField] TextMeshProUGUI ClassText;
    [SerializeField] TextMeshProUGUI AgeInfoText;
    [SerializeField] TextMeshProUGUI LoyaltyText;
    [SerializeField] TioPortraits Portrait;
    [SerializeField] TextMeshProUGUI DetailLabels;
    [SerializeField] TextMeshProUGUI DetailValues;

    [SerializeField] UiHintObject SortHint;
    
    /// <summary>
    /// Fetched once in Awake. BuildLists makes one row per entry, in this order.
    /// </summary>
    IList<BaseClass> Roster;

    [SerializeField] GameObject HistoryScreenObject;

    /// <summary>
    /// The last seen input mode, compared each frame in Update to notice a switch between
    /// controller and mouse.
    /// </summary>
    bool usingController;

    public void Awake () {
        Header.SetText(ScriptLocalization.tio_GuildHistoryHeader);
        DescriptionHeader.SetText(ScriptLocalization.tio_GuildHistoryDesc);
        DetailLabels.SetText(ScriptLocalization.tio_GuildHistoryDetailsLabel);
        
        SortHint.SetHint(TioInputAction.SORT, "Sort");

        Roster = GuildManager.Instance.GetRoster();
        // Filled in Awake so the hints are ready when OnEnable calls UpdateHints.
        Hints = new List<HintObject>();
        Hints.Add(new HintObject(TioInputAction.MOVE_HORIZ, "Navigate"));
        Hints.Add(new HintObject(TioInputAction.CONFIRM, "Select"));
        Hints.Add(new HintObject(TioInputAction.CANCEL, "Close"));
        usingController = TioInputManager.UsingController;

        BuildLists();
        // Marks tab 1 of the shared tab strip as the active one for this screen.
        Tabs.SetTabSelected(1);
    }

    public void Update () {
        if (TioInputManager.UsingController && !usingController) {
            // Using Controller
        } else if (!TioInputManager.UsingController && usingController) {
            // Using Mouse
        }
        usingController = TioInputManager.UsingController;
    }

    public void SetCharacter (BaseClass character) {
        string status = string.Empty;
        // Death is checked first, so a dead character reads Deceased even if also unavailable.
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

        // Four values separated by newlines (time in the guild, missions, kills, damage dealt).
        // Each one lines up with a row of the DetailLabels text.
        string historyValues = Utility.GetDateDifferenceString(WorldInfo.Instance.CurrentDaySinceStartOfTime, character.DayJoinedGuild) + "\n";
        historyValues += character.NumMissions + "\n";
        historyValues += character.TotalKills + "\n";
        historyValues += character.TotalDamageDealt;
        DetailValues.SetText(historyValues);

        // Earlier detail items are cleared before the new one is made, so switching characters
        // does not stack entries.
        foreach (Transform t in HistoryRect.content.transform) {
            Destroy(t.gameObject);
        }
        GuildMemberHistoryListItem detailItem = Instantiate(HistoryDetailItemPrefab, HistoryRect.content).GetComponent<GuildMemberHistoryListItem>();
        string text = string.Empty;
        // Show Character History
        foreach (BackstoryForPerson backstoryElement in character.CharacterInfo.BackstoryElements) {
            text += backstoryElement.GetDisplayText() + " ";
        }
        detailItem.SetDetails(string.Empty, text);
    }

    public override void OnEnable () {
        base.OnEnable();
        // Every registration sends its action to HandleInput. The returned handles are added to
        // the inherited Inputs list.
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_VERT, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CONFIRM, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.PREV_TAB, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.NEXT_TAB, HandleInput, this));
        // Claims exclusive input focus and hides the reticle. GuildManagementUi.OnClose shows the
        // reticle again.
        HasSoloFocus = true;
        UpdateHints();
        TioInputManager.Instance.SetReticleVisible(false);
    }

    void DestroyLists () {
        // Used both before rebuilding and on disable, so the rows do not outlive the screen.
        foreach (Transform t in ScrollRect.content.transform) {
            Destroy(t.gameObject);
        }
        foreach (Transform t in HistoryRect.content.transform) {
            Destroy(t.gameObject);
        }
    }

    void BuildLists () {
        DestroyLists();

        int i = 0;
        foreach (BaseClass character in Roster) {
            GuildHistoryMemberListItem newItem = Instantiate(ListItemPrefab, ScrollRect.content).GetComponent<GuildHistoryMemberListItem>();
            newItem.Screen = this;
            newItem.SetCharacter(character);
            // The background shows on even rows (0, 2, 4, and so on), which gives alternating
            // stripes.
            newItem.SetBGVisibility(i % 2 == 0);
            i++;
        }

        // A row is chosen up front only in controller mode. A mouse user starts with no row
        // chosen.
        if (TioInputManager.UsingController) {
            ScrollRect.SetCurSelection();
        }
    }

    public void GoToHistory () {
        // Puts the other history screen under the same parent and removes this one. OnDisable then
        // clears the lists.
        Instantiate(HistoryScreenObject, transform.parent);
        Destroy(gameObject);
    }

    protected override void OnDisable() {
        DestroyLists();
        base.OnDisable();
    }

    bool HandleInput (TioInputAction action, float inputValue) {
        // The scroll rect gets first chance at every action. The switch only sees actions the
        // scroll rect left unhandled.
        bool res = ScrollRect.HandleInput(action, inputValue);
        if (!res) {
            switch (action) {
                case TioInputAction.NEXT_TAB:
                    if (inputValue != 0.0f) {
                        
                    }
                    break;
                case TioInputAction.PREV_TAB:
                    if (inputValue != 0.0f) {
                        // Tab-left leaves for the other history screen, but only on a nonzero
                        // value.
                        GoToHistory();
                    }
                    break;
                case TioInputAction.CONFIRM:
                    if (inputValue != 0.0f) {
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
