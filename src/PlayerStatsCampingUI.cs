/*
 * Stat box for the camping screen. It shows a character's ability icons, health and spirit, and
 * turns on a highlight when the character is one of the screen's two lookouts. Its OnOver and
 * OnOff overrides don't call the base, so hovering does nothing here.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayerStatsCampingUI : PlayerStatsUI
{
    [SerializeField] private Image[] Abilities;
    [SerializeField] private Image OnWatchSelectedImage;

    [SerializeField] private CampingScreen Screen;
    
    public override void Awake()
    {
        base.Awake();

        OnWatchSelectedImage.enabled = false;
    }

    public void OnWatchSelected()
    {
        Screen.OnWatchSelected(mCharacter);

        OnWatchSelectedImage.enabled = Screen.Lookout0 == mCharacter || Screen.Lookout1 == mCharacter;
    }

    public override void SetCharacter(BaseClass character)
    {
        // Counting starts at skill 1, so Abilities[0] shows skill 1 and skill 0 is not shown.
        int i = 1;
        foreach(Image img in Abilities)
        {
            img.overrideSprite = character.GetSkills()[i++].GetIconSprite();
        }

        base.SetCharacter(character);
        SetHealthPercent(character.GetCurStatPercent(CharacterEnums.CharacterSubStats.HP));
        SetSpiritPercent(character.GetCurStatPercent(CharacterEnums.CharacterSubStats.SPIRIT));
    }

    public override void OnOver()
    {

    }

    public override void OnOff()
    {

    }
}
