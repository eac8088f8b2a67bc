/*
 * List row that shows one candidate mentor's name. Highlighting or selecting the row previews that
 * character in the GuildMentorSelectorScreen that owns it.
 */
using TMPro;
using UnityEngine;

public class GuildMentorMemberListItem : GridListItem {

    BaseClass Character;

    [SerializeField] TextMeshProUGUI Name;
    [SerializeField] GameObject BG;

    public GuildMentorSelectorScreen Screen;

    public void SetBGVisibility (bool active) {
        BG.SetActive(active);
    }
	
    public void SetCharacter (BaseClass character) {
        Character = character;
        Name.SetText(Character.CharacterInfo.FirstLastName);
    }

    public override void OnSelect () {
        base.OnSelect();
        // Screen must be assigned before the row can be selected.
        Screen.SetCharacter(Character);
    }

    public override void SetHighlight (bool visible, bool updateFocusPos) {
        base.SetHighlight(visible, updateFocusPos);
        // Only gaining the highlight updates the panel. Moving off a row leaves its preview in
        // place until another row is highlighted.
        if (visible && Screen != null) {
            Screen.SetCharacter(Character);
        }
    }

}
