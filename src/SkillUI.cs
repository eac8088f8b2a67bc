/*
 * Drives one skill button of the combat skill bar, tied by AbilityIndex to the acting character's
 * skill list. SkillbarBase pushes in the skill through SetToolTipItemInfo and its usability
 * through SetUsable, while Update ties the active flag to the combat state. Hovering shows the
 * tooltip, asks the skill bar to highlight the slot and informs the combat engine. Clicking calls
 * the engine's UseAbility only when the button is active, usable and unlocked. Becoming active or
 * usable can happen while the pointer already rests on the button, so a flag lets Update replay
 * the hover.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HardShellStudios.CompleteControl;

public class SkillUI : ShowHideOnMouseOver, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    private CombatEngineTIO mCombatEngine;
    private SkillbarUI mSkillbar;
    private BaseSkill mSkill;
    private bool IsMouseOver;
    /// <summary>
    /// True only right after a change from inactive to active or from unusable to usable; Update
    /// checks it after its own SetActive call and replays the hover if the pointer is still over
    /// the button.
    /// </summary>
    private bool mCheckForMouseOver;
    private bool mActive = true;
    private bool mIsUsable = true;

    [SerializeField]
    private TextMeshProUGUI ShortcutText;
    [SerializeField]
    private TextMeshProUGUI NumUsesText;
    [SerializeField]
    private Image OffensiveIndicator;
    [SerializeField]
    private Image DefensiveIndicator;

    /// <summary>
    /// Index into the acting character's skill list; it also names the hotkey, e.g. 3 reads
    /// "HOTKEY_3". It must be set before Start and lie within that list for IsLocked and the hover
    /// code.
    /// </summary>
    public int AbilityIndex = -1;
    public bool UseLargeHighlight = true;

    public BaseSkill Skill => mSkill;

    public void Start()
    {
        UiLayer = "UiTooltip";
        // Both lookups run once, so the object tagged Systems and the skill bar at this path must
        // exist when Start runs.
        mCombatEngine = GameObject.FindGameObjectWithTag("Systems").GetComponent<CombatEngineTIO>();
        mSkillbar = GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>();
        SetActive(false);

        if (ShortcutText != null)
        {
            ShortcutText.SetText(hInput.GetPrimaryKeyName("HOTKEY_" + AbilityIndex));
        }
    }

    public void SetToolTipItemInfo(PlayerSkill baseSkill)
    {
        if (OffensiveIndicator != null && baseSkill != null)
        {
            // Exactly one indicator is shown: defensive for ally skills, offensive otherwise.
            OffensiveIndicator.gameObject.SetActive(!baseSkill.ForUseOnAlly);
            DefensiveIndicator.gameObject.SetActive(baseSkill.ForUseOnAlly);
        }
        // A null skill leaves the button with nothing to use, which the hover and click guards
        // check for.
        mSkill = baseSkill;

        if (NumUsesText != null && baseSkill != null)
        {
            // Remaining uses are drawn in one color at zero and in another above zero.
            NumUsesText.SetText($"<color=#{(baseSkill.UpgradeData.CurrentUsesRemaining == 0 ? "CC0000>" : "3AD5DD>")}{baseSkill.UpgradeData.CurrentUsesRemaining}</color>");
        }

    }

    public void Update()
    {
        // Re-evaluated every frame: the button is inactive while the engine is WAITING and active
        // in every other state.
        if (mCombatEngine.CurrentCombatState == CombatState.WAITING)
        {
            SetActive(false);
        }
        else
        {
            SetActive(true);
        }
        if (mCheckForMouseOver)
        {
            mCheckForMouseOver = false;

            if (IsMouseOver)
            {
                OnMouseOverEvent();
            }
        }
    }


    public bool IsLocked()
    {
        return CombatEngineTIO.Instance.GetCurrentCharactersTurn().GetSkills()[AbilityIndex].IsLocked;
    }

    public void OnMouseOverEvent()
    {

        if (CombatEngineTIO.Instance.IsCurrentTurnAlly && !CombatEngineTIO.Instance.GetCurrentCharactersTurn().GetSkills()[AbilityIndex].IsLocked && CombatEngineTIO.Instance.CurrentCombatState != CombatState.WAITING)
        {
            base.OnPointerEnter(null);
            // Places the spawned tooltip at (-50, 50) relative to its anchor.
            mLoadedObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-50, 50);
            mSkillbar.HighlightAbility(this);
            // The engine hears about the hover only for usable skills; an unusable one still gets
            // the tooltip and highlight.
            if (mIsUsable)
            {
                CombatEngineTIO.Instance.SkillUiMouseOver(AbilityIndex);
            }
        }
    }

    public void SetUsable(bool isUsable)
    {
        if (mActive && isUsable && IsMouseOver && StateManager.Instance.CurrentGameState == GameState.Combat &&
            CombatEngineTIO.Instance.GetCurrentCharactersTurn().IsGoodGuy && !mSkill.IsLocked)
        {
            OnMouseOverEvent();
        }

        // Read before mIsUsable is overwritten, so it flags only the unusable-to-usable change.
        mCheckForMouseOver = isUsable && !mIsUsable;
        mIsUsable = isUsable;
        // A player skill with no uses left stays unusable even when the caller passes true.
        if (mIsUsable && mSkill is PlayerSkill)
            mIsUsable = (mSkill as PlayerSkill).CanUseSkill;

        if (mActive && mIsUsable)
        {
            // Only restores full color; dimming is done by the skill bar, which sets the alpha
            // itself.
            GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        }
    }

    public void SetActive(bool active)
    {
        mCheckForMouseOver = active && !mActive;

        mActive = active;
        if (mActive && mIsUsable)
        {
            GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        IsMouseOver = true;
        if (mActive && StateManager.Instance.CurrentGameState == GameState.Combat && CombatEngineTIO.Instance.GetCurrentCharactersTurn().IsGoodGuy && mSkill != null && !mSkill.IsLocked)
        {
            OnMouseOverEvent();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        UseAbility();
    }

    public void UseAbility()
    {
        if (mActive && mIsUsable && StateManager.Instance.CurrentGameState == GameState.Combat && mSkill != null && !mSkill.IsLocked)
        {
            if (mLoadedObject != null)
            {
                // The tooltip is destroyed first so it does not stay on screen while the ability
                // runs.
                Destroy(mLoadedObject);
            }
            mCombatEngine.UseAbility(AbilityIndex);
            FModSounds.Instance.PlayOneShot(FModEvents.MouseClick);

        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        IsMouseOver = false;
        base.OnPointerExit(eventData);
        if (mActive)
        {
            mSkillbar.HideHighlight();
            // Uses the same usable, non-null and unlocked checks as the hover notice before
            // telling the engine the pointer left.
            if (mIsUsable && mSkill != null && !mSkill.IsLocked)
            {
                CombatEngineTIO.Instance.SkillUiMouseExit(AbilityIndex);
            }
        }
    }
}
