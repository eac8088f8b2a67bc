/*
 * Grid card for choosing party members. It shows a character's portrait plus a live stage object
 * loaded from the character's resource, placed on the card and clipped by a sprite mask. Selecting
 * the card hands it to the screen given in SetCharacter.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GuildMemberPartySelectCard : GridListItem {

    public BaseClass Character { private set; get; }

    [SerializeField] GameObject FrameHighlight;
    [SerializeField] TextMeshProUGUI Name;
    [SerializeField] TioPortraits Portrait;
    
    InputHandlerBase BaseScreen;

    public override void SetHighlight(bool visible, bool updateFocusPos) {
        base.SetHighlight(visible, updateFocusPos);
        if (FrameHighlight != null) {
            FrameHighlight.SetActive(visible);
        }
    }

    public void SetCharacter (BaseClass character, InputHandlerBase screen) {
        BaseScreen = screen;
        Character = character;
        Portrait.SetCharacter(character);

        GameObject go = Instantiate(Loader.Instance.LoadAsset(character.ResourceObject, BundleEnum.CharacterClasses), Vector3.zero, Quaternion.identity);
        // The stage object becomes a child of the card and is then moved 73 units right and 135
        // units above the card's position.
        go.transform.parent = transform;
        go.transform.position = transform.position + new Vector3(73 , 135, 0);
        // Rounds each axis to a whole unit. A card at (100.4, 50.6, 0) gives (173.4, 185.6, 0),
        // which becomes (173, 186, 0).
        go.transform.position = new Vector3(Mathf.Round(go.transform.position.x), Mathf.Round(go.transform.position.y), Mathf.Round(go.transform.position.z));
        character.SetStageObject(go.GetComponent<BaseUnitStageObject>());
        character.StageObject.SetAsUiObject(character);
        // The sprite is drawn only where it falls inside a sprite mask.
        character.StageObject.CharacterSprite.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
    }

    public override void OnSelect() {
        base.OnSelect();
        // Passes the card to the screen given in SetCharacter, so SetCharacter must run before the
        // card can be selected.
        BaseScreen.SelectItem(this);
    }


}
