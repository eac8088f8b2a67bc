using UnityEngine;
using UnityEngine.EventSystems;
using I2.Loc;

/// <summary>
/// Provisions page drop target; the occupant is found by the child name "PlayerIcon".
/// </summary>
public class CharacterSlotProvisionsPage : MonoBehaviour, IDropHandler
{
    public void OnDrop(PointerEventData eventData)
    {
        var droppedItem = CharacterUiDraggable.CurrentObjectBeingDragged.GetComponent<CharacterUiDraggable>();

        if(transform.Find("PlayerIcon")!= null) // There is already a character in this slot, so swap positions!
        {
            var slotChild = transform.Find("PlayerIcon");
            // The occupant moves to the dragged portrait's original slot, so the two swap places.
            slotChild.SetParent(droppedItem.LastSlot, false);
            slotChild.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }


        CharacterUiDraggable.CurrentObjectBeingDragged.gameObject.transform.SetParent(transform, false);
        CharacterUiDraggable.CurrentObjectBeingDragged.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        // Clearing this first keeps OnEndDrag from returning the portrait to its start.
        CharacterUiDraggable.CurrentObjectBeingDragged = null;

        // The parent must hold a MissionGearSelectScreen, which reorders the party after the swap.
        transform.parent.GetComponent<MissionGearSelectScreen>().ReOrderParty();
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
