/*
 * Shows one roster member in detail: a card, lists of traits, ailments and effects, a fixed grid
 * of attribute values, and buttons that lead to gear, abilities and mentorship screens. A caller
 * instantiates the prefab and then calls SetCharacter, which stores the character and roster and
 * calls BuildLists. Awake has already filled ScrollRects by then, because Instantiate runs Awake
 * on an active prefab. Input goes first to the focused scroll rect. Only moves it leaves
 * unconsumed shift focus between the four left-hand lists or across to the attribute grid. Moving
 * to gear or abilities creates the next screen under the same parent, passes it the roster and
 * character, and destroys this one.
 */
using I2.Loc;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class GuildManagementRosterDetails : BaseGuildManagementScreen
{
    [SerializeField]
    private GameObject RosterEquippmentScreenPrefab;
    [SerializeField]
    private GameObject RosterAbilitiesScreenPrefab;
    [SerializeField]
    private GameObject MentorScreenPrefab;
    [SerializeField]
    private GameObject ListItemPrefab;
    [SerializeField]
    private TioScrollRect ButtonsScrollRect;
    [SerializeField]
    private TioScrollRect TraitsScrollRect;
    [SerializeField]
    private TioScrollRect AilmentsScrollRect;
    [SerializeField]
    private TioScrollRect EffectsScrollRect;
    [SerializeField]
    private TioScrollRect AttributesScrollRect;
    /// <summary>
    /// Index into ScrollRects (0 buttons, 1 traits, 2 ailments, 3 effects). It only matters while
    /// FocusingOnLeft is true.
    /// </summary>
    private int CurrentScrollRectFocusIndex;
    /// <summary>
    /// The order set in Awake is the vertical navigation order. AttributesScrollRect is left out,
    /// so DestroyLists never touches its fixed rows and only horizontal moves reach it.
    /// </summary>
    private List<TioScrollRect> ScrollRects = new List<TioScrollRect>();
    private bool FocusingOnLeft = true;
    [SerializeField]
    private TextMeshProUGUI Header;
    [SerializeField]
    private TextMeshProUGUI TraitsHeader;
    [SerializeField]
    private TextMeshProUGUI AilmentsHeader;
    [SerializeField]
    private TextMeshProUGUI EffectsHeader;
    [SerializeField]
    private UiHintObject ChangeCharacterPrevHint;
    [SerializeField]
    private UiHintObject ChangeCharacterNextHint;

    [SerializeField]
    private GuildMemberRosterCard RosterCard;

    /// <summary>
    /// Roster is not read here except to forward it to the gear and ability screens together with
    /// the character.
    /// </summary>
    private IList<BaseClass> Roster;
    private BaseClass CurrentCharacter;

    public void Awake()
    {
        Header.SetText(ScriptLocalization.tio_ManageRosterHeader);
        TraitsHeader.SetText(string.Concat(ScriptLocalization.tio_Traits, "<sprite name=\"traits\">"));
        AilmentsHeader.SetText(string.Concat(ScriptLocalization.tio_Ailments, "<sprite name=\"ailments\">"));
        EffectsHeader.SetText(string.Concat(ScriptLocalization.tio_Effects, "<sprite name=\"effects\">"));
        // Index 0 must be the buttons list, because BuildLists selects it for controllers and
        // MOVE_HORIZ resets focus to index 0.
        ScrollRects.Add(ButtonsScrollRect);
        ScrollRects.Add(TraitsScrollRect);
        ScrollRects.Add(AilmentsScrollRect);
        ScrollRects.Add(EffectsScrollRect);
        ChangeCharacterPrevHint.SetHint(TioInputAction.PREV_CHAR, string.Empty);
        ChangeCharacterNextHint.SetHint(TioInputAction.NEXT_CHAR, string.Empty);
        // Hints are built once and do not depend on the character. UpdateHints in OnEnable
        // displays them.
        Hints = new List<HintObject>();
        Hints.Add(new HintObject(TioInputAction.MOVE_HORIZ, "Navigate"));
        Hints.Add(new HintObject(TioInputAction.CONFIRM, "Select"));
        Hints.Add(new HintObject(TioInputAction.CUSTOMIZE, "Customize Character"));
        Hints.Add(new HintObject(TioInputAction.CANCEL, "Close"));
        Tabs.SetTabSelected(0);
    }

    /// <summary>
    /// Must be called after instantiation and before the screen is used. Calling it again with
    /// another character rebuilds the lists without stacking old items, because BuildLists clears
    /// them first.
    /// </summary>
    public void SetCharacter(IList<BaseClass> roster, BaseClass character)
    {
        RosterCard.SetCharacter(character, this);
        CurrentCharacter = character;
        Roster = roster;
        BuildLists();
    }

    protected override void OnCloseButton()
    {
        GuildManagementUiScreen.OnRoster();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_VERT, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_HORIZ, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.NEXT_TAB, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.PREV_TAB, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CUSTOMIZE, HandleInput, this));
        HasSoloFocus = true;
        UpdateHints();
        TioInputManager.Instance.SetReticleVisible(false);
    }

    public void OnShowMentorshipScreen()
    {
        // CanHaveMentor is compared as the string "true", so any other text, including "True",
        // takes the popup branch, except for a student, whose screen shows the mentor to end with.
        if (RosterCard.Character.CanHaveMentor == "true" || RosterCard.Character.HasMentor)
        {
            // The selector opens under the same parent at the anchored origin. Unlike the gear and
            // ability transitions, this screen is not destroyed.
            GuildMentorSelectorScreen component = Instantiate(MentorScreenPrefab, transform.parent).GetComponent<GuildMentorSelectorScreen>();
            component.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
            component.SetCurrentCharacter(RosterCard.Character);
        }
        else 
        {
            GenPop pop = PopupManager.Instance.SpawnGenPop("Alert", "This character is already someone's mentor or at max guild rank. TODO Show screen that details the mentor/teacher relationship.");
            // The popup gets a single Ok button with a null callback.
            pop.AddButton("Ok", null);
            pop.Show();
        }
    }

    /// <summary>
    /// Any child with a Button component survives, which keeps the buttons in ButtonsScrollRect
    /// while list items without a Button are removed. The attribute rows are never touched because
    /// that scroll rect is not in ScrollRects.
    /// </summary>
    private void DestroyLists()
    {
        foreach (TioScrollRect tioScrollRect in ScrollRects)
        {
            foreach (Transform child in tioScrollRect.content.transform)
            {
                if (child.GetComponent<Button>() == null)
                {
                    Destroy(child.gameObject);
                }
            }
        }
    }

    private void BuildLists()
    {
        DestroyLists();
        foreach (CharacterTrait characterTrait in CurrentCharacter.GetPersonalityTraits())
        {
            SimpleListItem component = Instantiate(ListItemPrefab, TraitsScrollRect.content).GetComponent<SimpleListItem>();
            // The label is the trait's ToString() text, with no localization lookup here.
            component.SetText(characterTrait.ToString());
        }
        // With a controller, the buttons list gets an initial selection. This matches the starting
        // state of index 0 with FocusingOnLeft true.
        if (TioInputManager.UsingController)
        {
            ButtonsScrollRect.SetCurSelection();
        }

        foreach (BodyPartInjuryTier injury in CurrentCharacter.GetInjuries(false))
        {
            SimpleListItem component = Instantiate(ListItemPrefab, AilmentsScrollRect.content).GetComponent<SimpleListItem>();
            component.SetText(injury.Name);
        }
        foreach (BodyPartInjuryTier injury in CurrentCharacter.GetInjuries(false))
        {
            SimpleListItem component = Instantiate(ListItemPrefab, EffectsScrollRect.content).GetComponent<SimpleListItem>();
            component.SetText(injury.Name);
        }

        // These rows are not created here. The content must already hold at least 18 children (0
        // to 17), each with an AttributeListItem, or GetChild fails. Only their text is rewritten.
        // From row 6 onward, even rows show core stats and odd rows show sub stats.
        AttributesScrollRect.content.GetChild(0).GetComponent<AttributeListItem>().SetText(ScriptLocalization.tio_AttributeHealth, CurrentCharacter.GetSubStatDisplayValueOverMax(CharacterEnums.CharacterSubStats.HP));
        AttributesScrollRect.content.GetChild(1).GetComponent<AttributeListItem>().SetText(ScriptLocalization.tio_AttributeAtkPwr, CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ATK).ToString());
        AttributesScrollRect.content.GetChild(2).GetComponent<AttributeListItem>().SetText("Focus !Remove!", CurrentCharacter.GetSubStatDisplayValueOverMax(CharacterEnums.CharacterSubStats.FOCUS));
        // "%" is appended for crit chance, crit damage, accuracy, defense and evasion. The other
        // rows show raw numbers or the value-over-max strings from GetSubStatDisplayValueOverMax.
        AttributesScrollRect.content.GetChild(3).GetComponent<AttributeListItem>().SetText(ScriptLocalization.tio_AttributeCritChance, CurrentCharacter.ChanceToCrit().ToString() + "%");
        AttributesScrollRect.content.GetChild(4).GetComponent<AttributeListItem>().SetText(ScriptLocalization.tio_AttributeSpirit, CurrentCharacter.GetSubStatDisplayValueOverMax(CharacterEnums.CharacterSubStats.SPIRIT));
        AttributesScrollRect.content.GetChild(5).GetComponent<AttributeListItem>().SetText(ScriptLocalization.tio_AttributeCritDmg, CurrentCharacter.GetBonusCritDamage().ToString() + "%");
        AttributesScrollRect.content.GetChild(6).GetComponent<AttributeListItem>().SetText(ScriptLocalization.tio_AttributeStrength, CurrentCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.STR).ToString());
        AttributesScrollRect.content.GetChild(7).GetComponent<AttributeListItem>().SetText(ScriptLocalization.tio_AttributeAccuracy, CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ACCURACY).ToString() + "%");
        AttributesScrollRect.content.GetChild(8).GetComponent<AttributeListItem>().SetText(ScriptLocalization.tio_AttributeDexterity, CurrentCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.DEX).ToString());
        AttributesScrollRect.content.GetChild(9).GetComponent<AttributeListItem>().SetText(ScriptLocalization.tio_AttributeDefense, CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.DEF).ToString() + "%");
        AttributesScrollRect.content.GetChild(10).GetComponent<AttributeListItem>().SetText(ScriptLocalization.tio_AttributeConstitution, CurrentCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.CON).ToString());
        AttributesScrollRect.content.GetChild(11).GetComponent<AttributeListItem>().SetText(ScriptLocalization.tio_AttributeEvasion, CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.EVA).ToString() + "%");
        AttributesScrollRect.content.GetChild(12).GetComponent<AttributeListItem>().SetText(ScriptLocalization.tio_AttributeCharisma, CurrentCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.CHA).ToString());
        AttributesScrollRect.content.GetChild(13).GetComponent<AttributeListItem>().SetText(ScriptLocalization.tio_AttributeSpeed, CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPD).ToString());
        AttributesScrollRect.content.GetChild(14).GetComponent<AttributeListItem>().SetText(ScriptLocalization.tio_AttributeWisdom, CurrentCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.WIS).ToString());
        // Example: MOV 4 and SPRINT 2 display as "4+2". Concatenating with a string converts the
        // numbers without ToString.
        AttributesScrollRect.content.GetChild(15).GetComponent<AttributeListItem>().SetText(ScriptLocalization.tio_AttributeMovement, CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.MOV) + "+" + CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPRINT));
        AttributesScrollRect.content.GetChild(16).GetComponent<AttributeListItem>().SetText(ScriptLocalization.tio_AttributeIntelligence, CurrentCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.INT).ToString());
        AttributesScrollRect.content.GetChild(17).GetComponent<AttributeListItem>().SetText(ScriptLocalization.tio_AttributePerception, CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.PER).ToString());
    }

    protected override void OnDisable()
    {
        // Removes list items before the base class runs its disable logic.
        DestroyLists();
        base.OnDisable();
    }

    public void GoToGearScreen()
    {
        GuildManagementRosterGear component = Instantiate(RosterEquippmentScreenPrefab, transform.parent).GetComponent<GuildManagementRosterGear>();
        component.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        // Forwards the full roster and the character shown on the card to the gear screen, then
        // destroys this screen.
        component.SetCharacter(Roster, RosterCard.Character);
        Destroy(gameObject);
    }

    public void GoToAbilityScreen()
    {
        GuildManagementAbilityScreen component = Instantiate(RosterAbilitiesScreenPrefab, transform.parent).GetComponent<GuildManagementAbilityScreen>();
        component.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        component.SetCharacter(Roster, RosterCard.Character);
        Destroy(gameObject);
    }

    private bool HandleInput(TioInputAction action, float inputValue)
    {
        // Only one scroll rect sees the action first: the focused left list, or the attribute grid
        // when focus is on the right. Screen-level navigation below runs only if that rect does
        // not consume the action.
        bool flag = FocusingOnLeft ? ScrollRects[CurrentScrollRectFocusIndex].HandleInput(action, inputValue) : AttributesScrollRect.HandleInput(action, inputValue);
        if (!flag)
        {
            switch (action)
            {
                case TioInputAction.MOVE_VERT:
                    if (inputValue != 0f)
                    {
                        // The index is clamped, not wrapped. At index 3 a positive move stays at 3
                        // and nothing changes, and at index 0 a negative move stays at 0.
                        int previousFocusIndex = CurrentScrollRectFocusIndex;
                        if (inputValue > 0f)
                        {
                            CurrentScrollRectFocusIndex = Mathf.Min(ScrollRects.Count - 1, CurrentScrollRectFocusIndex + 1);
                        }
                        else
                        {
                            CurrentScrollRectFocusIndex = Mathf.Max(0, CurrentScrollRectFocusIndex - 1);
                        }
                        if (CurrentScrollRectFocusIndex != previousFocusIndex)
                        {
                            // The new list is focused at the old focus position, shifted by the
                            // vertical distance between the two rects' transforms, so the
                            // highlight lands near the same height on screen. The old list's
                            // highlight is then cleared.
                            ScrollRects[CurrentScrollRectFocusIndex].FocusBasedOnPosition(new Vector2(0f, ScrollRects[previousFocusIndex].transform.position.y - ScrollRects[CurrentScrollRectFocusIndex].transform.position.y) + ScrollRects[previousFocusIndex].GetFocusPosition());
                            ScrollRects[previousFocusIndex].SetCurHighlight(null);
                        }
                    }
                    break;
                case TioInputAction.MOVE_HORIZ:
                    if (inputValue != 0f)
                    {
                        bool focusingOnLeft = FocusingOnLeft;
                        // A negative value means left and a positive value means right. Only a
                        // change of side acts, so pressing right twice selects the attribute grid
                        // once.
                        FocusingOnLeft = (inputValue < 0f);
                        if (focusingOnLeft != FocusingOnLeft)
                        {
                            if (FocusingOnLeft)
                            {
                                AttributesScrollRect.SetCurHighlight(null);
                                // Returning to the left always restarts at the buttons list rather
                                // than the list last focused.
                                CurrentScrollRectFocusIndex = 0;
                                ScrollRects[CurrentScrollRectFocusIndex].SetCurSelection();
                            } else
                            {
                                ScrollRects[CurrentScrollRectFocusIndex].SetCurHighlight(null);
                                AttributesScrollRect.SetCurSelection();
                            }
                        }
                    }
                    break;
                case TioInputAction.CUSTOMIZE:
                    if (inputValue != 0f)
                    {
                        // Opens the character customizer for the card's character through
                        // GuildManager.
                        GuildManager.Instance.ShowCharacterCustomizer(RosterCard.Character);
                        flag = true;
                    }
                    break;
                case TioInputAction.NEXT_TAB:
                    if (inputValue != 0f)
                    {
                        // NEXT_TAB leads straight to the gear screen, which destroys this screen.
                        GoToGearScreen();
                    }
                    break;
            }
        }
        return false;
    }
}
