/*
 * Extends the skill bar with keyboard shortcuts, controller hotbar navigation and a fade of the
 * whole bar. Choosing an ally resets the focus index, registers hotbar inputs and fades the bar in
 * once IsActive is set. Choosing an enemy unregisters the inputs and fades the bar out, and combat
 * end also unregisters them. HandleInput moves the focus index CurIndex across the slots, treating
 * 0 to 6 as a bottom row and 7 to 13 as a top row. It skips locked slots, moves the highlight
 * along and uses the focused slot on confirm. Number shortcuts bypass this focus and use their
 * slot directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SkillbarUI : SkillbarBase
{
    /// <summary>
    /// Gates only the fade-in; within this class it is set only in Awake.
    /// </summary>
    private bool isActive;

    private Transform mAbilityHighlightSmall;

    /// <summary>
    /// The slot focused by hotbar navigation, or -1 for none; reset for each selected character and
    /// by reticle movement.
    /// </summary>
    private int CurIndex;

    public bool IsActive
    {
        get { return isActive; }
        set { isActive = value; }
    }

    public override void Awake()
    {
        // Must be found before base.Awake, which calls the overridden HideHighlight that uses it.
        mAbilityHighlightSmall = transform.Find("AbilityHighlightSmall");

        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        // The bar starts invisible and inactive until a character is chosen and IsActive is set.
        canvasGroup.alpha = 0f;
        IsActive = false;
        
        base.Awake();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // Combat end drops the hotbar inputs.
        EventManager.Instance.OnCombatEnd += OnCombatEnd;
    }

    private void OnCombatEnd(EndOfCombatReason r)
    {
        SetupInputs(false);
    }

    public override void SetCurrentlySelectedCharacter(BaseClass character)
    {
        base.SetCurrentlySelectedCharacter(character);
        // Focus is cleared after the base refresh, so a new character starts with no focused slot.
        CurIndex = -1;
        if (character.IsGoodGuy)
        {
            SetupInputs(true);
            StartCoroutine(Fader(false));
        }
        else
        {
            SetupInputs(false);
            StartCoroutine(Fader(true));
        }
    }

    public SkillUI GetSkill(int index)
    {
        // Slots are looked up by child name, so children Ability0 to Ability13 must exist and
        // carry a SkillUI.
        return transform.Find("Ability" + index).GetComponent<SkillUI>();
    }

    public void Update()
    {
        if (StateManager.Instance.CurrentGameState == GameState.Combat)
        {
            // Shortcuts work only while the engine is WAITING or choosing a target. SHORTCUT_n
            // uses slot n-1, and only the first pressed shortcut in this chain fires each frame.
            if (CombatEngineTIO.Instance.CurrentCombatState == CombatState.WAITING || CombatEngineTIO.Instance.CurrentCombatState == CombatState.CHOOSE_TARGET)
            {
                if (TioInputManager.Instance.HandleInput(TioInputAction.SHORTCUT_1) != 0f)
                {
                    GetSkill(0).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput(TioInputAction.SHORTCUT_2) != 0f)
                {
                    GetSkill(1).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput(TioInputAction.SHORTCUT_3) != 0f)
                {
                    GetSkill(2).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput(TioInputAction.SHORTCUT_4) != 0f)
                {
                    GetSkill(3).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput(TioInputAction.SHORTCUT_5) != 0f)
                {
                    GetSkill(4).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput(TioInputAction.SHORTCUT_6) != 0f)
                {
                    GetSkill(5).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput(TioInputAction.SHORTCUT_7) != 0f)
                {
                    GetSkill(6).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput(TioInputAction.SHORTCUT_8) != 0f)
                {
                    GetSkill(7).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput(TioInputAction.SHORTCUT_9) != 0f)
                {
                    GetSkill(8).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput(TioInputAction.SHORTCUT_10) != 0f)
                {
                    GetSkill(9).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput(TioInputAction.SHORTCUT_11) != 0f)
                {
                    GetSkill(10).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput(TioInputAction.SHORTCUT_12) != 0f)
                {
                    GetSkill(11).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput(TioInputAction.SHORTCUT_13) != 0f)
                {
                    GetSkill(12).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput(TioInputAction.SHORTCUT_14) != 0f)
                {
                    GetSkill(13).UseAbility();
                }
            }
        }
    }

    IEnumerator Fader(bool fadeOut)
    {
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        if (fadeOut)
        {
            while (canvasGroup.alpha > 0f)
            {
                // At 5 alpha per second a full fade takes about 0.2 s; the final assignment clamps
                // any overshoot.
                canvasGroup.alpha -= 5 * Time.deltaTime;
                yield return null;
            }
            canvasGroup.alpha = 0f;
        }
        else
        {
            // A fade-in waits with no time limit until IsActive becomes true.
            while (!IsActive)
                yield return null;

            while (canvasGroup.alpha < 1f)
            {
                canvasGroup.alpha += 5 * Time.deltaTime;
                yield return null;
            }
            canvasGroup.alpha = 1f;
        }
        yield return null;
    }

    public override void HideHighlight()
    {
        base.HideHighlight();
        mAbilityHighlightSmall.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);

    }

    public override void HideSelection()
    {
        base.HideSelection();
    }

    public override void ShowSelection(BaseSkill skill)
    {
        // The slot is the skill's position in the acting character's skill list.
        int skillIndex = CombatEngineTIO.Instance.GetCurrentCharactersTurn().GetSkills().IndexOf(skill);
        SkillUI skillUI = GetSkill(skillIndex);
        HideSelection();
        // A small-highlight slot gets no selection marker, but the previous marker is still
        // hidden.
        if (skillUI.UseLargeHighlight)
        {
            mAbilitySelect.GetComponentInChildren<Image>().color = new Color(1f, 1f, 1f, 1f);
            mAbilitySelect.transform.position = skillUI.transform.position;
        }
    }
    public override void HighlightAbility(SkillUI t)
    {
        if (t.UseLargeHighlight)
        {
            mAbilityHighlight.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            mAbilityHighlight.transform.position = t.transform.position;
        }
        else
        {
            mAbilityHighlightSmall.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            // The small highlight is offset 4 units left of and below the slot.
            mAbilityHighlightSmall.transform.position = t.transform.position - new Vector3(4f, 4f, 0f);
        }
    }

    private void SetupInputs(bool active)
    {
        // Existing registrations are always removed first, so repeated calls never register the
        // inputs twice.
        RemoveRegisteredInputs();
        Inputs = new List<TioInputRegister>();
        if (active)
        {
            Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.HOTBAR_LEFT, HandleInput, this));
            Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.HOTBAR_RIGHT, HandleInput, this));
            Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.HOTBAR_UP, HandleInput, this));
            Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.HOTBAR_DOWN, HandleInput, this));

            Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_HORIZ, HandleInput, this));
            Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_VERT, HandleInput, this));
            Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CONFIRM, HandleInput, this));
        }
    }

    private bool HandleInput(TioInputAction action, float inputValue)
    {
        // Zero values, such as a released button, are ignored.
        if (inputValue == 0)
            return false;

        switch (action)
        {
            case TioInputAction.HOTBAR_UP:
                TioInputManager.Instance.SetReticleVisible(false);
                SkillUI skillUI = null;
                // Moving up from the bottom row goes to a fixed top-row slot. With no focus (-1),
                // nothing happens. Top-row slots
                // are not checked for being locked.
                if (CurIndex >= 0 && CurIndex < 7)
                {
                    HideHighlight();
                    // 0 and 1 go to 7, 2 to 8, 3 to 9, 4 to 11, and 5 and 6 to 12; slots 10 and 13
                    // are never reached this way.
                    switch (CurIndex)
                    {
                        case 0:
                        case 1:
                            CurIndex = 7;
                            break;
                        case 2:
                            CurIndex = 8;
                            break;
                        case 3:
                            CurIndex = 9;
                            break;
                        case 4:
                            CurIndex = 11;
                            break;
                        case 5:
                        case 6:
                            CurIndex = 12;
                            break;
                    }
                    skillUI = gameObject.transform.Find("Ability" + CurIndex).GetComponent<SkillUI>();
                    HighlightAbility(skillUI);
                }

                break;
            case TioInputAction.HOTBAR_DOWN:
                TioInputManager.Instance.SetReticleVisible(false);

                SkillUI suiDown = null;
                // Only a top-row focus moves down; with no focus or a bottom-row focus nothing
                // changes.
                if (CurIndex >= 7)
                {
                    HideHighlight();

                    switch (CurIndex)
                    {
	                    // Moving down from the top row maps to a bottom slot. 13 has no case, so
	                    // suiDown stays null and focus stays where it was.
	                    case 7:
		                    suiDown = GetSkill(1);
		                    break;
	                    case 8:
		                    suiDown = GetSkill(2);
		                    break;
	                    case 9:
		                    suiDown = GetSkill(3);
		                    break;
                        case 10:
                            suiDown = GetSkill(3);
                            break;
	                    case 11:
		                    suiDown = GetSkill(4);
		                    break;
	                    case 12:
		                    suiDown = GetSkill(5);
		                    break;
                    }

                    // A locked target tries its left neighbour, then its right one, staying in the
                    // bottom row. From 8, slot 2 is wanted; if it is locked, slot 1 is tried, then
                    // slot 3, and if those are locked too the focus does not move.
                    if (suiDown != null && suiDown.IsLocked())
                    {
                        int lockedSkill = suiDown.AbilityIndex;
                        suiDown = GetSkill(lockedSkill - 1);

                        if (lockedSkill - 1 < 0 || suiDown.IsLocked())
                        {
                            suiDown = GetSkill(lockedSkill + 1);

                            if (lockedSkill + 1 >= 7 || suiDown.IsLocked())
                            {
                                suiDown = null;
                            }
                        }
                    }

                    if (suiDown != null)
	                {
		                CurIndex = suiDown.AbilityIndex;                            
	                    HighlightAbility(suiDown);
	                }
                }
                break;
            case TioInputAction.HOTBAR_LEFT:
                TioInputManager.Instance.SetReticleVisible(false);

                SkillUI suiLeft = null;
                // Scans left for the nearest unlocked slot; from slot 0 or with no focus nothing
                // changes. The action counts as handled even when the focus stays.
                for (int i = CurIndex - 1; i >= 0; --i)
                {
                    suiLeft = gameObject.transform.Find("Ability" + i).GetComponent<SkillUI>();
                    if (!suiLeft.IsLocked())
                    {
                        HideHighlight();
                        CurIndex = i;
                        HighlightAbility(suiLeft);
                        break;
                    }
                }

                return true;
            case TioInputAction.HOTBAR_RIGHT:
                TioInputManager.Instance.SetReticleVisible(false);

                SkillUI suiRight = null;
                // With no focus (-1) the scan starts at slot 0, so this is how controller focus
                // first enters the bar.
                int right = CurIndex + 1;
                while (right < TOTAL_SKILLS)
                {
                    suiRight = gameObject.transform.Find("Ability" + right).GetComponent<SkillUI>();
                    if (!suiRight.IsLocked())
                    {
                        HideHighlight();
                        CurIndex = right;
                        HighlightAbility(suiRight);
                        break;
                    }
                    right++;
                }

                return true;
            case TioInputAction.CONFIRM:
                if (CurIndex != -1)
                {
                    // After the slot is used, the reticle returns and the cursor jumps to the
                    // acting character's cell on screen.
                    gameObject.transform.Find("Ability" + CurIndex).GetComponent<SkillUI>().UseAbility();
                    TioInputManager.Instance.SetReticleVisible(true);
                    TioInputManager.Instance.CursorPosition = CurrentlySelectedCharacter.StageObject.Cell.transform.position.GetScreenPositionFromWorldPosition();
                
                    return true;
                }
                break;
            case TioInputAction.MOVE_HORIZ:
            case TioInputAction.MOVE_VERT:
                // Stick movement hands control back to the reticle and clears slot focus.
                TioInputManager.Instance.SetReticleVisible(true);
                CurIndex = -1;
                HideHighlight();
                break;
        }

        // Up, down, an unfocused confirm and movement report the input as not consumed.
        return false;
    }
}
