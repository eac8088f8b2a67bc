/*
 * Shows the guild roster as a grid of character cards, in a sort mode that moves on by one each
 * time Sort is pressed. OnEnable registers the input handlers, loads two lists from GuildManager
 * and calls BuildList, which clears the grid and adds one card per character in the current order.
 * HandleInput turns directional input into grid focus moves and Sort into the next mode and a
 * rebuild. SelectItem, given the chosen card, opens the details screen for that character and
 * destroys this screen. OnDisable removes the cards, so each enable starts from an empty grid.
 */
using System;
using I2.Loc;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
public class GuildManagementRoster : BaseGuildManagementScreen
{
    [SerializeField]
    private TioScrollRect Tsr;
    [SerializeField]
    private GameObject RosterCardPrefab;
    [SerializeField]
    private TextMeshProUGUI Header;
    [SerializeField]
    private UiHintObject TopHint;

    /// <summary>
    /// Roster is the unsorted list from GetRoster(). Every sort mode reads from it, and it is the
    /// list handed to the details screen. RosterAvailable is read only for its count in the top
    /// hint.
    /// </summary>
    private IList<BaseClass> Roster;
    private IList<BaseClass> RosterAvailable;
    [SerializeField]
    private GameObject RosterDetailsScreenPrefab;
    /// <summary>
    /// CurSort starts at the enum's zero value. It keeps its value while this object lives, so a
    /// rebuild after disable and enable uses the last chosen mode.
    /// </summary>
    private RosterSortEnum CurSort;

    public void Awake()
    {
        Header.SetText(ScriptLocalization.tio_ManageRosterHeader);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_VERT, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_HORIZ, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SORT, HandleInput, this));
        HasSoloFocus = true;
        TioInputManager.Instance.SetReticleVisible(false);
        Roster = GuildManager.Instance.GetRoster();
        RosterAvailable = GuildManager.Instance.GetRoster(true);
        BuildList();
        Hints = new List<HintObject>();
        // With an empty roster only the Close hint is offered, because there are no cards to
        // navigate, manage or sort.
        if (Roster.Count > 0)
        {
            Hints.Add(new HintObject(TioInputAction.MOVE_HORIZ, "Navigate"));
            Hints.Add(new HintObject(TioInputAction.CONFIRM, "Manage Character"));
            Hints.Add(new HintObject(TioInputAction.SORT, "Sort"));
        }
        Hints.Add(new HintObject(TioInputAction.CANCEL, "Close"));
        UpdateHints();
    }

    public override void SelectItem(GridListItem item)
    {
        // The item must be a roster card. Any other GridListItem makes card null, and
        // card.Character then throws.
        GuildMemberRosterCard card = item as GuildMemberRosterCard;
        GuildManagementRosterDetails detailsScreen = Instantiate(RosterDetailsScreenPrefab, transform.parent).GetComponent<GuildManagementRosterDetails>();
        detailsScreen.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        detailsScreen.SetCharacter(Roster, card.Character);
        // Destroying this screen runs OnDisable, which clears its cards before the details screen
        // takes over.
        Destroy(gameObject);
    }

    private void BuildList()
    {
        string text = string.Empty;
        // Unity defers Destroy to the end of the frame, so the old cards are still children while
        // the new ones are added. They are gone before the next frame is drawn.
        foreach (Transform child in Tsr.content.transform)
        {
            Destroy(child.gameObject);
        }
        List<BaseClass> list = new List<BaseClass>();
        switch (CurSort)
        {
            case RosterSortEnum.Available:
                text = "Available";
                // Two passes: XP descending, then a stable sort on IsAvailableForDuty(), where
                // false sorts before true. Each group keeps its XP order. Example: A (XP 50,
                // available), B (80, not available), C (30, available) gives B, A, C.
                list = (from d in Roster
                        orderby d.XP descending
                        select d).ToList<BaseClass>();
                list = (from d in list
                        orderby d.IsAvailableForDuty()
                        select d).ToList<BaseClass>();

                break;
            case RosterSortEnum.CostHigh:
                text = "Cost (High)";
                list = (from d in Roster
                        orderby d.CurrentSalary descending
                        select d).ToList<BaseClass>();
                break;
            case RosterSortEnum.CostLow:
                text = "Cost (Low)";
                list = (from d in Roster
                        orderby d.CurrentSalary
                        select d).ToList<BaseClass>();
                break;
            case RosterSortEnum.Age:
                text = "Age";
                list = (from d in Roster
                        orderby d.CharacterInfo.GetAge() descending
                        select d).ToList<BaseClass>();
                break;
            case RosterSortEnum.Level:
                text = "Level";
                list = (from d in Roster
                        orderby d.XP descending
                        select d).ToList<BaseClass>();
                break;
            case RosterSortEnum.Loyalty:
                text = "Loyalty";
                // Loyalty is the only sort here that is ascending on a stat, so the least loyal
                // character comes first.
                list = (from d in Roster
                        orderby d.Loyalty
                        select d).ToList<BaseClass>();
                break;
        }
        for (int i = 0; i < list.Count; i++)
        {
            GuildMemberRosterCard component = Instantiate(RosterCardPrefab, Tsr.content).GetComponent<GuildMemberRosterCard>();
            component.SetEditButtonVisibility(false);
            component.SetCharacter(list[i], this);
        }
        // Example: sort Level, 3 in RosterAvailable and 5 in Roster gives "  Sort: Level <sprite>
        // 3/5".
        TopHint.SetHint(TioInputAction.SORT, "  Sort: " + text + " <sprite name=\"rosterSize\"> " + RosterAvailable.Count + "/" + Roster.Count, false);
    }

    protected override void OnDisable()
    {
        foreach (Transform child in Tsr.content.transform)
        {
            Destroy(child.gameObject);
        }
        base.OnDisable();
    }

    private bool HandleInput(TioInputAction action, float inputValue)
    {
        switch (action)
        {
            case TioInputAction.MOVE_VERT:
                if (inputValue != 0f)
                {
                    // A positive value becomes -1 on y, and any other nonzero value becomes +1.
                    // The horizontal case below keeps the sign instead.
                    Tsr.ChangeGridFocus(new Vector2(0f, (float)((inputValue <= 0f) ? 1 : -1)));
                    return true;
                }
                break;
            case TioInputAction.MOVE_HORIZ:
                if (inputValue != 0f)
                {
                    Tsr.ChangeGridFocus(new Vector2((float)((inputValue <= 0f) ? -1 : 1), 0f));
                    return true;
                }
                break;
            case TioInputAction.CONFIRM:
                if (inputValue != 0f)
                {
                    Tsr.SelectItem();
                    return true;
                }
                break;
            case TioInputAction.SORT:
                if (inputValue != 0f)
                {
                    // Each Sort press advances one mode. The wrap at Total (6) means enum values 0 to 5
                    // are the six modes handled in BuildList.
                    CurSort = CurSort + 1;
                    if (CurSort >= RosterSortEnum.Total)
                    {
                        CurSort = RosterSortEnum.Available;
                    }
                    BuildList();
                    return true;
                }
                break;
        }
        // Zero values and unhandled actions return false and are not consumed. For example, a
        // stick returning to rest (value 0) falls through to here.
        return false;
    }
}
