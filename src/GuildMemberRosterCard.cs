/*
 * Grid card for one roster member. It shows the name, rank, class, age, an XP meter, location
 * status, salary and loyalty, and has an edit button that opens the character customizer.
 * Selecting the card passes it to the screen given in SetCharacter.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GuildMemberRosterCard : GridListItem {

    public BaseClass Character { private set; get; }

    [SerializeField] GameObject FrameHighlight;
    [SerializeField] TextMeshProUGUI Name;
    [SerializeField] TextMeshProUGUI ExtraInfo;
    [SerializeField] TextMeshProUGUI Available;
    [SerializeField] TextMeshProUGUI CostAndLoyalty;
    [SerializeField] TioMeter XpMeter;
    [SerializeField] TioPortraits Portrait;
    [SerializeField] Button EditButton;

    InputHandlerBase BaseScreen;

    public override void SetHighlight (bool visible, bool updateFocusPos) {
        base.SetHighlight(visible, updateFocusPos);
        if (FrameHighlight != null) {
            FrameHighlight.SetActive(visible);
            FrameHighlight.SetActive(visible);
        }
    }

    public void OnEditButton () {
        GuildManager.Instance.ShowCharacterCustomizer(Character);
    }

    public void SetEditButtonVisibility (bool vis) {
        EditButton.gameObject.SetActive(vis);
    }

    public void SetCharacter (BaseClass character, InputHandlerBase screen) {
        BaseScreen = screen;
        Character = character;
        Name.SetText(character.CharacterInfo.FirstLastName);
        // Refreshes the name text before its width is read on the next line.
        Name.UpdateVertexData();
        // The edit button sits 10 units right of the name's end, at y -5. A name at x 20 with
        // width 130 puts the button at x 160.
        EditButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(Name.GetComponent<RectTransform>().anchoredPosition.x + Name.preferredWidth + 10, -5);
        ExtraInfo.SetText(Character.Rank.RankLabel + " " + Character.ClassNameDisplay + " - Age " + Character.CharacterInfo.GetAge());
        XpMeter.SetFillPercent(Character.CurrentCharacterLevel.ToString(), Character.GetXpToLevelPercent());
        Portrait.SetCharacter(character);
        string status = string.Empty;
        // Only PARTY (Available) and INFIRMARY (Healing) have a label. Any other location leaves
        // the field empty.
        switch (Character.CurrentLocation) {
            case PlayerLocation.PARTY:
                status = "Available";
                break;
            case PlayerLocation.INFIRMARY:
                status = "Healing";
                break;
            default:
                break;
        }
        Available.SetText(status);
        // Reads as salary, coin abbreviation, loyalty, then the loyalty icon.
        CostAndLoyalty.SetText(Character.CurrentSalary + " " + Utility.CoinAbbrev + " " + Character.Loyalty + " " + Utility.LoyaltyIcon);
    }

    public override void OnSelect() {
        base.OnSelect();
        // Needs SetCharacter to have run first, since that is where BaseScreen is assigned.
        BaseScreen.SelectItem(this);
    }

}
