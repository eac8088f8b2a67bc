using TMPro;
using UnityEngine;

/// <summary>
/// A guild member's card in a party list: the member's name, and whether the member is marked
/// active for the party.
/// </summary>
public class GuildMemberInfoTxt : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI NameText;

    [SerializeField]
    private GameObject ActiveMarker;

    public BaseClass Character;

    public bool IsPartyMemberActive { get; private set; }

    public void SetCharacter(BaseClass character)
    {
        Character = character;
        if (NameText != null)
        {
            NameText.SetText(character.CharacterInfo.FirstLastName);
        }
    }

    public void TogglePartyMemberActive()
    {
        IsPartyMemberActive = !IsPartyMemberActive;
        if (ActiveMarker != null)
        {
            ActiveMarker.SetActive(IsPartyMemberActive);
        }
    }
}
