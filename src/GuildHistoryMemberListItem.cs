using TMPro;
using UnityEngine;

/// <summary>
/// A row of the member history list: the member's name and class. Selecting it shows that
/// member's history on the screen.
/// </summary>
public class GuildHistoryMemberListItem : GridListItem
{
    [SerializeField]
    private TextMeshProUGUI NameText;

    [SerializeField]
    private GameObject Background;

    public GuildMemberHistoryScreen Screen;

    public BaseClass Character { get; private set; }

    public void SetCharacter(BaseClass character)
    {
        Character = character;
        NameText.SetText(character.CharacterInfo.FirstLastName + " - " + character.ClassNameDisplay);
    }

    public void SetBGVisibility(bool visible)
    {
        if (Background != null)
        {
            Background.SetActive(visible);
        }
    }

    public override void OnSelect()
    {
        base.OnSelect();
        Screen.SetCharacter(Character);
    }
}
