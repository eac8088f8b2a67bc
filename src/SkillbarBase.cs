/*
 * Fills the combat skill bar for a selected ally. Each of the TOTAL_SKILLS slots in the serialized
 * Skills array gets the matching skill's icon, a tooltip reason when the skill cannot be used, a
 * dimmed or full color, and a usable flag passed to its SkillUI. Slots beyond the character's
 * skill count are cleared. It also owns the shared hover highlight and selection markers, which
 * Awake finds by child name and hides; subclasses override the highlight and selection methods and
 * may call these base versions.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkillbarBase : InputHandlerBase
{
    [SerializeField]
    private SkillUI[] Skills;

    protected Transform mAbilityHighlight;
    protected Transform mAbilitySelect;

    /// <summary>
    /// Fourteen slots, matching the keyed shortcuts and hotbar navigation in SkillbarUI.
    /// </summary>
    protected int TOTAL_SKILLS = 14;
    protected BaseClass CurrentlySelectedCharacter;

    public virtual void Awake()
    {
        // Both markers are found by child name; HideHighlight needs AbilityHighlight, while
        // HideSelection accepts a missing AbilitySelect.
        mAbilityHighlight = transform.Find("AbilityHighlight");
        mAbilitySelect = transform.Find("AbilitySelect");
        HideHighlight();
        HideSelection();
    }

    public virtual void SetCurrentlySelectedCharacter(BaseClass character)
    {
        CurrentlySelectedCharacter = character;

        // A non-ally character leaves every slot as it was.
        if (character.IsGoodGuy)
        {
            List<BaseSkill> availableSkills = CurrentlySelectedCharacter.GetSkills();
            for (int i = 0; i < TOTAL_SKILLS; i++)
            {
                SkillUI skillUI = Skills[i];
                if (i < availableSkills.Count)
                {
                    Image skillImage = skillUI.GetComponent<Image>();
                    if (availableSkills[i].ResourceSkillIcon != string.Empty)
                    {
                        // An empty icon key keeps the slot's current sprite.
                        skillImage.overrideSprite = DynamicDataManager.Instance.AbilityArt[availableSkills[i].ResourceSkillIcon].Art;
                    }

                    // A skill has targets only if it may aim at an empty cell or its user is
                    // targetable, and the skill's own target check also passes.
                    bool hasValidTargets = (availableSkills[i].CanTargetEmptyCell || CurrentlySelectedCharacter.IsTargettable) && availableSkills[i].CheckForValidTargets(CurrentlySelectedCharacter);
                    bool hasEnoughSpirit = availableSkills[i].GetIsUsable();
                    bool disabledByDeadzone = false;
                    // Slots 1 to 7 are switched off while the user's cell holds a child named
                    // deadzone; slot 0 and slots 8 and above are unaffected.
                    if (CurrentlySelectedCharacter.IsGoodGuy && i > 0 && i < 8)
                    {
                        if (CurrentlySelectedCharacter.StageObject.Cell.transform.Find("deadzone") != null)
                        {
                            hasValidTargets = false;
                            disabledByDeadzone = true;
                        }
                    }
                    // Reasons are checked in order: deadzone, then fully usable, then missing
                    // targets, then missing spirit. A skill that cannot be disabled counts as
                    // usable without targets or spirit unless a deadzone applies. For example, a
                    // skill with targets but too little spirit gets "Need more spirit" and 0.3
                    // alpha.
                    if (disabledByDeadzone)
                    {
                        availableSkills[i].ExtraToolTipInfo = "Disabled by deadzone";
                        skillImage.color = new Color(1f, 1f, 1f, .3f);
                    }
                    else if (!availableSkills[i].IsLocked && ((hasEnoughSpirit && hasValidTargets) || !availableSkills[i].CanBeDisabled))
                    {
                        availableSkills[i].ExtraToolTipInfo = string.Empty;
                        skillImage.color = new Color(1f, 1f, 1f, 1f);
                    }
                    else
                    {
                        if (!hasValidTargets)
                        {
                            availableSkills[i].ExtraToolTipInfo = "No targets in range";
                            skillImage.color = new Color(1f, 1f, 1f, .3f);
                        }
                        else if (!hasEnoughSpirit)
                        {
                            availableSkills[i].ExtraToolTipInfo = "Need more spirit";
                            skillImage.color = new Color(1f, 1f, 1f, .3f);
                        }
                    }
                    // Running out of uses overrides any earlier reason and color.
                    if (availableSkills[i] is PlayerSkill && !(availableSkills[i] as PlayerSkill).CanUseSkill)
                    {
                        availableSkills[i].ExtraToolTipInfo = "No uses remaining";
                        skillImage.color = new Color(1f, 1f, 1f, .3f);
                    }

                    // Non-player skills reach the button as null.
                    skillUI.SetToolTipItemInfo(availableSkills[i] as PlayerSkill);

                    // The deadzone makes this false by clearing hasValidTargets, unless the skill
                    // cannot be disabled; SkillUI then also checks remaining uses.
                    skillUI.SetUsable((hasValidTargets || !availableSkills[i].CanBeDisabled) && availableSkills[i].GetIsUsable() && !availableSkills[i].IsLocked);
                }
                else
                {
                    // Empty slots are found by their child name, Ability0 to Ability13, and reset
                    // to no sprite at full opacity.
                    Image ability = gameObject.transform.Find("Ability" + i).gameObject.GetComponent<Image>();
                    ability.overrideSprite = null;
                    ability.color = new Color(1f, 1f, 1f, 1f);
                    skillUI.SetToolTipItemInfo(null);
                    skillUI.SetUsable(false);
                }
                // During a forced tutorial the enabled slots are dimmed again after being set.
                if (CombatEngineTIO.Instance.IsForcedTutorialActive)
                    DisableAllAbilities();
            }
        }
    }


    public void DisableAllAbilities()
    {
        //Set the disabled sprites
        for (int i = 0; i < TOTAL_SKILLS; i++)
        {
            SkillUI skillUI = Skills[i];
            Image skillImage = skillUI.GetComponent<Image>();
            // Only slots that have an icon and are exactly opaque white, that is the fully enabled
            // ones, are dimmed and switched off.
            if (skillImage.overrideSprite != null && (skillImage.color == Color.white))
            {
                skillImage.color = new Color(1f, 1f, 1f, .3f);
                skillUI.SetUsable(false);
                skillUI.SetActive(false);
            }
        }
    }

    public virtual void HideHighlight()
    {
        mAbilityHighlight.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
    }

    public virtual void HideSelection()
    {
        if (mAbilitySelect != null)
            mAbilitySelect.GetComponentInChildren<Image>().color = new Color(1f, 1f, 1f, 0f);
    }

    public virtual void ShowSelection(BaseSkill skill)
    {
        Debug.LogWarning("Need to update ShowSelection to show which ability is clicked!");
    }

    public virtual void HighlightAbility(SkillUI t)
    {
        mAbilityHighlight.GetComponentInChildren<Image>().color = new Color(1f, 1f, 1f, 1f);
        // The hover highlight sits 16 units right of and above the slot.
        mAbilityHighlight.transform.position = t.transform.position + new Vector3(16f, 16f, 0f);
    }
}
