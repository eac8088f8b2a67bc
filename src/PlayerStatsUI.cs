/*
 * Shows one character's combat stat bar: blood fill, spirit and focus bars, bleed-out pips, injury
 * icons, buff and debuff icons, and target and selection highlights. The owning PlayerTeamStatsUI
 * creates it and calls SetCharacter, then feeds it stat percents whenever values change. The bar
 * can also be dragged vertically to reorder the party. While the game state is ChangingPartyOrder,
 * OnDrag swaps slots with the parent PlayerTeamStatsUI. HandleStopDrag then restores PlayerControl
 * and snaps the bar to its final slot. Only one bar is dragged at a time, tracked through a static
 * field shared by all instances.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TinyTween;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayerStatsUI : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField] private GameObject TargetBorder;

    [SerializeField] private Image Selection;

    /// <summary>
    /// Full width of the spirit and focus bars. Fill widths are clamped to this, so a percent above
    /// 1 still draws a full bar.
    /// </summary>
    protected static int BAR_WIDTH = 100;

    /// <summary>
    /// Edge length of the square blood-fill icon. Subclasses can override it to size the fill
    /// differently.
    /// </summary>
    protected virtual float IconSize => 100f;

    [SerializeField] protected EnemyHoverDetailsUi HoverStatsUi;
    [SerializeField] protected InjuryIconUI HeadInjury;
    [SerializeField] protected InjuryIconUI TorsoInjury;
    [SerializeField] protected InjuryIconUI LegInjury;
    [SerializeField] protected InjuryIconUI ArmInjury;

    [SerializeField] protected TMPro.TextMeshProUGUI ClassIcon;

    /// <summary>
    /// Vertical slot this bar occupies in the team list. PlayerTeamStatsUI places the bar at y =
    /// -PLAYER_STAT_BOX_SIZE * CurrentSlotIndex and sorts by it when reordering.
    /// </summary>
    public int CurrentSlotIndex { get; set; }

    private Image mTargetHighlight;

    /// <summary>
    /// Static, so it is shared by every bar. It is non-null only while a reorder drag is in
    /// progress.
    /// </summary>
    public static GameObject mUiWindowBeingDragged;

    /// <summary>
    /// Drags are only accepted while the player has control. Accepting one switches the game into
    /// ChangingPartyOrder, which OnDrag checks every frame.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (StateManager.Instance.CurrentGameState == GameState.PlayerControl)
        {
            PlayerStatsUI.mUiWindowBeingDragged = this.gameObject;

            // Detaching to the root and re-attaching to the same parent makes this bar the last
            // child, so it draws above the other bars while being dragged.
            Transform prevParent = this.transform.parent;
            this.transform.SetParent(this.transform.root);
            this.transform.SetParent(prevParent);

            StateManager.Instance.ChangeGameState(GameState.ChangingPartyOrder);
        }
    }

    /// <summary>
    /// Moves the bar to the cursor's height and works out which slot that height falls in. If the
    /// slot differs from the current one, the parent swaps this bar with the bar already in that
    /// slot.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (StateManager.Instance.CurrentGameState == GameState.ChangingPartyOrder)
        {
            if (PlayerStatsUI.mUiWindowBeingDragged != null)
            {
                this.transform.position = new Vector3(this.transform.position.x, TioInputManager.Instance.CursorPosition.y, 0);

                PlayerTeamStatsUI otherUi = this.transform.parent.GetComponent<PlayerTeamStatsUI>();
                // The slot is the rounded depth divided by the box size, clamped to the party
                // range. Example: box size 151, local y -320 → 320/151 ≈ 2.12 → 2; with a party of
                // 2 it clamps to 1.
                int newSlot = Mathf.Max(0, Mathf.Min(PartyManager.Instance.GetCurrentParty().Count - 1, Mathf.RoundToInt(-transform.localPosition.y / otherUi.PLAYER_STAT_BOX_SIZE)));
                if (newSlot != CurrentSlotIndex)
                {
                    // Sorted by slot, the entry at newSlot is the bar currently in that slot. That
                    // bar is moved into this bar's old slot, and then this bar takes newSlot.
                    otherUi.MoveItemInList(newSlot, CurrentSlotIndex);
                    CurrentSlotIndex = newSlot;
                }
            }
        }
        else
        {
            // If something changed the game state away from ChangingPartyOrder mid-drag, the drag
            // is ended instead of moving.
            HandleStopDrag();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        HandleStopDrag();
    }

    /// <summary>
    /// Ends a drag from either OnEndDrag or an interrupted OnDrag, so it must tolerate running when
    /// no drag is active.
    /// </summary>
    private void HandleStopDrag()
    {
        if (StateManager.Instance.CurrentGameState == GameState.ChangingPartyOrder)
        {
            StateManager.Instance.ChangeGameState(GameState.PlayerControl);
        }

        if (PlayerStatsUI.mUiWindowBeingDragged != null)
        {
            PlayerStatsUI.mUiWindowBeingDragged = null;
            PlayerTeamStatsUI otherUi = this.transform.parent.GetComponent<PlayerTeamStatsUI>();
            // Passing the same slot twice snaps the bar to the exact y of its slot. It also sends
            // the party order to PartyManager, sorted by the slot indices as they stand after all
            // swaps.
            otherUi.MoveItemInList(CurrentSlotIndex, CurrentSlotIndex);

            CameraAnimManager.Instance.ClearPlayer();
        }
    }

    [SerializeField] protected Image BloodFill;
    [SerializeField] protected Image Focus;
    [SerializeField] private Image Spirit;

    [SerializeField] private TioPortraits PlayerIcon;

    [SerializeField] public TMPro.TextMeshProUGUI HpText;
    [SerializeField] public TMPro.TextMeshProUGUI FocusText;
    [SerializeField] public TMPro.TextMeshProUGUI SpiritText;
    [SerializeField] public TMPro.TextMeshProUGUI ExtraText;

    private TMPro.TextMeshProUGUI CharacterName;
    private PaperDollUI PaperDoll;

    private RectTransform mBleedOutContainer;
    public GameObject BleedOutPip;

    public RectTransform Rect;

    public BaseClass mCharacter;

    [SerializeField] private RectTransform mBuffsDebuffsContainer;

    private bool HasSpiritBar = false;

    private bool mAnimatingHealth = false;

    [SerializeField] private CharacterPortraitUI CharacterPortrait;

    /// <summary>
    /// Optional children are looked up by name and left null when absent. Every later use of the
    /// bleed-out container, paper doll and name checks for null first.
    /// </summary>
    public virtual void Awake()
    {
        Transform bleedOut = transform.Find("Bleedout");
        Rect = GetComponent<RectTransform>();
        if (bleedOut != null)
        {
            mBleedOutContainer = bleedOut.GetComponent<RectTransform>();
        }

        if (transform.Find("PaperDoll") != null)
        {
            PaperDoll = transform.Find("PaperDoll").GetComponent<PaperDollUI>();
        }

        if (transform.Find("CharacterName") != null)
        {
            CharacterName = transform.Find("CharacterName").GetComponent<TMPro.TextMeshProUGUI>();
            CharacterName.SetText(string.Empty);
        }

        if (ExtraText != null)
        {
            ExtraText.SetText(string.Empty);
        }

        // Bars start with the selection hidden and its colour reset to white.
        HideHighlight();
        HideTargetInfo();
    }

    public Vector2 GetDialoguePosition()
    {
        return ExtraText.GetComponent<RectTransform>().anchoredPosition;
    }

    public void ShowHighlight()
    {
        Selection.gameObject.SetActive(true);
    }

    public void HideHighlight()
    {
        Selection.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the selection image by making it fully transparent, while HideTargetInfo restores
    /// white. Subclasses override both to show more detail.
    /// </summary>
    public virtual void ShowTargetInfo(BaseClass caster, BaseSkill skill, BaseClass target)
    {
        Selection.color = new Color(0, 0, 0, 0);
    }

    public virtual void HideTargetInfo()
    {
        Selection.color = Color.white;
    }

    /// <summary>
    /// Class icon and injury icons are only filled in for characters with IsGoodGuy set. The class
    /// icon uses a TextMeshPro sprite tag named after ClassName. mCharacter must be set before the
    /// SetHealthPercent, SetSpiritPercent and SetFocusPercent calls, because they read stats from
    /// it.
    /// </summary>
    public virtual void SetCharacter(BaseClass character)
    {

        if (character.IsGoodGuy)
        {
            ClassIcon.SetText("<sprite name=\"classIcon" + character.ClassName + "\">");
            HeadInjury.UpdateInjuries(character, InjuryLocationCategory.head);
            TorsoInjury.UpdateInjuries(character, InjuryLocationCategory.torso);
            ArmInjury.UpdateInjuries(character, InjuryLocationCategory.arm);
            LegInjury.UpdateInjuries(character, InjuryLocationCategory.leg);
        }

        if (PaperDoll != null)
        {
            PaperDoll.SetCharacter(character);
        }

        if (CharacterName != null)
        {
            CharacterName.SetText(character.CharacterInfo.FirstLastName);
        }

        if (PlayerIcon != null)
        {
            PlayerIcon.SetCharacter(character);
        }

        mCharacter = character;

        HoverStatsUi.SetData(character);
    }

    public void OnTakeDamage()
    {
        if (CharacterPortrait != null)
        {
            CharacterPortrait.RunAttackAnim();
        }
    }

    /// <summary>
    /// Refreshes the paper doll and the four injury icons after the character's state changes. It
    /// assumes SetCharacter has already run.
    /// </summary>
    public void UpdatePaperDoll()
    {
        if (PaperDoll != null)
        {
            PaperDoll.UpdateCharacter();
        }

        if (mCharacter.IsGoodGuy)
        {
            HeadInjury.UpdateInjuries(mCharacter, InjuryLocationCategory.head);
            TorsoInjury.UpdateInjuries(mCharacter, InjuryLocationCategory.torso);
            ArmInjury.UpdateInjuries(mCharacter, InjuryLocationCategory.arm);
            LegInjury.UpdateInjuries(mCharacter, InjuryLocationCategory.leg);
        }
    }

    /// <summary>
    /// Adds pip instances until the container's child count equals CurrentBleedOutPips. Each pip
    /// made in this call is offset 8 units further right, starting at x = 0.
    /// </summary>
    private void ShowBleedOut()
    {
        if (mBleedOutContainer != null)
        {
            int newPipCount = 0;
            while (mBleedOutContainer.childCount < mCharacter.CurrentBleedOutPips)
            {
                GameObject newBleedOut = Instantiate(BleedOutPip, Vector3.zero, Quaternion.identity);
                newBleedOut.transform.SetParent(mBleedOutContainer, false);
                newBleedOut.GetComponent<RectTransform>().anchoredPosition = new Vector2(8 * newPipCount, 0);

                newPipCount++;
            }
        }
    }

    /// <summary>
    /// Subscribed only while enabled, so disabled bars ignore targeting events.
    /// </summary>
    private void OnEnable()
    {
        EventManager.Instance.OnCharacterTargetted += Instance_OnCharacterTargetted;
    }

    private void OnDisable()
    {
        EventManager.Instance.OnCharacterTargetted -= Instance_OnCharacterTargetted;
    }

    private void UpdateExtraText()
    {
    }

    /// <summary>
    /// Reacts only when the targeted character is this bar's character: the target border shows or
    /// hides to match.
    /// </summary>
    private void Instance_OnCharacterTargetted(BaseClass character, bool show)
    {
        if (character == mCharacter)
        {
            TargetBorder.gameObject.SetActive(show);
            if (ExtraText != null && show)
            {
                UpdateExtraText();
            }
        }
    }

    private void HideBleedOut()
    {
        if (mBleedOutContainer != null)
        {
            foreach (Transform bleedOut in mBleedOutContainer.transform)
            {
                Destroy(bleedOut.gameObject);
            }
        }
    }

    /// <summary>
    /// Grows the pip row if needed, then trims it from the end. Destroy is deferred to the end of
    /// the frame, so childCount stays fixed during the loop. Example: 5 pips with 3 wanted gives a
    /// surplus of 2, which destroys children 4 and 3. A negative surplus removes nothing.
    /// </summary>
    public void UpdateBleedOutPips()
    {
        if (mBleedOutContainer != null)
        {
            if (mCharacter.CurrentBleedOutPips > 0)
            {
                ShowBleedOut();
            }

            int surplusPips = mBleedOutContainer.childCount - mCharacter.CurrentBleedOutPips;
            
            for (int i = 0; i < surplusPips; i++)
            {
                Destroy(mBleedOutContainer.GetChild(mBleedOutContainer.childCount - 1 - i).gameObject);
            }
        }
    }

    /// <summary>
    /// At zero or below the bleed-out pips are shown; above zero they are cleared. The number text
    /// appears only below full health, clamped at 0.
    /// </summary>
    public virtual void SetHealthPercent(float percent)
    {
        if (percent <= 0)
        {
            UpdateBleedOutPips();
        }
        else
        {
            HideBleedOut();
        }

        HpText.gameObject.SetActive(percent < 1);
        CharacterStatObject statObj = mCharacter.GetSubStat(CharacterEnums.CharacterSubStats.HP);
        if (percent < 1)
        {
            HpText.SetText(Mathf.Max(0, statObj.CalculatedValue).ToString());
        }

        // The fill height is the missing share of the icon, read from the HP stat's own Percent
        // rather than from the parameter. Example: IconSize 100 and Percent 0.25 → height 75.
        BloodFill.rectTransform.sizeDelta = new Vector2(IconSize, Mathf.Min(IconSize, IconSize - (statObj.Percent * IconSize)));
    }

    /// <summary>
    /// Width scales with percent and is clamped to BAR_WIDTH, for example 0.4 → 40. The bar image
    /// is disabled at 0 or below, and the value text appears only below full.
    /// </summary>
    public void SetSpiritPercent(float percent)
    {
        if (Spirit != null)
        {
            float realWidth = Mathf.Min(BAR_WIDTH * percent, BAR_WIDTH);
            Spirit.enabled = percent > 0;
            Spirit.rectTransform.sizeDelta = new Vector2(realWidth, Spirit.rectTransform.sizeDelta.y);
            SpiritText.gameObject.SetActive(percent < 1);
            CharacterStatObject statObj = mCharacter.GetSubStat(CharacterEnums.CharacterSubStats.SPIRIT);
            if (percent < 1)
            {
                SpiritText.SetText(statObj.CalculatedValue.ToString());
            }
        }
    }

    public void SetFocusPercent(float percent)
    {
        if (Focus != null)
        {
            float realWidth = Mathf.Min(BAR_WIDTH * percent, BAR_WIDTH);
            Focus.enabled = percent > 0;
            Focus.rectTransform.sizeDelta = new Vector2(realWidth, Focus.rectTransform.sizeDelta.y);

            FocusText.gameObject.SetActive(percent < 1);
            CharacterStatObject statObj = mCharacter.GetSubStat(CharacterEnums.CharacterSubStats.FOCUS);
            if (percent < 1)
            {
                FocusText.SetText(statObj.CalculatedValue.ToString());
            }
        }
    }

    public BuffDebuffMouseOverUI AddBuff(BuffBase buff)
    {
        return AddBuffDebuffIcon(this.mBuffsDebuffsContainer.transform, buff);
    }

    public BuffDebuffMouseOverUI AddDebuff(DebuffBase debuff)
    {
        return AddBuffDebuffIcon(this.mBuffsDebuffsContainer.transform, debuff);
    }

    /// <summary>
    /// Instantiates the buff icon prefab under the container and names it after the effect.
    /// RemoveBuffDebuff finds icons by that name.
    /// </summary>
    private BuffDebuffMouseOverUI AddBuffDebuffIcon(Transform iconContainer, TempAttributeModBase buffDebuff)
    {
        GameObject newIcon = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Combat/BuffIcon.prefab"), Vector3.zero, Quaternion.identity);
        newIcon.transform.SetParent(iconContainer, false);

        BuffDebuffMouseOverUI buffDebuffIcon = newIcon.GetComponent<BuffDebuffMouseOverUI>();
        buffDebuffIcon.SetBuffOrDebuff(buffDebuff);
        buffDebuffIcon.name = buffDebuff.Name;

        // skipAnim is true here, so the coroutine only refreshes the icon text and finishes
        // without waiting a frame.
        StartCoroutine(_animateBuffIntoPosition(buffDebuffIcon, true));

        // Effects with no prefab name get their sprite loaded from the status icon folder using
        // ResourceIcon plus ".png".
        if (buffDebuff.ResourcePrefab == string.Empty)
        {
            Image buffImage = newIcon.GetComponentInChildren<Image>();
            buffImage.sprite = Loader.Instance.LoadSpriteAsset(BuffBase.RESOURCE_STATUS_FOLDER + buffDebuff.ResourceIcon + ".png", BundleEnum.UiArt);
            buffImage.gameObject.name = buffDebuff.ResourceIcon;
        }

        return buffDebuffIcon;
    }

    /// <summary>
    /// When animated, the icon is pinned 10 units above the character's head on screen for 1
    /// second. It is rounded to whole units, then eased to anchored (0,0) over 0.75 s. Each loop
    /// re-checks the icon, since it may be destroyed mid-animation.
    /// </summary>
    private IEnumerator _animateBuffIntoPosition(BuffDebuffMouseOverUI buff, bool skipAnim)
    {
        if (skipAnim)
        {
            if (buff != null)
                buff.UpdateText();
        }
        else
        {
            float time = 0;
            float maxTime = 1;
            while (time < maxTime && buff != null)
            {
                buff.Rt.transform.position = Utility.GetScreenPositionFromWorldPosition(mCharacter.StageObject.GetHeadOfCharacter().transform.position);
                buff.Rt.transform.position = new Vector3(Mathf.Round(buff.Rt.transform.position.x), Mathf.Round(buff.Rt.transform.position.y + 10), 0);
                time += Time.deltaTime;

                yield return null;
            }


            if (buff != null)
            {

                Vector2Tween buffTween = new Vector2Tween();
                buffTween.Start(buff.Rt.anchoredPosition, new Vector2(0, 0), 0.75f, ScaleFuncs.SineEaseInOut);
                while (buffTween.State == TinyTween.TweenState.Running && buff != null)
                {
                    buffTween.Update(Time.deltaTime);
                    buff.Rt.anchoredPosition = buffTween.CurrentValue;
                    yield return null;
                }

                if (buff != null)
                    buff.UpdateText();
            }
        }
    }

    /// <summary>
    /// Destroys every icon whose name matches, so duplicates are all removed. Deferred destruction
    /// keeps the child indices valid during the loop.
    /// </summary>
    public void RemoveBuffDebuff(BuffBase buffDebuff)
    {
        int childCount = this.mBuffsDebuffsContainer.transform.childCount;
        for(int i = 0; i < childCount; i++)
        {
            if(this.mBuffsDebuffsContainer.transform.GetChild(i).gameObject.name == buffDebuff.Name)
            {
                Destroy(this.mBuffsDebuffsContainer.transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Brings this bar to the front, outlines the character on stage and shows the combat targeting
    /// UI for it. The selection highlight is only used outside combat.
    /// </summary>
    public virtual void OnOver()
    {
        this.transform.SetAsLastSibling();
        mCharacter.StageObject.ShowOutline(true);
        CombatEngineTIO.Instance.ShowTargettingUi(mCharacter);

        if (!CombatEngineTIO.Instance.IsCombatActive)
        {
            ShowHighlight();
        }
        HoverStatsUi.gameObject.SetActive(true);
    }

    /// <summary>
    /// Undoes OnOver, passing null to clear the targeting UI.
    /// </summary>
    public virtual void OnOff()
    {
        mCharacter.StageObject.ShowOutline(false);
        CombatEngineTIO.Instance.ShowTargettingUi(null);
        if (!CombatEngineTIO.Instance.IsCombatActive)
        {
            HideHighlight();
        }
        HoverStatsUi.gameObject.SetActive(false);
    }
}
