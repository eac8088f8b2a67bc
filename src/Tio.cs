/*
 * Builds the end-of-expedition summary and the roster cards it shows. On enable, ExpeditionSummary
 * reads the active quest and registers movement input. It then fills three scroll lists (cards for
 * the party members still alive, objective rows, and inventory slots padded to nine) and writes
 * the difficulty skulls, the share of tiles explored and the currency totals. The continue button
 * first swaps the party page for the objective page, and on the second press it leaves the
 * dungeon. Each ExpeditionSummaryRosterCard shows one hero's name, portrait, XP and loyalty change
 * since the dungeon began, recovery time, combat stats and injury icons.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ExpeditionSummary : InputHandlerBase
{
    [SerializeField] private TioScrollRect Tsr;
    [SerializeField] private GameObject RosterCardPrefab;
    [SerializeField] private TextMeshProUGUI Header;
    [SerializeField] private TextMeshProUGUI Summary;
    [SerializeField] private TextMeshProUGUI SummaryCurrencies;
    [SerializeField] private TextMeshProUGUI ContinueButtonText;

    private IList<BaseClass> Roster;
    private IList<BaseClass> RosterAvailable;

    public GameObject ObjectivePrefab;
    public GameObject ListItemPrefab;
    public GameObject PartyListScreen;
    public GameObject ObjectiveListScreen;

    [SerializeField] private TioScrollRect ObjectiveList;
    [SerializeField] private TioScrollRect ItemsList;

    private CachedQuest Quest;
    /// <summary>
    /// Starts true. The first continue press sets it false, so the next press exits instead of
    /// swapping pages.
    /// </summary>
    private bool ShowingParty = true;

    /// <summary>
    /// Stops the music and plays the fanfare here, once per instance, not on every enable.
    /// </summary>
    public void Awake()
    {
        Header.SetText(I2.Loc.ScriptLocalization.tio_ExpeditionSummaryHeader);
        FModSounds.Instance.StopMusic();
        FModSounds.Instance.PlayOneShot(FModEvents.EndOfDungeonFanfare);
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Read before BuildLists and the summary text, because both use it.
        Quest = QuestEngine.Instance.CurrentlyActiveQuest;

        // Only vertical and horizontal movement are registered, and both go to HandleInput.
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_VERT, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_HORIZ, HandleInput, this));

        HasSoloFocus = true;
        TioInputManager.Instance.SetReticleVisible(false);

        Roster = GuildManager.Instance.GetRoster();
        RosterAvailable = GuildManager.Instance.GetRoster(true);

        BuildLists();   

        Hints = new List<HintObject>();
        Hints.Add(new HintObject(TioInputAction.MOVE_HORIZ, "Navigate"));
        Hints.Add(new HintObject(TioInputAction.CONFIRM, "Next"));
        UpdateHints();

        string skulls = string.Empty;
        // Adds one skull sprite tag per difficulty point, so difficulty 3 gives three tags in a
        // row.
        for (int i = 0; i < Quest.Difficulty; i++)
        {
            skulls += "<sprite name=\"difficultySkull\">";
        }

        // Counted as floats so the ratio below is not cut by integer division. For example, 12
        // visited tiles out of 40 gives 0.3, which is shown as "30".
        float tilesTotal = 0;
        float tilesVisited = 0;
        foreach (TileObject obj in TioDungeons.Instance.OccupiedTiles)
        {
            if (obj.hasPartyVisitedHere)
            {
                tilesVisited += 1;
            }
            tilesTotal += 1;
        }

        // Fills the localized template with the location name, the skulls and the rounded
        // exploration percent.
        Summary.SetText(I2.Loc.LocalizationManager.GetTranslation(
            "tio_ExpeditionSummaryText", 
            Quest.DungeonLocationName, 
            skulls,
            Mathf.Round((tilesVisited / tilesTotal) * 100).ToString()
            ));

        string gold = Utility.PositiveOrNegativeArrowsWithText(Quest.GoldReceivedOnQuest);
        // Shows current gold next to the quest's gold change, then renown, perk points, and a
        // reputation slot written as the literal "20".
        SummaryCurrencies.SetText(
            Utility.CoinAbbrev +
            GuildManager.Instance.Gold + " " +
            gold +
            "      " +
            Utility.RenownIcon +
            GuildManager.Instance.CurrentRenown +
            "  " +
            Utility.CompanyPerksIcon +
            GuildManager.Instance.PerkPoints +
            "      " +
            Utility.ReputationIcon +
            "20"
            );

        ContinueButtonText.SetText(I2.Loc.ScriptLocalization.tio_Continue);

        PartyListScreen.SetActive(true);
        ObjectiveListScreen.SetActive(false);
    }

    public override void SelectItem(GridListItem item)
    {
    }

    /// <summary>
    /// The first call swaps to the objective page, and any later call exits the dungeon.
    /// </summary>
    public void OnContinueButton()
    {
        if (!ShowingParty)
        {
            TioDungeons.Instance.ExitDungeon();
        } else
        {
            ShowingParty = false;
            PartyListScreen.SetActive(false);
            ObjectiveListScreen.SetActive(true);
        }
    }

    /// <summary>
    /// Each container is emptied before it is refilled, so a rebuild does not stack duplicates.
    /// Unity's Destroy takes effect after the current frame, so the old children still exist until
    /// then.
    /// </summary>
    private void BuildLists()
    {
        foreach (Transform child in Tsr.content.transform)
        {
            Destroy(child.gameObject);
        }

        IList<BaseClass> party = PartyManager.Instance.GetCurrentAliveParty();
        for (int i = 0; i < party.Count; i++)
        {
            ExpeditionSummaryRosterCard obj = 
                GameObject.Instantiate(RosterCardPrefab, Tsr.content.transform).GetComponent<ExpeditionSummaryRosterCard>();
            obj.SetCharacter(party[i], this);
            // Called with null on each new card, as if the pointer had just left it.
            obj.OnPointerExit(null);
        }

        foreach (Transform child in ObjectiveList.content.transform)
        {
            Destroy(child.gameObject);
        }

        string pass = "Success";
        string fail = "Failed";

        foreach (QuestObjective objective in Quest.Objectives)
        {
            ObjectiveTextListItem obj =
                GameObject.Instantiate(ObjectivePrefab, ObjectiveList.content.transform).GetComponent<ObjectiveTextListItem>();

            // Status only picks the details word, "Success" or "Failed". The pass argument is true
            // on every row, so each row shows ObjectiveTextListItem's success mark.
            obj.SetQuestObjective(objective.ShortDescription, objective.Status == QuestObjectiveStatus.SUCCESS ? pass : fail, true);
        }

        foreach (Transform child in ItemsList.content.transform)
        {
            Destroy(child.gameObject);
        }

        int totalValidItems = 0;
        foreach (Item item in PartyManager.Instance.InventoryItems)
        {
            InvItemGraphic obj =
                GameObject.Instantiate(ListItemPrefab, ItemsList.content.transform).GetComponent<InvItemGraphic>();

            // Real items get OnItemSelected as their callback, and that method does nothing.
            obj.SelectedCallback = new GridListItem.OnItemSelected(OnItemSelected);
            obj.SetItem(item);
            totalValidItems++;
        }

        // The loop checks i before incrementing it, so the body runs for i from totalValidItems up
        // to 8. With 3 items that adds six blank slots for nine in all, with 0 items it adds nine,
        // and with 9 or more it adds none. Blank slots get no item and no callback.
        for (int i = totalValidItems; i++ < 9;)
        {
            InvItemGraphic obj =
                GameObject.Instantiate(ListItemPrefab, ItemsList.content.transform).GetComponent<InvItemGraphic>();
        }
    }

    public void OnItemSelected(GridListItem element)
    {
    }

    /// <summary>
    /// Only the roster cards are destroyed here. Objective and item rows stay until the next
    /// BuildLists clears them.
    /// </summary>
    protected override void OnDisable()
    {
        foreach (Transform child in Tsr.content.transform)
        {
            Destroy(child.gameObject);
        }

        base.OnDisable();
    }

    /// <summary>
    /// Positive horizontal input moves focus +1 in x, and positive vertical input moves it -1 in y.
    /// Any non-zero value consumes the action, and a zero value returns false.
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
                    Tsr.ChangeGridFocus(new Vector2(0, inputValue > 0 ? -1 : 1));
                    return true;
                }
                break;
            case TioInputAction.CONFIRM:
                if (inputValue != 0)
                {
                    Tsr.SelectItem();
                    return true;
                }
                break;
        }

        return false;
    }
}

public class ExpeditionSummaryRosterCard : GridListItem
{
    [SerializeField] private GameObject FrameHighlight;
    [SerializeField] private TextMeshProUGUI Name;
    [SerializeField] private TextMeshProUGUI ExtraInfo;
    [SerializeField] private TextMeshProUGUI FatigueLength;
    [SerializeField] private TextMeshProUGUI LoyaltyChange;
    [SerializeField] private TioMeter XpMeter;
    [SerializeField] private TioPortraits Portrait;
    [SerializeField] private TextMeshProUGUI StatsText;

    [SerializeField] protected InjuryIconUI HeadInjury;
    [SerializeField] protected InjuryIconUI TorsoInjury;
    [SerializeField] protected InjuryIconUI LegInjury;
    [SerializeField] protected InjuryIconUI ArmInjury;

    private InputHandlerBase BaseScreen;
    public BaseClass Character { get; private set; }

    /// <summary>
    /// Only forwards to the base highlight.
    /// </summary>
    public override void SetHighlight(bool visible, bool updateFocusPos)
    {
        base.SetHighlight(visible, updateFocusPos);
    }

    /// <summary>
    /// Changes are measured against LastDungeonStats. For example, XP of 300 at the start and 450
    /// now gives 150, which goes through PositiveOrNegativeArrowsWithText. Loyalty works the same
    /// way against StartingGuildLoyalty.
    /// </summary>
    public void SetCharacter(BaseClass character, InputHandlerBase screen)
    {
        BaseScreen = screen;

        Character = character;

        Name.SetText(character.CharacterInfo.FirstLastName);
        Name.UpdateVertexData();

        ExtraInfo.SetText(Utility.PositiveOrNegativeArrowsWithText(Character.XP - Character.LastDungeonStats.StartingXP) + " XP");
        // The meter's label is the current level, and its fill comes from GetXpToLevelPercent.
        XpMeter.SetFillPercent(Character.CurrentCharacterLevel.ToString(), Character.GetXpToLevelPercent());

        Portrait.SetCharacter(character);

        // The recovery time counts only injuries whose status is ACTIVE.
        FatigueLength.SetText(I2.Loc.LocalizationManager.GetTranslation(
            "tio_RecoveryTime",
            Character.GetTotalInjuryRecoveryTime(InjuryStatus.ACTIVE).ToString()
            ));

        LoyaltyChange.SetText(Character.Loyalty + " " + Utility.LoyaltyIcon + " " + Utility.PositiveOrNegativeArrowsWithText(Character.Loyalty - Character.LastDungeonStats.StartingGuildLoyalty));
        
        // Kills is the count of the CharactersKilled list. The other three values are printed as
        // stored.
        StatsText.SetText(
            "<sprite name=\"heroKills\">" +          character.LastDungeonStats.CharactersKilled.Count + "  " +
            "<sprite name=\"heroDmgDone\">" +        character.LastDungeonStats.DamageDealt             + "  " +
            "<sprite name=\"heroDmgTaken\">" +       character.LastDungeonStats.DamageTaken             + "  " +
            "<sprite name=\"heroDmgHealed\">" +      character.LastDungeonStats.AmountHealed
            );

        // Each icon is updated for its own body location.
        HeadInjury.UpdateInjuries(character, InjuryLocationCategory.head);
        TorsoInjury.UpdateInjuries(character, InjuryLocationCategory.torso);
        ArmInjury.UpdateInjuries(character, InjuryLocationCategory.arm);
        LegInjury.UpdateInjuries(character, InjuryLocationCategory.leg);
    }
}
