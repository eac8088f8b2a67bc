using UnityEngine;
using UnityEngine.EventSystems;


/// <summary>
/// Formation cell at one column and row; dropping a portrait here sets that character's combat
/// position.
/// </summary>
public class CharacterGridSlot : MonoBehaviour, IDropHandler
{
    public CombatPositionRow Row;
    public CombatPositionCol Col;

    public NewMissionPartySelectScreen Screen;

    public void OnDrop(PointerEventData eventData)
    {
        // CurrentObjectBeingDragged is set by CharacterUiDraggable.OnBeginDrag, so this assumes a
        // portrait drag is in progress.
        var droppedItem = CharacterUiDraggable.CurrentObjectBeingDragged.GetComponent<CharacterUiDraggable>();

        if(transform.childCount == 1) // There is already a character in this slot, so swap positions!
        {
            // oldCombatPos holds the dragged character's old position as [col, row]; the occupant takes it
            // over before the dragged character claims this cell.
            var oldCombatPos = PartyManager.Instance.GetCombatPos(droppedItem.Character.UNIQUE_ID);
            var slotChild = transform.GetChild(0);
            Screen.SetCombatPosition(slotChild.GetComponent<CharacterUiDraggable>().Character, (CombatPositionCol)oldCombatPos[0], (CombatPositionRow)oldCombatPos[1]);

            // The occupant moves into the slot the dragged portrait came from.
            slotChild.SetParent(droppedItem.LastSlot, false);
            slotChild.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }


        Screen.SetCombatPosition(CharacterUiDraggable.CurrentObjectBeingDragged.GetComponent<CharacterUiDraggable>().Character, Col, Row);
        CharacterUiDraggable.CurrentObjectBeingDragged.gameObject.transform.SetParent(transform, false);
        CharacterUiDraggable.CurrentObjectBeingDragged.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        // Clearing this tells the draggable's OnEndDrag that the drop was handled, so it does not
        // snap back.
        CharacterUiDraggable.CurrentObjectBeingDragged = null;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
