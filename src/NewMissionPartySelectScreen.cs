/*
 * Party selection before a quest. Each time it is enabled it empties the current party, lists the
 * guild roster as cards, and lets the player move characters between the roster list and the party
 * list. Adding a member registers it with PartyManager and places it on a 3×3 formation grid. Grid
 * slots move members by calling SetCombatPosition. OnPartySelectedContinue copies the grid cells
 * into PartyManager's combat positions, then loads the dungeon for PrepareForDungeonScreen's quest
 * node.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using System;


public class NewMissionPartySelectScreen : InputHandlerBase
{
    [SerializeField] TioScrollRect PartyScrollRectList;
    [SerializeField] TioScrollRect Tsr;
    [SerializeField] GameObject RosterCardPrefab;
    [SerializeField] GameObject PartyCardPrefab;
    [SerializeField] TextMeshProUGUI Header;
    [SerializeField] UiHintObject TopHint;
    [SerializeField] TextMeshProUGUI QuestNameText;
    [SerializeField] TextMeshProUGUI QuestDescriptionText;
    [SerializeField] TextMeshProUGUI HelpText;

    /// <summary>
    /// Full roster, re-read on every enable; this is the list BuildList sorts and shows.
    /// </summary>
    private IList<BaseClass> Roster;
    /// <summary>
    /// Filled by GetRoster(true); only its count is used, as the numerator of the roster-size
    /// figure in the sort hint.
    /// </summary>
    private IList<BaseClass> RosterAvailable;
    List<GuildMemberPartySelectCard> mPartyCards = new List<GuildMemberPartySelectCard>();
    List<GuildMemberRosterCard> mRosterCards = new List<GuildMemberRosterCard>();
    [SerializeField]
    PrepareForDungeonScreen PrepareForDungeonScreen;

    /// <summary>
    /// Indexed [column, row], and each cell holds the UNIQUE_ID of the member standing there;
    /// ShortGuid.Empty marks a free cell. SetCombatPosition keeps each ID in at most one cell.
    /// </summary>
    ShortGuid[,] GridPositions = 
    {
        {ShortGuid.Empty, ShortGuid.Empty, ShortGuid.Empty },
        {ShortGuid.Empty, ShortGuid.Empty, ShortGuid.Empty },
        {ShortGuid.Empty, ShortGuid.Empty, ShortGuid.Empty }
    };

    /// <summary>
    /// Starts at the enum's zero value and is not reset in OnEnable, so the chosen sort carries
    /// over between openings.
    /// </summary>
    RosterSortEnum CurSort;

    public void Awake()
    {
        Header.SetText(ScriptLocalization.tio_PartySelectHeader);
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Every opening starts from an empty party, so the card lists and the grid below are reset
        // to match it.
        PartyManager.Instance.RemoveAllPartyMembers();

        mPartyCards = new List<GuildMemberPartySelectCard>();
        mRosterCards = new List<GuildMemberRosterCard>();

        GridPositions = new ShortGuid[,] 
        {
        {ShortGuid.Empty, ShortGuid.Empty, ShortGuid.Empty },
        {ShortGuid.Empty, ShortGuid.Empty, ShortGuid.Empty },
        {ShortGuid.Empty, ShortGuid.Empty, ShortGuid.Empty }
        };

        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_VERT, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_HORIZ, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SORT, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CANCEL, HandleInput, this));

        HasSoloFocus = true;
        TioInputManager.Instance.SetReticleVisible(false);

        Roster = GuildManager.Instance.GetRoster();
        // The true argument gives the second list whose count appears in the hint, for example
        // "4/6" when 4 of 6 characters are counted.
        RosterAvailable = GuildManager.Instance.GetRoster(true);

        BuildList();

        Hints = new List<HintObject>();

        // Navigate, select and sort hints appear only when the roster has someone; Close is always
        // shown.
        if (Roster.Count > 0)
        {
            Hints.Add(new HintObject(TioInputAction.MOVE_HORIZ, "Navigate"));
            Hints.Add(new HintObject(TioInputAction.CONFIRM, "Select Character"));
            Hints.Add(new HintObject(TioInputAction.SORT, "Sort"));
        }

        Hints.Add(new HintObject(TioInputAction.CANCEL, "Close"));

        UpdateHints();

        var mgr = GuildManager.Instance;
        var node = PrepareForDungeonScreen.QuestNodeName;

        // With no active quest for the node, localized placeholder name and description texts are
        // shown instead.
        var quest = mgr.GetActiveQuestByNodeName(node);
        if (quest == null)
        {
            QuestNameText.SetText(ScriptLocalization.tio_PartySelectNoQuestName);
            QuestDescriptionText.SetText(ScriptLocalization.tio_PartySelectNoQuestNameDesc);
        }
        else
        {
            QuestNameText.SetText(quest.Name);
            QuestDescriptionText.SetText(quest.Description);
        }
    }

    /// <summary>
    /// A roster card joins the party only while fewer than MAX_PARTY_MEMBERS party cards exist. Any
    /// other item is handled as a party card and taken out of the formation.
    /// </summary>
    public override void SelectItem(GridListItem item)
    {
        if (item is GuildMemberRosterCard)
        {
            if (mPartyCards.Count<PartyManager.MAX_PARTY_MEMBERS)
            {
                GuildMemberRosterCard card = item as GuildMemberRosterCard;
                AddPersonToFormation(card.Character);
            }
        }
        else // GuildMemberPartySelectCard
        {
            GuildMemberPartySelectCard card = item as GuildMemberPartySelectCard;
            RemovePersonFromFormation(card.Character);
            Destroy(card.gameObject);
        }
    }
    
    /// <summary>
    /// Rebuilds the roster cards from scratch in the CurSort order, skipping characters that
    /// already have a party card, then refreshes the sort hint. Unity's Destroy takes effect at the
    /// end of the frame, so the old cards stay under content until then.
    /// </summary>
    void BuildList()
    {
        string Sort = string.Empty;
        foreach (Transform child in Tsr.content.transform)
        {
            Destroy(child.gameObject);
        }
        mRosterCards = new List<GuildMemberRosterCard>();
        var Character = new List<BaseClass>();
        switch (CurSort)
        {
            case RosterSortEnum.Available:
                Sort = "Available";
                // The Available sort orders by XP, then by availability. LINQ OrderBy is stable
                // and false sorts before true, so characters not available for duty come first and
                // each group stays ordered by XP, highest first.
                Character = Roster.OrderByDescending(d => d.XP).ToList();
                Character = Character.OrderBy(d => d.IsAvailableForDuty()).ToList();
                break;
            case RosterSortEnum.CostHigh:
                Sort = "Cost (High)";
                Character = Roster.OrderByDescending(d => d.CurrentSalary).ToList();
                break;
            case RosterSortEnum.CostLow:
                Sort = "Cost (Low)";
                Character = Roster.OrderBy(d => d.CurrentSalary).ToList();
                break;
            case RosterSortEnum.Age:
                Sort = "Age";
                Character = Roster.OrderByDescending(d => d.CharacterInfo.GetAge()).ToList();
                break;
            case RosterSortEnum.Level:
                Sort = "Level";
                Character = Roster.OrderByDescending(d => d.XP).ToList();
                break;
            case RosterSortEnum.Loyalty:
                Sort = "Loyalty";
                // Ascending order: the lowest loyalty is listed first.
                Character = Roster.OrderBy(d => d.Loyalty).ToList();
                break;
        }
        // Characters that are already party members are removed from the local list. The i-- makes
        // the element that shifts into index i get checked next instead of being skipped.
        for (int i = 0; i < Character.Count; ++i)
        {
            bool bShouldShow = true;
            foreach(var card in mPartyCards)
            {
                // Reference comparison against the BaseClass held by each party card.
                if(card.Character == Character[i])
                {
                    bShouldShow = false;
                    break;
                }
            }
            if (bShouldShow)
            {
                var card = Instantiate(RosterCardPrefab, Tsr.content).GetComponent<GuildMemberRosterCard>();
                card.SetEditButtonVisibility(false);
                card.SetCharacter(Character[i], this);
                mRosterCards.Add(card);
            }
            else
            {
                Character.RemoveAt(i--);
            }
        }
        // Builds text such as "  Sort: Level <sprite> 4/6": the sort label, a roster-size sprite,
        // then the available count over the full roster count.
        TopHint.SetHint(TioInputAction.SORT, "  Sort: " + Sort + " <sprite name=\"rosterSize\"> " + RosterAvailable.Count + "/" + Roster.Count, false);
    }



    /// <summary>
    /// Destroys the cards in both lists; OnEnable creates fresh card lists the next time the screen
    /// opens.
    /// </summary>
    protected override void OnDisable()
    {
        foreach (Transform child in Tsr.content.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in PartyScrollRectList.content.transform)
        {
            Destroy(child.gameObject);
        }
        base.OnDisable();
    }

    /// <summary>
    /// Returns true when the input is consumed. Any zero value falls through to false.
    /// </summary>
    private bool HandleInput(TioInputAction action, float inputValue)
    {
        switch (action)
        {
            case TioInputAction.MOVE_HORIZ:
                if (inputValue != 0)
                {
                    Tsr.ChangeGridFocus(new Vector2(inputValue > 0 ? 1 : -1, 0));
                    return true;
                }
                break;
            case TioInputAction.MOVE_VERT:
                if (inputValue != 0)
                {
                    // Positive input becomes a -1 step in y, which targets the cell one row lower
                    // in anchored coordinates.
                    Tsr.ChangeGridFocus(new Vector2(0, inputValue > 0 ? -1 : 1));
                    return true;
                }
                break;
            case TioInputAction.SORT:
                if (inputValue != 0)
                {
                    // Steps to the next sort; any value at or past Total wraps back to Available,
                    // and the roster is rebuilt in the new order.
                    CurSort++;
                    if ((int)CurSort >= (int)RosterSortEnum.Total)
                    {
                        CurSort = RosterSortEnum.Available;
                    }
                    BuildList();
                    return true;
                }
                break;
            case TioInputAction.CONFIRM:
                if(inputValue != 0)
                {
                    Tsr.SelectItem();
                    return true;
                }
                break;
            case TioInputAction.CANCEL:
                if (inputValue != 0)
                {
                    PrepareForDungeonScreen.OnClosePressed();
                    return true;
                }
                break;
        }
        return false;
    }


    public void SetCombatPosition(BaseClass character, CombatPositionCol col, CombatPositionRow row)
    {
        // A character holds one cell: the one it leaves is freed.
        FreeCombatPosition(character);
        // Written [column, row], the same order IsCombatPosTaken reads and OnPartySelectedContinue
        // copies out.
        GridPositions[(int)col, (int)row] = character.UNIQUE_ID;
    }

    public bool IsCombatPosTaken(CombatPositionCol c, CombatPositionRow r)
    {
        return (GridPositions[(int)c, (int)r] != ShortGuid.Empty);
    }

    /// <summary>
    /// Removes the character from PartyManager, destroys its party card and frees its grid cell.
    /// The roster is then rebuilt so the character shows there again. The help text returns once no
    /// party cards remain.
    /// </summary>
    public void RemovePersonFromFormation(BaseClass character)
    {
        PartyManager.Instance.RemovePartyMember(character);
        for (int i=0; i<mPartyCards.Count; ++i)
        {
            if (mPartyCards[i].Character == character)
            {
                Destroy(mPartyCards[i].gameObject);
                mPartyCards.RemoveAt(i);
                break;
            }
        }
        if(mPartyCards.Count == 0)
        {
            HelpText.gameObject.SetActive(true);
        }
        BuildList();

        FreeCombatPosition(character);
    }

    /// <summary>
    /// Clears the first cell that holds the character's ID and stops. Because SetCombatPosition
    /// keeps at most one such cell, that is enough; a character with no cell leaves the grid
    /// unchanged.
    /// </summary>
    private void FreeCombatPosition(BaseClass character)
    {
        for (int i=0; i<GridPositions.GetLength(0); ++i)
        {
            for (int j=0; j<GridPositions.GetLength(1); ++j)
            {
                if (GridPositions[i,j] == character.UNIQUE_ID)
                {
                    GridPositions[i,j] = ShortGuid.Empty;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Returns false and changes nothing when PartyManager already holds MAX_PARTY_MEMBERS.
    /// Otherwise it registers the character, replaces its roster card with a party card and places
    /// it on the grid.
    /// </summary>
    public bool AddPersonToFormation(BaseClass character)
    {
        var party = PartyManager.Instance.GetCurrentParty();
        if (party.Count >= PartyManager.MAX_PARTY_MEMBERS)
        {
            Debug.Log("Please remove a party member first before adding anymore");
            return false;
        }
        HelpText.gameObject.SetActive(false);
        PartyManager.Instance.AddPartyMember(character);
        IList<BaseClass> CurrentParty = PartyManager.Instance.GetCurrentParty();

        // Remove it from the roster list
        for (int i=0; i<mRosterCards.Count; ++i)
        {
            if (mRosterCards[i].Character == character)
            {
                Destroy(mRosterCards[i].gameObject);
                mRosterCards.RemoveAt(i);
                break;
            }
        }
        var card = Instantiate(PartyCardPrefab, PartyScrollRectList.content).GetComponent<GuildMemberPartySelectCard>();
        card.SetCharacter(character, this);
        mPartyCards.Add(card);

        // Tries the character's desired positions in preference order 0 to MAX_PARTY_MEMBERS-1 and
        // takes the first free cell. For example, if desired position 0 is taken and 1 is free, it
        // gets position 1. If every one is taken, the character gets no cell.
        var desiredPos = new BaseClass.DesiredCombatPos(CombatPositionCol.TOTAL, CombatPositionRow.TOTAL);
        for (int i = 0; i < PartyManager.MAX_PARTY_MEMBERS; ++i)
        {
            desiredPos = character.GetDesiredCombatPos(i);
            if (!IsCombatPosTaken(desiredPos.Col, desiredPos.Row))
            {
                SetCombatPosition(character, desiredPos.Col, desiredPos.Row);
                break;
            }
        }

        return true;
    }


    /// <summary>
    /// Each member takes the combat position the formation gives them, then the party sets out for the quest. With
    /// nobody picked (the help text is showing) there is no party to set out.
    /// </summary>
    public void OnPartySelectedContinue()
    {
        if (mPartyCards.Count == 0)
        {
            return;
        }
        foreach (BaseClass member in PartyManager.Instance.GetCurrentParty())
        {
            // Here i is the column and j is the row, written as pos[0] and pos[1]. A member with
            // no grid cell keeps whatever position PartyManager already had for it.
            for (int i = 0; i < GridPositions.GetLength(0); ++i)
            {
                for (int j = 0; j < GridPositions.GetLength(1); ++j)
                {
                    if (GridPositions[i, j] == member.UNIQUE_ID)
                    {
                        // The party's own { column, row } of the member.
                        int[] pos = PartyManager.Instance.GetCombatPos(member.UNIQUE_ID);
                        pos[0] = i;
                        pos[1] = j;
                    }
                }
            }
        }
        GameSceneManager.Instance.LoadDungeon(PrepareForDungeonScreen.QuestNodeName);
        // The setup screen is destroyed once the dungeon load has been requested.
        Destroy(PrepareForDungeonScreen.gameObject);
    }

}
