/*
 * Shows one player skill as an icon in the guild management ability grid. SetSkill fills the rank
 * text and the art. Pointer entry and highlighting both pass the skill to Screen.MouseOver so the
 * screen can react to the hovered skill.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using I2.Loc;

public class AbilityIcon : GridListItem
{
    public GuildManagementAbilityScreen Screen;

    /// <summary>
    /// Stays null until SetSkill runs, and every handler checks it so an icon without a skill never
    /// reports one to the screen.
    /// </summary>
    private PlayerSkill Skill = null;

    public Image Art;

    public TextMeshProUGUI RankText;

    public override void OnSelect()
    {
        if(Skill != null)
        {
        }
        base.OnSelect();

    }

    public void SetSkill(PlayerSkill skill)
    {
        RankText.SetText(LocalizationManager.GetTranslation("tio_RankX", skill.UpgradeData.Rank.ToString(), true, 0, true, false, null, null));
        Skill = skill;
        Art.overrideSprite = skill.GetIconSprite();
    }

    public override void SetHighlight(bool visible)
    {
        base.SetHighlight(visible);
        if(Skill != null && visible)
        {
            Screen.MouseOver(Skill);
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (Skill != null)
        {
            Screen.MouseOver(Skill);
        }
        SetHighlight(true);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        SetHighlight(false);
    }
}
